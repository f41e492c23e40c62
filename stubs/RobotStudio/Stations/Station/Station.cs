// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>
    /// A station: its own RAPID tasks (the default task among them), its controllers, components and frames,
    /// the active task, and the temporary graphics drawn in it.
    /// </summary>
    public class Station : Project
    {
        private RsTask defaultTask;
        private RsTask activeTask;

        public Station()
        {
            Tasks = new ProjectObjectCollection<RsTask>(this);
            Irc5Controllers = new ProjectObjectCollection<RsIrc5Controller>(this);
            GraphicComponents = new GraphicComponentCollection(this);
            Frames = new ProjectObjectCollection<Frame>(this);
            TemporaryGraphics = new TemporaryGraphicCollection();
        }

        /// <summary>The open project, when it is a station.</summary>
        public static Station ActiveStation => ActiveProject as Station;

        /// <summary>Raised when <see cref="ActiveTask"/> changes.</summary>
        public event ProjectObjectPropertyChangedEventHandler ActiveTaskChanged;

        /// <summary>The station's own tasks (not those of its controllers).</summary>
        public ProjectObjectCollection<RsTask> Tasks { get; }

        public ProjectObjectCollection<RsIrc5Controller> Irc5Controllers { get; }

        public GraphicComponentCollection GraphicComponents { get; }

        public ProjectObjectCollection<Frame> Frames { get; }

        public TemporaryGraphicCollection TemporaryGraphics { get; }

        /// <summary>The station's default task; setting it adds it to <see cref="Tasks"/>.</summary>
        public RsTask DefaultTask
        {
            get => defaultTask != null && defaultTask.Parent == this ? defaultTask : null;
            set
            {
                if (value != null && !Tasks.Contains(value))
                    Tasks.Add(value);
                defaultTask = value;
                OnChanged();
            }
        }

        /// <summary>The task that new targets, paths and instructions go to: one of the station's or its controllers' tasks.</summary>
        public RsTask ActiveTask
        {
            get => activeTask != null && activeTask.ContainingProject == this ? activeTask : null;
            set
            {
                if (value != null && value.ContainingProject != this)
                    throw new ArgumentException($"The task {value.Name} is not in the station.");
                if (value == activeTask)
                    return;
                activeTask = value;
                ActiveTaskChanged?.Invoke(this, new ProjectObjectPropertyChangedEventArgs());
                OnChanged();
            }
        }

        /// <summary>Every component of the station, at any depth, of the type (or derived from it).</summary>
        public GraphicComponent[] FindGraphicComponentsByType(Type type)
        {
            var found = new List<GraphicComponent>();
            var pending = new Stack<GraphicComponent>(GraphicComponents.Reverse());
            while (pending.Count > 0)
            {
                GraphicComponent component = pending.Pop();
                if (type.IsInstanceOfType(component))
                    found.Add(component);
                foreach (GraphicComponent child in component.ChildInstances.Reverse())
                    pending.Push(child);
            }
            return found.ToArray();
        }
    }
}
