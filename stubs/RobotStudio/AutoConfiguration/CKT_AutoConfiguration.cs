// Replacement of the outside library QualeLia.AdditionalTools (its CKT_AutoConfiguration), written from the add-in's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using ABB.Robotics.RobotStudio.Stations;

namespace QualeLia.AdditionalTools
{
    /// <summary>
    /// Chooses the robot configurations of a path's targets: starting from the first target's configuration,
    /// each following target gets the configuration whose joint values are nearest the previous target's
    /// (<see cref="Execute"/>), or each target is checked to be reachable in its configuration (<see cref="Verify"/>).
    /// The robot is moved along the path as the configurations are chosen.
    /// </summary>
    public class CKT_AutoConfiguration
    {
        /// <summary>A point of the path: a target with its tool, or a joint target's joint values.</summary>
        private sealed class Stop
        {
            public string Name;
            public RsMoveInstruction Instruction;
            public RsTarget Target;
            public RsToolData Tool;
            public double[] JointValues;
        }

        private readonly List<Stop> stops = new List<Stop>();
        private readonly Mechanism mechanism;
        private readonly bool verifyOnly;

        /// <param name="path">The path whose move instructions' targets are configured.</param>
        /// <param name="verifyOnly">Only check the configurations: <see cref="Execute"/> then verifies.</param>
        /// <exception cref="ApplicationException">The path cannot be configured (no robot, fewer than two targets).</exception>
        public CKT_AutoConfiguration(RsPathProcedure path, bool verifyOnly)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));
            this.verifyOnly = verifyOnly;
            if (!(path.Parent is RsTask task))
                throw new ApplicationException($"The path {path.Name} is not in a task.");
            mechanism = task.Mechanism;
            if (mechanism == null || mechanism.MechanismType != MechanismType.Robot)
                throw new ApplicationException($"The task {task.Name} of the path {path.Name} has no robot.");

            foreach (RsMoveInstruction move in path.Instructions.OfType<RsMoveInstruction>())
            {
                AddTargetStop(task, path, move, move.GetCirPointArgument());
                AddTargetStop(task, path, move, move.GetToPointArgument());
                RsInstructionArgument joint = move.GetToJointPosArgument();
                if (joint != null && joint.Enabled)
                {
                    if (!(task.FindDataDeclarationFromModuleScope(joint.Value, path.ModuleName) is RsJointTarget jointTarget))
                        throw new InvalidOperationException($"The joint target {joint.Value} of {move.DisplayName} is not declared.");
                    stops.Add(new Stop { Name = jointTarget.Name, Instruction = move, JointValues = jointTarget.GetRobotAxes(true).GetAxisValues() });
                }
            }
            if (stops.Count(s => s.Target != null) < 2)
                throw new ApplicationException($"The path {path.Name} has fewer than two targets to configure.");
        }

        /// <summary>Whether the path's first target has a configuration to start from.</summary>
        public bool FirstTargetConfigured => GetFirstTarget().RobTarget.ConfigurationStatus > ConfigurationStatus.None;

        /// <summary>The name of the target being configured or verified; after a failure, the one that failed.</summary>
        public string CurrentTarget { get; private set; } = string.Empty;

        public RsTarget GetFirstTarget() => stops.First(s => s.Target != null).Target;

        public RsMoveInstruction GetFirstInstruction() => stops.First(s => s.Target != null).Instruction;

        /// <summary>
        /// Gives each target after the first the configuration nearest the previous point's joint values, moving
        /// the robot along. False when a point is out of reach (<see cref="CurrentTarget"/>).
        /// </summary>
        public bool Execute()
        {
            if (verifyOnly)
                return Verify();
            Stop first = stops.First(s => s.Target != null);
            foreach (Stop stop in stops)
            {
                RsRobTarget robTarget = stop.Target?.RobTarget;
                ConfigurationData? start = stop == first && robTarget.ConfigurationStatus > ConfigurationStatus.None
                    ? robTarget.ConfigurationData : (ConfigurationData?)null;
                if (!MoveTo(stop, start, out double[] values))
                    return false;
                if (robTarget != null && (stop != first || start == null))
                {
                    robTarget.ConfigurationData = mechanism.GetConfiguration(values);
                    robTarget.ConfigurationStatus = ConfigurationStatus.Defined;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks that each point is reachable: a target in its configuration (any, when it has none), a joint
        /// target inside the joint limits. The robot keeps its position. False at the first that is not (<see cref="CurrentTarget"/>).
        /// </summary>
        public bool Verify()
        {
            double[] start = mechanism.GetJointValues();
            try
            {
                foreach (Stop stop in stops)
                {
                    RsRobTarget robTarget = stop.Target?.RobTarget;
                    ConfigurationData? configuration = robTarget != null && robTarget.ConfigurationStatus > ConfigurationStatus.None
                        ? robTarget.ConfigurationData : (ConfigurationData?)null;
                    if (!MoveTo(stop, configuration, out _))
                        return false;
                }
                return true;
            }
            finally
            {
                mechanism.SetJointValues(start, false);
            }
        }

        /// <summary>Moves the robot to a stop (a target in the configuration, when one is given); false when it cannot.</summary>
        private bool MoveTo(Stop stop, ConfigurationData? configuration, out double[] values)
        {
            CurrentTarget = stop.Name;
            values = stop.Target == null ? stop.JointValues : mechanism.Solve(stop.Target, stop.Tool, configuration, true).FirstOrDefault();
            return values != null && mechanism.SetJointValues(values, true);
        }

        private void AddTargetStop(RsTask task, RsPathProcedure path, RsMoveInstruction move, RsInstructionArgument point)
        {
            if (point == null || !point.Enabled || string.IsNullOrEmpty(point.Value))
                return;
            RsInstructionArgument wobjArgument = move.GetWObjArgument();
            string wobjName = wobjArgument == null || !wobjArgument.Enabled || string.IsNullOrEmpty(wobjArgument.Value) ? "wobj0" : wobjArgument.Value;
            RsInstructionArgument toolArgument = move.GetToolArgument();
            string toolName = toolArgument == null || string.IsNullOrEmpty(toolArgument.Value) ? "tool0" : toolArgument.Value;

            var robTarget = task.FindDataDeclarationFromModuleScope(point.Value, path.ModuleName) as RsRobTarget;
            var workObject = task.FindDataDeclarationFromModuleScope(wobjName, path.ModuleName) as RsWorkObject;
            var tool = task.FindDataDeclarationFromModuleScope(toolName, path.ModuleName) as RsToolData;
            if (robTarget == null || workObject == null || tool == null)
                throw new InvalidOperationException($"The data of {move.DisplayName} ({point.Value}, {toolName}, {wobjName}) is not declared.");
            RsTarget target = task.FindTargets(workObject, robTarget).FirstOrDefault();
            if (target == null)
                throw new InvalidOperationException($"{point.Value} of {move.DisplayName} has no target in {wobjName}.");
            stops.Add(new Stop { Name = target.Name, Instruction = move, Target = target, Tool = tool });
        }
    }
}
