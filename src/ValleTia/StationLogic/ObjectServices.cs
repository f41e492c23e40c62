using ABB.Robotics.RobotStudio;

namespace ValleTia.StationLogic
{
    public static class ObjectServices
    {
        /// <summary>
        /// The nearest parent of the object (or the object itself) of type T; null if none.
        /// </summary>
        public static T GetParentOfType<T>(ProjectObject projectObject) where T : ProjectObject
        {
            for (ProjectObject o = projectObject; o != null; o = o.Parent)
            {
                if (o is T found)
                    return found;
            }
            return null;
        }
    }
}
