/*
 * Keeps a station's active task and that task's active work object, tool, path procedure and
 * process definition and template filled with defaults, and shows the active task, work object and
 * tool in three status-bar combo boxes. Register must run first, because it caches the combo boxes
 * in static fields that every combo handler uses, and hooks the project, combo and context-menu
 * events. A project switch caches the station in m_station, fills empty slots under the
 * m_isUpdating guard and then refreshes the combos. Later changes to stations, tasks, paths, tools
 * or work objects repeat that check for the affected task. Each combo normally holds a single item
 * for the current object, is refilled with all candidates when it drops down, and writes the
 * user's choice back inside an undo step; the four context-menu commands set the active object in
 * the same way.
 */
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using RobotStudio.API.Internal;
using System.Windows.Forms;

namespace ValleTia.ElementCommands
{
    /// <summary>
    /// This class handles UI commands for setting active rapid tasks and objects
    /// </summary>
    public static class ActiveRapidObjectsCommandHandlers 
    {
        #region Private variables
        /// <summary>
        /// Reference to the status bar active rapid task combo box
        /// </summary>
        static CommandBarComboBox m_comboTask;
        /// <summary>
        /// Reference to the status bar active work object combo box
        /// </summary>
        static CommandBarComboBox m_comboWorkObject;
        /// <summary>
        /// Reference to the status bar active tool combo box
        /// </summary>
        static CommandBarComboBox m_comboTool;

        /// <summary>
        /// Station cached on each active-project change and read by CheckActiveObjects and the
        /// Update*Combo methods; the fill, selection and command handlers read
        /// Station.ActiveStation directly instead.
        /// </summary>
        static Station m_station;
        /// <summary>
        /// True only while Project_ActiveProjectChanged assigns defaults, so that
        /// ProjectObject_ProjectObjectChanged ignores the change events those assignments raise
        /// instead of rechecking and refreshing the combos part way through.
        /// </summary>
        static bool m_isUpdating;
        #endregion

        /// <summary>
        /// Registers command handlers and event handlers.
        /// </summary>
        public static void Register()
        {
            // The IDs looked up here are the same strings that combobox_SelectionChanged and
            // combobox_DropDown switch on through control.Id, so renaming one means renaming the
            // other or the handlers fall through and do nothing.
            m_comboTask = (CommandBarComboBox)UIEnvironment.CommandBarControls["ActiveTaskCombo"];
            // All three combos share one SelectionChanged handler and one DropDown handler, which
            // dispatch on the control's Id.
            m_comboTask.SelectionChanged += new EventHandler(combobox_SelectionChanged);
            m_comboTask.DropDown += new EventHandler(combobox_DropDown);

            m_comboWorkObject = (CommandBarComboBox)UIEnvironment.CommandBarControls["ActiveWorkObjectCombo"];
            m_comboWorkObject.SelectionChanged += new EventHandler(combobox_SelectionChanged);
            m_comboWorkObject.DropDown += new EventHandler(combobox_DropDown);

            m_comboTool = (CommandBarComboBox)UIEnvironment.CommandBarControls["ActiveToolCombo"];
            m_comboTool.SelectionChanged += new EventHandler(combobox_SelectionChanged);
            m_comboTool.DropDown += new EventHandler(combobox_DropDown);

            // Hooked after the combo fields are assigned, because these handlers end in
            // UpdateAllComboBoxes, which dereferences those fields.
            Project.ActiveProjectChanged += new EventHandler(Project_ActiveProjectChanged);
            ProjectObject.ProjectObjectChanged += new ProjectObjectChangedEventHandler(ProjectObject_ProjectObjectChanged);

            #region InstructionBreadCrumbBar
            // Add breadcrumb bar to the start of status bar
            InstructionBreadCrumbBar bcb = new InstructionBreadCrumbBar();
            // set autosize to true to force the pane to use full width
            StatusBarPane bcbWrapper = new StatusBarPane(bcb);
            bcbWrapper.AutoSize = true;
            // Hidden on every ribbon tab by default and then shown only on the "Home" tab.
            bcbWrapper.DefaultTabVisibility = false;
            bcbWrapper.SetTabVisibility("Home", true);
            // Moves the hosted bar 3 pixels up inside its pane.
            bcbWrapper.ControlOffset = new Point(0, -3);
            // Index 0 makes the breadcrumb pane the leftmost status-bar pane, ahead of the panes
            // already present.
            UIEnvironment.StatusBar.Panes.Insert(0, bcbWrapper);
            // All four context-menu buttons share one UpdateCommandUI handler and one
            // ExecuteCommand handler that switch on the command ID, so a new button needs a case
            // in both handlers.
            CommandBarButton setAsActiveTask = CommandBarButton.FromID("SetAsActiveTask");
            setAsActiveTask.UpdateCommandUI += new ABB.Robotics.RobotStudio.Environment.UpdateCommandUIEventHandler(ActiveRapidObjectsCommandHandlers_UpdateCommandUI);
            setAsActiveTask.ExecuteCommand += new ABB.Robotics.RobotStudio.Environment.ExecuteCommandEventHandler(ActiveRapidObjectsCommandHandlers_ExecuteCommand);
            CommandBarButton setAsActivePath = CommandBarButton.FromID("SetAsActivePath");
            setAsActivePath.UpdateCommandUI += new ABB.Robotics.RobotStudio.Environment.UpdateCommandUIEventHandler(ActiveRapidObjectsCommandHandlers_UpdateCommandUI);
            setAsActivePath.ExecuteCommand += new ABB.Robotics.RobotStudio.Environment.ExecuteCommandEventHandler(ActiveRapidObjectsCommandHandlers_ExecuteCommand);

            CommandBarButton setAsActiveTool = CommandBarButton.FromID("SetAsActiveTool");
            setAsActiveTool.UpdateCommandUI += new ABB.Robotics.RobotStudio.Environment.UpdateCommandUIEventHandler(ActiveRapidObjectsCommandHandlers_UpdateCommandUI);
            setAsActiveTool.ExecuteCommand += new ABB.Robotics.RobotStudio.Environment.ExecuteCommandEventHandler(ActiveRapidObjectsCommandHandlers_ExecuteCommand);

            CommandBarButton setAsActiveWobj = CommandBarButton.FromID("SetAsActiveWorkObject");
            setAsActiveWobj.UpdateCommandUI += new ABB.Robotics.RobotStudio.Environment.UpdateCommandUIEventHandler(ActiveRapidObjectsCommandHandlers_UpdateCommandUI);
            setAsActiveWobj.ExecuteCommand += new ABB.Robotics.RobotStudio.Environment.ExecuteCommandEventHandler(ActiveRapidObjectsCommandHandlers_ExecuteCommand);
            #endregion
        }

        #region Event handlers
        /// <summary>
        /// Runs on every project switch: it caches the new station, fills any empty active slots
        /// across all candidate tasks by passing null, and then rebuilds the combos.
        /// </summary>
        static void Project_ActiveProjectChanged(object sender, EventArgs e)
        {
            // May be null when the new project has no station; CheckActiveObjects then returns at
            // once and each Update*Combo method clears its combo.
            m_station = Station.ActiveStation;
            // The flag is raised only around CheckActiveObjects, whose setters raise
            // ProjectObjectChanged; the combos are refreshed once afterwards instead of once per
            // setter.
            m_isUpdating = true;
            CheckActiveObjects(null);
            m_isUpdating = false;
            UpdateAllComboBoxes();
        }

        static void ProjectObject_ProjectObjectChanged(object sender, ProjectObjectChangedEventArgs e)
        {
            // Changes made inside the project-switch pass are skipped here; that pass refreshes
            // the combos itself when it finishes.
            if (m_isUpdating)
                return ;

            ProjectObject changed = e.ChangedObject;
            // Only these five kinds of object can affect the active selections, so changes to any
            // other project object cause no recheck and no combo refresh.
            if (changed is Station ||
                changed is RsTask ||
                changed is RsPathProcedure ||
                changed is RsToolData ||
                changed is RsWorkObject)
            {
                // The changed object is passed along so that CheckActiveObjects can limit its work
                // to the one task it belongs to.
                CheckActiveObjects(changed);
                UpdateAllComboBoxes();
            }
        }

        static void UpdateAllComboBoxes()
        {
            UpdateActiveTaskCombo();
            UpdateActiveWorkObjectCombo();
            UpdateActiveToolCombo();
        }
        #endregion

        #region Logic/Utility functions
        /// <summary>
        /// Checks if the active tasks, work objects etc. are inside components 
        /// that are no longer part of the project,
        /// </summary>
        /// <param name="changedObject">This is a ProjectObject which changed recently so that we may know which object that caused a state change</param>
        static void CheckActiveObjects(ProjectObject changedObject)
        {
            if (m_station == null)
                return ;

            // An active task is chosen first, so that the content defaults below have a task to
            // apply to when the changed object resolves to the active task.
            if (m_station.ActiveTask == null)
            {
                SetDefaultActiveTask(m_station);
            }
            else if (m_station.ActiveTask == m_station.DefaultTask)
            {
                RobotStudio.API.Internal.ControllerHelper.GetTasksFromStation(m_station);
            }

            //
            // Check active rapid object, using changed object (project object which changed) to limit the number of objects to check
            //
            RsTask changedTask = null;
            if (changedObject != null)
            {
                // Resolves the task to check. For example, a changed RsToolData whose Parent is
                // task T gives T, and a changed Station that is neither a task nor a task's child
                // falls back to the active task, so a non-null changedObject usually checks one
                // task only.
                changedTask = changedObject as RsTask ?? changedObject.Parent as RsTask ?? m_station.ActiveTask;
            }

            if (changedTask != null)
            {
                // Tasks with no containing project are skipped, so defaults are only written into
                // tasks that are still part of a project.
                if (changedTask.ContainingProject != null)
                {
                    SetDefaultActiveContentOfTask(changedTask);
                }
            }
            else
            {
                //Check mechanism tasks
                GraphicComponent[] components = m_station.FindGraphicComponentsByType(typeof(Mechanism));
                // The components are looked up by type Mechanism, so the cast that foreach applies
                // to each element holds. The branch runs when no task could be derived, most often
                // on a project switch where changedObject is null.
                foreach (Mechanism mech in components)
                {
                    if (mech.Task == null)
                        continue;

                    // The switch has no default case, so mechanisms of any other type keep
                    // whatever their tasks already hold.
                    switch (mech.MechanismType)
                    {
                        case MechanismType.Device:
                        case MechanismType.IndependentJointDevice:
                            {
                                SetDefaultActiveContentOfTask(mech.Task);
                                break;
                            }
                    }
                }

                //Check default task
                SetDefaultActiveContentOfTask(m_station.DefaultTask);
            }
        }


        /// <summary>
        /// Fills only the slots that are still null and keeps any existing choice, in this order:
        /// work object, tool, process definition and template, then path procedure. Each default is
        /// the first entry of its collection, and an empty collection leaves its slot null.
        /// </summary>
        static void SetDefaultActiveContentOfTask(RsTask task)
        {
            if (task == null)
                return;

            if (task.ActiveWorkObject == null)
                SetDefaultActiveWorkObject(task);

            if (task.ActiveTool == null)
                SetDefaultActiveTool(task);

            // Short-circuit: an existing definition skips the setter, and otherwise the first
            // definition is tried. The template is checked only when a definition is active
            // afterwards, so a task with no process definitions never reaches
            // ActiveProcessTemplate.
            if (task.ActiveProcessDefinition != null || SetDefaultActiveProcessDefinition(task))
            {
                if (task.ActiveProcessDefinition.ActiveProcessTemplate == null)
                    SetDefaultActiveProcessTemplate(task.ActiveProcessDefinition);
            }

            if (task.ActivePathProcedure == null)
                SetDefaultActivePath(task);
        }

        /// <summary>
        /// Builds the full drop-down list for Station.ActiveStation in three groups: the default
        /// task labelled "Default &lt;name&gt;", then the helper's tasks other than the default,
        /// labelled by mechanism name or task name, then each IRC5 controller's tasks labelled
        /// "&lt;system folder&gt; &lt;task&gt;". The row that holds the active task is selected.
        /// </summary>
        static void FillActiveTaskCombo()
        {
            Station station = Station.ActiveStation;
            if (station == null)
                return;

            m_comboTask.Items.Clear();

            // Starts at -1 and is incremented before every Add, so it always equals the position
            // of the item just added and can be used directly as SelectedIndex.
            int index = -1;
            if (station.DefaultTask != null)
            {
                index++;

                RsTask task = station.DefaultTask;
                m_comboTask.Items.Add(new CommandBarComboBoxItem("Default " + task.Name, task));

                if (task == station.ActiveTask)
                    m_comboTask.SelectedIndex = index;
            }

            ProjectObject[] tasks = RobotStudio.API.Internal.ControllerHelper.GetTasksFromStation(station);
            // foreach casts each ProjectObject returned by the helper to RsTask.
            foreach (RsTask task in tasks)
            {
                // Skips the default task so it is not listed a second time after the "Default"
                // row.
                if (task != station.DefaultTask)
                {
                    index++;

                    string mechName = string.Empty;
                    if (task.Mechanism != null)
                        mechName = task.Mechanism.Name;
                    else
                        mechName = task.Name;

                    m_comboTask.Items.Add(new CommandBarComboBoxItem(mechName, task));
                    if (task == station.ActiveTask)
                        m_comboTask.SelectedIndex = index;
                }
            }

            foreach (RsIrc5Controller controller in station.Irc5Controllers)
            {
                foreach (RsTask task in controller.Tasks)
                {
                    index++;

                    // Path.GetFileName keeps only the last segment of the system path, so a system
                    // folder ending in "Cell1" with task "T_ROB1" is listed as "Cell1 T_ROB1".
                    string controllerFileName = Path.GetFileName(controller.SystemPath);
                    m_comboTask.Items.Add(new CommandBarComboBoxItem(controllerFileName + " " + task.Name, task));

                    if (task == station.ActiveTask)
                        m_comboTask.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Lists every work-object declaration of the active task and selects the active one. With
        /// no station or no active task it returns before Clear, so the combo keeps its previous
        /// items.
        /// </summary>
        static void FillActiveWorkObjectCombo()
        {
            Station station = Station.ActiveStation;
            if (station == null)
                return;

            RsTask task = station.ActiveTask;
            if (task == null)
                return;

            RsDataDeclaration[] objects = task.FindDataDeclarationsByType(typeof(RsWorkObject));
            int index = -1;
            m_comboWorkObject.Items.Clear();

            // Declarations were found by type RsWorkObject, so the cast foreach applies to each
            // element holds.
            foreach (RsWorkObject workObject in objects)
            {
                index++;

                m_comboWorkObject.Items.Add(new CommandBarComboBoxItem(workObject.Name, workObject));

                if (workObject == task.ActiveWorkObject)
                    m_comboWorkObject.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Lists every tool-data declaration of the active task and selects the active one. It
        /// returns before Clear when there is no station or no active task.
        /// </summary>
        static void FillActiveToolCombo()
        {
            Station station = Station.ActiveStation;
            if (station == null)
                return;

            RsTask task = station.ActiveTask;
            if (task == null)
                return;

            RsDataDeclaration[] objects = task.FindDataDeclarationsByType(typeof(RsToolData));
            int index = -1;
            m_comboTool.Items.Clear();

            foreach (RsToolData toolData in objects)
            {
                index++;

                m_comboTool.Items.Add(new CommandBarComboBoxItem(toolData.Name, toolData));

                if (toolData == task.ActiveTool)
                    m_comboTool.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Picks the task of the first Device or IndependentJointDevice mechanism, in the order
        /// FindGraphicComponentsByType returns them, and falls back to the station's default task.
        /// The result tells whether any task is active.
        /// </summary>
        static bool SetDefaultActiveTask(Station station)
        {
            if (station == null)
                return false;

            //
            // Find Mechanism tasks 
            //
            GraphicComponent[] components = station.FindGraphicComponentsByType(typeof(Mechanism));
            foreach (Mechanism mech in components)
            {
                if (mech.Task == null)
                    continue;

                if (mech.MechanismType == MechanismType.Device || mech.MechanismType == MechanismType.IndependentJointDevice)
                {
                    station.ActiveTask = mech.Task;
                    // Stops at the first match, so with two qualifying mechanisms only the first
                    // one's task becomes active.
                    break;
                }
            }

            // The default task is used only when no mechanism task was chosen. If the station has
            // no default task either, ActiveTask stays null and the method returns false.
            if (station.ActiveTask == null)
            {
                station.ActiveTask = station.DefaultTask;
            }

            return station.ActiveTask != null;
        }

        /// <summary>
        /// Makes the first work-object declaration active. With no declarations the slot is left
        /// unchanged, which is null when called from SetDefaultActiveContentOfTask, and the method
        /// returns false.
        /// </summary>
        static bool SetDefaultActiveWorkObject(RsTask task)
        {
            //
            // Find default work object
            //
            RsDataDeclaration[] allWobj = task.FindDataDeclarationsByType(typeof(RsWorkObject));
            // The length check keeps allWobj[0] from throwing on a task that declares no work
            // objects.
            if (allWobj.Length > 0)
            {
                task.ActiveWorkObject = (RsWorkObject)allWobj[0];
            }

            return task.ActiveWorkObject != null;
        }

        /// <summary>
        /// Same rule for tools: the first tool-data declaration wins, and with none the slot is
        /// left unchanged.
        /// </summary>
        static bool SetDefaultActiveTool(RsTask task)
        {
            //
            // Find default tool
            //
            RsDataDeclaration[] allToolData = task.FindDataDeclarationsByType(typeof(RsToolData));
            if (allToolData.Length > 0)
            {
                task.ActiveTool = (RsToolData)allToolData[0];
            }

            return task.ActiveTool != null;
        }

        /// <summary>
        /// Makes the first process definition active; an empty collection leaves the slot
        /// unchanged, and the result reports whether one is active.
        /// </summary>
        static bool SetDefaultActiveProcessDefinition(RsTask task)
        {
            RsProcessDefinitionCollection collection = task.ProcessDefinitions;
            if (collection.Count > 0)
            {
                task.ActiveProcessDefinition = collection[0];
            }

            return task.ActiveProcessDefinition != null;
        }

        /// <summary>
        /// Makes the first template of the given definition active, on the same first-entry rule.
        /// </summary>
        static bool SetDefaultActiveProcessTemplate(RsProcessDefinition process)
        {
            RsProcessTemplateCollection collection = process.ProcessTemplates;
            if (collection.Count > 0)
            {
                process.ActiveProcessTemplate = collection[0];
            }

            return process.ActiveProcessTemplate != null;
        }

        /// <summary>
        /// Makes the first path procedure active; a task with no path procedures keeps a null
        /// active path.
        /// </summary>
        static bool SetDefaultActivePath(RsTask task)
        {
            RsPathProcedureCollection collection = task.PathProcedures;
            if (collection.Count > 0)
            {
                task.ActivePathProcedure = collection[0];
            }

            return task.ActivePathProcedure != null;
        }
        #endregion

        #region Event/Ui handlers
        /// <summary>
        /// Writes the chosen item's Tag back to the model. The fill and update methods put the
        /// matching RsTask, RsWorkObject or RsToolData into each Tag, so the casts below match the
        /// combo's Id.
        /// </summary>
        static void combobox_SelectionChanged(object sender, EventArgs e)
        {
            CommandBarComboBox control = (CommandBarComboBox)sender;
            object tag = null;

            if (control.SelectedItem != null)
                tag = control.SelectedItem.Tag;

            // With no selected item or no Tag there is nothing to apply, and no undo step is
            // begun.
            if (tag == null)
                return ;

            Station station = Station.ActiveStation;
            if (station == null)
                return ;

            // The finally block ends the undo step even if a cast or setter throws, so a begun
            // step is always closed.
            Project.UndoContext.BeginUndoStep(ElementCommands.UNDO_ACTIVE_COMBOBOX);
            try
            {
                switch (control.Id)
                {
                    case "ActiveTaskCombo":
                        {
                            // tag is typed object, so != compares references. Reselecting the
                            // current item assigns nothing, although an empty undo step is still
                            // begun and ended.
                            if (station.ActiveTask != tag)
                            {
                                station.ActiveTask = (RsTask)tag;
                            }
                        }
                        break;
                    case "ActiveWorkObjectCombo":
                        {
                            // Work-object and tool choices are applied to the station's active
                            // task at the time of selection.
                            if (station.ActiveTask.ActiveWorkObject != tag)
                            {
                                station.ActiveTask.ActiveWorkObject = (RsWorkObject)tag;
                            }
                        }
                        break;
                    case "ActiveToolCombo":
                        {
                            if (station.ActiveTask.ActiveTool != tag)
                            {
                                station.ActiveTask.ActiveTool = (RsToolData)tag;
                            }
                        }
                        break;
                }
            }
            finally
            {
                Project.UndoContext.EndUndoStep();
            }
        }

        /// <summary>
        /// Refills the combo right before its list opens, replacing the single item left by the
        /// Update methods with every candidate.
        /// </summary>
        static void combobox_DropDown(object sender, EventArgs e)
        {
            CommandBarComboBox control = (CommandBarComboBox)sender;

            switch (control.Id)
            {
                case "ActiveTaskCombo":
                    {
                        FillActiveTaskCombo();
                        break;
                    }
                case "ActiveWorkObjectCombo":
                    {
                        FillActiveWorkObjectCombo();
                        break;
                    }
                case "ActiveToolCombo":
                    {
                        FillActiveToolCombo();
                        break;
                    }
            }
        }

        /// <summary>
        /// Collapses the task combo to one item labelled "&lt;task&gt;(&lt;parent&gt;)". The parent
        /// is the controller's system folder name, else the mechanism name, else "Default"; for
        /// example, task "T_ROB1" of a controller whose system folder is "Cell1" shows
        /// "T_ROB1(Cell1)". With no station or no active task the combo is cleared.
        /// </summary>
        static void UpdateActiveTaskCombo()
        {
            if (m_station != null)
            {
                RsTask task = m_station.ActiveTask;

                if (task != null)
                {
                    CommandBarComboBoxItem selectedItem = m_comboTask.SelectedItem;
                    // Only the reference is compared, so the item is rebuilt when the active task
                    // changes but not when the same task is renamed.
                    if (selectedItem == null || task != selectedItem.Tag)
                    {
                        string parentName = string.Empty;
                        // The controller check comes first, so a controller task is labelled by
                        // its system folder even if it also has a mechanism.
                        RsIrc5Controller controllerParent = task.Parent as RsIrc5Controller;
                        if (controllerParent != null)
                        {
                            parentName = Path.GetFileName(controllerParent.SystemPath);
                        }
                        else if (task.Mechanism != null)
                        {
                            parentName = task.Mechanism.Name;
                        }
                        else
                        {
                            parentName = "Default";
                        }

                        m_comboTask.Items.Clear();
                        m_comboTask.Items.Add(new CommandBarComboBoxItem(task.Name + "(" + parentName + ")", task));
                        m_comboTask.SelectedIndex = 0;
                    }

                    return;
                }
            }

            m_comboTask.Items.Clear();
        }

        /// <summary>
        /// Collapses the work-object combo to one item for the active work object, or clears it
        /// when there is no station, no active task or no active work object.
        /// </summary>
        static void UpdateActiveWorkObjectCombo()
        {
            if (m_station != null && m_station.ActiveTask != null)
            {
                RsWorkObject workObject = m_station.ActiveTask.ActiveWorkObject;

                if (workObject != null)
                {
                    CommandBarComboBoxItem selectedItem = m_comboWorkObject.SelectedItem;
                    // The name is compared as well as the reference, so renaming the active work
                    // object rebuilds the item with the new text.
                    if (selectedItem == null || workObject != selectedItem.Tag || workObject.Name != selectedItem.Text)
                    {
                        m_comboWorkObject.Items.Clear();
                        m_comboWorkObject.Items.Add(new CommandBarComboBoxItem(workObject.Name, workObject));
                        m_comboWorkObject.SelectedIndex = 0;
                    }

                    return;
                }
            }

            m_comboWorkObject.Items.Clear();
        }

        /// <summary>
        /// Collapses the tool combo to one item for the active tool, or clears it when nothing is
        /// active.
        /// </summary>
        static void UpdateActiveToolCombo()
        {
            if (m_station != null && m_station.ActiveTask != null)
            {
                RsToolData toolData = m_station.ActiveTask.ActiveTool;

                if (toolData != null)
                {
                    CommandBarComboBoxItem selectedItem = m_comboTool.SelectedItem;
                    // As with work objects, a rename of the active tool also rebuilds the item.
                    if (selectedItem == null || toolData != selectedItem.Tag || toolData.Name != selectedItem.Text)
                    {
                        m_comboTool.Items.Clear();
                        m_comboTool.Items.Add(new CommandBarComboBoxItem(toolData.Name, toolData));
                        m_comboTool.SelectedIndex = 0;
                    }

                    return;
                }
            }

            m_comboTool.Items.Clear();
        }
        #endregion

        #region Context menu ui
        /// <summary>
        /// Starts each command disabled. A matching single selection then either checks the
        /// command, when it is already active, or enables it; a checked command stays disabled, so
        /// the active object cannot be set again.
        /// </summary>
        static void ActiveRapidObjectsCommandHandlers_UpdateCommandUI(object sender, ABB.Robotics.RobotStudio.Environment.UpdateCommandUIEventArgs e)
        {
            e.Enabled = false;
            Station theStation = Station.ActiveStation;
            if (theStation == null)
                return ;

            RsTask task;
            switch (e.Id)
            {
                case "SetAsActiveTask":
                    {
                        object selection = Selection.SelectedObjects.SingleSelectedObject;
                        task = selection as RsTask;

                        if (task != null)
                        {
                            if (task == theStation.ActiveTask)
                                e.Checked = true;
                            else
                                e.Enabled = true;
                        }
                        else
                        {
                            // A selected mechanism stands for its task, but only Device and
                            // IndependentJointDevice mechanisms can enable the command; any other
                            // type leaves it disabled and unchecked.
                            Mechanism mech = selection as Mechanism;
                            if (mech != null)
                            {
                                switch (mech.MechanismType)
                                {
                                    case MechanismType.Device:
                                    case MechanismType.IndependentJointDevice:
                                        {
                                            if (mech.Task == theStation.ActiveTask)
                                                e.Checked = true;
                                            else
                                                e.Enabled = true;

                                            break;
                                        }
                                }
                            }
                        }
                    }
                    break;
                case "SetAsActivePath":
                    {
                        object selection = Selection.SelectedObjects.SingleSelectedObject;
                        RsPathProcedure path = selection as RsPathProcedure;

                        // The path must sit directly under the active task. Paths of other tasks
                        // leave the command disabled, which is what lets SetAsActivePath assign to
                        // the active task.
                        if (path != null && theStation.ActiveTask != null && (path.Parent as RsTask) == theStation.ActiveTask)
                        {
                            if (path == theStation.ActiveTask.ActivePathProcedure)
                                e.Checked = true;
                            else
                                e.Enabled = true;
                        }
                    }
                    break;
                case "SetAsActiveTool":
                    {
                        object selection = Selection.SelectedObjects.SingleSelectedObject;
                        RsToolData toolData = selection as RsToolData;

                        // Tool data declared in any task other than the active one leaves the
                        // command disabled.
                        if (toolData != null && theStation.ActiveTask != null && (toolData.Parent as RsTask) == theStation.ActiveTask)
                        {
                            if (toolData == theStation.ActiveTask.ActiveTool)
                                e.Checked = true;
                            else
                                e.Enabled = true;
                        }
                    }
                    break;
                case "SetAsActiveWorkObject":
                    {
                        object selection = Selection.SelectedObjects.SingleSelectedObject;
                        RsWorkObject workobject = selection as RsWorkObject;

                        // The same parent rule applies to work objects: only the active task's own
                        // declarations can be made active.
                        if (workobject != null && theStation.ActiveTask != null && (workobject.Parent as RsTask) == theStation.ActiveTask)
                        {
                            if (workobject == theStation.ActiveTask.ActiveWorkObject)
                                e.Checked = true;
                            else
                                e.Enabled = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Dispatches on the command ID to the typed SetAs methods. It checks only the selection's
        /// type, because UpdateCommandUI has already limited the enabled state to selections that
        /// belong to the active task.
        /// </summary>
        static void ActiveRapidObjectsCommandHandlers_ExecuteCommand(object sender, ABB.Robotics.RobotStudio.Environment.ExecuteCommandEventArgs e)
        {
            Station theStation = Station.ActiveStation;
            if (theStation == null)
                return ;

            switch (e.Id)
            {
                case "SetAsActiveTask":
                    {
                        object selection = Selection.SelectedObjects.SingleSelectedObject;

                        // RsTask is tested before Mechanism, and each branch calls the overload
                        // for its own type.
                        if (selection is RsTask)
                        {
                            SetAsActiveTask(selection as RsTask);
                        }
                        else if (selection is Mechanism)
                        {
                            SetAsActiveTask(selection as Mechanism);
                        }
                    }
                    break;
                case "SetAsActivePath":
                    {
                        object selection = Selection.SelectedObjects.SingleSelectedObject;

                        if (selection is RsPathProcedure)
                        {
                            SetAsActivePath(selection as RsPathProcedure);
                        }
                    }
                    break;
                case "SetAsActiveTool":
                    {
                        object selection = Selection.SelectedObjects.SingleSelectedObject;

                        if (selection is RsToolData)
                        {
                            SetAsActiveTool(selection as RsToolData);
                        }
                    }
                    break;
                case "SetAsActiveWorkObject":
                    {
                        object selection = Selection.SelectedObjects.SingleSelectedObject;

                        if (selection is RsWorkObject)
                        {
                            SetAsActiveWorkObject(selection as RsWorkObject);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Activates the mechanism's task in its own undo step. When the mechanism has no task, the
        /// undo step is still begun and ended and nothing changes.
        /// </summary>
        static void SetAsActiveTask(Mechanism mech)
        {
            Station theStation = Station.ActiveStation;
            if (theStation != null && mech != null)
            {
                Project.UndoContext.BeginUndoStep(ElementCommands.UNDO_SET_AS_ACTIVE_TASK);
                try
                {
                    RsTask task = mech.Task;
                    if (task != null)
                    {
                        theStation.ActiveTask = task;
                    }
                }
                finally
                {
                    Project.UndoContext.EndUndoStep();
                }
            }
        }

        /// <summary>
        /// Assigns the task directly, inside an undo step whose scope matches the mechanism
        /// overload.
        /// </summary>
        static void SetAsActiveTask(RsTask task)
        {
            Station theStation = Station.ActiveStation;
            if (theStation != null && task != null)
            {
                Project.UndoContext.BeginUndoStep(ElementCommands.UNDO_SET_AS_ACTIVE_TASK);
                try
                {
                    theStation.ActiveTask = task;
                }
                finally
                {
                    Project.UndoContext.EndUndoStep();
                }
            }
        }

        /// <summary>
        /// Assigns the path to the station's active task, not to path.Parent; UpdateCommandUI
        /// enables the command only when those are the same task.
        /// </summary>
        static void SetAsActivePath(RsPathProcedure path)
        {
            Station theStation = Station.ActiveStation;
            if (theStation != null && path != null)
            {
                Project.UndoContext.BeginUndoStep(ElementCommands.UNDO_SET_AS_ACTIVE_PATH);
                try
                {
                    theStation.ActiveTask.ActivePathProcedure = path;
                }
                finally
                {
                    Project.UndoContext.EndUndoStep();
                }
            }
        }

        /// <summary>
        /// Sets the active task's tool inside one undo step, relying on the same parent match
        /// enforced by UpdateCommandUI.
        /// </summary>
        static void SetAsActiveTool(RsToolData toolData)
        {
            Station theStation = Station.ActiveStation;
            if (theStation != null && toolData != null)
            {
                Project.UndoContext.BeginUndoStep(ElementCommands.UNDO_SET_AS_ACTIVE_TOOL);
                try
                {
                    theStation.ActiveTask.ActiveTool = toolData;
                }
                finally
                {
                    Project.UndoContext.EndUndoStep();
                }
            }
        }

        /// <summary>
        /// Sets the active task's work object inside one undo step; the finally block closes the
        /// step even if the setter throws.
        /// </summary>
        static void SetAsActiveWorkObject(RsWorkObject workobject)
        {
            Station theStation = Station.ActiveStation;
            if (theStation != null && workobject != null)
            {
                Project.UndoContext.BeginUndoStep(ElementCommands.UNDO_SET_AS_ACTIVE_WORKOBJECT);
                try
                {
                    theStation.ActiveTask.ActiveWorkObject = workobject;
                }
                finally
                {
                    Project.UndoContext.EndUndoStep();
                }
            }
        }

		static void SetActiveMechanicalUnit()
        {
            Station theStation = Station.ActiveStation;
            if (theStation == null)
                return;

            string name = theStation.ActiveTask.ActiveWorkObject.UserFrameMechanicalUnit;
            if (string.IsNullOrEmpty(name))
                return;

            RsIrc5Controller irc5 = theStation.ActiveTask.Parent as RsIrc5Controller;
            if (irc5 == null || irc5.SystemState != SystemState.Manual)
                return;

            #region Find the mechanical unit
            RsMechanicalUnit originalUnit = null;
            List<RsMechanicalUnit> allUnits = new List<RsMechanicalUnit>(6);

            foreach (RsMechanicalUnit unit in irc5.MechanicalUnits)
            {
                if (unit.MechanicalUnitType == MechanicalUnitType.MobilePositioner
                    || unit.MechanicalUnitType == MechanicalUnitType.Supervised)
                {
                    allUnits.Add(unit);

                    if (originalUnit == null && name == unit.Name)
                    {
                        originalUnit = unit;
                    }
                }
            }

            if (originalUnit == null)
                return;

            #endregion

            if (originalUnit.ActivationAllowed)
            {
                //
                // Set the active unit for the controller instance
                //
				originalUnit.ActivationMode = MechanicalUnitActivationMode.Active;
            }
        }
        #endregion
    }
}
