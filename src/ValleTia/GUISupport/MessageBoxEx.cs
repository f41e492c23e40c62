/*
 * Shows a modal dialog with one button per answer flag in the requested set, plus an optional
 * check box, and reports the answer picked. Each static Show builds the form, copies the caller's
 * check state in, runs ShowDialog, copies the state back and disposes the form. A button's click
 * stores its own flag as Answer and closes the dialog. Closing the dialog without a button leaves
 * the default Answer chosen in the constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleTia.GUISupport
{
    /// <summary>
    /// The buttons of a <see cref="MessageBoxEx"/>: each answer is one flag, and a button set is the
    /// answers it offers.
    /// </summary>
    [Flags]
    public enum MessageBoxExButtons
    {
        OK = 1,
        Yes = 2,
        No = 4,
        Cancel = 8,
        YesToAll = 16,

        /// <summary>
        /// These aliases share the values above. Because No_Cancel makes ToString of 4 ambiguous,
        /// the No and YesToAll button captions are spelled out.
        /// </summary>
        YesAll = YesToAll,
        No_Cancel = No,

        /// <summary>
        /// Combined sets are sums of single flags: OKCancel is 9 and YesNoCancel is 14.
        /// </summary>
        OKCancel = OK | Cancel,
        YesNo = Yes | No,
        YesNoCancel = Yes | No | Cancel,
        YesNoToAllCancel = Yes | YesToAll | No | Cancel
    }

    /// <summary>
    /// A modal message box with a button per answer of its set and an optional check box
    /// ("don't show again"). Returns the button pressed.
    /// </summary>
    public class MessageBoxEx : Form
    {
        /// <summary>
        /// Sets the left-to-right button order.
        /// </summary>
        private static readonly MessageBoxExButtons[] Answers =
        {
            MessageBoxExButtons.OK, MessageBoxExButtons.Yes, MessageBoxExButtons.YesToAll,
            MessageBoxExButtons.No, MessageBoxExButtons.Cancel
        };

        private readonly CheckBox checkBox;

        private MessageBoxEx(string text, string caption, MessageBoxExButtons buttons, Icon icon, string checkBoxText)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // Example: YesNo (6) has the No bit but no Cancel bit, so closing the box answers No.
            // OKCancel answers Cancel, and OK alone answers OK.
            Answer = (buttons & MessageBoxExButtons.Cancel) != 0 ? MessageBoxExButtons.Cancel
                : (buttons & MessageBoxExButtons.No) != 0 ? MessageBoxExButtons.No : MessageBoxExButtons.OK;

            var layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(10) };
            if (icon != null)
                layout.Controls.Add(new PictureBox { Image = icon.ToBitmap(), SizeMode = PictureBoxSizeMode.AutoSize }, 0, 0);
            // A maximum height of 0 leaves the height free, so long text wraps at 400 pixels and
            // grows downward.
            layout.Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new Size(400, 0) }, 1, 0);
            if (checkBoxText != null)
            {
                checkBox = new CheckBox { Text = checkBoxText, AutoSize = true };
                layout.Controls.Add(checkBox, 1, 1);
            }
            var buttonPanel = new FlowLayoutPanel { AutoSize = true, Dock = DockStyle.Right };
            foreach (MessageBoxExButtons answer in Answers)
            {
                if ((buttons & answer) == 0)
                    continue;
                var button = new Button { Text = answer == MessageBoxExButtons.YesToAll ? "Yes to All" : answer == MessageBoxExButtons.No ? "No" : answer.ToString(), Tag = answer };
                // The Tag carries each button's flag, so one handler serves every button; setting
                // DialogResult closes the modal form.
                button.Click += (s, e) => { Answer = (MessageBoxExButtons)((Button)s).Tag; DialogResult = DialogResult.OK; };
                buttonPanel.Controls.Add(button);
            }
            layout.Controls.Add(buttonPanel, 1, 2);
            Controls.Add(layout);
        }

        /// <summary>
        /// The button pressed; closing the box answers Cancel, else No, else OK.
        /// </summary>
        public MessageBoxExButtons Answer { get; private set; }

        public static MessageBoxExButtons Show(IWin32Window owner, string text, string caption, MessageBoxExButtons buttons, Icon icon)
        {
            bool unused = false;
            // With no check box text no check box is created, so Show neither reads nor writes
            // this local.
            return Show(owner, text, caption, buttons, icon, null, ref unused);
        }

        public static MessageBoxExButtons Show(IWin32Window owner, string text, string caption, MessageBoxExButtons buttons, Icon icon,
            string checkBoxText, ref bool isChecked)
        {
            using (var box = new MessageBoxEx(text, caption, buttons, icon, checkBoxText))
            {
                if (box.checkBox != null)
                    box.checkBox.Checked = isChecked;
                box.ShowDialog(owner);
                if (box.checkBox != null)
                    isChecked = box.checkBox.Checked;
                return box.Answer;
            }
        }
    }
}
