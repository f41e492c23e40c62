using ValleTia.GUISupport;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio.UI;

namespace ValleTia.ElementCommands
{
    /// <summary>
    /// Holder for Move Instruction Creation UI
    /// </summary>
    public static class DragDropCreateMoveInstructionUI
    {
        #region Dialogs

        /// <summary>
        /// Show this dialog if no process template supports the operation
        /// </summary>
        public static void DialogNoTemplateThatSupportsOperationExists(string datatype)
        {
            // The data type name is placed into the NO_TEMPLATE_EXISTS text.
            string message = string.Format(ElementCommands.NO_TEMPLATE_EXISTS, datatype);
            ShellTaskDialog.ShowInfoMessage(message);
        }

        public static void DialogSingleExtAxInTaskWarning()
        {
            // Only informs; nothing is changed or blocked here, so the caller decides whether the
            // operation goes on.
            string text = ElementCommands.EXTAX_IN_TASK_WARNING;
            ShellTaskDialog.ShowInfoMessage(text);
        }
        #endregion
    }
}
