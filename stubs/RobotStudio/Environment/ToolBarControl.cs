// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Environment), written from the add-in's calls.
using System.Windows.Forms;

namespace ABB.Robotics.RobotStudio.Environment
{
    /// <summary>A WinForms control showing a row of command bar controls (<see cref="CommandBar"/>).</summary>
    public class ToolBarControl : Control
    {
        public CommandBar CommandBar { get; } = new CommandBar();

        /// <summary>Whether the background is drawn with a gradient.</summary>
        public bool GradientBackground { get; set; } = true;

        /// <summary>The width that shows every control's caption.</summary>
        public int PreferredWidth
        {
            get
            {
                int width = Padding.Horizontal;
                foreach (CommandBarControl control in CommandBar.Controls)
                    width += TextRenderer.MeasureText(control.Caption ?? string.Empty, Font).Width + 8;
                return width;
            }
        }
    }
}
