namespace ValleTia.ElementCommands
{
    using ABB.Robotics.RobotStudio;
    using ABB.Robotics.RobotStudio.Environment;
    using ABB.Robotics.RobotStudio.Stations;

    /// <summary>
    /// Command handler to teach a target at the robot's current position.
    /// </summary>
    public class TeachTargetCommandHandler
    {
        public static void Register()
        {
            // Both commands share these handlers; the command id decides whether a move
            // instruction is also made.
            Register("TeachTarget");
        }

        /// <summary>
        /// Hooks the command 'id' to teach a target (TeachTarget), or a target and a move instruction.
        /// </summary>
        internal static void Register(string id)
        {
            CommandBarButton cmd = CommandBarButton.FromID(id);
            cmd.UpdateCommandUI += cmd_UpdateCommandUI;
            cmd.ExecuteCommand += cmd_ExecuteCommand;
        }

        static void cmd_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e)
        {
            // Only the station is checked here. A missing task, work object or path is reported by
            // an error dialog when the command executes.
            e.Enabled = Station.ActiveStation != null;
        }

        static void cmd_ExecuteCommand(object sender, ExecuteCommandEventArgs e)
        {
            // One undo step, named after the button caption, covers the target and the
            // instruction. It is ended in finally so that an exception cannot leave it open.
            Project.UndoContext.BeginUndoStep(CommandBarButton.FromID(e.Id).Caption);
            try
            {
                // Any id other than "TeachTarget" also creates a move instruction.
                new TeachTargetAndMoveInstructionHelper().TeachTargetOrMoveInstruction(e.Id == "TeachTarget");
            }
            finally
            {
                Project.UndoContext.EndUndoStep();
            }
        }
    }

    /// <summary>
    /// Command handler to teach a target and a move instruction to it in the active path.
    /// </summary>
    public class TeachMoveInstructionCommandHandler
    {
        public static void Register()
        {
            TeachTargetCommandHandler.Register("TeachMoveInstruction");
        }
    }
}
