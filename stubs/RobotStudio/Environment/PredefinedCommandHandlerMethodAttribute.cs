// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Environment), written from the add-in's calls.
using System;

namespace ABB.Robotics.RobotStudio.Environment
{
    /// <summary>Marks a method that registers handlers of the host's predefined commands.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PredefinedCommandHandlerMethodAttribute : Attribute
    {
    }
}
