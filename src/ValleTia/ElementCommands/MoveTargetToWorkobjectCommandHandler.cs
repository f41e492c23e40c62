/*
 * Lets the user copy or move the selected RAPID targets into a workobject chosen from two
 * command-bar lists. Register connects both lists to one display handler and one execute handler.
 * The display handler fills the list with workobjects that the selected targets do not already
 * use. The execute handler reads the chosen workobject from the item tag, gathers the selected
 * targets, and calls Execute with a copy flag taken from the list's ID. Execute asks once whether
 * to reposition, transfers each target inside a named undo step, and logs the outcome.
 */
using System.Collections.Generic;
using ABB.Robotics.RobotStudio.Environment;
using static ABB.Robotics.RobotStudio.Project;
using ABB.Robotics.RobotStudio.Stations;
using ValleTia.StationLogic;
using System.Windows.Forms;
using System;
using ABB.Robotics.RobotStudio;
using static ABB.Robotics.RobotStudio.Selection;

namespace ValleTia.ElementCommands
{
    public static class MoveTargetToWorkobjectCommandHandler
    {
        /// <summary>
        /// Both lists share the same handlers, and cmd_ExecuteCommand tells them apart by the
        /// sender's ID, so the ID strings here must match the cases in its switch.
        /// </summary>
        [PredefinedCommandHandlerMethod]
        public static void Register()
        {
            {
                CommandBarButtonGroup group = CommandBarButtonGroup.FromID("CopyTargetToWorkobjectList");
                group.ExecuteCommand += cmd_ExecuteCommand;
                group.DisplayCommandGroup += cmd_DisplayCommandGroup;
            }
            {
                CommandBarButtonGroup group = CommandBarButtonGroup.FromID("MoveTargetToWorkobjectList");
                group.ExecuteCommand += cmd_ExecuteCommand;
                group.DisplayCommandGroup += cmd_DisplayCommandGroup;
            }
        }

        /// <summary>
        /// Copies or moves every target in targetsToMove into targetWorkobject, counts each
        /// transfer, and logs a summary. The undo step is named with the copy or move title before
        /// any target changes. An empty list shows no dialog and logs nothing.
        /// </summary>
        public static void Execute(RsWorkObject targetWorkobject, List<RsTarget> targetsToMove, bool copy)
        {
            int numMovedTargets = 0;

            string title = copy ? ElementCommands.CMD_COPY_TARGET_TO_WOBJ : ElementCommands.CMD_MOVE_TARGET_TO_WOBJ;
            UndoContext.CurrentUndoStepName = title;

            try
            {
                // dr stays None until the first target whose workobject differs from the
                // destination, so the question is asked at most once. Targets before that point
                // use keep.
                DialogResult dr = DialogResult.None;
                InterTaskTranslation translation = InterTaskTranslation.keep;
                bool wasUsingDifferentMechModel = false;
                foreach (RsTarget target in targetsToMove)
                {
                    // first time we see a target that don't already use this workobject. Ask if it is desired
                    if (dr == DialogResult.None)
                    {
                        if (target.WorkObject != targetWorkobject)
                        {
                            dr = MessageBox.Show(ElementCommands.REPOS_QUESTION,
                                                            ElementCommands.REPOS_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        }
                        // Yes maps to intask and any other answer to keep. For example, with three
                        // targets where only the second is in another workobject, the question
                        // appears on the second target, and the third target reuses that answer.
                        translation = DialogResult.Yes == dr ? InterTaskTranslation.intask : InterTaskTranslation.keep;
                    }

                    // Both tasks are read before the transfer, so origTask is the task the target
                    // was in beforehand.
                    RsTask origTask = target.Parent as RsTask;
                    RsTask destTask = targetWorkobject.Parent as RsTask;
                    if (copy)
                    {
                        ElementCommandServices.CopyTargetToWobj(target, targetWorkobject, translation);
                    }
                    else
                    {
                        ElementCommandServices.MoveTargetToWobj(target, targetWorkobject, translation);
                    }
                    // The mechanism-model comparison runs only when the tasks differ and stops
                    // after the first mismatch, so at most one warning is logged after the loop.
                    if (origTask != destTask && !wasUsingDifferentMechModel)
                    {
                        wasUsingDifferentMechModel = !MoveElementServices.CheckIfSameMechanismModel(origTask, destTask);
                    }
                    numMovedTargets++;
                }

                // The count stays at zero only for an empty list, because an exception inside the
                // loop jumps to a catch block before this point.
                if (numMovedTargets > 0)
                {
                    string logstringCopyMove = copy ? ElementCommands.TARGETS_COPIED_TO_WOBJ : ElementCommands.TARGETS_MOVED_TO_WOBJ;
                    Logger.AddMessage(new LogMessage(
                        string.Format(logstringCopyMove,
                                      numMovedTargets.ToString(),
                                      targetWorkobject.Name),
                                                        LogMessageSeverity.Information));
                    if (wasUsingDifferentMechModel)
                    {
                        Logger.AddMessage(new LogMessage(ElementCommands.MOVE_TASKDATA_DIFFERENT_MECHMODEL,
                                                         LogMessageSeverity.Warning));
                    }
                }
            }
            catch (RapidInvalidNameException ex)
            {
                // A naming clash discards the undo step, then logs a general failure plus the name
                // and RAPID type that could not be made unique.
                UndoContext.CancelUndoStep(CancelUndoStepType.Discard);
                Logger.AddMessage(new LogMessage(copy ? ElementCommands.COPY_TARGET_TO_WOBJ_FAILED : ElementCommands.MOVE_TARGET_TO_WOBJ_FAILED, LogMessageSeverity.Error));
                string errMsg = string.Format(ElementCommands.COULD_NOT_GENERATE_UNIQUE_NAME, ex.Name, ex.RapidObject.TypeDisplayName);
                Logger.AddMessage(new LogMessage(errMsg, LogMessageSeverity.Error));
            }
            catch (Exception)
            {
                // Any other exception becomes the generic failure message, and its details are not
                // logged.
                string logstringCopyFailed = copy ? ElementCommands.COPY_TARGET_TO_WOBJ_FAILED : ElementCommands.MOVE_TARGET_TO_WOBJ_FAILED;
                Logger.AddMessage(new LogMessage(logstringCopyFailed, LogMessageSeverity.Error));
            }
        }

        /// <summary>
        /// Abandons the whole command without a message if the item tag is not a workobject or if
        /// any selected object is not a target.
        /// </summary>
        private static void cmd_ExecuteCommand(object sender, CommandGroupExecuteCommandEventArgs e)
        {
            RsWorkObject dest = e.Tag as RsWorkObject;
            if (dest == null)
                return;

            object[] selectedObjects = SelectedObjects.ToArray();
            List<RsTarget> targetsToMove = new List<RsTarget>();
            foreach (object o in selectedObjects)
            {
                RsTarget target = o as RsTarget;
                if (target == null)
                    return;
                targetsToMove.Add(target);
            }
            
            bool copy = false;
            // Unknown IDs return before Execute, so only the two registered lists act.
            switch (((CommandBarButtonGroup)sender).Id)
            {
                case "CopyTargetToWorkobjectList":
                    copy = true;
                    break;
                case "MoveTargetToWorkobjectList":
                    copy = false;
                    break;
                default:
                    return;
            }

            Execute(dest, targetsToMove, copy);
        }

        /// <summary>
        /// Fills the dropdown with workobjects, leaving out each workobject already used by a
        /// selected target. For example, selecting targets in wobj0 and wobjA leaves both out. It
        /// returns with no items when there is no active station, no selection, or any selected
        /// object that is not a target.
        /// </summary>
        private static void cmdCopy_DisplayCommandGroup(object sender, DisplayCommandGroupEventArgs e)
        {
            Station station = Station.ActiveStation;
            if (station == null)
            {
                return;
            }

            //// Populate the list with SelectedObjects
            object[] selObjects = SelectedObjects.ToArray();
            if (selObjects.Length == 0)
            {
                return;
            }

            // Don't include wobjs that will be in the target anyway.
            List<RsWorkObject> forbiddenWobjs = new List<RsWorkObject>();
            foreach (var selObj in selObjects)
            {
                RsTarget target = selObj as RsTarget;
                if (target == null)
                {
                    return;
                }
                forbiddenWobjs.Add(target.WorkObject);
            }

            // The predicate only tests membership, so a workobject added several times by
            // different targets has no extra effect.
            WorkObjectServices.DisplayWorkObjectCommandGroup(e, (RsWorkObject d) => { return !forbiddenWobjs.Contains(d); }, null);

            return;
        }

        /// <summary>
        /// The move and copy lists show the same items, so both use this one builder.
        /// </summary>
        private static void cmd_DisplayCommandGroup(object sender, DisplayCommandGroupEventArgs e)
        {
            cmdCopy_DisplayCommandGroup(sender, e);
        }
    }
}
