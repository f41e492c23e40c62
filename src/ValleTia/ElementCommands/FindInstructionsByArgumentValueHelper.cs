/*
 * Caches, per task, an index from each non-empty move-instruction argument value to the
 * instructions that use it, so repeated lookups by value don't rescan the task's path procedures.
 * A task's index is built on the first GetInstructions call for that task and kept for the
 * helper's lifetime, so changes made to the task afterwards are not seen by this helper.
 */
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
        /// <summary>
        /// The outer key is the task, and the inner map goes from argument value to instructions,
        /// as produced by Build.
        /// </summary>
        private Dictionary<RsTask, Dictionary<string, List<RsInstruction>>> m_argValueToInstructions;

        public FindInstructionsByArgumentValueHelper()
        {
            m_argValueToInstructions = new Dictionary<RsTask, Dictionary<string, List<RsInstruction>>>();
        }

        private Dictionary<string, List<RsInstruction>> Build(RsTask task)
        {
            Dictionary<string, List<RsInstruction>> valueToInstructions = new Dictionary<string, List<RsInstruction>>();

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
                            // Null or empty argument values are never indexed, so looking up an
                            // empty value always yields an empty list.
                            if (string.IsNullOrEmpty(val)) continue;

                            List<RsInstruction> instructions;
                            if (!valueToInstructions.TryGetValue(val, out instructions))
                            {
                                instructions = new List<RsInstruction>();
                                valueToInstructions.Add(val, instructions);
                            }
                            // An instruction is added once per matching argument, so if two
                            // arguments of one move share a value, that instruction appears twice
                            // in that value's list.
                            instructions.Add(instr);
                        }
                    }
                }
            }
            return valueToInstructions;
        }

        /// <returns>Never returns null</returns>
        public List<RsInstruction> GetInstructions(RsTask task, string value)
        {
            Dictionary<string, List<RsInstruction>> valueToInstructions;
            // This builds the task's index once and reuses it on later calls.
            if (!m_argValueToInstructions.TryGetValue(task, out valueToInstructions))
            {
                valueToInstructions = Build(task);
                m_argValueToInstructions.Add(task, valueToInstructions);
            }

            List<RsInstruction> instructions;
            valueToInstructions.TryGetValue(value, out instructions);

            // An unknown value gets a fresh empty list instead of null, but a known value returns
            // the cached list itself, so a caller that modifies it alters the cache.
            if (instructions == null)
            {
                instructions = new List<RsInstruction>();
            }
            return instructions;
        }
    }
}
