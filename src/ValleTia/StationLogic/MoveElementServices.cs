using System.Collections.Generic;
using System.Linq;
using ABB.Robotics.RobotStudio.Stations;

namespace ValleTia.StationLogic
{
    /// <summary>
    /// Services for the commands that copy and move elements between tasks.
    /// </summary>
    public static class MoveElementServices
    {
        /// <summary>
        /// The tasks of the station (its default task first) and of its controllers.
        /// </summary>
        /// <param name="includeStationTasks">False to leave out the station's own tasks</param>
        public static List<RsTask> GetTasksFromStationAndControllers(this Station station, bool includeStationTasks)
        {
            IEnumerable<RsTask> controllerTasks = station.Irc5Controllers.SelectMany(c => c.Tasks);
            return includeStationTasks ? station.Tasks.Concat(controllerTasks).ToList() : controllerTasks.ToList();
        }

        /// <summary>
        /// The task's name, preceded by its controller's name for a controller's task.
        /// </summary>
        public static string GetFullTaskDisplayName(RsTask task)
        {
            return task.Parent is RsIrc5Controller controller ? controller.Name + "/" + task.Name : task.Name;
        }

        /// <summary>
        /// True when both tasks have no mechanism, or mechanisms of the same model.
        /// </summary>
        public static bool CheckIfSameMechanismModel(RsTask task1, RsTask task2)
        {
            return task1.Mechanism?.ModelName == task2.Mechanism?.ModelName;
        }
    }
}
