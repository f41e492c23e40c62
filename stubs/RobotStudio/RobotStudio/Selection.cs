// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio), written from the add-in's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ABB.Robotics.RobotStudio
{
    /// <summary>The user's selection in the host (browser and graphics).</summary>
    public static class Selection
    {
        public static ProjectSelection SelectedObjects { get; } = new ProjectSelection();
    }

    public delegate void SelectionEventHandler(object sender, SelectionEventArgs e);

    public class SelectionEventArgs : EventArgs
    {
        public SelectionEventArgs(object selectionObject)
        {
            SelectionObject = selectionObject;
        }

        /// <summary>The object that was added to or removed from the selection.</summary>
        public object SelectionObject { get; }
    }

    /// <summary>
    /// The selected objects, in the order they were selected; an object is selected at most once.
    /// Adding raises <see cref="ObjectAdded"/> and removing (or clearing) <see cref="ObjectRemoved"/> for each object.
    /// </summary>
    public class ProjectSelection : IEnumerable<object>
    {
        private readonly List<object> items = new List<object>();

        internal ProjectSelection() { }

        public event SelectionEventHandler ObjectAdded;
        public event SelectionEventHandler ObjectRemoved;

        public int Count => items.Count;

        /// <summary>The selected object when exactly one is selected, else null.</summary>
        public object SingleSelectedObject => items.Count == 1 ? items[0] : null;

        public void Add(object item)
        {
            if (item == null || items.Contains(item))
                return;
            items.Add(item);
            ObjectAdded?.Invoke(this, new SelectionEventArgs(item));
        }

        public void AddRange(IEnumerable<object> objects)
        {
            foreach (object item in objects.ToArray())
                Add(item);
        }

        public void Clear()
        {
            foreach (object item in items.ToArray())
            {
                items.Remove(item);
                ObjectRemoved?.Invoke(this, new SelectionEventArgs(item));
            }
        }

        public object[] ToArray() => items.ToArray();

        /// <summary>The distinct types of the selected objects.</summary>
        public Type[] GetTypes() => items.Select(i => i.GetType()).Distinct().ToArray();

        public IEnumerator<object> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}
