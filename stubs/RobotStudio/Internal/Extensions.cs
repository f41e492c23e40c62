// Stand-in of the RobotStudio host's API (RobotStudio.API.Internal), written from the add-in's calls.
using System;
using System.Collections.Generic;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;

namespace RobotStudio.API.Internal
{
    /// <summary>An object of the station with a pose of its own to show (a joint target: the robot's flange at its joints).</summary>
    public interface IGfxObject
    {
        Transform Gfx { get; }
    }

    public static class ProjectObjectExtensions
    {
        /// <summary>The nearest object of the type among the object's parents, or null.</summary>
        public static T GetInternalParentOfType<T>(this ProjectObject projectObject) where T : ProjectObject
        {
            for (ProjectObject o = projectObject?.Parent; o != null; o = o.Parent)
                if (o is T found)
                    return found;
            return null;
        }

        /// <summary>The items and, depth first, everything below them.</summary>
        public static IEnumerable<T> Descendants<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> children)
        {
            foreach (T item in source)
            {
                yield return item;
                IEnumerable<T> below = children(item);
                if (below == null)
                    continue;
                foreach (T descendant in below.Descendants(children))
                    yield return descendant;
            }
        }
    }
}
