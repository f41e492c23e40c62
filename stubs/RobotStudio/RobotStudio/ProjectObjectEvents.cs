// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio), written from the add-in's calls.
using System;

namespace ABB.Robotics.RobotStudio
{
    /// <summary>What kind of change a <see cref="ProjectObjectChangedEventArgs"/> reports.</summary>
    public enum ProjectObjectChangeType
    {
        /// <summary>A property of the object changed.</summary>
        Attribute,
        /// <summary>An object that it owns changed, or was added or removed.</summary>
        ChildModified,
        /// <summary>The object was removed from its parent.</summary>
        Deleted,
    }

    public delegate void ProjectObjectPropertyChangedEventHandler(object sender, ProjectObjectPropertyChangedEventArgs e);

    /// <summary>A change of one property of an object (such as a station's active task).</summary>
    public class ProjectObjectPropertyChangedEventArgs : EventArgs
    {
    }
}
