// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using ABB.Robotics.Math;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>
    /// A RAPID wobjdata. <see cref="UserFrame"/> is relative to the robot's flange when the robot holds the
    /// work object, else relative to the task frame (the world); <see cref="ObjectFrame"/> is relative to the user frame.
    /// </summary>
    public class RsWorkObject : RsDataDeclaration
    {
        private bool robotHold;
        private string userFrameMechanicalUnit = string.Empty;

        public RsWorkObject() : base("wobjdata")
        {
            CreateFrames(Matrix4.Identity, Matrix4.Identity);
        }

        public Transform UserFrame { get; private set; }

        public Transform ObjectFrame { get; private set; }

        /// <summary>The robot holds the work object (and works with a fixed tool).</summary>
        public bool RobotHold
        {
            get => robotHold;
            set { Changing(); robotHold = value; OnChanged(); }
        }

        /// <summary>The mechanical unit that moves the user frame (a coordinated work object); empty when none does.</summary>
        public string UserFrameMechanicalUnit
        {
            get => userFrameMechanicalUnit;
            set { Changing(); userFrameMechanicalUnit = value ?? string.Empty; OnChanged(); }
        }

        /// <summary>The object that moves the user frame: the task's robot when it holds the work object, else null.</summary>
        public ProjectObject GetUserFrameFollowObject() => robotHold ? TaskMechanism : null;

        public override ProjectObject Copy()
        {
            RsWorkObject copy = (RsWorkObject)base.Copy();
            copy.CreateFrames(UserFrame.Matrix, ObjectFrame.Matrix);
            return copy;
        }

        private void CreateFrames(Matrix4 user, Matrix4 obj)
        {
            UserFrame = new Transform(this, () => (Parent as RsTask)?.HolderFrame(robotHold) ?? Matrix4.Identity);
            ObjectFrame = new Transform(this, () => UserFrame.GlobalMatrix);
            UserFrame.Matrix = user;
            ObjectFrame.Matrix = obj;
        }
    }
}
