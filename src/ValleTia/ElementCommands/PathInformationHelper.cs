using System;
using System.Linq;
using ABB.Robotics.RobotStudio.Stations;

namespace ValleTia.ElementCommands
{
    /// <summary>
    /// The geometric data and the zone that a move instruction uses.
    /// </summary>
    public static class PathInformationHelper
    {
        /// <summary>
        /// The data a move instruction uses, found from the module's scope: its tool and work object,
        /// its robtarget (or joint target), the work object that is its base frame, and its zone radius in mm
        /// (from the zonedata name: fine = 0, z0 = 0.3, zN = N; 0 when there is none).
        /// </summary>
        public static void GetGeometricDeclarations(RsTask task, string moduleName, RsMoveInstruction moveInstruction,
            out RsDataDeclaration tool, out RsDataDeclaration wobj, out RsRobTarget target, out RsWorkObject baseFrame,
            out RsJointTarget joint, out double zone, out string dataModuleName)
        {
            ElementCommandServices.GeometricData data = ElementCommandServices.GetGeometricData(task, moveInstruction, moduleName);
            tool = data.tool;
            wobj = data.wobj;
            // The base frame is the same work object as wobj.
            baseFrame = data.wobj;
            target = data.toPoint?.RobTarget;
            joint = data.toJointPos;
            // Prefers the module of the robtarget, then that of the joint target, then the given
            // module.
            dataModuleName = target?.ModuleName ?? joint?.ModuleName ?? moduleName;

            zone = 0;
            string zoneName = FindZoneArgument(task, moveInstruction)?.Value;
            if (!string.IsNullOrEmpty(zoneName) && zoneName.StartsWith("z", StringComparison.OrdinalIgnoreCase)
                && double.TryParse(zoneName.Substring(1), System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out double radius))
            {
                // z0 parses as 0 but stands for 0.3 mm, matching the 0.0003 m key used when
                // reducing zones. Examples: "z15" gives 15, "z0" gives 0.3, while "fine" or an
                // unparsable name gives 0.
                zone = radius == 0 ? 0.3 : radius;
            }
        }

        /// <summary>
        /// Sets the argument of the move instruction whose parameter is zonedata.
        /// </summary>
        public static void SetZoneArgument(RsTask task, RsMoveInstruction moveInstruction, string zoneName)
        {
            RsInstructionArgument zoneArgument = FindZoneArgument(task, moveInstruction);
            if (zoneArgument != null)
                zoneArgument.Value = zoneName;
        }

        private static RsInstructionArgument FindZoneArgument(RsTask task, RsMoveInstruction moveInstruction)
        {
            RsInstructionDescription description = task.InstructionDescriptions[moveInstruction.Name];
            // Null when the task has no description for the instruction or no argument is
            // zonedata. In that case SetZoneArgument does nothing and the zone reads as 0.
            return description == null ? null : moveInstruction.InstructionArguments.FirstOrDefault(
                a => description.FindInstructionParameter(a.Name)?.DataType == "zonedata");
        }
    }
}
