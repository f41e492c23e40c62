/*
 * Toggles the inline flag of selected targets and joint targets from one checkable button. The UI
 * update works out the checked state from the selection and mirrors it into the button's
 * DefaultChecked. The execute handler then sets each selected target to the opposite of that
 * stored state, so execute relies on an update having run first.
 */
using static ABB.Robotics.RobotStudio.Selection;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;

namespace ValleTia.ElementCommands
{
    class InlineTargetsCommandHandler
    {
        public static void Register()
        {
            CommandBarButton.FromID("InlineTarget").ExecuteCommand += new ExecuteCommandEventHandler(cmdInlineTarget_ExecuteCommand);
            CommandBarButton.FromID("InlineTarget").UpdateCommandUI += new UpdateCommandUIEventHandler(cmdInlineTarget_UpdateCommandUI);
        }

        private static void cmdInlineTarget_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e)
        {
            // inlineTargets holds the flag of the most recently examined target, not a running
            // combination.
            bool targetsSelected = false, inlineTargets = false;

            // Any exception while reading the selection is swallowed, leaving e as it was.
            try
            {
                object[] targets = SelectedObjects.ToArray();

                foreach (object obj in targets)
                {
                    if (obj is RsTarget)
                    {
                        targetsSelected = true;
                        //	if all targets are inline, the button should be checked
                        inlineTargets = (obj as RsTarget).RobTarget.IsInline;
                    }
                    else if (obj is RsJointTarget)
                    {
                        targetsSelected = true;
                        inlineTargets = (obj as RsJointTarget).IsInline;
                    }

                    // The loop stops at the first non-inline target, so the button ends up checked
                    // only when every selected target is inline. For example, a selection of
                    // inline, not inline, inline stops at the second target and is left unchecked.
                    if (targetsSelected && !inlineTargets) break;
                }

                e.Enabled = targetsSelected;
                e.Checked = inlineTargets;

                CommandBarButton cmdtmp;
                // DefaultChecked is written only when it differs, and it stores the state that
                // execute will invert.
                if ((cmdtmp = sender as CommandBarButton) != null)
                    if (cmdtmp.DefaultChecked != inlineTargets)
                        cmdtmp.DefaultChecked = inlineTargets;
            }
            catch
            { }
        }

        private static void cmdInlineTarget_ExecuteCommand(object sender, ExecuteCommandEventArgs e)
        {
            CommandBarButton cmd = sender as CommandBarButton;

            if (cmd == null) return;

            try
            {
                // If all selected targets were inline (checked), this clears the flag on each one;
                // otherwise it sets the flag on each.
                bool isInlineEnabled = !cmd.DefaultChecked;

                object[] targets = SelectedObjects.ToArray();

                foreach (object obj in targets)
                {
                    // Selected objects that are neither kind of target are left untouched.
                    if (obj is RsTarget)
                        (obj as RsTarget).RobTarget.IsInline = isInlineEnabled;
                    else if (obj is RsJointTarget)
                        (obj as RsJointTarget).IsInline = isInlineEnabled;
                }
            }
            catch
            {
            }
        }
    }
}
