using System;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;

namespace ValleTia.StationLogic
{
    public static class WorkObjectServices
    {
        /// <summary>
        /// Lists the work objects of the station's tasks that pass the filter as items of the command group,
        /// each tagged with its work object.
        /// </summary>
        /// <param name="checkedWorkObject">The work object to show checked, or null</param>
        public static void DisplayWorkObjectCommandGroup(DisplayCommandGroupEventArgs e, Func<RsWorkObject, bool> filter, RsWorkObject checkedWorkObject)
        {
            Station station = Station.ActiveStation;
            if (station == null)
                return;

            foreach (RsTask task in station.GetTasksFromStationAndControllers(true))
            {
                foreach (RsWorkObject wobj in task.FindDataDeclarationsByType(typeof(RsWorkObject)))
                {
                    if (filter == null || filter(wobj))
                        e.AddItem(MoveElementServices.GetFullTaskDisplayName(task) + "/" + wobj.Name, wobj, wobj == checkedWorkObject);
                }
            }
        }
    }
}
