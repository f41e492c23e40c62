/*
 * Adds "move tool data to task" and "copy tool data to task" submenus to the controller browser.
 * For each submenu, a display handler fills the list with candidate target tasks and tags each
 * item with its RsTask. The execute handler reads that tag back together with the single selected
 * RsToolData and calls Execute. Execute runs the move or copy inside a named undo step, asks
 * whether a fixed tool should be repositioned, and logs the outcome. On any exception it rolls
 * back the step instead of rethrowing.
 */
namespace ValleTia.ElementCommands
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using ABB.Robotics.RobotStudio;
    using ABB.Robotics.RobotStudio.Environment;
    using static ABB.Robotics.RobotStudio.Project;
    using static ABB.Robotics.RobotStudio.Selection;
    using ABB.Robotics.RobotStudio.Stations;
    using ValleTia.StationLogic;

    /// <summary>
    /// Class that handles controller menu operations for moving or copying tool data to other tasks.
    /// </summary>
    public class MoveToolDataToTaskCommandHandler
    {
        /// <summary>
        /// Attaches the four handlers to the two button groups; it must run before the menus are
        /// shown, or the submenus stay empty and do nothing.
        /// </summary>
        public static void Register()
        {
            // Add some command handing for each type of command that is available from each task.
            CommandBarButtonGroup moveGroup = CommandBarButtonGroup.FromID("MoveTooldataToTaskList");
            moveGroup.ExecuteCommand += new CommandGroupExecuteCommandEventHandler(cmdMoveTooldataToTask_ExecuteCommand);
            moveGroup.DisplayCommandGroup += new DisplayCommandGroupEventHandler(cmdMoveTooldataToTask_DisplayCommandGroup);
            //copy command
            CommandBarButtonGroup copyGroup = CommandBarButtonGroup.FromID("CopyTooldataToTaskList");
            copyGroup.ExecuteCommand += new CommandGroupExecuteCommandEventHandler(cmdCopyTooldataToTask_ExecuteCommand);
            copyGroup.DisplayCommandGroup += new DisplayCommandGroupEventHandler(cmdCopyTooldataToTask_DisplayCommandGroup);
        }

        /// <summary>
        /// Sets the undo step name first so that all changes made by ElementCommandServices are
        /// grouped under the command name and can be rolled back together. sourceTask is passed on
        /// unchanged and may be null.
        /// </summary>
        public static void Execute(RsToolData toolDataToMoveOrCopy, RsTask targetTask, bool copy, RsTask sourceTask = null)
        {
            string commandName = copy ? ElementCommands.CMD_COPY_TOOLDATA_TO_TASK : ElementCommands.CMD_MOVE_TOOLDATA_TO_TASK;
            UndoContext.CurrentUndoStepName = commandName;
            try
            {
                // This initial value is always overwritten by one of the two branches below.
                InterTaskTranslation translate = InterTaskTranslation.Affixed;

                // check if tooldata is wobj fixed ...
                bool isFixed;
                // The result comes back only through the out parameter; for a fixed tool the user
                // decides whether it is repositioned.
                ElementCommandServices.IsFixedToolOrWobj(toolDataToMoveOrCopy, out isFixed);
                if (isFixed)
                {
                    DialogResult result = MessageBox.Show(ElementCommands.MOVE_TASKDATA_QUESTION_REPOSITION_FIXED_TOOL, commandName, MessageBoxButtons.YesNo);
                    // Yes gives ConversionRequired and No gives Standard; the dialog has no
                    // Cancel, so the operation always continues.
                    translate = (result == DialogResult.Yes) ? InterTaskTranslation.ConversionRequired : InterTaskTranslation.Standard;
                }
                else
                {   // Dependent on a Wobj that FRAME affixed
                    // Distance between the Wobj and the tool stays the same after the move.
                    translate = InterTaskTranslation.Affixed;
                }

                // The copy and move calls take the same arguments and differ only in whether the
                // source tool data stays behind.
                if (copy)
                {
                    ElementCommandServices.CopyToolDataToTask(toolDataToMoveOrCopy, targetTask, translate, sourceTask);
                }
                else
                {
                    ElementCommandServices.MoveToolDataToTask(toolDataToMoveOrCopy, targetTask, translate, sourceTask);
                }

                // Reached only when the copy or move returned without an exception; logs the tool
                // name and the full display name of the target task.
                Logger.AddMessage(new LogMessage(string.Format(copy ? ElementCommands.TOOL_COPIED_TO_TASK : ElementCommands.TOOL_MOVED_TO_TASK, toolDataToMoveOrCopy.Name, MoveElementServices.GetFullTaskDisplayName(targetTask)), LogMessageSeverity.Information));
            }
            catch (RapidInvalidNameException e)
            {
                // Rolls back the partial changes of this undo step, then logs the generic failure
                // and a second message naming the offending name and the type of the object that
                // raised the exception.
                UndoContext.CancelUndoStep(CancelUndoStepType.Rollback);
                Logger.AddMessage(new LogMessage(copy ? ElementCommands.COPY_TOOL_TO_TASK_FAILED : ElementCommands.MOVE_TOOL_TO_TASK_FAILED, LogMessageSeverity.Error));
                string msg = string.Format(ElementCommands.COULD_NOT_GENERATE_UNIQUE_NAME, e.Name, e.RapidObject.TypeDisplayName);
                Logger.AddMessage(new LogMessage(msg, LogMessageSeverity.Error));
            }
            catch (Exception)
            {
                // Any other exception is swallowed after rollback, and only the generic failure
                // message is logged.
                UndoContext.CancelUndoStep(CancelUndoStepType.Rollback);
                Logger.AddMessage(new LogMessage(copy ? ElementCommands.COPY_TOOL_TO_TASK_FAILED : ElementCommands.MOVE_TOOL_TO_TASK_FAILED, LogMessageSeverity.Error));
            }
        }

        /// <summary>
        /// The tag is the RsTask that DisplayCommandGroup attached to the item; without it, or
        /// without exactly one selected tool data, the click does nothing.
        /// </summary>
        static void cmdMoveTooldataToTask_ExecuteCommand(Object sender, CommandGroupExecuteCommandEventArgs e)
        {
            RsTask targetTask = e.Tag as RsTask;
            if (targetTask == null)
            {
                return;
            }
            RsToolData tooldataToMove = SelectedObjects.SingleSelectedObject as RsToolData;
            if (tooldataToMove == null)
            {
                // exactly one tooldata object is selected
                return;
            }

            // Tag has the target task to move the selected tooldata to
            Execute(tooldataToMove, targetTask, false, null);
        }

        /// <summary>
        /// Display handler for the move submenu; copy=false turns on the tool0 exclusion below.
        /// </summary>
        static void cmdMoveTooldataToTask_DisplayCommandGroup(Object sender, DisplayCommandGroupEventArgs e)
        {
            DisplayCommandGroup(e, false);
        }

        /// <summary>
        /// Same as the move handler, but copy=true keeps the source tool data in place.
        /// </summary>
        static void cmdCopyTooldataToTask_ExecuteCommand(Object sender, CommandGroupExecuteCommandEventArgs e)
        {
            RsTask targetTask = e.Tag as RsTask;
            if (targetTask == null)
            {
                return;
            }

            RsToolData tooldataToMove = SelectedObjects.SingleSelectedObject as RsToolData;
            if (tooldataToMove == null)
            {
                return;
            }
            // Tag has the target task to move the selected tooldata to
            Execute(tooldataToMove, targetTask, true, null);
        }

        /// <summary>
        /// Display handler for the copy submenu, so copying tool0 is allowed.
        /// </summary>
        static void cmdCopyTooldataToTask_DisplayCommandGroup(Object sender, DisplayCommandGroupEventArgs e)
        {
            DisplayCommandGroup(e, true);
        }

        /// <summary>
        /// Adds no items when there is no active station or the selection is not exactly one tool
        /// data. Otherwise it lists the tasks returned for the station and its controllers, and
        /// each item carries its task as the tag.
        /// </summary>
        static private void DisplayCommandGroup(DisplayCommandGroupEventArgs e, bool copy)
        {
            Station station = Station.ActiveStation;
            if (station == null)
            {
                return;
            }

            RsToolData tooldataToMove = SelectedObjects.SingleSelectedObject as RsToolData;
            if (tooldataToMove == null)
            {
                return;
            }

            // The comparison ignores case, so "TOOL0" is also kept out of the move menu, while
            // copying it is still offered.
            if (!copy && string.Compare(tooldataToMove.Name, "tool0", true) == 0)
            {
                return;  // this is the default tool - dont allow to move
            }

            List<RsTask> tasksToDisplay = MoveElementServices.GetTasksFromStationAndControllers(station, true);
            foreach (RsTask task in tasksToDisplay)
            {
                // The task that already owns the tool data is left out, so the source cannot also
                // be chosen as the target.
                if (task != tooldataToMove.Parent)
                {
                    e.AddItem(MoveElementServices.GetFullTaskDisplayName(task), task);
                }
            }
        }
    }
}
