using System.Threading.Tasks;
using System.Windows.Forms;
using ABB.Robotics.RobotStudio;

namespace ValleTia.ElementCommands
{
	/// <summary>
	/// Dialog around a ConfigurationsControl: the configurations of a target are listed,
	/// and OK gives the target the chosen one.
	/// </summary>
	public class ConfigurationsDlg : Form
	{
		private ConfigurationsControl configurationsControl;
		private Button buttonOK;
		private Button buttonCancel;

		public ConfigurationsDlg()
		{
			configurationsControl = new ConfigurationsControl { Dock = DockStyle.Fill };
			// OK starts disabled and is enabled only while the control reports CanApply, so Enter
			// can't apply before a valid configuration is chosen.
			buttonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Enabled = false };
			buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			buttons.Controls.Add(buttonCancel);
			// With right-to-left flow the first control added sits rightmost, so Cancel ends up
			// right of OK.
			buttons.Controls.Add(buttonOK);

			Text = "Configurations";
			ClientSize = new System.Drawing.Size(360, 420);
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			Controls.Add(configurationsControl);
			Controls.Add(buttons);

			configurationsControl.CanApplyChanged += (sender, e) => buttonOK.Enabled = configurationsControl.CanApply;
			// Apply runs in the Click handler. The button's DialogResult closes the form only
			// after this handler returns, so the choice is applied before the caller sees OK.
			buttonOK.Click += (sender, e) => configurationsControl.Apply();
		}

		/// <summary>
		/// Lists the configurations of a target, or of a move instruction's target.
		/// </summary>
		public Task<bool> SetTarget(ProjectObject value)
		{
			return configurationsControl.SetTarget(value);
		}
	}
}
