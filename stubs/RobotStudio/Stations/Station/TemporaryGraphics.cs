// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using System.Collections;
using System.Collections.Generic;
using ABB.Robotics.Math;
using RobotStudio.API.Internal;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>
    /// What the station draws for the moment, not part of the station's data. The stand-in draws nothing:
    /// it keeps the list of what is drawn, where, and what it follows.
    /// </summary>
    public class TemporaryGraphicCollection : IEnumerable<TemporaryGraphic>
    {
        private readonly List<TemporaryGraphic> items = new List<TemporaryGraphic>();

        internal TemporaryGraphicCollection() { }

        /// <summary>Draws a copy of the part at this pose (in the world, or relative to the object it is attached to later).</summary>
        public TemporaryGraphic DrawPart(Matrix4 matrix, Part part)
        {
            var graphic = new TemporaryGraphic(this, part, matrix);
            items.Add(graphic);
            return graphic;
        }

        internal void Remove(TemporaryGraphic graphic) => items.Remove(graphic);

        public IEnumerator<TemporaryGraphic> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>One drawn graphic: a part at a pose, that follows the object it is attached to.</summary>
    public class TemporaryGraphic
    {
        private readonly TemporaryGraphicCollection owner;

        internal TemporaryGraphic(TemporaryGraphicCollection owner, Part part, Matrix4 matrix)
        {
            this.owner = owner;
            Part = part;
            Matrix = matrix;
        }

        public Part Part { get; }

        /// <summary>The pose relative to <see cref="AttachedTo"/>, or to the world.</summary>
        public Matrix4 Matrix { get; }

        public ProjectObject AttachedTo { get; private set; }

        /// <summary>The pose in the world: relative to the pose of the target (or joint target) it follows.</summary>
        public Matrix4 GlobalMatrix
        {
            get
            {
                switch (AttachedTo)
                {
                    case RsTarget target:
                        return target.Transform.GlobalMatrix * Matrix;
                    case IGfxObject gfx:
                        return gfx.Gfx.GlobalMatrix * Matrix;
                    case GraphicComponent component:
                        return component.Transform.GlobalMatrix * Matrix;
                    default:
                        return Matrix;
                }
            }
        }

        /// <summary>Makes the graphic follow the object.</summary>
        public void Attach(ProjectObject parent) => AttachedTo = parent;

        /// <summary>Removes the graphic from the station's view.</summary>
        public void Delete()
        {
            owner.Remove(this);
        }
    }
}
