// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio), written from the add-in's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ABB.Robotics.RobotStudio
{
    public delegate void ProjectObjectChangedEventHandler(object sender, ProjectObjectChangedEventArgs e);

    public class ProjectObjectChangedEventArgs : EventArgs
    {
        public ProjectObjectChangedEventArgs(ProjectObject changedObject, ProjectObjectChangeType changeType = ProjectObjectChangeType.Attribute)
        {
            ChangedObject = changedObject;
            ChangeType = changeType;
        }

        public ProjectObject ChangedObject { get; }
        public ProjectObjectChangeType ChangeType { get; }
    }

    /// <summary>Base of every object of a station: a name, a parent, and change notification.</summary>
    public abstract class ProjectObject
    {
        private string name;

        /// <summary>Raised for every change of any object (property, or a collection that it owns).</summary>
        public static event ProjectObjectChangedEventHandler ProjectObjectChanged;

        protected ProjectObject() { }

        public virtual string Name
        {
            get => name;
            set { Changing(); name = value; OnChanged(); }
        }

        public virtual string DisplayName => Name;

        /// <summary>The type's name as shown to the user: "RsWorkObject" shows as "WorkObject".</summary>
        public virtual string TypeDisplayName
        {
            get
            {
                string n = GetType().Name;
                return n.StartsWith("Rs") ? n.Substring(2) : n;
            }
        }

        public ProjectObject Parent { get; internal set; }

        /// <summary>The project (station) that holds this object, through the parent chain.</summary>
        public Project ContainingProject
        {
            get
            {
                for (ProjectObject o = this; o != null; o = o.Parent)
                    if (o is Project p)
                        return p;
                return null;
            }
        }

        /// <summary>A copy without a parent. Derived classes copy what they own.</summary>
        public virtual ProjectObject Copy()
        {
            ProjectObject copy = (ProjectObject)MemberwiseClone();
            copy.Parent = null;
            return copy;
        }

        /// <summary>Called before this object changes: an open undo step keeps what it was.</summary>
        protected internal void Changing() => Project.UndoContext.Changing(this);

        /// <summary>Raises <see cref="ProjectObjectChanged"/> for this object.</summary>
        protected internal void OnChanged(ProjectObjectChangeType changeType = ProjectObjectChangeType.Attribute)
        {
            ProjectObjectChanged?.Invoke(this, new ProjectObjectChangedEventArgs(this, changeType));
        }

        public override string ToString() => DisplayName ?? GetType().Name;
    }

    /// <summary>
    /// A list of project objects owned by another: adding sets the parent, removing clears it,
    /// and every change is raised as a change of the owner. Names are looked up case-insensitively.
    /// </summary>
    public class ProjectObjectCollection<T> : IList<T>, IList where T : ProjectObject
    {
        private readonly List<T> items = new List<T>();

        public ProjectObjectCollection(ProjectObject owner) { Owner = owner; }

        public ProjectObject Owner { get; }

        public int Count => items.Count;
        public bool IsReadOnly => false;

        public T this[int index]
        {
            get => items[index];
            set { Changing(); Detach(items[index]); Attach(value); items[index] = value; Changed(); }
        }

        /// <summary>The item with this name, or null.</summary>
        public T this[string name] => items.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));

        public bool Contains(string name) => this[name] != null;

        public virtual void Add(T item) => Insert(items.Count, item);

        public virtual void Insert(int index, T item)
        {
            Changing();
            Attach(item);
            items.Insert(index, item);
            Changed();
        }

        public virtual bool Remove(T item)
        {
            if (!items.Contains(item))
                return false;
            Changing();
            items.Remove(item);
            Detach(item);
            Changed();
            return true;
        }

        public void RemoveAt(int index) => Remove(items[index]);

        public void Clear()
        {
            foreach (T item in items.ToArray())
                Remove(item);
        }

        public bool Contains(T item) => items.Contains(item);
        public int IndexOf(T item) => items.IndexOf(item);
        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public T[] ToArray() => items.ToArray();
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

        private void Attach(T item)
        {
            if (item.Parent != null && item.Parent != Owner)
                throw new InvalidOperationException($"{item.Name} already belongs to {item.Parent.Name}");
            item.Changing();
            item.Parent = Owner;
        }

        private void Detach(T item)
        {
            item.Changing();
            if (item.Parent == Owner)
                item.Parent = null;
            item.OnChanged(ProjectObjectChangeType.Deleted);
        }

        /// <summary>Called before the items change: an open undo step keeps what they were.</summary>
        private void Changing()
        {
            T[] before = items.ToArray();
            Project.UndoContext.Changing(() => { items.Clear(); items.AddRange(before); });
        }

        private void Changed() => Owner?.OnChanged(ProjectObjectChangeType.ChildModified);

        // Non-generic IList, for callers that treat the collection as an IList.
        object IList.this[int index] { get => items[index]; set => this[index] = (T)value; }
        bool IList.IsFixedSize => false;
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => items;
        int IList.Add(object value) { Add((T)value); return items.Count - 1; }
        bool IList.Contains(object value) => value is T t && Contains(t);
        int IList.IndexOf(object value) => value is T t ? IndexOf(t) : -1;
        void IList.Insert(int index, object value) => Insert(index, (T)value);
        void IList.Remove(object value) { if (value is T t) Remove(t); }
        void ICollection.CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
    }
}
