/*
 * Adds two command groups that copy or move the selected instructions into another path procedure.
 * The drop-down lists every path of the station and controller tasks, leaving out any path that
 * already holds a selected instruction. Both execute handlers record each instruction's current
 * parent path and pass everything to the six-argument Execute. That method checks that the target
 * task knows every instruction name, gets the data policy from DecideReferencingDataCopyPolicy,
 * and inserts the instructions one at a time inside a single named undo step. Any exception rolls
 * the whole step back and logs a failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio.UI;
using ValleTia.StationLogic;
using System.Windows.Forms;

namespace ValleTia.ElementCommands
{
    public sealed class MoveInstructionsToPathCommandHandler
    {
        /// <summary>
        /// Each group gets a display handler that fills its list and an execute handler that
        /// receives the chosen path back through e.Tag.
        /// </summary>
        internal static void Register()
        {
            CommandBarButtonGroup cmdCopyToPos = CommandBarButtonGroup.FromID("CopyInstructionToPathList");
            cmdCopyToPos.ExecuteCommand += new CommandGroupExecuteCommandEventHandler(cmdCopy_ExecuteCommand);
            cmdCopyToPos.DisplayCommandGroup += new DisplayCommandGroupEventHandler(cmdCopy_DisplayCommandGroup);

            CommandBarButtonGroup cmdMoveToPos = CommandBarButtonGroup.FromID("MoveInstructionToPathList");
            cmdMoveToPos.ExecuteCommand += new CommandGroupExecuteCommandEventHandler(cmdMove_ExecuteCommand);
            cmdMoveToPos.DisplayCommandGroup += new DisplayCommandGroupEventHandler(cmdMove_DisplayCommandGroup);
        }

        private static void cmdCopy_ExecuteCommand(object sender, CommandGroupExecuteCommandEventArgs e)
        {
            // e.Tag is the RsPathProcedure that AddItems attached to the chosen item. A null
            // anchor means the instructions are appended at the end of that path.
            Execute(e.Tag as RsPathProcedure, null, Selection.SelectedObjects.ToArray(), true);
        }

        /// <summary>
        /// The display handler only offers the command when every selected object's type is an
        /// RsInstruction type, which is what makes this cast step meaningful.
        /// </summary>
        private static void Execute(RsPathProcedure targetPath, RsInstruction instructionBefore, object[] instructions, bool copy)
        {
            List<RsInstruction> moveInstructions = new List<RsInstruction>();
            foreach (object o in instructions)
            {
                RsInstruction instruction = o as RsInstruction;

                moveInstructions.Add(instruction);
            }

            Execute(targetPath, instructionBefore, moveInstructions, copy);
        }

        public static void Execute(RsPathProcedure targetPath, RsInstruction instructionBefore, List<RsInstruction> instructions, bool copy)
        {
            // Parents are captured before anything moves, because a moved instruction's Parent
            // changes. The main Execute still needs the original path for removal and for its
            // module name.
            Dictionary<RsInstruction, RsPathProcedure> parents = new Dictionary<RsInstruction, RsPathProcedure>();
            foreach (RsInstruction inst in instructions)
            {
                parents.Add(inst, inst.Parent as RsPathProcedure);
            }

            Execute(targetPath, instructionBefore, instructions, parents, copy, false);
        }


        /// <summary>
        /// parents must hold an entry for every instruction in the list, path calls included,
        /// because each one is looked up inside the loop. When fromVoid is true, moved instructions
        /// are not removed from a parent before they are inserted.
        /// </summary>
        public static void Execute(RsPathProcedure targetPath, RsInstruction instructionBefore, List<RsInstruction> instructions, Dictionary<RsInstruction, RsPathProcedure> parents, bool copy, bool fromVoid)
        {
            // Only a path whose parent is a task is a valid target. Any other target makes the
            // call return without a message.
            RsTask targetTask = targetPath.Parent as RsTask;
            if (targetTask == null)
                return;

            int moveCount = 0;
            List<string> instructionNames = new List<string>();
            bool hasMove = false;
            RsTask sourceTask = null;
            foreach (RsInstruction instruction in instructions)
            {
                // Path calls are left out of the name check, the move detection and the
                // source-task choice, but the loop below still inserts them.
                if (instruction is RsPathCallInstruction)
                    continue;

                instructionNames.Add(instruction.Name);
                if (!hasMove)
                    hasMove = instruction is RsMoveInstruction;
                // Only the first non-call instruction sets the source task; the rest are not
                // checked against it. If the selection holds only path calls, sourceTask stays
                // null and hasMove stays false. The policy step then picks AllData without asking
                // anything.
                if (sourceTask == null)
                    sourceTask = parents[instruction].Parent as RsTask;
            }

            string commandCaption = copy ? ElementCommands.CMD_COPY_INSTRUCTION_TO_PATH : ElementCommands.CMD_MOVE_INSTRUCTION_TO_PATH;
            // This check runs before the undo step is named or anything is changed, so a missing
            // description leaves the station untouched.
            List<string> missingNames = ElementCommandServices.FindMissingInstructionDescriptions(instructionNames, targetTask);
            if (missingNames.Count > 0)
            {
                MessageBox.Show(ElementCommands.DESCRIPTION_MISSING_IN_DESTINATION_TASK, commandCaption, MessageBoxButtons.OK);
                return;
            }

            ElementCommandServices.CopyDataPolicy policy;
            InterTaskTranslation translation;
            DecideReferencingDataCopyPolicy(sourceTask, targetTask, copy, hasMove, commandCaption, out policy, out translation);

            // The value starts at Ask and is passed by ref to the copy helpers. Whatever they set
            // it to carries over to the later instructions in this batch.
            ElementCommandServices.DataExistsPolicy dataPolicy = ElementCommandServices.DataExistsPolicy.Ask;

            // Naming the undo step groups all of the edits below, so either catch block can roll
            // them back together.
            Project.UndoContext.CurrentUndoStepName = commandCaption;
            try
            {
                // One map is shared by the whole batch, so the helpers can see data that was
                // already mapped for an earlier instruction.
                Dictionary<object, object> moveDataReferenceMap = new Dictionary<object, object>();

                foreach (RsInstruction inst in instructions)
                {
                    ++moveCount;

                    // In copy mode a fresh copy is inserted and the original stays in place. In
                    // move mode the same object is first detached from its recorded parent and
                    // then reinserted.
                    RsInstruction source = copy ? inst.Copy() as RsInstruction : inst;
                    if (!copy && !fromVoid)
                    {
                        RsPathProcedure parent = parents[inst];
                        parent.Instructions.Remove(inst);
                    }

                    if (instructionBefore == null)
                    {
                        targetPath.Instructions.Add(source);
                    }
                    else
                    {
                        // Each inserted instruction becomes the anchor for the next one. Without
                        // this, every instruction in the batch would be placed against the same
                        // original anchor.
                        targetPath.Instructions.Add(source, instructionBefore);
                        instructionBefore = source;
                    }

                    // The source module comes from the recorded original parent. The target module
                    // is read only after insertion, from the instruction's new parent.
                    string sourceModuleName = parents[inst].ModuleName;
                    string targetModuleName = ((RsPathProcedure)source.Parent).ModuleName;

                    RsMoveInstruction move = source as RsMoveInstruction;
                    if (move != null)
                    {
                        // Geometric data is read from the original instruction in the source task.
                        // It is copied into the target task and then set on the inserted
                        // instruction.
                        ElementCommandServices.GeometricData moveGeometricData = ElementCommandServices.GetGeometricData(sourceTask, inst as RsMoveInstruction, sourceModuleName);
                        ElementCommandServices.GeometricData newGeometricData = ElementCommandServices.CopyGeometricData(sourceTask, targetTask, moveDataReferenceMap,
                            moveGeometricData, translation, policy, ref dataPolicy, targetModuleName);

                        ElementCommandServices.SetGeometricArguments(move, newGeometricData);
                    }

                    RsActionInstruction actionInst = source as RsActionInstruction;
                    if (actionInst != null)
                    {
                        // Action instructions follow the same read, copy and set pattern for their
                        // sync-reference data, using the same map and the same exists policy.
                        Dictionary<string, RsDataDeclaration> syncRefData = ElementCommandServices.GetSyncRefData(sourceTask, actionInst, sourceModuleName);
                        Dictionary<string, RsDataDeclaration> newSyncRefData = ElementCommandServices.CopySyncRefData(syncRefData, moveDataReferenceMap,
                            targetTask, policy, ref dataPolicy, targetModuleName);
                        ElementCommandServices.SetSyncRefDataArguments(actionInst, newSyncRefData);
                    }
                }

                // moveCount counts every instruction, path calls included, so it is above zero
                // whenever the list was not empty.
                if (moveCount > 0)
                {
                    string moveLogMsg = copy ? ElementCommands.INSTRUCTIONS_COPIED_TO_PATH : ElementCommands.INSTRUCTIONS_MOVED_TO_PATH;
                    Logger.AddMessage(new LogMessage(string.Format(moveLogMsg, moveCount, targetPath.Name), LogMessageSeverity.Information));
                }
            }
            catch (RapidInvalidNameException ex)
            {
                // Both failure paths roll back the whole undo step, including instructions already
                // inserted earlier in the loop. A name failure also logs the name and object type
                // that could not be made unique.
                Project.UndoContext.CancelUndoStep(CancelUndoStepType.Rollback);

                string message = copy ? ElementCommands.COPY_INSTRUCTION_TO_PATH_FAILED : ElementCommands.MOVE_INSTRUCTION_TO_PATH_FAILED;
                Logger.AddMessage(new LogMessage(message, LogMessageSeverity.Error));

                string nameMessage = String.Format(ElementCommands.COULD_NOT_GENERATE_UNIQUE_NAME, ex.Name, ex.RapidObject.TypeDisplayName);
                Logger.AddMessage(new LogMessage(nameMessage, LogMessageSeverity.Error));
            }
            catch (Exception)
            {
                Project.UndoContext.CancelUndoStep(CancelUndoStepType.Rollback);

                string message = copy ? ElementCommands.COPY_INSTRUCTION_TO_PATH_FAILED : ElementCommands.MOVE_INSTRUCTION_TO_PATH_FAILED;
                Logger.AddMessage(new LogMessage(message, LogMessageSeverity.Error));
            }
        }//End of Execute

        /// <summary>
        /// Between different tasks, all referenced data is copied. If a move instruction is
        /// involved, the user is asked whether the tool and work object should be translated;
        /// otherwise translation stays NotApplicable. Within one task, no data is copied, except
        /// when copying move instructions and the user agrees to new targets, which gives
        /// OnlyRefRobtarget. For example, copying a move instruction within its own task gives
        /// OnlyRefRobtarget on Yes and NoData on No. Moving it within its own task asks nothing.
        /// </summary>
        internal static void DecideReferencingDataCopyPolicy(RsTask sourceTask, RsTask targetTask, bool copy, bool containsMoveInstruction,
            string commandCaption, out ElementCommandServices.CopyDataPolicy copyPolicy, out InterTaskTranslation translation)
        {
            bool moveInEqualTask = sourceTask == targetTask;

            translation = InterTaskTranslation.NotApplicable;
            if (!moveInEqualTask)
            {
                copyPolicy = ElementCommandServices.CopyDataPolicy.AllData;
                // Also ask if Tool and Work Object should be translated to reflect the new tasks position in the cell.
                if (containsMoveInstruction)
                {
                    string sourceSystemName;
                    RsIrc5Controller controller = sourceTask.Parent as RsIrc5Controller;
                    if (controller != null)
                    {
                        // For an IRC5 controller, the question names the last segment of its
                        // system path; for any other parent, it uses the parent's name.
                        sourceSystemName = System.IO.Path.GetFileName(controller.SystemPath);
                    }
                    else
                    {
                        sourceSystemName = sourceTask.Parent.Name;
                    }
                    string message = String.Format(ElementCommands.MOVE_TASKDATA_QUESTION_REPOSITION_TOOLWOBJ,
                        sourceSystemName, sourceTask.Name);
                    if (DialogResult.Yes == MessageBox.Show(message, commandCaption, MessageBoxButtons.YesNo))
                    {
                        translation = InterTaskTranslation.Enabled;
                    }
                    else
                    {
                        translation = InterTaskTranslation.Disabled;
                    }
                }
            }
            else
            {
                // Move within the same task means no need to move data refs.
                copyPolicy = ElementCommandServices.CopyDataPolicy.NoData;
                // The non-short-circuit & gives the same result here as &&, because both operands
                // are plain bools.
                if (containsMoveInstruction & copy)
                {
                    if (DialogResult.Yes == MessageBox.Show(ElementCommands.CREATE_NEW_TARGETS_MESSAGE, ElementCommands.CREATE_NEW_TARGETS_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                        copyPolicy = ElementCommandServices.CopyDataPolicy.OnlyRefRobtarget;
                }
            }
        }//End of DecideReferencingDataCopyPolicy

        /// <summary>
        /// The list is filled only when a station is active and every selected object is an
        /// instruction type. Paths that contain a selected instruction are excluded from it.
        /// </summary>
        private static void cmdCopy_DisplayCommandGroup(object sender, DisplayCommandGroupEventArgs e)
        {
            Station station = Station.ActiveStation;
            if (station == null)
                return;

            Type[] types = Selection.SelectedObjects.GetTypes();
            if (types.Length == 0 || !types.All(typeof(RsInstruction).IsAssignableFrom))
                return;

            List<RsPathProcedure> forbiddenPaths = new List<RsPathProcedure>();
            foreach (object o in Selection.SelectedObjects)
            {
                // If a selected object's parent is not a path procedure, the entry added is null,
                // which matches no listed path.
                forbiddenPaths.Add(((ProjectObject)o).Parent as RsPathProcedure);
            }

            foreach (RsTask task in station.GetTasksFromStationAndControllers(true))
            {
                AddItems(task, forbiddenPaths, e);
            }
        }//End of cmdCopy_DisplayCommandGroup

        private static void cmdMove_ExecuteCommand(object sender, CommandGroupExecuteCommandEventArgs e)
        {
            Execute(e.Tag as RsPathProcedure, null, Selection.SelectedObjects.ToArray(), false);
        }

        private static void cmdMove_DisplayCommandGroup(object sender, DisplayCommandGroupEventArgs e)
        {
            // The move list is the same as the copy list.
            cmdCopy_DisplayCommandGroup(sender, e);
        }

        /// <summary>
        /// Each item is labelled with the task's full display name, a slash and the path name. Its
        /// tag is the path, which the execute handlers read back.
        /// </summary>
        private static void AddItems(RsTask task, List<RsPathProcedure> forbiddenPaths, DisplayCommandGroupEventArgs e)
        {
            foreach (RsPathProcedure path in task.PathProcedures)
            {
                if (forbiddenPaths.Contains(path))
                    continue;

                string taskName = MoveElementServices.GetFullTaskDisplayName(task);
                e.AddItem(taskName + "/" + path.DisplayName, path);
            }
        }//End of AddItems
    }//End of class
}
