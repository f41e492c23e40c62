using System;

namespace Host
{
    /// <summary>The example host: reads commands from standard input, one a line.</summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var shell = new CommandShell(Console.Out);
            shell.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                shell.Run(line);
            }
        }
    }
}
