// Stand-in of the RobotStudio host's API (RobotStudio.API.Internal), written from the add-in's calls.
using System.Linq;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio.Stations;

namespace RobotStudio.API.Internal
{
    public static class MechanismHelper
    {
        /// <summary>The mechanical unit, of one of the station's controllers, that drives the robot; null if none does.</summary>
        public static RsMechanicalUnit GetMechanicalUnitForRobot(Mechanism robot)
        {
            if (robot == null || !(robot.ContainingProject is Station station))
                return null;
            return station.Irc5Controllers.SelectMany(c => c.FindMechanicalUnitsByMechanism(robot)).FirstOrDefault();
        }
    }

    /// <summary>The host's internal services.</summary>
    public static class ApiServices
    {
        public static ControllerService Controller { get; } = new ControllerService();
    }

    /// <summary>What the host asks of a controller about its mechanical units.</summary>
    public sealed class ControllerService
    {
        internal ControllerService() { }

        /// <summary>
        /// The world pose of the unit's calibration position, the frame its axes are measured from
        /// (the robot's base frame). False when there is no unit or no mechanism.
        /// </summary>
        public bool GetCurrentMechUnitCalibPosition(RsMechanicalUnit unit, out Matrix4 calibPosition)
        {
            if (unit?.Mechanism == null)
            {
                calibPosition = Matrix4.Identity;
                return false;
            }
            calibPosition = unit.Mechanism.Transform.GlobalMatrix;
            return true;
        }
    }
}
