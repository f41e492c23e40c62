using System.Collections.Generic;
using System.Linq;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Stations;
using ValleTia.ElementCommands;

namespace ValleTia.StationLogic
{
    /// <summary>
    /// Services on the elements of tasks, built on ElementCommandServices.
    /// </summary>
    public static class ElementServices
    {
        /// <summary>
        /// The targets (to, circle and via point, in the instruction's work object) or the joint target
        /// that a move instruction uses.
        /// </summary>
        public static List<ProjectObject> FindMoveInstructionTargets(RsMoveInstruction moveInstruction)
        {
            RsPathProcedure path = moveInstruction.Parent as RsPathProcedure;
            ElementCommandServices.GeometricData data = ElementCommandServices.GetGeometricData(
                path?.Parent as RsTask, moveInstruction, path?.ModuleName);
            ProjectObject[] found = { data.toPoint, data.cirPoint, data.viaPoint, data.toJointPos };
            return found.Where(o => o != null).ToList();
        }

        /// <summary>
        /// The motion type of the move instruction.
        /// </summary>
        public static MotionType GetCurrentMotionType(RsTask task, RsMoveInstruction moveInstruction)
        {
            return moveInstruction.MotionType;
        }

        /// <summary>
        /// Copies the data, targets and paths of one task into another (empty) task; tools and work
        /// objects are translated as asked.
        /// </summary>
        public static void CopyTaskContent(RsTask fromTask, RsTask toTask, InterTaskTranslation translation)
        {
            foreach (RsDataDeclaration data in fromTask.DataDeclarations.ToArray())
            {
                if (ElementCommandServices.IsDataDeclarationReadOnly(data) || data is RsRobTarget || IsInTask(toTask, data))
                    continue;
                if (data is RsToolData tool)
                    ElementCommandServices.CopyToolDataToTask(tool, toTask, translation, fromTask);
                else if (data is RsWorkObject wobj)
                    ElementCommandServices.CopyWorkobjectToTask(wobj, toTask, translation, true);
                else
                    ElementCommandServices.CopyGenericData(data, toTask);
            }
            foreach (RsTarget target in fromTask.Targets.Where(IsInDefaultWorkObject).ToArray())
            {
                ElementCommandServices.CopyTargetToWobj(target, DefaultWorkObject(toTask), InterTaskTranslation.Neutral);
            }
            foreach (RsPathProcedure path in fromTask.PathProcedures.ToArray())
            {
                ElementCommandServices.CopyPathProcedureToTask(toTask, path);
            }
        }

        /// <summary>
        /// Moves the data, targets and paths of one task into another (empty) task; tools and work
        /// objects are translated as asked.
        /// </summary>
        public static void MoveTaskContent(RsTask fromTask, RsTask toTask, InterTaskTranslation translation)
        {
            // Paths first: moving data removes the instructions in the source task that use it.
            RsPathProcedure[] paths = fromTask.PathProcedures.ToArray();
            foreach (RsPathProcedure path in paths)
            {
                ElementCommandServices.MovePathProcedureToTask(toTask, path, paths);
            }
            foreach (RsTarget target in fromTask.Targets.Where(IsInDefaultWorkObject).ToArray())
            {
                ElementCommandServices.MoveTargetToWobj(target, DefaultWorkObject(toTask), InterTaskTranslation.Neutral);
            }
            foreach (RsDataDeclaration data in fromTask.DataDeclarations.ToArray())
            {
                if (ElementCommandServices.IsDataDeclarationReadOnly(data) || data is RsRobTarget || IsInTask(toTask, data))
                    continue;
                if (data is RsToolData tool)
                    ElementCommandServices.MoveToolDataToTask(tool, toTask, translation, fromTask);
                else if (data is RsWorkObject wobj)
                    ElementCommandServices.MoveWorkobjectToTask(wobj, toTask, translation);
                else
                {
                    fromTask.DataDeclarations.Remove(data);
                    ElementCommandServices.SetUniqueNameInTask(toTask, data);
                    toTask.DataDeclarations.Add(data);
                }
            }
        }

        /// <summary>
        /// The task has data of this name and type already (such as predefined speed and zone data).
        /// </summary>
        private static bool IsInTask(RsTask task, RsDataDeclaration data)
        {
            return task.FindDataDeclarationFromModuleScope(data.Name, data.ModuleName)?.DataType == data.DataType;
        }

        private static bool IsInDefaultWorkObject(RsTarget target)
        {
            return ElementCommandServices.IsDataDeclarationReadOnly(target.WorkObject);
        }

        private static RsWorkObject DefaultWorkObject(RsTask task)
        {
            return task.FindDataDeclarationFromModuleScope("wobj0", "") as RsWorkObject;
        }
    }
}
