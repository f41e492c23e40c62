// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using System;
using System.Linq;
using ABB.Robotics.Math;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>A RAPID data declaration of a task: its name, RAPID type, module and scope.</summary>
    public abstract class RsDataDeclaration : ProjectObject
    {
        /// <summary>The module that new data and paths are declared in.</summary>
        internal const string DefaultModuleName = "Module1";

        private string moduleName = DefaultModuleName;
        private bool local;
        private bool isInline;
        private bool synchronize = true;

        protected RsDataDeclaration(string dataType)
        {
            DataType = dataType;
        }

        /// <summary>The RAPID type name: robtarget, jointtarget, tooldata, wobjdata, speeddata, num ...</summary>
        public string DataType { get; }

        /// <summary>The module the data is declared in.</summary>
        public string ModuleName
        {
            get => moduleName;
            set { Changing(); moduleName = value; OnChanged(); }
        }

        /// <summary>Declared LOCAL: seen only by the routines of its own module.</summary>
        public bool Local
        {
            get => local;
            set { Changing(); local = value; OnChanged(); }
        }

        /// <summary>Written inline in the instructions that use it instead of declared by name.</summary>
        public bool IsInline
        {
            get => isInline;
            set { Changing(); isInline = value; OnChanged(); }
        }

        /// <summary>Written to the controller's program when the station is synchronized.</summary>
        public bool Synchronize
        {
            get => synchronize;
            set { Changing(); synchronize = value; OnChanged(); }
        }

        /// <summary>
        /// The instructions of the task's paths that use this data: an enabled argument names it, in a
        /// module where the name means this declaration.
        /// </summary>
        public RsInstruction[] GetReferencingInstructions()
        {
            if (!(Parent is RsTask task) || string.IsNullOrEmpty(Name))
                return new RsInstruction[0];
            return task.PathProcedures
                .Where(p => task.FindDataDeclarationFromModuleScope(Name, p.ModuleName) == this)
                .SelectMany(p => p.Instructions)
                .Where(i => i.InstructionArguments.Any(a => a.Enabled && string.Equals(a.Value, Name, StringComparison.OrdinalIgnoreCase)))
                .ToArray();
        }

        /// <summary>The task's robot (or external axis) that the data's axis values are for, or null.</summary>
        internal Mechanism TaskMechanism => (Parent as RsTask)?.Mechanism;

        /// <summary>Axis values in SI units (radians, metres) to RAPID units (degrees, mm), or back; 9E9 (unused) stays.</summary>
        internal static double[] ConvertAxes(double[] values, JointType[] types, bool toRapid)
        {
            double[] result = (double[])values.Clone();
            for (int i = 0; i < result.Length; i++)
            {
                if (result[i] == ExternalAxesUnused)
                    continue;
                bool linear = types != null && i < types.Length && types[i] == JointType.Linear;
                if (linear)
                    result[i] = toRapid ? result[i] * 1000.0 : result[i] / 1000.0;
                else
                    result[i] = toRapid ? Globals.RadToDeg(result[i]) : Globals.DegToRad(result[i]);
            }
            return result;
        }

        /// <summary>The value of an external axis that is not used.</summary>
        internal const double ExternalAxesUnused = 9E9;

        /// <summary>External axis values with no axis used.</summary>
        internal static ExternalAxisValues UnusedExternalAxes()
        {
            var values = new ExternalAxisValues();
            ExternalAxisValues.SetAxisValues(ref values, new double[0]);
            return values;
        }

        /// <summary>External axis values converted with the joint types of the task's external axes.</summary>
        internal ExternalAxisValues ConvertExternalAxes(ExternalAxisValues values, bool toRapid)
        {
            JointType[] types = (Parent as RsTask)?.GetExternalAxisJointTypes();
            double[] converted = ConvertAxes(values.GetAxisValues(), types, toRapid);
            ExternalAxisValues.SetAxisValues(ref values, converted);
            return values;
        }
    }

    /// <summary>A data declaration of any other RAPID type (speeddata, zonedata, num ...), its value as RAPID text.</summary>
    public class RsGenericDataDeclaration : RsDataDeclaration
    {
        private string value;

        public RsGenericDataDeclaration(string dataType, string name, string value) : base(dataType)
        {
            Name = name;
            this.value = value;
        }

        /// <summary>The value as written in RAPID, such as "[1000,500,5000,1000]".</summary>
        public string Value
        {
            get => value;
            set { Changing(); this.value = value; OnChanged(); }
        }
    }
}
