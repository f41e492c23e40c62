/*
 * Provides two path commands. "Insert path call" lists the path procedures of the task that owns
 * the selected object, and inserts a call to the chosen procedure either next to the selected
 * instruction or at the end of the selected path. "Reduce zones" is enabled only when every
 * selected object is a path procedure. For each such path it caps every move instruction's zone at
 * half the distance to its neighbouring targets, picks the largest listed zone below that cap, and
 * logs how many instructions changed.
 */
namespace ValleTia.ElementCommands
{
    using ABB.Robotics.RobotStudio;
    using ABB.Robotics.RobotStudio.Environment;
    using static ABB.Robotics.RobotStudio.Selection;
    using ABB.Robotics.RobotStudio.Stations;
    using ABB.Robotics.RobotStudio.UI;
    using global::RobotStudio.API.Internal;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class PathCommands
    {
        public static void Register()
        {
            CommandBarButton reduceZones = CommandBarButton.FromID("ReduceZonesPath");
            reduceZones.UpdateCommandUI += new UpdateCommandUIEventHandler(ReduceZones_UpdateCommandUI);
            reduceZones.ExecuteCommand += new ExecuteCommandEventHandler(ReduceZones_ExecuteCommand);

            CommandBarButtonGroup callPath = CommandBarButtonGroup.FromID("InsertPathCallGroup");
            callPath.DisplayCommandGroup += new DisplayCommandGroupEventHandler(PathCommands_DisplayCommandGroup);
            callPath.ExecuteCommand += new CommandGroupExecuteCommandEventHandler(PathCommands_ExecuteCommand);
        }

        /// <summary>
        /// Items are sorted by name in natural order (e.g. Path_2 before Path_10), and each item
        /// carries the RsPathProcedure as its tag for the execute handler.
        /// </summary>
        static private void PathCommands_DisplayCommandGroup(object sender, DisplayCommandGroupEventArgs e)
        {
            ProjectObject targetInstr = SelectedObjects.SingleSelectedObject as ProjectObject;
            if (targetInstr == null)
                return;

            RsTask task = targetInstr.GetInternalParentOfType<RsTask>();
            if (task == null)
                return;

            foreach (RsPathProcedure proc in task.PathProcedures.OrderBy(p => p.Name, UIServices.NaturalOrderSorter))
            {
                e.AddItem(proc.Name, proc);
            }
        }

        /// <summary>
        /// Only one of the two branches can match, since the single selection is either an
        /// instruction or a path. For an instruction, the cast requires its parent to be a path
        /// procedure.
        /// </summary>
        static private void PathCommands_ExecuteCommand(object sender, CommandGroupExecuteCommandEventArgs e)
        {
            RsPathProcedure pathProc = (RsPathProcedure)e.Tag;
            RsInstruction targetInstr;

            if ((targetInstr = SelectedObjects.SingleSelectedObject as RsInstruction) != null)
            {
                RsPathProcedure parent = (RsPathProcedure)targetInstr.Parent;
                // The call is inserted relative to the selected instruction within the same path.
                parent.Instructions.Add(new RsPathCallInstruction(pathProc.Name), targetInstr);
            }

            RsPathProcedure targetPath;
            if ((targetPath = SelectedObjects.SingleSelectedObject as RsPathProcedure) != null)
            {
                // With a path selected, the call is appended at the end of its instruction list.
                targetPath.Instructions.Add(new RsPathCallInstruction(pathProc.Name));
            }
        }

        static private void ReduceZones_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e)
        {
            // Requires a non-empty selection made up only of path procedures, so a mixed selection
            // disables the button.
            e.Enabled = SelectedObjects.Count > 0 && SelectedObjects.All(o => o is RsPathProcedure);
        }

        static private void ReduceZones_ExecuteCommand(object sender, ExecuteCommandEventArgs e)
        {
            IEnumerable<RsPathProcedure> paths = SelectedObjects.OfType<RsPathProcedure>();

            foreach (RsPathProcedure path in paths)
            {
                ReduceZones(path);
            }
        }

        /// <summary>
        /// The geometric lookup for all move instructions is done first, so each instruction can
        /// see the positions of its previous and next neighbours. Each tuple holds: target, zone,
        /// tool, base frame, joint target, work object.
        /// </summary>
        static private void ReduceZones(RsPathProcedure path)
        {
            // this maps the zone-size to the corresponding value-string
            SortedDictionary<double, string> zoneToValue = new SortedDictionary<double, string>{
                {0.0003, "z0"},
                {0.001, "z1"},
                {0.005, "z5"},
                {0.01, "z10"},
                {0.015, "z15"},
                {0.02, "z20"},
                {0.03, "z30"},
                {0.04, "z40"},
                {0.05, "z50"},
                {0.06, "z60"},
                {0.08, "z80"},
                {0.1, "z100"},
                {0.15, "z150"},
                {0.2, "z200"}
            };

            // Display names of changed instructions; only the count is used, for the log message.
            List<string> modifiedInstructions = new List<string>();

            RsTask task = (RsTask)path.Parent;
            List<RsMoveInstruction> moveInstr = path.Instructions.OfType<RsMoveInstruction>().ToList();
            List<Tuple<RsRobTarget, double, RsDataDeclaration, RsWorkObject, RsJointTarget, RsDataDeclaration>> declarations = moveInstr.Select(o =>
            {
                RsDataDeclaration tool, wobj;
                RsRobTarget target;
                RsWorkObject baseFrame;
                RsJointTarget joint;
                double zone;
                string moduleName;
                PathInformationHelper.GetGeometricDeclarations(task, path.ModuleName, o, out tool, out wobj, out target, out baseFrame, out joint, out zone, out moduleName);
                return new Tuple<RsRobTarget, double, RsDataDeclaration, RsWorkObject, RsJointTarget, RsDataDeclaration>(target, zone, tool, baseFrame, joint, wobj);
            }).ToList();

            for (int index = 0; index < moveInstr.Count; index++)
            {
                // default is no limit
                double zoneMax = double.MaxValue;

                var declaration = declarations[index];

                ABB.Robotics.Math.Vector3 pos;
                // The position comes from the robtarget, or else from the joint target's graphics.
                // An instruction with neither is skipped, and its own zone is left unchanged.
                if (declaration.Item1 != null)
                    pos = declaration.Item1.Frame.GlobalMatrix.Translation;
                else if(declaration.Item5 != null)
                    pos = ((IGfxObject)declaration.Item5).Gfx.GlobalMatrix.Translation;
                else continue;

                // A neighbour with no robtarget or joint target leaves that side unlimited
                // (MaxValue), so only the other side sets the cap.
                if(index > 0)
                {
                    double maxLeft = double.MaxValue;
                    if (declarations[index - 1].Item1 != null)
                        maxLeft = (pos - declarations[index - 1].Item1.Frame.GlobalMatrix.Translation).Length() / 2.0;
                    else if(declarations[index - 1].Item5 != null)
                        maxLeft = (pos - ((IGfxObject)declarations[index - 1].Item5).Gfx.GlobalMatrix.Translation).Length() / 2.0;
                    zoneMax = maxLeft;
                }
                // The cap is the smaller of the two half-distances, minus a tiny margin so that a
                // zone exactly equal to the cap is still reduced. With a single instruction no cap
                // is set at all, so nothing changes.
                if (index < (moveInstr.Count-1))
                {
                    double maxRight = double.MaxValue;
                    if (declarations[index + 1].Item1 != null)
                        maxRight = (pos - declarations[index + 1].Item1.Frame.GlobalMatrix.Translation).Length() / 2.0;
                    else if (declarations[index + 1].Item5 != null)
                        maxRight = (pos - ((IGfxObject)declarations[index + 1].Item5).Gfx.GlobalMatrix.Translation).Length() / 2.0;
                    zoneMax =  maxRight < zoneMax ? maxRight : zoneMax;

                    // only reduce zone-size if a valid possibility exists
                    zoneMax -= 1e-6;
                }

                // if the zone-size is larger than what we want to have then reduce it
                if (declaration.Item2 / 1000.0 > zoneMax)
                {
                    KeyValuePair<double, string> kvp = zoneToValue.LastOrDefault(z => z.Key < zoneMax);
                    // If no key is below the cap, LastOrDefault returns a default pair with a null
                    // value, and the smallest entry, "z0", is used.
                    string zoneName = kvp.Value != null ? kvp.Value : zoneToValue.First().Value; // only take first or default if needed (i.e. no limit exists)
                    PathInformationHelper.SetZoneArgument(task, moveInstr[index], zoneName);
                    modifiedInstructions.Add(moveInstr[index].DisplayName);
                }
            }

            string logmessage;
            if (modifiedInstructions.Count > 0)
            {
                // Reports the path name, the number of instructions changed, and the number of
                // move instructions left as they were.
                logmessage = string.Format(ElementCommands.PATH_REDUCED_ZONES, path.DisplayName, modifiedInstructions.Count, moveInstr.Count - modifiedInstructions.Count);
            }
            else
            {
                logmessage = string.Format(ElementCommands.PATH_NO_ZONES_REDUCED, path.DisplayName);
            }
            Logger.AddMessage(new LogMessage(logmessage));
        }
    }
}
