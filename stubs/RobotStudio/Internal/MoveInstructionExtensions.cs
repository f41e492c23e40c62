// Stand-in of the RobotStudio host's API (RobotStudio.API.Internal), written from the add-in's calls.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using ABB.Robotics.RobotStudio.Stations;

namespace RobotStudio.API.Internal
{
    /// <summary>The data a move instruction uses, looked up in the scope of its path's module.</summary>
    public static class MoveInstructionExtensions
    {
        /// <summary>The robtarget of the instruction's to-point, or null (a joint move, or not declared).</summary>
        public static RsRobTarget ToRobTarget(this RsMoveInstruction instruction)
            => Find(instruction, instruction.GetToPointArgument()) as RsRobTarget;

        /// <summary>The robtarget of a circular move's circle point, or null.</summary>
        public static RsRobTarget CirRobTarget(this RsMoveInstruction instruction)
            => Find(instruction, instruction.GetCirPointArgument()) as RsRobTarget;

        /// <summary>The joint target of a joint move's to-point, or null.</summary>
        public static RsJointTarget JointTarget(this RsMoveInstruction instruction)
            => Find(instruction, instruction.GetToJointPosArgument()) as RsJointTarget;

        /// <summary>An external axis value of the to-point (RAPID units); <paramref name="axis"/> 0 is eax_a.</summary>
        public static double GetEax(this RsMoveInstruction instruction, int axis)
        {
            RsRobTarget robTarget = instruction.ToRobTarget();
            if (robTarget != null)
                return robTarget.GetExternalAxes(false).GetAxisValues()[axis];
            RsJointTarget jointTarget = instruction.JointTarget();
            if (jointTarget != null)
                return jointTarget.GetExternalAxes(false).GetAxisValues()[axis];
            throw new InvalidOperationException($"{instruction.DisplayName} has no to-point.");
        }

        /// <summary>Sets an external axis value of the to-point (RAPID units); <paramref name="axis"/> 0 is eax_a.</summary>
        public static void SetEax(this RsMoveInstruction instruction, int axis, double value)
        {
            RsRobTarget robTarget = instruction.ToRobTarget();
            RsJointTarget jointTarget = robTarget == null ? instruction.JointTarget() : null;
            if (robTarget == null && jointTarget == null)
                throw new InvalidOperationException($"{instruction.DisplayName} has no to-point.");
            ExternalAxisValues values = robTarget != null ? robTarget.GetExternalAxes(false) : jointTarget.GetExternalAxes(false);
            double[] axes = values.GetAxisValues();
            axes[axis] = value;
            ExternalAxisValues.SetAxisValues(ref values, axes);
            if (robTarget != null)
                robTarget.SetExternalAxes(values, false);
            else
                jointTarget.SetExternalAxes(values, false);
        }

        /// <summary>
        /// The TCP speed of the instruction's speeddata: vN is N mm/s, vmax 5000 mm/s; other speeddata are
        /// read from their declaration's value (its first field). In m/s when <paramref name="inSI"/>, else mm/s.
        /// </summary>
        public static double GetSpeed(this RsMoveInstruction instruction, bool inSI)
        {
            string name = SpeedArgument(instruction)?.Value;
            if (string.IsNullOrEmpty(name))
                throw new InvalidOperationException($"{instruction.DisplayName} has no speed.");
            double mmPerSecond;
            Match match = Regex.Match(name, @"^v(\d+(\.\d+)?)$", RegexOptions.IgnoreCase);
            if (match.Success)
                mmPerSecond = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            else if (string.Equals(name, "vmax", StringComparison.OrdinalIgnoreCase))
                mmPerSecond = 5000;
            else
                mmPerSecond = DeclaredSpeed(instruction, name);
            return inSI ? mmPerSecond / 1000.0 : mmPerSecond;
        }

        private static RsInstructionArgument SpeedArgument(RsMoveInstruction instruction)
        {
            RsTask task = (instruction.Parent as RsPathProcedure)?.Parent as RsTask;
            RsInstructionDescription description = task?.InstructionDescriptions[instruction.Name];
            foreach (RsInstructionArgument argument in instruction.InstructionArguments)
            {
                if (!argument.Enabled)
                    continue;
                RsInstructionParameter parameter = description?.FindInstructionParameter(argument.Name);
                if (parameter != null ? parameter.DataType == "speeddata" : argument.Name == "Speed")
                    return argument;
            }
            return null;
        }

        private static double DeclaredSpeed(RsMoveInstruction instruction, string name)
        {
            if (Find(instruction, name) is RsGenericDataDeclaration declaration)
            {
                Match first = Regex.Match(declaration.Value ?? string.Empty, @"-?\d+(\.\d+)?([eE][-+]?\d+)?");
                if (first.Success)
                    return double.Parse(first.Value, CultureInfo.InvariantCulture);
            }
            throw new InvalidOperationException($"The speed {name} of {instruction.DisplayName} is not known.");
        }

        private static RsDataDeclaration Find(RsMoveInstruction instruction, RsInstructionArgument argument)
            => argument == null || !argument.Enabled ? null : Find(instruction, argument.Value);

        private static RsDataDeclaration Find(RsMoveInstruction instruction, string name)
        {
            if (string.IsNullOrEmpty(name) || !(instruction.Parent is RsPathProcedure path) || !(path.Parent is RsTask task))
                return null;
            return task.FindDataDeclarationFromModuleScope(name, path.ModuleName);
        }
    }
}
