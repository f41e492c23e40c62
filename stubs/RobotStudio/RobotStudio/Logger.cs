// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio), written from the add-in's calls.
using System;
using System.Collections.Generic;

namespace ABB.Robotics.RobotStudio
{
    public enum LogMessageSeverity
    {
        Information,
        Warning,
        Error,
    }

    /// <summary>A line of the host's output window.</summary>
    public class LogMessage
    {
        public LogMessage(string text) : this(text, LogMessageSeverity.Information) { }

        public LogMessage(string text, LogMessageSeverity severity)
        {
            Text = text;
            Severity = severity;
        }

        public string Text { get; }
        public LogMessageSeverity Severity { get; }

        public override string ToString() => $"{Severity}: {Text}";
    }

    /// <summary>The host's output window: messages are kept in <see cref="Messages"/> and written to the console.</summary>
    public static class Logger
    {
        /// <summary>Host's side: every message added, oldest first.</summary>
        public static List<LogMessage> Messages { get; } = new List<LogMessage>();

        public static void AddMessage(LogMessage message)
        {
            Messages.Add(message);
            Console.WriteLine(message);
        }
    }
}
