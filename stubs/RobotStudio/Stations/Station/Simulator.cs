// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.

namespace ABB.Robotics.RobotStudio.Stations
{
    public enum SimulationState
    {
        Stopped,
        Running,
        Paused,
    }

    /// <summary>The station's simulation; the stand-in only keeps its state, which the host sets.</summary>
    public static class Simulator
    {
        public static SimulationState State { get; set; } = SimulationState.Stopped;
    }
}
