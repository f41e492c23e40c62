using System.Collections.Generic;
using System.Windows.Forms;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations.Forms;
using ABB.Robotics.RobotStudio.Stations;
using ValleTia.StationLogic;
using ValleTia.GUISupport;

namespace ValleTia.ElementCommands
{
    public class FindInstructionsByArgumentValueHelper
    {
        private Dictionary<RsTask, Dictionary<string, List<RsInstruction>>> m_argValueToInstructions;

        public FindInstructionsByArgumentValueHelper()
        {
            m_argValueToInstructions = new Dictionary<RsTask, Dictionary<string, List<RsInstruction>>>();
        }

        private Dictionary<string, List<RsInstruction>> Build(RsTask task)
        {
            Dictionary<string, List<RsInstruction>> t2i = new Dictionary<string, List<RsInstruction>>();

            //Loop over path procedures
            foreach (RsPathProcedure path in task.PathProcedures)
            {
                // Loop all instructions in path procedure
                foreach (RsInstruction instr in path.Instructions)
                {
                    RsMoveInstruction move = instr as RsMoveInstruction;
                    if (move != null)
                    {
                        foreach (var arg in move.InstructionArguments)
                        {
                            string val = arg.Value;
                            if (string.IsNullOrEmpty(val)) continue;

                            List<RsInstruction> instructions;
                            if (!t2i.TryGetValue(val, out instructions))
                            {
                                instructions = new List<RsInstruction>();
                                t2i.Add(val, instructions);
                            }
                            instructions.Add(instr);
                        }
                    }
                }
            }
            return t2i;
        }

        /// <returns>Never returns null</returns>
        public List<RsInstruction> GetInstructions(RsTask task, string value)
        {
            Dictionary<string, List<RsInstruction>> t2i;
            if (!m_argValueToInstructions.TryGetValue(task, out t2i))
            {
                t2i = Build(task);
                m_argValueToInstructions.Add(task, t2i);
            }

            List<RsInstruction> instructions;
            t2i.TryGetValue(value, out instructions);

            if (instructions == null)
            {
                instructions = new List<RsInstruction>();
            }
            return instructions;
        }
    }
}
