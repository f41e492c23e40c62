/*
 * Reverses the order of robot move instructions, either in whole path procedures or in an unbroken
 * run of selected instructions inside one path, and connects that behaviour to the ReversePath
 * command button. The UI handler enables the button only for a suitable selection. The execute
 * handler picks the instruction list and passes it to ReversePathAdvanced; any CommonException
 * raised there rolls back the undo step and is turned into a log entry or dialog.
 * ReversePathAdvanced works in two passes: first it strips the non-move instructions and records
 * each move's target, tool, zone, work object, arguments and preceding SetBrush instructions in
 * MoveInstructionInfo objects, then it rewrites the remaining moves in place so they visit the
 * recorded targets in reverse order. Joint-position targets are either handled by cloning other
 * moves or turned into new robtargets through forward kinematics on a virtual controller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ValleTia.GUISupport;
using ValleTia.StationLogic;

using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio.Diagnostics;
using RobotStudio.API.Internal;
using System.Linq;

namespace ValleTia.ElementCommands
{
    /// <summary>
    /// Holds only static handlers and helpers, with no instance state; the button reacts only after
    /// Register has attached the handlers.
    /// </summary>
    static class ReversePath
    {
        /// <summary>
        /// Looks the button up by its command ID twice and adds one handler to each of its two
        /// events.
        /// </summary>
        public static void Register()
        {
            CommandBarButton.FromID("ReversePath").UpdateCommandUI += ReversePath_UpdateCommandUI;
            CommandBarButton.FromID("ReversePath").ExecuteCommand += ReversePath_ExecuteCommand;
        }

        /// <summary>
        /// Sets e.Enabled to true only for a non-empty selection made entirely of path procedures,
        /// or entirely of instructions that share one parent path procedure and form an unbroken
        /// run in it; in every other case e.Enabled is left as it came in.
        /// </summary>
        private static void ReversePath_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e)
        {
            if (!Selection.SelectedObjects.Cast<object>().Any())
            {
                return;
            }

            if (Selection.SelectedObjects.All(o => o is RsPathProcedure))
            {
                e.Enabled = true;
            }
            else if (Selection.SelectedObjects.All(o => o is RsInstruction))
            {
                var selection = Selection.SelectedObjects.Cast<RsInstruction>();
                // An instruction whose parent is not a path procedure, for example one inside
                // another kind of container, leaves the button untouched.
                RsPathProcedure path = selection.First().Parent as RsPathProcedure;
                if (path == null)
                {
                    return;
                }
                if (!selection.All(i => i.Parent == path))
                {
                    return;
                }

                // The hash set gives fast membership tests and its Count ignores duplicate entries
                // in the selection.
                HashSet<RsInstruction> selectedHash = new HashSet<RsInstruction>();
                selectedHash.AddRange(selection);
                // The first selected instruction in path order, not in selection order, is the
                // start of the run.
                RsInstruction first = path.Instructions.First(i => selectedHash.Contains(i));
                int firstIndex = path.Instructions.IndexOf(first);
                // Example: the path holds A B C D; selecting B and C gives firstIndex 1 and a
                // slice B C, so the button is enabled; selecting B and D gives the slice B C,
                // where C is not selected, so it is not.
                var slice = ListSlice.Create<RsInstruction>(path.Instructions, firstIndex, selectedHash.Count);
                if (slice.All(i => selectedHash.Contains(i)))
                {
                    e.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Runs the reversal on the current selection and reports success or the mapped error; only
        /// CommonException is caught here.
        /// </summary>
        private static void ReversePath_ExecuteCommand(object sender, ExecuteCommandEventArgs e)
        {
            Station station = Station.ActiveStation;
            if (station == null)
            {
                return;
            }

            try
            {
                // The mode is chosen from the first selected object alone; the loop below then
                // treats every selected object as a path procedure.
                if (Selection.SelectedObjects.First() is RsPathProcedure)
                {
                    foreach (RsPathProcedure path in Selection.SelectedObjects)
                    {
                        // Each selected path is reversed as a whole, one after another.
                        ReversePathAdvanced(path.Instructions);
                    }
                }
                else if (Selection.SelectedObjects.First() is RsInstruction)
                {
                    // Rebuilds the same contiguous slice that UpdateCommandUI checked, so only
                    // that run of instructions is reversed and the rest of the path is left alone.
                    var selection = Selection.SelectedObjects.Cast<RsInstruction>();
                    RsPathProcedure path = selection.First().Parent as RsPathProcedure;

                    HashSet<RsInstruction> selectedHash = new HashSet<RsInstruction>();
                    selectedHash.AddRange(selection);
                    RsInstruction first = path.Instructions.First(i => selectedHash.Contains(i));
                    int firstIndex = path.Instructions.IndexOf(first);
                    var slice = ListSlice.Create<RsInstruction>(path.Instructions, firstIndex, selectedHash.Count);
                    ReversePathAdvanced(slice);
                }
                else
                {
                    // An InvalidOperationException is not a CommonException, so the catch block
                    // below does not handle it.
                    throw new InvalidOperationException("Incorrect selection");
                }

                Logger.AddMessage(new LogMessage(ElementCommands.REVERSE_PATH_LOGGER_SUCCESS));
            }
            catch (CommonException ex)
            {
                // Rolls back the changes already made to the station during the partial reversal
                // before anything is reported.
                Project.UndoContext.CancelUndoStep(CancelUndoStepType.Rollback);

                bool logMessage = true;
                string error = null;

                // Messages not listed here still log the generic error below but show no dialog,
                // because error stays null.
                switch (ex.Message)
                {
                    case "Error JointTarget":
                        error = ElementCommands.REVERSE_PATH_JOINT_TARGET_ERROR;
                        break;
                    case "No Joint Template":
                        error = ElementCommands.REVERSE_PATH_JOINT_TARGET_ERROR;
                        break;
                    case "Did not find the Zone name":
                        // The exception's Parameter carries the instruction name that FindZoneName
                        // could not resolve.
                        error = string.Format(ElementCommands.ERROR_NO_ZONE, ex.Parameter);
                        break;
                    // The user declined at the prompt, so this is logged as information and the
                    // generic error entry is suppressed.
                    case "No action instruction removal":
                        Logger.AddMessage(new LogMessage(ElementCommands.REVERSE_PATH_ABORTED, LogMessageSeverity.Information));
                        logMessage = false;
                        break;
                }

                if (logMessage)
                {
                    Logger.AddMessage(new LogMessage(ElementCommands.REVERSE_PATH_LOGGER_ERROR, LogMessageSeverity.Error));
                }

                if (error != null)
                {
                    ShellTaskDialog.ShowErrorMessage(error);
                }
            }
        }

        /// <summary>
        /// Reverses a list of instructions from one path in two passes: the first records every
        /// move into moveInstructionInfo and removes all non-move instructions, the second walks
        /// the remaining moves and gives position i the target, tool, zone and actions of the move
        /// recorded at Count-1-i. Throws ArgumentException for a null or empty list,
        /// InvalidOperationException when the parent path or task is missing, and CommonException
        /// for the user-facing failures.
        /// </summary>
        private static void ReversePathAdvanced(System.Collections.Generic.IList<RsInstruction> instructions)
        {
            if (instructions == null || instructions.Count == 0)
            {
                throw new ArgumentException("Needs nonempty list of instructions.", nameof(instructions));
            }

            RsPathProcedure path = instructions.First().Parent as RsPathProcedure;
            if (path == null)
            {
                throw new InvalidOperationException("Could not find a path.");
            }

            RsTask task = path.Parent as RsTask;
            if (task == null)
            {
                throw new InvalidOperationException("Could not find a task.");
            }

            // One entry per move instruction in original order; the second pass addresses these
            // entries by index.
            var moveInstructionInfo = new List<MoveInstructionInfo>();
            // Once set it is never cleared in this method, so the user is asked at most once per
            // call, on the first non-SetBrush action instruction.
            bool hasToAskAboutActionInstructionsOnNextCCJ = false;
            // Carries the brush number of the previous SetBrush, starting from "0", so that each
            // SetBrush receives its predecessor's value.
            string brushNumber = "0";
            // SetBrush instructions seen since the last move; they are attached to the next move
            // so they can be reinserted after the reversal.
            List<RsInstruction> lastActionInstructions = new List<RsInstruction>();

            // Loop all instructions
            foreach (RsInstruction instruction in instructions.ToArray())
            {
                // A null result means the instruction is an action instruction rather than a
                // motion.
                RsMoveInstruction moveInstruction = instruction as RsMoveInstruction;

                // If it's an action type of instruction.
                if (moveInstruction == null)
                {
                    if (instruction.Name == "SetBrush")
                    {
                        RsInstructionArgument nBrush = instruction.InstructionArguments.FirstOrDefault((arg) => arg.Name == "BrushNumber");
                        if (nBrush != null)
                        {
                            string brushTemp = nBrush.Value;
                            // Example: three SetBrush instructions with 1, 2 and 3 end up with 0,
                            // 1 and 2, and brushNumber is left holding 3.
                            nBrush.Value = brushNumber;
                            brushNumber = brushTemp;
                        }
                        
                        // action instruction is only 'lost' if you ask the user for permission
                        lastActionInstructions.Add(instruction);
                    }
                    else if (!hasToAskAboutActionInstructionsOnNextCCJ)
                    {
                        // Any other action instruction is dropped; the user is asked first, and
                        // refusing aborts the whole reversal.
                        if ((UserRefusedActionInstructionRemoval()))
                        {
                            // ExecuteCommand recognises this message, rolls back and logs only an
                            // information entry.
                            throw new CommonException("No action instruction removal");
                        }
                        else
                        {
                            // we do not have to ask if it is okay to remove the action instruction
                            // until we hit the next CCJ
                            hasToAskAboutActionInstructionsOnNextCCJ = true;
                        }
                    }

                    // We always remove action instructions, so that we can reinsert instructions into their new position later
                    instructions.Remove(instruction);
                    // The foreach runs over a copy made by ToArray, so removing from instructions
                    // here does not disturb the iteration.
                    continue;
                }
                // else if it's a Move motion type of instruction
                else
                {
                    var instructionInfo = new MoveInstructionInfo();
                    // The SetBrush instructions that stood before this move travel with it, then
                    // the buffer is emptied for the next move.
                    instructionInfo.ActionInstructions.AddRange(lastActionInstructions);
                    lastActionInstructions.Clear();

                    // Save tool and workobject of the MoveInstruction so they can be passed on to next instruction
                    instructionInfo.Tool = moveInstruction.GetToolArgument().Value;
                    // Stays empty for Cartesian moves; for joint-position moves it holds the name
                    // of the argument that is skipped when copying arguments.
                    string jointTargetName = "";
                    if (moveInstruction.GetToPointArgument() != null)
                    {
                        // Save to point of the MoveInstruction so it can be passed on to next instruction
                        instructionInfo.ToPoint = moveInstruction.GetToPointArgument().Value;
                    }
                    else
                    {
                        // Save joint target of the MoveInstruction so it can be passed on to next instruction
                        RsInstructionArgument toJointPos = moveInstruction.GetToJointPosArgument();
                        // Setting JointTarget also marks the info as a joint target, while setting
                        // ToPoint clears that mark.
                        instructionInfo.JointTarget = toJointPos.Value;
                        // The joint target argument is not required, so can set to name of this argument
                        // This is used when finding joint targets below.
                        jointTargetName = toJointPos.Name;
                    }

                    // Save work object argument of the current MoveInstruction so it can be passed on to next instruction
                    RsInstructionArgument wObjArgument = moveInstruction.GetWObjArgument();
                    // A missing, disabled or empty work object argument is recorded as "wobj0";
                    // otherwise its value is kept.
                    instructionInfo.WorkObject = wObjArgument != null && wObjArgument.Enabled && !string.IsNullOrEmpty(wObjArgument.Value)
                        ? wObjArgument.Value
                        : "wobj0";

                    // Find the zone value argument name
                    // Not all movement instructions share the same argument names for the different params
                    // So a search is necessary
                    instructionInfo.ZoneName = FindZoneName(moveInstruction.Name, task);

                    // Copy the arguments and add Zone to MoveInstructionInfo.Zone.
                    Dictionary<string, string> arguments = new Dictionary<string, string>(moveInstruction.InstructionArguments.Count);
                    foreach (RsInstructionArgument argument in moveInstruction.InstructionArguments)
                    {
                        // For joint targets the joint position argument is left out, because the
                        // target is handled separately in the second pass.
                        if (!instructionInfo.IsJointTarget || argument.Name != jointTargetName)
                        {
                            arguments.Add(argument.Name, argument.Value);
                            if (argument.Name == instructionInfo.ZoneName)
                            {
                                // Records the zone value from the argument whose name FindZoneName
                                // returned for this instruction.
                                instructionInfo.Zone = argument.Value;
                            }
                        }
                    }

                    // Save copied instruction
                    instructionInfo.Arguments = arguments;

                    MotionType motionType = ElementServices.GetCurrentMotionType(task, moveInstruction);
                    instructionInfo.MotionType = motionType;

                    // Take the instruction template if it's defined, this needs to be used used when creating the new inverted instructions.
                    // Will only be applicable if the instruction itself currently has no JointTarget
                    // Otherwise, it's added later according to inverse logic
                    if (!instructionInfo.IsJointTarget)
                    {
                        // Joint-target entries keep a null template; the second pass chooses one
                        // for them.
                        instructionInfo.InstructionTemplate = moveInstruction.GetProcessTemplate().GetTemplate(motionType);
                    }


                    // Save this instruction.
                    moveInstructionInfo.Add(instructionInfo);
                }
            }

            // Inform the user about action instructions after the last move instruction, which are lost
            if (lastActionInstructions.Count > 0)
            {
                // SetBrush instructions after the last move have no move to travel with and are
                // not reinserted.
                Logger.AddMessage(new LogMessage(ElementCommands.REVERSE_PATH_WARN_LOST_ACTION, LogMessageSeverity.Warning));
            }

            // Move all instructions from the list created above into the path instructions.
            // Either reuse an existing instruction (joint target) or create a new one, by copying a existing one.
            int instructionsCountDiff = 0;
            // After the first pass the list holds only moves; each action instruction inserted
            // below raises instructionsCountDiff, so index + instructionsCountDiff always points
            // at the next move still to rewrite.
            for (int index = 0; index + instructionsCountDiff < instructions.Count; ++index)
            {
                // This cast holds because pass one removed the non-moves and the offset steps over
                // the action instructions inserted since then.
                RsMoveInstruction moveInstruction = (RsMoveInstruction)instructions[index + instructionsCountDiff];
                // Picks the entry whose arguments are applied at this position. Example with Count
                // 3: positions 0, 1 and 2 use entries 0, 2 and 1, so each reversed move reuses the
                // arguments of the original move that covered the same segment in the opposite
                // direction.
                MoveInstructionInfo instructionInfo = moveInstructionInfo[index != 0 ? moveInstructionInfo.Count - index : 0];

                RsInstructionTemplate instructionTemplate = null;
                
                // The instruction currently at this position uses a joint position argument, so it
                // cannot simply be retargeted and is replaced by a copy of a suitable move.
                bool isToJointPos = moveInstruction.GetToJointPosArgument() != null;

                // If we deal with a joint target, then take a correct instruction and adjust it to the new instruction parameters
                if (isToJointPos)
                {
                    // Ordinal, among the move instructions of the list, of the instruction to
                    // clone.
                    int indexOfMoveInstructionToClonePosition = 0;
                    // The instruction info holds a joint target
                    if(instructionInfo.IsJointTarget)
                    {
                        bool isTemplateFound = false;
                        // Handle the cases with several joint targets. In this case, the templates for new instructions should be searched for in all following instructions
                        int indexOfCartesianInstructionWithInstructionTemplate = 0;
                        // Walks the entries in order and stops at the first Cartesian one whose
                        // move instruction, at the same ordinal in the current list, offers a
                        // Joint template; the counter then holds that ordinal.
                        foreach (var instruction in moveInstructionInfo)
                        {
                            if (!instruction.IsJointTarget)
                            {
                                RsMoveInstruction moveInstructionCartesian = instructions.OfType<RsMoveInstruction>().ElementAt(indexOfMoveInstructionToClonePosition);
                                RsInstructionTemplate instructionTemplateCartesian = moveInstructionCartesian.GetProcessTemplate().GetTemplate(MotionType.Joint);
                                if (instructionTemplateCartesian != null)
                                {
                                    isTemplateFound = true;                                    
                                    break;
                                }
                                else
                                {
                                    // Remembers the ordinal of the last Cartesian move checked
                                    // whose process template had no Joint template.
                                    indexOfCartesianInstructionWithInstructionTemplate = indexOfMoveInstructionToClonePosition;
                                }
                            }

                            indexOfMoveInstructionToClonePosition++;
                        }

                        if(!isTemplateFound)
                        {
                            // With no Joint template found among the moves, the task's default
                            // MoveJ template is used and the remembered ordinal, or 0 if none was
                            // set, is cloned.
                            instructionTemplate = GetDefaultMoveJ(task);
                            if (instructionTemplate == null)
                            {
                                throw new CommonException("Error JointTarget");
                            }
                            indexOfMoveInstructionToClonePosition = indexOfCartesianInstructionWithInstructionTemplate;
                        }
                    }
                    else
                    {
                        // Same mapping as the entry index above, so the clone comes from the move
                        // at that ordinal.
                        indexOfMoveInstructionToClonePosition = index != 0 ? moveInstructionInfo.Count - index : 0;
                    }
                  
                    // The copy is inserted directly after the current move and the original is
                    // then removed, so the position in the list stays the same.
                    RsMoveInstruction newMoveInstruction = (RsMoveInstruction)instructions.OfType<RsMoveInstruction>().ElementAt(indexOfMoveInstructionToClonePosition).Copy();
                    instructions.Insert(instructions.IndexOf(moveInstruction) + 1, newMoveInstruction);
                    instructions.Remove(moveInstruction);
                    moveInstruction = newMoveInstruction;

                    // Move has no instructionTemplate
                    if (instructionTemplate == null)
                    {
                        // Get Instruction defined in the move.
                        instructionTemplate = moveInstruction.GetProcessTemplate().GetTemplate(instructionInfo.MotionType);
                    }
                }
                else
                {
                    // A Cartesian instruction that must take over a joint-target entry needs a
                    // Joint template, taken from its own process template or from GetJointTemplate
                    // as a fallback.
                    if (instructionInfo.IsJointTarget)
                    {
                        // Check if instruction has a move instruction
                        instructionTemplate = moveInstruction.GetProcessTemplate().GetTemplate(MotionType.Joint);
                        if (instructionTemplate == null)
                        {
                            // There is no move instruction, so find a previous move instruction.
                            instructionTemplate = GetJointTemplate(path);
                        }
                    }
                    else
                    {
                        instructionTemplate = instructionInfo.InstructionTemplate;
                    }
                }

                // The chosen template defines which arguments the instruction has before the
                // recorded values are written into them.
                moveInstruction.SetInstructionTemplate(instructionTemplate);

                // Arguments whose names exist in the recorded dictionary take the recorded value;
                // every other argument of the template keeps the value it already had.
                foreach (RsInstructionArgument argument in moveInstruction.InstructionArguments)
                {
                    string value;
                    if (instructionInfo.Arguments.TryGetValue(argument.Name, out value))
                    {
                        // Set arguments
                        argument.Value = value;
                    }
                }

                // Set target
                int nextIndex = moveInstructionInfo.Count - index - 1;
                // Entry whose target, tool, zone and actions land here. Example with Count 3:
                // positions 0, 1 and 2 take entries 2, 1 and 0, so the targets are visited in
                // reverse.
                MoveInstructionInfo nextInstruction = moveInstructionInfo[nextIndex];
                RsInstructionArgument toPoint = moveInstruction.GetToPointArgument();

                // A Cartesian next entry passes its ToPoint and work object on directly.
                if (!nextInstruction.IsJointTarget)
                {
                    // Set ToPoint argument.
                    toPoint.Value = nextInstruction.ToPoint;

                    // Added work object argument to current MoveInstruction so it can be taken from previous instruction
                    moveInstruction.GetWObjArgument().Value = nextInstruction.WorkObject;
                }
                else
                {
                    // Add joint targets.
                    string workObjectName = "wobj0";
                    // A joint target cannot be placed in a ToPoint argument, so it is turned into
                    // a new named robtarget in wobj0 for the task.
                    string jointTargetName = MakeVirtualJointTarget(nextInstruction.JointTarget, task, path.ModuleName, workObjectName, nextInstruction.Tool);

                    if (jointTargetName.Length > 0)
                    {
                        // Set JointTarget argument 
                        toPoint.Value = jointTargetName;

                        // Set WObj argument
                        moveInstruction.GetWObjArgument().Value = workObjectName;
                    }
                    else
                    {
                        // An empty name means the conversion failed; MakeVirtualJointTarget may
                        // already have shown its own dialog.
                        throw new CommonException("Error JointTarget");
                    }
                }

                // Set tool and zone value.
                moveInstruction.GetToolArgument().Value = nextInstruction.Tool;
                // The zone argument name comes from the entry whose arguments were applied, while
                // the zone value comes from the entry whose target was set.
                moveInstruction.InstructionArguments[instructionInfo.ZoneName].Value = nextInstruction.Zone;

                // Insert Action instructions, if there are any
                foreach(var actionInstruction in nextInstruction.ActionInstructions)
                {
                    // Each action is inserted directly after the move, so several actions end up
                    // in reverse order: A then B gives move, B, A.
                    var insertAtIndex = instructions.IndexOf(moveInstruction) + 1;
                    if (insertAtIndex >= instructions.Count)
                    {
                        instructions.Add(actionInstruction);
                    }
                    else
                    {
                        instructions.Insert(insertAtIndex, actionInstruction);
                    }
                    // Keeps the loop index aligned with the moves after the inserted action
                    // instruction.
                    instructionsCountDiff++;
                }
            }
        }

        /// <summary>
        /// Shows a yes/no warning and returns true for any answer other than Yes, including closing
        /// the dialog.
        /// </summary>
        private static bool UserRefusedActionInstructionRemoval()
        {
            // Wait for the "ok" response and return false (= NO) unless it's the YES option. 
            var value = Messages.MessageBoxWarningYesNo(ElementCommands.REVERSE_PATH_ACTION_QUESTION);
            return !(DialogResult.Yes == value);
        }

        /// <summary>
        /// Record of one original move, filled in the first pass of ReversePathAdvanced and read by
        /// index in the second pass.
        /// </summary>
        private class MoveInstructionInfo
        {
            private Dictionary<string, string> _arguments;
            private RsInstructionTemplate _instructionTemplate;
            private MotionType _motionType;
            private string _zone;
            private string _zoneName;
            private string _toPoint;
            private string _jointTarget;
            private string _tool;
            private bool _isJointTarget;
            private string _workObject;

            /// <summary>
            /// Arguments for the instruction. (ToPoint, JointTarget, zone, speed, ect.) 
            /// </summary>
            public Dictionary<string, string> Arguments
            {
                get { return _arguments; }
                set { _arguments = value; }
            }

            /// <summary>
            /// Instruction template for the instruction.
            /// </summary>
            public RsInstructionTemplate InstructionTemplate
            {
                get { return _instructionTemplate; }
                set { _instructionTemplate = value; }
            }

            /// <summary>
            /// Type of motion of the instruction.  
            /// </summary>
            public MotionType MotionType
            {
                get { return _motionType; }
                set { _motionType = value; }
            }

            /// <summary>
            /// Zone name to use.  
            /// </summary>
            public string Zone
            {
                get { return _zone; }
                set { _zone = value; }
            }

            /// <summary>
            /// Zone argument name. Where the zone value is stored. 
            /// </summary>
            public string ZoneName
            {
                get { return _zoneName; }
                set { _zoneName = value; }
            }

            /// <summary>
            /// Point to move to.  
            /// </summary>
            public string ToPoint
            {
                get { return _toPoint; }
                // Setting a Cartesian point clears the joint-target flag.
                set { _toPoint = value; _isJointTarget = false; }
            }

            /// <summary>
            /// Tool to use.  
            /// </summary>
            public string Tool
            {
                get { return _tool; }
                set { _tool = value; }
            }

            /// <summary>
            /// JointTarget to use.  
            /// </summary>
            public string JointTarget
            {
                get { return _jointTarget; }
                // Setting a joint target sets the flag, so whichever of ToPoint or JointTarget was
                // set last decides IsJointTarget.
                set { _jointTarget = value; _isJointTarget = true; }
            }

            public bool IsJointTarget
            {
                get { return _isJointTarget; }
                set { _isJointTarget = value; }
            }

            /// <summary>
            /// Work object name
            /// </summary>
            public string WorkObject
            {
                get { return _workObject; }
                set { _workObject = value; }
            }

            /// <summary>
            /// Holds instructions that are added before the next movement command
            /// This is needed since the when reversed, instructions need to be added after the movement command.
            /// </summary>
            internal List<RsInstruction> ActionInstructions
            {
                get;
            } = new List<RsInstruction>();
        }
                                      
        /// <summary>
        /// Returns the name of the first parameter of type "zonedata" in the instruction's
        /// description, searching the groups in order.
        /// </summary>
        private static string FindZoneName(string miName, RsTask task)
        {
            RsInstructionDescription instructionDescription = task.InstructionDescriptions[miName];
            foreach (RsInstructionParameterGroup group in instructionDescription.InstructionParameterGroups)
            {
                foreach (RsInstructionParameter parameter in group.InstructionParameters)
                {
                    if (parameter.DataType == "zonedata")
                    {
                        return parameter.Name;
                    }
                }
            }
            // ExecuteCommand formats the instruction name passed here into its error message.
            throw new CommonException("Did not find the Zone name", miName);
        }

        /// <summary>
        /// Returns the Joint instruction template of the first process template under the task's
        /// "Move" process definition that has one, or null.
        /// </summary>
        private static RsInstructionTemplate GetDefaultMoveJ(RsTask task)
        {
            try
            {
                RsProcessDefinition moveProcess = task.ProcessDefinitions["Move"];
                foreach (RsProcessTemplate template in moveProcess.ProcessTemplates)
                {
                    RsInstructionTemplate instructionTemplate = template.GetTemplate(MotionType.Joint);
                    if (instructionTemplate != null)
                    {
                        return instructionTemplate;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during the lookup is logged and turned into a null result, which
                // callers treat as having no default.
                ApplicationLogger.LogException(ex, false);
            }
            return null;
        }

        /// <summary>
        /// Converts a joint target into a robtarget plus a target in the given work object and
        /// returns the new name, or an empty string on any failure.
        /// </summary>
        private static string MakeVirtualJointTarget(string jointTarget, RsTask task, string moduleName, string wobj, string tool)
        {
            RsIrc5Controller controller = task.Parent as RsIrc5Controller;
            // Forward kinematics here needs a virtual IRC5 controller; otherwise the user sees an
            // error naming the task.
            if (controller == null || controller.SystemState != SystemState.Virtual)
            {
                ShellTaskDialog.ShowErrorMessage(string.Format(ElementCommands.REVERSE_PATH_NO_VC, task.Name));
                return "";
            }
            RsDataDeclaration dataDeclaration = task.FindDataDeclarationFromModuleScope(jointTarget, moduleName);
            if (dataDeclaration == null)
            {
                return "";
            }
            RsJointTarget sjointTarget = dataDeclaration as RsJointTarget;
            if (sjointTarget == null)
            {
                return "";
            }

            RobotAxisValues axisValues = sjointTarget.GetRobotAxes(true);
            double[] axisData = axisValues.GetAxisValues();

            ForwardKinematicsResult pos;
            // Computes the mechanism frame for the joint target's robot axes; any result other
            // than Success is reported as outside limits.
            ABB.Robotics.Math.Matrix4 frameTarget = task.Mechanism.CalculateForwardKinematics(axisData, out pos);
            if (pos != ForwardKinematicsResult.Success)
            {
                ShellTaskDialog.ShowErrorMessage(string.Format(ElementCommands.REVERSE_PATH_OUTSIDE_LIMITS, jointTarget));
                return "";
            }
            dataDeclaration = task.FindDataDeclarationFromModuleScope(tool, moduleName);
            if (dataDeclaration == null)
            {
                return "";
            }

            RsToolData toolData = dataDeclaration as RsToolData;
            if (toolData == null)
            {
                return "";
            }

            RsRobTarget targetPoint = new RsRobTarget();
            // Chains the mechanism's global placement, the kinematic frame and the tool frame to
            // get the tool point in world coordinates.
            targetPoint.Frame.Matrix = task.Mechanism.Transform.GlobalMatrix * frameTarget * toolData.Frame.Matrix;
            // Use a more unique name for the target point.
            string name = ElementCommands.REVERSE_PATH_VRT_NAME;

            ElementNameServices names = new ElementNameServices();
            bool validTargetName = false;
            // UpdateTargetName adjusts the base name and reports through validTargetName whether
            // the result may be used.
            name = names.UpdateTargetName(name, out validTargetName);

            if (validTargetName == false)
            {
                return "";
            }

            targetPoint.Name = name;

            // Use the configuration data of the jointtarget instead of of the targetpoint.
            ConfigurationData configuration = task.Mechanism.GetConfiguration(axisData);

            // The configuration is computed from the joint target's axis values, so the new
            // robtarget keeps the same arm configuration.
            targetPoint.ConfigurationData = configuration;
            // The robtarget declaration is added to the task before the work object is looked up.
            task.DataDeclarations.Add(targetPoint);
            dataDeclaration = task.FindDataDeclarationFromModuleScope(wobj, moduleName);
            if (dataDeclaration == null)
            {
                return "";
            }
            RsWorkObject workObject = dataDeclaration as RsWorkObject;
            if (workObject == null)
            {
                return "";
            }
            // Binds the robtarget to the work object under the same name, so the returned name can
            // be used as the move's ToPoint value.
            RsTarget target = new RsTarget(workObject, targetPoint);
            target.Name = name;
            task.Targets.Add(target);
            return name;
        }

        /// <summary>
        /// Finds a Joint template for a Cartesian move: the first move instruction in the path
        /// whose Joint template has no "ToJointPos" argument, otherwise the task default.
        /// </summary>
        private static RsInstructionTemplate GetJointTemplate(RsPathProcedure path)
        {
            RsInstructionTemplate it;
            foreach (RsMoveInstruction moveInstruction in path.Instructions.OfType<RsMoveInstruction>())
            {
                it = moveInstruction.GetProcessTemplate().GetTemplate(MotionType.Joint);
                if (it != null)
                {
                    // Templates with a ToJointPos argument are skipped, because the caller needs a
                    // Joint template that takes a Cartesian target.
                    if (!it.InstructionArguments.Any(a => a.Name == "ToJointPos"))
                    {
                        return it;
                    }
                }
            }
            // Falls back to the default MoveJ of the path's task and throws CommonException when
            // even that is missing.
            it = GetDefaultMoveJ((RsTask)path.Parent);
            if (it == null)
            {
                throw new CommonException("No Joint Template");
            }

            return it;
        }
    }
}
