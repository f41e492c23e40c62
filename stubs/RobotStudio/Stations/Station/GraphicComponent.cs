// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using System.Collections.Generic;
using System.Linq;
using ABB.Robotics.Math;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>
    /// A visible object of the station. Its <see cref="Transform"/> is relative to the component that holds it,
    /// or to the world for a component of the station itself.
    /// </summary>
    public abstract class GraphicComponent : ProjectObject
    {
        protected GraphicComponent()
        {
            Transform = new Transform(this, () => Parent is GraphicComponent holder ? holder.Transform.GlobalMatrix : Matrix4.Identity);
        }

        public Transform Transform { get; }

        /// <summary>The components this one holds.</summary>
        public virtual IEnumerable<GraphicComponent> ChildInstances => Enumerable.Empty<GraphicComponent>();
    }

    /// <summary>The components held by a station, group or mechanism.</summary>
    public class GraphicComponentCollection : ProjectObjectCollection<GraphicComponent>
    {
        public GraphicComponentCollection(ProjectObject owner) : base(owner) { }
    }

    /// <summary>A group of components that move together.</summary>
    public class GraphicComponentGroup : GraphicComponent
    {
        public GraphicComponentGroup()
        {
            GraphicComponents = new GraphicComponentCollection(this);
        }

        public GraphicComponentCollection GraphicComponents { get; }

        public override IEnumerable<GraphicComponent> ChildInstances => GraphicComponents;
    }

    /// <summary>A single piece of geometry.</summary>
    public class Part : GraphicComponent
    {
    }

    /// <summary>A conveyor: a group of components that carries objects along.</summary>
    public class ConveyorObject : GraphicComponentGroup
    {
    }

    /// <summary>A coordinate frame placed in the station.</summary>
    public class Frame : ProjectObject
    {
        public Frame()
        {
            Transform = new Transform(this, () => Parent is GraphicComponent holder ? holder.Transform.GlobalMatrix : Matrix4.Identity);
        }

        public Transform Transform { get; }
    }
}
