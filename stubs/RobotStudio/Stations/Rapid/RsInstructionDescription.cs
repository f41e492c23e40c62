// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using System.Linq;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>What a task knows of a RAPID instruction (MoveL, SetDO ...): its parameters, in groups.</summary>
    public class RsInstructionDescription : ProjectObject
    {
        public RsInstructionDescription(string name)
        {
            Name = name;
            InstructionParameterGroups = new ProjectObjectCollection<RsInstructionParameterGroup>(this);
        }

        /// <summary>The parameters in the order of the instruction, grouped (the alternatives of a group, such as [\V] | [\T], together).</summary>
        public ProjectObjectCollection<RsInstructionParameterGroup> InstructionParameterGroups { get; private set; }

        /// <summary>The parameter with this name (case-insensitive), or null.</summary>
        public RsInstructionParameter FindInstructionParameter(string name)
            => InstructionParameterGroups.Select(g => g.InstructionParameters[name]).FirstOrDefault(p => p != null);

        public override ProjectObject Copy()
        {
            RsInstructionDescription copy = (RsInstructionDescription)base.Copy();
            copy.InstructionParameterGroups = new ProjectObjectCollection<RsInstructionParameterGroup>(copy);
            RapidCollections.CopyItems(InstructionParameterGroups, copy.InstructionParameterGroups);
            return copy;
        }
    }

    /// <summary>A group of parameters of an instruction description.</summary>
    public class RsInstructionParameterGroup : ProjectObject
    {
        public RsInstructionParameterGroup(params RsInstructionParameter[] parameters)
        {
            InstructionParameters = new ProjectObjectCollection<RsInstructionParameter>(this);
            foreach (RsInstructionParameter parameter in parameters)
                InstructionParameters.Add(parameter);
        }

        public ProjectObjectCollection<RsInstructionParameter> InstructionParameters { get; private set; }

        public override ProjectObject Copy()
        {
            RsInstructionParameterGroup copy = (RsInstructionParameterGroup)base.Copy();
            copy.InstructionParameters = new ProjectObjectCollection<RsInstructionParameter>(copy);
            RapidCollections.CopyItems(InstructionParameters, copy.InstructionParameters);
            return copy;
        }
    }

    /// <summary>A parameter of an instruction: its name, RAPID data type, whether it is optional, and what point it takes.</summary>
    public class RsInstructionParameter : ProjectObject
    {
        private string dataType;
        private bool optional;
        private RsPointType pointType;
        private bool syncReferencedData;

        public RsInstructionParameter(string name, string dataType)
        {
            Name = name;
            this.dataType = dataType;
        }

        /// <summary>The RAPID data type, such as "robtarget", "speeddata", or "switch".</summary>
        public string DataType
        {
            get => dataType;
            set { Changing(); dataType = value; OnChanged(); }
        }

        /// <summary>An optional argument (written \Name).</summary>
        public bool Optional
        {
            get => optional;
            set { Changing(); optional = value; OnChanged(); }
        }

        /// <summary>Cartesian for a robtarget point (ToPoint, CirPoint), Joint for a jointtarget, else None.</summary>
        public RsPointType PointType
        {
            get => pointType;
            set { Changing(); pointType = value; OnChanged(); }
        }

        /// <summary>The data it refers to is synchronized with the controller with the instruction (and copied with it).</summary>
        public bool SyncReferencedData
        {
            get => syncReferencedData;
            set { Changing(); syncReferencedData = value; OnChanged(); }
        }
    }
}
