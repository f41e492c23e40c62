using System.Collections.Generic;
using System.Linq;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio;
using static ABB.Robotics.RobotStudio.Selection;
using ValleTia.StationLogic;

namespace ValleTia.ElementCommands
{
    /// <summary>
    /// Command handler to exercise the selection interface.
    /// Allows to select all targets connected to selected move instruction or path procedures.
    /// </summary>
    public class FindTargetsFromMoveInstructions
    {
        private FindTargetsFromMoveInstructions()
        {
        }


        /// <summary>
        /// Handle for registering UI events
        /// </summary>
        public static void Register()
        {
            CommandBarButton cmd = CommandBarButton.FromID("FindTargetsFromMoveInstructions");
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
            Station station = Station.ActiveStation;
            if (station == null)
                return;

            // With an empty selection the selection is left untouched.
            if (SelectedObjects.Count == 0)
                return;

            // Copied before clearing, because the loop refills the same selection collection.
            object[] selObjs = SelectedObjects.ToArray();
            SelectedObjects.Clear();

            foreach (object obj in selObjs)
            {
                // Selected objects that are neither move instructions nor paths are dropped from
                // the new selection.
                if (obj is RsMoveInstruction)
                {
                    List<ProjectObject> projectObject = ElementServices.FindMoveInstructionTargets(obj as RsMoveInstruction);
                    SelectedObjects.AddRange(projectObject);
                }
                if (obj is RsPathProcedure)
                {
                    RsPathProcedure path = obj as RsPathProcedure;

                    IEnumerable<RsMoveInstruction> moveInstructions = path.Instructions.OfType<RsMoveInstruction>();

                    // A target referenced by several instructions in the path is passed to
                    // AddRange once per instruction.
                    IEnumerable<ProjectObject> projectObjects = moveInstructions.SelectMany(i => ElementServices.FindMoveInstructionTargets(i));

                    SelectedObjects.AddRange(projectObjects);
                }
            }

        }//cmd_ExecuteCommand
        
        /// <summary>
        /// Event-Handler for the 'UpdateCommandUI' event.
        /// Enables / disables the command UI based on user selection.
        /// </summary>
        /// <param name="sender">The object which raised the event</param>
        /// <param name="e">Event arguments</param>
        static void cmd_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e)
        {
            Station station = Station.ActiveStation;
            if (station == null)
                return;

            ProjectSelection selection = SelectedObjects;
            // With an empty selection, e.Enabled keeps whatever value it already had.
            if (selection.Count == 0)
                return;

            // Enabled only if every selected object is a move instruction or a path with at least
            // one move instruction. The first other object disables the command and ends the
            // check.
            foreach (object obj in selection)
            {
                if (obj is RsMoveInstruction)
                {
                    e.Enabled = true;
                }
                else if (obj is RsPathProcedure)
                {
                    if (AtLeastOneMoveInstructionInPath((RsPathProcedure)obj))
                    {
                        e.Enabled = true;
                        continue;
                    }
                    else
                    {
                        e.Enabled = false;
                        return;
                    }
                }
                else
                {
                    e.Enabled = false;
                    return;
                }
            }

        }//cmd_UpdateCommandUI

        private static bool AtLeastOneMoveInstructionInPath(RsPathProcedure path)
        {
            // A null path counts as having no move instructions.
            if (path == null)
                return false;

            foreach (RsInstruction instr in path.Instructions)
                if (instr is RsMoveInstruction)
                    return true;

            return false;
        }
    }//class FindTargetsFromMoveInstructions
}//namespace ValleTia.ElementCommands
