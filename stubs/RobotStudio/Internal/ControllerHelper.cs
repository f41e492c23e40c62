// Stand-in of the RobotStudio host's API (RobotStudio.API.Internal), written from the add-in's calls.
using System;
using System.Linq;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;

namespace RobotStudio.API.Internal
{
    public static class ControllerHelper
    {
        /// <summary>The station's own tasks (its controllers' tasks are in <see cref="RsIrc5Controller.Tasks"/>).</summary>
        public static ProjectObject[] GetTasksFromStation(Station station)
            => station == null ? new ProjectObject[0] : station.Tasks.Cast<ProjectObject>().ToArray();

        /// <summary>
        /// The names, in the order declared, of the task's data of a RAPID type (such as "tooldata") that a
        /// routine of the module sees: the global data and the module's local data. Without a module, the data of
        /// every module; without <paramref name="includeLocal"/>, global data only.
        /// </summary>
        /// <param name="routineName">The routine; the stand-in's tasks have no routine data.</param>
        public static string[] GetDataNamesByDataType(RsTask task, string moduleName, string routineName, string dataType, bool includeLocal)
        {
            if (task == null || string.IsNullOrEmpty(dataType))
                return new string[0];
            return task.DataDeclarations
                .Where(d => string.Equals(d.DataType, dataType, StringComparison.OrdinalIgnoreCase))
                .Where(d => !d.Local || (includeLocal && (string.IsNullOrEmpty(moduleName)
                    || string.Equals(d.ModuleName, moduleName, StringComparison.OrdinalIgnoreCase))))
                .Select(d => d.Name)
                .ToArray();
        }

        /// <summary>The arm plane of a seven-axis robot. The stand-in robot has six axes and no arm plane: false.</summary>
        public static bool GetArmPlaneInfo(Mechanism mechanism, out Matrix4 armBase, out Matrix4 armPlane,
            out double armAngle, out double tcpDistance, out int angleFlag)
        {
            armBase = Matrix4.Identity;
            armPlane = Matrix4.Identity;
            armAngle = 0;
            tcpDistance = 0;
            angleFlag = 0;
            return false;
        }

        /// <summary>
        /// Hands the mechanism's joint values to its controller. The stand-in's virtual controller reads them
        /// from the mechanism, so this announces them as a change of the mechanism.
        /// </summary>
        public static System.Threading.Tasks.Task CommitJointValues(Mechanism mechanism)
        {
            if (mechanism == null)
                throw new ArgumentNullException(nameof(mechanism));
            mechanism.OnChanged();
            return System.Threading.Tasks.Task.CompletedTask;
        }
    }
}
