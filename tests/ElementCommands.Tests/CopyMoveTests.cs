/*
 * Tests of commands that copy or move targets, work objects, tool data, paths and instructions
 * between RAPID tasks. A session runs Rob2 and then Rob1, so both tasks hold data of the same
 * names and T_ROB1 ends up active with Tool_1 and Wobj_1. "answer" lines are given ahead of the
 * "group" line that runs the command with a chosen list item. Results are read through T, Arg and
 * GlobalX, which compares global x positions in whole millimetres.
 */
using System.Linq;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using Xunit;

namespace ElementCommands.Tests
{
    public class CopyMoveTests
    {
        // T_ROB1 (active): Tool_1, fixed Tool_F, Wobj_1 at x 500 with Target_10/20 used by Path_10.
        private static readonly string[] Rob1 =
        {
            "combo ActiveTaskCombo \"Controller1 T_ROB1\"", "tool Tool_1 0 0 100", "tool Tool_F 300 300 300 fixed",
            "wobj Wobj_1 500 0 0", "combo ActiveToolCombo Tool_1", "combo ActiveWorkObjectCombo Wobj_1",
            "target Target_10 100 0 400", "target Target_20 100 200 400", "path Path_10", "drop Path_10 Target_10 Target_20",
        };

        // T_ROB2: data of the same names.
        private static readonly string[] Rob2 =
        {
            "combo ActiveTaskCombo \"Controller1 T_ROB2\"", "tool Tool_1 0 0 50", "wobj Wobj_1 100 0 0",
            "target Target_10 600 0 400", "path Path_10", "path Path_30",
        };

        /// <summary>
        /// Set by Session or directly by a test; T and Arg read whichever session was built last.
        /// </summary>
        private HostSession host;

        /// <summary>
        /// Lines passed in run after Rob1, so they start with T_ROB1 active.
        /// </summary>
        private HostSession Session(params string[] lines) => host = new HostSession(Rob2.Concat(Rob1).Concat(lines).ToArray());

        /// <summary>
        /// "Default" means the station's own default task; any other name is looked up among the
        /// first controller's tasks.
        /// </summary>
        private RsTask T(string name) => name == "Default" ? host.Station.DefaultTask : host.Station.Irc5Controllers[0].Tasks[name];

        /// <summary>
        /// The captions are the destinations the group offers, such as "Controller1/T_ROB2" or a
        /// work object or path below it.
        /// </summary>
        private static string[] Items(string id) => CommandBarButtonGroup.FromID(id).Display().Select(i => i.Caption).ToArray();

        /// <summary>
        /// A target's transform is tried first, then a work object's user frame, then the tool
        /// data's frame; a name that is none of these makes the cast throw. For example, a global x
        /// of 0.6 m gives 600.
        /// </summary>
        private static double GlobalX(RsTask task, string name)
        {
            var data = task.DataDeclarations[name];
            Transform t = task.Targets[name]?.Transform ?? (data as RsWorkObject)?.UserFrame ?? ((RsToolData)data).Frame;
            return System.Math.Round(t.GlobalMatrix.Translation.x * 1000);
        }

        /// <summary>
        /// Index counts from zero here, while "select Path_10/1" in the script counts from one.
        /// </summary>
        private string Arg(string task, string path, int index, string name)
            => T(task).PathProcedures[path].Instructions[index].InstructionArguments[name].Value;

        [Fact]
        public void MoveTargetToWorkobjectList_MovesIntoAnotherTaskKeepingTheGlobalPose()
        {
            // Target_10 lies in Wobj_1, so its own work object is not offered as a destination.
            Session("select Target_10");
            Assert.DoesNotContain("Controller1/T_ROB1/Wobj_1", Items("MoveTargetToWorkobjectList"));
            // T_ROB2 already has a Target_10, so the moved target is expected as Target_11. Its
            // global x of 600 (Wobj_1 at 500 plus 100) must stay the same.
            host.Run("answer No", "group MoveTargetToWorkobjectList Controller1/T_ROB2/wobj0");

            Assert.Equal("wobj0", T("T_ROB2").Targets["Target_11"].WorkObject.Name);
            Assert.Equal(600, GlobalX(T("T_ROB2"), "Target_11"));
            // The move instruction that used Target_10 is expected to be gone from Path_10,
            // leaving the one to Target_20 first.
            Assert.Equal("Target_20", Arg("T_ROB1", "Path_10", 0, "ToPoint"));
            Assert.Contains("1 targets moved to wobj0.", host.Log);
            Assert.Contains(host.Log, l => l.StartsWith("The tasks have different robot models."));
            host.Run("select Path_10");
            // With a path selected, the target command offers no destinations.
            Assert.Empty(Items("MoveTargetToWorkobjectList"));
        }

        [Fact]
        public void MoveTaskContentList_MovesEverythingIntoTheEmptyTaskRebased()
        {
            // Only Rob1 runs here, so T_ROB2 starts empty, which the task-content move needs.
            host = new HostSession(Rob1).Run("select T_ROB1");
            Assert.Equal(new[] { "/Default", "IRB_B/T_ROB2" }, Items("MoveTaskContentList"));
            host.Run("answer Yes", "group MoveTaskContentList IRB_B/T_ROB2");

            RsTask r1 = T("T_ROB1"), r2 = T("T_ROB2");
            int predefined = T("Default").DataDeclarations.Count;
            // T_ROB1 is expected to keep only as many declarations as the default task has, so
            // everything the script added has left it.
            Assert.Equal(new[] { 0, 0, predefined }, new[] { r1.PathProcedures.Count, r1.Targets.Count, r1.DataDeclarations.Count });
            Assert.Equal(new[] { 2, 2, predefined + 5 }, new[] { r2.PathProcedures["Path_10"].Instructions.Count, r2.Targets.Count, r2.DataDeclarations.Count });
            // After "answer Yes", Wobj_1 is expected at 2500 rather than its 500 in T_ROB1, so the
            // content is rebased on arrival.
            Assert.Equal(2500, GlobalX(r2, "Wobj_1"));
            host.Run("select Target_10");
            Assert.Empty(Items("MoveTaskContentList"));
        }

        [Theory]
        [InlineData("select T_ROB1", "CopyTaskContentList IRB_B/T_ROB2", true)]
        [InlineData("select T_ROB1", "MoveTaskContentList IRB_B/T_ROB2", false)]
        [InlineData("select Path_10 Path_20", "CopyPathToTaskList Controller1/T_ROB2", true)]
        [InlineData("select Path_10 Path_20", "MovePathToTaskList Controller1/T_ROB2", false)]
        public void PathsArriveWithTheCallsBetweenThem(string select, string group, bool copy)
        {
            // Path_20 is made to call Path_10 before the copy or move, so the test checks that the
            // called path arrives along with the caller.
            host = new HostSession(Rob1).Run("path Path_20", "select Path_20", "group InsertPathCallGroup Path_10", select, "answer No", "group " + group);

            Assert.IsType<RsPathCallInstruction>(T("T_ROB2").PathProcedures["Path_20"].Instructions.Single());
            Assert.Equal(2, T("T_ROB2").PathProcedures["Path_10"].Instructions.Count);
            // A copy leaves both paths in T_ROB1; a move leaves none.
            Assert.Equal(copy ? new[] { "Path_10", "Path_20" } : new string[0], T("T_ROB1").PathProcedures.Select(p => p.Name));
        }

        [Fact]
        public void MoveWorkobjectToTaskList_MovesItsTargetsAndRemovesTheirInstructions()
        {
            // The predefined wobj0 offers no destinations.
            Session("select wobj0");
            Assert.Empty(Items("MoveWorkobjectToTaskList"));
            host.Run("select Wobj_1");
            Assert.Contains("Controller1/T_ROB2", Items("MoveWorkobjectToTaskList"));
            host.Run("answer No", "group MoveWorkobjectToTaskList Controller1/T_ROB2");

            // The name Wobj_1 is taken in T_ROB2, so the work object arrives as Wobj_2, still at
            // 500. Its targets come along: Target_10 renamed to Target_11, and Target_20. Path_10
            // in T_ROB1 loses the moves that used them.
            RsTask r2 = T("T_ROB2");
            Assert.Null(T("T_ROB1").DataDeclarations["Wobj_1"]);
            Assert.Equal(500, GlobalX(r2, "Wobj_2"));
            Assert.Equal(new[] { "Target_11", "Target_20" }, r2.FindTargetsByWorkObject((RsWorkObject)r2.DataDeclarations["Wobj_2"]).Select(t => t.Name));
            Assert.Empty(T("T_ROB1").PathProcedures["Path_10"].Instructions);
        }

        [Fact]
        public void MoveTooldataToTaskList_RenamesAndRemovesTheInstructionsThatUsedIt()
        {
            // As with wobj0, the predefined tool0 offers no destinations.
            Session("select tool0");
            Assert.Empty(Items("MoveTooldataToTaskList"));
            host.Run("select Tool_1");
            Assert.Contains("Controller1/T_ROB2", Items("MoveTooldataToTaskList"));
            host.Run("group MoveTooldataToTaskList Controller1/T_ROB2");

            // The tool arrives renamed as Tool_2, since T_ROB2 already has Tool_1, and the moves
            // that used it are removed from Path_10.
            Assert.Null(T("T_ROB1").DataDeclarations["Tool_1"]);
            Assert.NotNull(T("T_ROB2").DataDeclarations["Tool_2"]);
            Assert.Empty(T("T_ROB1").PathProcedures["Path_10"].Instructions);
        }

        [Fact]
        public void MovePathToTaskList_MovesThePathWithTheDataItUses()
        {
            // Selecting a target along with the path makes the command unavailable.
            Session("select Path_10 Target_10");
            Assert.Empty(Items("MovePathToTaskList"));
            host.Run("select Path_10");
            Assert.Contains("Default", Items("MovePathToTaskList"));
            host.Run("answer Yes", "group MovePathToTaskList Default");

            // The path moves into the station's Default task with both targets, and Wobj_1 keeps
            // its global x of 500.
            Assert.Null(T("T_ROB1").PathProcedures["Path_10"]);
            Assert.Equal(2, T("Default").PathProcedures["Path_10"].Instructions.Count);
            Assert.Equal(2, T("Default").Targets.Count);
            Assert.Equal(500, GlobalX(T("Default"), "Wobj_1"));
        }

        [Fact]
        public void MoveInstructionToPathList_AppendsTheMovesWithNewDataInTheOtherTask()
        {
            // SetBrush is appended after the two moves, so Path_10/1 and Path_10/2 select only the
            // moves, and SetBrush is the one instruction left behind.
            Session("action Path_10 SetBrush BrushNumber=1", "select Path_10/1 Path_10/2");
            // Only paths of the other task are offered, not Path_10 of T_ROB1 itself.
            Assert.Equal(new[] { "Controller1/T_ROB2/Path_10", "Controller1/T_ROB2/Path_30" }, Items("MoveInstructionToPathList"));
            host.Run("select Target_10");
            Assert.Empty(Items("MoveInstructionToPathList"));
            host.Run("select Path_10/1 Path_10/2", "answer Yes", "answer No", "group MoveInstructionToPathList Controller1/T_ROB2/Path_30");

            Assert.Equal("SetBrush", T("T_ROB1").PathProcedures["Path_10"].Instructions.Single().Name);
            // Path_30 starts empty, so indices 0 and 1 are the two appended moves. They use data
            // created under new names, and Wobj_2 is expected at 2500.
            Assert.Equal(new[] { "Wobj_2", "Tool_2" }, new[] { Arg("T_ROB2", "Path_30", 1, "WObj"), Arg("T_ROB2", "Path_30", 1, "Tool") });
            Assert.Equal(2500, GlobalX(T("T_ROB2"), "Wobj_2"));
        }

        [Theory]
        [InlineData("select T_ROB1", "CopyTaskContentList IRB_B/T_ROB2")]
        [InlineData("select Path_10", "CopyPathToTaskList Controller1/T_ROB2")]
        public void MissingInstructionDescriptionStopsTheCopy(string select, string group)
        {
            // T_ROB2 loses the description of SetDO, which the path uses, before the copy runs.
            host = new HostSession(Rob1).Run("action Path_10 SetDO Signal=do1 Value=1", select);
            T("T_ROB2").InstructionDescriptions.Remove(T("T_ROB2").InstructionDescriptions["SetDO"]);
            host.Run("answer OK", "group " + group);

            Assert.Contains("The destination task is missing instruction descriptions", host.Output);
            Assert.DoesNotContain("error", host.Output);
            // The copy is expected to stop with a message and no error, leaving T_ROB2 without
            // paths.
            Assert.Empty(T("T_ROB2").PathProcedures);
        }

        [Theory]
        [InlineData("Yes", "Wobj_1", "Tool_2", 2)]
        [InlineData("\"Yes to All\"", "Wobj_1", "Tool_1", 1)]
        [InlineData("No", "Wobj_2", "Tool_2", 1)]
        [InlineData("Cancel", "Wobj_2", "Tool_2", 2)]
        public void CopyPathToTaskList_AsksWhetherToUseDataOfTheSameName(string answer, string wobj, string tool, int questions)
        {
            // The second answer replies to the first question about data of the same name. Path_10
            // exists in T_ROB2, so the copy is expected as Path_11. The table gives the work
            // object and tool it uses and how many such questions appear: "Yes to All" reuses both
            // names and asks once.
            Session("select Path_10", "answer No", "answer " + answer, "answer No", "group CopyPathToTaskList Controller1/T_ROB2");

            Assert.Equal(new[] { wobj, tool }, new[] { Arg("T_ROB2", "Path_11", 0, "WObj"), Arg("T_ROB2", "Path_11", 0, "Tool") });
            Assert.Equal(questions, host.Output.Split('\n').Count(l => l.Contains("already exists in the destination task")));
        }

        /// <summary>
        /// T_ROB2's Wobj_1 is at 100. "Yes" keeps Target_10's local x of 100, giving 200 globally,
        /// while "No" keeps its global 600. Wobj_1 with "Yes" lands at 2500, and fixed Tool_F, at
        /// 300, lands at 2300 under its own name.
        /// </summary>
        [Theory]
        [InlineData("Target_10", "CopyTargetToWorkobjectList Controller1/T_ROB2/Wobj_1", "Yes", "Target_11", 200)]
        [InlineData("Target_10", "CopyTargetToWorkobjectList Controller1/T_ROB2/Wobj_1", "No", "Target_11", 600)]
        [InlineData("Wobj_1", "CopyWorkobjectToTaskList Controller1/T_ROB2", "Yes", "Wobj_2", 2500)]
        [InlineData("Tool_F", "CopyTooldataToTaskList Controller1/T_ROB2", "Yes", "Tool_F", 2300)]
        public void RepositionAnswerDecidesTheCopysPose(string select, string group, string answer, string copy, double x)
        {
            Session("select " + select, "answer " + answer, "group " + group);
            Assert.Equal(x, GlobalX(T("T_ROB2"), copy));
        }

        [Theory]
        [InlineData("Yes", "Target_11")]
        [InlineData("No", "Target_10")]
        public void CopyInstructionToPathList_InOneTaskAsksForNewTargets(string answer, string target)
        {
            // Within one task, "Yes" creates Target_11 for the copied move and "No" reuses
            // Target_10. Path_10 keeps its two instructions either way.
            Session("path Path_20", "select Path_10/1", "answer " + answer, "group CopyInstructionToPathList Controller1/T_ROB1/Path_20");

            Assert.Equal(target, Arg("T_ROB1", "Path_20", 0, "ToPoint"));
            Assert.Equal(2, T("T_ROB1").PathProcedures["Path_10"].Instructions.Count);
        }
    }
}
