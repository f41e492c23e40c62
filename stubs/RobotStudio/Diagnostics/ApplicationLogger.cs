// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Diagnostics), written from the add-in's calls.
using System;
using System.Collections.Generic;

namespace ABB.Robotics.RobotStudio.Diagnostics
{
    /// <summary>The host's log of unexpected exceptions: written to standard error.</summary>
    public static class ApplicationLogger
    {
        private static readonly HashSet<string> loggedOnce = new HashSet<string>();

        public static void LogException(Exception exception) => LogException(exception, false);

        /// <param name="notifyUser">True to also show it to the user, as an error in the output window.</param>
        public static void LogException(Exception exception, bool notifyUser)
        {
            Console.Error.WriteLine(exception);
            if (notifyUser)
                Logger.AddMessage(new LogMessage(exception.Message, LogMessageSeverity.Error));
        }

        /// <summary>Logs the exception unless one of the same type, message and origin was logged before.</summary>
        public static void LogExceptionOnce(Exception exception, bool notifyUser)
        {
            if (loggedOnce.Add(exception.GetType().FullName + "|" + exception.Message + "|" + exception.TargetSite))
                LogException(exception, notifyUser);
        }
    }
}
