using System;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;
using ValleTia.GUISupport;
using ValleTia.StationLogic;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio.UI;
using ABB.Robotics.RobotStudio.Environment;

namespace ValleTia.ElementCommands
{
    /// <summary>
    /// Static helpers for dropping Cartesian or joint targets onto a path procedure or an
    /// instruction, creating one move instruction per target.
    /// </summary>
    public class DragDropCreateMoveInstruction
    {
        /// <summary>
        /// Do create move instruction.
        /// </summary>
        /// <param name="tgt">The tgt.</param>
        /// <param name="pathproc">The pathproc.</param>
        /// <param name="insertAfter">The instruction after which to insert the new ones.</param>
        /// <param name="checkTooldata">flag to check tooldata and show a info message if its default one.</param>
        /// <returns>Returns the inserted move instruction</returns>
        private static RsMoveInstruction DoCreateMoveInstruction(RsTarget tgt, RsPathProcedure pathproc, RsInstruction insertAfter, ref bool checkTooldata)
        {
            if (pathproc == null)
            {
                return null;
            }
            if (tgt == null)
            {
                return null;
            }

            // Without a process template supporting this target type, nothing is created. The null
            // return stops the caller's loop.
            bool operationExists = ProcessTemplateServices.ProcessTemplateThatSupportsOperationExists(typeof(RsTarget));
            if (!operationExists)
                return null;

            RsTask task = tgt.Parent as RsTask;

            RsMoveInstruction mi = null;
            // Effectors: We generate data, we have to check before creating
            if (checkTooldata)
            {
                // The name comparison ignores case, so "TOOL0" also counts as the default tool.
                if (task.ActiveTool == null || string.Compare(task.ActiveTool.Name, "tool0", true) == 0)
                {
                    bool dontShowAgain = false;
                    // "Yes for all" turns the check off for the rest of this drop only. "Don't
                    // show again" also stores the option, so later drops skip the dialog.
                    MessageBoxExButtons msgResult = Notifications.NewInstructionWithDefaultData(null, tgt.Name, "tool0",  
                                                                                                                   ref dontShowAgain);
                    if (dontShowAgain)
                        Options.SetValue("RobotStudio", "Rapid.NotificationDefaultDataUsage", false);

                    // cancel
                    if (msgResult == MessageBoxExButtons.Cancel)
                        return null;

                    // yes for all
                    if (msgResult == MessageBoxExButtons.YesAll)
                        checkTooldata = false;
                    else
                        checkTooldata = !dontShowAgain;
                }
            }

            // For Cartesian targets the check runs before creation, because the active tool is
            // passed into the new instruction.
            mi = ElementCommandServices.CreateMoveInstruction(tgt.WorkObject, tgt, task.ActiveTool, MotionType.Joint);

            if (mi == null)
            {
                // The caller catches this and rolls back the whole undo step.
                throw new Exception("Failed to create moveinstruction");
            }

            // Insert the new instruction
            if (insertAfter != null)
            {
                pathproc.Instructions.Add(mi, insertAfter);
            }
            else
            {
                pathproc.Instructions.Add(mi);
            }

            return mi;
        }

        /// <summary>
        /// Do create move instruction.
        /// </summary>
        /// <param name="jtgt">The jtgt.</param>
        /// <param name="pathproc">The pathproc.</param>
        /// <param name="insertAfter">The instruction after which to insert the new ones.</param>
        /// <param name="checkToolAndWobjData">flag to check tooldata and wobjdata and show a info message if its default one.</param>
        /// <returns>Returns the inserted move instruction</returns>
        private static RsMoveInstruction DoCreateMoveInstruction(RsJointTarget jtgt, RsPathProcedure pathproc, RsInstruction insertAfter, ref bool checkToolAndWobjData)
        {
            if (pathproc == null)
            {
                return null;
            }
            if (jtgt == null)
            {
                return null;
            }

            bool operationExists = ProcessTemplateServices.ProcessTemplateThatSupportsOperationExists(typeof(RsJointTarget));
            if (!operationExists)
                return null;

            // For joint targets the instruction is created before the check. A cancel then drops
            // it without inserting it.
            RsMoveInstruction mi = ElementCommandServices.CreateMoveInstruction(jtgt);

            if (mi == null)
            {
                throw new Exception("Failed to create moveinstruction");
            }

            RsTask task = jtgt.Parent as RsTask;

            // Effectors: We generate data, we have to check before adding
            if (checkToolAndWobjData)
            {
                string tooldataname = string.Empty;
                if (task.ActiveTool == null || string.Compare(task.ActiveTool.Name, "tool0", true) == 0)
                    tooldataname = "tool0";

                string wobjdataname = string.Empty;
                if (task.ActiveWorkObject == null || string.Compare(task.ActiveWorkObject.Name, "wobj0", true) == 0)
                    wobjdataname = "wobj0";

                // An empty name means that data is not the default, so the dialog appears only if
                // at least one is default.
                if (tooldataname.Length > 0 || wobjdataname.Length > 0)
                {
                    bool dontShowAgain = false;
                    MessageBoxExButtons msgResult = Notifications.NewInstructionWithDefaultData(null, jtgt.Name, tooldataname, wobjdataname, ref dontShowAgain);

                    if (dontShowAgain)
                        Options.SetValue("RobotStudio", "Rapid.NotificationDefaultDataUsage", false);

                    // cancel
                    if (msgResult == MessageBoxExButtons.Cancel)
                        return null;

                    // yes for all
                    if (msgResult == MessageBoxExButtons.YesAll)
                        checkToolAndWobjData = false;
                    else
                        checkToolAndWobjData = !dontShowAgain;
                }
            }

            // Insert the new instruction
            if (insertAfter != null)
            {
                pathproc.Instructions.Add(mi, insertAfter);
            }
            else
            {
                pathproc.Instructions.Add(mi);
            }

            // Update the instruction with proper tool and wobj data
            ElementCommandServices.AddInstructionArgumentsToMoveInstruction(mi, task.ActiveWorkObject, task.ActiveTool);

            return mi;
        }

        /// <summary>
        /// Create move instructions
        /// </summary>
        /// <param name="objects">The selected objects</param>
        /// <param name="target">The target</param>
        public static void DoCreateMoveInstruction(object[] objects, object target)
        {
            RsInstruction tempinstr = target as RsInstruction;
            RsPathProcedure pathproc = target as RsPathProcedure;

            // Check target
            if (tempinstr != null)
            {
                // When dropped on an instruction, the new ones go after it in its parent
                // procedure. If that parent is not a path procedure, pathproc stays null and
                // nothing is added.
                pathproc = tempinstr.Parent as RsPathProcedure;
            }
            else if (pathproc == null)
            {
                return;
            }

            // always ask until first cancel or yes for all

            // get current state
            bool checkTooldata = (bool)Options.GetValue("RobotStudio", "Rapid.NotificationDefaultDataUsage");

            // Counts only instructions actually inserted, for the summary message.
            int instructionsadded = 0;
            // All insertions of one drop form a single undo step.
            Project.UndoContext.BeginUndoStep(ElementCommands.UNDO_ADD_TARGETS_TO_PATH);
            try
            {
                // add move instructions
                foreach (object targetobj in objects)
                {
                    RsTarget tgt = targetobj as RsTarget;
                    if (tgt != null)
                    {
                        // The returned instruction becomes the next anchor, so targets keep their
                        // drop order. For example, A, B, C dropped after X give X, A, B, C.
                        tempinstr = DoCreateMoveInstruction(tgt, pathproc, tempinstr, ref checkTooldata);
                        // A null result (cancel or no template) stops the loop. Instructions
                        // already inserted stay in the undo step.
                        if (tempinstr == null)
                            break;
                    }
                    else
                    {
                        RsJointTarget jtgt = targetobj as RsJointTarget;
                        if (jtgt != null)
                        {
                            tempinstr = DoCreateMoveInstruction(jtgt, pathproc, tempinstr, ref checkTooldata);
                            if (tempinstr == null)
                                break;
                        }
                        else
                        {
                            // Objects of other types are skipped and not counted.
                            continue;
                        }
                    }
                    instructionsadded++;
                }
            }
            catch (Exception) // The command might throw due to programpointer position exceptions, etc.
            {
                // Any exception undoes every insertion of this drop. The counter is reset so no
                // success message follows.
                Project.UndoContext.CancelUndoStep(CancelUndoStepType.Rollback);
                Logger.AddMessage(new LogMessage(ElementCommands.CREATE_INSTRUCTION_FAILED, LogMessageSeverity.Error));
                instructionsadded = 0;
            }
            finally
            {
                // Runs on every path, including cancel and exception, so each Begin has a matching
                // End.
                Project.UndoContext.EndUndoStep();
                if (instructionsadded > 0)
                    Logger.AddMessage(new LogMessage(instructionsadded.ToString() + " " + ElementCommands.MOVEINSTRUCTIONS_CREATED, LogMessageSeverity.Information));
            }
        }

        /// <summary>
        /// Check if objects can be dropped on the target to create move instructions
        /// </summary>
        /// <param name="objects">The selected objects</param>
        /// <param name="dropTarget">The target</param>
        /// <returns>Returns true if the objects can be dropped on the target to create move instructions, false otherwise</returns>
        public static bool CanCreateMoveInstruction(object[] objects, object dropTarget)
        {
            // none selected, return
            if (objects.Length == 0)
            {
                return false;
            }

            // Targetobject is a path procedure or an instruction
            ProjectObject targetobj = dropTarget as RsPathProcedure;
            if (targetobj == null)
            {
                targetobj = dropTarget as RsInstruction;
            }

            if (targetobj == null)
            {
                return false;
            }

            // check so all objects are joint or cartesian targets
            foreach (object obje in objects)
            {
                RsTarget tgt = obje as RsTarget;
                if (tgt == null)
                {
                    RsJointTarget jtgt = obje as RsJointTarget;
                    if (jtgt == null)
                    {
                        return false;
                    }
                }
            }

            // same task?
            foreach (object obje in objects)
            {
                // The drop target and every dragged object must belong to the same RsTask.
                if (ObjectServices.GetParentOfType<RsTask>(targetobj) != ObjectServices.GetParentOfType<RsTask>(obje as ProjectObject))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
