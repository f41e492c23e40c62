using System.Linq;
using ValleTia.GUISupport;
using static ABB.Robotics.RobotStudio.Selection;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio.Environment;

namespace ValleTia.ElementCommands
{
    /// <summary>
    /// Command handler to find the reference path in a path call
    /// </summary>
    class FindPathFromPathCall : CommandHandlerBaseSync
    {

        /// <summary>
        /// Event-Handler for the 'OnExecute' event.
        /// Initiates the correct action based on user selection.
        /// </summary>
        /// <param name="id">The id of the command sent from the command ui</param>
        public override void OnExecute(string id)
        {
            //This command only works for one object

            RsPathCallInstruction callInstruction = (RsPathCallInstruction)SelectedObjects.SingleSelectedObject;

            // The cast relies on OnUpdateUi enabling the command only when a single path call
            // resolves to a procedure.
            SelectedObjects.Clear();
            SelectedObjects.Add(callInstruction.FindPathProcedure());
        }//OnExecute

        /// <summary>
        /// Event-Handler for the 'OnUpdateUi' event.
        /// Enables / disables the command UI based on user selection.
        /// </summary>
        /// <param name="id">The id of the command sent from the command ui</param>
        /// <param name="args">Event arguments</param>
        public override void OnUpdateUi(string id, UpdateCommandUIEventArgs args)
        {
            RsPathCallInstruction callInstruction = SelectedObjects.SingleSelectedObject as RsPathCallInstruction;

            // The procedure lookup also runs here, so the command stays disabled for calls whose
            // path cannot be found.
            args.Enabled = callInstruction != null && callInstruction.FindPathProcedure() != null;
        }//OnUpdateUi
    }//class
}//namespace ValleTia.ElementCommands
