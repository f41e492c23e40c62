// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using System.Threading.Tasks;
using ABB.Robotics.Math;
using RobotStudio.API.Internal;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>
    /// A RAPID jointtarget: robot and external axis values, kept in RAPID units (degrees, mm).
    /// Its <see cref="IGfxObject.Gfx"/> is the pose of the task's active tool with the robot at those axes.
    /// </summary>
    public class RsJointTarget : RsDataDeclaration, IGfxObject
    {
        private RobotAxisValues robotAxes;
        private ExternalAxisValues externalAxes = UnusedExternalAxes();
        private Transform gfx;

        public RsJointTarget() : base("jointtarget")
        {
            gfx = new Transform(this, TcpGlobalMatrix);
        }

        Transform IGfxObject.Gfx => gfx;

        /// <summary>The robot axis values, in SI units (radians, metres) when <paramref name="convertToSI"/>, else RAPID units.</summary>
        public RobotAxisValues GetRobotAxes(bool convertToSI)
        {
            if (!convertToSI)
                return robotAxes;
            RobotAxisValues values = robotAxes;
            RobotAxisValues.SetAxisValues(ref values, ConvertAxes(robotAxes.GetAxisValues(), TaskMechanism?.GetJointTypes(), false));
            return values;
        }

        /// <summary>
        /// Sets the robot axis values: with a mechanism, its current joint values; without, <paramref name="values"/>,
        /// given in SI units when <paramref name="convertFromSI"/>, else in RAPID units.
        /// </summary>
        public void SetRobotAxes(RobotAxisValues values, Mechanism mechanism, bool convertFromSI)
        {
            double[] axes = values.GetAxisValues();
            JointType[] types = (mechanism ?? TaskMechanism)?.GetJointTypes();
            if (mechanism != null)
            {
                double[] joints = mechanism.GetJointValues();
                for (int i = 0; i < axes.Length && i < joints.Length; i++)
                    axes[i] = joints[i];
                convertFromSI = true;
            }
            if (convertFromSI)
                axes = ConvertAxes(axes, types, true);
            Changing();
            RobotAxisValues.SetAxisValues(ref robotAxes, axes);
            OnChanged();
        }

        /// <summary>The external axis values, in SI units when <paramref name="convertToSI"/>, else RAPID units.</summary>
        public ExternalAxisValues GetExternalAxes(bool convertToSI)
            => convertToSI ? ConvertExternalAxes(externalAxes, false) : externalAxes;

        /// <summary>Sets the external axis values, given in SI units when <paramref name="convertFromSI"/>, else in RAPID units.</summary>
        public void SetExternalAxes(ExternalAxisValues values, bool convertFromSI)
        {
            Changing();
            externalAxes = convertFromSI ? ConvertExternalAxes(values, true) : values;
            OnChanged();
        }

        /// <summary>
        /// Moves the task's robot to the joint target's axes. False, and no move, without a robot, or when
        /// <paramref name="checkLimits"/> and the axes are outside its limits.
        /// </summary>
        public Task<bool> JumpToAsync(bool checkLimits)
        {
            Mechanism mechanism = TaskMechanism;
            bool moved = mechanism != null && mechanism.SetJointValues(RobotJointValues(mechanism), checkLimits);
            return Task.FromResult(moved);
        }

        public override ProjectObject Copy()
        {
            RsJointTarget copy = (RsJointTarget)base.Copy();
            copy.gfx = new Transform(copy, copy.TcpGlobalMatrix);
            return copy;
        }

        /// <summary>The axes in SI units, as many as the mechanism has joints.</summary>
        private double[] RobotJointValues(Mechanism mechanism)
        {
            double[] axes = GetRobotAxes(true).GetAxisValues();
            double[] joints = new double[mechanism.GetJointValues().Length];
            for (int i = 0; i < joints.Length && i < axes.Length; i++)
                joints[i] = axes[i];
            return joints;
        }

        private Matrix4 TcpGlobalMatrix()
        {
            Mechanism mechanism = TaskMechanism;
            if (mechanism == null)
                return Matrix4.Identity;
            Matrix4 flange = mechanism.GetFlangeGlobalMatrix(RobotJointValues(mechanism));
            RsToolData tool = (Parent as RsTask)?.ActiveTool;
            return tool != null && tool.RobotHold ? flange * tool.Frame.Matrix : flange;
        }
    }
}
