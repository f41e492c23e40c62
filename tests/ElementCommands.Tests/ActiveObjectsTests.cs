/*
 * Tests that drive a HostSession with script lines ("select", "exec", "combo", "popup") and check
 * which task, tool, work object, path and instruction template become active, and how command
 * buttons, combo boxes and the status bar show it. Most tests start from
 * FindCommandsTests.PathWithMoves(); Run returns the same session, so more lines can be run on it
 * and the results read afterwards.
 */
using System.Linq;
using ABB.Robotics.RobotStudio.Environment;
using Xunit;

namespace ElementCommands.Tests
{
    public class ActiveObjectsTests
    {
        /// <summary>
        /// UpdateState is called at the moment of reading, so the enabled and checked flags match
        /// the selection left by the last Run.
        /// </summary>
        private static UpdateCommandUIEventArgs State(string id) => CommandBarButton.FromID(id).UpdateState();

        [Fact]
        public void SetAsActive_MakesTheSelectedToolWorkObjectPathAndTaskActive()
        {
            HostSession host = FindCommandsTests.PathWithMoves().Run(
                "select tool0", "exec SetAsActiveTool", "select wobj0", "exec SetAsActiveWorkObject",
                "select Path_20", "exec SetAsActivePath");
            Assert.Equal(new[] { "tool0", "wobj0", "Path_20" },
                new[] { host.Task.ActiveTool.Name, host.Task.ActiveWorkObject.Name, host.Task.ActivePathProcedure.Name });
            // Path_20 is both selected and active at this point, so the button is expected to show
            // as checked.
            Assert.True(State("SetAsActivePath").Checked);

            // host.Task is expected to follow the active task, so the checks after this line see
            // T_ROB2, not the task the session started in.
            host.Run("select T_ROB2", "exec SetAsActiveTask");

            Assert.Equal("T_ROB2", host.Task.Name);
            // None of the four set-as-active commands is expected to apply to a target, so all of
            // them must be disabled.
            host.Run("select Target_10");
            Assert.False(State("SetAsActiveTool").Enabled || State("SetAsActiveWorkObject").Enabled
                || State("SetAsActivePath").Enabled || State("SetAsActiveTask").Enabled);
        }

        [Fact]
        public void OpeningTheStation_ChoosesTheDefaultActiveObjects()
        {
            // A session built with no script lines shows the state of a newly opened station.
            HostSession host = new HostSession();
            Assert.Equal("Default", host.Task.Name);
            Assert.Equal(new[] { "tool0", "wobj0", "Move", "Default" }, new[] { host.Task.ActiveTool.Name,
                host.Task.ActiveWorkObject.Name, host.Task.ActiveProcessDefinition.Name, host.Task.ActiveProcessDefinition.ActiveProcessTemplate.Name });
        }

        [Fact]
        public void Combos_ListTasksToolsAndWorkObjectsAndMakeTheChosenOneActive()
        {
            HostSession host = FindCommandsTests.PathWithMoves().Run("combo ActiveTaskCombo", "combo ActiveToolCombo");
            // The captured output lists combo items separated by " | ", with the selected item in
            // brackets; task items give controller and task name, and the station's own task shows
            // as "Default Default".
            Assert.Contains("Default Default | [Controller1 T_ROB1] | Controller1 T_ROB2", host.Output);
            Assert.Contains("tool0 | [Pen]", host.Output);

            // "combo id value" picks an item by its text instead of only listing the items.
            host.Run("combo ActiveToolCombo tool0", "combo ActiveWorkObjectCombo wobj0");

            Assert.Equal("tool0", host.Task.ActiveTool.Name);
            Assert.Equal("wobj0", host.Task.ActiveWorkObject.Name);
        }

        [Fact]
        public void Combos_FollowChangesMadeElsewhere()
        {
            // The tool is made active by a command rather than through the combo, so this checks
            // that the combo's selection follows the change.
            HostSession host = FindCommandsTests.PathWithMoves().Run("select tool0", "exec SetAsActiveTool");
            var combo = (CommandBarComboBox)UIEnvironment.CommandBarControls["ActiveToolCombo"];
            Assert.Equal("tool0", combo.SelectedItem.Text);
        }

        [Fact]
        public void StatusBar_ShowsTheActiveTemplateAndDataAndChangesThem()
        {
            // "popup caption" lists the menu of a status-bar item, and a second argument picks one
            // of its entries; the picked template and data are then expected to be active.
            HostSession host = FindCommandsTests.PathWithMoves().Run("popup \\WObj:=Table wobj0", "popup MoveJ",
                "popup MoveJ \"MoveAbsJ (MoveAbsJ : MoveAbsJ)\"", "popup MoveAbsJ");

            Assert.Contains("Instruction Template | [MoveJ (Move : Default)] | MoveL (Move : Default) | ---- | MoveAbsJ (MoveAbsJ : MoveAbsJ) | ----", host.Output);
            Assert.Contains("MoveL (Move : Default) | ---- | [MoveAbsJ (MoveAbsJ : MoveAbsJ)] | ----", host.Output);
            host.Run("popup MoveAbsJ \"MoveL (Move : Default)\"", "popup v1000 v100");
            Assert.Equal("wobj0", host.Task.ActiveWorkObject.Name);
            Assert.Equal(ABB.Robotics.RobotStudio.Stations.MotionType.Linear, host.Task.ActiveProcessDefinition.ActiveProcessTemplate.ActiveMotionType);
            // The captions are collected across every toolbar pane of the status bar, in order.
            string[] bar = UIEnvironment.StatusBar.Panes.Select(p => p.Control).OfType<ToolBarControl>()
                .SelectMany(t => t.CommandBar.Controls).Select(c => c.Caption).ToArray();
            Assert.Equal(new[] { "MoveL", "*", "v100", "z50", "Pen", "\\WObj:=wobj0" }, bar);
        }
    }
}
