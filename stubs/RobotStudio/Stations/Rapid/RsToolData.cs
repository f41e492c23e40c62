// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using ABB.Robotics.Math;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>
    /// A RAPID tooldata. <see cref="Frame"/> is the TCP: relative to the robot's flange when the robot holds
    /// the tool, else relative to the task frame (the world).
    /// </summary>
    public class RsToolData : RsDataDeclaration
    {
        private bool robotHold = true;

        public RsToolData() : base("tooldata")
        {
            Frame = new Transform(this, FrameReference);
        }

        /// <summary>The tool centre point.</summary>
        public Transform Frame { get; private set; }

        /// <summary>The robot holds the tool (else it is a fixed tool).</summary>
        public bool RobotHold
        {
            get => robotHold;
            set { Changing(); robotHold = value; OnChanged(); }
        }

        public override ProjectObject Copy()
        {
            RsToolData copy = (RsToolData)base.Copy();
            copy.Frame = new Transform(copy, copy.FrameReference);
            copy.Frame.Matrix = Frame.Matrix;
            return copy;
        }

        private Matrix4 FrameReference() => (Parent as RsTask)?.HolderFrame(robotHold) ?? Matrix4.Identity;
    }
}
