// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using System.Threading.Tasks;
using ABB.Robotics.Math;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>
    /// A target of a task: a robtarget shown in a work object. Its <see cref="Transform"/> is its robtarget's
    /// frame, relative to the work object's object frame; <see cref="ReferenceFrame"/> is a frame of its own,
    /// also relative to the object frame, that the target's pose does not depend on (so that the add-in can
    /// restore both global poses one after the other when it moves a target to another work object).
    /// </summary>
    public class RsTarget : ProjectObject
    {
        private RsRobTarget robTarget;
        private RsWorkObject workObject;

        public RsTarget(RsWorkObject workObject, RsRobTarget robTarget)
        {
            this.workObject = workObject;
            RobTarget = robTarget;
            Name = robTarget?.Name;
            ReferenceFrame = new Transform(this, ObjectFrameGlobalMatrix);
        }

        /// <summary>The robtarget whose pose and configuration the target shows; the target becomes its frame's target.</summary>
        public RsRobTarget RobTarget
        {
            get => robTarget;
            set
            {
                Changing();
                value?.Changing();
                robTarget = value;
                if (value != null)
                    value.FrameTarget = this;
                OnChanged();
            }
        }

        /// <summary>The work object whose object frame the target's pose is relative to.</summary>
        public RsWorkObject WorkObject
        {
            get => workObject;
            set { Changing(); workObject = value; OnChanged(); }
        }

        /// <summary>
        /// The target's pose: its robtarget's frame, made relative to this target's work object (a robtarget
        /// that several targets show is relative to the one it was last read through).
        /// </summary>
        public Transform Transform
        {
            get
            {
                if (robTarget == null)
                    return null;
                robTarget.FrameTarget = this;
                return robTarget.Frame;
            }
        }

        public Transform ReferenceFrame { get; private set; }

        /// <summary>Moves the task's robot so that the tool's TCP is on the target, in its configuration when that is defined.</summary>
        public bool JumpTo(RsToolData tool) => JumpTo(tool, true);

        /// <summary>
        /// As <see cref="JumpTo(RsToolData)"/>; without <paramref name="useConfiguration"/>, to the solution nearest
        /// the robot's current joint values. False, and no move, when out of reach.
        /// </summary>
        public Task<bool> JumpToAsync(RsToolData tool, bool useConfiguration) => Task.FromResult(JumpTo(tool, useConfiguration));

        /// <summary>A copy with a reference frame of its own; it shows the same robtarget until given another.</summary>
        public override ProjectObject Copy()
        {
            RsTarget copy = (RsTarget)base.Copy();
            copy.ReferenceFrame = new Transform(copy, copy.ObjectFrameGlobalMatrix);
            copy.ReferenceFrame.Matrix = ReferenceFrame.Matrix;
            return copy;
        }

        private bool JumpTo(RsToolData tool, bool useConfiguration)
        {
            Mechanism mechanism = (Parent as RsTask)?.Mechanism;
            if (mechanism == null || robTarget == null || workObject == null)
                return false;
            if (useConfiguration)
                return mechanism.JumpTo(this, tool);
            return mechanism.CalculateInverseKinematics(this, tool, false, out double[] values)
                && mechanism.SetJointValues(values, true);
        }

        private Matrix4 ObjectFrameGlobalMatrix() => workObject == null ? Matrix4.Identity : workObject.ObjectFrame.GlobalMatrix;
    }
}
