namespace ValleTia.ElementCommands
{
    using System;
    using ABB.Robotics.Math;
    using ABB.Robotics.RobotStudio;
    using ABB.Robotics.RobotStudio.Environment;
    using ABB.Robotics.RobotStudio.Stations;
    using ValleTia.GUISupport;
    using ValleTia.StationLogic;
    using RobotStudio.API.Internal;

    /// <summary>
    /// This class provides common functionality used by the two commands to teach
    /// a target only or to teach a target and a move instruction by modifying the active station.
    /// </summary>
    public class TeachTargetAndMoveInstructionHelper
    {
        /// <summary>contains helper functions for user defined element names</summary>
        private static ElementNameServices m_Services = new ElementNameServices();

        /// <summary>
        /// Creates a new joint target, assigns it with the current robot position and adds it to the active station.
        /// Also creates a move instruction if needed.
        /// </summary>
        /// <param name="justJointTarget">True if just create joint target, false if create both joint target and instruction</param>
        /// <param name="stn">The active station</param>
        /// <param name="path">The active path</param>
        /// <param name="wobj">The active work object</param>
        /// <param name="tool">The active tool</param>
        private static void CreateAndAddNewJointTargetOrMoveInstruction(
            bool justJointTarget, Station stn, RsPathProcedure path, 
            RsWorkObject wobj, RsToolData tool)
        {
            RsTask task = stn.ActiveTask;
            string strExtAxisMessage = String.Empty;
            Mechanism mech = task.Mechanism;

            string targetName;
            // Keep asking for names until one is a valid RAPID name in the task scope. A name over
            // 32 characters throws instead of looping.
            do
            {
                targetName = NamingManager.GetUniqueNameForType(typeof(RsJointTarget), task);

                if (targetName.Length > 32)
                {
                    throw new ApplicationException("Joint target name longer than 16 characters");
                }
            }
            while (!task.IsValidRapidNameInTaskScope(targetName));

            RsJointTarget jointTarget = new RsJointTarget();
            jointTarget.Name = targetName;
            task.DataDeclarations.Add(jointTarget);

            // Robot axes are stored only for robot mechanisms. Other mechanisms, such as a track
            // motion, get only external axes.
            if (mech.MechanismType == MechanismType.Robot)
                jointTarget.SetRobotAxes(new RobotAxisValues(), mech, true);

            if (task.Parent is RsIrc5Controller)
                jointTarget.SetExternalAxes(ElementCommandServices.GetExternalAxisValues(task, wobj), true);

            // This is checked after the values are set, so the log reports what was actually
            // stored.
            if (ElementCommandServices.IsExternalAxisValuesUsed(jointTarget.GetExternalAxes(false)))
                strExtAxisMessage = ElementCommands.STORED_EXTAX_VALUES;
            else
                strExtAxisMessage = ElementCommands.NOT_STORED_EXTAX_VALUES;

            if (!justJointTarget)
            {
                RsMoveInstruction moveInstruction = ElementCommandServices.CreateMoveInstruction(jointTarget);
                path.Instructions.Add(moveInstruction);
                ElementCommandServices.AddInstructionArgumentsToMoveInstruction(moveInstruction, wobj, tool);

                // The log reads: header, target name in parentheses, then the external axis note.
                Logger.AddMessage(new LogMessage(String.Format("{0} ({1}), {2}", ElementCommands.JOINTTARGET_AND_MOVEINSTRUCTION_CREATED, jointTarget.Name, strExtAxisMessage)));
            }
            else
            {
                Logger.AddMessage(new LogMessage(String.Format("{0} ({1}), {2}", ElementCommands.JOINTTARGET_CREATED, jointTarget.Name, strExtAxisMessage)));
            }
        }

        /// <summary>
        /// Creates a new target, assigns it with the current robot position and adds it to the active station.
        /// Also creates a move instruction if needed.
        /// </summary>
        /// <param name="justTarget">True if just create target, false if create both target and instruction</param>
        /// <param name="path">The active path</param>
        /// <param name="workObject">The active work object</param>
        /// <param name="tool">The active tool</param>
        private static void CreateAndAddNewTargetOrMoveInstruction(
            bool justTarget, RsPathProcedure path, RsWorkObject workObject, RsToolData tool)
        {
            string strExtAxisMessage = String.Empty;
            string strConfigMessage = String.Empty;
            // The task comes from the work object's parent, not from the station, so the work
            // object must belong to a task.
            RsTask task = workObject.Parent as RsTask;
            // With no active tool, tool0 is looked up with an empty module name.
            if (tool == null)
                tool = task.FindDataDeclarationFromModuleScope("tool0", "") as RsToolData;
            string targetName = m_Services.UpdateTargetName(string.Empty);
            // The taught pose is the tool's current global frame, i.e. where the TCP is now.
            Matrix4 toolTransform = tool.Frame.GlobalMatrix;
            RsRobTarget robTarget = new RsRobTarget();
            robTarget.Frame.Matrix = toolTransform;
            bool UsingNewConfigData = false;

            Matrix4 mecunitTransform;
            // get the calibration position of the mechanical unit
            if (ApiServices.Controller.GetCurrentMechUnitCalibPosition(
                MechanismHelper.GetMechanicalUnitForRobot(task.Mechanism), out mecunitTransform))
            {
                // This transform changes the axis zero position to the current robot position
                Matrix4 axistransform = mecunitTransform.Inverse() * robTarget.Frame.Matrix;

                // The current configuration of the robot
                double[] lastjointvalues = task.Mechanism.GetJointValues();

                // Get the configuration of the redundant axis (only for multi-arm robots)
                double[] armjointvalues = null;
                // The arm angle seed stays null unless the robot is multi-axis and GetArmPlaneInfo
                // succeeds.
                if (task.Mechanism.MultiAxisRobot)
                {
                    // get the arm angle from the arm plane info
                    Matrix4 MechUnitFrameMatrixNullPos = new Matrix4();
                    Matrix4 robotbaseFrameMatrixNullPos = new Matrix4();
                    double armangle = 0;
                    double robotTcpDistance = 0;
                    int robotAngleFlag = 0;
                    if (ControllerHelper.GetArmPlaneInfo(task.Mechanism, out MechUnitFrameMatrixNullPos,
                        out robotbaseFrameMatrixNullPos, out armangle, out robotTcpDistance, out robotAngleFlag))
                        armjointvalues = new double[] { armangle };
                }

                // Calculate the new configuration and check that it is within limits
                // and that the first axis moves less than 180 degrees:
                double[] newjointvalues;

                // All three must hold: a solution exists, it is within limits, and axis 1 moves
                // less than π rad. For example, going from 170° to -170° is a 340° move and is
                // rejected. Short-circuiting means newjointvalues is only read after inverse
                // kinematics succeeds.
                bool FindConfigurationResult = (task.Mechanism.CalculateInverseKinematics(axistransform,
                    lastjointvalues, armjointvalues, tool.Frame.Matrix, // Tools are pos at base:
                    false, out newjointvalues)
                    && task.Mechanism.InsideLimits(newjointvalues)
                    && Math.Abs(lastjointvalues[0] - newjointvalues[0]) < Math.PI);
                if (FindConfigurationResult)
                {
                    robTarget.ConfigurationData = task.Mechanism.GetConfiguration(newjointvalues);
                    UsingNewConfigData = true;
                }
            }

            // if not 1st criterion, we use current configuration
            if (!UsingNewConfigData)
            {
                robTarget.ConfigurationData = task.Mechanism.GetConfiguration();
            }

            RsTarget target = ElementCommandServices.CreateTarget(workObject, robTarget, targetName);

            if (task.Parent is RsIrc5Controller)
                robTarget.SetExternalAxes(ElementCommandServices.GetExternalAxisValues(task, workObject), true);

            // This runs after the IRC5 call, so for multi-axis robots these values are written
            // last.
            if (task.Mechanism.MultiAxisRobot)
                robTarget.SetExternalAxes(ElementCommandServices.GetIntegratedUnitsJointValues(task.Mechanism, true), false);

            robTarget.ConfigurationStatus = ConfigurationStatus.Current;

            if (ElementCommandServices.IsExternalAxisValuesUsed(robTarget.GetExternalAxes(false)))
                strExtAxisMessage = ElementCommands.STORED_EXTAX_VALUES;
            else
                strExtAxisMessage = ElementCommands.NOT_STORED_EXTAX_VALUES;

            // This reads the status that was just set above.
            if (robTarget.ConfigurationStatus > ConfigurationStatus.None)
                strConfigMessage = ElementCommands.STORED_ROBOT_CONFIG;
            else
                strConfigMessage = ElementCommands.NOT_STORED_ROBOT_CONFIG;

            if (!justTarget)
            {
                // Cartesian targets always get a joint move instruction here.
                RsMoveInstruction moveInstruction = ElementCommandServices.CreateMoveInstruction(workObject, target, tool, MotionType.Joint);
                path.Instructions.Add(moveInstruction);

                // The log reads: header, target name, external axis note, then configuration note.
                Logger.AddMessage(new LogMessage(String.Format("{0} ({1}), {2}, {3}", ElementCommands.TARGET_AND_MOVEINSTRUCTION_CREATED, target.Name, strExtAxisMessage, strConfigMessage)));
            }
            else
            {
                Logger.AddMessage(new LogMessage(String.Format("{0} ({1}), {2}, {3}", ElementCommands.TARGET_CREATED, target.Name, strExtAxisMessage, strConfigMessage)));
            }
        }

        /// <summary>
        /// Generic function used to take care of creating a target or both a target and a move instruction.
        /// </summary>
        /// <param name="justTarget">Decides whether to teach a target only or to teach a target and a move instruction.</param>
        public void TeachTargetOrMoveInstruction(bool justTarget)
        {
            Station stn = Station.ActiveStation;
            // With no station there is no message; the command is disabled in that case anyway.
            if (stn == null)
            {
                return;
            }

            RsTask currentTask = stn.ActiveTask;
            // The mechanism is required both for joint axes and for inverse kinematics.
            if (currentTask == null || currentTask.Mechanism == null)
            {
                ShellTaskDialog.ShowErrorMessage(ElementCommands.TEACH_MI_NO_ACTIVE_TASK);
                return;
            }

            RsWorkObject currentWorkObject = currentTask.ActiveWorkObject;
            if (currentWorkObject == null)
            {
                ShellTaskDialog.ShowErrorMessage(ElementCommands.TEACH_MI_NO_ACTIVE_WORK_OBJECT);
                return;
            }

            RsPathProcedure currentPath = null;
            // The path is only looked up when an instruction is to be made. It stays null for a
            // target only, and callees do not use it then.
            if (!justTarget)
            {
                currentPath = currentTask.ActivePathProcedure;
            }

            if (currentPath == null && !justTarget)
            {
                ShellTaskDialog.ShowErrorMessage(ElementCommands.TEACH_MI_NO_ACTIVE_PATH);
                return;
            }

            // This may be null. The Cartesian branch falls back to tool0; the joint branch passes
            // null on.
            RsToolData currentTool = currentTask.ActiveTool;

            // Track motion tasks need a template that supports joint targets. On failure, nothing
            // is created.
            if (currentTask.Mechanism.MechanismType == MechanismType.TrackMotion)
            {
                bool bSuccess = ProcessTemplateServices.EnsureActiveTemplateSupportsJointTarget();
                if (!bSuccess)
                {
                    return;
                }
            }

            // Notify the user if the default tool and wobj will accidentally be used
            bool showNotification = (bool)Options.GetValue("RobotStudio", "Rapid.NotificationDefaultDataUsage");

            if (showNotification)
            {
                string activeTool = string.Empty;
                // The comparison ignores case, so "TOOL0" also counts as the default. A null tool
                // is reported as tool0 because it falls back to it.
                if (currentTool == null || string.Compare(currentTool.Name, "tool0", true) == 0)
                {
                    activeTool = "tool0";
                }

                string activeWobj = string.Empty;
                if (currentWorkObject == null || string.Compare(currentWorkObject.Name, "wobj0", true) == 0)
                {
                    activeWobj = "wobj0";
                }

                if (activeTool.Length > 0 || activeWobj.Length > 0)
                {
                    bool notify = false;
                    MessageBoxExButtons result = Notifications.DefaultDataNotRecommendedContinue(null, activeTool, activeWobj, ref notify);

                    // The "don't notify" choice turns the option off whatever the answer was.
                    if (notify)
                    {
                        Options.SetValue("RobotStudio", "Rapid.NotificationDefaultDataUsage", false);
                    }

                    // Cancel stops before anything is created; any other answer continues.
                    if (result == MessageBoxExButtons.No_Cancel)
                    {
                        return;
                    }
                }
            }

            // get the type
            RsPointType pointType = ProcessTemplateServices.GetMoveInstructionPointTypeForActiveTemplate();
            
            // Any other point type creates nothing and shows no message.
            if (pointType == RsPointType.Joint)
            {
                CreateAndAddNewJointTargetOrMoveInstruction(justTarget, stn, currentPath, currentWorkObject, currentTool);
            }
            else if(pointType == RsPointType.Cartesian)
            {
                CreateAndAddNewTargetOrMoveInstruction(justTarget, currentPath, currentWorkObject, currentTool);
            }
        }
    }
}
