// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio), written from the add-in's calls.
using System;

namespace ABB.Robotics.RobotStudio
{
    /// <summary>A document of the host; the station is one. The open one is <see cref="ActiveProject"/>.</summary>
    public class Project : ProjectObject
    {
        private static Project activeProject;

        public static event EventHandler ActiveProjectChanged;

        public static Project ActiveProject
        {
            get => activeProject;
            set
            {
                activeProject = value;
                ActiveProjectChanged?.Invoke(null, EventArgs.Empty);
            }
        }

        public static UndoContext UndoContext { get; } = new UndoContext();
    }
}
