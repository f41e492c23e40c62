/*
 * Keeps a robot posed at the selected target while a toggle command is on. Register hooks the
 * command button and project changes, and toggling the Enabled property subscribes or unsubscribes
 * the change and idle handlers and shows or hides a notification. The selection and change
 * handlers only record state in shared static fields: the current target, the set of changed
 * objects and a force flag. The idle handler later consumes that state by calling Update, which
 * resolves the target, tool and task and jumps the robot there inside one undo step. Changing the
 * active project turns the feature off.
 */
namespace ValleTia.ElementCommands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using ABB.Robotics.RobotStudio;
    using ABB.Robotics.RobotStudio.Diagnostics;
    using ABB.Robotics.RobotStudio.Environment;
    using ABB.Robotics.RobotStudio.Stations;
    using ValleTia.GUISupport;
    using RobotStudio.API.Internal;

    /// <summary>
    /// A command to automatically view robot at target when creating or changing target.
    /// </summary>
    public class ViewRobotAtTarget
    {
        #region Variables

        /// <summary>
        /// Command identifier shared by the button lookup, the notification menu entry, the
        /// notification area key and the undo step caption.
        /// </summary>
        private const string ViewRobotAtTargetID = "ViewRobotAtTarget";

        static private bool _enabled = false;
        /// <summary>
        /// Objects reported as changed since the last update; Update swaps in a fresh set before it
        /// awaits, so changes raised during a jump are kept for the next idle pass.
        /// </summary>
        static private HashSet<ProjectObject> _movedObjects = new HashSet<ProjectObject>();
        /// <summary>
        /// Set when the target is newly selected or the feature is switched on, so the next update
        /// jumps even if nothing in the moved set relates to the target.
        /// </summary>
        static private bool _forceUpdate = false;
        /// <summary>
        /// Either an RsTarget, an RsJointTarget or an RsMoveInstruction; Update resolves move
        /// instructions to one of the other two.
        /// </summary>
        static private ProjectObject _currentTarget = null;

        /// <summary>
        /// Created on first enable and reused afterwards, so the button is added to it only once.
        /// </summary>
        static private CommandBarPopup _notificationMenu = null;
        #endregion

        #region Methods

        /// <summary>
        /// Used to cancel the motion.
        /// </summary>
        public static bool Interrupt { get; set; }

        /// <summary>
        /// Command registry. Register the different events that we handle.
        /// </summary>
        internal static void Register()
        {
            CommandBarButton commandBarButton = CommandBarButton.FromID(ViewRobotAtTargetID);
            commandBarButton.UpdateCommandUI += RobotAtTarget_UpdateCommandUI;
            commandBarButton.ExecuteCommand += RobotAtTarget_ExecuteCommand;

            Project.ActiveProjectChanged += Project_ActiveProjectChanged;
        }

        /// <summary>
        /// Setting this property is the only place where the change and idle handlers are attached
        /// or detached.
        /// </summary>
        private static bool Enabled
        {
            get { return _enabled; }
            set
            {
                // Returning on an unchanged value keeps the handlers from being subscribed twice
                // or removed when they were never added.
                if (_enabled == value)
                    return;

                _enabled = value;
                if (_enabled)
                {
                    //register to the popup menu
                    if (_notificationMenu == null)
                    {
                        _notificationMenu = new CommandBarPopup(null);
                        _notificationMenu.Controls.Add(CommandBarButton.FromID(ViewRobotAtTargetID));
                    }

                    ProjectObject.ProjectObjectChanged += ProjectObject_ProjectObjectChanged;
                    // Picks up whatever is already selected, so the robot moves to it on the next
                    // idle pass without a new selection.
                    _currentTarget = Selection.SelectedObjects.SingleSelectedObject as ProjectObject;
                    _forceUpdate = true;

                    // The actual robot motion happens in the idle handler, not in the change
                    // handlers, so a burst of changes leads to one jump.
                    UIEnvironment.Idle += Application_Idle;

                    //Find the active 3D view so that we can active it when the notification is clicked
                    DocumentWindow graphicWindow = UIEnvironment.Windows.OfType<DocumentWindow>().FirstOrDefault(w => w.GetType().Name == "GraphicWindow");
                    UIEnvironment.ShowNotificationArea(Images.Information, ElementCommands.ViewRobotAtTargetActive, _notificationMenu, ViewRobotAtTargetID, graphicWindow);
                }
                else
                {
                    ProjectObject.ProjectObjectChanged -= ProjectObject_ProjectObjectChanged;
                    _currentTarget = null;
                    // Clearing stale changes keeps a later re-enable from reacting to edits made
                    // while the feature was off.
                    _movedObjects.Clear();

                    UIEnvironment.Idle -= Application_Idle;
                    UIEnvironment.HideNotificationArea();
                }
            }
        }

        #endregion

        #region Command Events

        /// <summary>
        /// Updates the command UI.
        /// </summary>
        private static void RobotAtTarget_UpdateCommandUI(object sender, UpdateCommandUIEventArgs e)
        {
            // Leaves the command state untouched unless the active project is a station.
            if (!(Project.ActiveProject is Station))
                return;

            e.Checked = Enabled;

            //Only enable the command if there is a ready controller
            foreach (RsIrc5Controller controller in Station.ActiveStation.Irc5Controllers)
            {
                // The command is enabled as soon as any controller reports Ready; this handler
                // never sets Enabled to false.
                if (controller.SystemState == SystemState.Ready)
                {
                    e.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        private static void RobotAtTarget_ExecuteCommand(object sender, ExecuteCommandEventArgs e)
        {
            Enabled = !Enabled;
        }

        /// <summary>
        /// When project is changed disable the command.
        /// </summary>
        private static void Project_ActiveProjectChanged(object sender, EventArgs e)
        {
            Enabled = false;

            // Selection tracking is attached here rather than in the Enabled setter, so the
            // current target follows selection even while the feature is off.
            if (Project.ActiveProject != null)
                Selection.SelectedObjects.ObjectAdded += Selection_ObjectAdded;
        }

        /// <summary>
        /// Sets the current target if we select a move instruction or a robtarget.
        /// </summary>
        private static void Selection_ObjectAdded(object sender, SelectionEventArgs e)
        {
            // Only these three kinds of selection become the current target; any other selection
            // leaves the previous target in place.
            if (e.SelectionObject is RsTarget || e.SelectionObject is RsMoveInstruction || e.SelectionObject is RsJointTarget)
            {
                _currentTarget = e.SelectionObject as ProjectObject;
                _forceUpdate = true;
            }
        }

        #endregion

        #region Station Events

        /// <summary>
        /// Tracks all changed objects for the purpose of triggering an update.
        /// </summary>
        private static void ProjectObject_ProjectObjectChanged(object sender, ProjectObjectChangedEventArgs e)
        {
            ProjectObject changed = e.ChangedObject;
            bool updateTarget = false;
            // Attribute changes count for the target itself and for anything that affects where
            // the robot must go, such as work object, tool, mechanism or conveyor; ChildModified
            // counts only for robtargets.
            switch (e.ChangeType)
            {
                case ProjectObjectChangeType.Attribute:
                    updateTarget = changed is RsTarget || changed is RsRobTarget ||
                                   changed is RsWorkObject || changed is RsToolData ||
                                   changed is Mechanism || changed is RsJointTarget ||
                                   changed is ConveyorObject;
                    break;
                case ProjectObjectChangeType.ChildModified:
                    updateTarget = changed is RsRobTarget;
                    break;
            }

            if (updateTarget && !_movedObjects.Contains(changed))
                _movedObjects.Add(changed);

            // A deleted current target is dropped, so the idle handler stops trying to update it.
            if (changed == _currentTarget && e.ChangeType == ProjectObjectChangeType.Deleted)
                _currentTarget = null;
        }

        #endregion

        #region UI Events

        /// <summary>
        /// If there are any objects to Update do the update.
        /// </summary>
        private static async void Application_Idle(object sender, EventArgs e)
        {
            // Update awaits, so Idle can fire again before it finishes; this flag keeps two
            // updates from running at once.
            if (_updating)
                return;

            _updating = true;

            try
            {
                if (Project.ActiveProject == null || _currentTarget == null)
                    return;
                // Skips work when nothing has changed since the last jump and no forced update is
                // pending.
                if (_movedObjects.Count == 0 && !_forceUpdate)
                    return;
                // A target left over from another project is discarded rather than moved to.
                if (_currentTarget.ContainingProject != Project.ActiveProject)
                {
                    _currentTarget = null;
                    return;
                }

                // The robot is not repositioned while a simulation is running or paused.
                if (Simulator.State == SimulationState.Running || Simulator.State == SimulationState.Paused)
                    return;

                await Update();
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogExceptionOnce(ex, false);
            }
            finally
            {
                // Reached on every return path above too, so the guard is always released.
                _updating = false;
            }
        }

        private static bool _updating;

        #endregion

        #region Update robot at target

        /// <summary>
        /// Resolves what to jump to, consumes the pending state, then jumps inside an undo step; a
        /// failed jump only logs a warning naming the target.
        /// </summary>
        private static async Task Update()
        {
            RsTarget target = _currentTarget as RsTarget;
            RsJointTarget jointtarget = _currentTarget as RsJointTarget;
            RsTask task = target?.Parent as RsTask;
            RsToolData tool = task?.ActiveTool;

            if (_currentTarget is RsMoveInstruction)
            {
                RsMoveInstruction moveInstruction = _currentTarget as RsMoveInstruction;
                // The instruction's parent is a path procedure, whose parent is the task; data
                // lookups below are scoped to that procedure's module.
                task = moveInstruction.Parent.Parent as RsTask;
                RsInstructionArgument wobjArg = moveInstruction.GetWObjArgument();
                RsInstructionArgument jointArg = moveInstruction.GetToJointPosArgument();
                RsInstructionArgument targetArg = moveInstruction.GetToPointArgument();
                RsInstructionArgument toolArg = moveInstruction.GetToolArgument();

                string savedModuleName = (moveInstruction.Parent as RsPathProcedure).ModuleName;

                if (targetArg != null)
                {
                    // A missing, disabled or empty work object argument falls back to wobj0.
                    string wobjName = wobjArg == null || !wobjArg.Enabled || String.IsNullOrEmpty(wobjArg.Value) ? "wobj0" : wobjArg.Value;
                    RsWorkObject wobj = task.FindDataDeclarationFromModuleScope(wobjName, savedModuleName) as RsWorkObject;
                    RsRobTarget robTarget = task.FindDataDeclarationFromModuleScope(targetArg.Value, savedModuleName) as RsRobTarget;

                    if (wobj != null && robTarget != null)
                    {
                        RsTarget[] targets = task.FindTargets(wobj, robTarget);
                        if (targets.Length != 0)
                        {
                            // Only the first target that pairs this work object with the robtarget
                            // is used.
                            target = targets[0];
                            // The tool is replaced only when the instruction's tool, or tool0 when
                            // it has no tool argument, is found; otherwise the task's active tool
                            // stays in use.
                            RsDataDeclaration toolData = task.FindDataDeclarationFromModuleScope(toolArg != null ? toolArg.Value : "tool0", savedModuleName);
                            if (toolData != null)
                                tool = toolData as RsToolData;
                        }
                    }
                }
                else if (jointArg != null)
                {
                    RsDataDeclaration jointData = task.FindDataDeclarationFromModuleScope(jointArg.Value, savedModuleName);
                    if (jointData != null)
                        jointtarget = jointData as RsJointTarget;
                }
            }

            // The force flag and moved set are taken and reset before any await, so changes
            // arriving during the jump are not lost.
            bool bForced = _forceUpdate;
            _forceUpdate = false;

            HashSet<ProjectObject> currentMovedObjects = _movedObjects;
            _movedObjects = new HashSet<ProjectObject>();

            Project.UndoContext.BeginUndoStep(CommandBarButton.FromID(ViewRobotAtTargetID).Caption.Replace("&", String.Empty));
            try
            {
                string targetName = String.Empty;
                if (jointtarget != null)
                {
                    // Joint targets are jumped to whenever Update runs, without checking the moved
                    // set.
                    if (!await jointtarget.JumpToAsync(true))
                        targetName = jointtarget.Name;
                }
                else if (target != null && tool != null && task != null && task.Mechanism != null)
                {
                    // A Cartesian target moves only if forced or if it, its robtarget, work
                    // object, tool, mechanism or the object the work object's user frame follows
                    // has changed.
                    if (bForced ||
                        currentMovedObjects.Contains(target) ||
                        currentMovedObjects.Contains(target.RobTarget) ||
                        currentMovedObjects.Contains(target.WorkObject) ||
                        currentMovedObjects.Contains(tool) ||
                        currentMovedObjects.Contains(task.Mechanism) ||
                        currentMovedObjects.Contains(target.WorkObject.GetUserFrameFollowObject()))
                    {
                        if (!await target.JumpToAsync(tool, true))
                            targetName = target.Name;
                    }
                }

                if (!String.IsNullOrEmpty(targetName))
                {
                    Logger.AddMessage(new LogMessage(String.Format(ElementCommands.CONFIGURATION_OUT_REACH, targetName), LogMessageSeverity.Warning));
                }

            }
            catch (Exception)
            {
                // Any failure during the jump rolls back the undo step and is not passed on to the
                // idle handler.
                Project.UndoContext.CancelUndoStep(CancelUndoStepType.RollBack);
            }
            finally
            {
                Project.UndoContext.EndUndoStep();
            }
        }

        #endregion
    }
}
