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
    /// The host's undo steps. The host runs each command inside a step of its own (named by the command's
    /// caption), so that a handler can rename or cancel it without beginning one. The stand-in keeps the open
    /// steps (nested, with their names), the names of the ended outermost steps and of every cancelled step;
    /// it does not roll anything back.
    /// </remarks>
    public class UndoContext
    {
        private sealed class Step
        {
            public string Name;
            public CancelUndoStepType? Cancel;
        }

        private readonly List<Step> openSteps = new List<Step>();

        private Step Innermost => openSteps.Count > 0 ? openSteps[openSteps.Count - 1] : null;

        /// <summary>Host's side: names of the outermost steps that ended without being cancelled, oldest first.</summary>
        public List<string> EndedSteps { get; } = new List<string>();

        /// <summary>Host's side: names of the steps that were cancelled, with how, oldest first.</summary>
        public List<KeyValuePair<string, CancelUndoStepType>> CancelledSteps { get; } = new List<KeyValuePair<string, CancelUndoStepType>>();

        /// <summary>The name of the innermost open step (null when none is open); setting renames it.</summary>
        public string CurrentUndoStepName
        {
            get => Innermost?.Name;
            set
            {
                if (Innermost != null)
                    Innermost.Name = value;
            }
        }

        public void BeginUndoStep(string name) => openSteps.Add(new Step { Name = name });

        /// <summary>Ends the innermost open step.</summary>
        public void EndUndoStep()
        {
            if (Innermost != null)
                End(Innermost);
        }

        /// <summary>Marks the innermost open step as cancelled: its changes are to be undone when it ends.</summary>
        public void CancelUndoStep(CancelUndoStepType type)
        {
            if (Innermost != null)
                Innermost.Cancel = type;
            else
                CancelledSteps.Add(new KeyValuePair<string, CancelUndoStepType>(null, type));
        }

        /// <summary>Opens the step that a command runs in; <see cref="EndCommandStep"/> ends it.</summary>
        internal object BeginCommandStep(string name)
        {
            var step = new Step { Name = name };
            openSteps.Add(step);
            return step;
        }

        /// <summary>Ends a command's step, even when steps that the command began are still open.</summary>
        internal void EndCommandStep(object step)
        {
            if (step is Step s && openSteps.Contains(s))
                End(s);
        }

        private void End(Step step)
        {
            openSteps.Remove(step);
            if (step.Cancel.HasValue)
                CancelledSteps.Add(new KeyValuePair<string, CancelUndoStepType>(step.Name, step.Cancel.Value));
            else if (openSteps.Count == 0)
                EndedSteps.Add(step.Name);
        }
    }
}
