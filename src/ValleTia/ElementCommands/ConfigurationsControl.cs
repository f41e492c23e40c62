/*
 * A WinForms control that shows the arm configurations a robot mechanism can reach at one target,
 * lets the user preview each one, and writes the chosen one back to the target. SetTarget resolves
 * the target, tool and mechanism from a target or a move instruction, computes the configurations
 * asynchronously, and sorts them with ConfigurationDistance so the ones nearest the target's
 * current configuration come first. Selecting an item previews it inside an undo step and then
 * restores the target's data; Apply makes the assignment permanent. SetTarget must run before
 * selection or Apply, because they read the fields it sets.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Diagnostics;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio.UI;
using ABB.Robotics.RobotStudio.Stations.Forms;
using ABB.Robotics.Math;
namespace ValleTia.ElementCommands
{
	public class ConfigurationsControl : UserControl
	{
		/// <summary>
		/// Target, tool and mechanism are resolved by SetTarget; they stay null until it has run at
		/// least once.
		/// </summary>
		private RsTarget m_Target;
		private RsToolData m_Tool;
		private Mechanism m_Mechanism;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.CheckBox checkBoxAddTurns;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private Panel panel1;
		private SplitContainer splitContainer1;
		private System.ComponentModel.IContainer components;

		public ConfigurationsControl()
		{
			this.InitializeComponent();

			// WinForms rejects a transparent BackColor unless this style is enabled first, so the
			// order of these two lines matters.
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			this.BackColor = System.Drawing.Color.Transparent;
			bool designMode = (LicenseManager.UsageMode == LicenseUsageMode.Designtime);
			if (!designMode)
			{
				// The handler is skipped in the designer; at run time it is removed again in
				// Dispose.
				ProjectObject.ProjectObjectChanged += new ProjectObjectChangedEventHandler(this.ProjectObject_ProjectObjectChanged);
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				// ProjectObjectChanged is static, so without this unsubscription the event would
				// keep a reference to the disposed control.
				ProjectObject.ProjectObjectChanged -= new ProjectObjectChangedEventHandler(this.ProjectObject_ProjectObjectChanged);

				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationsControl));
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.checkBoxAddTurns = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.panel1 = new System.Windows.Forms.Panel();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// textBox1
			// 
			this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBox1, "textBox1");
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			// 
			// textBox2
			// 
			this.textBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.textBox2, "textBox2");
			this.textBox2.Name = "textBox2";
			this.textBox2.ReadOnly = true;
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			// 
			// listView1
			// 
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			resources.ApplyResources(this.listView1, "listView1");
			this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.SmallImageList = this.imageList1;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// checkBoxAddTurns
			// 
			resources.ApplyResources(this.checkBoxAddTurns, "checkBoxAddTurns");
			this.checkBoxAddTurns.Name = "checkBoxAddTurns";
			this.checkBoxAddTurns.UseVisualStyleBackColor = true;
			this.checkBoxAddTurns.CheckedChanged += new System.EventHandler(this.checkBoxAddTurns_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.listView1);
			this.groupBox1.Controls.Add(this.checkBoxAddTurns);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.splitContainer1);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.textBox2);
			this.splitContainer1.Panel1.Controls.Add(this.label3);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.textBox1);
			this.splitContainer1.Panel2.Controls.Add(this.label4);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// ConfigurationsControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.groupBox1);
			this.Name = "ConfigurationsControl";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		[Browsable(false)]
		public bool CanApply
		{
			get
			{
				// MultiSelect is off on the list, so exactly one selected item means the user has
				// picked a configuration.
				return ( m_Target != null && listView1.SelectedItems.Count == 1 );
			}
		}
    
		/// <summary>
		/// Raised on every selection change and after each successful Apply, so a host can refresh
		/// its apply action from CanApply.
		/// </summary>
		public event EventHandler CanApplyChanged;
    
		public void Apply()
		{
			if( m_Target != null && listView1.SelectedItems.Count == 1 )
			{
				// The assignment and the status change form one undo step; the finally block
				// closes the step even if the assignment throws.
				Project.UndoContext.BeginUndoStep(ElementCommands.SET_CONFIG);
				try
				{
					m_Target.RobTarget.ConfigurationData = (ConfigurationData)listView1.SelectedItems[0].Tag;
					// A status of None is raised to Defined so that the assigned data takes
					// effect; any other status is left as it is.
					if (m_Target.RobTarget.ConfigurationStatus == ConfigurationStatus.None)
					{
						m_Target.RobTarget.ConfigurationStatus = ConfigurationStatus.Defined;
					}

					string message = ElementCommands.CONFIGURATION_ASSIGNED_TO + " " + m_Target.RobTarget.Name;

					Logger.AddMessage(new LogMessage(message, LogMessageSeverity.Information));
				}
				finally
				{
					Project.UndoContext.EndUndoStep();
				}
				if (CanApplyChanged != null)
				{
					CanApplyChanged(this, EventArgs.Empty);
				}
			}
		}

		private void listView1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Raised before the count check so the host also hears when the selection is cleared.
			if (CanApplyChanged != null)
			{
				CanApplyChanged(this, EventArgs.Empty);
			}

			if  (listView1.SelectedItems.Count != 1) { return;}

			ListViewItem lvi = listView1.SelectedItems[0];
			// The status and data are saved here so the preview below can restore the target
			// afterwards.
			bool confDefined = (m_Target.RobTarget.ConfigurationStatus > ConfigurationStatus.None);
			ConfigurationData origCfg = m_Target.RobTarget.ConfigurationData;

			ConfigurationData curCfg;
			try
			{
				// This way we avoid to jump or set joints before the selected configuration is defined.
				Project.UndoContext.BeginUndoStep(ElementCommands.TEST_CONFIG);
				curCfg = (ConfigurationData)lvi.Tag;
				m_Target.RobTarget.ConfigurationData = curCfg;

				bool bJumpOK = true;
				// With a Defined status and stored joint values, the joints are set directly;
				// otherwise the target is reached with JumpTo using the tool.
				if (m_Target.RobTarget.ConfigurationStatus == ConfigurationStatus.Defined
					&& curCfg.GetJointValues().Length > 0)
				{
					m_Mechanism.SetJointValues(curCfg.GetJointValues(), false);
				}
				else
				{
					bJumpOK = m_Target.JumpTo(m_Tool);
				}

				if (bJumpOK)
				{
					UpdateUI(curCfg, true);
				}
				else
				{
					Logger.AddMessage(new LogMessage(
						string.Format(ElementCommands.THE_CALCULATED_CONFIGURATION_COULD_NOT_BE_SET,
						curCfg.Cf1, curCfg.Cf4, curCfg.Cf6, curCfg.Cfx), LogMessageSeverity.Error));
				}

				// Restoring the data, and the None status if there was no configuration before,
				// leaves the target as it was; only the mechanism pose changes.
				m_Target.RobTarget.ConfigurationData = origCfg;
				if (!confDefined)
				{
					m_Target.RobTarget.ConfigurationStatus = ConfigurationStatus.None;
				}
			}
			finally
			{
				GraphicControl.UpdateAll();
				Project.UndoContext.EndUndoStep();
			}
		}

		/// <summary>
		/// Returns false when target, tool or mechanism cannot be resolved, when the calculation
		/// throws, or when no configuration is found. For any other object type the task stays
		/// null, so the mechanism is null and the control disables itself.
		/// </summary>
		public async Task<bool> SetTarget(ProjectObject value)
		{
			// The list is cleared first so that no stale entries remain on any failure path.
			listView1.Items.Clear();

			RsTask task = null;
			if (value is RsTarget)
			{
				m_Target = value as RsTarget;
				task = m_Target.Parent as RsTask;
				m_Tool = task.ActiveTool;
			}
			else if (value is RsMoveInstruction)
			{
				FindMoveInstrData(value as RsMoveInstruction, out task, out object target, out m_Tool);
				m_Target = target as RsTarget;
			}

			m_Mechanism = (task != null) ? task.Mechanism : null;
			if (m_Target == null || m_Tool == null || m_Mechanism == null)
			{
				this.Enabled = false;
				return false;
			}
			else { this.Enabled = true; }

			ConfigurationData[] arr;
			try
			{
				Project.UndoContext.BeginUndoStep(ElementCommands.TEST_CONFIG);
				Cursor.Current = Cursors.WaitCursor;
				textBox2.Text = "";
				bool addLeadingTurns = this.checkBoxAddTurns.Checked;
				arr = await m_Mechanism.GetAllConfigurationsAsync(m_Target, m_Tool, addLeadingTurns);
				if (0 == arr.Length)
				{
					// No configurations: Make sure we cannot set a current linear configuration...
					m_Target.RobTarget.ConfigurationStatus = ConfigurationStatus.Undefined;
				}
			}			
			catch (Exception)
			{
				// The cursor is reset here because the success path resets it only after the
				// finally block.
				Cursor.Current = Cursors.Default;
				Logger.AddMessage(new LogMessage(ElementCommands.FAILED_TO_CALCULATE_CONFIGURATIONS, LogMessageSeverity.Warning));
				return false;
			}
			finally
			{
				Project.UndoContext.EndUndoStep();
			}

			Cursor.Current = Cursors.Default;
			if (0 == arr.Length)
			{
				Logger.AddMessage(new LogMessage(ElementCommands.NO_VALID_CONFIGURATIONS_FOUND, LogMessageSeverity.Warning));
				return false;
			}

			// Sort the configurations by distance to the current one
			Array.Sort(arr, new ConfigurationDistance(m_Target.RobTarget.ConfigurationData));
			// Items are numbered Cfg1, Cfg2, … in sorted order, and each Tag keeps the
			// ConfigurationData that selection and Apply read back.
			for (int i=0; i<arr.Length; i++)
			{
				ConfigurationData cfg = arr[i];

				ListViewItem lvi = new ListViewItem(String.Format("Cfg{0} ({1},{2},{3},{4})", 
					i + 1, cfg.Cf1, cfg.Cf4, cfg.Cf6, cfg.Cfx));
				lvi.Tag = cfg;
				listView1.Items.Add(lvi);
			}

			// The target's current configuration is marked only if it appears in the list and its
			// status is above None.
			bool bAss = false;
			foreach (ListViewItem lvi in listView1.Items)
			{
				ConfigurationData cfg = (ConfigurationData)lvi.Tag;
				if (ConfigDataEquals(m_Target.RobTarget.ConfigurationData, cfg))
				{
					bAss = (m_Target.RobTarget.ConfigurationStatus > ConfigurationStatus.None);
				}
			}

			if (bAss)
			{
				UpdateUI(m_Target.RobTarget.ConfigurationData, true);
			}

			// Only a move instruction has a previous move; for a plain target the argument is null
			// and textBox2 stays empty after being cleared above.
			await UpdatePrevConfig(value as RsMoveInstruction);

			return true;
		}

		/// <summary>
		/// Returns true only when a target, and for a ToPoint instruction also a tool, is found.
		/// The work object falls back to "wobj0" when its argument is missing, disabled or empty,
		/// and the tool falls back to "tool0" when its argument is missing. For a joint-position
		/// instruction the tool stays null, so SetTarget disables the control.
		/// </summary>
		private bool FindMoveInstrData(RsMoveInstruction mi, out RsTask task, out object target, out RsToolData tool)
		{
			target = null;
			tool = null;

			task = mi.Parent.Parent as RsTask;

			if (task == null)
			{
				return false;
			}

			RsPathProcedure proc = mi.Parent as RsPathProcedure;
			if (mi.GetToPointArgument() != null)
			{
				RsInstructionArgument argWobj = mi.GetWObjArgument();
				string wobjValue = (argWobj == null || !argWobj.Enabled || String.IsNullOrEmpty(argWobj.Value)) ? "wobj0" : argWobj.Value;
				RsWorkObject wobj = task.FindDataDeclarationFromModuleScope(wobjValue, proc.ModuleName) as RsWorkObject;
				RsRobTarget rob = task.FindDataDeclarationFromModuleScope(
					mi.GetToPointArgument().Value, proc.ModuleName) as RsRobTarget;
				if (wobj == null || rob == null) return false;
				// When several targets match the work object and robtarget, the first one is used.
				RsTarget[] targets = task.FindTargets(wobj, rob);
				if (targets.Length > 0)
				{
					target = targets[0];
				}

				RsInstructionArgument toolArg = mi.GetToolArgument();
				string toolValue = (toolArg != null) ? toolArg.Value : "tool0";
				tool = task.FindDataDeclarationFromModuleScope(toolValue, proc.ModuleName) as RsToolData;

				return (target != null && tool != null);
			}
			else if (mi.GetToJointPosArgument() != null)
			{
				target = task.FindDataDeclarationFromModuleScope(
					mi.GetToJointPosArgument().Value, proc.ModuleName);
				return target != null;
			}

			return false;
		}

		private void ProjectObject_ProjectObjectChanged(object sender, ProjectObjectChangedEventArgs e)
		{
		}

		/// <summary>
		/// Without stored joint values, inverse kinematics is tried first with the requested
		/// configuration and then without it. The text shows joints only when both the calculation
		/// and SetJointValues succeed. When bAss is false, every list marker is cleared.
		/// </summary>
		private void UpdateUI(ConfigurationData curCfg, bool bAss)
		{
			textBox1.Text = string.Empty;
			if (bAss)
			{
				bool bCalc = true;

				double[] jv = curCfg.GetJointValues();
				if (0 == jv.Length)
				{
					bCalc = m_Mechanism.CalculateInverseKinematics(m_Target, m_Tool, true, out jv);
					if (!bCalc)
					{
						bCalc = m_Mechanism.CalculateInverseKinematics(m_Target, m_Tool, false, out jv);
					}
				}

				if (bCalc && m_Mechanism.SetJointValues(jv, false) ) {
					textBox1.Text = FormatConfig(curCfg, jv);
				}
			}

			foreach (ListViewItem lvi in listView1.Items)
			{
				ConfigurationData cfg = (ConfigurationData)lvi.Tag;
				if (bAss && ConfigDataEquals(curCfg, cfg))
				{
					lvi.ImageIndex = 0;
				}
				else
				{
					lvi.ImageIndex = -1;
				}
			}
		}
        
		private async Task UpdatePrevConfig(RsMoveInstruction mi)
		{
			// The last move instruction before mi in its procedure is kept; if there is none,
			// textBox2 is left unchanged.
			RsMoveInstruction prev = null;
			if (mi != null)
			{
				RsPathProcedure proc = mi.Parent as RsPathProcedure;
				foreach (RsInstruction sr in proc.Instructions)
				{
					if (sr == mi) break;
					if (sr is RsMoveInstruction)
					{
						prev = (RsMoveInstruction)sr;
					}
				}
			}
    
			if (prev != null)
			{
				object target;
				RsToolData tool;
				RsTask task;
				if (FindMoveInstrData(prev, out task, out target, out tool))
				{
					if (target is RsTarget &&
						((RsTarget)target).RobTarget.ConfigurationStatus > ConfigurationStatus.None)
					{
						ConfigurationData cd = ((RsTarget)target).RobTarget.ConfigurationData;
						double[] jv = cd.GetJointValues();
						if (0 == jv.Length)
						{
							try
							{
								// If both calculations fail or throw, jv may be empty or null, and
								// FormatConfig then prints only the Cfg line.
								jv = await m_Mechanism.CalculateInverseKinematicsAsync((RsTarget)target, tool, true);
								if (null == jv)
								{
									// Only try another config if the requested one could not be calculated
									jv = await m_Mechanism.CalculateInverseKinematicsAsync((RsTarget)target, tool, false);
								}
							}
							catch (Exception)
							{
								// Don't treat the situation when the configuration cannot be calculated (in the current RW version)
							}
						}

						textBox2.Text = this.FormatConfig(cd, jv);
					}
					else if (target is RsJointTarget)
					{
						double[] jv = ((RsJointTarget)target).GetRobotAxes(true).GetAxisValues();
						// A joint target has no stored configuration data, so it is derived from
						// its axis values.
						ConfigurationData cd = m_Mechanism.GetConfiguration(jv);
						textBox2.Text = this.FormatConfig(cd, jv);
					}
					else
					{
						textBox2.Text = string.Empty;
					}
				}
				else
				{
					textBox2.Text = string.Empty;
				}
			}
		}
        
		private string FormatConfig(ConfigurationData cd, double[] jv)
		{
			System.Text.StringBuilder ret = new System.Text.StringBuilder();

			ABB.Robotics.RobotStudio.Stations.JointType[] jt = m_Mechanism.GetJointTypes();
			if (jv != null)
			{
				// One line is written per joint, up to the shorter of the two arrays. Linear
				// joints use the active length unit and the others the angle unit. Example: two
				// rotary joints give "J1: …", "J2: …", then "Cfg: (0,-1,0,0)".
				for (int i = 0; i < jv.Length && i < jt.Length; ++i)
				{
					MeasuringUnit unit = (jt[i] == JointType.Linear) ? Quantity.Length.ActiveMeasuringUnit : Quantity.Angle.ActiveMeasuringUnit;
					ret.AppendFormat("J{0}: {1}", i + 1, unit.ConvertFromSIToDisplayString(jv[i]));
					ret.AppendLine();
				}
			}

			ret.AppendFormat("Cfg: ({0},{1},{2},{3})", cd.Cf1, cd.Cf4, cd.Cf6, cd.Cfx);

			return ret.ToString();
		}
        
		/// <summary>
		/// Only the four configuration integers are compared; stored joint values are ignored.
		/// </summary>
		protected bool ConfigDataEquals(ConfigurationData c1, ConfigurationData c2)
		{
			return
				c1.Cf1 == c2.Cf1 && c1.Cf4 == c2.Cf4 && c1.Cf6 == c2.Cf6 && c1.Cfx == c2.Cfx;
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// The single column takes the list width minus a scrollbar, so no horizontal scrollbar
			// appears.
			columnHeader1.Width = listView1.Width - SystemInformation.VerticalScrollBarWidth;
		}
        
		private async void checkBoxAddTurns_CheckedChanged(object sender, EventArgs e)
		{
			ProjectObject po = Selection.SelectedObjects.SingleSelectedObject as ProjectObject;
			// For a selected path procedure, its first instruction is used.
			ProjectObject instrOrTarget = po is RsPathProcedure ? ((RsPathProcedure)po).Instructions.FirstOrDefault() as ProjectObject : po;

			try
			{
				if ( instrOrTarget is RsTarget || instrOrTarget is RsMoveInstruction )
				{
					await SetTarget(instrOrTarget);
				}
				else if (m_Target != null)
				{
					// When the selection is neither a target nor a move instruction, the last
					// resolved target is recalculated with the new setting.
					await SetTarget(m_Target);
				}
			}
			catch(Exception ex)
			{
				// An exception leaving an async void handler cannot be caught by any caller, so it
				// is logged here.
				ApplicationLogger.LogException(ex);
			}
		}
	}

	/// <summary>
	/// Class to facilitate sorting configuration list by distance to a reference configuration.
	/// </summary>
	class ConfigurationDistance : IComparer
	{
		private ConfigurationData m_reference;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="reference"></param>
		public ConfigurationDistance(ConfigurationData reference)
		{
			m_reference = reference;
		}

		internal int Distance(ConfigurationData c)
		{
			// The differences are weighted in base 8: Cfx×512, Cf1×64, Cf4×8, Cf6×1. Example:
			// reference (0,0,0,0) against (1,-1,0,1) gives 512+64+8+0=584. The order matches a
			// priority order only while each difference stays below 8.
			int d1 = Math.Abs(m_reference.Cf1 - c.Cf1);
			int d4 = Math.Abs(m_reference.Cf4 - c.Cf4);
			int d6 = Math.Abs(m_reference.Cf6 - c.Cf6);
			int dx = Math.Abs(m_reference.Cfx - c.Cfx);
			return dx * 8 * 8 * 8 + d1 * 8 * 8 + d4 * 8 + d6;
		}

		public int Compare(object x, object y)
		{
			// A negative result places x before y, meaning x is closer to the reference;
			// Array.Sort does not keep ties in their original order.
			return Distance((ConfigurationData)x) - Distance((ConfigurationData)y);
		}
	}
}
