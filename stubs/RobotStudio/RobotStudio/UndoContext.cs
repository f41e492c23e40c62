// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio, ABB.Robotics), written from the add-in's calls.
using System.Collections.Generic;
using ABB.Robotics.RobotStudio;

namespace ABB.Robotics.RobotStudio
{
    /// <summary>How <see cref="UndoContext.CancelUndoStep"/> ends a step.</summary>
    public enum CancelUndoStepType
    {
        Rollback,
        RollBack = Rollback,
        Discard,
    }
}

namespace ABB.Robotics
{
    /// <summary>
    /// The type of <see cref="Project.UndoContext"/>; the add-in only reaches it through that property.
    /// It is declared outside ABB.Robotics.RobotStudio so that, in the add-in's files that have both
    /// <c>using ABB.Robotics.RobotStudio;</c> and <c>using static ABB.Robotics.RobotStudio.Project;</c>,
    /// a bare <c>UndoContext</c> means the property and is not ambiguous with the type.
    /// </summary>
    /// <remarks>
    /// The host's undo steps. The stand-in keeps the open steps (nested, with their names), the names
    /// of the ended outermost steps and of every cancelled step; it does not roll anything back.
    /// </remarks>
    public class UndoContext
    {
        private readonly List<string> openSteps = new List<string>();

        /// <summary>Number of open (nested) steps.</summary>
        public int Depth => openSteps.Count;

        /// <summary>Host's side: names of the outermost steps that were ended, oldest first.</summary>
        public List<string> EndedSteps { get; } = new List<string>();

        /// <summary>Host's side: names of the steps that were cancelled, with how, oldest first.</summary>
        public List<KeyValuePair<string, CancelUndoStepType>> CancelledSteps { get; } = new List<KeyValuePair<string, CancelUndoStepType>>();

        /// <summary>The name of the innermost open step (null when none is open); setting renames it.</summary>
        public string CurrentUndoStepName
        {
            get => openSteps.Count > 0 ? openSteps[openSteps.Count - 1] : null;
            set
            {
                if (openSteps.Count > 0)
                    openSteps[openSteps.Count - 1] = value;
            }
        }

        public void BeginUndoStep(string name) => openSteps.Add(name);

        public void EndUndoStep()
        {
            if (openSteps.Count == 0)
                return;
            string name = Pop();
            if (openSteps.Count == 0)
                EndedSteps.Add(name);
        }

        public void CancelUndoStep(CancelUndoStepType type)
        {
            if (openSteps.Count == 0)
                return;
            CancelledSteps.Add(new KeyValuePair<string, CancelUndoStepType>(Pop(), type));
        }

        private string Pop()
        {
            string name = openSteps[openSteps.Count - 1];
            openSteps.RemoveAt(openSteps.Count - 1);
            return name;
        }
    }
}
