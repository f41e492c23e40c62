// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>A process of a task (such as "Move"): the process templates that new move instructions are made from.</summary>
    public class RsProcessDefinition : ProjectObject
    {
        private RsProcessTemplate activeProcessTemplate;

        public RsProcessDefinition(string name)
        {
            Name = name;
            ProcessTemplates = new RsProcessTemplateCollection(this);
            Attributes = new RsAttributeCollection(this);
        }

        public RsProcessTemplateCollection ProcessTemplates { get; private set; }

        /// <summary>The template new move instructions are made from; null when it is not one of <see cref="ProcessTemplates"/>.</summary>
        public RsProcessTemplate ActiveProcessTemplate
        {
            get => activeProcessTemplate != null && activeProcessTemplate.Parent == this ? activeProcessTemplate : null;
            set { Changing(); activeProcessTemplate = value; OnChanged(); }
        }

        /// <summary>Named values of the process, such as "Private" (not offered to the user).</summary>
        public RsAttributeCollection Attributes { get; private set; }

        /// <summary>The name of the instruction that the process moves with for the motion type, or null.</summary>
        public string GetMoveInstructionDescriptionName(MotionType motionType)
            => ProcessTemplates.Select(t => t.GetTemplate(motionType)).FirstOrDefault(t => t != null)?.Name;

        public override ProjectObject Copy()
        {
            RsProcessDefinition copy = (RsProcessDefinition)base.Copy();
            copy.ProcessTemplates = new RsProcessTemplateCollection(copy);
            RapidCollections.CopyItems(ProcessTemplates, copy.ProcessTemplates);
            int active = ProcessTemplates.IndexOf(ActiveProcessTemplate);
            copy.activeProcessTemplate = active < 0 ? null : copy.ProcessTemplates[active];
            copy.Attributes = new RsAttributeCollection(copy, Attributes);
            return copy;
        }
    }

    /// <summary>A template of a process: an instruction template for each motion type, and the active motion type.</summary>
    public class RsProcessTemplate : ProjectObject
    {
        private MotionType? activeMotionType;

        public RsProcessTemplate(string name)
        {
            Name = name;
            InstructionTemplates = new ProjectObjectCollection<RsInstructionTemplate>(this);
        }

        public ProjectObjectCollection<RsInstructionTemplate> InstructionTemplates { get; private set; }

        /// <summary>The motion type of new move instructions; until set, that of the first instruction template.</summary>
        public MotionType ActiveMotionType
        {
            get => activeMotionType ?? InstructionTemplates.FirstOrDefault()?.MotionType ?? MotionType.Joint;
            set { Changing(); activeMotionType = value; OnChanged(); }
        }

        /// <summary>The instruction template of the motion type, or null.</summary>
        public RsInstructionTemplate GetTemplate(MotionType motionType)
        {
            if (motionType == MotionType.CurrentConfigured)
                motionType = ActiveMotionType;
            return InstructionTemplates.FirstOrDefault(t => t.MotionType == motionType);
        }

        public override ProjectObject Copy()
        {
            RsProcessTemplate copy = (RsProcessTemplate)base.Copy();
            copy.InstructionTemplates = new ProjectObjectCollection<RsInstructionTemplate>(copy);
            RapidCollections.CopyItems(InstructionTemplates, copy.InstructionTemplates);
            return copy;
        }
    }

    /// <summary>
    /// The instruction that a process template moves with for one motion type (its name is the instruction's,
    /// such as "MoveL"), with the argument values that new move instructions get.
    /// </summary>
    public class RsInstructionTemplate : ProjectObject
    {
        /// <summary>A template with an argument for each parameter of the description: required ones enabled, none with a value.</summary>
        public RsInstructionTemplate(RsInstructionDescription description, MotionType motionType)
        {
            if (motionType == MotionType.CurrentConfigured)
                throw new ArgumentException("An instruction template is for one motion type.", nameof(motionType));
            Name = description?.Name;
            MotionType = motionType;
            InstructionArguments = new ProjectObjectCollection<RsInstructionArgument>(this);
            foreach (RsInstructionArgument argument in RsInstructionArgument.ForDescription(description))
                InstructionArguments.Add(argument);
        }

        public MotionType MotionType { get; }

        /// <summary>The arguments new instructions copy; looked up by parameter name.</summary>
        public ProjectObjectCollection<RsInstructionArgument> InstructionArguments { get; private set; }

        public override ProjectObject Copy()
        {
            RsInstructionTemplate copy = (RsInstructionTemplate)base.Copy();
            copy.InstructionArguments = new ProjectObjectCollection<RsInstructionArgument>(copy);
            RapidCollections.CopyItems(InstructionArguments, copy.InstructionArguments);
            return copy;
        }
    }

    /// <summary>The process definitions of a task.</summary>
    public class RsProcessDefinitionCollection : ProjectObjectCollection<RsProcessDefinition>
    {
        public RsProcessDefinitionCollection(ProjectObject owner) : base(owner) { }
    }

    /// <summary>The process templates of a process definition.</summary>
    public class RsProcessTemplateCollection : ProjectObjectCollection<RsProcessTemplate>
    {
        public RsProcessTemplateCollection(ProjectObject owner) : base(owner) { }
    }

    /// <summary>Named values of an object (names case-insensitive); a missing name reads as null.</summary>
    public class RsAttributeCollection
    {
        private readonly ProjectObject owner;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal RsAttributeCollection(ProjectObject owner, RsAttributeCollection from = null)
        {
            this.owner = owner;
            if (from != null)
                foreach (KeyValuePair<string, object> pair in from.values)
                    values[pair.Key] = pair.Value;
        }

        public object this[string key]
        {
            get => values.TryGetValue(key, out object value) ? value : null;
            set { values[key] = value; owner.OnChanged(); }
        }

        public bool ContainsAttributeKey(string key) => values.ContainsKey(key);
    }
}
