// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using System.Collections.Generic;
using System.Linq;
using ABB.Robotics.Math;

namespace ABB.Robotics.RobotStudio.Stations
{
    public enum MechanismType
    {
        Robot,
        Device,
        ExternalAxis,
        TrackMotion,
        IndependentJointDevice,
    }

    public enum JointType
    {
        Rotational,
        Linear,
    }

    public enum ForwardKinematicsResult
    {
        Success,
        OutsideLimits,
        InvalidJointValues,
    }

    /// <summary>A tool that a mechanism carries: its TCP frame relative to the component that carries it.</summary>
    public class ToolDataInfo
    {
        public ToolDataInfo(string name, GraphicComponent toolComponent, Matrix4 toolFrame)
        {
            Name = name;
            ToolComponent = toolComponent;
            ToolFrame = toolFrame;
        }

        public string Name { get; }

        /// <summary>The component that carries the tool; null for the mechanism itself.</summary>
        public GraphicComponent ToolComponent { get; }

        public Matrix4 ToolFrame { get; }
    }

    /// <summary>
    /// A robot or other mechanism of the station. Every mechanism of the stand-in moves as the six-axis
    /// robot of <see cref="RobotKinematics"/>; <see cref="GraphicComponent.Transform"/> is its base frame.
    /// Joint values are in SI units: radians, and metres for the linear axes J2, J3.
    /// </summary>
    public class Mechanism : GraphicComponent
    {
        private double[] jointValues = (double[])RobotKinematics.HomePosition.Clone();

        public Mechanism()
        {
            GraphicComponents = new GraphicComponentCollection(this);
        }

        public MechanismType MechanismType { get; set; } = MechanismType.Robot;

        /// <summary>The mechanism's model; mechanisms of one model move alike.</summary>
        public string ModelName { get; set; } = "Cylindrical 6-axis";

        /// <summary>The parts and groups the mechanism is built of.</summary>
        public GraphicComponentCollection GraphicComponents { get; }

        public override IEnumerable<GraphicComponent> ChildInstances => GraphicComponents;

        /// <summary>A robot with an extra arm axis (seven axes); the stand-in robot has six.</summary>
        public bool MultiAxisRobot => false;

        /// <summary>The task of the station, or of one of its controllers, that drives this mechanism.</summary>
        public RsTask Task
        {
            get
            {
                if (!(ContainingProject is Station station))
                    return null;
                return station.Tasks.Concat(station.Irc5Controllers.SelectMany(c => c.Tasks))
                    .FirstOrDefault(t => t.Mechanism == this);
            }
        }

        /// <summary>The flange's pose in the world at the current joint values (tool0).</summary>
        internal Matrix4 FlangeGlobalMatrix => GetFlangeGlobalMatrix(jointValues);

        /// <summary>The flange's pose in the world at the given joint values.</summary>
        internal Matrix4 GetFlangeGlobalMatrix(double[] values) => Transform.GlobalMatrix * RobotKinematics.Forward(values);

        public double[] GetJointValues() => (double[])jointValues.Clone();

        /// <summary>
        /// Moves the mechanism to these joint values (a change of the mechanism when they differ). False, and no
        /// move, when there are not six of them, or when <paramref name="checkLimits"/> and they are outside the limits.
        /// </summary>
        public bool SetJointValues(double[] values, bool checkLimits)
        {
            if (values == null || values.Length != jointValues.Length || values.Any(double.IsNaN))
                return false;
            if (checkLimits && !InsideLimits(values))
                return false;
            if (RobotKinematics.Distance(values, jointValues) < 1e-24)
                return true; // already there: nothing changes
            Matrix4 carry = RobotKinematics.Forward(values) * Inverse(RobotKinematics.Forward(jointValues));
            Changing();
            jointValues = (double[])values.Clone();
            foreach (GraphicComponent component in GraphicComponents)
                component.Transform.Matrix = carry * component.Transform.Matrix; // the components ride on the flange
            OnChanged();
            return true;
        }

        /// <summary>The numbers (from 1) of the joints that <see cref="GetJointValues"/> lists.</summary>
        public int[] GetActiveJoints() => Enumerable.Range(1, jointValues.Length).ToArray();

        public JointType[] GetJointTypes() => (JointType[])RobotKinematics.JointTypes.Clone();

        public bool InsideLimits(double[] values) => RobotKinematics.InsideLimits(values);

        /// <summary>The configuration at the current joint values.</summary>
        public ConfigurationData GetConfiguration() => RobotKinematics.Configuration(jointValues, false);

        /// <summary>The configuration at the given joint values.</summary>
        public ConfigurationData GetConfiguration(double[] values) => RobotKinematics.Configuration(values, false);

        /// <summary>The flange's pose in the base frame at these joint values.</summary>
        public Matrix4 CalculateForwardKinematics(double[] values, out ForwardKinematicsResult result)
        {
            if (values == null || values.Length != 6 || values.Any(double.IsNaN))
            {
                result = ForwardKinematicsResult.InvalidJointValues;
                return Matrix4.Identity;
            }
            result = InsideLimits(values) ? ForwardKinematicsResult.Success : ForwardKinematicsResult.OutsideLimits;
            return RobotKinematics.Forward(values);
        }

        /// <summary>
        /// The joint values, inside the limits and nearest the current ones, that put the tool's TCP on the target;
        /// with <paramref name="useConfiguration"/> only those in the configuration of the target's robtarget.
        /// </summary>
        public bool CalculateInverseKinematics(RsTarget target, RsToolData tool, bool useConfiguration, out double[] values)
        {
            values = Solve(target, tool, useConfiguration ? target.RobTarget.ConfigurationData : (ConfigurationData?)null, true)
                .FirstOrDefault();
            return values != null;
        }

        /// <summary>As <see cref="CalculateInverseKinematics(RsTarget, RsToolData, bool, out double[])"/>; null when there is no solution.</summary>
        public System.Threading.Tasks.Task<double[]> CalculateInverseKinematicsAsync(RsTarget target, RsToolData tool, bool useConfiguration)
        {
            CalculateInverseKinematics(target, tool, useConfiguration, out double[] values);
            return System.Threading.Tasks.Task.FromResult(values);
        }

        /// <summary>
        /// The joint values nearest <paramref name="currentValues"/> that put a TCP, <paramref name="toolFrame"/>
        /// from the flange, at <paramref name="tcp"/> (a pose in the base frame). Without
        /// <paramref name="insideLimitsOnly"/> the rotations of J1, J4, J6 are not limited.
        /// </summary>
        /// <param name="integratedValues">The extra arm axis of a seven-axis robot; not used by the six-axis robot.</param>
        public bool CalculateInverseKinematics(Matrix4 tcp, double[] currentValues, double[] integratedValues, Matrix4 toolFrame,
            bool insideLimitsOnly, out double[] values)
        {
            double[] seed = currentValues != null && currentValues.Length == 6 ? currentValues : jointValues;
            Matrix4 flange = tcp * Inverse(toolFrame);
            values = RobotKinematics.Inverse(flange, seed, true, insideLimitsOnly)
                .OrderBy(q => RobotKinematics.Distance(q, seed)).FirstOrDefault();
            return values != null;
        }

        /// <summary>
        /// One configuration (with its joint values) for each way the robot reaches the target with the tool,
        /// nearest the current joint values first; with <paramref name="addLeadingTurns"/> also the ways with full turns of J1, J4, J6.
        /// </summary>
        public System.Threading.Tasks.Task<ConfigurationData[]> GetAllConfigurationsAsync(RsTarget target, RsToolData tool, bool addLeadingTurns)
        {
            var found = new List<ConfigurationData>();
            foreach (double[] q in Solve(target, tool, null, addLeadingTurns))
            {
                ConfigurationData c = RobotKinematics.Configuration(q, true);
                if (!found.Any(f => f.Cf1 == c.Cf1 && f.Cf4 == c.Cf4 && f.Cf6 == c.Cf6 && f.Cfx == c.Cfx))
                    found.Add(c);
            }
            return System.Threading.Tasks.Task.FromResult(found.ToArray());
        }

        /// <summary>The tools the mechanism carries; the stand-in robot carries its flange (tool0) with all its components.</summary>
        public ToolDataInfo[] GetToolDataInfo()
        {
            return new[] { new ToolDataInfo("tool0", null, RobotKinematics.Forward(jointValues)) };
        }

        /// <summary>
        /// Moves the robot so that the tool's TCP is on the target: in the target's configuration when its
        /// robtarget has one (status above None), else nearest the current joint values. False, and no move, when out of reach.
        /// </summary>
        internal bool JumpTo(RsTarget target, RsToolData tool)
        {
            RsRobTarget robTarget = target.RobTarget;
            ConfigurationData? configuration = robTarget != null && robTarget.ConfigurationStatus > ConfigurationStatus.None
                ? robTarget.ConfigurationData : (ConfigurationData?)null;
            double[] values = Solve(target, tool, configuration, true).FirstOrDefault();
            return values != null && SetJointValues(values, true);
        }

        /// <summary>
        /// The solutions inside the limits that put the tool's TCP on the target, in the configuration if one
        /// is given, nearest the current joint values first.
        /// </summary>
        internal List<double[]> Solve(RsTarget target, RsToolData tool, ConfigurationData? configuration, bool withTurns)
        {
            Matrix4 flangeInBase = Inverse(Transform.GlobalMatrix) * RequiredFlange(target, tool);
            return RobotKinematics.Inverse(flangeInBase, jointValues, withTurns, true)
                .Where(q => configuration == null || RobotKinematics.HasConfiguration(q, configuration.Value))
                .OrderBy(q => RobotKinematics.Distance(q, jointValues))
                .ToList();
        }

        /// <summary>The world pose the flange must have for the tool's TCP to be on the target.</summary>
        private Matrix4 RequiredFlange(RsTarget target, RsToolData tool)
        {
            Matrix4 targetGlobal = target.Transform.GlobalMatrix;
            RsWorkObject workObject = target.WorkObject;
            if (tool != null && !tool.RobotHold && workObject != null && workObject.RobotHold)
            {
                // A fixed tool and a work object that the robot holds: the target moves with the flange.
                Matrix4 targetInFlange = Inverse(FlangeGlobalMatrix) * targetGlobal;
                return tool.Frame.GlobalMatrix * Inverse(targetInFlange);
            }
            return tool == null ? targetGlobal : targetGlobal * Inverse(tool.Frame.Matrix);
        }

        private static Matrix4 Inverse(Matrix4 m)
        {
            m.InvertRigid();
            return m;
        }
    }
}
