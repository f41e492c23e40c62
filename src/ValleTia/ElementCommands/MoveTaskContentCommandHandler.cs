/*
 * Copies or moves the whole content of the single selected RAPID task into another task picked
 * from a command-bar list. The display handler offers every other task from the station and its
 * controllers that ElementCommandServices judges more or less empty, and tags each item with its
 * task. The execute handler reads that tag and picks copy or move from the sender's list ID. It
 * refuses when instruction descriptions are missing, asks whether tools and workobjects should be
 * repositioned, then runs the transfer and logs the result and any warnings.
 */
using System.Collections.Generic;
using System.IO;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using static ABB.Robotics.RobotStudio.Project;
using ABB.Robotics.RobotStudio.Stations;
using ValleTia.StationLogic;
using System.Windows.Forms;
using static ABB.Robotics.RobotStudio.Selection;

namespace ValleTia.ElementCommands
{
    class MoveTaskContentCommandHandler
    {
        /// <summary>
        /// Both lists share the same handlers, and the execute handler's switch on the sender ID
        /// must match these ID strings.
        /// </summary>
        [PredefinedCommandHandlerMethod]
        public static void Register()
        {
            {
                CommandBarButtonGroup group = CommandBarButtonGroup.FromID("MoveTaskContentList");
                group.ExecuteCommand += cmdCopyMoveTaskContent_ExecuteCommand;
                group.DisplayCommandGroup += cmdCopyMoveTaskContent_DisplayCommandGroup;
            }
            {
                CommandBarButtonGroup group = CommandBarButtonGroup.FromID("CopyTaskContentList");
                group.ExecuteCommand += cmdCopyMoveTaskContent_ExecuteCommand;
                group.DisplayCommandGroup += cmdCopyMoveTaskContent_DisplayCommandGroup;
            }
        }

        /// <summary>
        /// Logs the different-mechanism-model warning only when CheckIfSameMechanismModel reports
        /// that the two tasks differ; otherwise it does nothing.
        /// </summary>
        internal static void LogIfDifferentMechanismModel(RsTask task1, RsTask task2)
        {
            if (MoveElementServices.CheckIfSameMechanismModel(task1, task2))
            {
                return;
            }
            Logger.AddMessage(new LogMessage(ElementCommands.MOVE_TASKDATA_DIFFERENT_MECHMODEL, LogMessageSeverity.Warning));
        }

        private static void cmdCopyMoveTaskContent_DisplayCommandGroup(object sender, DisplayCommandGroupEventArgs e)
        {
            Station station = Station.ActiveStation;
            if (station == null)
            {
                return;
            }

            // Only a single selected task produces items; a multiple selection or a non-task
            // selection leaves the list empty.
            RsTask sourceTask = SelectedObjects.SingleSelectedObject as RsTask;
            if (sourceTask == null)
            {
                return;
            }

            List<RsTask> tasks = MoveElementServices.GetTasksFromStationAndControllers(station, true);

            foreach (var task in tasks)
            {
                // The source task is left out of the list, and only tasks judged more or less
                // empty are offered as destinations.
                if (task != sourceTask && ElementCommandServices.IsTaskMoreOrLessEmpty(task))
                {
                    // Items are labelled mechanism/task, so a task without a mechanism gets a
                    // label that starts with a slash, such as "/Task1".
                    string path = task.Mechanism != null ? task.Mechanism.Name : string.Empty;
                    e.AddItem(path + "/" + task.Name, task);
                }
            }
        }

        /// <summary>
        /// Returns silently unless there is an active station, a task in the item tag and exactly
        /// one selected task.
        /// </summary>
        private static void cmdCopyMoveTaskContent_ExecuteCommand(object sender, CommandGroupExecuteCommandEventArgs e)
        {
            Station station = Station.ActiveStation;
            RsTask destTask = e.Tag as RsTask;
            if (station == null)
            {
                return;
            }
            if (destTask == null)
            {
                return;
            }

            RsTask sourceTask = SelectedObjects.SingleSelectedObject as RsTask;
            if (sourceTask == null)
            {
                return;
            }

            bool copy;
            switch (((CommandBarButtonGroup)sender).Id)
            {
                case "MoveTaskContentList":
                    copy = false;
                    break;
                case "CopyTaskContentList":
                    copy = true;
                    break;
                default:
                    return;
            }

            string title = copy ? ElementCommands.CMD_COPY_TASK_CONTENT : ElementCommands.CMD_MOVE_TASK_CONTENT;

            // This check runs before the undo step is named, so a refusal changes nothing and only
            // shows a message box. Any missing description blocks the whole operation.
            List<string> missingInstructionDescriptions = ElementCommandServices.FindMissingInstructionDescriptions(sourceTask, destTask);
            if (missingInstructionDescriptions.Count > 0)
            {
                MessageBox.Show(ElementCommands.MOVE_TASKDATA_INSTRUCTIONDESCRIPTIONS_MISSING, title, MessageBoxButtons.OK);
                return;
            }

            UndoContext.CurrentUndoStepName = title;
            try
            {
                InterTaskTranslation translation = InterTaskTranslation.keep;

                string taskControllerName;
                // The question names the source's controller. For an RsIrc5Controller parent this
                // is the last segment of its SystemPath, so a path ending in MySystem gives
                // MySystem; for any other parent it is the parent's Name.
                RsIrc5Controller taskController = sourceTask.Parent as RsIrc5Controller;
                if (taskController != null)
                {
                    taskControllerName = Path.GetFileName(taskController.SystemPath);
                }
                else
                {
                    taskControllerName = sourceTask.Parent.Name;
                }
                string question = string.Format(ElementCommands.MOVE_TASKDATA_QUESTION_REPOSITION_TOOLWOBJ, taskControllerName, sourceTask.Name);
                // Yes selects wobj translation; No leaves keep.
                DialogResult repositionToolsWobjsResult = MessageBox.Show(question, title, MessageBoxButtons.YesNo);
                if (repositionToolsWobjsResult == DialogResult.Yes)
                {
                    translation = InterTaskTranslation.wobj;
                }

                if (copy)
                {
                    ElementServices.CopyTaskContent(sourceTask, destTask, translation);
                }
                else
                {
                    ElementServices.MoveTaskContent(sourceTask, destTask, translation);
                }
                string message = string.Format(copy ? ElementCommands.TASK_CONTENT_COPIED : ElementCommands.TASK_CONTENT_MOVED, sourceTask.Name, destTask.Name);
                Logger.AddMessage(new LogMessage(message, LogMessageSeverity.Information));

                // This is the same check that LogIfDifferentMechanismModel performs, written
                // inline.
                if (!MoveElementServices.CheckIfSameMechanismModel(sourceTask, destTask))
                {
                    Logger.AddMessage(new LogMessage(ElementCommands.MOVE_TASKDATA_DIFFERENT_MECHMODEL, LogMessageSeverity.Warning));
                }

                // Whenever the user declined repositioning, a base-frame warning is logged in
                // addition to the result message.
                if (translation != InterTaskTranslation.wobj)
                {
                    message = copy ? ElementCommands.COPY_TASKDATA_WORKOBJECT_BF_CHANGED : ElementCommands.MOVE_TASKDATA_WORKOBJECT_BF_CHANGED;
                    Logger.AddMessage(new LogMessage(message, LogMessageSeverity.Warning));
                }
            }
            catch (RapidInvalidNameException ex)
            {
                // Only naming clashes are caught here: the failure and the name with its RAPID
                // type are logged, and any other exception leaves the handler.
                string errMsg = copy ? ElementCommands.COPY_TASK_CONTENT_FAILED : ElementCommands.MOVE_TASK_CONENT_FAILED;
                Logger.AddMessage(new LogMessage(errMsg, LogMessageSeverity.Error));
                errMsg = string.Format(ElementCommands.COULD_NOT_GENERATE_UNIQUE_NAME, ex.Name, ex.RapidObject.TypeDisplayName);
                Logger.AddMessage(new LogMessage(errMsg, LogMessageSeverity.Error));
            }
        }
    }
}
