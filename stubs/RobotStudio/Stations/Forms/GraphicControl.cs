// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations.Forms), written from the add-in's calls.

namespace ABB.Robotics.RobotStudio.Stations.Forms
{
    /// <summary>The host's graphics views. The stand-in has none, and draws nothing.</summary>
    public static class GraphicControl
    {
        /// <summary>Redraws every graphics view: there is none to redraw.</summary>
        public static void UpdateAll()
        {
        }
    }
}
