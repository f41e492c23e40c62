// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Environment), written from the add-in's calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ABB.Robotics.RobotStudio.Environment
{
    /// <summary>The host's user interface: its controls by ID, windows, status bar and idle time.</summary>
    public static class UIEnvironment
    {
        /// <summary>
        /// Every control of the host with an ID; the status bar's combo boxes of the active task,
        /// work object and tool are there from the start.
        /// </summary>
        public static CommandBarControlCollection CommandBarControls { get; } = new CommandBarControlCollection
        {
            new CommandBarComboBox("ActiveTaskCombo"),
            new CommandBarComboBox("ActiveWorkObjectCombo"),
            new CommandBarComboBox("ActiveToolCombo"),
        };

        /// <summary>The owner of the dialogs; set by the host (null shows them without an owner).</summary>
        public static IWin32Window MainWindow { get; set; }

        /// <summary>The host's windows; the element browser is there from the start.</summary>
        public static WindowCollection Windows { get; } = new WindowCollection { new Window("ElementBrowser") };

        public static StatusBar StatusBar { get; } = new StatusBar();

        /// <summary>Raised when the host has nothing else to do.</summary>
        public static event EventHandler Idle;

        /// <summary>Host's side: the host is idle: raises <see cref="Idle"/>.</summary>
        public static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);

        /// <summary>Shows a notification above the graphics: the stand-in has no graphics to show it on.</summary>
        public static void ShowNotificationArea(Image image, string text, CommandBarPopup menu, string commandId, DocumentWindow window)
        {
        }

        /// <summary>Hides the notification above the graphics.</summary>
        public static void HideNotificationArea()
        {
        }
    }

    /// <summary>A window of the host.</summary>
    public class Window
    {
        public Window(string id)
        {
            Id = id;
        }

        public string Id { get; }

        /// <summary>The window that has the focus.</summary>
        public static Window ActiveWindow { get; set; }

        public override string ToString() => Id;
    }

    /// <summary>A window of the host's document area (such as a graphics view).</summary>
    public class DocumentWindow : Window
    {
        public DocumentWindow(string id) : base(id) { }
    }

    public class WindowCollection : Collection<Window>
    {
        /// <summary>The window with this ID, or null.</summary>
        public Window this[string id] => this.FirstOrDefault(w => w.Id == id);
    }

    /// <summary>The host's status bar.</summary>
    public class StatusBar
    {
        internal StatusBar() { }

        public Collection<StatusBarPane> Panes { get; } = new Collection<StatusBarPane>();
    }

    /// <summary>A pane of the status bar holding a control.</summary>
    public class StatusBarPane
    {
        public StatusBarPane(Control control)
        {
            Control = control;
        }

        public Control Control { get; }

        /// <summary>True when the pane takes the width that its control asks.</summary>
        public bool AutoSize { get; set; }

        /// <summary>Whether the pane shows on the ribbon tabs without their own setting.</summary>
        public bool DefaultTabVisibility { get; set; } = true;

        public Point ControlOffset { get; set; }

        /// <summary>Whether the pane shows while this ribbon tab is open: the stand-in has no ribbon tabs.</summary>
        public void SetTabVisibility(string tab, bool visible)
        {
        }
    }

    /// <summary>The host's images.</summary>
    public static class Images
    {
        private static Image information;

        /// <summary>The "information" icon (a blank 16x16 placeholder).</summary>
        public static Image Information => information ?? (information = new Bitmap(16, 16));
    }
}
