using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ValleTia.GUISupport;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ValleTia.ElementCommands;

namespace ValleTia.ElementCommands
{
	/// <summary>
	/// Writes the mechanism's current pose into the data referenced by each selected move
	/// instruction.
	/// </summary>
	public class ModPos
	{
		internal static void Register()
		{
			CommandBarButton.FromID("ModifyModPos").UpdateCommandUI += ModPos_UpdateCommandUI;
			CommandBarButton.FromID("ModifyModPos").ExecuteCommand += ModPos_ExecuteCommand;
		}

		/// <summary>
		/// Update the ModPos command. This is enabled if every selected object is a move instruction
		/// whose task has a mechanism.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void ModPos_UpdateCommandUI(object? sender, UpdateCommandUIEventArgs e)
		{
			var station = Station.ActiveStation;
			// With no station or an empty selection, e.Enabled is not set here.
			if (station is not null && Selection.SelectedObjects.Count > 0)
			{
				e.Enabled = true;
				foreach (var item in Selection.SelectedObjects)
				{
					// A single selected object that is not a move instruction, or a task without a
					// mechanism, disables the command for the whole selection.
					if (item is not RsMoveInstruction mi)
					{
						e.Enabled = false;
						return;
					}

					var task = mi.Parent.Parent as RsTask;
					if (task!.Mechanism is null)
					{
						e.Enabled = false;
						return;
					}
				}					
			}
		}

		/// <summary>
		/// Fetch the work object for the given move instruction. If the instruction
		/// has no work object argument, wobj0 is looked up.
		/// </summary>
		/// <param name="moveinstr">move instruction whose work object to fetch</param>
		/// <returns>a work object</returns>
		private static RsWorkObject? GetWobj(RsMoveInstruction? moveinstr)
		{
			if (moveinstr is null)
				return null;

			RsPathProcedure path = (RsPathProcedure)moveinstr.Parent;
			RsTask? task = path.Parent as RsTask;
			if (task is null)
				return null;

			RsInstructionArgument? wobjArg = moveinstr.GetWObjArgument();
			// An absent argument, a disabled one, or an empty value falls back to "wobj0". The
			// lookup uses the scope of the instruction's module.
			var name = wobjArg is null || !wobjArg.Enabled || string.IsNullOrEmpty(wobjArg.Value) ? "wobj0" : wobjArg.Value;
			RsDataDeclaration dataDecl = task.FindDataDeclarationFromModuleScope(name, path.ModuleName);
			// Null when the name resolves to nothing or to a declaration of another type.
			return dataDecl as RsWorkObject;
		}

		/// <summary>
		/// Fetch the tool data for the given move instruction. If the instruction
		/// has no tool argument, tool0 is looked up.
		/// </summary>
		/// <param name="moveinstr">move instruction to fetch tool data for</param>
		/// <returns>tool data</returns>
		private static RsToolData? GetTool(RsMoveInstruction? moveinstr)
		{
			if (moveinstr is null)
				return null;

			RsPathProcedure path = (RsPathProcedure)moveinstr.Parent;
			RsTask? task = path.Parent as RsTask;
			if (task is null)
				return null;

			RsInstructionArgument? toolDataArg = moveinstr.GetToolArgument();
			// An absent argument, a disabled one, or an empty value falls back to "tool0", looked
			// up in the instruction's module scope.
			string name = toolDataArg is null || !toolDataArg.Enabled || string.IsNullOrEmpty(toolDataArg.Value) ? "tool0" : toolDataArg.Value;
			RsDataDeclaration dataDecl = task.FindDataDeclarationFromModuleScope(name, path.ModuleName);
			return dataDecl as RsToolData;
		}




		/// <summary>
		/// Updates the given joint target with current manipulator values.
		/// </summary>
		/// <param name="mi">the move instruction referencing the joint target</param>
		/// <param name="arg">the instruction argument of the move instruction referencing the joint target</param>
		private static void ModifyJointTarget(RsMoveInstruction? mi, RsInstructionArgument? arg)
		{
			if (mi is null)
				return;
			if (arg is null)
				return;

			RsPathProcedure? path = mi.Parent as RsPathProcedure;
			if (path is null)
				return;

			RsTask? task = path.Parent as RsTask;
			if (task is null)
				return;

			RsDataDeclaration dataDecl = task.FindDataDeclarationFromModuleScope(arg.Value, path.ModuleName);
			if (dataDecl is null)
				return;
			
			RsJointTarget? jointTarget = dataDecl as RsJointTarget;
			if (jointTarget is null)
				return;

			Mechanism? mechanism = task.Mechanism;
			if (mechanism is null)
				return;

			// May be null; it is passed on unchecked for the external axis lookup.
			RsWorkObject? wobj = GetWobj(mi);

			// Robot axes are written only for robot mechanisms. External axes are still written
			// whenever the task sits under an IRC5 controller.
			if (mechanism.MechanismType == MechanismType.Robot)
				jointTarget.SetRobotAxes(new RobotAxisValues(), mechanism, true);						//Modify joint targets (robot axes)

			var controller = task.Parent as RsIrc5Controller;
			if (controller is not null)
				jointTarget.SetExternalAxes(ElementCommandServices.GetExternalAxisValues(task, wobj), true);		//Modify joint targets (external axes)

			var logmsg = string.Format(ElementCommands.MODPOS_TARGET_UPDATED, jointTarget.Name);
			Logger.AddMessage(new LogMessage(logmsg));
		}





		/// <summary>
		/// Updates the given robot target with current manipulator posiition and orientation.
		/// </summary>
		/// <param name="mi">the move instruction referencing the robot target</param>
		/// <param name="arg">the instruction argument of the move instruction referencing the robot target</param>
		private static void ModifyRobTarget(RsMoveInstruction? mi, RsInstructionArgument? arg)
		{
			if (mi is null)
				return;
			if (arg is null)
				return;

			RsPathProcedure? path = mi.Parent as RsPathProcedure;
			if (path is null)
				return;

			RsTask? task = path.Parent as RsTask;
			if (task is null || task.ActiveTool is null)
				return;

			RsWorkObject? wobj = GetWobj(mi);
			if (wobj is null)
				return;

			RsToolData? tool = GetTool(mi);
			if (tool is null)
				return;

			// The stored pose is the tool expressed in the work object, so it only matches the
			// instruction when its tool and work object are the active ones. Otherwise log and
			// leave the target unchanged.
			if (task.ActiveTool != tool)
			{
				Logger.AddMessage(new LogMessage(ElementCommands.DIFFERENT_TOOL));
				return;
			}

			if (task.ActiveWorkObject != wobj)
			{
				Logger.AddMessage(new LogMessage(ElementCommands.DIFFERENT_WORKOBJECT));
				return;
			}

			// Calculate Matrix4 that is position from robot target
			Matrix4 mat = wobj.ObjectFrame.GlobalMatrix.Inverse() * tool.Frame.GlobalMatrix;

			RsDataDeclaration dataDecl = task.FindDataDeclarationFromModuleScope(arg.Value, path.ModuleName);
			if (dataDecl is null)
				return;

			RsRobTarget? robTarget = dataDecl as RsRobTarget;
			if (robTarget is null)
				return;

			// Example: an unrotated work object at global (1000, 0, 0) and a tool at (1200, 50,
			// 300) store a target at (200, 50, 300).
			robTarget.Frame.Matrix = mat;

			// Get configuration from current target.
			ConfigurationData config = task.Mechanism!.GetConfiguration();
			robTarget.ConfigurationData = config;

			// If a controller is present connected to the station try to get external axes 
			// values from it instead of manipulator´s current External axes values.
			var controller = task.Parent as RsIrc5Controller;
			// Controller external axis values are written first. For a multi-axis robot, the
			// integrated unit joint values are written after them.
			if (controller is not null)
				robTarget.SetExternalAxes(ElementCommandServices.GetExternalAxisValues(task, wobj), true);

			//If IRB data exist and this mechanism is active then set integrated units joint values!
			if (task.Mechanism.MultiAxisRobot)
				robTarget.SetExternalAxes(ElementCommandServices.GetIntegratedUnitsJointValues(task.Mechanism, true), false);

			// Marks the configuration as set, the same status JumpCommands assigns after a
			// successful jump.
			robTarget.ConfigurationStatus = ConfigurationStatus.Standard;

			var logmsg = string.Format(ElementCommands.MODPOS_TARGET_UPDATED, robTarget.Name);
			Logger.AddMessage(new LogMessage(logmsg));
		}






		/// <summary>
		/// Each selected move instruction is handled on its own. ToPoint takes precedence over
		/// ToJointPos, and other selected objects are skipped.
		/// </summary>
		private static void ModPos_ExecuteCommand(object? sender, ExecuteCommandEventArgs e)
		{
			var station = Station.ActiveStation;
			if (station is null)
				return;

			foreach (var item in Selection.SelectedObjects)
			{
				var moveInstruction = item as RsMoveInstruction;
				if (moveInstruction is not null)
				{
					var toPointArgument = moveInstruction.GetToPointArgument();
					var toJointPosArgument = moveInstruction.GetToJointPosArgument();
					if (toPointArgument is not null)
						ModifyRobTarget(moveInstruction, toPointArgument);
					else if (toJointPosArgument is not null)
						ModifyJointTarget(moveInstruction, toJointPosArgument);
				}
			}
		}
	}
}
