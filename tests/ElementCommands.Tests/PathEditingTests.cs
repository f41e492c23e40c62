/*
 * Covers the path editing commands: converting moves to a circular move, inserting path calls,
 * reducing zones, reversing paths, removing unused targets and turning targets or frames into work
 * objects. Every test starts from Setup and appends its own script lines. Results are read with
 * Path, which flattens each instruction to its name and visible argument values, and with the
 * session's log and output. Coordinates in script lines are in millimetres, while poses read back
 * are in metres.
 */
using System.Linq;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using Xunit;

namespace ElementCommands.Tests
{
    public class PathEditingTests
    {
        /// <summary>
        /// Pen2 is defined but not made active, so a test can switch tools partway through building
        /// a path. Target_40 is the only target in Wobj_A, at 600, -150, 400 relative to that work
        /// object.
        /// </summary>
        private static readonly string[] Setup =
        {
            "combo ActiveTaskCombo \"Controller1 T_ROB1\"", "tool Pen 0 0 100", "tool Pen2 0 0 150", "select Pen",
            "exec SetAsActiveTool", "wobj Wobj_A 100 50 0", "target Target_10 600 0 400", "target Target_20 620 50 400",
            "target Target_30 800 0 400", "target Target_40 600 -150 400 Wobj_A", "jointtarget JT_1 0 500 400 0 90 0", "path Path_10",
        };

        private static HostSession Session(params string[] lines) => new HostSession(Setup.Concat(lines).ToArray());

        /// <summary>
        /// Disabled arguments and Speed are left out, so a default move reads as "MoveJ Target_10
        /// z50 Pen wobj0" and a path call reads as the called path's name.
        /// </summary>
        private static string[] Path(HostSession host, string name) => host.Task.PathProcedures[name].Instructions
            .Select(i => string.Join(" ", new[] { i.Name }.Concat(i.InstructionArguments.Where(a => a.Enabled && a.Name != "Speed").Select(a => a.Value)))).ToArray();

        private static bool Enabled(string id) => CommandBarButton.FromID(id).UpdateState().Enabled;

        /// <summary>
        /// Only the translation is compared, with a tolerance of 1e-6. On failure the actual
        /// translation is shown.
        /// </summary>
        private static void AssertAt(Vector3 expected, Matrix4 pose) => Assert.True((pose.Translation - expected).Length() < 1e-6, pose.Translation.ToString());

        [Fact]
        public void ConvertToMoveC_ReplacesTwoFollowingMovesWithOneCircularMove_WhenTheTemplateHasOne()
        {
            // Path_10/1 and Path_10/3 are not neighbours, so the conversion is refused.
            HostSession host = Session("drop Path_10 Target_10 Target_20 Target_30", "select Path_10/1 Path_10/3");
            Assert.False(Enabled("ConvertToMoveC"));
            // Moves 2 and 3 are adjacent, but once they are switched to the MoveAbsJ template the
            // command stays disabled.
            host.Run("select Path_10/2 Path_10/3", "popup MoveJ \"MoveAbsJ (MoveAbsJ : MoveAbsJ)\"");
            Assert.False(Enabled("ConvertToMoveC"));
            // Back on the Default template of Move the pair converts: the first move is kept, and
            // moves 2 and 3 become one MoveC through Target_20 to Target_30.
            host.Run("popup MoveAbsJ \"MoveJ (Move : Default)\"", "exec ConvertToMoveC");

            Assert.Equal(new[] { "MoveJ Target_10 z50 Pen wobj0", "MoveC Target_20 Target_30 z50 Pen wobj0" }, Path(host, "Path_10"));
            Assert.Contains("Move instructions converted to a circular move instruction.", host.Log);
        }

        [Fact]
        public void InsertPathCallGroup_ListsPathsInNaturalOrderAndInsertsACall()
        {
            // Path_2 is created before Path_1, so creation order differs from natural order; plain
            // string order would put Path_10 before Path_2.
            HostSession host = Session("path Path_2", "path Path_1", "drop Path_10 Target_10 Target_20", "select Path_10/1");

            Assert.Equal(new[] { "Path_1", "Path_2", "Path_10" }, CommandBarButtonGroup.FromID("InsertPathCallGroup").Display().Select(i => i.Caption));
            // With a move selected, the call goes in after that move. With the empty Path_1
            // selected as a whole, the call becomes its only instruction.
            host.Run("group InsertPathCallGroup Path_2", "select Path_1", "group InsertPathCallGroup Path_10");
            Assert.Equal(new[] { "MoveJ Target_10 z50 Pen wobj0", "Path_2", "MoveJ Target_20 z50 Pen wobj0" }, Path(host, "Path_10"));
            Assert.IsType<RsPathCallInstruction>(host.Task.PathProcedures["Path_1"].Instructions.Single());
        }

        [Fact]
        public void ReduceZonesPath_GivesEachMoveTheLargestZoneThatFitsItsNeighboursInTheWorld()
        {
            // Target_21 is given in Wobj_A, which places it at 620, 50, 400 in the world. That is
            // about 54 mm from Target_10, not the 80 mm its local coordinates suggest. In Path_20,
            // Target_10 and Target_30 are 200 mm apart.
            HostSession host = Session("path Path_20", "target Target_21 520 0 400 Wobj_A", "drop Path_10 Target_10 Target_21 Target_30", "drop Path_20 Target_10 Target_30",
                "select Path_10 Path_20", "exec ReduceZonesPath");

            // After splitting, index 2 is the zone. The moves to Target_10 and Target_21 on either
            // side of the short gap drop to z20, and the last move keeps z50.
            Assert.Equal(new[] { "z20", "z20", "z50" }, Path(host, "Path_10").Select(i => i.Split(' ')[2]));
            // The summary counts per path: two zones changed and one left as it was.
            Assert.Contains("Path Path_10: zones reduced in 2 instructions, 1 unchanged.", host.Log);
            Assert.Contains("Path Path_20: no zones needed to be reduced.", host.Log);
            // Mixing a path and a target in the selection disables the command.
            host.Run("select Path_10 Target_10");
            Assert.False(Enabled("ReduceZonesPath"));
        }

        [Fact]
        public void ReversePath_KeepsZoneToolAndWorkObjectWithEachTargetAndRemovesActions()
        {
            // The first two moves use Pen and the last two use Pen2, with a SetDO between them;
            // Target_40 brings Wobj_A with it.
            HostSession host = Session("drop Path_10 Target_10 Target_20", "action Path_10 SetDO Signal=do1 Value=1",
                "select Pen2", "exec SetAsActiveTool", "drop Path_10 Target_30 Target_40");
            // The first move's zone is set directly to z10, so the test can see the zone travel
            // with Target_10.
            host.Task.PathProcedures["Path_10"].Instructions[0].InstructionArguments["Zone"].Value = "z10";
            // The queued Yes accepts the removal of the action instruction.
            host.Run("select Path_10", "answer Yes", "exec ReversePath");

            // After reversing, each target keeps the zone, tool and work object it had, and the
            // SetDO is gone.
            Assert.Equal(new[] { "MoveJ Target_40 z50 Pen2 Wobj_A", "MoveJ Target_30 z50 Pen2 wobj0",
                "MoveJ Target_20 z50 Pen wobj0", "MoveJ Target_10 z10 Pen wobj0" }, Path(host, "Path_10"));
            Assert.Contains("Path reversed.", host.Log);
        }

        [Fact]
        public void ReversePath_OfARun_GivesTheJointTargetMoveAVirtualRobTarget()
        {
            // Dropping JT_1 uses the answers queued before it. The path becomes Target_10, JT_1,
            // Target_20, Target_30, and only the last three moves are reversed.
            HostSession host = Session("drop Path_10 Target_10", "answer OK 1", "answer Yes", "drop Path_10 JT_1", "answer OK 1",
                "drop Path_10 Target_20 Target_30", "select Path_10/2 Path_10/3 Path_10/4", "exec ReversePath");

            // The first move stays in place. The move to JT_1 is replaced by a move to
            // VirtualTarget_10, now last, placed at 0.6, 0, 0.8.
            Assert.Equal(new[] { "MoveJ Target_10 z50 Pen wobj0", "MoveJ Target_30 z50 Pen wobj0", "MoveJ Target_20 z50 Pen wobj0",
                "MoveJ VirtualTarget_10 z50 Pen wobj0" }, Path(host, "Path_10"));
            AssertAt(new Vector3(0.6, 0, 0.8), host.Task.Targets["VirtualTarget_10"].Transform.GlobalMatrix);
            // A selection with a gap between its moves disables reversing.
            host.Run("select Path_10/1 Path_10/3");
            Assert.False(Enabled("ReversePath"));
        }

        [Fact]
        public void ReversePath_OfJointTargetMoves_ReversesTheirOrder()
        {
            // JT_2 differs from JT_1 only in its first value, 20 instead of 0.
            HostSession host = Session("jointtarget JT_2 20 500 400 0 90 0", "answer OK 1", "answer Yes", "answer Yes", "drop Path_10 JT_1 JT_2",
                "select Path_10", "exec ReversePath");

            // Virtual targets are numbered in the new order, so VirtualTarget_10 stands for JT_2,
            // which was last before reversing. Its position is JT_1's 0.6, 0, 0.8 turned by 20
            // degrees (π/9) about z, which gives x ≈ 0.564 and y ≈ 0.205.
            Assert.Equal(new[] { "MoveJ VirtualTarget_10 z50 Pen wobj0", "MoveJ VirtualTarget_20 z50 Pen wobj0" }, Path(host, "Path_10"));
            AssertAt(new Vector3(0.6 * System.Math.Cos(System.Math.PI / 9), 0.6 * System.Math.Sin(System.Math.PI / 9), 0.8), host.Task.Targets["VirtualTarget_10"].Transform.GlobalMatrix);
            Assert.Contains("Path reversed.", host.Log);
        }

        [Fact]
        public void ReversePath_PutsSetBrushAfterItsMoveWithThePreviousBrushNumber_AroundAJointTargetMove()
        {
            // The original order is Target_10, Target_20, JT_1, SetBrush nBrush, Target_30,
            // SetBrush 2, Target_40.
            HostSession host = Session("drop Path_10 Target_10 Target_20", "answer OK 1", "answer Yes", "drop Path_10 JT_1",
                "action Path_10 SetBrush BrushNumber=nBrush", "answer OK 1", "drop Path_10 Target_30", "action Path_10 SetBrush BrushNumber=2",
                "drop Path_10 Target_40", "select Path_10", "exec ReversePath");

            // Each SetBrush moves from before its move to just after it and takes the number of
            // the SetBrush before it. SetBrush 2 becomes nBrush after Target_40, and nBrush, which
            // had no SetBrush before it, becomes 0 after Target_30.
            Assert.Equal(new[] { "MoveJ Target_40 z50 Pen Wobj_A", "SetBrush nBrush", "MoveJ Target_30 z50 Pen wobj0", "SetBrush 0",
                "MoveJ VirtualTarget_10 z50 Pen wobj0", "MoveJ Target_20 z50 Pen wobj0", "MoveJ Target_10 z50 Pen wobj0" }, Path(host, "Path_10"));
        }

        [Fact]
        public void ReversePath_OfLinearOnlyMoves_TakesTheDefaultJointTemplateForTheJointTargetsPlace_PastASetBrush()
        {
            // Builds a Move template named Linear that holds only MoveL, then adds two linear
            // moves directly instead of through the script.
            HostSession host = Session();
            var linear = new RsProcessTemplate("Linear");
            linear.InstructionTemplates.Add(new RsInstructionTemplate(host.Task.InstructionDescriptions["MoveL"], MotionType.Linear));
            host.Task.ProcessDefinitions["Move"].ProcessTemplates.Add(linear);
            foreach (string target in new[] { "Target_10", "Target_20" })
                host.Task.PathProcedures["Path_10"].Instructions.Add(new RsMoveInstruction(host.Task, "Move", "Linear", MotionType.Linear, "wobj0", target, "Pen"));
            // JT_1 is dropped after SetBrush 1, so the path is MoveL Target_10, MoveL Target_20,
            // SetBrush 1, then the move to JT_1.
            host.Run("action Path_10 SetBrush BrushNumber=1", "answer OK 1", "answer Yes", "drop Path_10 JT_1", "select Path_10", "exec ReversePath");

            // Only the name and the target of each move are compared. VirtualTarget_10 comes first
            // as a MoveL, and the move to Target_20 after SetBrush 0 comes out as MoveJ.
            Assert.Equal(new[] { "MoveL VirtualTarget_10", "SetBrush 0", "MoveJ Target_20", "MoveL Target_10" }, Path(host, "Path_10").Select(i => string.Join(" ", i.Split(' ').Take(2))));
            Assert.Contains("Path reversed.", host.Log);
        }

        [Theory]
        [InlineData("drop Path_10 Target_10;action Path_10 SetBrush BrushNumber=1;drop Path_10 Target_20;action Path_10 SetDO Signal=do1 Value=1;drop Path_10 Target_30;answer No",
            "action instructions that will be removed. Continue?", "Reverse path cancelled.")]
        [InlineData("drop Path_10 Target_10 Target_20;remove zone;answer OK", "No zone parameter was found in instruction MoveJ.", "Failed to reverse the path.")]
        public void ReversePath_LeavesThePathWhenRefusedOrImpossible(string lines, string shown, string logged)
        {
            // Lines are split on ';' and run one at a time. "remove zone" is not a script line: it
            // deletes the zonedata parameter group from the MoveJ description, so the reversal
            // finds no zone parameter.
            HostSession host = Session();
            var groups = host.Task.InstructionDescriptions["MoveJ"].InstructionParameterGroups;
            foreach (string line in lines.Split(';'))
                if (line == "remove zone")
                    groups.Remove(groups.First(g => g.InstructionParameters.Any(p => p.DataType == "zonedata")));
                else
                    host.Run(line);
            // The path is captured before reversing, so the check covers every instruction and
            // argument that Path shows.
            string[] before = Path(host, "Path_10");
            host.Run("select Path_10", "exec ReversePath");

            Assert.Equal(before, Path(host, "Path_10"));
            // The first case answers No to the question about action instructions. The second
            // answers OK to the zone parameter message.
            Assert.Contains(shown, host.Output);
            Assert.Contains(logged, host.Log);
        }

        [Fact]
        public void RemoveUnusedTargets_RemovesUnusedTargetsOfSelectedTasksAndControllers()
        {
            // Target_10 is used by Path_10, and T_ROB2 gets Target_50. The selection holds both a
            // task and the whole controller.
            HostSession host = Session("drop Path_10 Target_10", "combo ActiveTaskCombo \"Controller1 T_ROB2\"",
                "target Target_50 600 0 400", "select T_ROB2 Controller1", "exec RemoveUnusedTargets");
            RsTask[] tasks = host.Station.Irc5Controllers.Single().Tasks.ToArray();

            // Target_10 is the only target left in T_ROB1.
            Assert.Equal(new[] { "Target_10" }, tasks[0].Targets.Select(t => t.Name));
            Assert.Empty(tasks[1].Targets);
            // The declarations are checked as well, so the robtarget and jointtarget data must be
            // gone along with the targets.
            Assert.DoesNotContain(tasks.SelectMany(t => t.DataDeclarations), d => d is RsJointTarget || (d is RsRobTarget && d.Name != "Target_10"));
            Assert.Contains("Removed unused target JT_1.", host.Log);
            // Target_20, Target_30, Target_40 and JT_1 in T_ROB1 plus Target_50 in T_ROB2 make
            // five.
            Assert.Contains("5 unused targets removed.", host.Log);
            // A second run on the same selection finds nothing left.
            Assert.Contains("No unused targets found.", host.Run("exec RemoveUnusedTargets").Log);
            host.Run("select T_ROB1 Target_10");
            Assert.False(Enabled("RemoveUnusedTargets"));
        }

        [Fact]
        public void ConvertTargetToWorkobject_MakesAnActiveWorkObjectAtTheTargetAndRemovesItsMoves()
        {
            // Target_40 is used by the second move; the queued OK answers the command's dialog.
            HostSession host = Session("drop Path_10 Target_10 Target_40", "select Target_40", "answer OK", "exec ConvertTargetToWorkobject");
            var wobj = (RsWorkObject)host.Task.DataDeclarations["Target_40"];

            // Target_40's local 600, -150, 400 plus Wobj_A's offset 100, 50, 0 gives 700, -100,
            // 400 mm, which is the 0.7, -0.1, 0.4 checked here.
            AssertAt(new Vector3(0.7, -0.1, 0.4), wobj.UserFrame.GlobalMatrix);
            // The work object takes the target's name and declaration slot, and the target no
            // longer exists.
            Assert.Null(host.Task.Targets["Target_40"]);
            Assert.Equal(new[] { "MoveJ Target_10 z50 Pen wobj0" }, Path(host, "Path_10"));
            Assert.Same(wobj, host.Task.ActiveWorkObject);
            Assert.Equal(new object[] { wobj }, host.Selected);
            host.Run("select Target_10 Target_20");
            Assert.False(Enabled("ConvertTargetToWorkobject"));
        }

        [Fact]
        public void ConvertTargetToWorkobject_FailsForARobTargetOfTwoTargets()
        {
            HostSession host = Session();
            // Target_11 reuses Target_10's robtarget in Wobj_A, so one robtarget backs two targets
            // and the conversion must fail without changing it.
            host.Task.Targets.Add(new RsTarget((RsWorkObject)host.Task.DataDeclarations["Wobj_A"], host.Task.Targets["Target_10"].RobTarget) { Name = "Target_11" });
            host.Run("select Target_10", "exec ConvertTargetToWorkobject");

            Assert.Contains("Failed to convert target Target_10 to a work object.", host.Log);
            Assert.IsType<RsRobTarget>(host.Task.DataDeclarations["Target_10"]);
        }

        [Fact]
        public void ConvertFrameToWorkobject_MakesAWorkObjectOfTheActiveTaskAtTheFrame()
        {
            HostSession host = Session("select Frame_1", "exec ConvertFrameToWorkobject");

            // The frame is used up: afterwards the station has no frames.
            Assert.Empty(host.Station.Frames);
            // The new work object becomes the active one and is placed at the frame's position.
            AssertAt(new Vector3(0.8, 0.3, 0.2), host.Task.ActiveWorkObject.UserFrame.GlobalMatrix);
            Assert.Equal(new object[] { host.Task.ActiveWorkObject }, host.Selected);
            host.Run("select Target_10");
            Assert.False(Enabled("ConvertFrameToWorkobject"));
        }
    }
}
