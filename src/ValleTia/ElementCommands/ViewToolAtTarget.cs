/*
 * Shows a chosen robot tool as temporary graphics placed at each selected target, joint target or
 * move instruction. Register hooks a command-bar list that offers one entry per tool of each
 * robot, and it also tracks the active project. The static fields hold the station, the chosen
 * tool and the graphics drawn for each selected object. Choosing an entry draws the tool for the
 * current selection, and after that selection events add or remove graphics object by object.
 * Choosing the same entry again, changing project or changing that robot clears everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio.Stations.Forms;
using RobotStudio.API.Internal;

namespace ValleTia.ElementCommands
{
	class ViewToolAtTarget
	{
		static Station m_Station = null;
		static ToolInfo m_ToolAtTarget = null;
		static Dictionary<object, List<TemporaryGraphic>> m_TempTools = new Dictionary<object, List<TemporaryGraphic>>();

		public static void Register()
		{
			CommandBarButtonGroup toolList = CommandBarButtonGroup.FromID("ViewToolAtTargetList");
			toolList.DisplayCommandGroup += new DisplayCommandGroupEventHandler(toolList_DisplayCommandGroup);
			toolList.ExecuteCommand += new CommandGroupExecuteCommandEventHandler(toolList_ExecuteCommand);
			// Called once directly so the current station is hooked before any project change
			// fires.
			Project_ActiveProjectChanged(null, EventArgs.Empty);
			Project.ActiveProjectChanged += new EventHandler(Project_ActiveProjectChanged);
		}

		static void Project_ActiveProjectChanged(object sender, EventArgs e)
		{
			// Unhooks the old station's selection events before switching, so the handlers are not
			// added twice.
			if (m_Station != null)
			{
				Selection.SelectedObjects.ObjectAdded -= new SelectionEventHandler(Selection_ObjectAdded);
				Selection.SelectedObjects.ObjectRemoved -= new SelectionEventHandler(Selection_ObjectRemoved);
			}
			ClearTool();
			m_Station = Station.ActiveStation;
			if (m_Station != null)
			{
				Selection.SelectedObjects.ObjectAdded += new SelectionEventHandler(Selection_ObjectAdded);
				Selection.SelectedObjects.ObjectRemoved += new SelectionEventHandler(Selection_ObjectRemoved);
			}
		}

		static void Selection_ObjectAdded(object sender, SelectionEventArgs e)
		{
			if (m_ToolAtTarget != null)
			{
				if (e.SelectionObject is RsTarget || e.SelectionObject is RsMoveInstruction || e.SelectionObject is RsJointTarget)
					AddTool((ProjectObject)e.SelectionObject);
			}
		}

		static void Selection_ObjectRemoved(object sender, SelectionEventArgs e)
		{
			if (m_TempTools.ContainsKey(e.SelectionObject))
			{
				RemoveTool(e.SelectionObject);
				m_TempTools.Remove(e.SelectionObject);
			}
		}

		static void AddTool(ProjectObject key)
		{
			ProjectObject target = null;
			// A move instruction resolves to the target of its robtarget in its work object, or
			// else to its joint target; if neither resolves, nothing is drawn.
			if (key is RsTarget || key is RsJointTarget)
			{
				target = key;
			}
			else if (key is RsMoveInstruction)
			{
				RsPathProcedure parentPathProc = ((RsMoveInstruction) key).Parent as RsPathProcedure;
				RsTask parentTask = parentPathProc.Parent as RsTask;
				if (parentTask == null)
					return;
				RsWorkObject wobj = GetWobj((RsMoveInstruction)key);
				RsInstructionArgument p = ((RsMoveInstruction)key).GetToPointArgument();
				RsInstructionArgument jp = ((RsMoveInstruction)key).GetToJointPosArgument();
				if (wobj != null && p != null)
				{
					RsRobTarget robtarget = parentTask.FindDataDeclarationFromModuleScope(p.Value, parentPathProc.ModuleName) as RsRobTarget;
					if (robtarget != null)
					{
						RsTarget[] resTargets = parentTask.FindTargets(wobj, robtarget);
						if (resTargets.Length > 0)
							target = resTargets[0];
					}
				}
				else if (jp != null)
				{
					RsDataDeclaration jointtarget = parentTask.FindDataDeclarationFromModuleScope(jp.Value, parentPathProc.ModuleName);
					if (jointtarget != null)
						target = jointtarget as RsJointTarget;
				}
			}
			if (target == null)
				return;
			// Walks from the tool component up to the mechanism, composing transforms so mat
			// becomes the tool frame in mechanism coordinates. Inverting it gives the mechanism's
			// pose relative to the tool frame, so drawing the mechanism's parts through it puts
			// the tool frame on the target.
			ToolDataInfo Info = m_ToolAtTarget.Mechanism.GetToolDataInfo()[m_ToolAtTarget.Tool];
			Matrix4 mat = Info.ToolFrame;
			GraphicComponent comp = Info.ToolComponent;
			while (comp != null && comp != m_ToolAtTarget.Mechanism)
			{
				mat = comp.Transform.Matrix * mat;
				comp = comp.Parent as GraphicComponent;
			}
			mat.InvertRigid();
			List<TemporaryGraphic> list = new List<TemporaryGraphic>();
			DrawTempToolsAtTargetRec(target, m_ToolAtTarget.Mechanism.GraphicComponents, mat, list);
			// Dictionary.Add throws if this key already has graphics.
			m_TempTools.Add(key, list);
		}

		static void DrawTempToolsAtTargetRec(ProjectObject target, GraphicComponentCollection coll,
			Matrix4 mat, List<TemporaryGraphic> list)
		{
			foreach (GraphicComponent comp in coll)
			{
				// Each level multiplies in its own transform, so nested groups pass their
				// accumulated matrix down and every part is drawn at its full pose.
				Matrix4 newMat = mat * comp.Transform.Matrix;
				if (comp is GraphicComponentGroup)
				{
					DrawTempToolsAtTargetRec(target, ((GraphicComponentGroup)comp).GraphicComponents, newMat, list);
				}
				if (comp is Part)
				{
					TemporaryGraphic g = m_Station.TemporaryGraphics.DrawPart(newMat, (Part) comp);
					g.Attach(target);
					list.Add(g);
				}
			}
		}

		static void RemoveTool(object key)
		{
			foreach (TemporaryGraphic g in m_TempTools[key])
			{
				g.Delete();
			}
		}

		static void ClearTool()
		{
			foreach (object key in m_TempTools.Keys)
			{
				RemoveTool(key);
			}
			m_TempTools.Clear();
			m_ToolAtTarget = null;
			// The change handler is needed only while a tool is shown; toolList_ExecuteCommand
			// adds it again.
			ProjectObject.ProjectObjectChanged -= new ProjectObjectChangedEventHandler(ProjectObject_ProjectObjectChanged);
		}

		static void toolList_DisplayCommandGroup(object sender, DisplayCommandGroupEventArgs e)
		{
			Station station = Station.ActiveStation;
			if (station == null)
				return;
			IEnumerable<Mechanism> mechs =
				station.GraphicComponents.Descendants(gc => gc.ChildInstances).OfType<Mechanism>().Where(
					m => m.MechanismType == MechanismType.Robot);
			foreach (Mechanism mech in mechs)
			{
				int count = mech.GetToolDataInfo().Length;
				for (int i = 0; i < count; i++)
				{
					ToolInfo Info = new ToolInfo(mech, i);
					string name = mech.Name;
					// A robot with several tools gets one entry per tool, each with the tool name
					// appended; the entry that matches the shown tool is checked.
					if (count > 1)
						name = name + " (" + mech.GetToolDataInfo()[i].Name + ")";
					e.AddItem(name, Info, Info.Equals(m_ToolAtTarget));
				}
			}
		}

		static void toolList_ExecuteCommand(object sender, CommandGroupExecuteCommandEventArgs e)
		{
			ToolInfo Info = (ToolInfo)e.Tag;
			bool same = Info.Equals(m_ToolAtTarget);
			// Clicking the entry of the tool already shown turns the display off, and any other
			// entry replaces it.
			ClearTool();
			if (same)
				return;
			m_ToolAtTarget = Info;
			foreach (object obj in Selection.SelectedObjects)
			{
				if (obj is RsTarget || obj is RsMoveInstruction || obj is RsJointTarget)
					AddTool((ProjectObject) obj);
			}
			ProjectObject.ProjectObjectChanged += new ProjectObjectChangedEventHandler(ProjectObject_ProjectObjectChanged);
		}

		static void ProjectObject_ProjectObjectChanged(object sender, ProjectObjectChangedEventArgs e)
		{
			Mechanism mech = e.ChangedObject as Mechanism;
			// Only changes to a top-level robot mechanism matter.
			if (mech == null || mech.MechanismType != MechanismType.Robot || mech.Parent != null)
				return;
			// m_ToolAtTarget is non-null here, because ClearTool unsubscribes this handler when it
			// sets the field to null.
			if (m_ToolAtTarget.Mechanism != mech)
				return;
			ClearTool();
		}

		static RsWorkObject GetWobj(RsMoveInstruction moveinstr)
		{
			if (moveinstr == null)
			{
				return null;
			}

			RsPathProcedure parentPathProc = moveinstr.Parent as RsPathProcedure;
			RsTask parentTask = parentPathProc.Parent as RsTask;
			if (parentTask == null)
			{
				return null;
			}
			RsInstructionArgument wobjArg = moveinstr.GetWObjArgument();
			// A missing, disabled or empty work object argument falls back to wobj0.
			string wobjValue = wobjArg == null || !wobjArg.Enabled
				|| string.IsNullOrEmpty(wobjArg.Value) ? "wobj0" : wobjArg.Value;

			// find the declaration for path procedure and wobj
			RsDataDeclaration wobjDec = parentTask.FindDataDeclarationFromModuleScope(wobjValue,
				parentPathProc.ModuleName);
			return wobjDec as RsWorkObject;
		}
	}

	/// <summary>
	/// Identifies a tool by its robot instance, compared by reference, and by its index into
	/// GetToolDataInfo. Equals with null returns false, so no entry is checked when no tool is
	/// shown.
	/// </summary>
	class ToolInfo
	{
		public ToolInfo(Mechanism mech, int tool)
		{
			m_mech = mech;
			m_tool = tool;
		}

		public bool Equals(ToolInfo obj)
		{
			return obj != null && ReferenceEquals(m_mech, obj.m_mech) && m_tool == obj.m_tool;
		}

		private int m_tool;
		private Mechanism m_mech;

		public Mechanism Mechanism
		{
			get
			{
				return m_mech;
			}
		}

		public int Tool
		{
			get
			{
				return m_tool;
			}
		}
	}
}
