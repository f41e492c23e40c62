using System;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using static ABB.Robotics.RobotStudio.Project;
using ABB.Robotics.RobotStudio.Stations;
using ValleTia.StationLogic;
using System.Windows.Forms;
using static ABB.Robotics.RobotStudio.Selection;

namespace ValleTia.ElementCommands
{
    /// <summary>
    /// Both workobject list commands, copy and move, call Execute and differ only in the copy flag.
    /// </summary>
    public static class MoveWorkObjectToTaskCommandHandler
    {
        [PredefinedCommandHandlerMethod]
        public static void Register()
        {
            {
                CommandBarButtonGroup group = CommandBarButtonGroup.FromID("MoveWorkobjectToTaskList");
                group.ExecuteCommand += cmdMoveWorkobjectToTask_ExecuteCommand;
                group.DisplayCommandGroup += cmdMoveWorkobjectToTask_DisplayCommandGroup;
            }
            {
                CommandBarButtonGroup group = CommandBarButtonGroup.FromID("CopyWorkobjectToTaskList");
                group.ExecuteCommand += cmdCopyWorkobjectToTask_ExecuteCommand;
                group.DisplayCommandGroup += cmdCopyWorkobjectToTask_DisplayCommandGroup;
            }
        }

        /// <summary>
        /// A fixed workobject prompts the user: Yes gives wobj translation, No gives keep. A
        /// workobject that is not fixed always uses intask with no prompt.
        /// </summary>
        public static void Execute(RsWorkObject workobjectToMoveOrCopy, RsTask targetTask, bool copy)
        {
            string title = copy ? ElementCommands.CMD_COPY_WORKOBJECT_TO_TASK : ElementCommands.CMD_MOVE_WORKOBJECT_TO_TASK;
            UndoContext.CurrentUndoStepName = title;
            try
            {
                InterTaskTranslation translation = InterTaskTranslation.keep;
                bool wasOrIsFixed;
                ElementCommandServices.IsFixedToolOrWobj(workobjectToMoveOrCopy, out wasOrIsFixed);
                if (wasOrIsFixed)
                {
                    string question = ElementCommands.MOVE_TASKDATA_QUESTION_REPOSITION_WOBJ;
                    DialogResult repositionWobjResult = MessageBox.Show(question, title, MessageBoxButtons.YesNo);
                    translation = repositionWobjResult == DialogResult.Yes ? InterTaskTranslation.wobj : InterTaskTranslation.keep;
                }
                else
                {
                    // Not fixed
                    translation = InterTaskTranslation.intask;
                }

                if (copy)
                {
                    ElementCommandServices.CopyWorkobjectToTask(workobjectToMoveOrCopy, targetTask, translation, true);
                }
                else
                {
                    ElementCommandServices.MoveWorkobjectToTask(workobjectToMoveOrCopy, targetTask, translation);
                }
                Logger.AddMessage(new LogMessage(
                    string.Format(copy ? ElementCommands.WOBJ_COPIED_TO_TASK : ElementCommands.WOBJ_MOVED_TO_TASK,
                                  workobjectToMoveOrCopy.Name,
                                  MoveElementServices.GetFullTaskDisplayName(targetTask)),
                                                    LogMessageSeverity.Information));
            }
            catch (RapidInvalidNameException ex)
            {
                // Both failure paths discard the undo step. Only a name clash also reports the
                // conflicting name.
                UndoContext.CancelUndoStep(CancelUndoStepType.Discard);
                Logger.AddMessage(new LogMessage(copy ? ElementCommands.COPY_WOBJ_TO_TASK_FAILED : ElementCommands.MOVE_WOBJ_TO_TASK_FAILED, LogMessageSeverity.Error));
                string errMsg = string.Format(ElementCommands.COULD_NOT_GENERATE_UNIQUE_NAME, ex.Name, ex.RapidObject.TypeDisplayName);
                Logger.AddMessage(new LogMessage(errMsg, LogMessageSeverity.Error));
            }
            catch (Exception)
            {
                UndoContext.CancelUndoStep(CancelUndoStepType.Discard);
                Logger.AddMessage(new LogMessage(copy ? ElementCommands.COPY_WOBJ_TO_TASK_FAILED : ElementCommands.MOVE_WOBJ_TO_TASK_FAILED, LogMessageSeverity.Error));
            }
        }

        private static void cmdMoveWorkobjectToTask_ExecuteCommand(object sender, CommandGroupExecuteCommandEventArgs e)
        {
            RsTask toTask = e.Tag as RsTask;
            if (toTask == null)
                return;
            
            RsWorkObject wobj = SelectedObjects.SingleSelectedObject as RsWorkObject;
            if (wobj == null)
                return;
            Execute(wobj, toTask, false);
        }

        private static void cmdMoveWorkobjectToTask_DisplayCommandGroup(object sender, DisplayCommandGroupEventArgs e)
        {
            DisplayCommandGroup(e, false);
        }
        
        /// <summary>
        /// Lists every task except the workobject's own. Nothing is listed without an active
        /// station or when the single selection is not a workobject.
        /// </summary>
        private static void DisplayCommandGroup(DisplayCommandGroupEventArgs e, bool copy)
        {
            Station station = Station.ActiveStation;
            if (station == null)
            {
                return;
            }

            RsWorkObject wobj = SelectedObjects.SingleSelectedObject as RsWorkObject;
            if (wobj == null)
            {
                return;
            }

            // Skip wobj0, not movable.
            if (!copy && String.Compare(wobj.Name, "wobj0", true) == 0)
            {
                // The comparison ignores case, so "WOBJ0" is also kept out of the move list. Copy
                // still lists it.
                return;
            }

            System.Collections.Generic.List<RsTask> tasks = MoveElementServices.GetTasksFromStationAndControllers(station, true);
            foreach (RsTask task in tasks)
            {
                if (task != wobj.Parent) // skip selection
                {
                    e.AddItem(MoveElementServices.GetFullTaskDisplayName(task), task);
                }
            }
        }

        private static void cmdCopyWorkobjectToTask_ExecuteCommand(object sender, CommandGroupExecuteCommandEventArgs e)
        {
            RsTask toTask = e.Tag as RsTask;
            if (toTask == null)
                return;

            RsWorkObject wobj = SelectedObjects.SingleSelectedObject as RsWorkObject;
            if (wobj == null)
                return;
            Execute(wobj, toTask, true);
        }

        private static void cmdCopyWorkobjectToTask_DisplayCommandGroup(object sender, DisplayCommandGroupEventArgs e)
        {
            DisplayCommandGroup(e, true);
        }
    }
}
