// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using System;
using System.Collections.Generic;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>An instruction of a path: the name of the RAPID instruction (or routine) and its arguments.</summary>
    public abstract class RsInstruction : ProjectObject
    {
        protected RsInstruction(string name)
        {
            Name = name;
            InstructionArguments = new ProjectObjectCollection<RsInstructionArgument>(this);
        }

        /// <summary>The arguments, one for each parameter of the instruction; looked up by parameter name.</summary>
        public ProjectObjectCollection<RsInstructionArgument> InstructionArguments { get; private set; }

        /// <summary>A copy with copies of the arguments.</summary>
        public override ProjectObject Copy()
        {
            RsInstruction copy = (RsInstruction)base.Copy();
            copy.InstructionArguments = new ProjectObjectCollection<RsInstructionArgument>(copy);
            RapidCollections.CopyItems(InstructionArguments, copy.InstructionArguments);
            return copy;
        }

        /// <summary>Replaces the arguments with copies of these.</summary>
        internal void SetArguments(IEnumerable<RsInstructionArgument> arguments)
        {
            InstructionArguments.Clear();
            foreach (RsInstructionArgument argument in arguments)
                InstructionArguments.Add((RsInstructionArgument)argument.Copy());
        }

        /// <summary>The argument of the parameter with this name, or null.</summary>
        internal RsInstructionArgument FindArgument(string name) => InstructionArguments[name];
    }

    /// <summary>
    /// An argument of an instruction (or of an instruction template): the parameter's name, the value as
    /// RAPID text (usually a data name), and whether an optional argument is given.
    /// </summary>
    public class RsInstructionArgument : ProjectObject
    {
        private string value;
        private bool enabled;

        internal RsInstructionArgument(string name, string value, bool enabled)
        {
            Name = name;
            this.value = value;
            this.enabled = enabled;
        }

        /// <summary>The value; giving an optional argument a value enables it.</summary>
        public string Value
        {
            get => value;
            set
            {
                Changing();
                this.value = value;
                if (!string.IsNullOrEmpty(value))
                    enabled = true;
                OnChanged();
            }
        }

        /// <summary>The argument is given (always so for a required one).</summary>
        public bool Enabled
        {
            get => enabled;
            set { Changing(); enabled = value; OnChanged(); }
        }

        public override string DisplayName => string.IsNullOrEmpty(value) ? Name : Name + ":=" + value;

        /// <summary>One argument for each parameter of the description: required ones enabled, all without a value.</summary>
        internal static IEnumerable<RsInstructionArgument> ForDescription(RsInstructionDescription description)
        {
            if (description == null)
                throw new ArgumentNullException(nameof(description));
            foreach (RsInstructionParameterGroup group in description.InstructionParameterGroups)
                foreach (RsInstructionParameter parameter in group.InstructionParameters)
                    yield return new RsInstructionArgument(parameter.Name, string.Empty, !parameter.Optional);
        }
    }

    /// <summary>An instruction that is not a move: SetDO, WaitTime ..., with an argument for each parameter of its description.</summary>
    public class RsActionInstruction : RsInstruction
    {
        public RsActionInstruction(RsInstructionDescription description) : base(description?.Name)
        {
            SetArguments(RsInstructionArgument.ForDescription(description));
        }
    }

    /// <summary>A call of another path (procedure) of the task; its name is the called path's name.</summary>
    public class RsPathCallInstruction : RsInstruction
    {
        public RsPathCallInstruction(string pathProcedureName) : base(pathProcedureName)
        {
        }

        /// <summary>The called path of the instruction's task, or null.</summary>
        public RsPathProcedure FindPathProcedure()
        {
            RsTask task = (Parent as RsPathProcedure)?.Parent as RsTask;
            return task?.PathProcedures[Name];
        }
    }
}
