// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>What kind of point an instruction parameter takes: a robtarget, a jointtarget, or neither.</summary>
    public enum RsPointType
    {
        None,
        Cartesian,
        Joint,
        In = Cartesian,
        InOut = Joint,
    }

    /// <summary>The motion of a move instruction (MoveJ, MoveL, MoveC); CurrentConfigured is the process template's active one.</summary>
    public enum MotionType
    {
        Joint,
        Linear,
        Circular,
        CurrentConfigured,
    }

    /// <summary>
    /// How far a robtarget's configuration is known. Defined, Standard and Current are greater than None;
    /// Undefined and Original are not.
    /// </summary>
    public enum ConfigurationStatus
    {
        Original = -2,
        Undefined = -1,
        None = 0,
        Defined = 1,
        Standard = 2,
        Current = 3,
    }
}
