/*
 * Builds context-menu submenus that insert move instructions for the selected targets into a path
 * procedure. Register hooks two existing popups, so each time one opens it gets one submenu per
 * path procedure of the targets' task. Opening a path submenu lists <First>, <Last> and every
 * instruction already in that path. A click passes the current selection and the insertion point
 * to AddTargetsToPath, which creates all the move instructions inside one undo step and rolls it
 * back when the user cancels or an exception is thrown.
 */
using System;
using System.Windows.Forms;

using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using static ABB.Robotics.RobotStudio.Project;
using ABB.Robotics.RobotStudio.Stations;

namespace ValleTia.ElementCommands
{
	public class AddTargetsToPathCommandHandler
	{
		// Register for popups in TargetGroups
		public static void Register()
		{
			// The Cartesian-target and joint-target menus share one handler, so both show the same
			// path list for the current selection.
			CommandBarPopup mcbp = CommandBarPopup.FromID("MenuTargetAddToPathGroup");
			mcbp.UpdateContent += new EventHandler(AddTargetsToPathCommandHandler_Popup);
			mcbp = CommandBarPopup.FromID("MenuJointTargetAddToPathGroup");
			mcbp.UpdateContent += new EventHandler(AddTargetsToPathCommandHandler_Popup);
		}

		/// <summary>
		/// The type of the first element picks the branch, and the foreach casts every element to
		/// that type. A cast failure ends up in the catch below and rolls back the whole step.
		/// </summary>
		private static void AddTargetsToPath(RsPathProcedure pathproc, object[] targets, RsInstruction insertAfter, bool insertFirstInPath)
		{
			if (pathproc == null)
			{
				return;
			}
			RsTask task = pathproc.Parent as RsTask;
			if (task == null)
			{
				return;
			}
			if (targets.Length == 0)
			{
				return;
			}

			// cancel decides whether the finally block rolls back, and count drives the summary
			// message. The early returns when no process template exists leave cancel false, so
			// nothing is rolled back and no message is logged.
			bool cancel = false;
			int count = 0;

			// All insertions belong to this single undo step, so one undo removes the whole batch.
			UndoContext.BeginUndoStep(ElementCommands.UNDO_ADD_TARGETS_TO_PATH);
			UndoContext.CurrentUndoStepName = ElementCommands.UNDO_ADD_TARGETS_TO_PATH;
			try
			{
				if (targets[0] is RsTarget)
				{
					// Only the tool is checked here because each Cartesian target supplies its own
					// work object when the instruction is created.
					if (NotifyIfDefaultData(task.ActiveTool, null) == false)
					{
						cancel = true;
						return;
					}
					bool exists = ProcessTemplateServices.ProcessTemplateThatSupportsOperationExists(typeof(RsTarget));
					if (exists == false)
					{
						return;
					}
					foreach (RsTarget target in targets)
					{
						count++;
						RsMoveInstruction mi = ElementCommandServices.CreateMoveInstruction(target.WorkObject, target, task.ActiveTool, MotionType.Joint);

						// insertAfter takes priority over insertFirstInPath. Passing a null anchor
						// is the path used for the <First> button. Otherwise the instruction is
						// appended.
						if (insertAfter != null)
						{
							pathproc.Instructions.Add(mi, insertAfter);
						}
						else if (insertFirstInPath == true)
						{
							pathproc.Instructions.Add(mi, null);
						}
						else
						{
							pathproc.Instructions.Add(mi);
						}
					}
				}
				else if (targets[0] is RsJointTarget)
				{
					// Joint targets use the task's active work object for their arguments, so both
					// the tool and that work object are checked.
					if (NotifyIfDefaultData(task.ActiveTool, task.ActiveWorkObject) == false)
					{
						cancel = true;
						return;
					}
					bool exists = ProcessTemplateServices.ProcessTemplateThatSupportsOperationExists(typeof(RsJointTarget));
					if (exists == false)
					{
						return;
					}
					foreach (RsJointTarget target in targets)
					{
						count++;
						RsMoveInstruction mi = ElementCommandServices.CreateMoveInstruction(target);
						if (insertAfter != null)
						{
							pathproc.Instructions.Add(mi, insertAfter);
						}
						else if (insertFirstInPath == true)
						{
							pathproc.Instructions.Add(mi, null);
						}
						else
						{
							pathproc.Instructions.Add(mi);
						}

						// Work object and tool arguments are attached only after the instruction
						// has been added to the path.
						ElementCommandServices.AddInstructionArgumentsToMoveInstruction(mi, task.ActiveWorkObject, task.ActiveTool);
					}
				}
			}
			catch (Exception)
			{
				// This also catches the ArgumentNullException that NotifyIfDefaultData throws for
				// a missing active tool.
				cancel = true;
				Logger.AddMessage(new LogMessage(ElementCommands.ADD_TARGETS_TO_PATH_FAILED, LogMessageSeverity.Error));
			}
			finally
			{
				// The finally block also runs on the early returns inside try, so EndUndoStep
				// always pairs with BeginUndoStep.
				if (cancel == true)
				{
					UndoContext.CancelUndoStep(CancelUndoStepType.Rollback);
				}
				UndoContext.EndUndoStep();
				// The count is reported only when instructions were created and not rolled back.
				if (count > 0 && cancel == false)
				{
					ABB.Robotics.RobotStudio.Logger.AddMessage(new LogMessage(count.ToString() + " " + ElementCommands.MOVEINSTRUCTIONS_CREATED, LogMessageSeverity.Information));
				}
			}
		}

		private static void AddTargetsToPathCommandHandler_Popup(object sender, EventArgs e)
		{
			CommandBarPopup mcbp = (CommandBarPopup)sender;
			// The popup is rebuilt on every open; without clearing it, entries would pile up.
			mcbp.Controls.Clear();

			TargetsChecker targetsChecker = new TargetsChecker(Selection.SelectedObjects);
			// If the selection fails the check, the popup is left empty.
			if (targetsChecker.TargetsValid == false)
			{
				return;
			}

			foreach (RsPathProcedure pathproc in targetsChecker.Task.PathProcedures)
			{
				// When a local module name is set, only path procedures declared in that module
				// are offered.
				if (targetsChecker.LocalModuleName != null)
				{
					if (pathproc.ModuleName != targetsChecker.LocalModuleName)
					{
						continue;
					}
				}

				CommandBarPopup cbp = new CommandBarPopup(null, pathproc.DisplayName);
				// The Tag carries the path procedure to path_PathPopup and on to the
				// <First>/<Last> buttons.
				cbp.Tag = pathproc;
				cbp.UpdateContent += new EventHandler(path_PathPopup);

				mcbp.Controls.Add(cbp);
			}
		}

		private static void path_PathPopup(object sender, EventArgs e)
		{
			CommandBarPopup cbp = sender as CommandBarPopup;
			RsPathProcedure pathproc = cbp.Tag as RsPathProcedure;
			cbp.Controls.Clear();

			CommandBarButton cbb;
			cbb = new CommandBarButton("FIRST", "<" + ElementCommands.PATH_POPUP_FIRST + ">");
			cbb.Tag = pathproc;
			cbb.ExecuteCommand += new ExecuteCommandEventHandler(firstButton_ExecuteCommand);
			cbb.UpdateCommandUI += new UpdateCommandUIEventHandler(firstButton_UpdateCommandUI);
			cbp.Controls.Add(cbb);

			cbb = new CommandBarButton("LAST", "<" + ElementCommands.PATH_POPUP_LAST + ">");
			cbb.Tag = pathproc;
			cbb.ExecuteCommand += new ExecuteCommandEventHandler(lastButton_ExecuteCommand);
			cbb.UpdateCommandUI += new UpdateCommandUIEventHandler(lastButton_UpdateCommandUI);
			cbp.Controls.Add(cbb);

			// The separator is added only when instruction buttons follow it.
			if (pathproc.Instructions.Count > 0)
			{
				cbp.Controls.Add(new CommandBarSeparator());
			}

			foreach (RsInstruction instruction in pathproc.Instructions)
			{
				// The label is the instruction name followed by its via, to and circle point
				// values. When there is no to point, the joint position value is used instead.
				string text = instruction.Name;
				if (instruction is RsMoveInstruction)
				{
					RsMoveInstruction mi = instruction as RsMoveInstruction;
					RsInstructionArgument argVia = mi.GetViaPointArgument();
					if (argVia != null)
					{
						text += " " + argVia.Value;
					}
					RsInstructionArgument argTo = mi.GetToPointArgument();
					if (argTo != null)
					{
						text += " " + argTo.Value;
						RsInstructionArgument argCir = mi.GetCirPointArgument();
						if (argCir != null)
						{
							text += " " + argCir.Value;
						}
					}
					else
					{
						RsInstructionArgument argToJoint = mi.GetToJointPosArgument();
						if (argToJoint != null)
						{
							text += " " + argToJoint.Value;
						}
					}
				}
				cbb = new CommandBarButton(null, text);
				// The Tag keeps the instruction itself, so the click handler can find both the
				// insertion anchor and its parent path.
				cbb.Tag = instruction;
				cbb.ExecuteCommand += new ExecuteCommandEventHandler(instructionButton_ExecuteCommand);
				cbb.UpdateCommandUI += new UpdateCommandUIEventHandler(instructionButton_UpdateCommandUI);

				cbp.Controls.Add(cbb);
			}
		}

		private static void instructionButton_ExecuteCommand(object sender, ExecuteCommandEventArgs e)
		{
			Station station = Station.ActiveStation;
			if (station == null)
			{
				return;
			}
			CommandBarButton cbb = sender as CommandBarButton;
			RsInstruction instruction = cbb.Tag as RsInstruction;
			RsPathProcedure pathproc = instruction.Parent as RsPathProcedure;

			object[] selection = Selection.SelectedObjects.ToArray();
			// Each target is inserted right after the same anchor, so each new instruction lands
			// before the previous one. With selection A,B,C reversed to C,B,A, the path grows X,C
			// then X,B,C then X,A,B,C, which keeps the selection order.
			Array.Reverse(selection);

			AddTargetsToPath(pathproc, selection, instruction, false);
		}

		private static void instructionButton_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e)
		{
			e.Enabled = true;
		}

		private static void b_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e)
		{
			e.Enabled = true;
		}

		private static void firstButton_ExecuteCommand(object sender, ExecuteCommandEventArgs e)
		{
			Station station = Station.ActiveStation;
			if (station == null)
			{
				return;
			}

			CommandBarButton cbb = sender as CommandBarButton;
			if (cbb == null)
			{
				return;
			}
			RsPathProcedure pathproc = cbb.Tag as RsPathProcedure;
			object[] selection = Selection.SelectedObjects.ToArray();
			// Inserting each target at the front also reverses order, so the same reversal applies
			// here.
			Array.Reverse(selection);
			AddTargetsToPath(pathproc, selection, null, true);
		}

		private static void firstButton_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e)
		{
			e.Enabled = true;
		}

		private static void lastButton_ExecuteCommand(object sender, ExecuteCommandEventArgs e)
		{
			Station station = Station.ActiveStation;
			if (station == null)
			{
				return;
			}

			CommandBarButton cbb = sender as CommandBarButton;
			if (cbb == null)
			{
				return;
			}
			RsPathProcedure pathproc = cbb.Tag as RsPathProcedure;
			object[] selection = Selection.SelectedObjects.ToArray();
			// Appending keeps the selection order, so no reversal is needed.
			AddTargetsToPath(pathproc, selection, null, false);
		}

		private static void lastButton_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e)
		{
			e.Enabled = true;
		}

		/// <summary>
		/// Notifies if the tool or wobj indicate default usage
		/// </summary>
		/// <param name="tool">mandatory</param>
		/// <param name="workobject">optional</param>
		/// <returns>true if the notification has been suppressed by the user or continue is selected</returns>
		private static bool NotifyIfDefaultData(RsToolData tool, RsWorkObject workobject)
		{
			// The tool is required; the work object may be null, and a null work object is never
			// flagged.
			if (tool == null) throw new ArgumentNullException();

			bool notificationsOn = (bool)ABB.Robotics.RobotStudio.Options.GetValue("RobotStudio",
			  "Rapid.NotificationDefaultDataUsage");

			// When the option is off, no dialog is shown and the caller always continues.
			if (notificationsOn == false) return true;

			string notifyTool = string.Empty;
			string notifyWobj = string.Empty;
			// Case-insensitive match against the default names; a non-empty string tells the
			// dialog which item to mention.
			if (string.Compare(tool.Name, "tool0", true) == 0)
			{
				notifyTool = "tool0";
			}
			if (workobject != null && string.Compare(workobject.Name, "wobj0", true) == 0)
			{
				notifyWobj = "wobj0";
			}
			if (notifyTool.Length > 0 || notifyWobj.Length > 0)
			{
				bool neverShowAgain = false;
				ValleTia.GUISupport.MessageBoxExButtons result =
				  Notifications.DefaultDataNotRecommendedContinue(null, notifyTool, notifyWobj, ref neverShowAgain);

				// Ticking the box turns the option off globally, so later calls return true at the
				// check above.
				if (neverShowAgain)
				{
					ABB.Robotics.RobotStudio.Options.SetValue("RobotStudio",
					  "Rapid.NotificationDefaultDataUsage", false);
				}

				// Only No_Cancel aborts the operation; every other result counts as continue.
				if (result == ValleTia.GUISupport.MessageBoxExButtons.No_Cancel)
				{
					return false;
				}
			}
			return true;
		}
	}
}
