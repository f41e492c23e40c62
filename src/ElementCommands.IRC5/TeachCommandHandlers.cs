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
            Register("TeachTarget", true);
        }

        /// <summary>
        /// Hooks the command 'id' to teach a target, or a target and a move instruction.
        /// </summary>
        internal static void Register(string id, bool justTarget)
        {
            CommandBarButton cmd = CommandBarButton.FromID(id);
            cmd.UpdateCommandUI += (sender, e) => e.Enabled = Station.ActiveStation != null;
            cmd.ExecuteCommand += (sender, e) =>
            {
                Project.UndoContext.BeginUndoStep(CommandBarButton.FromID(e.Id).Caption);
                try
                {
                    new TeachTargetAndMoveInstructionHelper().TeachTargetOrMoveInstruction(justTarget);
                }
                finally
                {
                    Project.UndoContext.EndUndoStep();
                }
            };
        }
    }

    /// <summary>
    /// Command handler to teach a target and a move instruction to it in the active path.
    /// </summary>
    public class TeachMoveInstructionCommandHandler
    {
        public static void Register()
        {
            TeachTargetCommandHandler.Register("TeachMoveInstruction", false);
        }
    }
}
