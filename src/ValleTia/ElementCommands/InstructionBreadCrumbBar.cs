/*
 * Shows the active robot task's current move instruction as a toolbar breadcrumb: an
 * instruction-template popup, then one element for each argument of the active instruction
 * template. Event handlers only set a dirty flag, and the rebuild runs on the next UI idle tick,
 * so a burst of changes costs a single rebuild. BuildBar clears and repopulates the command bar,
 * awaiting a background query for data names; the _rebuilding flag keeps idle ticks from starting
 * a second build while that await is pending. The work object and tool popups fill their menus
 * each time they open, reading the station's active task at that moment, and every menu button
 * writes its selection back to the task or to the template argument.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ABB.Robotics.RobotStudio.UI;
using ABB.Robotics.RobotStudio.Diagnostics;
using RobotStudio.API.Internal;

namespace ValleTia.ElementCommands
{
    /// <summary>
    /// DesignTimeVisible(false) keeps this component out of the Windows Forms designer toolbox.
    /// </summary>
    [DesignTimeVisible(false)]
    public class InstructionBreadCrumbBar : ToolBarControl
    {
        /// <summary>
        /// Station whose ActiveTaskChanged event is subscribed; it is kept so the handler can be
        /// detached when another station becomes active.
        /// </summary>
        Station _station;
        /// <summary>
        /// Dirty flag set by the event handlers and cleared at the start of BuildBar.
        /// </summary>
        bool _needRebuild;
        /// <summary>
        /// Re-entry guard that stays true across BuildBar's await, so idle ticks during the
        /// background query return early instead of clearing the bar mid-build.
        /// </summary>
        bool _rebuilding;

        /// <summary>
        /// _station stays null until ActiveProjectChanged fires, so the first idle rebuild shows an
        /// empty bar 100 pixels wide.
        /// </summary>
        public InstructionBreadCrumbBar()
        {
            GradientBackground = false;

            Project.ActiveProjectChanged += new System.EventHandler(Project_ActiveProjectChanged);
            UIEnvironment.Idle += new EventHandler(Application_Idle);
            ProjectObject.ProjectObjectChanged += new ProjectObjectChangedEventHandler(ProjectObject_ProjectObjectChanged);

            // Forces a build on the first idle tick.
            _needRebuild = true;
        }

        /// <summary>
        /// Only changes to these object types mark the bar dirty; changes to any other project
        /// object are ignored.
        /// </summary>
        void ProjectObject_ProjectObjectChanged(object sender, ProjectObjectChangedEventArgs e)
        {
            if (e.ChangedObject is RsInstructionArgument ||
                e.ChangedObject is RsTask ||
                e.ChangedObject is RsDataDeclaration ||
                e.ChangedObject is RsProcessTemplate ||
                e.ChangedObject is RsProcessDefinition ||
                e.ChangedObject is RsIrc5Controller)
            {
                _needRebuild = true;
            }

        }

        /// <summary>
        /// Sole caller of BuildBar; a flag raised during a build stays set and is handled on a
        /// later idle tick.
        /// </summary>
        void Application_Idle(object sender, EventArgs e)
        {

            if (_needRebuild)
            {
                BuildBar();
            }
        }



        /// <summary>
        /// Moves the ActiveTaskChanged subscription only when the active station differs from the
        /// tracked one; the same station leaves everything unchanged.
        /// </summary>
        void Project_ActiveProjectChanged(object sender, System.EventArgs e)
        {
            Station st = Station.ActiveStation;
            if (st != _station)
            {
                if (_station != null)
                {
                    // Removal with a new delegate works because delegates compare equal by target
                    // and method.
                    _station.ActiveTaskChanged -= new ProjectObjectPropertyChangedEventHandler(station_ActiveTaskChanged);
                }
                _station = st;
                if (_station != null)
                {
                    _station.ActiveTaskChanged += new ProjectObjectPropertyChangedEventHandler(station_ActiveTaskChanged);
                }
                _needRebuild = true;
            }

        }

        /// <summary>
        /// The code runs on the UI thread up to the await, and Windows Forms resumes it there
        /// afterwards, so the controls are only changed on that thread.
        /// </summary>
        private async void BuildBar()
        {
            if (_rebuilding)
            {
                return;
            }
            _rebuilding = true;
            // Clearing the flag before building means any change that arrives during the await
            // sets it again and causes another rebuild.
            _needRebuild = false;

            try
            {
                // Clearing first means every early return below leaves an empty bar.
                CommandBar.Controls.Clear();

                if (_station == null)
                {
                    // Without a station the bar is fixed at 100 pixels; the check skips the
                    // assignment when the width is already 100.
                    if (Width != 100)
                    {
                        Width = 100;
                    }
                    return;
                }

                RsTask task = _station.ActiveTask;
                // With no active task or no active process definition the bar stays empty and its
                // width is left as it was.
                RsProcessDefinition processDefinition = task?.ActiveProcessDefinition;
                if (processDefinition == null)
                {
                    return;
                }

                // The RAPID and connection checks apply only when the task's parent is an
                // RsIrc5Controller; for any other parent the build continues.
                RsIrc5Controller ctrl = task.Parent as RsIrc5Controller;
                if (ctrl != null)
                {
                    if (ctrl.SystemState != ABB.Robotics.RobotStudio.Stations.SystemState.RapidRunning)
                    {
                        return;
                    }
                    if (!ctrl.GetControllerConnection().IsConnected)
                    {
                        return;
                    }
                }

                CommandBarPopup instructionPopup = BuildInstructionPopup();
                CommandBar.Controls.Add(instructionPopup);

                RsProcessTemplate currentProcessTemplate = processDefinition.ActiveProcessTemplate;
                // The template and the instruction description both follow the active motion type,
                // so switching between Joint and Linear changes the arguments shown.
                RsInstructionTemplate currentInstructionTemplate = currentProcessTemplate.GetTemplate(currentProcessTemplate.ActiveMotionType);
                string moveInstructionName = processDefinition.GetMoveInstructionDescriptionName(currentProcessTemplate.ActiveMotionType);
                RsInstructionDescription instructionDescription = task.InstructionDescriptions[moveInstructionName];

                // Only the first wobjdata and the first tooldata argument get a selector popup;
                // later arguments of those types fall through to the generic branch.
                bool firstToolData = false;
                bool firstWObjData = false;

                foreach (RsInstructionArgument arg in currentInstructionTemplate.InstructionArguments)
                {
                    RsInstructionParameter par = instructionDescription.FindInstructionParameter(arg.Name);


                    if (par.DataType == "wobjdata" && !firstWObjData)
                    {
                        firstWObjData = true;
                        // The caption uses the active work object from build time; the menu itself
                        // is rebuilt every time the popup opens.
                        CommandBarPopup p = new CommandBarPopup(null, "\\WObj:=" + task.ActiveWorkObject.Name);
                        p.Enabled = CommandBarPopupEnableMode.Always;
                        p.UpdateContent += delegate
                        {
                            p.Controls.Clear();
                            RsTask localActiveTask = _station.ActiveTask;
                            string currentWObjName = localActiveTask.ActiveWorkObject.Name;

                            p.Controls.Add(new CommandBarHeader(ElementCommands.WorkObject));

                            RsDataDeclaration[] wobjDataDecl =
                                localActiveTask.FindDataDeclarationsByType(typeof(RsWorkObject));

                            foreach (RsDataDeclaration decl in wobjDataDecl)
                            {
                                // The entry whose name matches the active work object is checked,
                                // and the declaration is stored as the button's tag.
                                CommandBarButton button = AddMenuButton(p, decl.Name, currentWObjName, decl);
                                button.ExecuteCommand += delegate (object sender2, ExecuteCommandEventArgs e2)
                                {
                                    RsWorkObject wobj = (sender2 as CommandBarButton).Tag as RsWorkObject;
                                    localActiveTask.ActiveWorkObject = wobj;
                                };
                            }
                        };

                        CommandBar.Controls.Add(p);

                    }
                    else if (par.DataType == "tooldata" && !firstToolData)
                    {
                        firstToolData = true;
                        // Unlike the work object popup, the tool caption carries no argument
                        // prefix, just the tool name.
                        CommandBarPopup p = new CommandBarPopup(null, task.ActiveTool.Name);
                        p.Enabled = CommandBarPopupEnableMode.Always;
                        p.UpdateContent += delegate
                        {
                            p.Controls.Clear();
                            RsTask localActiveTask = _station.ActiveTask;
                            string currentToolName = localActiveTask.ActiveTool.Name;

                            p.Controls.Add(new CommandBarHeader(ElementCommands.Tool));

                            RsDataDeclaration[] toolDataDecl =
                                localActiveTask.FindDataDeclarationsByType(typeof(RsToolData));

                            foreach (RsDataDeclaration decl in toolDataDecl)
                            {
                                CommandBarButton button = AddMenuButton(p, decl.Name, currentToolName, decl);
                                button.ExecuteCommand += delegate (object sender2, ExecuteCommandEventArgs e2)
                                {
                                    RsToolData tdata = (sender2 as CommandBarButton).Tag as RsToolData;
                                    localActiveTask.ActiveTool = tdata;
                                };
                            }
                        };

                        CommandBar.Controls.Add(p);

                    }
                    else
                    {
                        // A required parameter with a point type is shown only as a "*" header,
                        // not as its value.
                        if (par.PointType != RsPointType.None 
                            && !par.Optional)
                        {
                            CommandBar.Controls.Add(new CommandBarHeader("*"));
                        }
                        else if (par.DataType == "switch" )
                        {
                            // Only header to signal switch
                            if (arg.Enabled)
                            {
                                // An enabled switch shows as a backslash and its name, with no
                                // value; a disabled switch adds nothing.
                                string headerName = @"\" + par.Name;
                                CommandBar.Controls.Add(new CommandBarHeader(headerName));
                            }
                        }
                        else
                        {
                            // Optional?
                            if (!par.Optional || arg.Enabled)
                            {
                                // An argument with an empty value adds nothing to the bar.
                                if (!String.IsNullOrEmpty(arg.Value))
                                {
                                    if (par.Optional)
                                    {
                                        // An enabled optional argument is read-only here, for
                                        // example "\V:=v100" when the parameter is V and its value
                                        // is v100.
                                        string headerName = @"\" + par.Name + ":=" + arg.Value;
                                        CommandBar.Controls.Add(new CommandBarHeader(headerName));
                                    }
                                    else
                                    { 
                                        // A required argument gets a dropdown of the controller's
                                        // data names of the parameter's type.
                                        string currentValue = arg.Value;

                                        // query data
                                        string[] datalist = await System.Threading.Tasks.Task.Run(() => ControllerHelper.GetDataNamesByDataType(task, null, null, par.DataType, true));

                                        // The query runs on the thread pool; a null or empty
                                        // result falls back to a plain header showing the current
                                        // value.
                                        if (datalist == null || datalist.Length == 0)
                                        {
                                            CommandBar.Controls.Add(new CommandBarHeader(currentValue));
                                        }
                                        else
                                        {
                                            List<string> dataNames = new List<string>(datalist);
                                            dataNames.Sort(UIServices.NaturalOrderSort);

                                            CommandBarPopup p = new CommandBarPopup(null, currentValue);
                                            p.Enabled = CommandBarPopupEnableMode.Always;
                                            p.Controls.Add(new CommandBarHeader(par.Name));

                                            foreach (string dname in dataNames)
                                            {
                                                // No tag is passed, so the data name itself is
                                                // stored in Tag for the click handler.
                                                CommandBarButton b = AddMenuButton(p, dname, currentValue, null);
                                                b.Tag = dname;
                                                b.ExecuteCommand += delegate (object sender2, ExecuteCommandEventArgs e2)
                                                {
                                                    string value = (sender2 as CommandBarButton).Tag as string;
                                                    // Writes the chosen name into the template argument
                                                    // with the same parameter name; each foreach
                                                    // iteration captures its own par.
                                                    currentInstructionTemplate.InstructionArguments[par.Name].Value = value;
                                                };

                                            }
                                            CommandBar.Controls.Add(p);
                                        }
                                    }
                                }
                            }

                        }
                    }
                    

                }
                // Resizes the bar to fit all elements added above.
                Width = PreferredWidth;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; in an async void method an unhandled one
                // would go to the UI synchronization context.
                ApplicationLogger.LogException(ex);
            }
            finally
            {
                // Releases the guard on every exit path, early returns included.
                _rebuilding = false;
            }
        }

        /// <summary>
        /// Lists one radio-style button for each visible combination of process definition,
        /// template and motion type.
        /// </summary>
        private CommandBarPopup BuildInstructionPopup()
        {
            // The caption stays empty unless the active combination is found below.
            CommandBarPopup res = new CommandBarPopup(null, "");

            res.Controls.Add(new CommandBarHeader(ElementCommands.InstructionTemplate));

            RsTask task = _station.ActiveTask;
            foreach (RsProcessDefinition processDefinition in task.ProcessDefinitions)
            {
                // Definitions whose Private attribute converts to true are left out.
                if (processDefinition.Attributes.ContainsAttributeKey("Private") && Convert.ToBoolean(processDefinition.Attributes["Private"]))
                {
                    continue;
                }


                foreach (RsProcessTemplate processTemplate in processDefinition.ProcessTemplates)
                {
                    // Only Joint and Linear are offered; a motion type with no template is
                    // skipped.
                    MotionType[] mtypes = new MotionType[] { MotionType.Joint, MotionType.Linear };
                    foreach (MotionType mtype in mtypes)
                    {
                        RsInstructionTemplate template = processTemplate.GetTemplate(mtype);
                        if (template == null)
                        {
                            continue;
                        }
                        // Add a radio button row
                        string name = processDefinition.GetMoveInstructionDescriptionName(mtype);
                        // For example, name MoveL, definition Default and template T1 give "MoveL
                        // (Default : T1)".
                        string caption = name + " (" + processDefinition.Name + " : " + processTemplate.Name + ")";

                        ProcessDefinitionAndTemplatePair pair = new ProcessDefinitionAndTemplatePair(processDefinition, processTemplate, mtype);
                        CommandBarButton childButton = new CommandBarButton(null, caption);
                        childButton.DefaultEnabled = true;
                        childButton.Tag = pair;
                        res.Controls.Add(childButton);
                        // The order matters: the template is set on the definition just made
                        // active, then the motion type on that template.
                        childButton.ExecuteCommand += delegate (object sender, ExecuteCommandEventArgs e)
                        {
                            ProcessDefinitionAndTemplatePair mypair = (sender as CommandBarButton).Tag as ProcessDefinitionAndTemplatePair;
                            task.ActiveProcessDefinition = mypair.ProcessDefinition;
                            task.ActiveProcessDefinition.ActiveProcessTemplate = mypair.ProcessTemplate;
                            task.ActiveProcessDefinition.ActiveProcessTemplate.ActiveMotionType = mypair.MotionType;
                        };
                        // The checked row is the one matching the active definition, template and
                        // motion type, and it also supplies the popup caption.
                        if (processDefinition == task.ActiveProcessDefinition)
                        {
                            RsProcessTemplate activeTemplate = task.ActiveProcessDefinition.ActiveProcessTemplate;
                            if (processTemplate == activeTemplate)
                            {
                                if (activeTemplate.ActiveMotionType == mtype)
                                {
                                    childButton.DefaultChecked = true;
                                    res.Caption = name;
                                    res.HelpText = caption;
                                }
                            }

                        }
                    }
                    // A separator follows each template's rows.
                    res.Controls.Add(new CommandBarSeparator());
                }
            }

            res.Controls.Add(new CommandBarHeader(ElementCommands.Advanced));
            // Adds an entry through the string overload of Controls.Add, using the
            // CreateInstructionTemplates identifier.
            res.Controls.Add("CreateInstructionTemplates");
            


            return res;
        }

      

        /// <summary>
        /// Returns null and adds nothing for a null or empty name; the button is checked when name
        /// equals activeName exactly (case-sensitive).
        /// </summary>
        private CommandBarButton AddMenuButton(CommandBarPopup popup, string name, string activeName, object tag)
        {
            if (String.IsNullOrEmpty(name))
            {
                return null;
            }
            CommandBarButton button = new CommandBarButton(null, name);
            button.DefaultEnabled = true;
            button.Tag = tag;
            if (name == activeName)
            {
                button.DefaultChecked = true;
            }
            popup.Controls.Add(button);
            return button;
        }




        /// <summary>
        /// Only marks the bar dirty; the next idle tick does the rebuild.
        /// </summary>
        void station_ActiveTaskChanged(object sender, ProjectObjectPropertyChangedEventArgs e)
        {
            _needRebuild = true;
        }


    }
}
