/*
 * Wraps a CommandShell that writes into an in-memory writer. Tests run script lines through it and
 * read back the printed text, the new log entries, the active task and the global selection.
 */
using System.IO;
using System.Linq;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElementCommands.Tests
{
    /// <summary>The example host on a new station, with what it printed and the log since it opened.</summary>
    public class HostSession
    {
        private readonly StringWriter output = new StringWriter();
        private readonly int firstMessage;

        public HostSession(params string[] lines)
        {
            Shell = new CommandShell(output);
            Shell.Start();
            // The count is taken after Start, so Log leaves out messages from starting the shell
            // and from earlier tests.
            firstMessage = Logger.Messages.Count;
            Run(lines);
        }

        public CommandShell Shell { get; }
        public Station Station => Shell.Station;
        public RsTask Task => Station.ActiveTask;
        public string Output => output.ToString();
        public string[] Log => Logger.Messages.Skip(firstMessage).Select(m => m.Text).ToArray();
        public object[] Selected => Selection.SelectedObjects.ToArray();

        public HostSession Run(params string[] lines)
        {
            foreach (string line in lines)
                Shell.Run(line);
            // Returning the session allows chaining, as in new HostSession(...).Run(...).
            return this;
        }
    }
}
