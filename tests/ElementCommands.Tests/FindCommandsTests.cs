using System.Linq;
using ABB.Robotics.RobotStudio.Stations;
using Xunit;

namespace ElementCommands.Tests
{
    public class FindCommandsTests
    {
        private static HostSession PathWithTwoMoves() => new HostSession(
            "combo ActiveTaskCombo \"Controller1 T_ROB1\"",
            "target Target_10 600 0 400", "target Target_20 600 200 400", "path Path_10",
            "answer Yes", "answer Yes", "drop Path_10 Target_10 Target_20");

        [Fact]
        public void FindTargetsFromMoveInstructions_SelectsTheTargetsOfTheSelectedMoves()
        {
            HostSession host = PathWithTwoMoves().Run("select Path_10/2", "exec FindTargetsFromMoveInstructions");

            Assert.Equal(new[] { "Target_20" }, host.Selected.Cast<RsTarget>().Select(t => t.Name));
        }
    }
}
