// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Environment), written from the add-in's calls.
using System;
using System.Collections.Generic;

namespace ABB.Robotics.RobotStudio.Environment
{
    public delegate void DisplayCommandGroupEventHandler(object sender, DisplayCommandGroupEventArgs e);

    public delegate void CommandGroupExecuteCommandEventHandler(object sender, CommandGroupExecuteCommandEventArgs e);

    /// <summary>One entry of a button group's list.</summary>
    public class CommandGroupItem
    {
        internal CommandGroupItem(string caption, object tag, bool isChecked)
        {
            Caption = caption;
            Tag = tag;
            Checked = isChecked;
        }

        public string Caption { get; }
        public object Tag { get; }
        public bool Checked { get; }

        public override string ToString() => Checked ? Caption + " (checked)" : Caption;
    }

    /// <summary>Raised when a button group opens: the handlers add its entries.</summary>
    public class DisplayCommandGroupEventArgs : EventArgs
    {
        internal List<CommandGroupItem> Items { get; } = new List<CommandGroupItem>();

        public void AddItem(string caption, object tag) => AddItem(caption, tag, false);

        public void AddItem(string caption, object tag, bool isChecked)
        {
            Items.Add(new CommandGroupItem(caption, tag, isChecked));
        }
    }

    /// <summary>Raised when an entry of a button group is chosen; <see cref="Tag"/> is the entry's tag.</summary>
    public class CommandGroupExecuteCommandEventArgs : EventArgs
    {
        internal CommandGroupExecuteCommandEventArgs(object tag)
        {
            Tag = tag;
        }

        public object Tag { get; }
    }

    /// <summary>A menu entry that opens a list made by the add-in when shown (such as the tasks to copy to).</summary>
    public class CommandBarButtonGroup : CommandBarControl
    {
        private CommandBarButtonGroup(string id) : base(id, id) { }

        /// <summary>The host's button group with this ID (made the first time, with the ID as caption).</summary>
        public static CommandBarButtonGroup FromID(string id) => FromID(id, () => new CommandBarButtonGroup(id));

        public event DisplayCommandGroupEventHandler DisplayCommandGroup;
        public event CommandGroupExecuteCommandEventHandler ExecuteCommand;

        /// <summary>Host's side: opens the group: raises <see cref="DisplayCommandGroup"/> and gives the entries added.</summary>
        public IList<CommandGroupItem> Display()
        {
            var args = new DisplayCommandGroupEventArgs();
            DisplayCommandGroup?.Invoke(this, args);
            return args.Items.AsReadOnly();
        }

        /// <summary>
        /// Host's side: chooses the entry with this tag: raises <see cref="ExecuteCommand"/> inside an undo
        /// step named by the caption.
        /// </summary>
        public void Execute(object tag)
        {
            object step = Project.UndoContext.BeginCommandStep(Caption);
            try
            {
                ExecuteCommand?.Invoke(this, new CommandGroupExecuteCommandEventArgs(tag));
            }
            finally
            {
                Project.UndoContext.EndCommandStep(step);
            }
        }
    }
}
