// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using System;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>A path of a task: a RAPID procedure of a module, a list of instructions.</summary>
    public class RsPathProcedure : ProjectObject
    {
        private string moduleName = RsDataDeclaration.DefaultModuleName;

        public RsPathProcedure(string name)
        {
            Name = name;
            Instructions = new RsInstructionCollection(this);
        }

        /// <summary>The module the procedure is in.</summary>
        public string ModuleName
        {
            get => moduleName;
            set { Changing(); moduleName = value; OnChanged(); }
        }

        public RsInstructionCollection Instructions { get; private set; }

        /// <summary>A copy with copies of the instructions.</summary>
        public override ProjectObject Copy()
        {
            RsPathProcedure copy = (RsPathProcedure)base.Copy();
            copy.Instructions = new RsInstructionCollection(copy);
            RapidCollections.CopyItems(Instructions, copy.Instructions);
            return copy;
        }
    }

    /// <summary>The instructions of a path, in order.</summary>
    public class RsInstructionCollection : ProjectObjectCollection<RsInstruction>
    {
        public RsInstructionCollection(ProjectObject owner) : base(owner) { }

        /// <summary>Inserts the instruction after <paramref name="after"/>; first when <paramref name="after"/> is null.</summary>
        public void Add(RsInstruction instruction, RsInstruction after) => RapidCollections.InsertAfter(this, instruction, after);
    }

    /// <summary>The paths of a task.</summary>
    public class RsPathProcedureCollection : ProjectObjectCollection<RsPathProcedure>
    {
        public RsPathProcedureCollection(ProjectObject owner) : base(owner) { }
    }

    /// <summary>The targets of a task.</summary>
    public class RsTargetCollection : ProjectObjectCollection<RsTarget>
    {
        public RsTargetCollection(ProjectObject owner) : base(owner) { }

        /// <summary>Inserts the target after <paramref name="after"/>; first when <paramref name="after"/> is null.</summary>
        public void Add(RsTarget target, RsTarget after) => RapidCollections.InsertAfter(this, target, after);
    }

    /// <summary>Helpers for the RAPID objects' collections.</summary>
    internal static class RapidCollections
    {
        /// <summary>Inserts the item after <paramref name="after"/>, or first when it is null.</summary>
        internal static void InsertAfter<T>(ProjectObjectCollection<T> collection, T item, T after) where T : ProjectObject
        {
            int index = 0;
            if (after != null)
            {
                index = collection.IndexOf(after);
                if (index < 0)
                    throw new ArgumentException($"{after.Name} is not in the collection.", nameof(after));
                index++;
            }
            collection.Insert(index, item);
        }

        /// <summary>Adds a copy of each item of <paramref name="from"/> to <paramref name="to"/>.</summary>
        internal static void CopyItems<T>(ProjectObjectCollection<T> from, ProjectObjectCollection<T> to) where T : ProjectObject
        {
            foreach (T item in from)
                to.Add((T)item.Copy());
        }
    }
}
