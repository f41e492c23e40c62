// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>
    /// A move instruction (MoveJ, MoveL, MoveC, MoveAbsJ ...), made from an instruction template of a process
    /// template of the task: its name and arguments are copied from the template, then the points, tool and
    /// work object are set. It remembers its process definition, process template and motion type.
    /// </summary>
    public class RsMoveInstruction : RsInstruction
    {
        private const string ToPoint = "ToPoint";
        private const string CirPoint = "CirPoint";
        private const string ViaPoint = "ViaPoint";
        private const string ToJointPos = "ToJointPos";
        private const string Tool = "Tool";
        private const string WObj = "WObj";

        private readonly RsTask task;
        private string processDefinitionName;
        private string processTemplateName;

        /// <summary>A move to a joint target, from the template of the process template that takes one (the active motion type's first).</summary>
        public RsMoveInstruction(RsTask task, string processDefinitionName, string processTemplateName, string toJointPosName)
            : base(null)
        {
            this.task = task ?? throw new ArgumentNullException(nameof(task));
            RsProcessTemplate processTemplate = FindProcessTemplate(processDefinitionName, processTemplateName);
            RsInstructionTemplate template = new[] { processTemplate.GetTemplate(processTemplate.ActiveMotionType) }
                .Concat(processTemplate.InstructionTemplates)
                .FirstOrDefault(t => t != null && t.InstructionArguments.Contains(ToJointPos))
                ?? throw new ArgumentException($"The process template {processTemplateName} has no instruction that takes a joint target.");
            SetInstructionTemplate(template);
            SetValue(ToJointPos, toJointPosName);
        }

        /// <summary>A move to a robtarget with the template of the motion type (CurrentConfigured: the process template's active one).</summary>
        public RsMoveInstruction(RsTask task, string processDefinitionName, string processTemplateName, MotionType motionType,
            string wobjName, string toPointName, string toolName)
            : base(null)
        {
            this.task = task ?? throw new ArgumentNullException(nameof(task));
            RsProcessTemplate processTemplate = FindProcessTemplate(processDefinitionName, processTemplateName);
            if (motionType == MotionType.CurrentConfigured)
                motionType = processTemplate.ActiveMotionType;
            SetInstructionTemplate(TemplateOf(processTemplate, motionType));
            SetValue(ToPoint, toPointName);
            SetValue(Tool, toolName);
            SetValue(WObj, wobjName);
        }

        /// <summary>A circular move through <paramref name="cirPointName"/> to <paramref name="toPointName"/>.</summary>
        public RsMoveInstruction(RsTask task, string processDefinitionName, string processTemplateName,
            string wobjName, string cirPointName, string toPointName, string toolName)
            : base(null)
        {
            this.task = task ?? throw new ArgumentNullException(nameof(task));
            RsProcessTemplate processTemplate = FindProcessTemplate(processDefinitionName, processTemplateName);
            SetInstructionTemplate(TemplateOf(processTemplate, MotionType.Circular));
            SetValue(CirPoint, cirPointName);
            SetValue(ToPoint, toPointName);
            SetValue(Tool, toolName);
            SetValue(WObj, wobjName);
        }

        /// <summary>The motion type of the instruction template it was made from.</summary>
        public MotionType MotionType { get; private set; }

        /// <summary>"MoveL Target_10": the instruction and its point.</summary>
        public override string DisplayName
        {
            get
            {
                string point = (GetToPointArgument() ?? GetToJointPosArgument())?.Value;
                return string.IsNullOrEmpty(point) ? Name : Name + " " + point;
            }
        }

        public RsInstructionArgument GetToPointArgument() => FindArgument(ToPoint);
        public RsInstructionArgument GetCirPointArgument() => FindArgument(CirPoint);
        public RsInstructionArgument GetViaPointArgument() => FindArgument(ViaPoint);
        public RsInstructionArgument GetToJointPosArgument() => FindArgument(ToJointPos);
        public RsInstructionArgument GetToolArgument() => FindArgument(Tool);
        public RsInstructionArgument GetWObjArgument() => FindArgument(WObj);

        /// <summary>The process template it was made from, in the task it is in now; null when that task has none of that name.</summary>
        public RsProcessTemplate GetProcessTemplate()
        {
            RsTask current = (Parent as RsPathProcedure)?.Parent as RsTask ?? task;
            return current.ProcessDefinitions[processDefinitionName]?.ProcessTemplates[processTemplateName];
        }

        /// <summary>
        /// Makes the instruction one of the template: its name, motion type and process template, and copies
        /// of its arguments (the caller sets the values it keeps).
        /// </summary>
        public void SetInstructionTemplate(RsInstructionTemplate template)
        {
            if (template == null)
                throw new ArgumentNullException(nameof(template));
            Changing();
            RsProcessTemplate processTemplate = template.Parent as RsProcessTemplate;
            processTemplateName = processTemplate?.Name;
            processDefinitionName = processTemplate?.Parent?.Name;
            MotionType = template.MotionType;
            Name = template.Name;
            SetArguments(template.InstructionArguments);
        }

        /// <summary>
        /// Moves the task's robot to the instruction's point: the target of its robtarget in its work object,
        /// with its tool, or its joint target. False, and no move, when there is none or it is out of reach.
        /// </summary>
        public Task<bool> JumpToAsync(bool useConfiguration)
        {
            RsPathProcedure path = Parent as RsPathProcedure;
            RsTask current = path?.Parent as RsTask;
            if (current == null)
                return Task.FromResult(false);
            string module = path.ModuleName;
            RsInstructionArgument toPoint = GetToPointArgument();
            if (toPoint != null)
            {
                RsInstructionArgument wobjArgument = GetWObjArgument();
                string wobjName = wobjArgument == null || !wobjArgument.Enabled || string.IsNullOrEmpty(wobjArgument.Value) ? "wobj0" : wobjArgument.Value;
                string toolName = string.IsNullOrEmpty(GetToolArgument()?.Value) ? "tool0" : GetToolArgument().Value;
                RsWorkObject workObject = current.FindDataDeclarationFromModuleScope(wobjName, module) as RsWorkObject;
                RsRobTarget robTarget = current.FindDataDeclarationFromModuleScope(toPoint.Value, module) as RsRobTarget;
                RsToolData tool = current.FindDataDeclarationFromModuleScope(toolName, module) as RsToolData;
                RsTarget target = workObject == null || robTarget == null ? null : current.FindTargets(workObject, robTarget).FirstOrDefault();
                if (target == null || tool == null)
                    return Task.FromResult(false);
                return target.JumpToAsync(tool, useConfiguration);
            }
            RsInstructionArgument toJointPos = GetToJointPosArgument();
            if (toJointPos != null && current.FindDataDeclarationFromModuleScope(toJointPos.Value, module) is RsJointTarget jointTarget)
                return jointTarget.JumpToAsync(true);
            return Task.FromResult(false);
        }

        private RsProcessTemplate FindProcessTemplate(string processDefinitionName, string processTemplateName)
        {
            RsProcessDefinition definition = task.ProcessDefinitions[processDefinitionName]
                ?? throw new ArgumentException($"The task {task.Name} has no process definition {processDefinitionName}.");
            return definition.ProcessTemplates[processTemplateName]
                ?? throw new ArgumentException($"The process definition {processDefinitionName} has no process template {processTemplateName}.");
        }

        private static RsInstructionTemplate TemplateOf(RsProcessTemplate processTemplate, MotionType motionType)
            => processTemplate.GetTemplate(motionType)
                ?? throw new ArgumentException($"The process template {processTemplate.Name} has no instruction for the motion type {motionType}.");

        /// <summary>Sets the value of an argument of the template; a point it must take, the tool and work object when it has them.</summary>
        private void SetValue(string argumentName, string value)
        {
            RsInstructionArgument argument = FindArgument(argumentName);
            if (argument != null)
                argument.Value = value;
            else if (argumentName != Tool && argumentName != WObj)
                throw new ArgumentException($"The instruction {Name} has no argument {argumentName}.");
        }
    }
}
