using System.Collections.Generic;
using System.Linq;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio;
using static ABB.Robotics.RobotStudio.Selection;

namespace ValleTia.ElementCommands
{
    /// <summary>
    /// Command handler to exercise the selection interface.
    /// Allows to select all move instructions referencing the selected target.
    /// </summary>
    public class FindMoveInstructionsFromTarget
    {
        /// <summary>
        /// Only used through the static Register method.
        /// </summary>
        private FindMoveInstructionsFromTarget()
        {
        }


        /// <summary>
        /// Handle for registering UI events
        /// </summary>
        public static void Register()
        {
            CommandBarButton cmd = CommandBarButton.FromID("FindMoveInstructionsFromTarget");
            cmd.ExecuteCommand += new ExecuteCommandEventHandler(cmd_ExecuteCommand);
            cmd.UpdateCommandUI +=new UpdateCommandUIEventHandler(cmd_UpdateCommandUI);
        }


        /// <summary>
        /// Event-Handler for the 'ExecuteCommand' event.
        /// Initiates the correct action based on user selection.
        /// </summary>
        /// <param name="sender">The object which raised the event</param>
        /// <param name="e">Event arguments</param>
        static void cmd_ExecuteCommand(object sender, ExecuteCommandEventArgs e)
        {
            // The unchecked cast relies on cmd_UpdateCommandUI having enabled the button only for
            // a single RsTarget with a RobTarget.
            RsTarget target = (RsTarget)SelectedObjects.SingleSelectedObject;

            // Materialized before the selection is cleared, so the query runs against the
            // unchanged selection.
            List<RsMoveInstruction> moveInstructions = target.RobTarget.GetReferencingInstructions().OfType<RsMoveInstruction>().ToList();

            SelectedObjects.Clear();

            SelectedObjects.AddRange(moveInstructions);

        }//cmd_ExecuteCommand
        
        /// <summary>
        /// Event-Handler for the 'UpdateCommandUI' event.
        /// Enables / disables the command UI based on user selection.
        /// </summary>
        /// <param name="sender">The object which raised the event</param>
        /// <param name="e">Event arguments</param>
        static void cmd_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e)
        {
            // With no active station, e.Enabled keeps whatever value it already had.
            if (Station.ActiveStation == null)
                return;
            RsTarget target = SelectedObjects.SingleSelectedObject as RsTarget;

            e.Enabled = target != null && target.RobTarget != null;
        }//cmd_UpdateCommandUI

    }//class FindMoveInstructionsFromTarget
}//namespace ValleTia.ElementCommands
