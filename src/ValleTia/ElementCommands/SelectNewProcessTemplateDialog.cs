/*
 * Shows one row per process definition and template pair, and reports the pair behind the row the
 * user selects. OK is enabled only while a row is selected. After the dialog closes, SelectedPair
 * reads back the chosen pair from the list box.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using ABB.Robotics.RobotStudio.Stations;

namespace ValleTia.ElementCommands
{
    /// <summary>
    /// Dialog to pick another process template (with its process definition and motion type)
    /// when the active one does not support an operation.
    /// </summary>
    public class SelectNewProcessTemplateDialog : Form
    {
        private ListBox listBox;

        /// <param name="templateList">The ProcessDefinitionAndTemplatePair items to choose from</param>
        public SelectNewProcessTemplateDialog ( ArrayList templateList )
        {
            listBox = new ListBox { Dock = DockStyle.Fill };
            // Each element is cast to ProcessDefinitionAndTemplatePair, so an element of another
            // type throws InvalidCastException.
            foreach ( ProcessDefinitionAndTemplatePair pair in templateList )
            {
                listBox.Items.Add ( new PairItem ( pair ) );
            }
            Button buttonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Enabled = false };
            Button buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add ( buttonCancel );
            buttons.Controls.Add ( buttonOK );
            // OK stays disabled until a row is selected, so accepting always yields a pair.
            listBox.SelectedIndexChanged += ( sender, e ) => buttonOK.Enabled = listBox.SelectedItem != null;

            Text = ElementCommands.PROCESS_DEF_HEADER;
            ClientSize = new System.Drawing.Size ( 360, 240 );
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            // The list box is added before the bottom panel. Docking lays out later-added controls
            // first, so the panel takes the bottom and the list fills the rest.
            Controls.Add ( listBox );
            Controls.Add ( buttons );
        }

        /// <summary>
        /// The chosen pair, null if none is chosen
        /// </summary>
        public ProcessDefinitionAndTemplatePair SelectedPair
        {
            // Without a selection, the as cast and ?. give null.
            get { return ( listBox.SelectedItem as PairItem )?.Pair; }
        }

        /// <summary>
        /// Wraps a pair so that the list box shows the text of ToString for it.
        /// </summary>
        private class PairItem
        {
            public PairItem ( ProcessDefinitionAndTemplatePair pair )
            {
                Pair = pair;
            }

            public ProcessDefinitionAndTemplatePair Pair { get; }

            public override string ToString ( )
            {
                // Joint and Circular get their own text, and any other motion type is shown with
                // the linear text.
                string motion = Pair.MotionType == MotionType.Joint ? ElementCommands.MOTION_TYPE_JOINT_TEXT
                    : Pair.MotionType == MotionType.Circular ? ElementCommands.MOTION_TYPE_CIRCULAR_TEXT
                    : ElementCommands.MOTION_TYPE_LINEAR_TEXT;
                // Shown as "definition / template (motion)".
                return Pair.ProcessDefinition.Name + " / " + Pair.ProcessTemplate.Name + " (" + motion + ")";
            }
        }
    }
}
