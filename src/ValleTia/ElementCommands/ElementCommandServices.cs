/*
 * Creates, copies, moves and removes robot-program elements (paths, targets, robtargets, joint
 * targets, tool data, work objects and generic data) within a task and between tasks of the active
 * station. Copying a path starts with CopyPathProcedureToTask, then CopyReferencingData walks the
 * source and copied instructions in step. For each move instruction it resolves the referenced
 * data with GetGeometricData, copies or reuses that data with CopyGeometricData, and writes the
 * new names back with SetGeometricArguments. A shared excludeData dictionary maps each source
 * object to the object chosen for it, so data referenced by many instructions is handled only
 * once. Elements copied or moved into another task are renamed with SetUniqueNameInTask before
 * being added, and fixed tools or work objects are repositioned by TranslateMovedGeometricData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ABB.Robotics;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ValleTia.GUISupport;
using ValleTia.StationLogic;
using RobotStudio.API.Internal;

namespace ValleTia.ElementCommands
{
	/// <summary>
	/// Support functions for creating, copying, moving and removing elements in tasks
	/// </summary>
	public static class ElementCommandServices
	{
        #region Private helper functions

        #region Classes and enumerators

        /// <summary>
        /// Holds the argument objects of one move instruction that name geometric data, as returned
        /// by the instruction's accessors. otherDatas maps each sync-ref parameter name reported by
        /// ProcessTemplateServices to its argument.
        /// </summary>
        public class GeometricArguments
        {
            public RsInstructionArgument toPoint;
            public RsInstructionArgument cirPoint;
            public RsInstructionArgument viaPoint;
            public RsInstructionArgument toJointPos;
            public RsInstructionArgument wobj;
            public RsInstructionArgument tool;
            public Dictionary<string, RsInstructionArgument> otherDatas = new Dictionary<string, RsInstructionArgument>();
        }

        /// <summary>
        /// Resolved counterpart of GeometricArguments: the declarations and targets that the
        /// arguments name. otherDatas uses the same parameter-name keys, so SetSyncRefDataArguments
        /// can pair each entry back to its argument.
        /// </summary>
        public class GeometricData
        {
            public RsTarget toPoint;
            public RsTarget cirPoint;
            public RsTarget viaPoint;
            public RsJointTarget toJointPos;
            public RsWorkObject wobj;
            public RsToolData tool;
            public Dictionary<string, RsDataDeclaration> otherDatas = new Dictionary<string, RsDataDeclaration>();
        }

        /// <summary>
        /// AllData copies every referenced declaration, or asks whether to reuse one.
        /// OnlyRefRobtarget and NoData reuse same-named data that already exists in the target
        /// task, and CopyGeometricData accepts them only when the source and target task are the
        /// same. NoData also reuses existing robtargets and joint targets instead of always copying
        /// them.
        /// </summary>
        public enum CopyDataPolicy
        {
            AllData,
            OnlyRefRobtarget,
            NoData
        }
        /// <summary>
        /// Passed by ref through the copy chain, so a choice made in the dialog of
        /// UseExistingDataWithSameName applies to all later data in the same operation. Ask shows
        /// the dialog, UseExisting reuses silently and CreateNew always copies.
        /// </summary>
        public enum DataExistsPolicy
        {
            Ask,
            UseExisting,
            CreateNew
        }
        #endregion

        // A task can be removed if it lies directly under the station and is not the default task
        private static bool IsTaskDefaultElementsTaskPossibleToRemove(RsTask tsk)
        {
            // Without an active station there is no default task to compare against, so no task is
            // reported as removable.
            Station activeStation = Station.ActiveStation;
            if (activeStation == null)
                return false;

            if (tsk.Parent is Station)	// Task must be child of the station, no UCD or anything like that. This also excludes parents in groups and other racks
            {
                if (tsk == activeStation.DefaultTask) // Can not be the default task
                    return false;

                return true;	// Good to go!
            }

            return false;	// Not task directly underneath the Station.
        }

        /// <summary>
        /// The copy is renamed before it is added, so adding it cannot clash with a name already in
        /// the target task. The original joint target stays in its own task.
        /// </summary>
        private static RsJointTarget CopyJointTargetToTask(RsJointTarget jointTargetToCopy, RsTask targetTask)
        {
            RsJointTarget newJointTarget = jointTargetToCopy.Copy() as RsJointTarget;
            SetUniqueNameInTask(targetTask, newJointTarget);
            targetTask.DataDeclarations.Add(newJointTarget);
            return newJointTarget;
        }

        /// <summary>
        /// sourceTask defaults to the tool's parent and is used only for the mechanism-based
        /// translation. The global frame is sampled from the original before the copy is added.
        /// Only a fixed (not robot-held) tool gets its position adjusted; a robot-held tool gets
        /// Identity and no translation.
        /// </summary>
        internal static RsToolData CopyToolDataToTask(RsToolData toolDataToCopy, RsTask targetTask, InterTaskTranslation translation, RsTask sourceTask = null)
        {
            if (sourceTask == null)
                sourceTask = toolDataToCopy.Parent as RsTask;
            RsToolData copy = toolDataToCopy.Copy() as RsToolData;
            bool isFixed;
            // The return value (whether the data is a tool or a work object) is ignored here; only
            // isFixed is used.
            IsFixedToolOrWobj(toolDataToCopy, out isFixed);
            Matrix4 oldGlobalMatrix = isFixed ? GetToolOrWorkobjectGlobal(toolDataToCopy) : Matrix4.Identity;

            SetUniqueNameInTask(targetTask, copy);
            targetTask.DataDeclarations.Add(copy);
            if (isFixed)
            {
                TranslateMovedGeometricData(sourceTask, targetTask, copy.Frame, oldGlobalMatrix, translation);
            }
            return copy;
        }

        /// <summary>
        /// Plain copy under a task-unique name, with no geometric handling. CopySyncRefData uses it
        /// for data that was neither reused nor already copied.
        /// </summary>
        internal static RsDataDeclaration CopyGenericData(RsDataDeclaration dataToCopy, RsTask targetTask)
        {
            RsDataDeclaration copy = dataToCopy.Copy() as RsDataDeclaration;

            SetUniqueNameInTask(targetTask, copy);
            targetTask.DataDeclarations.Add(copy);
            return copy;
        }

        /// <summary>
        /// Moves the tool data object itself, not a copy, so references held by callers now point
        /// into targetTask. Afterwards, every source-task instruction whose argument equals the
        /// tool's old name is deleted, because that name no longer resolves there.
        /// </summary>
        internal static void MoveToolDataToTask(RsToolData toolDataToMove, RsTask targetTask, InterTaskTranslation translation, RsTask sourceTask = null)
        {
            if (sourceTask == null)
                sourceTask = toolDataToMove.Parent as RsTask;

            // Returning early avoids removing the tool from its own collection and adding it back.
            // That would also delete every instruction that uses the tool, through
            // RemoveReferencingMoveInstructions.
            if (sourceTask == targetTask) // Moving to the same parent doesn't work!
                return;

            bool isFixed;
            IsFixedToolOrWobj(toolDataToMove, out isFixed);
            Matrix4 oldGlobalMatrix = isFixed ? GetToolOrWorkobjectGlobal(toolDataToMove) : Matrix4.Identity;
            if (sourceTask.DataDeclarations.Contains(toolDataToMove))
            {
                sourceTask.DataDeclarations.Remove(toolDataToMove);
            }
            // The old name is captured before SetUniqueNameInTask may rename the tool, because the
            // source-task instructions still refer to the old name.
            List<string> dataNames = new List<string>(1);
            dataNames.Add(toolDataToMove.Name);
            SetUniqueNameInTask(targetTask, toolDataToMove);
            targetTask.DataDeclarations.Add(toolDataToMove);
            if (isFixed)
            {
                TranslateMovedGeometricData(sourceTask, targetTask, toolDataToMove.Frame, oldGlobalMatrix, translation);
            }
            RemoveReferencingMoveInstructions(sourceTask, dataNames);
        }
        // The global name can be changed when a RobTarget is moved from one task to another e.g. when drag and dropping in one station
        private static void SetUniqueNameInTask(RsTask task, RsTarget target)
        {
            // The underlying robtarget is renamed first. The target then takes the robtarget's
            // name whenever the two differ, ignoring case. For example, if robtarget Target_10 is
            // renamed to, say, Target_20, a target named Target_10 becomes Target_20.
            SetUniqueNameInTask(task, target.RobTarget);
            // If the robtarget name was changed and the target is named the same as it was, 
            // then change the name of the target as well
            if ((target.RobTarget.Name.ToLower() != target.Name.ToLower()))
            {
                target.Name = target.RobTarget.Name;
            }
        }

        /// <summary>
        /// A name that is already valid in the task scope is left unchanged. Otherwise
        /// NamingManager is asked for a name derived from the current name and the object's type.
        /// The loop stops at the first valid candidate, after 100 tries, or once a candidate longer
        /// than 16 characters has been produced; in the last two cases it throws
        /// RapidInvalidNameException with the last candidate. Every caller here renames before
        /// adding the object to the target task.
        /// </summary>
        internal static void SetUniqueNameInTask(RsTask task, ProjectObject rapidObject)
        {
            if (task.IsValidRapidNameInTaskScope(rapidObject.Name))
                return;

            // Starting with an empty string lets the length condition pass on the first try.
            string candidateName = string.Empty;
            // May require more than once(at least twice for move instructions)
            // since at least two arguments might try to renamed to the same name; one at a time
            for (int nameTry = 0; (nameTry < 100) && (candidateName.Length <= 16); nameTry++)
            {
                candidateName = NamingManager.GetUniqueNameFromBaseName(rapidObject.Name, rapidObject.GetType(), task);
                //Find a new name. Something appropriate to the type and and that is not already
                //in use in the new task. If we find something we update the name and return.
                if (task.IsValidRapidNameInTaskScope(candidateName))
                {
                    rapidObject.Name = candidateName;
                    return;
                }
            }
            throw new RapidInvalidNameException(candidateName, rapidObject);
        }

        /// <summary>
        /// Overload that discards the global matrix and returns only the transform.
        /// </summary>
        private static Transform GetToolOrWorkobjectTransform(ProjectObject data)
        {
            Matrix4 global;
            Transform transform;
            GetToolOrWorkobjectTransform(data, out transform, out global);
            return transform;
        }

        /// <summary>
        /// Picks UserFrame for a work object and Frame for tool data. For any other object,
        /// transform is null and matGlobal stays Identity.
        /// </summary>
        private static void GetToolOrWorkobjectTransform(ProjectObject data, out Transform transform, out Matrix4 matGlobal)
        {
            matGlobal = Matrix4.Identity;
            RsWorkObject wobj = data as RsWorkObject;
            RsToolData tool = data as RsToolData;
            transform = wobj != null ? wobj.UserFrame : tool != null ? tool.Frame : null;
            if (transform != null) matGlobal = transform.GlobalMatrix;
        }

        /// <summary>
        /// Same selection as GetToolOrWorkobjectTransform but returns only the global matrix, or
        /// Identity for anything that is neither a work object nor tool data. Callers sample this
        /// before moving data, so that TranslateMovedGeometricData can restore or shift the
        /// position afterwards.
        /// </summary>
        private static Matrix4 GetToolOrWorkobjectGlobal(ProjectObject data)
        {
            RsWorkObject wobj = data as RsWorkObject;
            RsToolData tool = data as RsToolData;
            Transform transform = wobj != null ? wobj.UserFrame : tool != null ? tool.Frame : null;
            return transform == null ? Matrix4.Identity : transform.GlobalMatrix;
        }

        /// <summary>
        /// Robtargets, work objects and tool data count as geometric; joint targets and any other
        /// declarations do not.
        /// </summary>
        private static bool IsGeometricData(RsDataDeclaration data)
        {
            if (data is RsRobTarget) return true;
            if (data is RsWorkObject) return true;
            if (data is RsToolData) return true;
            return false;
        }

        /// <summary>
        /// wobj0 and tool0 are treated as read-only purely by name, compared ignoring case,
        /// whatever their type or module.
        /// </summary>
        internal static bool IsDataDeclarationReadOnly(RsDataDeclaration data)
        {
            return String.Compare(data.Name, "wobj0", true) == 0 || String.Compare(data.Name, "tool0", true) == 0;
        }

        /// <summary>
        /// Returns whether the data is tool data or a work object. isFixed is true when that data
        /// is not held by the robot. For any other declaration both results are false.
        /// </summary>
        internal static bool IsFixedToolOrWobj(RsDataDeclaration data, out bool isFixed)
        {
            isFixed = false;
            RsToolData tool = data as RsToolData;
            if (tool != null)
            {
                isFixed = !tool.RobotHold;
                return true;
            }
            RsWorkObject wobj = data as RsWorkObject;
            if (wobj != null)
            {
                isFixed = !wobj.RobotHold;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resolves the work object an argument names, as seen from moduleName. A missing, disabled
        /// or empty argument means wobj0. When task is null, it is taken from the argument's third
        /// parent. Returns null if the name resolves to nothing or to something that is not a work
        /// object.
        /// </summary>
        private static RsWorkObject GetWorkobject(RsTask task, RsInstructionArgument wobjArg, string moduleName)
        {
            if (task == null) task = wobjArg.Parent.Parent.Parent as RsTask;
            string wobjName = (wobjArg == null || !wobjArg.Enabled || string.IsNullOrEmpty(wobjArg.Value)) ? "wobj0" : wobjArg.Value;
            RsDataDeclaration wobj = task.FindDataDeclarationFromModuleScope(wobjName, moduleName);
            return wobj as RsWorkObject;
        }

        /// <summary>
        /// One robtarget can back several targets, each under its own work object. This returns the
        /// target whose work object is wobj, or null if none matches.
        /// </summary>
        private static RsTarget FindTarget(RsTask task, RsRobTarget robtarget, RsWorkObject wobj)
        {
            if (task == null) task = robtarget.Parent as RsTask;
            RsTarget[] targets = task.FindTargetsByRobTarget(robtarget);
            foreach (RsTarget target in targets)
            {
                if (target.WorkObject == wobj)
                    return target;
            }
            return null;
        }

        /// <summary>
        /// Rewrites the tool argument of move instructions that reference tooldata, but only where
        /// the argument still equals oldName exactly (case-sensitive). Other referencing
        /// instructions and non-move instructions are left as they are.
        /// </summary>
        private static void UpdateToolArgumentOfAllInstructions(RsTask sourceTask, RsToolData tooldata, string oldName, string newName)
        {
            foreach (RsMoveInstruction moveInst in FindReferencingInstructions(sourceTask, tooldata).OfType<RsMoveInstruction>())
            {
                RsInstructionArgument inst_arg = moveInst.GetToolArgument();
                if (inst_arg != null)
                {
                    if (inst_arg.Value == oldName)
                        inst_arg.Value = newName;
                }
            }
        }

        /// <summary>
        /// Points instructions that reference oldWorkobject at newWorkobject, or at wobj0 when no
        /// new name is given. In each instruction only the first argument whose value matches the
        /// old name, ignoring case, is changed. A null sourceTask makes this a no-op, even though
        /// the lookup itself goes through the work object and not the task.
        /// </summary>
        private static void UpdateWobjArgumentOfAllInstructions(RsTask sourceTask, RsWorkObject oldWorkobject, string newWorkobject)
        {
            if (sourceTask == null) return;

            if (string.IsNullOrEmpty(newWorkobject)) newWorkobject = "wobj0";
            // We now have a list of all pathprocedures with references in the task that contain the deleted wobj
            foreach (RsInstruction inst in oldWorkobject.GetReferencingInstructions())
            {
                foreach (RsInstructionArgument arg in inst.InstructionArguments)
                {
                    // The name of the argument has to be "wobj", it is not neccessary though to check it
                    // The only argument which can refer to a wobj is "wobj"
                    if (String.Compare(arg.Value, oldWorkobject.Name, true) == 0)
                    {
                        arg.Value = newWorkobject;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The global matrices of the target and its reference frame are read before WorkObject is
        /// reassigned, because reassigning it can change the target's global position. Once the
        /// target is in the new task, each frame is restored, shifted by mechanism, or left as is,
        /// according to translation.
        /// </summary>
        private static void AddTargetToTask(RsTask sourceTask, RsTask targetTask, RsWorkObject targetWorkobject, RsTarget rsTargetToAdd, InterTaskTranslation translation)
        {
            //Get the old transform in case the target should only be moved and not realigned (to keep global pos)
            Matrix4 oldGlobalTarget = rsTargetToAdd.Transform.GlobalMatrix;
            Matrix4 oldGlobalReferenceFrame = rsTargetToAdd.ReferenceFrame.GlobalMatrix;

            targetTask.DataDeclarations.Add(rsTargetToAdd.RobTarget);
            rsTargetToAdd.WorkObject = targetWorkobject;
            targetTask.Targets.Add(rsTargetToAdd);
            TranslateMovedGeometricData(sourceTask, targetTask, rsTargetToAdd.Transform, oldGlobalTarget, translation);
            TranslateMovedGeometricData(sourceTask, targetTask, rsTargetToAdd.ReferenceFrame, oldGlobalReferenceFrame, translation);
        }

        /// <summary>
        /// Copies the robtarget as well as the target, so the new target does not share its
        /// robtarget with the original.
        /// </summary>
        private static RsTarget DeepCopyTarget(RsTarget targetToCopy)
        {
            RsTarget newTarget = (RsTarget)targetToCopy.Copy();
            newTarget.RobTarget = (RsRobTarget)targetToCopy.RobTarget.Copy();
            return newTarget;
        }


        #endregion

        /// <summary>
        /// Resolves each geometric argument of moveInstruction to the declaration it names in
        /// moduleName's scope. Robtarget arguments become targets only when a work object was
        /// resolved, because a target is found by the pair of robtarget and work object. A name
        /// that resolves to nothing, or to another type, leaves its field null. task defaults to
        /// the instruction's grandparent.
        /// </summary>
        internal static GeometricData GetGeometricData(RsTask task, RsMoveInstruction moveInstruction, string moduleName)
        {
            if (task == null) task = moveInstruction.Parent.Parent as RsTask;
            GeometricArguments args = GetGeometricArguments(moveInstruction);
            GeometricData data = new GeometricData();

            if (args.wobj != null)
            {
                data.wobj = GetWorkobject(task, args.wobj, moduleName);
            }

            if (data.wobj != null)
            {
                RsRobTarget robtarget;
                if (args.toPoint != null && TryGetDataDeclarationOfType<RsRobTarget>(task, moduleName, args.toPoint.Value, out robtarget))
                {
                    data.toPoint = FindTarget(task, robtarget, data.wobj);
                }
                if (args.cirPoint != null && TryGetDataDeclarationOfType<RsRobTarget>(task, moduleName, args.cirPoint.Value, out robtarget))
                {
                    data.cirPoint = FindTarget(task, robtarget, data.wobj);
                }
                if (args.viaPoint != null && TryGetDataDeclarationOfType<RsRobTarget>(task, moduleName, args.viaPoint.Value, out robtarget))
                {
                    data.viaPoint = FindTarget(task, robtarget, data.wobj);
                }
            }
            if (args.toJointPos != null)
            {
                // The out field is set to null when the lookup fails, so the bool result is not
                // needed here.
                TryGetDataDeclarationOfType<RsJointTarget>(task, moduleName, args.toJointPos.Value, out data.toJointPos);
            }
            if (args.tool != null)
            {
                TryGetDataDeclarationOfType<RsToolData>(task, moduleName, args.tool.Value, out data.tool);
            }

            data.otherDatas = GetSyncRefData(task, moveInstruction, moduleName);

            return data;
        }

        /// <summary>
        /// Maps each sync-ref parameter name of the instruction to the declaration its argument
        /// names in the module scope. Arguments that resolve to nothing are left out, so the result
        /// can have fewer entries than there are parameters.
        /// </summary>
        internal static Dictionary<string, RsDataDeclaration> GetSyncRefData(RsTask task, RsInstruction instruction, string moduleName)
        {
            if (task == null) task = instruction.Parent.Parent as RsTask;
            Dictionary<string, RsDataDeclaration> datas = new Dictionary<string, RsDataDeclaration>();
            foreach (KeyValuePair<string, RsInstructionArgument> kv in GetSyncRefArguments(instruction))
            {
                RsDataDeclaration syncRefData = task.FindDataDeclarationFromModuleScope(kv.Value.Value, moduleName);
                if (syncRefData != null)
                {
                    datas.Add(kv.Key, syncRefData);
                }
            }
            return datas;
        }

        // Find a data declaration with the specified name, return null if no data declaration was found
        // or if the name of the found data declaration was the same but the type was different.
        private static RsDataDeclaration GetExistingData(RsDataDeclaration data, RsTask task, string moduleName)
        {
            // Any null input gives null, which callers treat as no existing data, so they copy
            // instead.
            if (data == null || task == null || moduleName == null)
            {
                return null;
            }
            RsDataDeclaration existingData = task.FindDataDeclarationFromModuleScope(data.Name, moduleName);
            if (existingData != null
                && existingData.DataType == data.DataType) // Do not return non-matching data
            {
                return existingData;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true, with targetData set, when targetTask already has data of the same name and
        /// type in targetModuleName's scope and the policy allows reuse. With Ask, a dialog offers
        /// Yes (reuse this one), Yes to all (reuse and switch to UseExisting), No (copy and switch
        /// to CreateNew) or Cancel (copy this one, policy unchanged). CreateNew returns false
        /// without any lookup. Because existsPolicy is passed by ref, a switched policy holds for
        /// the rest of the operation.
        /// </summary>
        internal static bool UseExistingDataWithSameName(ref DataExistsPolicy existsPolicy, RsDataDeclaration sourceData, RsTask targetTask, string targetModuleName, out object targetData)
        {
            targetData = null;
            if (existsPolicy == DataExistsPolicy.CreateNew)
            {
                // Nevermind the ask dialog this time - just create new.
                return false;
            }
            RsDataDeclaration existingData = targetTask.FindDataDeclarationFromModuleScope(sourceData.Name, targetModuleName);
            // is the data available in the target (not from other modules.."Shared" with ABS) ?
            if ((existingData != null) && (existingData.DataType == sourceData.DataType))
            {
                if (existsPolicy == DataExistsPolicy.Ask)
                {
                    // dialog with "Use existing data"/"Create new data"/Cancel
                    string Message = String.Format(ElementCommands.AskUseExistingData, existingData.DataType, existingData.Name);
                    // Ask the user what to do
                    MessageBoxExButtons result = MessageBoxEx.Show(UIEnvironment.MainWindow,
                        Message,
                        AppConfiguration.ApplicationName,
                        MessageBoxExButtons.YesNoToAllCancel,
                        System.Drawing.SystemIcons.Question);
                    // Any result not listed here falls through to reuse, the same as Yes.
                    switch (result)
                    {
                        case MessageBoxExButtons.Yes:
                            break;
                        case MessageBoxExButtons.YesToAll:
                            existsPolicy = DataExistsPolicy.UseExisting; // Alwyas override CreateNew=>Ask=>[UseExisting]
                            break;
                        case MessageBoxExButtons.No:
                            existsPolicy = DataExistsPolicy.CreateNew; // Create new until further notice
                            return false;
                        case MessageBoxExButtons.Cancel:
                            // don't answer - just return Copy new Data
                            return false;
                    }
                }
                targetData = existingData;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the target-task data for one move instruction. Each source object is first looked
        /// up in excludeData; if it was already handled, its earlier result is reused. Otherwise it
        /// is mapped to wobj0 or tool0, reused or copied, and the mapping is added to excludeData.
        /// The work object comes first because copied targets are attached to targetData.wobj.
        /// Sync-ref data comes last, through CopySyncRefData with the same dictionary and policy.
        /// </summary>
        internal static GeometricData CopyGeometricData(
            RsTask sourceTask, RsTask targetTask, Dictionary<object, object> excludeData,
            GeometricData sourceData,
            InterTaskTranslation translation, CopyDataPolicy policy, ref DataExistsPolicy existsPolicy, string targetModuleName)
        {
            // Policies other than AllData are rejected across tasks before anything changes. This
            // check runs before targetTask defaults to sourceTask, so a null targetTask with
            // another policy throws unless sourceTask is null too.
            if ((policy != CopyDataPolicy.AllData) && (sourceTask != targetTask))
            {
                throw new System.InvalidOperationException("CopyDataPolicy.AllData must be used when source and target task is different");
            }
            if (targetTask == null) targetTask = sourceTask;
            GeometricData targetData = new GeometricData();
            object copiedVersion;
            // True for AllData and OnlyRefRobtarget. It is also forced true below when the work
            // object is newly copied, so every robtarget under it is then copied rather than
            // reused.
            bool GlobalDataAlwaysNew = policy != CopyDataPolicy.NoData;

            if (sourceData.wobj != null)
            {
                if (excludeData.TryGetValue(sourceData.wobj, out copiedVersion))
                {
                    targetData.wobj = (RsWorkObject)copiedVersion;
                }
                else if (String.Compare(sourceData.wobj.Name, "wobj0", true) == 0)
                {
                    // wobj0 is never copied; the target task's own wobj0 is used instead, looked
                    // up with an empty module name.
                    targetData.wobj = (RsWorkObject)targetTask.FindDataDeclarationFromModuleScope("wobj0", "");
                    excludeData.Add(sourceData.wobj, targetData.wobj);
                }
                // if not Copy all -> use existing
                else if (((policy == CopyDataPolicy.AllData) && UseExistingDataWithSameName(ref existsPolicy, sourceData.wobj, targetTask, targetModuleName, out copiedVersion)) ||
                    ((policy != CopyDataPolicy.AllData) && (null != (copiedVersion = GetExistingData(sourceData.wobj, targetTask, targetModuleName)))))
                {
                    // With AllData, reuse goes through the ask/policy logic. With the other
                    // policies, an existing work object of the same name and type is reused
                    // silently.
                    targetData.wobj = (RsWorkObject)copiedVersion;
                    excludeData.Add(sourceData.wobj, targetData.wobj);
                }
                else
                {
                    // The new work object is copied without its targets. Only the robtargets this
                    // instruction names are copied below.
                    targetData.wobj = CopyWorkobjectToTask(sourceData.wobj, targetTask, translation, false);
                    // A local copy is placed in the target module, since the module-scope lookups
                    // used here find local data only from its own module.
                    if (targetData.wobj.Local)
                    {
                        targetData.wobj.ModuleName = targetModuleName;
                    }
                    excludeData.Add(sourceData.wobj, targetData.wobj);
                    GlobalDataAlwaysNew = true;
                }
            }

            // Compensate for fixed or not fixed wobj
            InterTaskTranslation targetTranslation = translation == InterTaskTranslation.Drop ? InterTaskTranslation.Neutral : translation;

            // Robtarget-based points are handled only when a work object is present, matching
            // GetGeometricData, which resolves them only in that case.
            if (sourceData.toPoint != null && sourceData.wobj != null)
            {
                if (excludeData.TryGetValue(sourceData.toPoint, out copiedVersion))
                {
                    targetData.toPoint = (RsTarget)copiedVersion;
                }
                else if (GlobalDataAlwaysNew || (GetExistingData(sourceData.toPoint.RobTarget, targetTask, targetModuleName) == null))
                {
                    // Internal copying within the same task -> just change module => shortcut slightly ugly
                    if (!GlobalDataAlwaysNew && (targetTask == sourceTask) && sourceData.toPoint.RobTarget.IsInline)
                    {
                        // This branch is reached only with NoData, in the same task, with an
                        // inline robtarget and no same-named robtarget visible from the target
                        // module. The source robtarget is then moved into the target module
                        // instead of being copied, so the source object itself is changed.
                        sourceData.toPoint.RobTarget.ModuleName = targetModuleName;
                        targetData.toPoint = sourceData.toPoint;
                    }
                    else
                    {
                        // Otherwise a deep copy, under a task-unique name, is placed under the
                        // chosen work object.
                        targetData.toPoint = CopyTargetToWobj(sourceData.toPoint, targetData.wobj, targetTranslation);
                        if (targetData.toPoint.RobTarget.Local)
                        {
                            targetData.toPoint.RobTarget.ModuleName = targetModuleName;
                        }
                    }
                    // Recording the mapping means a later instruction naming the same target gets
                    // this same copy. When an existing robtarget was found instead, nothing is
                    // recorded and targetData.toPoint stays null, so SetGeometricArguments leaves
                    // that argument's name unchanged.
                    excludeData.Add(sourceData.toPoint, targetData.toPoint);
                }
            }
            // The circle point goes through exactly the same steps as the to-point.
            if (sourceData.cirPoint != null && sourceData.wobj != null)
            {
                if (excludeData.TryGetValue(sourceData.cirPoint, out copiedVersion))
                {
                    targetData.cirPoint = (RsTarget)copiedVersion;
                }
                else if (GlobalDataAlwaysNew || (GetExistingData(sourceData.cirPoint.RobTarget, targetTask, targetModuleName) == null))
                {
                    // Internal copying within the same task -> just change module => shortcut slightly ugly
                    if (!GlobalDataAlwaysNew && (targetTask == sourceTask) && sourceData.cirPoint.RobTarget.IsInline)
                    {
                        sourceData.cirPoint.RobTarget.ModuleName = targetModuleName;
                        targetData.cirPoint = sourceData.cirPoint;
                    }
                    else
                    {
                        targetData.cirPoint = CopyTargetToWobj(sourceData.cirPoint, targetData.wobj, targetTranslation);
                        if (targetData.cirPoint.RobTarget.Local)
                        {
                            targetData.cirPoint.RobTarget.ModuleName = targetModuleName;
                        }
                    }
                    excludeData.Add(sourceData.cirPoint, targetData.cirPoint);
                }
            }
            // The via point goes through exactly the same steps as the to-point.
            if (sourceData.viaPoint != null && sourceData.wobj != null)
            {
                if (excludeData.TryGetValue(sourceData.viaPoint, out copiedVersion))
                {
                    targetData.viaPoint = (RsTarget)copiedVersion;
                }
                else if (GlobalDataAlwaysNew || (GetExistingData(sourceData.viaPoint.RobTarget, targetTask, targetModuleName) == null))
                {
                    // Internal copying within the same task -> just change module => shortcut slightly ugly
                    if (!GlobalDataAlwaysNew && (targetTask == sourceTask) && sourceData.viaPoint.RobTarget.IsInline)
                    {
                        sourceData.viaPoint.RobTarget.ModuleName = targetModuleName;
                        targetData.viaPoint = sourceData.viaPoint;
                    }
                    else
                    {
                        targetData.viaPoint = CopyTargetToWobj(sourceData.viaPoint, targetData.wobj, targetTranslation);
                        if (targetData.viaPoint.RobTarget.Local)
                        {
                            targetData.viaPoint.RobTarget.ModuleName = targetModuleName;
                        }
                    }
                    excludeData.Add(sourceData.viaPoint, targetData.viaPoint);
                }
            }
            // Joint targets need no work object. Their reuse test checks policy directly, so with
            // AllData or OnlyRefRobtarget they are always copied, even when the work object was
            // reused.
            if (sourceData.toJointPos != null)
            {
                if (excludeData.TryGetValue(sourceData.toJointPos, out copiedVersion))
                {
                    targetData.toJointPos = (RsJointTarget)copiedVersion;
                }
                else if ((policy != CopyDataPolicy.NoData) || (GetExistingData(sourceData.toJointPos, targetTask, targetModuleName) == null))
                {
                    // Internal copying within the same task -> just change module => shortcut slightly ugly
                    if ((policy == CopyDataPolicy.NoData) && (targetTask == sourceTask) && sourceData.toJointPos.IsInline)
                    {
                        // NoData, same task, an inline joint target and no same-named joint target
                        // visible from the target module: only its module is changed, instead of
                        // copying it.
                        sourceData.toJointPos.ModuleName = targetModuleName;
                        targetData.toJointPos = sourceData.toJointPos;
                    }
                    else
                    {
                        targetData.toJointPos = CopyJointTargetToTask(sourceData.toJointPos, targetTask);
                        if (targetData.toJointPos.Local)
                        {
                            targetData.toJointPos.ModuleName = targetModuleName;
                        }
                    }
                    excludeData.Add(sourceData.toJointPos, targetData.toJointPos);
                }
            }
            // Tool data follows the work object rules: tool0 maps to the target task's tool0,
            // otherwise it is reused or copied. A copied tool, however, does not set
            // GlobalDataAlwaysNew.
            if (sourceData.tool != null)
            {
                if (excludeData.TryGetValue(sourceData.tool, out copiedVersion))
                {
                    targetData.tool = (RsToolData)copiedVersion;
                }
                else if (String.Compare(sourceData.tool.Name, "tool0", true) == 0)
                {
                    targetData.tool = (RsToolData)targetTask.FindDataDeclarationFromModuleScope("tool0", "");
                    excludeData.Add(sourceData.tool, targetData.tool);
                }
                // if not Copy all -> use existing?
                else if (((policy == CopyDataPolicy.AllData) && UseExistingDataWithSameName(ref existsPolicy, sourceData.tool, targetTask, targetModuleName, out copiedVersion)) ||
                    ((policy != CopyDataPolicy.AllData) && (null != (copiedVersion = GetExistingData(sourceData.tool, targetTask, targetModuleName)))))
                {
                    targetData.tool = (RsToolData)copiedVersion;
                    excludeData.Add(sourceData.tool, targetData.tool);
                }
                else
                {
                    // No sourceTask is passed, so CopyToolDataToTask uses the tool's own parent
                    // for the mechanism-based translation.
                    targetData.tool = CopyToolDataToTask(sourceData.tool, targetTask, translation);
                    if (targetData.tool.Local)
                    {
                        targetData.tool.ModuleName = targetModuleName;
                    }
                    excludeData.Add(sourceData.tool, targetData.tool);
                }
            }

            // Uses the same excludeData, so a sync-ref declaration already handled for an earlier
            // instruction is not copied again.
            targetData.otherDatas = CopySyncRefData(sourceData.otherDatas, excludeData, targetTask, policy, ref existsPolicy, targetModuleName);

            return targetData;
        }

        /// <summary>
        /// For each parameter, the source declaration is resolved to an earlier copy, an existing
        /// declaration in the target task, or a new copy, and new mappings are recorded in
        /// excludeData. Unlike CopyGeometricData, there is no special case for wobj0 or tool0 and
        /// no cross-task check. An empty input gives an empty dictionary.
        /// </summary>
        internal static Dictionary<string, RsDataDeclaration> CopySyncRefData(Dictionary<string, RsDataDeclaration> sourceDatas, Dictionary<object, object> excludeData, RsTask targetTask, CopyDataPolicy policy, ref DataExistsPolicy existsPolicy, string targetModuleName)
        {
            Dictionary<string, RsDataDeclaration> targetDatas = new Dictionary<string, RsDataDeclaration>();
            foreach (KeyValuePair<string, RsDataDeclaration> kv in sourceDatas)
            {
                object copiedVersion;
                if (excludeData.TryGetValue(kv.Value, out copiedVersion))
                {
                    targetDatas[kv.Key] = (RsDataDeclaration)copiedVersion;
                }
                else if (((policy == CopyDataPolicy.AllData) && UseExistingDataWithSameName(ref existsPolicy, kv.Value, targetTask, targetModuleName, out copiedVersion)) ||
                    ((policy != CopyDataPolicy.AllData) && (null != (copiedVersion = GetExistingData(kv.Value, targetTask, targetModuleName)))))
                {
                    targetDatas[kv.Key] = (RsDataDeclaration)copiedVersion;
                    excludeData.Add(kv.Value, targetDatas[kv.Key]);
                }
                else
                {
                    targetDatas[kv.Key] = CopyGenericData(kv.Value, targetTask);
                    excludeData.Add(kv.Value, targetDatas[kv.Key]);
                }
            }
            return targetDatas;
        }


        /// <summary>
        /// Collects instructions in the task that have an argument exactly equal (case-sensitive)
        /// to dataDecl's name, in path procedures where that name resolves to dataDecl. Local data
        /// is searched only in its own module. For global data, a module is skipped when its scope
        /// resolves the name to a different declaration. A null task gives an empty array.
        /// </summary>
        internal static RsInstruction[] FindReferencingInstructions(RsTask task, RsDataDeclaration dataDecl)
        {
            if (task == null)
            {
                return new RsInstruction[0];
            }

            List<string> searchedModules = new List<string>();
            ArrayList arrList = new ArrayList();
            foreach (RsPathProcedure pathProcedure in task.PathProcedures)
            {
                if (String.Compare(dataDecl.ModuleName, pathProcedure.ModuleName, true) != 0)
                {
                    if (dataDecl.Local)
                    {
                        continue; // Skip local that are not in the same module
                    }
                    else
                    {
                        // Module names are stored in upper case, so the skip list ignores case,
                        // just like the module comparison above.
                        string capsModuleName = pathProcedure.ModuleName.ToUpper();
                        // Dont search if already done and dimmed "Not referenced"
                        if (searchedModules.Contains(capsModuleName))
                            continue;
                        // Check if the data has the same name in the other module - then the data is "Not referenced"
                        RsDataDeclaration dataInOtherModule = task.FindDataDeclarationFromModuleScope(dataDecl.Name, pathProcedure.ModuleName);
                        if ((dataInOtherModule !=null) && (dataDecl != dataInOtherModule))
                        {
                            // Dimm this module, since some other data is "referenced" in that module
                            searchedModules.Add(capsModuleName);
                            continue;
                        }
                    }
                }
                // Search the module
                foreach (RsInstruction inst in pathProcedure.Instructions)
                {
                    // An instruction is added once for each matching argument, so an instruction
                    // naming the data in two arguments appears twice.
                    foreach (RsInstructionArgument arg in inst.InstructionArguments)
                    {
                        if (arg.Value == dataDecl.Name)
                            arrList.Add(inst);
                    }
                }
            }
            return ((RsInstruction[])arrList.ToArray(typeof(RsInstruction)));
        }

        /// <summary>
        /// Returns the items of set1 that are not in set2, in set1's order and keeping set1's
        /// duplicates. Each Contains call scans set2, so the cost grows with the product of both
        /// sizes.
        /// </summary>
        internal static List<T> Difference<T>(List <T> set1,  List <T> set2)
        {
            List <T> difference = new List<T>();
            foreach (T field1 in set1)
            {
                if (!set2.Contains(field1)) 
                {
                    difference.Add(field1);
                }
            }
            return difference;
        }

        /// <summary>
        /// Lists the names of source-task instructions, other than path calls, that have no
        /// instruction description in targetTask. A name is added for each occurrence, so names can
        /// repeat. Dictionary.Add throws if targetTask lists two descriptions with the same name.
        /// </summary>
        internal static List<string> FindMissingInstructionDescriptions(RsTask sourceTask, RsTask targetTask)
        {
            Dictionary<string, RsInstructionDescription> targetDescriptions = new Dictionary<string, RsInstructionDescription>();
            foreach (RsInstructionDescription desc in targetTask.InstructionDescriptions)
            {
                targetDescriptions.Add(desc.Name, desc);
            }
            List<string> names = new List<string>();
            foreach (RsPathProcedure pathProcedure in sourceTask.PathProcedures)
            {
                foreach (RsInstruction inst in pathProcedure.Instructions)
                {
                    if (!targetDescriptions.ContainsKey(inst.Name) && !(inst is RsPathCallInstruction))
                    {
                        names.Add(inst.Name);
                    }
                }
            }
            return names;
        }

        /// <summary>
        /// Same check for a list of names gathered earlier. It delegates to Difference, so the
        /// order and duplicates of sourceDescriptions are kept.
        /// </summary>
        internal static List<string> FindMissingInstructionDescriptions(List<string> sourceDescriptions, RsTask targetTask)
        {
            List<string> targetNames = new List<string>();
            foreach (RsInstructionDescription desc in targetTask.InstructionDescriptions)
            {
                targetNames.Add(desc.Name);
            }
            return Difference<string>(sourceDescriptions, targetNames);
        }

        /// <summary>
        /// Reads each geometric argument through the move instruction's accessors. GetGeometricData
        /// and SetGeometricArguments both start from this result.
        /// </summary>
        internal static GeometricArguments GetGeometricArguments(RsMoveInstruction moveInstruction)
        {
            GeometricArguments data = new GeometricArguments();
            data.toPoint = moveInstruction.GetToPointArgument();
            data.cirPoint = moveInstruction.GetCirPointArgument();
            data.viaPoint = moveInstruction.GetViaPointArgument();
            data.toJointPos = moveInstruction.GetToJointPosArgument();
            data.wobj = moveInstruction.GetWObjArgument();
            data.tool = moveInstruction.GetToolArgument();
            data.otherDatas = GetSyncRefArguments(moveInstruction);
            return data;
        }

        /// <summary>
        /// Keys are the parameter names from ProcessTemplateServices. Dictionary.Add throws if the
        /// same parameter name is reported twice.
        /// </summary>
        internal static Dictionary<string, RsInstructionArgument> GetSyncRefArguments(RsInstruction instruction)
        {
            Dictionary<string, RsInstructionArgument> arguments = new Dictionary<string, RsInstructionArgument>();
            foreach (RsInstructionParameter p in ProcessTemplateServices.GetSyncRefDataParameters(instruction))
            {
                arguments.Add(p.Name, instruction.InstructionArguments[p.Name]);
            }
            return arguments;
        }

        /// <summary>
        /// Writes resolved names back into the instruction's arguments; a null field leaves its
        /// argument as it is. Each non-null field assumes the instruction has the matching
        /// argument.
        /// </summary>
        internal static void SetGeometricArguments(RsMoveInstruction moveInstruction, GeometricData data)
        {
            GeometricArguments argList = GetGeometricArguments(moveInstruction);
            if (data.toPoint != null)
                argList.toPoint.Value = data.toPoint.Name;
            if (data.cirPoint != null)
                argList.cirPoint.Value = data.cirPoint.Name;
            if (data.viaPoint != null)
                argList.viaPoint.Value = data.viaPoint.Name;
            if (data.toJointPos != null)
                argList.toJointPos.Value = data.toJointPos.Name;
            if (data.wobj != null)
                argList.wobj.Value = data.wobj.Name;
            if (data.tool != null)
                argList.tool.Value = data.tool.Name;
            SetSyncRefDataArguments(argList.otherDatas, data.otherDatas);
        }

        /// <summary>
        /// Entry point for instructions such as action instructions, which carry sync-ref data but
        /// are not handled by SetGeometricArguments.
        /// </summary>
        internal static void SetSyncRefDataArguments(RsInstruction instruction, Dictionary<string, RsDataDeclaration> datas)
        {
            Dictionary<string, RsInstructionArgument> argList = GetSyncRefArguments(instruction);
            SetSyncRefDataArguments(argList, datas);
        }

        /// <summary>
        /// Only keys present in both dictionaries are written. An argument without resolved data
        /// keeps its current value.
        /// </summary>
        private static void SetSyncRefDataArguments(Dictionary<string, RsInstructionArgument> args, Dictionary<string, RsDataDeclaration> datas)
        {
            foreach (KeyValuePair<string, RsInstructionArgument> kv in args)
            {
                RsDataDeclaration d;
                if (datas.TryGetValue(kv.Key, out d))
                    kv.Value.Value = d.Name;
            }
        }

        /// <summary>
        /// Keep restores the sampled global pose. Drop keeps the pose relative to the task's
        /// mechanism by swapping the source mechanism frame for the target one. Neutral leaves
        /// whatever the new parent gives. A task without a mechanism counts as Identity. Drop
        /// example with pure translations: source mechanism at x=1000, target mechanism at x=3000,
        /// object at x=1200 gives 3000 - 1000 + 1200 = 3200.
        /// </summary>
        internal static void TranslateMovedGeometricData(RsTask sourceTask, RsTask targetTask, Transform objectTransform, Matrix4 oldGlobalObject, InterTaskTranslation translation)
        {
            switch (translation)
            {
                case InterTaskTranslation.Keep:
                    objectTransform.GlobalMatrix = oldGlobalObject;
                    break;
                case InterTaskTranslation.Drop:
                    Matrix4 mechGlobalInSourceTask = Matrix4.Identity;
                    Matrix4 mechGlobalInTargetTask = Matrix4.Identity;
                    if (sourceTask.Mechanism != null)
                    {
                        mechGlobalInSourceTask = sourceTask.Mechanism.Transform.GlobalMatrix;
                    }
                    if (targetTask.Mechanism != null)
                    {
                        mechGlobalInTargetTask = targetTask.Mechanism.Transform.GlobalMatrix;
                    }
                    objectTransform.GlobalMatrix = mechGlobalInTargetTask * mechGlobalInSourceTask.Inverse() * oldGlobalObject;
                    break;
                case InterTaskTranslation.Neutral:
                    break;
                default:
                    throw new ArgumentException("Invalid value of translation");
            }
        }

        /// <summary>
        /// Copies only the procedure; its referenced data is handled afterwards by
        /// CopyReferencingData. Returns null, with an error logged, if the name is still not valid
        /// after renaming.
        /// </summary>
        internal static RsPathProcedure CopyPathProcedureToTask(RsTask targetTask, RsPathProcedure pathToCopy)
        {
            RsPathProcedure duplicate = pathToCopy.Copy() as RsPathProcedure;
            SetUniqueNameInTask(targetTask, duplicate);
            //path can possibly change name so double check
            if (!targetTask.IsValidRapidNameInTaskScope(duplicate.Name))
            {
                Logger.AddMessage(new LogMessage(String.Format(ElementCommands.TASK_NAME_EXISTS, targetTask.Name, duplicate.DisplayName), LogMessageSeverity.Error));
                return null;
            }
            targetTask.PathProcedures.Add(duplicate);
            return duplicate;
        }

        /// <summary>
        /// Walks the source path and its copy in step, pairing the n-th instructions, so targetPath
        /// must keep the source instruction order. The walk stops at the end of the shorter list.
        /// Move instructions get their geometric and sync-ref data copied under AllData and
        /// OnlyRefRobtarget. Action instructions get sync-ref data copied only under AllData.
        /// NoData copies nothing. Passing the same copiedReferencedData for several paths lets them
        /// share copies.
        /// </summary>
        internal static void CopyReferencingData(RsTask sourceTask, RsPathProcedure sourcePath, RsPathProcedure targetPath, InterTaskTranslation translation, 
            CopyDataPolicy policy, ref DataExistsPolicy existsPolicy, // Give the user the chance to skip all declarations
            Dictionary<object, object> copiedReferencedData)
        {
            RsTask targetTask = targetPath.Parent as RsTask;
            IEnumerator sourceInstEnum = sourcePath.Instructions.GetEnumerator();
            IEnumerator targetInstEnum = targetPath.Instructions.GetEnumerator();

            // && short-circuits, so once the source is exhausted the target enumerator is not
            // advanced.
            while (sourceInstEnum.MoveNext() && targetInstEnum.MoveNext())
            {
                RsInstruction sourceInst = sourceInstEnum.Current as RsInstruction;
                RsInstruction targetInst = targetInstEnum.Current as RsInstruction;

                if ((targetInst != null) && (sourceInst != null))
                {
                    if ((policy == CopyDataPolicy.AllData) || (policy == CopyDataPolicy.OnlyRefRobtarget))
                    {
                        if (sourceInst is RsMoveInstruction)
                        {
                            RsMoveInstruction sourceMoveInst = sourceInst as RsMoveInstruction;
                            RsMoveInstruction targetMoveInst = targetInst as RsMoveInstruction;

                            GeometricData sourceData = GetGeometricData(sourceTask, sourceMoveInst, sourcePath.ModuleName);
                            // The data is placed in the module of the path that holds the target
                            // instruction.
                            GeometricData targetData = CopyGeometricData(sourceTask, targetTask, copiedReferencedData, sourceData, translation, policy, ref existsPolicy, (targetMoveInst.Parent as RsPathProcedure).ModuleName);
                            SetGeometricArguments(targetMoveInst, targetData);
                            // continue skips the sync-ref step below, which CopyGeometricData has
                            // already covered for move instructions.
                            continue;
                        }
                    }
                    // Copy SyncRefData
                    if (policy == CopyDataPolicy.AllData)
                    {
                        if (sourceInst is RsActionInstruction)
                        {
                            RsActionInstruction sourceActInst = sourceInst as RsActionInstruction;
                            RsActionInstruction targetActInst = targetInst as RsActionInstruction;

                            Dictionary<string, RsDataDeclaration> sourceData = GetSyncRefData(sourceTask, sourceActInst, sourcePath.ModuleName);
                            Dictionary<string, RsDataDeclaration> targetData = CopySyncRefData(sourceData, copiedReferencedData, targetTask, policy, ref existsPolicy, targetPath.ModuleName);
                            SetSyncRefDataArguments(targetActInst, targetData);
                        }
                    }
                }
            }
        }

        // Used in drag and drop in the same station with different parent tasks
        internal static void MovePathProcedureToTask(RsTask targetTask, RsPathProcedure pathToMove, IEnumerable<RsPathProcedure> movingAlong = null)
        {
            // The procedure is renamed for the target task before it leaves its source. Calls to
            // it from procedures that stay behind are deleted; procedures listed in movingAlong
            // keep their calls.
            SetUniqueNameInTask(targetTask, pathToMove);
            RsTask task = pathToMove.Parent as RsTask;
            if (task != null)
            {
                RemoveReferencesToProcedures(new List<RsPathProcedure> { pathToMove }, movingAlong);
                task.PathProcedures.Remove(pathToMove);
            }
            targetTask.PathProcedures.Add(pathToMove);
        }

        /// <summary>
        /// For each task that owns one of calledProcedures, finds path-call instructions in its
        /// procedures, except those in movingAlong, that call one of calledProcedures, and deletes
        /// them. This includes calls inside the called procedures themselves unless they are in
        /// movingAlong. ToArray materialises the list before deleting, so no collection changes
        /// while it is enumerated. Null or empty input does nothing.
        /// </summary>
        public static void RemoveReferencesToProcedures(IEnumerable<RsPathProcedure> calledProcedures, IEnumerable<RsPathProcedure> movingAlong = null)
        {
            if ((calledProcedures == null) || (calledProcedures.Count() == 0))
            {
                return;
            }
            var calledInstructions = calledProcedures.Select(p => p.Parent).OfType<RsTask>() // Get all tasks of the procedures
                .Distinct() // Only handle each task once
                .SelectMany(t => t.PathProcedures.Except(movingAlong ?? new RsPathProcedure[0])) // Get all procedures but those that move along
                .SelectMany(p => p.Instructions) // Get all instructions
                .OfType<RsPathCallInstruction>()
                .Where(i => calledProcedures.Contains(i.FindPathProcedure())).ToArray();
            foreach (RsPathCallInstruction instruction in calledInstructions)
            {
                (instruction.Parent as RsPathProcedure).Instructions.Remove(instruction);
            }
        }
        #region Create

        /// <summary>
        /// Creates an empty path named by ElementNameServices, makes it the task's active path,
        /// logs it, and selects it in the element browser. Returns null when no station is active.
        /// </summary>
        public static RsPathProcedure CreatePath(RsTask task)
        {
            Station activeStation = Station.ActiveStation;
            if (activeStation == null)
                return null;
            string pathName = string.Empty;
            ElementNameServices nameServices = new ElementNameServices();

            pathName = nameServices.UpdatePathName(pathName, true, task);
            RsPathProcedure pathProcedure = new RsPathProcedure(pathName);
            if (pathProcedure != null)
            {
                task.PathProcedures.Add(pathProcedure);
                task.ActivePathProcedure = pathProcedure;

                Logger.AddMessage(new LogMessage(ElementCommands.PATH_CREATED_MESSAGE + " (" + pathProcedure.Name + ")",
                    LogMessageSeverity.Information));

                // Bring focus to element browser and select the created path
                ActivateElementBrowserWindow();
                Selection.SelectedObjects.Clear();
                Selection.SelectedObjects.Add(pathProcedure);
            }
            return pathProcedure;
        }
        /// <summary>
        /// Identity as the reference system means the robtarget's frame is read in station
        /// coordinates and then converted to the work object.
        /// </summary>
        public static RsTarget CreateTarget(RsWorkObject workObject, RsRobTarget robTarget, string targetName)
        {
            return CreateTargetRelativeReferenceSystem(workObject, Matrix4.Identity, robTarget, targetName, null, false);
        }

        /// <summary>
        /// robTarget's frame is read as relative to currentReferenceSystem and rewritten relative
        /// to the work object's object frame. For example, with an Identity reference, the work
        /// object at x=500 and the robtarget at x=700, the stored frame ends at x=200. Both
        /// robtarget and target get targetName with no renaming here, so the name must already be
        /// valid in the task. With useReferenceObject, referenceTarget is passed along when the
        /// target is added.
        /// </summary>
        public static RsTarget CreateTargetRelativeReferenceSystem(RsWorkObject workObject, Matrix4 currentReferenceSystem,
            RsRobTarget robTarget, string targetName, RsTarget referenceTarget, bool useReferenceObject)
        {
            Station activeStation = Station.ActiveStation;
            if (activeStation == null)
                return null;
            RsTask task = workObject.Parent as RsTask;
            Matrix4 wObjGlobal = workObject.ObjectFrame.GlobalMatrix;
            wObjGlobal.InvertRigid();

            robTarget.Frame.Matrix = wObjGlobal * currentReferenceSystem * robTarget.Frame.Matrix;
            robTarget.Name = targetName;

            task.DataDeclarations.Add(robTarget);
            RsTarget newTarget = new RsTarget(workObject, robTarget);
            newTarget.Name = targetName;
            if (useReferenceObject)
            {
                task.Targets.Add(newTarget, referenceTarget);
            }
            else
            {
                task.Targets.Add(newTarget);
            }
            return newTarget;
        }

        /// <summary>
        /// Builds a move instruction to the joint target from the task's active process definition
        /// and template, then fills empty required arguments from the joint target's module. If
        /// either the definition or the template is missing, an error dialog is shown and null is
        /// returned.
        /// </summary>
        public static RsMoveInstruction CreateMoveInstruction(RsJointTarget jtgt)
        {
            RsMoveInstruction newMi = null;
            if (jtgt == null) return null;

            RsTask task = jtgt.Parent as RsTask;
            RsProcessDefinition procDef = task.ActiveProcessDefinition;
            if (procDef != null)
            {
                RsProcessTemplate procTemplate = procDef.ActiveProcessTemplate;
                if (procTemplate != null)
                {
                    newMi = new RsMoveInstruction(task, procDef.Name, procTemplate.Name, jtgt.Name);
                    CheckRequiredArguments(task, newMi, jtgt.ModuleName);
                }
                else
                {
                    ShellTaskDialog.ShowErrorMessage(ElementCommands.ECS_NO_ACTIVE_PROCESS_TEMPLATE);
                }
            }
            else
            {
                ShellTaskDialog.ShowErrorMessage(ElementCommands.ECS_NO_ACTIVE_PROCESS_DEFINITION);
            }
            return newMi;
        }

        public static RsMoveInstruction CreateMoveInstruction(RsWorkObject workObject, RsTarget target, RsToolData tool, MotionType motionType)
        {
            Station activeStation = Station.ActiveStation;
            if (activeStation == null)
                return null;

            RsTask task = workObject.Parent as RsTask;
            RsMoveInstruction newMi = null;

            RsProcessDefinition procDef = task.ActiveProcessDefinition;
            if (procDef != null)
            {
                RsProcessTemplate procTemplate = procDef.ActiveProcessTemplate;
                if (procTemplate != null)
                {
                    // CurrentConfigured is replaced by the template's active motion type. Other
                    // motion types are used as given.
                    if (motionType == MotionType.CurrentConfigured)
                    {
                        motionType = procTemplate.ActiveMotionType;
                    }
                    string toolName = (tool != null) ? tool.Name : "tool0";//tool property in move inst does NOT support NONE as a value
                    newMi = new RsMoveInstruction(task, procDef.Name, procTemplate.Name, motionType, workObject.Name, target.RobTarget.Name, toolName);
                    // Required arguments are defaulted from the module of the target's robtarget.
                    CheckRequiredArguments(task, newMi, target.RobTarget.ModuleName);
                }
                else
                {
                    ShellTaskDialog.ShowErrorMessage(ElementCommands.ECS_NO_ACTIVE_PROCESS_TEMPLATE);
                }
            }
            else
            {
                ShellTaskDialog.ShowErrorMessage(ElementCommands.ECS_NO_ACTIVE_PROCESS_DEFINITION);
            }
            return newMi;
        }

        /// <summary>
        /// For each non-optional argument that is still empty, picks the last declaration of the
        /// parameter's data type visible in the task and module, writes its name, and logs the
        /// default used. If there is none, or the lookup throws, it logs a warning and leaves the
        /// argument empty. Does nothing when the task has no description for the instruction.
        /// </summary>
        private static void CheckRequiredArguments(RsTask task, RsInstruction mi, string moduleName)
        {
            RsInstructionDescription desc = task.InstructionDescriptions[mi.Name];
            if (desc == null) return;
            foreach (RsInstructionArgument arg in mi.InstructionArguments)
            {
                RsInstructionParameter p = desc.FindInstructionParameter(arg.Name);
                if (p != null && !p.Optional && String.IsNullOrEmpty(arg.Value))
                {
                    string dataName = String.Empty;
                    try
                    {
                        // Find last defined variable in this task in this module of the required data type
                        dataName = RobotStudio.API.Internal.ControllerHelper.GetDataNamesByDataType(task, moduleName, string.Empty, p.DataType, true).LastOrDefault();
                    }
                    catch
                    {
                        //Swallow...
                    }
                    if (String.IsNullOrEmpty(dataName))
                    {
                        Logger.AddMessage(new LogMessage(String.Format( ElementCommands.RequiredArgumentEmpty, arg.Name, desc.Name), LogMessageSeverity.Warning));
                    }
                    else
                    {
                        arg.Value = dataName;
                        Logger.AddMessage(new LogMessage(String.Format(ElementCommands.RequiredArgumentDefault, arg.Name, desc.Name, dataName)));
                    }
                }
            }
        }

        /// <summary>
        /// Creates a circular move instruction
        /// </summary>
        public static RsMoveInstruction CreateCircularMoveInstruction(RsWorkObject workObject, RsTarget cirTarget, RsTarget toTarget, RsToolData tool)
        {
            Station activeStation = Station.ActiveStation;
            if (activeStation == null)
                return null;

            RsTask task = workObject.Parent as RsTask;
            RsMoveInstruction newMi = null;

            RsProcessDefinition procDef = task.ActiveProcessDefinition;
            if (procDef != null)
            {
                RsProcessTemplate procTemplate = procDef.ActiveProcessTemplate;
                if (procTemplate != null)
                {
                    string toolName = (tool != null) ? tool.Name : "tool0";//tool property in move inst does NOT support NONE as a value
                    newMi = new RsMoveInstruction(task, procDef.Name, procTemplate.Name, workObject.Name, cirTarget.RobTarget.Name, toTarget.RobTarget.Name, toolName);
                    // Required arguments are defaulted from the module of the to-target's
                    // robtarget, not the circle target's.
                    CheckRequiredArguments(task, newMi, toTarget.RobTarget.ModuleName);
                }
                else
                {
                    ShellTaskDialog.ShowErrorMessage(ElementCommands.ECS_NO_ACTIVE_PROCESS_TEMPLATE);
                }
            }
            else
            {
                ShellTaskDialog.ShowErrorMessage(ElementCommands.ECS_NO_ACTIVE_PROCESS_DEFINITION);
            }
            return newMi;
        }


        /// <summary>
        /// Overwrites the work object and tool argument values by name. A null object, or an
        /// instruction without that argument, leaves the argument as it is. No check is made that
        /// the names are visible from the instruction's module.
        /// </summary>
        public static void AddInstructionArgumentsToMoveInstruction(RsMoveInstruction moveinst,
            RsWorkObject useWobj, RsToolData useTool)
        {
            if (useWobj != null)
            {
                RsInstructionArgument wobjArg = moveinst.GetWObjArgument();
                if (wobjArg != null)
                {
                    wobjArg.Value = useWobj.Name;
                }
            }

            if (useTool != null)
            {
                RsInstructionArgument toolArg = moveinst.GetToolArgument();
                if (toolArg != null)
                {
                    toolArg.Value = useTool.Name;
                }
            }
        }

        /// <summary>
        /// Activates the window registered as ElementBrowser if it is found; otherwise nothing
        /// happens.
        /// </summary>
        public static void ActivateElementBrowserWindow()
        {
            ABB.Robotics.RobotStudio.Environment.Window window = UIEnvironment.Windows["ElementBrowser"];
            if (window != null)
            {
                Window.ActiveWindow = window;
            }
        }



        #region External axis values

        /// <summary>
        /// Marker written into every external axis that carries no value. It is compared with exact
        /// equality, so only this exact value counts as unused.
        /// </summary>
        private const double UnusedAxisPosition = 9E+09;

        /// <summary>
        /// Check if the ExternalAxisValues struct contains any non-user values.
        /// </summary>
        /// <param name="extaxval">ExternalAxisValues struct with values to validate.</param>
        /// <returns>True if one or  more of the axis values does not have the "not used" value.</returns>
        public static bool IsExternalAxisValuesUsed(ExternalAxisValues extaxval)
        {
            // The axis value containers are in the order a - f, which is the order the values are 
            // returned from GetAxisValues as well.
            double[] axvals = extaxval.GetAxisValues();

            // Just kick on the first that is the value used.
            foreach (double val in axvals)
            {
                if (val != UnusedAxisPosition)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get the joint values of the external axes of the task.
        /// </summary>
        /// <param name="task">The task whose external axis values are read.</param>
        /// <param name="wobj">The work object.</param>
        /// <returns>The values. If the values could not be determined, all axes have the "not used" value.</returns>
        public static ExternalAxisValues GetExternalAxisValues(RsTask task, RsWorkObject wobj)
        {
            ExternalAxisValues eaxVal = new ExternalAxisValues();

            // Set the "nothing here" value.
            eaxVal.Eax_a = eaxVal.Eax_b = eaxVal.Eax_c = eaxVal.Eax_d = eaxVal.Eax_e = eaxVal.Eax_f = UnusedAxisPosition;

            /* Only retrieve the position for started IRC5 controllers */
            RsIrc5Controller irc5controller = task.Parent as RsIrc5Controller;
            // A controller that is not an IRC5 controller, or is not started, leaves every axis at
            // the marker.
            if (irc5controller != null && irc5controller.SystemState == SystemState.Started)
            {
                double[] external_axis_pos = task.GetExternalAxisJointValues();
                // Values are copied only when exactly six are returned; any other count keeps the
                // markers.
                if (external_axis_pos.Length == 6)
                {
                    // Get the values.
                    ExternalAxisValues.SetAxisValues(ref eaxVal, external_axis_pos);
                }
            }

            return eaxVal;
        }

        /// <summary>
        /// Get the arm plane angle of a multi axis robot as the first external axis value.
        /// </summary>
        /// <param name="tcprobot">The robot mechanism.</param>
        /// <param name="convertFromSIToRapidData">True to convert the angle from radians to degrees.</param>
        /// <returns>The values. If the values could not be determined, all axes have the "not used" value.</returns>
        public static ExternalAxisValues GetIntegratedUnitsJointValues(Mechanism tcprobot, bool convertFromSIToRapidData)
        {
            ExternalAxisValues eaxVal = new ExternalAxisValues();

            // Set the "nothing here" value.
            eaxVal.Eax_a = eaxVal.Eax_b = eaxVal.Eax_c = eaxVal.Eax_d = eaxVal.Eax_e = eaxVal.Eax_f = UnusedAxisPosition;

            // Only IU units are supported.
            if (!tcprobot.MultiAxisRobot) return eaxVal;

            // Get the station related postion of the joint.
            Matrix4 armbase, armplane;
            double angle, manipulability;
            int config;
            // Only the arm angle goes into Eax_a; the other outputs of GetArmPlaneInfo are
            // discarded, and Eax_b to Eax_f keep the marker. If the call fails, Eax_a keeps it
            // too.
            if (ControllerHelper.GetArmPlaneInfo(tcprobot, out armbase, out armplane, out angle, out manipulability, out config))
            {
                eaxVal.Eax_a = convertFromSIToRapidData ? ABB.Robotics.Math.Globals.RadToDeg(angle) : angle;
            }

            return eaxVal;
        }

        /// <summary>
        /// Places each active joint value at its 1-based joint number, so the result always has six
        /// entries and inactive joints stay 0. Example: active joints {1,2,3,5} with values
        /// {a,b,c,d} give [a,b,c,0,d,0]. A joint number above 6 throws IndexOutOfRangeException.
        /// </summary>
        public static double[] GetRobotJointValues(Mechanism mech)
        {
            double[] posRap = new double[6];
            int[] jnt = mech.GetActiveJoints();
            double[] val = mech.GetJointValues();

            if (jnt.Length != val.Length)
                throw new ArgumentException("Array length of GetActiveJoints and GetJointValues differ");

            for (int i = 0; i < jnt.Length; i++)
            {
                posRap[jnt[i] - 1] = val[i];
            }

            return posRap;
        }

        #endregion
        #endregion


        /// <summary>
        /// Replaces a target with a work object that has the same name and synchronize setting, and
        /// whose user frame is the target's global pose relative to the task frame. Returns false,
        /// with nothing changed, when the robtarget backs more than one target. All instructions
        /// referring to the robtarget are deleted first, since the robtarget they name is removed
        /// below.
        /// </summary>
        public static bool ConvertTargetToWorkobject(RsTarget target, out RsWorkObject workobject)
        {
            workobject = null;
            RsTask task = target.Parent as RsTask;
            RsRobTarget oldRobTarget = target.RobTarget;
            RsTarget[] targetsForRobTarget = task.FindTargetsByRobTarget(oldRobTarget);
            if (targetsForRobTarget.Length != 1)    // We can not do this if there are more then one target associated with the robot target
            {
                return false;
            }

            RsInstruction[] referers = ElementCommandServices.FindReferencingInstructions(task, oldRobTarget);   // Get a list of all the referers

            foreach (RsInstruction inst in referers)
            {
                RsPathProcedure pp = (RsPathProcedure)inst.Parent;  // The path this instruction is in
                pp.Instructions.Remove(inst);  // Remove it from the path
            }

            RsWorkObject newWobj = new RsWorkObject() { Name = oldRobTarget.Name, Synchronize = oldRobTarget.Synchronize };

            // The inverse task frame times the global pose gives the pose relative to the task
            // frame. For example, a task frame at x=100 and a target at x=400 give a user frame at
            // x=300.
            newWobj.UserFrame.Matrix = task.Frame.Inverse() * target.Transform.GlobalMatrix;

            // newWobj.ModuleName is whatever a new RsWorkObject gets by default. The notification
            // and options below decide whether it is moved into the robtarget's module.
            bool sameModule = String.Compare(newWobj.ModuleName, oldRobTarget.ModuleName, true) == 0; 
            if (!sameModule && (bool)Options.GetValue("RobotStudio", "Synchronization.ShowDefaultSyncSettingNotification"))
            {
                //Show notification if the user is attempting to synchronize data in another module and the user hasn't declined the default setting notification earlier
                bool showDefaultSyncSettingNotification = false;
                MessageBoxExButtons result = Notifications.UseDefaultSyncLocation(null, newWobj.ModuleName, oldRobTarget.ModuleName, ref showDefaultSyncSettingNotification);

                // When the notification reports true through its ref flag, the notification option
                // is switched off, so later conversions skip the dialog.
                if (showDefaultSyncSettingNotification == true)
                {
                    Options.SetValue("RobotStudio", "Synchronization.ShowDefaultSyncSettingNotification", false);
                }

                // The Yes answer is stored as the default-settings choice and read back in the
                // next check.
                Options.SetValue("RobotStudio", "Synchronization.UseDefaultSyncSettings", result == MessageBoxExButtons.Yes);
            }
            //Only set data module if the user has decided to not use the default settings and the module is not the same as next
            if (!((bool)Options.GetValue("RobotStudio", "Synchronization.UseDefaultSyncSettings")) && !sameModule)
            {
                newWobj.ModuleName = oldRobTarget.ModuleName;
                newWobj.Local = oldRobTarget.Local;
            }

            // The target and its robtarget are removed only after the new work object is
            // configured. The robtarget can go outright because it backed only this target.
            task.Targets.Remove(target);
            task.DataDeclarations.Remove(oldRobTarget);
            task.DataDeclarations.Add(newWobj);
            workobject = newWobj;
            return true;
        }

        /// <summary>
        /// Turns a station frame into a work object in task. Its user frame holds the frame's pose
        /// relative to the task frame, cleaned to a rigid transform, and the frame is then deleted
        /// from the station. The name is made unique for work objects in the frame's parent
        /// station, not in the task. Returns true in every case.
        /// </summary>
        public static bool ConvertFrameToWorkobject(Frame frame, RsTask task, out RsWorkObject workobject)
        {
            workobject = null;
            RsWorkObject newWobj = new RsWorkObject();
            Station st = frame.Parent as Station;
            newWobj.Name = NamingManager.GetUniqueNameForType(typeof(RsWorkObject), st);
            Matrix4 newFrameMatrix = task.Frame.Inverse() * frame.Transform.GlobalMatrix;
            newFrameMatrix.CleanRigid();
            newWobj.UserFrame.Matrix = newFrameMatrix;
            task.DataDeclarations.Add(newWobj);
            st.Frames.Remove(frame);
            workobject = newWobj;
            return true;
        }



        /// <summary>
        /// True when the task has no targets, paths, robtargets or joint targets, and at most one
        /// work object and one tool data, which leaves room for a lone wobj0 and tool0.
        /// </summary>
        public static bool IsTaskMoreOrLessEmpty(RsTask tsk)
        {
            if (tsk.Targets.Count > 0)
            {
                return false;
            }
            if (tsk.PathProcedures.Count > 0)
            {
                return false;
            }

            RsDataDeclaration[] wobjs = tsk.FindDataDeclarationsByType(typeof(RsWorkObject));
            if (wobjs.Length > 1)
            {
                return false;
            }
            RsDataDeclaration[] toolData = tsk.FindDataDeclarationsByType(typeof(RsToolData));
            if (toolData.Length > 1)
            {
                return false;
            }
            RsDataDeclaration[] robtargets = tsk.FindDataDeclarationsByType(typeof(RsRobTarget));
            if (robtargets.Length != 0)
            {
                return false;
            }
            RsDataDeclaration[] jointargets = tsk.FindDataDeclarationsByType(typeof(RsJointTarget));
            if (jointargets.Length != 0)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Within one task, only the work object is swapped and each frame is translated; with
        /// Keep, the configuration status is restored because the global pose is unchanged. Across
        /// tasks, the target is removed from its source (deleting instructions that use it with its
        /// work object), renamed, and re-added with AddTargetToTask. If its robtarget is still used
        /// by other targets in the source, the moved target gets its own copy.
        /// </summary>
        public static void MoveTargetToWobj(RsTarget targetToMove, RsWorkObject workObject, InterTaskTranslation translation)
        {
            RsTask targetWorkObjectTask = workObject.Parent as RsTask;
            RsTask sourceTask = targetToMove.Parent as RsTask;

            if (targetWorkObjectTask == targetToMove.Parent)
            {
                //It's in the same task so keep it simple!
                Matrix4 oldGlobalTarget = targetToMove.Transform.GlobalMatrix;
                Matrix4 oldGlobalReferenceFrame = targetToMove.ReferenceFrame.GlobalMatrix;
                ConfigurationStatus conf = targetToMove.RobTarget.ConfigurationStatus;
                targetToMove.WorkObject = workObject;
                TranslateMovedGeometricData(sourceTask, targetWorkObjectTask, targetToMove.Transform, oldGlobalTarget, translation);
                TranslateMovedGeometricData(sourceTask, targetWorkObjectTask, targetToMove.ReferenceFrame, oldGlobalReferenceFrame, translation);
                if (translation == InterTaskTranslation.Keep)
                    targetToMove.RobTarget.ConfigurationStatus = conf;
            }
            else //Different tasks (paths)
            {
                bool removedRobTarget;
                RemoveTarget(targetToMove, true, out removedRobTarget);
                //it's a new object in a new task so update the name to avoid duplicates
                SetUniqueNameInTask(targetWorkObjectTask, targetToMove);
                if (!removedRobTarget) //The robtarget will use the same name as the new targetToMove.Name so copy to avoid conflicts
                {
                    targetToMove.RobTarget = (RsRobTarget)targetToMove.RobTarget.Copy();
                }
                AddTargetToTask(sourceTask, targetWorkObjectTask, workObject, targetToMove, translation);
            }
        }

        /// <summary>
        /// Always deep copies, so the source target and robtarget are not changed. The
        /// configuration status is restored only for Keep within the same task, where both the pose
        /// and the task stay the same; otherwise the status left by the new placement remains.
        /// </summary>
        public static RsTarget CopyTargetToWobj(RsTarget rsTargetToCopy, RsWorkObject targetWorkObject, InterTaskTranslation translation)
        {
            RsTask targetWorkObjectTask = targetWorkObject.Parent as RsTask;
            RsTask sourceTask = rsTargetToCopy.Parent as RsTask;
            ConfigurationStatus conf = rsTargetToCopy.RobTarget.ConfigurationStatus;

            RsTarget newTarget = ElementCommandServices.DeepCopyTarget(rsTargetToCopy);
            SetUniqueNameInTask(targetWorkObjectTask, newTarget);
            AddTargetToTask(sourceTask, targetWorkObjectTask, targetWorkObject, newTarget, translation);
            // Only keep the ConfigStatus for the same task AND keep global.
            if ((translation == InterTaskTranslation.Keep) && (targetWorkObjectTask == sourceTask))
            {
                newTarget.RobTarget.ConfigurationStatus = conf;
            }
            return newTarget;
        }


        /// <summary>
        /// Overload that discards the list of removed robtargets.
        /// </summary>
        public static void RemoveTargets(IEnumerable<RsTarget> targets, bool removeReferencingInstructions)
        {
            List<RsRobTarget> removedRobTargets;
            RemoveTargets(targets, removeReferencingInstructions, out removedRobTargets);
        }

        /// <summary>
        /// Works in two phases. First, for each target it notes the instructions that carry the
        /// robtarget name and resolve it, from their module, to this very robtarget, together with
        /// the target's work object. It then removes the target, and deletes and reports any
        /// robtarget left without targets. Second, each noted instruction is deleted only if it is
        /// a move whose work object argument (wobj0 when absent, disabled or empty) matches that
        /// work object, ignoring case.
        /// </summary>
        public static void RemoveTargets(IEnumerable<RsTarget> targets, bool removeReferencingInstructions, out List<RsRobTarget> removedRobTargets)
        {

            removedRobTargets = new List<RsRobTarget>();
            FindInstructionsByArgumentValueHelper finder = new FindInstructionsByArgumentValueHelper();
            Dictionary<RsInstruction, RsWorkObject> movesToTouch = new Dictionary<RsInstruction, RsWorkObject>();
            foreach (RsTarget target in targets)
            {
                RsTask task = target.Parent as RsTask;
                if (removeReferencingInstructions)
                {
                    List<RsInstruction> instructions = finder.GetInstructions(task, target.RobTarget.Name);
                    foreach (RsInstruction inst in instructions)
                    {
                        RsPathProcedure procedure = (RsPathProcedure)inst.Parent;
                        RsRobTarget robt = task.FindDataDeclarationFromModuleScope(target.RobTarget.Name, procedure.ModuleName) as RsRobTarget;
                        // Only move and remove instructions with the correct robtarget in scope (there are plenty instructions to check)
                        if (target.RobTarget == robt)
                        {
                            // Assigning through the indexer means that a later target sharing the
                            // instruction overwrites the work object recorded for it.
                            movesToTouch[inst] = target.WorkObject;
                        }
                    }
                }

                bool removedRobTargetFlag;
                RemoveTargetInternal(task, target, out removedRobTargetFlag);

                if (removedRobTargetFlag)
                {
                    removedRobTargets.Add(target.RobTarget);
                }
            }
            foreach(KeyValuePair<RsInstruction, RsWorkObject> kv in movesToTouch)
            {
                RsPathProcedure procedure = kv.Key.Parent as RsPathProcedure;
                //And clear the instruction if it still uses this wobj
                RsMoveInstruction move = kv.Key as RsMoveInstruction;
                if (move != null)
                {
                    RsInstructionArgument wobjArg = move.GetWObjArgument();
                    string wobjName = (wobjArg == null || !wobjArg.Enabled || string.IsNullOrEmpty(wobjArg.Value)) ? "wobj0" : wobjArg.Value;
                    if (String.Compare(wobjName, kv.Value.Name, true) == 0)
                    {
                        procedure.Instructions.Remove(kv.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Single-target wrapper. removedRobTarget tells whether the robtarget was deleted because
        /// no other target used it.
        /// </summary>
        public static void RemoveTarget(RsTarget target, bool removeReferencingInstructions, out bool removedRobTarget)
        {
            List<RsTarget> targets = new List<RsTarget>(1);
            targets.Add(target);
            List<RsRobTarget> removedRobTargets;
            RemoveTargets(targets, removeReferencingInstructions, out removedRobTargets);
            removedRobTarget = removedRobTargets.Count > 0;
        }

        /// <summary>
        /// The target is removed before counting, so the count covers only the other targets on the
        /// same robtarget.
        /// </summary>
        private static void RemoveTargetInternal(RsTask task, RsTarget target, out bool removedRobtarget)
        {
            removedRobtarget = false;
            task.Targets.Remove(target);

            RsTarget[] targetsThatReference = task.FindTargetsByRobTarget(target.RobTarget);

            if (targetsThatReference.Length == 0)
            {
                //If there are 0 targets referencing the robottarget => delete the robottarget
                task.DataDeclarations.Remove(target.RobTarget);
                removedRobtarget = true;
            }
        }

        /// <summary>
        /// Like RemoveTargets, but every instruction that resolves the name to this joint target is
        /// deleted, with no work object test, and the joint target itself is always removed.
        /// </summary>
        public static void RemoveJointTargets(IEnumerable<RsJointTarget> jointTargets, bool removeReferencingInstructions)
        {
            FindInstructionsByArgumentValueHelper finder = new FindInstructionsByArgumentValueHelper();
            List<RsInstruction> movesToTouch = new List<RsInstruction>();
            foreach (RsJointTarget target in jointTargets)
            {
                RsTask task = target.Parent as RsTask;
                if (removeReferencingInstructions)
                {
                    List<RsInstruction> instructions = finder.GetInstructions(task, target.Name);
                    foreach (RsInstruction inst in instructions)
                    {
                        RsPathProcedure procedure = (RsPathProcedure)inst.Parent;
                        RsJointTarget jtar = task.FindDataDeclarationFromModuleScope(target.Name, procedure.ModuleName) as RsJointTarget;
                        // Only move and remove instructions with the correct jointtarget in scope (there are plenty instructions to check)
                        if (target == jtar)
                        {
                            movesToTouch.Add(inst);
                        }
                    }
                }
                task.DataDeclarations.Remove(target);
            }
            foreach (RsInstruction inst in movesToTouch)
            {
                RsPathProcedure procedure = (RsPathProcedure)inst.Parent;
                procedure.Instructions.Remove(inst);
            }
        }



        /// <summary>
        /// Deletes every instruction the finder returns for any of the names. Unlike RemoveTargets,
        /// no module-scope check is applied to the found instructions.
        /// </summary>
        public static void RemoveReferencingMoveInstructions(RsTask sourceTask, List<string> dataNames)
        {
            FindInstructionsByArgumentValueHelper finder = new FindInstructionsByArgumentValueHelper();
            List<RsInstruction> movesToTouch = new List<RsInstruction>(50);
            foreach (string name in dataNames)
            {
                movesToTouch.AddRange(finder.GetInstructions(sourceTask, name));
            }
            foreach (RsInstruction inst in movesToTouch)
            {
                RsPathProcedure procedure = (RsPathProcedure)inst.Parent;
                procedure.Instructions.Remove(inst);
            }
        }

        /// <summary>
        /// Removes the tool data, then points move instructions that still name it back to tool0.
        /// </summary>
        public static void RemoveToolData(RsToolData toolDataToRemove)
        {
            RsTask task = toolDataToRemove.Parent as RsTask;

            task.DataDeclarations.Remove(toolDataToRemove);

            UpdateToolArgumentOfAllInstructions(task, toolDataToRemove, toolDataToRemove.Name, "tool0");
        }

        /// <summary>
        /// Every target under the work object is first moved to the task's wobj0, keeping either
        /// its global pose or its pose relative to the work object. Instructions are then pointed
        /// at wobj0 and the work object is removed.
        /// </summary>
        public static void RemoveWorkObject(RsWorkObject workObjectToRemove, bool keepGlobalPosition)
        {
            RsTask task = workObjectToRemove.Parent as RsTask;
            RsTarget[] subjectedTargets = task.FindTargetsByWorkObject(workObjectToRemove);

            //Find the wobj0 in the task
            RsWorkObject wobj0 = task.FindDataDeclarationFromModuleScope("wobj0", "") as RsWorkObject;

            foreach (RsTarget target in subjectedTargets)
            {
                MoveTargetToWobj(target, wobj0, keepGlobalPosition ? InterTaskTranslation.Keep : InterTaskTranslation.Neutral);
            }
            UpdateWobjArgumentOfAllInstructions(task, workObjectToRemove, "wobj0");
            task.DataDeclarations.Remove(workObjectToRemove);
        }

        /// <summary>
        /// Moves the work object itself, with all its targets and their robtargets, to targetTask.
        /// The targets are collected before the work object leaves the source, because the lookup
        /// is by work object in the source task. Source-task instructions naming those robtargets
        /// are deleted. Only a fixed work object is repositioned; target frames are not translated,
        /// so they keep their pose relative to the work object.
        /// </summary>
        public static void MoveWorkobjectToTask(RsWorkObject workobjectToMove, RsTask targetTask, InterTaskTranslation wobjTranslation)
        {
            RsTask sourceTask = workobjectToMove.Parent as RsTask;
            if (sourceTask == targetTask)
                return;

            bool isFixed;
            IsFixedToolOrWobj (workobjectToMove, out isFixed);
            Matrix4 oldGlobalMatrix = isFixed ? workobjectToMove.UserFrame.GlobalMatrix : Matrix4.Identity;
            RsTarget[] existingTargets = sourceTask.FindTargetsByWorkObject(workobjectToMove);
            sourceTask.DataDeclarations.Remove(workobjectToMove);
            SetUniqueNameInTask(targetTask, workobjectToMove);
            targetTask.DataDeclarations.Add(workobjectToMove);
            if (isFixed)
            {
                TranslateMovedGeometricData(sourceTask, targetTask, workobjectToMove.UserFrame, oldGlobalMatrix, wobjTranslation);
            }
            if (sourceTask != targetTask)
            {
                List<string> dataNames = new List<string>(existingTargets.Length);
                foreach (RsTarget t in existingTargets)
                {
                    dataNames.Add(t.RobTarget.Name);
                }
                RemoveReferencingMoveInstructions(sourceTask, dataNames);
            }
            foreach (RsTarget target in existingTargets)
            {
                sourceTask.DataDeclarations.Remove(target.RobTarget);
                sourceTask.Targets.Remove(target);
                // Renaming happens after the robtarget leaves the source and before it joins the
                // target, so names are checked against the target task only.
                SetUniqueNameInTask(targetTask, target);
                targetTask.DataDeclarations.Add(target.RobTarget);
                targetTask.Targets.Add(target);
            }
        }

        /// <summary>
        /// Same remove, rename, add and delete-references steps as MoveToolDataToTask, without any
        /// position handling. The old name is captured before renaming.
        /// </summary>
        public static void MoveGenericdataToTask(RsGenericDataDeclaration dataToMove, RsTask targetTask)
        {
            RsTask sourceTask = dataToMove.Parent as RsTask;
            if (sourceTask == targetTask)
                return;

            sourceTask.DataDeclarations.Remove(dataToMove);
            List<string> dataNames = new List<string>(1);
            dataNames.Add(dataToMove.Name);
            SetUniqueNameInTask(targetTask, dataToMove);
            targetTask.DataDeclarations.Add(dataToMove);
            RemoveReferencingMoveInstructions(sourceTask, dataNames);
        }

        /// <summary>
        /// Copies the work object under a task-unique name and repositions it if it is fixed. With
        /// copyRobTargets, each of its targets in the source is also deep copied under the new work
        /// object with Neutral translation.
        /// </summary>
        public static RsWorkObject CopyWorkobjectToTask(RsWorkObject workObjectToCopy, RsTask targetTask, InterTaskTranslation wobjTranslation, bool copyRobTargets)
        {
            RsTask sourceTask = workObjectToCopy.Parent as RsTask;
            bool isFixed;
            IsFixedToolOrWobj(workObjectToCopy, out isFixed);
            Matrix4 oldGlobalMatrix = isFixed ? GetToolOrWorkobjectGlobal(workObjectToCopy) : Matrix4.Identity;
            RsWorkObject copy = workObjectToCopy.Copy() as RsWorkObject;
            SetUniqueNameInTask(targetTask, copy);
            targetTask.DataDeclarations.Add(copy);
            if (isFixed)
            {
                TranslateMovedGeometricData(sourceTask, targetTask, copy.UserFrame, oldGlobalMatrix, wobjTranslation);
            }
            if (copyRobTargets)
            {
                RsTarget[] targets = sourceTask.FindTargetsByWorkObject(workObjectToCopy);
                foreach (RsTarget target in targets)
                {
                    ElementCommandServices.CopyTargetToWobj(target, copy, InterTaskTranslation.Neutral);
                }
            }
            return copy;
        }

        /// <summary>
        /// Returns false and null both when nothing with that name is visible from the module and
        /// when the declaration found is of another type.
        /// </summary>
        private static bool TryGetDataDeclarationOfType<T>(RsTask task, string moduleName, string name, out T foundData) where T : class
        {
            foundData = default(T);
            RsDataDeclaration decl = task.FindDataDeclarationFromModuleScope(name, moduleName);
            if (decl == null) return false;
            foundData = decl as T;
            return (foundData != null);
        }

        #region Controller refresh code to refactor to API
        /// <summary>
        /// Get a list of Irc5Controllers that contains targets in the supplied targets.
        /// </summary>
        /// <param name="targets">List of targets.</param>
        /// <param name="validationList">List of IRC5Controllers affected by functions in this class.</param>
        [System.Diagnostics.Conditional("DEBUG")]
        static private void ControllerValidationPreparation(List<RsTarget> targets, ref List<RsIrc5Controller> validationList)
        {
            //Create a list of IRC5 Controllers
            validationList = targets.Where(t => t.Parent != null && t.Parent.Parent is RsIrc5Controller).Select(t => t.Parent.Parent as RsIrc5Controller).Distinct().ToList();
        }

        /// <summary>
        /// Conditional("DEBUG") removes calls to these methods from builds compiled without the
        /// DEBUG symbol.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        static private void ValidateController(List<RsIrc5Controller> validationList)
        {
            foreach (RsIrc5Controller controller in validationList.Distinct())
            {
            }
        }
        #endregion

	}
}
