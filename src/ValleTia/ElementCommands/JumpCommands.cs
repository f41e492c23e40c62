/*
 * Handles three RobotStudio jump buttons that move the robot to the selected target, move
 * instruction or joint target. Register attaches one update handler and one execute handler to all
 * three button IDs. The update handler enables a button only when no jump is running, the single
 * selected object matches that button's kind, and the owning task's IRC5 controller has
 * established its data. Execute starts Jump, which shows a progress bar and keeps the running
 * DoJump task in _currentJump until it ends.
 */
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio.UI;
using ValleTia.GUISupport;
using System;
using System.Threading.Tasks;

namespace ValleTia.ElementCommands
{
	public class JumpCommands
	{
		/// <summary>
		/// Non-null only while a jump runs; the update handler reads it to keep all three buttons
		/// from being enabled during that time.
		/// </summary>
		private static Task? _currentJump;

		public static void Register()
		{
			CommandBarButton.FromID("JumpToTarget").UpdateCommandUI += JumpCommands_UpdateCommandUI;
			CommandBarButton.FromID("JumpToMoveInstruction").UpdateCommandUI += JumpCommands_UpdateCommandUI;
			CommandBarButton.FromID("JumpToJointTarget").UpdateCommandUI += JumpCommands_UpdateCommandUI;

			CommandBarButton.FromID("JumpToTarget").ExecuteCommand += JumpTo_ExecuteCommand;
			CommandBarButton.FromID("JumpToMoveInstruction").ExecuteCommand += JumpTo_ExecuteCommand;
			CommandBarButton.FromID("JumpToJointTarget").ExecuteCommand += JumpTo_ExecuteCommand;
		}

		private static void JumpCommands_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e)
		{
			// Returns without setting Enabled, so a running jump never turns a button on.
			if (_currentJump is not null)
				return;

			var station = Station.ActiveStation;
			if (station is null || Selection.SelectedObjects.SingleSelectedObject is null)
				return;

			var moveInstruction = Selection.SelectedObjects.SingleSelectedObject as RsMoveInstruction;
			var target = Selection.SelectedObjects.SingleSelectedObject as RsTarget;
			var jointtarget = Selection.SelectedObjects.SingleSelectedObject as RsJointTarget;
			RsTask? task = null;

			if (jointtarget is not null)
			{
				if (e.Id != "JumpToJointTarget")
					return;
				task = jointtarget.Parent as RsTask;
			}
			else if (target is not null)
			{
				if (e.Id != "JumpToTarget")
					return;
				task = target.Parent as RsTask;
			}
			else if (moveInstruction is not null)
			{
				if (e.Id != "JumpToMoveInstruction")
					return;
				// A move instruction's parent is its path procedure, and that procedure's parent
				// is the task.
				task = moveInstruction.Parent.Parent as RsTask;
			}

			if (task is null)
				return;

			var controller = task.Parent as RsIrc5Controller;
			e.Enabled = controller is not null && controller.SystemState == SystemState.ControllerDataEstablished;
		}

		private static void JumpTo_ExecuteCommand(object sender, ExecuteCommandEventArgs e)
		{
			// Ampersands are stripped from the button caption before it becomes the progress bar
			// text, and the returned task is handed to CompletionTask.
			e.CompletionTask = Jump(CommandBarButton.FromID(e.Id).Caption.Replace("&", ""));
		}

		private static async Task Jump(string caption)
		{
			try
			{
				_ = ProgressPane.SetupProgressBar(caption, true);

				// Assigned before the await so the update handler already sees the running jump.
				_currentJump = DoJump();

				await _currentJump;
			}
			finally
			{
				// Runs even when DoJump throws, so the buttons do not stay blocked and the
				// progress bar is removed.
				_currentJump = null;
				_ = ProgressPane.RemoveProgressBar();
			}
		}

		private static async Task DoJump()
		{
			var station = Station.ActiveStation;
			if (station is null)
				return;

			var moveInstruction = Selection.SelectedObjects.SingleSelectedObject as RsMoveInstruction;
			var target = Selection.SelectedObjects.SingleSelectedObject as RsTarget;
			var jointtarget = Selection.SelectedObjects.SingleSelectedObject as RsJointTarget;
			RsTask? task = null;
			RsRobTarget? robtarget = null;

			if (moveInstruction is not null)
			{
				task = moveInstruction.Parent.Parent as RsTask ;
				var moduleName = ((RsPathProcedure)moveInstruction.Parent).ModuleName;
				var toPointArgument = moveInstruction.GetToPointArgument();
				// If the task or the ToPoint argument is missing, the instruction jumps directly
				// and DoJump returns without any robtarget lookup.
				if (task is not null && toPointArgument is not null)
				{
					var dataDeclaration = task.FindDataDeclarationFromModuleScope(toPointArgument.Value, moduleName);
					if (dataDeclaration is not null)
					{
						// If the declaration is not an RsRobTarget, robtarget stays null and the
						// check below ends DoJump.
						robtarget = dataDeclaration as RsRobTarget;
					}
				}
				else
				{
					try
					{
						if (!await (moveInstruction.JumpToAsync(true)))
							Logger.AddMessage(new LogMessage(ElementCommands.JUMP_FAILED_NO_VALID_CONFIGURATION_FOUND, LogMessageSeverity.Warning));
					}
					catch (Exception)
					{
						Logger.AddMessage(new LogMessage(ElementCommands.FAILED_TO_CALCULATE_CONFIGURATIONS, LogMessageSeverity.Warning));
					}
					return;
				}
			}
			else if (target is not null)
			{
				robtarget = target.RobTarget;
				task = target.Parent as RsTask; 
			}
			else if (jointtarget is not null)
			{
				try
				{
					if (!await (jointtarget.JumpToAsync(true)))
						Logger.AddMessage(new LogMessage(string.Format(ElementCommands.REVERSE_PATH_OUTSIDE_LIMITS, jointtarget.Name), LogMessageSeverity.Warning));
				}
				catch (Exception)
				{
					Logger.AddMessage(new LogMessage(ElementCommands.FAILED_TO_CALCULATE_CONFIGURATIONS, LogMessageSeverity.Warning));
				}
				return;
			}

			if (task is null || robtarget is null)
				return;

			bool checkconfig = (bool)Options.GetValue("RobotStudio", "Mechanism.JumpCheckConfig");

			// A direct jump happens when the target already has a configuration status above None,
			// or when the configuration check option is off. For example, status None with the
			// option on opens the configurations dialog instead.
			if (robtarget.ConfigurationStatus > ConfigurationStatus.None || !checkconfig)
				try
				{
					bool result;

					if (moveInstruction is not null)
						result = await(moveInstruction.JumpToAsync(true));
					else
						result = await (target.JumpToAsync(task.ActiveTool, true));


					if (result)
					{
						robtarget.ConfigurationStatus = ConfigurationStatus.Standard;
					}
					else if (robtarget.ConfigurationStatus > ConfigurationStatus.None)
					{
						var configuration = robtarget.ConfigurationData;
						Logger.AddMessage(new LogMessage(string.Format(ElementCommands.JUMP_FAILED_CONFIGURATION_NOT_VALID, configuration.Cf1, configuration.Cf4, configuration.Cf6, configuration.Cfx), LogMessageSeverity.Warning));
						await ShowConfigurationsDialog(target, moveInstruction);
					}
					else
						Logger.AddMessage(new LogMessage(ElementCommands.JUMP_FAILED_NO_VALID_CONFIGURATION_FOUND, LogMessageSeverity.Warning));
				}
				catch (Exception)
				{
					Logger.AddMessage(new LogMessage(ElementCommands.FAILED_TO_CALCULATE_CONFIGURATIONS, LogMessageSeverity.Warning));
				}
			else
				await ShowConfigurationsDialog(target, moveInstruction);
		}

		private static async Task ShowConfigurationsDialog(RsTarget target, RsMoveInstruction? mi)
		{
			using var dlg = new ConfigurationsDlg();
			// The move instruction is passed when there is one, and the dialog is shown only if
			// SetTarget returns true.
			if (await dlg.SetTarget(mi is null ? target : mi))
				_ = dlg.ShowDialog(UIEnvironment.MainWindow);
		}
	}
}
