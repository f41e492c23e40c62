// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Environment), written from the add-in's calls.
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace ABB.Robotics.RobotStudio.Environment
{
    /// <summary>Base of the controls of the host's ribbon, menus and status bar.</summary>
    public abstract class CommandBarControl
    {
        protected CommandBarControl(string id, string caption)
        {
            Id = id;
            Caption = caption;
        }

        /// <summary>The control's command ID (null for controls made by the add-in without one).</summary>
        public string Id { get; }

        public string Caption { get; set; }
        public string HelpText { get; set; }
        public object Tag { get; set; }

        public override string ToString() => Caption ?? Id ?? GetType().Name;

        /// <summary>The control registered with this ID; made by <paramref name="create"/> the first time.</summary>
        internal static T FromID<T>(string id, Func<T> create) where T : CommandBarControl
        {
            if (id == null)
                throw new ArgumentNullException(nameof(id));
            CommandBarControl control = UIEnvironment.CommandBarControls[id];
            if (control == null)
            {
                control = create();
                UIEnvironment.CommandBarControls.Add(control);
            }
            if (!(control is T typed))
                throw new InvalidOperationException($"The control '{id}' is a {control.GetType().Name}, not a {typeof(T).Name}.");
            return typed;
        }
    }

    /// <summary>A list of command bar controls; <c>this[id]</c> finds one by its ID.</summary>
    public class CommandBarControlCollection : Collection<CommandBarControl>
    {
        /// <summary>The control with this ID, or null.</summary>
        public CommandBarControl this[string id] => this.FirstOrDefault(c => c.Id == id);

        /// <summary>Adds the host's control with this ID (a button when the host has no such control yet).</summary>
        public void Add(string id)
        {
            CommandBarControl control = UIEnvironment.CommandBarControls[id] ?? CommandBarButton.FromID(id);
            if (!Contains(control))
                Add(control);
        }
    }

    /// <summary>A line between groups of controls.</summary>
    public class CommandBarSeparator : CommandBarControl
    {
        public CommandBarSeparator() : base(null, null) { }

        public override string ToString() => "----";
    }

    /// <summary>A caption that cannot be clicked, heading the controls below it.</summary>
    public class CommandBarHeader : CommandBarControl
    {
        public CommandBarHeader(string caption) : base(null, caption) { }
    }

    /// <summary>The row of controls of a <see cref="ToolBarControl"/>.</summary>
    public class CommandBar
    {
        internal CommandBar() { }

        public CommandBarControlCollection Controls { get; } = new CommandBarControlCollection();
    }
}
