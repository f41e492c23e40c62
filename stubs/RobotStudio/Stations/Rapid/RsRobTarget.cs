// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using ABB.Robotics.Math;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>
    /// A RAPID robtarget: a TCP pose, the robot configuration to reach it in, and external axis values.
    /// <see cref="Frame"/>'s matrix is the pose in the object frame of the work object of its target
    /// (the <see cref="RsTarget"/> that it was last given to or read through).
    /// </summary>
    public class RsRobTarget : RsDataDeclaration
    {
        private ConfigurationData configurationData;
        private ConfigurationStatus configurationStatus = ConfigurationStatus.None;
        private ExternalAxisValues externalAxes = UnusedExternalAxes();

        public RsRobTarget() : base("robtarget")
        {
            Frame = new Transform(this, FrameReference);
        }

        /// <summary>The pose: <see cref="Transform.Matrix"/> in the work object's object frame.</summary>
        public Transform Frame { get; private set; }

        /// <summary>The target whose work object <see cref="Frame"/> is relative to.</summary>
        internal RsTarget FrameTarget { get; set; }

        public ConfigurationData ConfigurationData
        {
            get => configurationData;
            set { Changing(); configurationData = value; OnChanged(); }
        }

        public ConfigurationStatus ConfigurationStatus
        {
            get => configurationStatus;
            set { Changing(); configurationStatus = value; OnChanged(); }
        }

        /// <summary>The external axis values, in SI units (radians, metres) when <paramref name="convertToSI"/>, else RAPID units.</summary>
        public ExternalAxisValues GetExternalAxes(bool convertToSI)
            => convertToSI ? ConvertExternalAxes(externalAxes, false) : externalAxes;

        /// <summary>Sets the external axis values, given in SI units when <paramref name="convertFromSI"/>, else in RAPID units.</summary>
        public void SetExternalAxes(ExternalAxisValues values, bool convertFromSI)
        {
            Changing();
            externalAxes = convertFromSI ? ConvertExternalAxes(values, true) : values;
            OnChanged();
        }

        /// <summary>A copy with a frame of its own; it stays relative to the same target until given to another.</summary>
        public override ProjectObject Copy()
        {
            RsRobTarget copy = (RsRobTarget)base.Copy();
            copy.Frame = new Transform(copy, copy.FrameReference);
            copy.Frame.Matrix = Frame.Matrix;
            return copy;
        }

        private Matrix4 FrameReference()
        {
            RsWorkObject workObject = FrameTarget?.WorkObject;
            return workObject == null ? Matrix4.Identity : workObject.ObjectFrame.GlobalMatrix;
        }
    }
}
