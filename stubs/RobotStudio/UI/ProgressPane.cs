// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.UI), written from the add-in's calls.
using System.Threading.Tasks;

namespace ABB.Robotics.RobotStudio.UI
{
    /// <summary>The progress bar of the host's status bar.</summary>
    public static class ProgressPane
    {
        /// <summary>Shows the progress bar; the stand-in shows none.</summary>
        public static Task SetupProgressBar(string caption, bool indeterminate)
        {
            return Task.CompletedTask;
        }

        /// <summary>Removes the progress bar; the stand-in shows none.</summary>
        public static Task RemoveProgressBar()
        {
            return Task.CompletedTask;
        }
    }
}
