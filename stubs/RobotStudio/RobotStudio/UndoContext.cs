// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio, ABB.Robotics), written from the add-in's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
    /// steps (nested, with their names) and the names of the ended outermost steps. While a step is open, the
    /// station's objects report each change before they make it (<see cref="Changing(object)"/>); a step
    /// cancelled with Rollback undoes the changes made in it, newest first, when it ends.
    /// </remarks>
    public class UndoContext
    {
        private sealed class Step
        {
            public string Name;
            public CancelUndoStepType? Cancel;
            public int FirstChange;
        }

        private readonly List<Step> openSteps = new List<Step>();

        /// <summary>What undoes each change made while a step is open, oldest first.</summary>
        private readonly List<Action> changes = new List<Action>();

        private Step Innermost => openSteps.Count > 0 ? openSteps[openSteps.Count - 1] : null;

        /// <summary>Host's side: names of the outermost steps that ended without being cancelled, oldest first.</summary>
        public List<string> EndedSteps { get; } = new List<string>();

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

        public void BeginUndoStep(string name) => openSteps.Add(new Step { Name = name, FirstChange = changes.Count });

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
        }

        /// <summary>Keeps the values of an object's fields, before it changes, to put back if its step is rolled back.</summary>
        internal void Changing(object changing)
        {
            if (openSteps.Count == 0)
                return;
            var fields = new List<FieldInfo>();
            for (Type type = changing.GetType(); type != null; type = type.BaseType)
                fields.AddRange(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            object[] values = fields.Select(f => f.GetValue(changing)).ToArray();
            Changing(() =>
            {
                for (int i = 0; i < fields.Count; i++)
                    fields[i].SetValue(changing, values[i]);
                (changing as ProjectObject)?.OnChanged();
            });
        }

        /// <summary>Keeps what undoes a change about to be made, while a step is open.</summary>
        internal void Changing(Action undo)
        {
            if (openSteps.Count > 0)
                changes.Add(undo);
        }

        /// <summary>Opens the step that a command runs in; <see cref="EndCommandStep"/> ends it.</summary>
        internal object BeginCommandStep(string name)
        {
            BeginUndoStep(name);
            return Innermost;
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
            if (step.Cancel == CancelUndoStepType.Rollback)
            {
                for (int i = changes.Count - 1; i >= step.FirstChange; i--)
                    changes[i]();
                changes.RemoveRange(step.FirstChange, changes.Count - step.FirstChange);
            }
            else if (!step.Cancel.HasValue && openSteps.Count == 0)
                EndedSteps.Add(step.Name);
            if (openSteps.Count == 0)
                changes.Clear();
        }
    }
}
