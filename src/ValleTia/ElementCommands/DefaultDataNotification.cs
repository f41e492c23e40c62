/*
 * Shows modal message boxes for three situations: default data being used, a new instruction that
 * uses default data, and the choice of a default sync location. Each of these methods builds the
 * text from an ElementCommands format string and falls back to the application name when the
 * caption is empty. It passes the caller's dontCheckAgain by ref into MessageBoxEx, so the state
 * of the dialog's "don't show again" box comes back to the caller. Each two-name overload
 * delegates to its one-name form when either name is empty. A separate static set of suspended ids
 * is kept through Suspend and IsSuspended.
 */
namespace ValleTia.ElementCommands
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using ABB.Robotics.RobotStudio.Environment;
    using ValleTia.GUISupport;

    public static class Notifications
    {
        /// <summary>
        /// Process-wide set of suspended ids shared by every caller; Suspend keeps it free of
        /// duplicates, so one Remove is enough to clear an id.
        /// </summary>
        static List<string> _suspended = new List<string>();

        /// <summary>
        /// Needs a non-empty name, otherwise ArgumentException; shows an OK-only information box
        /// and reports nothing back except dontCheckAgain.
        /// </summary>
        public static void DefaultDataNotRecommended(string caption, string defaultDataName, ref bool dontCheckAgain)
        {
            if (string.IsNullOrEmpty(defaultDataName)) throw new ArgumentException();

            string text = string.Format(ElementCommands.NOTIFY_DEFAULT_DATA_NOT_RECOMMENDED, defaultDataName);

            MessageBoxEx.Show(UIEnvironment.MainWindow, text,
                string.IsNullOrEmpty(caption) ? AppConfiguration.ApplicationName : caption,
                MessageBoxExButtons.OK, SystemIcons.Information,
                ElementCommands.DONT_SHOW_ABOUT_THIS_AGAIN, ref dontCheckAgain);
        }

        /// <summary>
        /// An empty name on either side falls back to the one-name overload, so ("", "tool1") shows
        /// the singular message for tool1; if both are empty, that overload throws
        /// ArgumentException.
        /// </summary>
        public static void DefaultDataNotRecommended(string caption, string defaultDataName, string defaultDataName2,
            ref bool dontCheckAgain)
        {
            if (string.IsNullOrEmpty(defaultDataName))
            {
                DefaultDataNotRecommended(caption, defaultDataName2, ref dontCheckAgain);
                return;
            }
            if (string.IsNullOrEmpty(defaultDataName2))
            {
                DefaultDataNotRecommended(caption, defaultDataName, ref dontCheckAgain);
                return;
            }

            // The plural format string takes the two names as {0} and {1}.
            string text = string.Format(ElementCommands.NOTIFY_DEFAULT_DATAS_NOT_RECOMMENDED, defaultDataName, defaultDataName2);

            MessageBoxEx.Show(UIEnvironment.MainWindow, text,
                string.IsNullOrEmpty(caption) ? AppConfiguration.ApplicationName : caption,
                MessageBoxExButtons.OK, SystemIcons.Information,
                ElementCommands.DONT_SHOW_ABOUT_THIS_AGAIN, ref dontCheckAgain);
        }

        /// <summary>
        /// Same message as the one-name notice, followed by the continue question on a new line;
        /// returns the button pressed in the Yes/No box.
        /// </summary>
        public static MessageBoxExButtons DefaultDataNotRecommendedContinue(string caption, string defaultDataName, ref bool dontCheckAgain)
        {
            if (string.IsNullOrEmpty(defaultDataName)) throw new ArgumentException();

            string text = string.Format(ElementCommands.NOTIFY_DEFAULT_DATA_NOT_RECOMMENDED, defaultDataName);
            text += string.Format("{0}{1}", Environment.NewLine, ElementCommands.QUESTION_CONTINUE_WITH_OPERATION);

            return MessageBoxEx.Show(UIEnvironment.MainWindow, text,
                string.IsNullOrEmpty(caption) ? AppConfiguration.ApplicationName : caption,
                MessageBoxExButtons.YesNo, SystemIcons.Information,
                ElementCommands.DONT_SHOW_ABOUT_THIS_AGAIN, ref dontCheckAgain);
        }

        /// <summary>
        /// Falls back exactly like the two-name notice overload, so the result is always a Yes/No
        /// answer from one of the two forms.
        /// </summary>
        public static MessageBoxExButtons DefaultDataNotRecommendedContinue(string caption, string defaultDataName, string defaultDataName2,
                        ref bool dontCheckAgain)
        {
            if (string.IsNullOrEmpty(defaultDataName))
                return DefaultDataNotRecommendedContinue(caption, defaultDataName2, ref dontCheckAgain);

            if (string.IsNullOrEmpty(defaultDataName2))
                return DefaultDataNotRecommendedContinue(caption, defaultDataName, ref dontCheckAgain);

            string text = string.Format(ElementCommands.NOTIFY_DEFAULT_DATAS_NOT_RECOMMENDED, defaultDataName,
                defaultDataName2);
            text += string.Format("{0}{1}", Environment.NewLine, ElementCommands.QUESTION_CONTINUE_WITH_OPERATION);

            return MessageBoxEx.Show(UIEnvironment.MainWindow, text,
                string.IsNullOrEmpty(caption) ? AppConfiguration.ApplicationName : caption,
                MessageBoxExButtons.YesNo, SystemIcons.Information,
                ElementCommands.DONT_SHOW_ABOUT_THIS_AGAIN, ref dontCheckAgain);
        }

        /// <summary>
        /// Uses List.Contains with default string equality, so the match is ordinal and
        /// case-sensitive; a null id just returns false.
        /// </summary>
        public static bool IsSuspended(string id)
        {
            return _suspended.Contains(id);
        }

        /// <summary>
        /// Both the instruction name and the data name are required; the box offers Yes, No and
        /// Cancel with a question icon, and the caller distinguishes the three.
        /// </summary>
        public static MessageBoxExButtons NewInstructionWithDefaultData(string caption, string instructionSourceName,
            string defaultDataName, ref bool dontCheckAgain)
        {
            if (string.IsNullOrEmpty(instructionSourceName)) throw new ArgumentException();
            if (string.IsNullOrEmpty(defaultDataName)) throw new ArgumentException();

            string text = string.Format(ElementCommands.NOTIFY_NEW_INSTR_WITH_DEFAULT_DATA, instructionSourceName,
                defaultDataName);
            text += string.Format("{0}{1}", Environment.NewLine, ElementCommands.QUESTION_CONTINUE_WITH_OPERATION);

            return MessageBoxEx.Show(UIEnvironment.MainWindow, text,
                string.IsNullOrEmpty(caption) ? AppConfiguration.ApplicationName : caption,
                MessageBoxExButtons.YesNoCancel, SystemIcons.Question,
                ElementCommands.DONT_SHOW_ABOUT_THIS_AGAIN, ref dontCheckAgain);
        }

        /// <summary>
        /// When one data name is empty this becomes the one-name overload, which then also checks
        /// instructionSourceName.
        /// </summary>
        public static MessageBoxExButtons NewInstructionWithDefaultData(string caption, string instructionSourceName,
            string defaultDataName, string defaultDataName2, ref bool dontCheckAgain)
        {
            if (string.IsNullOrEmpty(defaultDataName))
                return NewInstructionWithDefaultData(caption, instructionSourceName, defaultDataName2,
                    ref dontCheckAgain);

            if (string.IsNullOrEmpty(defaultDataName2))
                return NewInstructionWithDefaultData(caption, instructionSourceName, defaultDataName,
                    ref dontCheckAgain);

            // The format string receives the instruction name as {0} and the two data names as {1}
            // and {2}.
            string text = string.Format(ElementCommands.NOTIFY_NEW_INSTR_WITH_DEFAULT_DATAS, instructionSourceName,
                defaultDataName, defaultDataName2);
            text += string.Format("{0}{1}", Environment.NewLine, ElementCommands.QUESTION_CONTINUE_WITH_OPERATION);

            return MessageBoxEx.Show(UIEnvironment.MainWindow, text,
                string.IsNullOrEmpty(caption) ? AppConfiguration.ApplicationName : caption,
                MessageBoxExButtons.YesNoCancel, SystemIcons.Question,
                ElementCommands.DONT_SHOW_ABOUT_THIS_AGAIN, ref dontCheckAgain);
        }

        /// <summary>
        /// Ignores null or empty ids; add=false removes the id (no effect if absent), add=true
        /// inserts it only once.
        /// </summary>
        public static void Suspend(string id, bool add)
        {
            if (string.IsNullOrEmpty(id)) return;

            if (!add)
            {
                _suspended.Remove(id);
            }
            else
            {
                if (!_suspended.Contains(id))
                    _suspended.Add(id);
            }
        }

        /// <summary>
        /// Both values are required; the format gets newValue as {0} and defaultValue as {1}, so
        /// the argument order differs from the parameter order.
        /// </summary>
        public static MessageBoxExButtons UseDefaultSyncLocation(string caption, string defaultValue, string newValue,
            ref bool dontCheckAgain)
        {
            if (string.IsNullOrEmpty(defaultValue)) throw new ArgumentException();
            if (string.IsNullOrEmpty(newValue)) throw new ArgumentException();

            string text = string.Format(ElementCommands.QUESTION_USE_DEFAULT_SYNC_LOCATION, newValue, defaultValue);

            return MessageBoxEx.Show(UIEnvironment.MainWindow, text,
                string.IsNullOrEmpty(caption) ? AppConfiguration.ApplicationName : caption,
                MessageBoxExButtons.YesNo, SystemIcons.Information,
                ElementCommands.DONT_SHOW_ABOUT_THIS_AGAIN, ref dontCheckAgain);
        }

        /// <summary>
        /// Shows only the continue question, with OK/Cancel and a warning icon, and no "don't show
        /// again" option.
        /// </summary>
        public static MessageBoxExButtons QuestionContinueOperation(string caption)
        {
            return MessageBoxEx.Show(UIEnvironment.MainWindow,
                ElementCommands.QUESTION_CONTINUE_WITH_OPERATION,
                string.IsNullOrEmpty(caption) ? AppConfiguration.ApplicationName : caption,
                MessageBoxExButtons.OKCancel, SystemIcons.Warning);
        }
    }
}
