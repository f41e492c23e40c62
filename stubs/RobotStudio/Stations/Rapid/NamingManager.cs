// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>RAPID-style names for new objects (Target_10, Path_10, Workobject_1 ...), unique in a scope.</summary>
    public static class NamingManager
    {
        /// <summary>The base of new names of the type: "Target", "Path", "Workobject", "Tooldata", "JointTarget" ...</summary>
        public static string GetDefaultNameForType(Type type)
        {
            if (type == typeof(RsTarget) || type == typeof(RsRobTarget))
                return "Target";
            if (type == typeof(RsPathProcedure))
                return "Path";
            if (type == typeof(RsWorkObject))
                return "Workobject";
            if (type == typeof(RsToolData))
                return "Tooldata";
            if (type == typeof(RsJointTarget))
                return "JointTarget";
            string name = type.Name;
            return name.StartsWith("Rs") ? name.Substring(2) : name;
        }

        /// <summary>The first of Base_1, Base_2 ... (Base the type's default name) that no RAPID object of the scope has.</summary>
        public static string GetUniqueNameForType(Type type, ProjectObject scope)
            => Unique(GetDefaultNameForType(type) + "_", 1, scope);

        /// <summary>
        /// A name like <paramref name="baseName"/> that no RAPID object of the scope has: its trailing number
        /// counted up (Target_10 gives Target_11), or _1, _2 ... added when it has none.
        /// </summary>
        public static string GetUniqueNameFromBaseName(string baseName, Type type, ProjectObject scope)
        {
            if (string.IsNullOrEmpty(baseName))
                return GetUniqueNameForType(type, scope);
            string stem = baseName.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
            if (stem.Length == baseName.Length)
                return Unique(baseName + "_", 1, scope);
            if (stem.Length == 0)
                stem = GetDefaultNameForType(type) + "_";
            int.TryParse(baseName.Substring(stem.Length), NumberStyles.None, CultureInfo.InvariantCulture, out int number);
            return Unique(stem, number + 1, scope);
        }

        /// <summary>stem + n for the first n from <paramref name="first"/> that is free in the scope.</summary>
        private static string Unique(string stem, int first, ProjectObject scope)
        {
            List<RsTask> tasks = TasksOf(scope);
            for (int n = System.Math.Max(first, 0); ; n++)
            {
                string number = n.ToString(CultureInfo.InvariantCulture);
                string candidate = stem.Length + number.Length > 32 ? stem.Substring(0, 32 - number.Length) + number : stem + number;
                if (!tasks.Any(t => t.IsNameUsed(candidate)))
                    return candidate;
            }
        }

        /// <summary>The tasks whose names a scope holds: a task; a controller's tasks; a station's own and its controllers' tasks.</summary>
        private static List<RsTask> TasksOf(ProjectObject scope)
        {
            switch (scope)
            {
                case RsTask task:
                    return new List<RsTask> { task };
                case RsIrc5Controller controller:
                    return controller.Tasks.ToList();
                case Station station:
                    return station.Tasks.Concat(station.Irc5Controllers.SelectMany(c => c.Tasks)).ToList();
                default:
                    return new List<RsTask>();
            }
        }
    }
}
