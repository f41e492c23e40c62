/*
 * Hooks handlers to three command bar buttons. One adds an empty path to the active task. One adds
 * a path with a move instruction to each selected target. One merges two adjacent selected moves
 * into a circular move. Each update handler enables its button from the same test that its execute
 * handler repeats, so a stale enabled state does nothing. Every change is wrapped in one undo step
 * that is closed in finally, so it is undone as a unit.
 */
using System.Linq;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;

namespace ValleTia.ElementCommands
{
    /// <summary>
    /// Command handler to create an empty path in the active task.
    /// </summary>
    public static class CreatePathCommandHandler
    {
        /// <summary>
        /// Until this is called, the button with this ID has no handlers for its state or its
        /// execution.
        /// </summary>
        public static void Register()
        {
            CommandBarButton cmd = CommandBarButton.FromID("CreatePath");
            cmd.UpdateCommandUI += cmd_UpdateCommandUI;
            cmd.ExecuteCommand += cmd_ExecuteCommand;
        }

        static void cmd_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e)
        {
            // A missing station, or a station without an active task, leaves the button disabled.
            e.Enabled = Station.ActiveStation?.ActiveTask != null;
        }

        static void cmd_ExecuteCommand(object sender, ExecuteCommandEventArgs e)
        {
            Project.UndoContext.BeginUndoStep(ElementCommands.UNDO_NEW_PATH);
            try
            {
                // CreatePath's result is not used here; only the one undo step matters.
                ElementCommandServices.CreatePath(Station.ActiveStation.ActiveTask);
            }
            finally
            {
                Project.UndoContext.EndUndoStep();
            }
        }
    }

    /// <summary>
    /// Command handler to create a path with a move instruction to each selected target.
    /// </summary>
    public static class CreateNewPathWithTargetsCommandHandler
    {
        public static void Register()
        {
            CommandBarButton cmd = CommandBarButton.FromID("CreateNewPathWithTargets");
            cmd.UpdateCommandUI += cmd_UpdateCommandUI;
            cmd.ExecuteCommand += cmd_ExecuteCommand;
        }

        static void cmd_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e)
        {
            e.Enabled = new TargetsChecker(Selection.SelectedObjects).TargetsValid;
        }

        static void cmd_ExecuteCommand(object sender, ExecuteCommandEventArgs e)
        {
            TargetsChecker checker = new TargetsChecker(Selection.SelectedObjects);
            // The targets are checked again on execute, because the selection can change after the
            // button's state was updated.
            if (!checker.TargetsValid)
                return;

            // The selection is copied here, and that copy is what gets dropped onto the new path.
            object[] targets = Selection.SelectedObjects.ToArray();
            Project.UndoContext.BeginUndoStep(ElementCommands.UNDO_NEW_PATH_WITH_TARGETS);
            try
            {
                RsPathProcedure path = ElementCommandServices.CreatePath(checker.Task);
                // If no path was created, nothing is dropped, and the undo step is still ended by
                // finally.
                if (path != null)
                    DragDropCreateMoveInstruction.DoCreateMoveInstruction(targets, path);
            }
            finally
            {
                Project.UndoContext.EndUndoStep();
            }
        }
    }

    /// <summary>
    /// Command handler to convert two consecutive move instructions into one circular move instruction:
    /// the first one's target becomes the circle point, the second one's the to point.
    /// </summary>
    public static class ConvertToMoveC
    {
        public static void Register()
        {
            CommandBarButton cmd = CommandBarButton.FromID("ConvertToMoveC");
            cmd.UpdateCommandUI += cmd_UpdateCommandUI;
            cmd.ExecuteCommand += cmd_ExecuteCommand;
        }

        static void cmd_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e)
        {
            e.Enabled = GetMoves(out _, out _, out _) != null;
        }

        static void cmd_ExecuteCommand(object sender, ExecuteCommandEventArgs e)
        {
            RsPathProcedure path;
            ElementCommandServices.GeometricData first, second;
            // The same test as the update handler, now also returning the path and both moves'
            // geometric data.
            RsMoveInstruction[] moves = GetMoves(out path, out first, out second);
            if (moves == null)
                return;

            Project.UndoContext.BeginUndoStep(ElementCommands.UNDO_CONVERT_TO_MOVEC);
            try
            {
                // The first move's target becomes the circle point and the second's the to point.
                // The work object and tool come from the second move.
                RsMoveInstruction circular = ElementCommandServices.CreateCircularMoveInstruction(second.wobj, first.toPoint, second.toPoint, second.tool);
                // Returning inside try still ends the undo step through finally.
                if (circular == null)
                    return;
                // The circular move is inserted at the first move's index before both are removed,
                // so it takes their place. With moves at 3 and 4, it is inserted at 3, the old
                // moves shift to 4 and 5 and are removed, leaving it at 3.
                path.Instructions.Insert(path.Instructions.IndexOf(moves[0]), circular);
                path.Instructions.Remove(moves[0]);
                path.Instructions.Remove(moves[1]);
                Selection.SelectedObjects.Clear();
                Selection.SelectedObjects.Add(circular);
                Logger.AddMessage(new LogMessage(ElementCommands.MOVE_INSTRUCTIONS_CONVERTED_TO_CIRCULAR, LogMessageSeverity.Information));
            }
            finally
            {
                Project.UndoContext.EndUndoStep();
            }
        }

        /// <summary>
        /// The two selected move instructions in path order, when they follow each other in one path,
        /// both move to a target of the same work object and the active process template has a circular move; else null.
        /// </summary>
        static RsMoveInstruction[] GetMoves(out RsPathProcedure path, out ElementCommandServices.GeometricData first, out ElementCommandServices.GeometricData second)
        {
            path = null;
            first = second = null;
            // Exactly two objects must be selected, and both must be move instructions.
            if (Station.ActiveStation == null || Selection.SelectedObjects.Count != 2)
                return null;

            RsMoveInstruction[] moves = Selection.SelectedObjects.OfType<RsMoveInstruction>().ToArray();
            // Both moves must have the same parent, and that parent must be a path.
            if (moves.Length != 2 || moves[0].Parent != moves[1].Parent || !(moves[0].Parent is RsPathProcedure))
                return null;

            path = (RsPathProcedure)moves[0].Parent;
            // The copy is needed because an out parameter cannot be used inside a lambda.
            RsPathProcedure p = path;
            // Sorting by position in the path makes the order of selection irrelevant.
            moves = moves.OrderBy(m => p.Instructions.IndexOf(m)).ToArray();
            if (path.Instructions.IndexOf(moves[1]) != path.Instructions.IndexOf(moves[0]) + 1)
                return null;

            RsTask task = path.Parent as RsTask;
            // Without a circular template in the active process template, there is nothing to
            // convert to.
            if (task.ActiveProcessDefinition?.ActiveProcessTemplate?.GetTemplate(MotionType.Circular) == null)
                return null;
            first = ElementCommandServices.GetGeometricData(task, moves[0], path.ModuleName);
            second = ElementCommandServices.GetGeometricData(task, moves[1], path.ModuleName);
            // Both moves need a target-based to point in the same work object.
            if (first.toPoint == null || second.toPoint == null || first.wobj != second.wobj)
                return null;
            return moves;
        }
    }
}
