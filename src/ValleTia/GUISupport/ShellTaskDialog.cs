/*
 * Thin wrappers over MessageBox.Show that all use the application name as the caption and differ
 * only in their buttons and icon.
 */
using System.Windows.Forms;

namespace ValleTia.GUISupport
{
    /// <summary>
    /// The application's name, as message boxes show it.
    /// </summary>
    public static class AppConfiguration
    {
        public static string ApplicationName
        {
            // A fixed name, used as the caption of every box in this file.
            get { return "RobotStudio"; }
        }
    }

    /// <summary>
    /// Plain message boxes of the shell.
    /// </summary>
    public static class ShellTaskDialog
    {
        public static void ShowErrorMessage(string text)
        {
            MessageBox.Show(text, AppConfiguration.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowInfoMessage(string text)
        {
            MessageBox.Show(text, AppConfiguration.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    public static class Messages
    {
        public static DialogResult MessageBoxWarningYesNo(string text)
        {
            // Callers compare the result with DialogResult.Yes; the box offers only Yes and No.
            return MessageBox.Show(text, AppConfiguration.ApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
        }
    }
}
