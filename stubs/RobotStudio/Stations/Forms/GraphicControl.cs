// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations.Forms), written from the add-in's calls.

namespace ABB.Robotics.RobotStudio.Stations.Forms
{
    /// <summary>The host's graphics views. The stand-in draws nothing; it counts the redraws asked.</summary>
    public static class GraphicControl
    {
        /// <summary>How many times the views were asked to redraw.</summary>
        public static int UpdateCount { get; private set; }

        /// <summary>Redraws every graphics view.</summary>
        public static void UpdateAll() => UpdateCount++;
    }
}
