/*
 * Adds two command groups that move or copy whole path procedures into another task. A selection
 * is accepted only when every selected object is a path procedure under the same task as the first
 * one. The list offers every other station and controller task. Execute checks that the target
 * task has descriptions for all instruction names and reuses the instruction handler's policy
 * decision. It then moves or copies each path under one named undo step, copying referenced data
 * unless the policy is NoData. Each path gets a log entry, and a failure rolls back the step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio.UI;
using ValleTia.StationLogic;

namespace ValleTia.ElementCommands
{
    public static class MovePathToTaskCommandHandler
    {
        public static void Register()
        {
            CommandBarButtonGroup cmdMovePathToTaskGroup = CommandBarButtonGroup.FromID("MovePathToTaskList");
            cmdMovePathToTaskGroup.ExecuteCommand += cmdMovePathToTask_ExecuteCommand;
            cmdMovePathToTaskGroup.DisplayCommandGroup += cmdMovePathToTask_DisplayCommandGroup;

            CommandBarButtonGroup cmdCopyPathToTaskGroup = CommandBarButtonGroup.FromID("CopyPathToTaskList");
            cmdCopyPathToTaskGroup.ExecuteCommand += cmdCopyPathToTask_ExecuteCommand;
            cmdCopyPathToTaskGroup.DisplayCommandGroup += cmdCopyPathToTask_DisplayCommandGroup;
        }

        private static void cmdMovePathToTask_ExecuteCommand(object sender, CommandGroupExecuteCommandEventArgs e)
        {
            // The same selection rule as the display handler is applied again when the command
            // runs.
            RsPathProcedure[] selectedPaths = GetSelectedPathsInSameTask();
            Execute(e.Tag as RsTask, selectedPaths, false);
        }

        public static void Execute(RsTask targetTask, RsPathProcedure[] sourcePaths, bool copy)
        {
            // The source task is taken from the first path's parent, so sourcePaths must contain
            // at least one path.
            Execute(targetTask, sourcePaths, sourcePaths[0].Parent as RsTask, copy, false);
        }

        public static void Execute(RsTask targetTask, RsPathProcedure[] sourcePaths, RsTask sourceTask, bool copy, bool fromVoid)
        {
            bool hasMove = false;

            List<string> instructionNames = new List<string>();
            // Instruction names are collected across all paths, skipping path calls. hasMove
            // becomes true as soon as any path contains a move instruction.
            foreach (RsPathProcedure sourcePath in sourcePaths)
            {
                foreach (RsInstruction inst in sourcePath.Instructions)
                {
                    if (inst is RsPathCallInstruction)
                        continue;
                    instructionNames.Add(inst.Name);
                    if (!hasMove)
                        hasMove = inst is RsMoveInstruction;
                }
            }

            string commandCaption = copy ? ElementCommands.CMD_COPY_PATH_TO_TASK : ElementCommands.CMD_MOVE_PATH_TO_TASK;
            // This check runs before the undo step is named, so a missing description changes
            // nothing.
            List<string> missingNames = ElementCommandServices.FindMissingInstructionDescriptions(instructionNames, targetTask);
            if (missingNames.Count > 0)
            {
                MessageBox.Show(ElementCommands.DESCRIPTION_MISSING_IN_DESTINATION_TASK, commandCaption, MessageBoxButtons.OK);
                return;
            }

            ElementCommandServices.CopyDataPolicy copyPolicy;
            InterTaskTranslation translation;
            MoveInstructionsToPathCommandHandler.DecideReferencingDataCopyPolicy(sourceTask, targetTask, copy, hasMove, commandCaption, out copyPolicy, out translation);

            // The value is passed by ref, so what CopyReferencingData sets it to applies to the
            // later paths in this batch.
            ElementCommandServices.DataExistsPolicy existsPolicy = ElementCommandServices.DataExistsPolicy.Ask;

            Project.UndoContext.CurrentUndoStepName = commandCaption;
            try
            {
                // One map is shared across all paths, so data referenced from several paths can be
                // seen as already handled.
                Dictionary<object, object> copiedReferencedData = new Dictionary<object, object>();

                foreach (RsPathProcedure path in sourcePaths)
                {
                    RsPathProcedure movedPath = null;

                    if (copy)
                    {
                        // Copying returns a new path in the target task. Moving relocates the
                        // original object and also passes the whole selection to the helper.
                        movedPath = ElementCommandServices.CopyPathProcedureToTask(targetTask, path);
                    }
                    else
                    {
                        ElementCommandServices.MovePathProcedureToTask(targetTask, path, sourcePaths);
                        movedPath = path;
                    }

                    // NoData comes only from a same-task operation without new targets. In that
                    // case the path's references are left as they are.
                    if (copyPolicy != ElementCommandServices.CopyDataPolicy.NoData)
                    {
                        ElementCommandServices.CopyReferencingData(sourceTask, path, movedPath, translation, copyPolicy,
                            ref existsPolicy, copiedReferencedData);
                    }

                    string message = string.Format(copy ? ElementCommands.PATH_COPIED_TO_TASK : ElementCommands.PATH_MOVED_TO_TASK,
                        path.Name, MoveElementServices.GetFullTaskDisplayName(targetTask));
                    Logger.AddMessage(new LogMessage(message, LogMessageSeverity.Information));

                    // AllData is only chosen between different tasks, so it logs the inter-task
                    // line. OnlyRefRobtarget is only chosen within one task, so the equality test
                    // always holds when that case is reached. NoData adds no second log line.
                    switch(copyPolicy)
                    {
                        case ElementCommandServices.CopyDataPolicy.AllData:
                            message = string.Format(
                                ElementCommands.REFERENCED_DATA_COPIED_TO_TASK,
                                path.Name, MoveElementServices.GetFullTaskDisplayName(targetTask));
                            Logger.AddMessage(new LogMessage(message, LogMessageSeverity.Information));
                            break;

                        case ElementCommandServices.CopyDataPolicy.OnlyRefRobtarget:
                            if (targetTask == sourceTask)
                            {
                                Logger.AddMessage(new LogMessage(
                                    ElementCommands.REFERENCED_TARGET_COPIED,
                                    LogMessageSeverity.Information));
                            }
                            break;

                        default:
                            break;
                    }

                }
            }
            catch (RapidInvalidNameException ex)
            {
                // The rollback also undoes paths that were moved or copied earlier in this loop.
                Project.UndoContext.CancelUndoStep(CancelUndoStepType.Rollback);

                Logger.AddMessage(new LogMessage(copy ? ElementCommands.COPY_PATH_TO_TASK_FAILED : ElementCommands.MOVE_PATH_TO_TASK_FAILED, LogMessageSeverity.Error));
                string nameMessage = String.Format(ElementCommands.COULD_NOT_GENERATE_UNIQUE_NAME, ex.Name, ex.RapidObject.TypeDisplayName);
                Logger.AddMessage(new LogMessage(nameMessage, LogMessageSeverity.Error));
            }
            catch (Exception)
            {
                Project.UndoContext.CancelUndoStep(CancelUndoStepType.Rollback);
                Logger.AddMessage(new LogMessage(copy ? ElementCommands.COPY_PATH_TO_TASK_FAILED : ElementCommands.MOVE_PATH_TO_TASK_FAILED, LogMessageSeverity.Error));
            }

        }//End of Execute


        /// <summary>
        /// The list holds every task except the one owning the selected paths. For example, paths
        /// selected in task A, with tasks A and B present, offer only B.
        /// </summary>
        private static void cmdMovePathToTask_DisplayCommandGroup(object sender, DisplayCommandGroupEventArgs e)
        {
            Station station = Station.ActiveStation;
            if (station == null)
                return;

            RsPathProcedure[] selectedPaths = GetSelectedPathsInSameTask();
            // A null result means the selection failed the same-task rule, so the list stays
            // empty.
            if (selectedPaths == null || selectedPaths.Count() == 0)
                return;

            var tasks = station.GetTasksFromStationAndControllers(true).Where(t => t != selectedPaths.First().Parent);
            foreach (RsTask task in tasks)
            {
                string taskName = MoveElementServices.GetFullTaskDisplayName(task);
                e.AddItem(taskName, task);
            }
        }

        private static void cmdCopyPathToTask_ExecuteCommand(object sender, CommandGroupExecuteCommandEventArgs e)
        {
            RsPathProcedure[] selectedPaths = GetSelectedPathsInSameTask();
            Execute(e.Tag as RsTask, selectedPaths, true);
        }

        private static void cmdCopyPathToTask_DisplayCommandGroup(object sender, DisplayCommandGroupEventArgs e)
        {
            // The copy list reuses the move list, so the menu never offers copying into the path's
            // own task. Execute itself still handles source equal to target.
            cmdMovePathToTask_DisplayCommandGroup(sender, e);
        }

        /// <summary>
        /// Gets an RsPathProcedure array for all the selected RsPathProcedure objects, in the same task.
        /// </summary>
        /// <returns>RsPathProcedure array.</returns>
        private static RsPathProcedure[] GetSelectedPathsInSameTask()
        {
            Station station = Station.ActiveStation;
            if (station == null)
                return null;

            // An empty selection or a non-path first object gives null here, and the method
            // returns null.
            RsPathProcedure firstPath = Selection.SelectedObjects.FirstOrDefault() as RsPathProcedure;

            if (firstPath == null || !(firstPath.Parent is RsTask))
                return null;

            IEnumerable<RsPathProcedure> selectedPaths = Selection.SelectedObjects.OfType<RsPathProcedure>().Where(p => p.Parent == firstPath.Parent);

            // Any selected object that is not a path of the first path's task makes the counts
            // differ. For example, 3 selected objects with only 2 matching paths gives 2 ≠ 3, and
            // the method returns null rather than a partial array.
            if (Selection.SelectedObjects.Count != selectedPaths.Count())
                return null;

            return selectedPaths.ToArray();
        }
    }//End of class
}
