// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using System;
using ABB.Robotics.Math;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>
    /// The pose of an object: <see cref="Matrix"/> is relative to a reference frame that its owner names
    /// (another transform, a robot's flange, the world), <see cref="GlobalMatrix"/> is the pose in the world.
    /// </summary>
    public class Transform
    {
        private Matrix4 matrix = Matrix4.Identity;
        private readonly Func<Matrix4> reference;

        /// <param name="owner">The object whose pose this is; a change is raised as its change.</param>
        /// <param name="reference">The global pose of the reference frame; null for the world.</param>
        public Transform(ProjectObject owner, Func<Matrix4> reference = null)
        {
            Owner = owner;
            this.reference = reference;
        }

        public ProjectObject Owner { get; }

        /// <summary>The global pose of the frame that <see cref="Matrix"/> is relative to.</summary>
        public Matrix4 ReferenceMatrix => reference == null ? Matrix4.Identity : reference();

        public Matrix4 Matrix
        {
            get => matrix;
            set { Project.UndoContext.Changing(this); matrix = value; Owner?.OnChanged(); }
        }

        public Matrix4 GlobalMatrix
        {
            get => ReferenceMatrix * matrix;
            set => Matrix = ReferenceMatrix.Inverse() * value;
        }

        public Vector3 Translation
        {
            get => matrix.Translation;
            set { Matrix4 m = matrix; m.Translation = value; Matrix = m; }
        }
    }
}
