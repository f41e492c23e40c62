// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.Stations), written from the add-in's calls.
using System.Linq;

namespace ABB.Robotics.RobotStudio.Stations
{
    /// <summary>
    /// The state of a (virtual) controller. A started controller is <see cref="Started"/>; the other names the
    /// add-in tests for a running controller are the same state.
    /// </summary>
    public enum SystemState
    {
        Stopped = 0,
        Started = 1,
        Ready = Started,
        ControllerDataEstablished = Started,
        Motor_On = Started,
        RapidRunning = Started,
        Virtual = Started,
        Manual = Started,
    }

    public enum MechanicalUnitType
    {
        TcpRobot,
        MobilePositioner,
        Supervised,
    }

    public enum MechanicalUnitActivationMode
    {
        Inactive,
        Active,
    }

    /// <summary>An IRC5 controller (a virtual one in the station): its RAPID tasks and mechanical units.</summary>
    public class RsIrc5Controller : ProjectObject
    {
        private SystemState systemState;
        private string systemPath;

        public RsIrc5Controller()
        {
            Tasks = new ProjectObjectCollection<RsTask>(this);
            MechanicalUnits = new ProjectObjectCollection<RsMechanicalUnit>(this);
        }

        public ProjectObjectCollection<RsTask> Tasks { get; }

        public ProjectObjectCollection<RsMechanicalUnit> MechanicalUnits { get; }

        public SystemState SystemState
        {
            get => systemState;
            set { Changing(); systemState = value; OnChanged(); }
        }

        /// <summary>The folder of the controller's system; its last part is the system's name.</summary>
        public string SystemPath
        {
            get => systemPath;
            set { Changing(); systemPath = value; OnChanged(); }
        }

        public RsMechanicalUnit[] FindMechanicalUnitsByMechanism(Mechanism mechanism)
            => MechanicalUnits.Where(u => u.Mechanism != null && u.Mechanism == mechanism).ToArray();

        public ControllerConnection GetControllerConnection() => new ControllerConnection(this);
    }

    /// <summary>The link between the station and a controller: a started virtual controller is connected.</summary>
    public sealed class ControllerConnection
    {
        private readonly RsIrc5Controller controller;

        internal ControllerConnection(RsIrc5Controller controller) { this.controller = controller; }

        public bool IsConnected => controller.SystemState == SystemState.Started;
    }

    /// <summary>A mechanical unit of a controller: the controller's view of a mechanism.</summary>
    public class RsMechanicalUnit : ProjectObject
    {
        private MechanicalUnitActivationMode activationMode = MechanicalUnitActivationMode.Active;

        public Mechanism Mechanism { get; set; }

        public MechanicalUnitType MechanicalUnitType { get; set; } = MechanicalUnitType.TcpRobot;

        /// <summary>Whether the unit may be activated and deactivated.</summary>
        public bool ActivationAllowed { get; set; }

        public MechanicalUnitActivationMode ActivationMode
        {
            get => activationMode;
            set
            {
                if (value != activationMode && !ActivationAllowed)
                    throw new System.InvalidOperationException($"The mechanical unit {Name} cannot be activated or deactivated.");
                activationMode = value;
                OnChanged();
            }
        }
    }
}
