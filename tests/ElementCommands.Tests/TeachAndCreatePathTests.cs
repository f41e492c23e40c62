/*
 * Tests teaching targets and moves at the robot's position, creating paths, and adding moves
 * through the add-to-path popups and by dropping. Station builds T_ROB1 with tGun, targets, joint
 * targets and two paths, and puts Other in T_ROB2; the Rob1 and Rob2 lines switch the active task.
 * Program reads a path back with each move as its name, target or joint target, and tool. Dialog
 * answers are queued before the command that needs them.
 */
using System.Linq;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using Xunit;

namespace ElementCommands.Tests
{
    public class TeachAndCreatePathTests
    {
        private const string Rob1 = "combo ActiveTaskCombo \"Controller1 T_ROB1\"", Rob2 = "combo ActiveTaskCombo \"Controller1 T_ROB2\"";

        /// <summary>T_ROB1 active with tool tGun, targets T1..T3, joint targets J1, J2, Path_10 (SetDO, SetBrush), Path_20; Other in T_ROB2.</summary>
        private static HostSession Station(params string[] lines) => new HostSession(new[] { Rob2, "target Other 600 0 500", Rob1,
            "tool tGun 0 0 100", "select tGun", "exec SetAsActiveTool", "target T1 600 0 400", "target T2 600 200 400", "target T3 700 200 400",
            "jointtarget J1 10 500 400 0 90 0", "jointtarget J2 20 500 400 0 90 0", "path Path_10", "path Path_20",
            "action Path_10 SetDO Signal=do1 Value=1", "action Path_10 SetBrush BrushNumber=2" }.Concat(lines).ToArray());

        /// <summary>
        /// ToPoint is used when present, with ToJointPos as the fallback, so MoveAbsJ moves show
        /// their joint target; other instructions show only their name.
        /// </summary>
        private static string[] Program(RsTask task, string path) => task.PathProcedures[path].Instructions.Select(i => i is RsMoveInstruction m
            ? m.Name + " " + (m.GetToPointArgument() ?? m.GetToJointPosArgument()).Value + " " + m.GetToolArgument().Value : i.Name).ToArray();

        private static RsTask Task(HostSession host, string name) => host.Station.Irc5Controllers[0].Tasks[name];

        [Fact]
        public void TeachTarget_CreatesUniquelyNamedTargetsAtTheToolPoseInTheActiveWorkObject()
        {
            // A tool named Target_10 takes that name, so the two taught targets become Target_20
            // and Target_30.
            HostSession host = Station("wobj wobjA 500 100 0", "select wobjA", "exec SetAsActiveWorkObject", "tool Target_10 0 0 0",
                "jog 100 600 300 45 60 -100", "exec TeachTarget", "exec TeachTarget");

            RsTarget taught = host.Task.Targets["Target_20"];
            Vector3 tcp = host.Task.ActiveTool.Frame.GlobalMatrix.Translation;
            Assert.NotNull(host.Task.Targets["Target_30"]);
            Assert.Equal("wobjA", taught.WorkObject.Name);
            Assert.True((taught.Transform.GlobalMatrix.Translation - tcp).Length() < 1e-6);
            // The robtarget frame is relative to wobjA: the TCP minus wobjA's offset of 0.5, 0.1,
            // 0.
            Assert.True((taught.RobTarget.Frame.Matrix.Translation - (tcp - new Vector3(0.5, 0.1, 0))).Length() < 1e-6);
            ConfigurationData c = taught.RobTarget.ConfigurationData;
            Assert.Equal(new[] { 1, 0, -2, 0 }, new[] { c.Cf1, c.Cf4, c.Cf6, c.Cfx });
            Assert.Contains(host.Log, l => l.Contains("(Target_20), external axis values not stored, robot configuration stored"));
        }

        [Fact]
        public void TeachMoveInstruction_AppendsAMoveFromTheActiveTemplate_MoveAbsJForAJointTemplate()
        {
            // The first teach appends MoveJ Target_10 after the two actions. The popup then
            // switches the active template to MoveAbsJ, so the second teach stores the jogged
            // joints as JointTarget_1.
            HostSession host = Station("select Path_10", "exec SetAsActivePath", "answer Yes", "exec TeachMoveInstruction",
                "popup MoveJ \"MoveAbsJ (MoveAbsJ : MoveAbsJ)\"", "jog 30 600 500 0 90 0", "answer Yes", "exec TeachMoveInstruction");

            Assert.Equal(new[] { "SetDO", "SetBrush", "MoveJ Target_10 tGun", "MoveAbsJ JointTarget_1 tGun" }, Program(host.Task, "Path_10"));
            // The first robot axis matches the jogged 30.
            Assert.Equal(30, ((RsJointTarget)host.Task.DataDeclarations["JointTarget_1"]).GetRobotAxes(false).Rax_1, 6);
        }

        [Fact]
        public void CreatePath_AddsAUniquelyNamedPathMadeActiveAndSelected()
        {
            // The first path is Path_10. Once Path_25 exists, the next name is Path_35, ten past
            // the highest number.
            HostSession host = new HostSession(Rob1, "exec CreatePath", "path Path_25", "exec CreatePath");

            Assert.Equal(new[] { "Path_10", "Path_25", "Path_35" }, host.Task.PathProcedures.Select(p => p.Name));
            Assert.Equal(new object[] { host.Task.PathProcedures["Path_35"] }, host.Selected);
            // The new path is both the only selected object and the active path.
            Assert.Same(host.Selected[0], host.Task.ActivePathProcedure);
        }

        [Fact]
        public void CreateNewPathWithTargets_MovesToEachSelectedTargetInOrder_InTheirTask()
        {
            // O2 and Other both belong to T_ROB2 while T_ROB1 is active. The path goes into their
            // task with the moves in selection order, using tool0.
            HostSession host = Station(Rob2, "target O2 600 100 500", Rob1, "select O2 Other", "answer Yes", "answer Yes",
                "exec CreateNewPathWithTargets");

            RsPathProcedure path = Task(host, "T_ROB2").PathProcedures.Single();
            Assert.Equal("Path_10", path.Name);
            Assert.Equal(new[] { "MoveJ O2 tool0", "MoveJ Other tool0" }, Program(Task(host, "T_ROB2"), path.Name));
        }

        [Fact]
        public void AddToPathPopups_AddMovesFirstAfterAnInstructionOrLast()
        {
            // <First> puts T3 and T1 at the start in selection order, and choosing SetDO inserts
            // T2 right after it. <Last> appends J2 and J1 to Path_20 as MoveAbsJ moves.
            HostSession host = Station("select T3 T1", "popup MenuTargetAddToPathGroup Path_10 <First>", "select T2",
                "popup MenuTargetAddToPathGroup Path_10 SetDO", "select J2 J1", "answer Yes", "answer OK 1",
                "popup MenuJointTargetAddToPathGroup Path_20 <Last>", "popup MenuJointTargetAddToPathGroup Path_10");

            Assert.Equal(new[] { "MoveJ T3 tGun", "MoveJ T1 tGun", "SetDO", "MoveJ T2 tGun", "SetBrush" }, Program(host.Task, "Path_10"));
            Assert.Equal(new[] { "MoveAbsJ J2 tGun", "MoveAbsJ J1 tGun" }, Program(host.Task, "Path_20"));
            Assert.Equal("wobj0", ((RsMoveInstruction)host.Task.PathProcedures["Path_20"].Instructions[0]).GetWObjArgument().Value);
            // The first submenu, for Path_10, lists <First>, <Last>, a separator, then each
            // instruction with its target.
            Assert.Equal(new[] { "<First>", "<Last>", "----", "MoveJ T3", "MoveJ T1", "SetDO", "MoveJ T2", "SetBrush" },
                ((CommandBarPopup)CommandBarPopup.FromID("MenuJointTargetAddToPathGroup").Controls[0]).Open().Select(c => c.ToString()));
        }

        [Fact]
        public void AddToPathPopup_ForLocalTargets_ListsOnlyThePathsOfTheirModule()
        {
            HostSession host = Station();
            // T1's robtarget becomes local to Module2, where only Path_20 lives, so only Path_20
            // is offered.
            host.Task.PathProcedures["Path_20"].ModuleName = host.Task.Targets["T1"].RobTarget.ModuleName = "Module2";
            host.Task.Targets["T1"].RobTarget.Local = true;
            host.Run("select T1", "popup MenuTargetAddToPathGroup");

            Assert.Equal(new[] { "Path_20" }, CommandBarPopup.FromID("MenuTargetAddToPathGroup").Controls.Select(c => c.Caption));
        }

        [Theory]
        [InlineData("No", "dialog RobotStudio: Using the default data wobj0 is not recommended.")]  // the default data question declined
        [InlineData("Yes Cancel", "dialog Process Definition: ")]                                    // no template for joint targets chosen
        public void AddToPathPopup_DoesNothingWhenADialogIsDeclined(string answers, string shown)
        {
            // The answers come before the selection and the popup so they reply to the dialogs the
            // popup raises.
            HostSession host = Station(answers.Split(' ').Select(a => "answer " + a).Concat(new[] { "select J1", "popup MenuJointTargetAddToPathGroup Path_20 <Last>" }).ToArray());

            Assert.Contains(shown, host.Output);
            Assert.DoesNotContain("error", host.Output);
            // In neither case is an error shown or a move left in Path_20.
            Assert.Empty(host.Task.PathProcedures["Path_20"].Instructions);
        }

        [Fact]
        public void Drop_InsertsMovesAfterTheInstructionInOrder_InOneUndoStep()
        {
            HostSession host = Station();
            // Finished undo steps are counted before the drop, so exactly one new step can be
            // checked.
            int steps = Project.UndoContext.EndedSteps.Count;
            host.Run("drop Path_10/1 T2 T1");

            // Path_10/1 is SetDO; T2 and T1 follow it in drop order, before SetBrush.
            Assert.Equal(new[] { "SetDO", "MoveJ T2 tGun", "MoveJ T1 tGun", "SetBrush" }, Program(host.Task, "Path_10"));
            Assert.Single(Project.UndoContext.EndedSteps.Skip(steps));
            Assert.Contains("2 move instructions created.", host.Log);
        }

        [Fact]
        public void Drop_ThatFailsPartway_LeavesThePathAndTheActiveTemplateAsTheyWere()
        {
            HostSession host = Station();
            // Removing ToJointPos from the MoveAbsJ template makes the J1 move fail after T1's
            // move was made.
            var arguments = host.Task.ProcessDefinitions["MoveAbsJ"].ProcessTemplates[0].InstructionTemplates[0].InstructionArguments;
            arguments.Remove(arguments["ToJointPos"]);
            host.Run("answer OK 1", "drop Path_10 T1 J1");

            // T1's move is gone as well, and the active process definition is still Move.
            Assert.Equal(new[] { "SetDO", "SetBrush" }, Program(host.Task, "Path_10"));
            Assert.Equal("Move", host.Task.ActiveProcessDefinition.Name);
            Assert.Contains("Failed to create the instruction.", host.Log);
        }

        [Theory]
        [InlineData("Path_10 Path_20")]
        [InlineData("T1 T2")]
        [InlineData("Path_10 T1 Other")]
        public void Drop_IsRefusedForOtherObjectsPlacesOrTasks(string drop)
        {
            // Each case drops on a wrong target: a path onto a path, a target onto a target, or
            // Other from T_ROB2 together with a T_ROB1 target.
            HostSession host = Station("drop " + drop);

            Assert.Contains("cannot drop there", host.Output);
            // Path_10's SetDO and SetBrush remain the only instructions in T_ROB1.
            Assert.Equal(2, Task(host, "T_ROB1").PathProcedures.Sum(p => p.Instructions.Count));
        }

        [Theory]
        [InlineData("TeachTarget", "Default Default", false, "no active task with a robot")]
        [InlineData("TeachTarget", "Controller1 T_ROB1", true, "no active work object")]
        [InlineData("TeachMoveInstruction", "Controller1 T_ROB1", false, "no active path")]
        public void Teach_ShowsAnErrorAndCreatesNothing(string command, string task, bool noWorkObject, string error)
        {
            // Starts without Station, so the task's work object, paths and targets are only its
            // defaults.
            HostSession host = new HostSession($"combo ActiveTaskCombo \"{task}\"");
            // Removing the active work object's declaration leaves T_ROB1 without one.
            if (noWorkObject)
                host.Task.DataDeclarations.Remove(host.Task.ActiveWorkObject);
            host.Run("answer Yes", "exec " + command);

            Assert.Contains(error, host.Output);
            // No target may appear in any controller task or in the station's default task.
            Assert.Empty(host.Station.Irc5Controllers[0].Tasks.SelectMany(t => t.Targets).Concat(host.Station.DefaultTask.Targets));
        }

        [Theory]
        [InlineData(true, "Yes", 1)]
        [InlineData(false, "Yes", 1)]
        [InlineData(true, "No", 0)]
        public void TeachTarget_WithDefaultData_AsksFirstOnlyWhenTheNotificationIsOn(bool notify, string answer, int targets)
        {
            Options.SetValue("RobotStudio", "Rapid.NotificationDefaultDataUsage", notify);
            try
            {
                // With the notification off, no question is shown and the target is taught
                // whatever answer was queued.
                HostSession host = new HostSession(Rob1, "answer " + answer, "exec TeachTarget");

                Assert.Equal(notify, host.Output.Contains("tool0 and wobj0 is not recommended"));
                Assert.DoesNotContain("error", host.Output);
                Assert.Equal(targets, host.Task.Targets.Count);
            }
            finally
            {
                // The option is restored so that later tests see the notification on.
                Options.SetValue("RobotStudio", "Rapid.NotificationDefaultDataUsage", true);
            }
        }
    }
}
