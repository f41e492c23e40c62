/*
 * Registers handlers for RobotStudio command-bar buttons looked up by ID, and implements those
 * commands. The commands turn a selected target or station-level frame into a workobject, remove
 * unused robtarget and jointtarget declarations from selected tasks or controllers, and run,
 * verify or reset robot configurations on paths, targets and move instructions. Each button has an
 * UpdateCommandUI handler that enables it from the active station and current selection, and an
 * ExecuteCommand handler that reads the selection again and relies on that filtering. The
 * conversion and cleanup commands group their changes into one undo step, and results go to the
 * RobotStudio logger. The AutoConfiguration handlers share a static flag that disables their
 * buttons while a configure or verify run is in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio;
using System.Threading.Tasks;
using RobApi = RobotStudio.API.Internal;

namespace ValleTia.ElementCommands
{
	// The handler for the CommandBarButton called "ConvertTargetToWorkobject", that convert RsTarget to a RsWorkObject
	internal sealed class ConvertTargetToWorkobjectCommandHandler
	{
		/// <summary>
		/// Wires both the frame and the target conversion buttons; handlers are attached with +=,
		/// so each extra call to Register adds another subscription and the command would run once
		/// per subscription.
		/// </summary>
		public static void Register()
		{
			ABB.Robotics.RobotStudio.Environment.CommandBarButton convertFrameToWorkobject = ABB.Robotics.RobotStudio.Environment.CommandBarButton.FromID("ConvertFrameToWorkobject");
			convertFrameToWorkobject.UpdateCommandUI += ConvertFrameToWorkobject_UpdateCommandUI;
			convertFrameToWorkobject.ExecuteCommand += ConvertFrameToWorkobject_ExecuteCommand;
			ABB.Robotics.RobotStudio.Environment.CommandBarButton convertTargetToWorkobject = ABB.Robotics.RobotStudio.Environment.CommandBarButton.FromID("ConvertTargetToWorkobject");
			convertTargetToWorkobject.UpdateCommandUI += ConvertTargetToWorkobject_UpdateCommandUI;
			convertTargetToWorkobject.ExecuteCommand += ConvertTargetToWorkobject_ExecuteCommand;
		}


		// Updates enabled state of the command
		private static void ConvertTargetToWorkobject_UpdateCommandUI(object sender, ABB.Robotics.RobotStudio.Environment.UpdateCommandUIEventArgs e)
		{
			// With no active station the handler returns without touching e.Enabled, so the button
			// keeps the event's default state.
			Station activeStation = Station.ActiveStation;
			if (activeStation == null)
			{
				return;
			}

			// The pattern test is false when SingleSelectedObject is null, so the button is
			// enabled only for exactly one selected RsTarget.
			e.Enabled = ABB.Robotics.RobotStudio.Selection.SelectedObjects.SingleSelectedObject is ABB.Robotics.RobotStudio.Stations.RsTarget;
		}


		// Converts the target to a regular workobject
		private static void ConvertTargetToWorkobject_ExecuteCommand(object sender, ABB.Robotics.RobotStudio.Environment.ExecuteCommandEventArgs e)
		{
			// There is no type or null check here; the handler depends on the update handler
			// having enabled the button only for a single selected RsTarget.
			RsTarget target = ABB.Robotics.RobotStudio.Selection.SelectedObjects.SingleSelectedObject as RsTarget;
			ABB.Robotics.RobotStudio.Environment.CommandBarControl commandBar = ABB.Robotics.RobotStudio.Environment.CommandBarButton.FromID(e.Id);
			// The button caption serves as both the undo step name and the confirmation dialog
			// title.
			string undoCaption = commandBar.Caption;

			// The step begins before the try block, so the finally block's EndUndoStep always
			// pairs with it, including the early return when the user cancels.
			ABB.Robotics.RobotStudio.Project.UndoContext.BeginUndoStep(undoCaption);
			try
			{
				// Searches the target's parent task for instructions that use its robtarget; if
				// there are any, the user must press OK, and any other answer returns with nothing
				// changed.
				RsInstruction[] instructions = ValleTia.ElementCommands.ElementCommandServices.FindReferencingInstructions(target.Parent as RsTask, target.RobTarget);
				if (instructions.Length > 0)
				{
					DialogResult result = MessageBox.Show(ElementCommands.CONVERT_TARGET_TO_WORKOBJECT_MESSAGE, undoCaption, MessageBoxButtons.OKCancel);
					if (result != DialogResult.OK)
					{
						return;
					}
				}

				RsWorkObject workObject;
				string message;
				LogMessageSeverity severity;
				// The service reports success as a bool and passes the new workobject out; on
				// failure workObject is not used.
				if (ValleTia.ElementCommands.ElementCommandServices.ConvertTargetToWorkobject(target, out workObject))
				{
					message = string.Format(ElementCommands.CONVERT_TARGET_TO_WORKOBJECT_SUCCEEDED, target.Name);
					severity = LogMessageSeverity.Information;
					// On success the selection is replaced with the new workobject, and it becomes
					// the task's active workobject; the cast requires the workobject's parent to
					// be an RsTask.
					ABB.Robotics.RobotStudio.Selection.SelectedObjects.Clear();
					ABB.Robotics.RobotStudio.Selection.SelectedObjects.Add(workObject);
					RsTask task = (RsTask)workObject.Parent;
					task.ActiveWorkObject = workObject;

				}
				else
				{
					message = string.Format(ElementCommands.CONVERT_TARGET_TO_WORKOBJECT_FAILED, target.Name);
					severity = LogMessageSeverity.Error;
				}

				ABB.Robotics.RobotStudio.Logger.AddMessage(new ABB.Robotics.RobotStudio.LogMessage(message, severity));
			}
			catch (ArgumentException)
			{
				// Only ArgumentException rolls back the changes made so far in the step; other
				// exceptions still reach EndUndoStep through finally and then propagate to the
				// caller.
				ABB.Robotics.RobotStudio.Project.UndoContext.CancelUndoStep(ABB.Robotics.RobotStudio.CancelUndoStepType.Rollback);
			}
			finally
			{
				ABB.Robotics.RobotStudio.Project.UndoContext.EndUndoStep();
			}
		}


		// Updates the state of the menu item
		private static void ConvertFrameToWorkobject_UpdateCommandUI(object sender, ABB.Robotics.RobotStudio.Environment.UpdateCommandUIEventArgs e)
		{
			Station activeStation = Station.ActiveStation;
			if (activeStation == null)
			{
				return;
			}

			// Only enable command if only one frame is selected
			ABB.Robotics.RobotStudio.Stations.Frame frame = ABB.Robotics.RobotStudio.Selection.SelectedObjects.SingleSelectedObject as ABB.Robotics.RobotStudio.Stations.Frame;
			// Frames whose parent is anything other than the station itself, for example frames
			// inside a component, leave the command disabled.
			e.Enabled = frame != null && frame.Parent is Station;
		}


		// Converts a frame to a workobject
		private static void ConvertFrameToWorkobject_ExecuteCommand(object sender, ABB.Robotics.RobotStudio.Environment.ExecuteCommandEventArgs e)
		{
			// None of these lookups is null-checked; the update handler guarantees an active
			// station and a single station-level frame, and the station's active task becomes the
			// owner of the new workobject.
			Station station = Station.ActiveStation;									// Get active station
			RsTask task = station.ActiveTask;											// Get active task in station
			Frame frame = ABB.Robotics.RobotStudio.Selection.SelectedObjects.SingleSelectedObject as Frame;	// Get selected frame object
			ABB.Robotics.RobotStudio.Environment.CommandBarControl commandBar = ABB.Robotics.RobotStudio.Environment.CommandBarButton.FromID(e.Id);

			ABB.Robotics.RobotStudio.Project.UndoContext.BeginUndoStep(commandBar.Caption);
			try
			{
				string message;
				LogMessageSeverity severity;
				RsWorkObject workObject;
				// The new workobject is created in the active task, which the success message then
				// names along with the frame.
				if (ValleTia.ElementCommands.ElementCommandServices.ConvertFrameToWorkobject(frame, task, out workObject))
				{
					message = string.Format(ElementCommands.CONVERT_FRAME_TO_WORKOBJECT_SUCCEEDED, frame.Name, task.Name);
					severity = LogMessageSeverity.Information;
					ABB.Robotics.RobotStudio.Selection.SelectedObjects.Clear();
					ABB.Robotics.RobotStudio.Selection.SelectedObjects.Add(workObject);
					task.ActiveWorkObject = workObject;
				}
				else
				{
					message = string.Format(ElementCommands.CONVERT_FRAME_TO_WORKOBJECT_FAILED, frame.Name);
					severity = LogMessageSeverity.Error;
				}

				ABB.Robotics.RobotStudio.Logger.AddMessage(new ABB.Robotics.RobotStudio.LogMessage(message, severity));
			}
			catch (ArgumentException)
			{
				ABB.Robotics.RobotStudio.Project.UndoContext.CancelUndoStep(ABB.Robotics.RobotStudio.CancelUndoStepType.Rollback);
			}
			finally
			{
				ABB.Robotics.RobotStudio.Project.UndoContext.EndUndoStep();
			}
		}
	}


	// Command for cleaning task
	public static class CleanTask
	{
		public static void Register()
		{
			// One button, "RemoveUnusedTargets", drives this cleanup command.
			ABB.Robotics.RobotStudio.Environment.CommandBarButton removeUnusedDataDeclarationsButton = ABB.Robotics.RobotStudio.Environment.CommandBarButton.FromID("RemoveUnusedTargets");
			removeUnusedDataDeclarationsButton.UpdateCommandUI += RemoveUnusedTargets_UpdateCommandUI;
			removeUnusedDataDeclarationsButton.ExecuteCommand += RemoveUnusedTargets_ExecuteCommand;
		}


		// Updates the UI of the Remove unused targets
		private static void RemoveUnusedTargets_UpdateCommandUI(object sender, ABB.Robotics.RobotStudio.Environment.UpdateCommandUIEventArgs e)
		{
			{
				// Enabling requires a non-empty selection made up only of RsTask and
				// RsIrc5Controller objects; for example, a task plus a controller enables the
				// button, while a task plus a target leaves it disabled.
				Station activeStation = Station.ActiveStation;
				if (activeStation != null)
				{
					var sel = ABB.Robotics.RobotStudio.Selection.SelectedObjects;
					if (sel.Count == 0)
					{
						return; //no selection: don't enable control
					}

					foreach (var o in sel)
					{
						if (!(o is RsTask) && !(o is RsIrc5Controller))
						{
							return; //not all objects are either task or controllers
						}
					}
					e.Enabled = true;
				}
			}
		}


		// Called to execute a command
		private static void RemoveUnusedTargets_ExecuteCommand(object sender, ABB.Robotics.RobotStudio.Environment.ExecuteCommandEventArgs e)
		{
			Station activeStation = Station.ActiveStation;
			if (activeStation == null)
			{
				return;
			}

			// Only declarations of these two RAPID data types are candidates for removal; other
			// unused data is kept.
			string[] dataTypes = { "robtarget", "jointtarget" };

			// One undo step covers removals across every selected task and controller, so a single
			// undo restores them all.
			ABB.Robotics.RobotStudio.Project.UndoContext.BeginUndoStep(ElementCommands.UNDO_REMOVE_UNUSED_TARGETS);

			try
			{
				int num_removed = 0;
				var removed = new List<RsDataDeclaration>();
				// Each selected object is either a task, cleaned directly, or a controller, whose
				// tasks are all cleaned; the cast in the else branch relies on the update
				// handler's type filter.
				foreach (var o in ABB.Robotics.RobotStudio.Selection.SelectedObjects)
				{
					List<RsDataDeclaration> decls;

					var task = o as RsTask;
					if (task != null)
					{
						// target in a task selected
						decls = task.RemoveUnusedDataDeclarations(dataTypes);
						// num_removed is kept alongside the removed list and always equals its
						// final count.
						num_removed += decls.Count;
					}
					else //an RsIrc5Controller;
					{
						decls = new List<RsDataDeclaration>();

						// controller selected, remove unused declarations from all tasks
						var controller = (RsIrc5Controller)o;
						foreach (var t in controller.Tasks)
						{
							var taskDecls = t.RemoveUnusedDataDeclarations(dataTypes);
							num_removed += taskDecls.Count;
							decls.AddRange(taskDecls);
						}
					}
					removed.AddRange(decls);
				}

				//log removed declarations
				string msg = ElementCommands.DECLARATION_SUCCESSFULLY_REMOVED;
				// Each removed declaration gets its own log line before the summary; for example,
				// 3 removals in one task and 2 in another give five name lines followed by a
				// summary reporting 5.
				foreach (var rd in removed)
				{
					ABB.Robotics.RobotStudio.Logger.AddMessage(new ABB.Robotics.RobotStudio.LogMessage(
						string.Format(msg, rd.Name)));
				}

				// When nothing was removed, a separate "none found" message is logged instead of a
				// count of zero.
				string result = (num_removed > 0) ? string.Format(ElementCommands.REMOVE_UNUSED_TARGETS_SUCCESS, num_removed) : ElementCommands.NO_UNUSED_TARGETS_FOUND;
				ABB.Robotics.RobotStudio.Logger.AddMessage(new ABB.Robotics.RobotStudio.LogMessage(result));
			}
			finally
			{
				ABB.Robotics.RobotStudio.Project.UndoContext.EndUndoStep();
			}
		}
	}


	/// <summary>
	/// Configure, verify and reset commands for robot configuration on paths, targets and move
	/// instructions.
	/// </summary>
	public static class AutoConfiguration
	{
		/// <summary>
		/// True while a configure or verify run is active; the update handlers return early while
		/// it is set, leaving those buttons disabled until the run's finally block clears it.
		/// </summary>
		private static bool _autoConfInRunMode;

		public static void Register()
		{
			// Event handler registration for auto configuration commands

			ABB.Robotics.RobotStudio.Environment.CommandBarButton setAutoConfiguration = ABB.Robotics.RobotStudio.Environment.CommandBarButton.FromID("ConfigurePath");
			// ConfigurePath and VerifyConfigurations share one enable rule, and
			// ResetConfigurations and ResetConfiguration share both their enable and execute
			// handlers.
			setAutoConfiguration.UpdateCommandUI += Configuration_UpdateCommandUI;
			setAutoConfiguration.ExecuteCommand += Configuration_ExecuteCommand;

			ABB.Robotics.RobotStudio.Environment.CommandBarButton verifyConfigurations = ABB.Robotics.RobotStudio.Environment.CommandBarButton.FromID("VerifyConfigurations");
			verifyConfigurations.UpdateCommandUI += Configuration_UpdateCommandUI;
			verifyConfigurations.ExecuteCommand += VerifyConfiguration_ExecuteCommand;

			ABB.Robotics.RobotStudio.Environment.CommandBarButton buttonResetConfigurations = ABB.Robotics.RobotStudio.Environment.CommandBarButton.FromID("ResetConfigurations");
			buttonResetConfigurations.UpdateCommandUI += ResetConfiguration_UpdateCommandUI;
			buttonResetConfigurations.ExecuteCommand += ResetConfiguration_ExecuteCommand;

			ABB.Robotics.RobotStudio.Environment.CommandBarButton buttonResetConfiguration = ABB.Robotics.RobotStudio.Environment.CommandBarButton.FromID("ResetConfiguration");
			buttonResetConfiguration.UpdateCommandUI += ResetConfiguration_UpdateCommandUI;
			buttonResetConfiguration.ExecuteCommand += ResetConfiguration_ExecuteCommand;
		}

		private static void Configuration_UpdateCommandUI(object sender, ABB.Robotics.RobotStudio.Environment.UpdateCommandUIEventArgs e)
		{
			Station activeStation = Station.ActiveStation;
			if (activeStation != null)
			{
				{
					if (_autoConfInRunMode)
						return;

					RsPathProcedure path = ABB.Robotics.RobotStudio.Selection.SelectedObjects.SingleSelectedObject as RsPathProcedure;
					if (path == null)
						return;

					// A path's parent's parent must be a controller in Motor_On state; paths under
					// anything else, or with motors off, keep the button disabled.
					RsIrc5Controller controller = path.Parent.Parent as RsIrc5Controller;
					if (controller == null || controller.SystemState != SystemState.Motor_On)
						return;

                    // Button is only enabled if at least 2 move instructions (required for a path calculation)
                    e.Enabled = path.Instructions.OfType<RsMoveInstruction>().Count(mi => mi.GetToPointArgument() != null) >= 2;
				}
			}
		}

        /// <summary>
        /// Declared async void, so the UI event returns at the first await while the run continues;
        /// the outer catch logs any exception instead of letting it escape to the event loop.
        /// </summary>
        private static async void Configuration_ExecuteCommand(object sender, ABB.Robotics.RobotStudio.Environment.ExecuteCommandEventArgs e)
		{
			Station station = Station.ActiveStation;
			if (station == null)
				return;

			try
			{
				// The flag is set before any work and cleared in finally, so every return path
				// below re-enables the buttons.
				_autoConfInRunMode = true;
                RsPathProcedure path = ABB.Robotics.RobotStudio.Selection.SelectedObjects.SingleSelectedObject as RsPathProcedure;

                QualeLia.AdditionalTools.CKT_AutoConfiguration autoConfig;
                try
                {
                    // The second argument is false here and true in the verify handler.
                    autoConfig = new QualeLia.AdditionalTools.CKT_AutoConfiguration(path, false);

                    // If the first target has no configuration yet, the user must choose one in
                    // the dialog, and cancelling stops the run; the object is then rebuilt because
                    // the target data it was built from have changed.
                    if (!autoConfig.FirstTargetConfigured)
                    {
                        // Show multi-configuration dialog to have user specify multi-configuration data for startup target
                        if (!await ShowConfigurationsDialog(autoConfig.GetFirstTarget(), autoConfig.GetFirstInstruction()))
                            return;

                        // Get new instance since the data have changed
                        autoConfig = new QualeLia.AdditionalTools.CKT_AutoConfiguration(path, false);
                    }
                }
                catch (ApplicationException exc)
                {
                    ABB.Robotics.RobotStudio.Logger.AddMessage(new ABB.Robotics.RobotStudio.LogMessage(exc.Message, ABB.Robotics.RobotStudio.LogMessageSeverity.Error));
                    return;
                }
                catch (Exception exc)
                {
                    // The button caption is used when the sender is a CommandBarButton and an
                    // empty string otherwise; the log message names the caption and the path, and
                    // the full exception goes to the application log.
                    string btnText = sender is ABB.Robotics.RobotStudio.Environment.CommandBarButton ?
                        (sender as ABB.Robotics.RobotStudio.Environment.CommandBarButton).Caption : "";
                    ABB.Robotics.RobotStudio.Logger.AddMessage(new ABB.Robotics.RobotStudio.LogMessage(
                        string.Format(ElementCommands.CONFIGURATION_CMD_FAILED_CORRUPT_DATA, btnText, path.DisplayName),
                        ABB.Robotics.RobotStudio.LogMessageSeverity.Error));
                    ABB.Robotics.RobotStudio.Diagnostics.ApplicationLogger.LogException(exc, false);
                    return;
                }


                #region Execute autoconfiguration

                // On success, joint values are then committed for each mechanical unit of the
                // task's mechanism; any exception there is caught and ignored, so the success
                // message already logged stands.
                if (autoConfig.Execute())
                {
                    ABB.Robotics.RobotStudio.Logger.AddMessage(new ABB.Robotics.RobotStudio.LogMessage(ElementCommands.AUTOCONFIGURATION_DONE + path.DisplayName));

                    // Broadcast values to virtual controller
                    try
                    {
                        RsTask task = (RsTask)path.Parent;
                        RsIrc5Controller controller = (RsIrc5Controller)task.Parent;
                        var mechUnits = controller.FindMechanicalUnitsByMechanism(task.Mechanism);
                        
                        foreach (var mecUnit in mechUnits)
                        {
                            await RobApi.ControllerHelper.CommitJointValues(mecUnit.Mechanism);
                        }
                    }
                    catch (Exception) { }
                }
                else
                {
                    // On failure, a warning names the object's CurrentTarget.
                    ABB.Robotics.RobotStudio.Logger.AddMessage(new ABB.Robotics.RobotStudio.LogMessage(ElementCommands.AUTO_CONFIGURATION_APP +
                        string.Format(ElementCommands.CONFIGURATION_JUMPTO_FAILED, autoConfig.CurrentTarget), ABB.Robotics.RobotStudio.LogMessageSeverity.Warning));
                }
                #endregion
            }
			catch (Exception exc)
			{
				ABB.Robotics.RobotStudio.Diagnostics.ApplicationLogger.LogException(exc, false);
			}
			finally
			{
				_autoConfInRunMode = false;
			}
		}

		/// <summary>
		/// Verify follows the same sequence as configure but runs synchronously, constructs with
		/// true, shows no dialog and commits no joint values.
		/// </summary>
		private static void VerifyConfiguration_ExecuteCommand(object sender, ABB.Robotics.RobotStudio.Environment.ExecuteCommandEventArgs e)
		{
			Station station = Station.ActiveStation;
			if (station == null)
				return;

			try
			{
				_autoConfInRunMode = true;
				RsPathProcedure path = ABB.Robotics.RobotStudio.Selection.SelectedObjects.SingleSelectedObject as RsPathProcedure;

                QualeLia.AdditionalTools.CKT_AutoConfiguration autoConfig;
                try
                {
                    autoConfig = new QualeLia.AdditionalTools.CKT_AutoConfiguration(path, true);
                }
                catch (ApplicationException exc)
                {
                    ABB.Robotics.RobotStudio.Logger.AddMessage(new ABB.Robotics.RobotStudio.LogMessage(exc.Message, ABB.Robotics.RobotStudio.LogMessageSeverity.Error));
                    return;
                }
                catch (Exception exc)
                {
                    string btnText = sender is ABB.Robotics.RobotStudio.Environment.CommandBarButton ?
                        (sender as ABB.Robotics.RobotStudio.Environment.CommandBarButton).Caption : "";
                    ABB.Robotics.RobotStudio.Logger.AddMessage(new ABB.Robotics.RobotStudio.LogMessage(
                        string.Format(ElementCommands.CONFIGURATION_CMD_FAILED_CORRUPT_DATA, btnText, path.DisplayName),
                        ABB.Robotics.RobotStudio.LogMessageSeverity.Error));
                    ABB.Robotics.RobotStudio.Diagnostics.ApplicationLogger.LogException(exc, false);
                    return;
                }


                #region Execute autoconfiguration

                if (autoConfig.Verify())
                {
                    ABB.Robotics.RobotStudio.Logger.AddMessage(new ABB.Robotics.RobotStudio.LogMessage(ElementCommands.VERIFYCONFIGURATION_DONE + path.DisplayName));
                }
                else
                {
                    ABB.Robotics.RobotStudio.Logger.AddMessage(new ABB.Robotics.RobotStudio.LogMessage(ElementCommands.AUTO_CONFIGURATION_APP +
                        string.Format(ElementCommands.CONFIGURATION_JUMPTO_FAILED, autoConfig.CurrentTarget), ABB.Robotics.RobotStudio.LogMessageSeverity.Warning));
                }
                #endregion
            }
			catch (Exception exc)
			{
				ABB.Robotics.RobotStudio.Diagnostics.ApplicationLogger.LogException(exc, false);
			}
			finally
			{
				_autoConfInRunMode = false;
			}
		}

		/// <summary>
		/// Unlike configure and verify, reset is enabled for any selection whenever a station
		/// exists and no run is active; the execute handler skips objects of unsupported types.
		/// </summary>
		private static void ResetConfiguration_UpdateCommandUI(object sender, ABB.Robotics.RobotStudio.Environment.UpdateCommandUIEventArgs e)
		{
			Station activeStation = Station.ActiveStation;
			if (activeStation != null)
			{
				{
					if (_autoConfInRunMode)
						return;
					
					e.Enabled = true;
				}
			}
		}

		private static void ResetConfiguration_ExecuteCommand(object sender, ABB.Robotics.RobotStudio.Environment.ExecuteCommandEventArgs e)
		{
			Station station = Station.ActiveStation;
			if (station == null)
				return;

			// Paths reset every robtarget their move instructions use, a target resets only
			// itself, and a move instruction resets only the target named by its ToPoint.
			foreach (var selectedObject in ABB.Robotics.RobotStudio.Selection.SelectedObjects)
			{
				if (selectedObject is RsPathProcedure)
					ResetPath((RsPathProcedure)selectedObject);
				else if (selectedObject is RsTarget)
				{
					RsTarget target = (RsTarget)selectedObject;
					target.RobTarget.ConfigurationStatus = ConfigurationStatus.Original;
				}
				else if (selectedObject is RsMoveInstruction)
				{
					RsMoveInstruction mi = (RsMoveInstruction)selectedObject;
					// The instruction's parent's parent is taken as the task; with no ToPoint
					// argument, toPoint is null and the name lookup is expected to find no target.
					RsTask task = (RsTask)mi.Parent.Parent;
					string toPoint = mi.GetToPointArgument()?.Value;
					RsTarget target = task.Targets.FirstOrDefault(f => f.Name == toPoint);
					if (target != null)
						target.RobTarget.ConfigurationStatus = ConfigurationStatus.Original;
				}
			}

			// Clears the flag that ResetPath sets for each selected path.
			_autoConfInRunMode = false;
		}

		/// <summary>
		/// For each move instruction, the ToPoint, CirPoint and ViaPoint arguments are each
		/// resolved by name to the first matching robtarget among the task's data declarations and
		/// set back to Original; arguments with no matching declaration are skipped.
		/// </summary>
		private static void ResetPath(RsPathProcedure path)
		{
			RsTask task = path.Parent as RsTask;
			_autoConfInRunMode = true;
			foreach (RsMoveInstruction mi in path.Instructions.OfType<RsMoveInstruction>())
			{
				RsInstructionArgument ia = mi.GetToPointArgument();
				if (ia != null)
				{
					RsRobTarget target = task.DataDeclarations.OfType<RsRobTarget>().Where(d => d.Name == ia.Value).FirstOrDefault();
					if (target != null)
						target.ConfigurationStatus = ConfigurationStatus.Original;
				}

				ia = mi.GetCirPointArgument();
				if (ia != null)
				{
					RsRobTarget target = task.DataDeclarations.OfType<RsRobTarget>().Where(d => d.Name == ia.Value).FirstOrDefault();
					if (target != null)
						target.ConfigurationStatus = ConfigurationStatus.Original;
				}

				ia = mi.GetViaPointArgument();
				if (ia != null)
				{
					RsRobTarget target = task.DataDeclarations.OfType<RsRobTarget>().Where(d => d.Name == ia.Value).FirstOrDefault();
					if (target != null)
						target.ConfigurationStatus = ConfigurationStatus.Original;
				}
			}
		}

		/// <summary>
		/// Returns false only when SetTarget succeeds and the user then cancels the dialog; if
		/// SetTarget returns false, the &amp;&amp; short-circuits, the dialog never opens and the
		/// result is true.
		/// </summary>
		private static async Task<bool> ShowConfigurationsDialog(RsTarget target, RsMoveInstruction mi)
		{
            using ConfigurationsDlg dlg = new ConfigurationsDlg();
            // The move instruction is preferred as the dialog's subject, and the target is used
            // only when no instruction is given.
            if (await dlg.SetTarget(mi ?? (ABB.Robotics.RobotStudio.ProjectObject)target) &&
                dlg.ShowDialog(ABB.Robotics.RobotStudio.Environment.UIEnvironment.MainWindow) == DialogResult.Cancel)
				return false;
			return true;
		}
	}
}
