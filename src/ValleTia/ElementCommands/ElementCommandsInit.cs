/*
 * Connects the element commands to their command-bar UI by calling a registration method for each
 * handler. There are two entry points: a large full set and a small set of two commands that find
 * related objects in the selection.
 */
using ValleTia.GUISupport;

namespace ValleTia.ElementCommands
{
    public class ElementCommandsInit
    {
        /// <summary>
        /// Registers the large set of command handlers, one registration call per command.
        /// </summary>
        public static void InitializeFull()
        {
            #region CommandHandlers

            TeachTargetCommandHandler.Register();
            TeachMoveInstructionCommandHandler.Register();
            JumpCommands.Register();
            CreatePathCommandHandler.Register();
            CreateNewPathWithTargetsCommandHandler.Register();
            AddTargetsToPathCommandHandler.Register();
            ActiveRapidObjectsCommandHandlers.Register();
            ConvertToMoveC.Register();
            ModPos.Register();
            MoveTargetToWorkobjectCommandHandler.Register();
            MoveTaskContentCommandHandler.Register();
            MoveWorkObjectToTaskCommandHandler.Register();
            MoveToolDataToTaskCommandHandler.Register();
            MovePathToTaskCommandHandler.Register();
            MoveInstructionsToPathCommandHandler.Register();

            PathCommands.Register();
            ReversePath.Register();
            CleanTask.Register();

            ViewRobotAtTarget.Register();
            ViewToolAtTarget.Register();
            ConvertTargetToWorkobjectCommandHandler.Register();
            AutoConfiguration.Register();
            InlineTargetsCommandHandler.Register();
            // This handler is created as an instance of a base class and receives its command id
            // as an argument, unlike the static registrations above.
            new FindPathFromPathCall().Register("FindPathFromPathCall");

            #endregion
        }

        /// <summary>
        /// Registers only the two selection-finding commands, separately from the full set.
        /// </summary>
        public static void InitializeFree()
        {
            FindTargetsFromMoveInstructions.Register();
            FindMoveInstructionsFromTarget.Register();
        }
    }
}
