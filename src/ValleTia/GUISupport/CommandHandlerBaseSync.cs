using ABB.Robotics.RobotStudio.Environment;

namespace ValleTia.GUISupport
{
    /// <summary>
    /// Base of a command handler: Register(id) hooks the host's button to OnExecute / OnUpdateUi.
    /// </summary>
    public abstract class CommandHandlerBaseSync
    {
        public void Register(string id)
        {
            CommandBarButton button = CommandBarButton.FromID(id);
            button.ExecuteCommand += (sender, e) => OnExecute(id);
            button.UpdateCommandUI += (sender, e) => OnUpdateUi(id, e);
        }

        public abstract void OnExecute(string id);

        public abstract void OnUpdateUi(string id, UpdateCommandUIEventArgs args);
    }
}
