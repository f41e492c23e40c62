/*
 * Tests the commands that move or query the robot. These cover jumping to targets, joint targets
 * and moves, taking data from the current robot position, viewing the robot or tool at targets,
 * configuring and verifying path configurations, and interpolating an external axis along a path.
 * Most tests start from ThreeMoves and then read the mechanism's joints, the tool's world position
 * or the stored target data. Options changed by a test are restored in finally blocks, because
 * tests run one after another and share the option store.
 */
using System.Linq;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ValleTia.ElementCommands.PathInterpolation;
using Xunit;

namespace ElementCommands.Tests
{
    public class RobotMotionTests
    {
        /// <summary>T_ROB1 active with the tool Pen; P1: MoveJ T10, MoveJ T20, MoveJ T30, all reachable.</summary>
        private static HostSession ThreeMoves(params string[] more) => new HostSession(
            "combo ActiveTaskCombo \"Controller1 T_ROB1\"", "tool Pen 0 0 100", "select Pen", "exec SetAsActiveTool",
            "target T10 600 0 400", "target T20 800 300 600", "target T30 700 -300 500", "path P1",
            "drop P1 T10 T20 T30").Run(more);

        private static RsRobTarget Rob(HostSession host, string name) => (RsRobTarget)host.Task.DataDeclarations[name];

        private static RsJointTarget Joint(HostSession host) => (RsJointTarget)host.Task.DataDeclarations["JT1"];

        private static bool Enabled(string id) => CommandBarButton.FromID(id).UpdateState().Enabled;

        /// <summary>
        /// Positions count as equal within 1e-6 metres.
        /// </summary>
        private static bool Near(Vector3 a, Vector3 b) => (a - b).Length() < 1e-6;

        /// <summary>
        /// The active tool frame's world translation, used as the robot's current TCP.
        /// </summary>
        private static Vector3 Tcp(HostSession host) => host.Task.ActiveTool.Frame.GlobalMatrix.Translation;

        private static Vector3 At(HostSession host, string target) => host.Task.Targets[target].Transform.GlobalMatrix.Translation;

        [Fact]
        public void Jump_WithoutConfigurationAsksForOne_ThenJumpsInIt()
        {
            // T10 has no configuration yet, so the jump asks for one and the queued OK 2 answers.
            // The choice is stored in T10 and marked Defined.
            HostSession host = ThreeMoves("select T10", "answer OK 2", "exec JumpToTarget");
            Assert.Equal("[0,2,2,1]", Rob(host, "T10").ConfigurationData.ToString());
            Assert.Equal(ConfigurationStatus.Defined, Rob(host, "T10").ConfigurationStatus);

            // After jogging away, jumping to the first move of P1 goes back to T10 in the stored
            // configuration.
            host.Run("jog 0 500 400 0 90 0", "select P1/1", "exec JumpToMoveInstruction");

            Assert.Equal(1, host.Task.Mechanism.GetConfiguration().Cfx);
            Assert.True(Near(Tcp(host), At(host, "T10")));

            // JT1 goes in after the first move, so P1/3 is the move to T20. Its dialog lists the
            // previous position, where JT1's first joint value 0 shows as 0.00 deg.
            host.Run("jointtarget JT1 0 500 400 0 90 0", "answer OK 1", "answer Yes", "drop P1/1 JT1", "select P1/3", "answer OK 1", "exec JumpToMoveInstruction");
            Assert.Contains("dialog Configurations: Previous J1: 0.00 deg", host.Output);
        }

        [Theory]
        [InlineData("jointtarget J 30 200 300 0 60 0", "select J", "exec JumpToJointTarget", null)]
        [InlineData("jointtarget J 30 200 300 0 170 0", "select J", "exec JumpToJointTarget", "J is outside the joint limits.")]
        [InlineData("target TFar 5000 0 400", "select TFar", "exec JumpToTarget", "No valid configurations found.")]
        [InlineData("target TFar 5000 0 400", "exec ViewRobotAtTarget", "select TFar", "Target TFar cannot be reached with its configuration.")]
        public void Jump_MovesToAReachablePoint_WarnsOtherwise(string data, string first, string then, string warning)
        {
            HostSession host = ThreeMoves(data, first, then);
            // Joint values are rounded to six decimals so the comparison tolerates floating error.
            double[] joints = host.Task.Mechanism.GetJointValues().Select(v => System.Math.Round(v, 6)).ToArray();
            // A null warning marks the reachable case, in which the robot must end exactly on J's
            // robot axes.
            if (warning == null)
                Assert.Equal(((RsJointTarget)host.Task.DataDeclarations["J"]).GetRobotAxes(true).GetAxisValues().Select(v => System.Math.Round(v, 6)), joints);
            else
            {
                Assert.Contains(warning, host.Log);
                // When the point is rejected, the first joint is still at 0.
                Assert.Equal(0, joints[0]);
            }
        }

        [Fact]
        public void Jump_WithoutConfigurationCheck_GoesToTheNearestSolution()
        {
            // With the configuration check off, the jump picks a solution without opening any
            // dialog.
            Options.SetValue("RobotStudio", "Mechanism.JumpCheckConfig", false);
            try
            {
                HostSession host = ThreeMoves("select T20", "exec JumpToTarget");
                Assert.DoesNotContain("dialog", host.Output);
                Assert.True(Near(Tcp(host), At(host, "T20")));
            }
            finally
            {
                // The option is restored so that later tests run with the check on.
                Options.SetValue("RobotStudio", "Mechanism.JumpCheckConfig", true);
            }
        }

        [Fact]
        public void ModPos_SetsTargetAndJointTargetToTheRobotPosition()
        {
            // P1 becomes T10, T20, JT1, T30, so P1/1 and P1/3 are the moves to T10 and to JT1.
            HostSession host = ThreeMoves("jointtarget JT1 0 500 400 0 90 0", "answer OK 1", "answer Yes", "drop P1/2 JT1",
                "jog 10 300 500 180 -80 180", "select P1/1 P1/3", "exec ModifyModPos");
            // T10 now sits at the jogged TCP with that pose's configuration, and JT1 holds the
            // jogged joint values.
            Assert.True(Near(Tcp(host), At(host, "T10")));
            Assert.Equal("[0,2,2,1]", Rob(host, "T10").ConfigurationData.ToString());
            Assert.Equal("10 300 500 180 -80 180", string.Join(" ", Joint(host).GetRobotAxes(false).GetAxisValues().Select(v => System.Math.Round(v, 6))));
        }

        [Theory]
        [InlineData("wobj W1 100 0 0", "select W1", "exec SetAsActiveWorkObject", "another work object")]
        [InlineData("tool Brush 0 0 50", "select Brush", "exec SetAsActiveTool", "another tool")]
        public void ModPos_WithAnotherActiveToolOrWorkObject_ChangesNothing(string data, string select, string activate, string other)
        {
            // Activating another work object or tool makes the move's data differ from the active
            // data, and that blocks the update.
            HostSession host = ThreeMoves(data, select, activate).Run("jog 10 300 500 0 80 0", "select P1/1", "exec ModifyModPos");
            // The first log entry is skipped and exactly one must follow. Substring(8) cuts the
            // leading "another ", so "another tool" gives "The move instruction uses another tool
            // than the active tool."
            Assert.Equal($"The move instruction uses {other} than the active {other.Substring(8)}.", host.Log.Skip(1).Single());
            // Nothing changed: T10 still has no configuration and stays at 600, 0, 400 mm.
            Assert.Equal(ConfigurationStatus.None, Rob(host, "T10").ConfigurationStatus);
            Assert.True(Near(new Vector3(0.6, 0, 0.4), At(host, "T10")));
        }

        [Fact]
        public void ModPos_IsEnabledOnlyForMoveInstructions()
        {
            HostSession host = ThreeMoves("select P1/1 P1/2");
            // Two moves enable the command; a target mixed into the selection disables it.
            Assert.True(Enabled("ModifyModPos"));
            host.Run("select T10 P1/1");
            Assert.False(Enabled("ModifyModPos"));
        }

        [Fact]
        public void ViewRobotAtTarget_FollowsTheSelectedTargetUntilTurnedOff()
        {
            // With viewing on and T10 selected, moving T10 and wobj0 makes the robot follow: 700,
            // 0, 400 in wobj0 shifted by 0, 100, 0 gives 0.7, 0.1, 0.4.
            HostSession host = ThreeMoves("exec ViewRobotAtTarget", "select T10",
                "target T10 700 0 400", "wobj wobj0 0 100 0");
            Assert.True(Near(Tcp(host), new Vector3(0.7, 0.1, 0.4)));

            // The second exec turns viewing off, so selecting T20 leaves the robot where it was.
            host.Run("exec ViewRobotAtTarget", "select T20");

            Assert.True(Near(Tcp(host), new Vector3(0.7, 0.1, 0.4)));
        }

        [Fact]
        public void ViewToolAtTarget_DrawsTheToolAtEachSelectedTarget()
        {
            // Selecting a target and a move draws the tool at T10 and at the move's target T20, in
            // that order.
            HostSession host = ThreeMoves("jog 30 200 300 0 60 0", "select T10", "group ViewToolAtTargetList IRB_A", "select T10 P1/2");
            Assert.Equal($"{At(host, "T10")}{At(host, "T20")}", string.Concat(host.Station.TemporaryGraphics.Select(g => g.GlobalMatrix.Translation)));

            // Narrowing the selection removes the second graphic.
            host.Run("select T10");
            Assert.Single(host.Station.TemporaryGraphics);

            // Toggling IRB_A in the group again clears every tool graphic.
            host.Run("group ViewToolAtTargetList IRB_A");
            Assert.Empty(host.Station.TemporaryGraphics);
        }

        [Theory]
        [InlineData("ViewRobotAtTarget", "T10")]
        [InlineData("JumpToTarget", "T10")]
        [InlineData("ConfigurePath", "P1")]
        public void RobotCommands_NeedAStartedController(string id, string selected)
        {
            HostSession host = ThreeMoves("select " + selected);
            Assert.True(Enabled(id));
            // Stopping the only controller disables each command while the selection stays the
            // same.
            host.Station.Irc5Controllers[0].SystemState = SystemState.Stopped;
            Assert.False(Enabled(id));
        }

        [Fact]
        public void ConfigurePath_ConfiguresEveryTargetFromTheChosenFirstOne()
        {
            // The queued OK 2 picks the first target's configuration, whose Cfx becomes 1, and the
            // rest of the path is configured from it.
            HostSession host = ThreeMoves("select P1", "answer OK 2", "exec ConfigurePath");
            Assert.Equal(1, Rob(host, "T10").ConfigurationData.Cfx);
            Assert.All(new[] { "T10", "T20", "T30" }, t => Assert.Equal(ConfigurationStatus.Defined, Rob(host, t).ConfigurationStatus));

            // Moving T20 to 5000 mm out makes it fail verification, and the last log line names
            // it.
            host.Run("target T20 5000 0 400", "exec VerifyConfigurations");
            Assert.Contains("T20", host.Log.Last());
        }

        [Theory]
        [InlineData("select P1", "ResetConfigurations", ConfigurationStatus.Original)]
        [InlineData("select T10 P1/2", "ResetConfiguration", ConfigurationStatus.Defined)]
        [InlineData("jointtarget JT1 0 500 400 0 90 0;answer OK 1;answer Yes;drop P1/1 JT1;select P1/2 T10 T20", "ResetConfiguration", ConfigurationStatus.Defined)]
        public void ResetConfigurations_ResetsTheTargetsOfTheSelection(string select, string id, ConfigurationStatus third)
        {
            // Each case first configures P1 with choice 1, then runs its own selection lines split
            // on ';', then the reset command.
            HostSession host = ThreeMoves(new[] { "select P1", "answer OK 1", "exec ConfigurePath" }.Concat(select.Split(';')).Append("exec " + id).ToArray());
            // T10 and T20 are reset in every case; T30 is reset only when the whole path is
            // selected.
            Assert.Equal(new[] { ConfigurationStatus.Original, ConfigurationStatus.Original, third },
                new[] { "T10", "T20", "T30" }.Select(t => Rob(host, t).ConfigurationStatus).ToArray());
        }

        [Fact]
        public void Interpolate_ChangesTheAxisAtConstantSpeed_SkippingJointTargets()
        {
            // After the edits, P1 runs T10 (600, 0, 400, axis 0), T20 (600, 0, 500), JT1 (axis 7)
            // and T30 (600, 400, 800, axis 800).
            HostSession host = ThreeMoves("target T20 600 0 500", "target T30 600 400 800", "eax T10 0", "eax T30 800",
                "jointtarget JT1 0 500 400 0 90 0", "eax JT1 7", "answer OK 1", "answer Yes", "drop P1/2 JT1", "interpolate P1 0");
            // T20 gets 100, JT1 keeps its 7, and the last log line names JT1.
            Assert.Equal(100, Rob(host, "T20").GetExternalAxes(false).Eax_a, 6);
            Assert.Equal(7, Joint(host).GetExternalAxes(false).Eax_a);
            Assert.Contains("JT1", host.Log.Last());
        }

        [Fact]
        public void Interpolate_BetweenGivenInstructions_UsesEachSegmentsSpeed()
        {
            // P1 becomes T10, T20, T30, T40. T20 at axis 100 and T40 at 900 are the ends; T20 to
            // T30 is 400 mm and T30 to T40 is 600 mm.
            HostSession host = ThreeMoves("target T40 800 400 1000", "drop P1/3 T40", "target T20 800 0 400", "target T30 800 400 400",
                "eax T10 -1", "eax T20 100", "eax T40 900");
            RsPathProcedure path = host.Task.PathProcedures["P1"];
            // The last segment runs at v500.
            path.Instructions[3].InstructionArguments["Speed"].Value = "v500";

            // Calls the interpolator directly, limited to the path's instructions 1 to 3.
            new ConstantSpeedInterpolator().Interpolate(path, 0, path.Instructions[1], path.Instructions[3]);

            // T30 gets 300, a quarter of the way from 100 to 900, so the first segment takes a
            // quarter of the travel time. T10 lies outside the range and keeps -1.
            Assert.Equal(300, Rob(host, "T30").GetExternalAxes(false).Eax_a, 6);
            Assert.Equal(-1, Rob(host, "T10").GetExternalAxes(false).Eax_a);
        }
    }
}
