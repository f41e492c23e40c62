// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Environment), written from the add-in's calls.
using System;

namespace ABB.Robotics.RobotStudio.Environment
{
    /// <summary>When a popup menu can be opened.</summary>
    public enum CommandBarPopupEnableMode
    {
        /// <summary>When it has controls.</summary>
        Auto,
        Always,
    }

    /// <summary>A menu; its handlers fill <see cref="Controls"/> when it opens (<see cref="UpdateContent"/>).</summary>
    public class CommandBarPopup : CommandBarControl
    {
        public CommandBarPopup(string id) : this(id, id) { }

        public CommandBarPopup(string id, string caption) : base(id, caption) { }

        /// <summary>The host's popup with this ID (made the first time, with the ID as caption).</summary>
        public static CommandBarPopup FromID(string id) => FromID(id, () => new CommandBarPopup(id));

        public CommandBarControlCollection Controls { get; } = new CommandBarControlCollection();

        public CommandBarPopupEnableMode Enabled { get; set; }

        public event EventHandler UpdateContent;

        /// <summary>Host's side: opens the menu: raises <see cref="UpdateContent"/> and gives the controls it shows.</summary>
        public CommandBarControlCollection Open()
        {
            UpdateContent?.Invoke(this, EventArgs.Empty);
            return Controls;
        }
    }
}
