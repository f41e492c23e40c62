// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio), written from the add-in's calls.
using System.Collections.Generic;

namespace ABB.Robotics.RobotStudio
{
    /// <summary>The host's user options, by category and name, with the host's defaults.</summary>
    public static class Options
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>
        {
            ["RobotStudio/Mechanism.JumpCheckConfig"] = true,
            ["RobotStudio/Rapid.NotificationDefaultDataUsage"] = true,
            ["RobotStudio/Synchronization.ShowDefaultSyncSettingNotification"] = true,
            ["RobotStudio/Synchronization.UseDefaultSyncSettings"] = true,
        };

        /// <summary>The option's value, or null when there is no such option.</summary>
        public static object GetValue(string category, string name)
        {
            return values.TryGetValue(category + "/" + name, out object value) ? value : null;
        }

        public static void SetValue(string category, string name, object value)
        {
            values[category + "/" + name] = value;
        }
    }
}
