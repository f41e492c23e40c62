// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Environment), written from the add-in's calls.
using System;
using System.Threading.Tasks;

namespace ABB.Robotics.RobotStudio.Environment
{
    public delegate void ExecuteCommandEventHandler(object sender, ExecuteCommandEventArgs e);

    public delegate void UpdateCommandUIEventHandler(object sender, UpdateCommandUIEventArgs e);

    public class ExecuteCommandEventArgs : EventArgs
    {
        internal ExecuteCommandEventArgs(string id)
        {
            Id = id;
        }

        public string Id { get; }

        /// <summary>Set by a handler that goes on working after it returns; the host waits for it.</summary>
        public Task CompletionTask { get; set; }
    }

    /// <summary>The state of a button, as its handlers set it before the host shows it.</summary>
    public class UpdateCommandUIEventArgs : EventArgs
    {
        internal UpdateCommandUIEventArgs(string id, bool enabled, bool isChecked)
        {
            Id = id;
            Enabled = enabled;
            Checked = isChecked;
        }

        public string Id { get; }
        public bool Enabled { get; set; }
        public bool Checked { get; set; }
    }

    /// <summary>A button of the host's ribbon or menus.</summary>
    public class CommandBarButton : CommandBarControl
    {
        public CommandBarButton(string id, string caption) : base(id, caption) { }

        /// <summary>The host's button with this ID (made the first time, with the ID as caption).</summary>
        public static CommandBarButton FromID(string id) => FromID(id, () => new CommandBarButton(id, id));

        /// <summary>The state of the button when no handler changes it.</summary>
        public bool DefaultEnabled { get; set; }
        public bool DefaultChecked { get; set; }

        public event ExecuteCommandEventHandler ExecuteCommand;
        public event UpdateCommandUIEventHandler UpdateCommandUI;

        /// <summary>
        /// Host's side: asks the button's state, as the host does before showing it: raises
        /// <see cref="UpdateCommandUI"/> with the defaults and returns what the handlers set.
        /// </summary>
        public UpdateCommandUIEventArgs UpdateState()
        {
            var args = new UpdateCommandUIEventArgs(Id, DefaultEnabled, DefaultChecked);
            UpdateCommandUI?.Invoke(this, args);
            return args;
        }

        /// <summary>
        /// Host's side: presses the button. Its state is asked first (<see cref="UpdateState"/>); a disabled
        /// button does nothing and gives false. Otherwise raises <see cref="ExecuteCommand"/> inside an undo
        /// step named by the caption, and waits for the <see cref="ExecuteCommandEventArgs.CompletionTask"/>
        /// that a handler may set before ending the step. The task goes on on the caller's synchronization
        /// context: a host on a UI thread pumps messages until it ends, rather than blocking on it.
        /// </summary>
        public async Task<bool> Execute()
        {
            if (!UpdateState().Enabled)
                return false;
            object step = Project.UndoContext.BeginCommandStep(Caption);
            try
            {
                var args = new ExecuteCommandEventArgs(Id);
                ExecuteCommand?.Invoke(this, args);
                if (args.CompletionTask != null)
                    await args.CompletionTask;
            }
            finally
            {
                Project.UndoContext.EndCommandStep(step);
            }
            return true;
        }
    }
}
