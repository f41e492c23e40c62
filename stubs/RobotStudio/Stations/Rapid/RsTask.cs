// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using ABB.Robotics.Math;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>
    /// A RAPID task: its data, targets, paths, the instructions and processes it knows, the robot it drives,
    /// and the active path, tool, work object and process definition that new instructions use.
    /// </summary>
    public class RsTask : ProjectObject
    {
        /// <summary>RAPID's reserved words, which are no names.</summary>
        private static readonly HashSet<string> ReservedWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "ALIAS", "AND", "BACKWARD", "CASE", "CONNECT", "CONST", "DEFAULT", "DIV", "DO", "ELSE", "ELSEIF",
            "ENDFOR", "ENDFUNC", "ENDIF", "ENDMODULE", "ENDPROC", "ENDRECORD", "ENDTEST", "ENDTRAP", "ENDWHILE",
            "ERROR", "EXIT", "FALSE", "FOR", "FROM", "FUNC", "GOTO", "IF", "INOUT", "LOCAL", "MOD", "MODULE",
            "NOSTEPIN", "NOT", "NOVIEW", "OR", "PERS", "PROC", "RAISE", "READONLY", "RECORD", "RETRY", "RETURN",
            "STEP", "SYSMODULE", "TEST", "THEN", "TO", "TRAP", "TRUE", "TRYNEXT", "UNDO", "VAR", "VIEWONLY",
            "WHILE", "WITH", "XOR",
        };

        /// <summary>The longest RAPID name.</summary>
        private const int MaxNameLength = 32;

        private Mechanism mechanism;
        private Matrix4 frame = Matrix4.Identity;
        private RsPathProcedure activePathProcedure;
        private RsToolData activeTool;
        private RsWorkObject activeWorkObject;
        private RsProcessDefinition activeProcessDefinition;

        public RsTask()
        {
            DataDeclarations = new ProjectObjectCollection<RsDataDeclaration>(this);
            Targets = new RsTargetCollection(this);
            PathProcedures = new RsPathProcedureCollection(this);
            InstructionDescriptions = new ProjectObjectCollection<RsInstructionDescription>(this);
            ProcessDefinitions = new RsProcessDefinitionCollection(this);
        }

        /// <summary>The robot (or other mechanism) that the task drives; null for a task without one.</summary>
        public Mechanism Mechanism
        {
            get => mechanism;
            set { Changing(); mechanism = value; OnChanged(); }
        }

        /// <summary>The task frame in the world: what fixed tools and work objects are relative to.</summary>
        public Matrix4 Frame
        {
            get => frame;
            set { Changing(); frame = value; OnChanged(); }
        }

        public ProjectObjectCollection<RsDataDeclaration> DataDeclarations { get; }

        public RsTargetCollection Targets { get; }

        public RsPathProcedureCollection PathProcedures { get; }

        /// <summary>The instructions the task knows, by name.</summary>
        public ProjectObjectCollection<RsInstructionDescription> InstructionDescriptions { get; }

        public RsProcessDefinitionCollection ProcessDefinitions { get; }

        /// <summary>The path that new instructions go to; null when it is not one of the task's.</summary>
        public RsPathProcedure ActivePathProcedure
        {
            get => Own(activePathProcedure);
            set { Changing(); activePathProcedure = value; OnChanged(); }
        }

        /// <summary>The tool of new instructions; null when it is not one of the task's.</summary>
        public RsToolData ActiveTool
        {
            get => Own(activeTool);
            set { Changing(); activeTool = value; OnChanged(); }
        }

        /// <summary>The work object of new targets and instructions; null when it is not one of the task's.</summary>
        public RsWorkObject ActiveWorkObject
        {
            get => Own(activeWorkObject);
            set { Changing(); activeWorkObject = value; OnChanged(); }
        }

        /// <summary>The process new move instructions are made with; null when it is not one of the task's.</summary>
        public RsProcessDefinition ActiveProcessDefinition
        {
            get => Own(activeProcessDefinition);
            set { Changing(); activeProcessDefinition = value; OnChanged(); }
        }

        /// <summary>
        /// The data that the name means in a routine of the module, by RAPID's scope: the module's LOCAL data of
        /// that name, else the global one. Names are case-insensitive. Null when there is none.
        /// </summary>
        public RsDataDeclaration FindDataDeclarationFromModuleScope(string name, string moduleName)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            return DataDeclarations.FirstOrDefault(d => d.Local && SameName(d.Name, name) && SameName(d.ModuleName, moduleName ?? string.Empty))
                ?? DataDeclarations.FirstOrDefault(d => !d.Local && SameName(d.Name, name));
        }

        /// <summary>The data declarations of the type (or derived from it), in the order declared.</summary>
        public RsDataDeclaration[] FindDataDeclarationsByType(Type type)
            => DataDeclarations.Where(type.IsInstanceOfType).ToArray();

        public RsTarget[] FindTargetsByRobTarget(RsRobTarget robTarget)
            => Targets.Where(t => t.RobTarget == robTarget).ToArray();

        public RsTarget[] FindTargetsByWorkObject(RsWorkObject workObject)
            => Targets.Where(t => t.WorkObject == workObject).ToArray();

        /// <summary>The targets that show the robtarget in the work object.</summary>
        public RsTarget[] FindTargets(RsWorkObject workObject, RsRobTarget robTarget)
            => Targets.Where(t => t.WorkObject == workObject && t.RobTarget == robTarget).ToArray();

        /// <summary>
        /// A RAPID identifier: a letter, then letters, digits or underscores, at most 32 characters, and not a
        /// reserved word.
        /// </summary>
        public static bool IsValidRapidName(string name)
        {
            if (string.IsNullOrEmpty(name) || name.Length > MaxNameLength || !IsLetter(name[0]))
                return false;
            if (!name.All(c => IsLetter(c) || (c >= '0' && c <= '9') || c == '_'))
                return false;
            return !ReservedWords.Contains(name);
        }

        /// <summary>A valid RAPID name that no data, path or instruction of the task has.</summary>
        public bool IsValidRapidNameInTaskScope(string name) => IsValidRapidName(name) && !IsNameUsed(name);

        /// <summary>
        /// Removes the data of these RAPID types that no instruction uses, with the targets that show removed
        /// robtargets. Returns the removed data.
        /// </summary>
        public List<RsDataDeclaration> RemoveUnusedDataDeclarations(string[] dataTypes)
        {
            List<RsDataDeclaration> unused = DataDeclarations
                .Where(d => dataTypes.Contains(d.DataType, StringComparer.OrdinalIgnoreCase))
                .Where(d => d.GetReferencingInstructions().Length == 0)
                .ToList();
            foreach (RsDataDeclaration declaration in unused)
            {
                if (declaration is RsRobTarget robTarget)
                    foreach (RsTarget target in FindTargetsByRobTarget(robTarget))
                        Targets.Remove(target);
                DataDeclarations.Remove(declaration);
            }
            return unused;
        }

        /// <summary>
        /// The joint values (SI units) of the task's external axes: those of its mechanism when that is an external
        /// axis or track, as six values with 9E9 for the missing ones; empty when the task has none.
        /// </summary>
        public double[] GetExternalAxisJointValues()
        {
            if (!HasExternalAxisMechanism)
                return new double[0];
            double[] values = Enumerable.Repeat(RsDataDeclaration.ExternalAxesUnused, 6).ToArray();
            double[] joints = mechanism.GetJointValues();
            Array.Copy(joints, values, System.Math.Min(joints.Length, values.Length));
            return values;
        }

        /// <summary>The joint types of the external axes (empty when the task has none).</summary>
        internal JointType[] GetExternalAxisJointTypes()
            => HasExternalAxisMechanism ? mechanism.GetJointTypes() : new JointType[0];

        /// <summary>What a tool or work object frame is relative to: the robot's flange when the robot holds it, else the task frame.</summary>
        internal Matrix4 HolderFrame(bool robotHold)
            => robotHold && mechanism != null ? mechanism.FlangeGlobalMatrix : frame;

        /// <summary>Any data, path or instruction of the task has the name (case-insensitive).</summary>
        internal bool IsNameUsed(string name)
            => DataDeclarations.Contains(name) || PathProcedures.Contains(name) || InstructionDescriptions.Contains(name);

        private bool HasExternalAxisMechanism
            => mechanism != null && (mechanism.MechanismType == MechanismType.ExternalAxis || mechanism.MechanismType == MechanismType.TrackMotion);

        private T Own<T>(T item) where T : ProjectObject => item != null && item.Parent == this ? item : null;

        private static bool SameName(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        private static bool IsLetter(char c) => (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
    }
}
