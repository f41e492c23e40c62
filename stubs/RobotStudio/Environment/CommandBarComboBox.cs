// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Environment), written from the add-in's calls.
using System;
using System.Collections.ObjectModel;

namespace ABB.Robotics.RobotStudio.Environment
{
    public class CommandBarComboBoxItem
    {
        public CommandBarComboBoxItem(string text, object tag)
        {
            Text = text;
            Tag = tag;
        }

        public string Text { get; }
        public object Tag { get; }

        public override string ToString() => Text;
    }

    /// <summary>The items of a combo box; removing items clears the box's selection.</summary>
    public class CommandBarComboBoxItemCollection : Collection<CommandBarComboBoxItem>
    {
        private readonly CommandBarComboBox owner;

        internal CommandBarComboBoxItemCollection(CommandBarComboBox owner)
        {
            this.owner = owner;
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            owner.SelectedIndex = -1;
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            owner.SelectedIndex = -1;
        }
    }

    /// <summary>A drop-down list of the host's status bar (such as the active task, work object, tool).</summary>
    public class CommandBarComboBox : CommandBarControl
    {
        private int selectedIndex = -1;

        internal CommandBarComboBox(string id) : base(id, id)
        {
            Items = new CommandBarComboBoxItemCollection(this);
        }

        public CommandBarComboBoxItemCollection Items { get; }

        /// <summary>The index of the shown item, -1 for none. Setting it raises no event.</summary>
        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                if (value < -1 || value >= Items.Count)
                    throw new ArgumentOutOfRangeException(nameof(value));
                selectedIndex = value;
            }
        }

        public CommandBarComboBoxItem SelectedItem => selectedIndex >= 0 ? Items[selectedIndex] : null;

        /// <summary>Raised when the user opens the list (the handlers fill <see cref="Items"/>).</summary>
        public event EventHandler DropDown;

        /// <summary>Raised when the user chooses an item.</summary>
        public event EventHandler SelectionChanged;

        /// <summary>Host's side: opens the list: raises <see cref="DropDown"/> and gives the items.</summary>
        public CommandBarComboBoxItemCollection ShowDropDown()
        {
            DropDown?.Invoke(this, EventArgs.Empty);
            return Items;
        }

        /// <summary>Host's side: the user chooses the item at <paramref name="index"/>: raises <see cref="SelectionChanged"/>.</summary>
        public void Choose(int index)
        {
            SelectedIndex = index;
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
