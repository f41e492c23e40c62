/*
 * Builds a new station in memory. NewStation creates the station, a task with no mechanism, a
 * started controller, two robots and one frame. AddRobot creates each robot along with its
 * controller task and mechanical unit. NewTask fills every task the same way: data declarations,
 * instruction descriptions from MoveDescription and SetDO/SetBrush, and two process definitions
 * whose templates come from Template. Each robot task points at its mechanism, which is how
 * Mechanism.Task later finds the task that drives a robot.
 */
using System;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;

namespace Host
{
    /// <summary>Builds a station as the host makes a new one: a started virtual controller with two robots.</summary>
    public static class StationBuilder
    {
        public static Station NewStation()
        {
            var station = new Station { Name = "Station" };
            // The station's own task gets a null mechanism, so Mechanism.Task resolves to it for
            // neither robot.
            station.DefaultTask = NewTask("Default", null);
            var controller = new RsIrc5Controller { Name = "Controller1", SystemPath = "/systems/Controller1", SystemState = SystemState.Started };
            station.Irc5Controllers.Add(controller);
            station.GraphicComponents.Add(AddRobot(controller, "T_ROB1", "IRB_A", "IRB A", new Vector3(0, 0, 0)));
            // The second robot stands 2 along X from the first; each AddRobot call also adds the
            // robot's task and mechanical unit to the controller.
            station.GraphicComponents.Add(AddRobot(controller, "T_ROB2", "IRB_B", "IRB B", new Vector3(2, 0, 0)));
            var frame = new Frame { Name = "Frame_1" };
            frame.Transform.Matrix = new Matrix4(new Vector3(0.8, 0.3, 0.2));
            station.Frames.Add(frame);
            return station;
        }

        /// <summary>A robot of the controller, with a tool part at its flange, and its task.</summary>
        private static Mechanism AddRobot(RsIrc5Controller controller, string taskName, string robotName, string model, Vector3 position)
        {
            var robot = new Mechanism { Name = robotName, ModelName = model, MechanismType = MechanismType.Robot };
            robot.Transform.Matrix = new Matrix4(position);
            var tool = new Part { Name = robotName + "_Tool" };
            // The tool part starts at the flange pose that forward kinematics gives for the
            // robot's current joint values, in the base frame, and the result code is dropped.
            // SetJointValues later multiplies every component of the robot by the flange's change,
            // so the part keeps riding on the flange.
            tool.Transform.Matrix = robot.CalculateForwardKinematics(robot.GetJointValues(), out _);
            robot.GraphicComponents.Add(tool);
            // This link is what Mechanism.Task searches for: the task whose Mechanism is this
            // robot.
            RsTask task = NewTask(taskName, robot);
            controller.Tasks.Add(task);
            controller.MechanicalUnits.Add(new RsMechanicalUnit { Name = robotName, Mechanism = robot });
            return robot;
        }

        private static RsTask NewTask(string name, Mechanism robot)
        {
            var task = new RsTask { Name = name, Mechanism = robot };
            // Every task gets its own tool0 and wobj0; ElementServices finds a task's default work
            // object by looking up the name wobj0.
            task.DataDeclarations.Add(new RsToolData { Name = "tool0" });
            task.DataDeclarations.Add(new RsWorkObject { Name = "wobj0", RobotHold = false });
            // Each speeddata and zonedata entry takes its own name as its value;
            // ElementServices.IsInTask skips such data when copying if the target task already has
            // it by name and type.
            foreach (string speed in new[] { "v100", "v500", "v1000", "vmax" })
                task.DataDeclarations.Add(new RsGenericDataDeclaration("speeddata", speed, speed));
            foreach (string zone in new[] { "fine", "z0", "z1", "z5", "z10", "z20", "z50", "z100" })
                task.DataDeclarations.Add(new RsGenericDataDeclaration("zonedata", zone, zone));
            task.DataDeclarations.Add(new RsGenericDataDeclaration("signaldo", "do1", ""));

            RsInstructionDescription moveJ = MoveDescription("MoveJ", Point("ToPoint", "robtarget", RsPointType.In));
            RsInstructionDescription moveL = MoveDescription("MoveL", Point("ToPoint", "robtarget", RsPointType.In));
            // MoveC gets two point groups, CirPoint before ToPoint. The joint target of MoveAbsJ
            // is InOut, while the robtarget points are In.
            RsInstructionDescription moveC = MoveDescription("MoveC", Point("CirPoint", "robtarget", RsPointType.In), Point("ToPoint", "robtarget", RsPointType.In));
            RsInstructionDescription moveAbsJ = MoveDescription("MoveAbsJ", Point("ToJointPos", "jointtarget", RsPointType.InOut));
            var setDO = new RsInstructionDescription("SetDO");
            setDO.InstructionParameterGroups.Add(new RsInstructionParameterGroup(new RsInstructionParameter("Signal", "signaldo")));
            setDO.InstructionParameterGroups.Add(new RsInstructionParameterGroup(new RsInstructionParameter("Value", "dionum")));
            var setBrush = new RsInstructionDescription("SetBrush");
            setBrush.InstructionParameterGroups.Add(new RsInstructionParameterGroup(new RsInstructionParameter("BrushNumber", "num")));
            foreach (RsInstructionDescription description in new[] { moveJ, moveL, moveC, moveAbsJ, setDO, setBrush })
                task.InstructionDescriptions.Add(description);

            // The Move process's single template holds a joint, a linear and a circular
            // instruction, while MoveAbsJ's holds only the joint move; both reuse descriptions
            // already added to this task.
            task.ProcessDefinitions.Add(Process("Move", "Default", Template(moveJ, MotionType.Joint), Template(moveL, MotionType.Linear), Template(moveC, MotionType.Circular)));
            task.ProcessDefinitions.Add(Process("MoveAbsJ", "MoveAbsJ", Template(moveAbsJ, MotionType.Joint)));
            return task;
        }

        /// <summary>A process definition with one template: one move instruction for each motion type.</summary>
        private static RsProcessDefinition Process(string name, string templateName, params RsInstructionTemplate[] templates)
        {
            var definition = new RsProcessDefinition(name);
            var template = new RsProcessTemplate(templateName);
            foreach (RsInstructionTemplate instructionTemplate in templates)
                template.InstructionTemplates.Add(instructionTemplate);
            definition.ProcessTemplates.Add(template);
            return definition;
        }

        private static RsInstructionParameter Point(string name, string dataType, RsPointType pointType)
            => new RsInstructionParameter(name, dataType) { PointType = pointType };

        private static RsInstructionDescription MoveDescription(string name, params RsInstructionParameter[] points)
        {
            var description = new RsInstructionDescription(name);
            foreach (RsInstructionParameter point in points)
                description.InstructionParameterGroups.Add(new RsInstructionParameterGroup(point));
            // The point groups are followed by Speed, Zone, Tool and an optional WObj, each in its
            // own group; Template depends on the Speed and Zone parameters being present.
            description.InstructionParameterGroups.Add(new RsInstructionParameterGroup(new RsInstructionParameter("Speed", "speeddata")));
            description.InstructionParameterGroups.Add(new RsInstructionParameterGroup(new RsInstructionParameter("Zone", "zonedata")));
            description.InstructionParameterGroups.Add(new RsInstructionParameterGroup(new RsInstructionParameter("Tool", "tooldata")));
            description.InstructionParameterGroups.Add(new RsInstructionParameterGroup(new RsInstructionParameter("WObj", "wobjdata") { Optional = true }));
            return description;
        }

        private static RsInstructionTemplate Template(RsInstructionDescription description, MotionType motionType)
        {
            var template = new RsInstructionTemplate(description, motionType);
            // Arguments are looked up by parameter name, so the description must have Speed and
            // Zone, as those from MoveDescription do; v1000 and z50 are among the names NewTask
            // declares.
            template.InstructionArguments["Speed"].Value = "v1000";
            template.InstructionArguments["Zone"].Value = "z50";
            return template;
        }
    }
}
