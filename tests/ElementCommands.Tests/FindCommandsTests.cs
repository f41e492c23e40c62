/*
 * Runs the find and inline commands through a HostSession script and checks the resulting
 * selection, data declarations and button states. Each test builds the same station with
 * PathWithMoves and runs a select line and then an exec line. It then reads host.Selected or the
 * task's declarations. Enabled state is read by refreshing the button, so a selection made with
 * Run is in effect before Enabled is asked.
 */
using System.Linq;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using Xunit;

namespace ElementCommands.Tests
{
    public class FindCommandsTests
    {
        /// <summary>T_ROB1 active with the tool Pen, Path_10: MoveJ Target_10, MoveJ Target_20, MoveJ Target_10; Path_20 empty.</summary>
        internal static HostSession PathWithMoves() => new HostSession(
            "combo ActiveTaskCombo \"Controller1 T_ROB1\"", "tool Pen 0 0 100", "select Pen", "exec SetAsActiveTool",
            "wobj Table 100 0 0", "select Table", "exec SetAsActiveWorkObject",
            "target Target_10 500 0 400", "target Target_20 500 200 400", "path Path_10", "path Path_20",
            "drop Path_10 Target_10 Target_20 Target_10");

        /// <summary>
        /// UpdateState is called first so that the result reflects the selection made by the latest
        /// Run.
        /// </summary>
        private static bool Enabled(string id) => CommandBarButton.FromID(id).UpdateState().Enabled;

        [Fact]
        public void FindTargetsFromMoveInstructions_SelectsTheTargetsOfTheSelectedMoves()
        {
            // Instruction addresses after the slash count from one, so Path_10/2 is the move to
            // Target_20.
            HostSession host = PathWithMoves().Run("select Path_10/2", "exec FindTargetsFromMoveInstructions");

            Assert.Equal(new[] { "Target_20" }, host.Selected.Cast<RsTarget>().Select(t => t.Name));
        }

        [Fact]
        public void FindTargetsFromMoveInstructions_OfAPathSelectsEveryTargetItsMovesUse()
        {
            HostSession host = PathWithMoves().Run("select Path_10", "exec FindTargetsFromMoveInstructions");

            // Target_10 is used by the first and third moves, so Distinct keeps the check from
            // depending on whether it is selected once or twice.
            Assert.Equal(new[] { "Target_10", "Target_20" }, host.Selected.Cast<RsTarget>().Select(t => t.Name).Distinct());
            foreach (string wrong in new[] { "Path_20", "Path_10 Pen", "Target_10" }) // a path without moves, other objects
            {
                host.Run("select " + wrong);
                Assert.False(Enabled("FindTargetsFromMoveInstructions"), wrong);
            }
        }

        [Fact]
        public void FindMoveInstructionsFromTarget_SelectsEveryMoveToTheTarget()
        {
            HostSession host = PathWithMoves().Run("select Target_10", "exec FindMoveInstructionsFromTarget");

            // Array indexes count from zero here, so path[0] and path[2] are the first and third
            // moves, both to Target_10.
            RsInstruction[] path = host.Task.PathProcedures["Path_10"].Instructions.ToArray();
            Assert.Equal(new[] { path[0], path[2] }, host.Selected);
            host.Run("select Target_10 Target_20");
            Assert.False(Enabled("FindMoveInstructionsFromTarget"));
        }

        [Fact]
        public void FindPathFromPathCall_SelectsTheCalledPath()
        {
            // The call to Path_20 is inserted after the first move, so it becomes Path_10/2 and
            // shifts the move to Target_20 down.
            HostSession host = PathWithMoves().Run("select Path_10/1", "group InsertPathCallGroup Path_20",
                "select Path_10/2", "exec FindPathFromPathCall");

            Assert.Equal(new object[] { host.Task.PathProcedures["Path_20"] }, host.Selected);
            // Path_10/1 is still a move and not a path call, so the command must be disabled for
            // it.
            host.Run("select Path_10/1");
            Assert.False(Enabled("FindPathFromPathCall"));
        }

        [Fact]
        public void InlineTarget_TogglesAllSelectedTargetsAndJointTargets()
        {
            // A robtarget and a joint target are selected together, so one run must switch both
            // kinds of data.
            HostSession host = PathWithMoves().Run("jointtarget JT_1 0 500 400 0 90 0", "select Target_10 JT_1", "exec InlineTarget");
            RsDataDeclaration[] data = { host.Task.Targets["Target_10"].RobTarget, (RsJointTarget)host.Task.DataDeclarations["JT_1"] };
            Assert.All(data, d => Assert.True(d.IsInline));
            // While the selected data are inline, the button reports itself as checked.
            Assert.True(CommandBarButton.FromID("InlineTarget").UpdateState().Checked);

            // Running the command again on the same selection turns inline off for both
            // declarations.
            host.Run("exec InlineTarget");

            Assert.All(data, d => Assert.False(d.IsInline));
        }
    }
}
