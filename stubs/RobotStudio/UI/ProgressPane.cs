// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.UI), written from the add-in's calls.
using System.Threading.Tasks;

namespace ABB.Robotics.RobotStudio.UI
{
    /// <summary>The progress bar of the host's status bar.</summary>
    public static class ProgressPane
    {
        /// <summary>The caption of the progress bar shown (null when none is shown).</summary>
        public static string Caption { get; private set; }

        /// <summary>True when the bar shows activity rather than a fraction done.</summary>
        public static bool Indeterminate { get; private set; }

        public static Task SetupProgressBar(string caption, bool indeterminate)
        {
            Caption = caption;
            Indeterminate = indeterminate;
            return Task.CompletedTask;
        }

        public static Task RemoveProgressBar()
        {
            Caption = null;
            Indeterminate = false;
            return Task.CompletedTask;
        }
    }
}
