/*
 * Drives the add-in from typed commands. Start initializes the add-in once per process, opens a
 * new station and makes it the active project. Run splits each line into words, dispatches the
 * first word through Execute, and pumps the Windows Forms message loop until any task the command
 * returns has finished. While a command runs, a timer polls for a modal dialog and answers it from
 * the queue that "answer" fills, or with Cancel when the queue is empty. Typed lengths in mm and
 * joint angles in degrees are converted to metres and radians for the station, and converted back
 * when printed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ABB.Robotics.Math;
using ABB.Robotics.RobotStudio;
using ABB.Robotics.RobotStudio.Environment;
using ABB.Robotics.RobotStudio.Stations;
using ValleTia.ElementCommands;
using ValleTia.ElementCommands.PathInterpolation;

namespace Host
{
    /// <summary>
    /// The host's side of the add-in: starts it on a new station and runs typed commands, one a line
    /// (lengths in mm, angles in degrees). Dialogs that the add-in opens are answered from the
    /// answers given with "answer"; one that has no answer is cancelled.
    /// </summary>
    public class CommandShell
    {
        private readonly TextWriter output;
        /// <summary>
        /// Each entry holds the words of one "answer" command: a button text, then optionally a
        /// 1-based list row. AnswerDialog takes one entry per dialog, in the order they were given.
        /// </summary>
        private readonly Queue<string[]> answers = new Queue<string[]>();
        /// <summary>
        /// A modal dialog's own message loop still dispatches timer ticks, so this timer can answer
        /// a dialog while the command is blocked inside ShowDialog. It runs only while Run is
        /// executing a command.
        /// </summary>
        private readonly Timer dialogTimer = new Timer { Interval = 50 };

        public CommandShell(TextWriter output)
        {
            this.output = output;
            dialogTimer.Tick += (sender, e) => AnswerDialog();
        }

        public Station Station { get; private set; }

        /// <summary>
        /// Static, so the add-in is initialized once per process even if Start is called again for
        /// another station.
        /// </summary>
        private static bool started;

        /// <summary>As the host starts: the add-in is initialized (once), then a new station is opened.</summary>
        public void Start()
        {
            // This context makes the add-in's async continuations post back to this thread, where
            // Pump's DoEvents runs them. Without it they would resume on the thread pool.
            if (SynchronizationContextIsMissing())
                System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            if (!started)
            {
                ElementCommandsInit.InitializeFree();
                ElementCommandsInit.InitializeFull();
                started = true;
            }
            // The selection is cleared before the new station becomes active, so no object from an
            // earlier station stays selected.
            Selection.SelectedObjects.Clear();
            Station = StationBuilder.NewStation();
            Project.ActiveProject = Station;
            // Handlers that update on idle run for the new station, and Pump lets any work they
            // post finish.
            UIEnvironment.RaiseIdle();
            Pump(null);
        }

        private static bool SynchronizationContextIsMissing()
            => !(System.Threading.SynchronizationContext.Current is WindowsFormsSynchronizationContext);

        /// <summary>
        /// Reads ActiveTask on every access, so commands follow a change of active task; Start must
        /// have set Station first. In expressions Task means this property, while in type positions
        /// it still names System.Threading.Tasks.Task.
        /// </summary>
        private RsTask Task => Station.ActiveTask;

        /// <summary>Runs one command line; an error is printed, not thrown.</summary>
        public void Run(string line)
        {
            string[] words = Split(line);
            // Blank lines and lines whose first word starts with # are skipped without starting
            // the timer.
            if (words.Length == 0 || words[0].StartsWith("#"))
                return;
            Task pending = null;
            // The timer is started before Execute, because a command can open a modal dialog
            // synchronously and block inside it.
            dialogTimer.Start();
            try
            {
                pending = Execute(words[0], words.Skip(1).ToArray());
            }
            catch (Exception ex) when (!(ex is OutOfMemoryException))
            {
                output.WriteLine("error: " + ex.Message);
            }
            // Waits until the returned task completes, so that its fault is known before the check
            // below.
            Pump(pending);
            if (pending != null && pending.IsFaulted)
                output.WriteLine("error: " + pending.Exception.GetBaseException().Message);
            UIEnvironment.RaiseIdle(); // the host goes idle when a command has ended
            // Pumps again so that work posted by idle handlers finishes before the timer stops,
            // and any dialog it opens is still answered.
            Pump(null);
            dialogTimer.Stop();
        }

        /// <summary>
        /// Maps a command word to its action, with args holding the remaining words. A task is
        /// returned only where a button's execution may be async ("exec", and "popup" ending on a
        /// button). Every other command runs synchronously and returns null.
        /// </summary>
        private Task Execute(string command, string[] args)
        {
            switch (command)
            {
                case "tool":
                    // Syntax is "tool NAME x y z [fixed]": the word "fixed" anywhere in args makes
                    // the tool stationary, and the frame is built from the position only. For
                    // example, 0 0 100 becomes (0, 0, 0.1) m.
                    var tool = FindOrAdd(args[0], () => new RsToolData());
                    tool.RobotHold = !args.Contains("fixed");
                    tool.Frame.Matrix = new Matrix4(Millimetres(args, 1));
                    return null;
                case "wobj":
                    var wobj = FindOrAdd(args[0], () => new RsWorkObject());
                    // A work object is robot-held only when the word "held" appears. Its user
                    // frame takes the typed position.
                    wobj.RobotHold = args.Contains("held");
                    wobj.UserFrame.Matrix = new Matrix4(Millimetres(args, 1));
                    return null;
                case "target":
                    AddTarget(args);
                    return null;
                case "jointtarget":
                    // Syntax is "jointtarget NAME j1..j6". The values are stored as typed, without
                    // the ToSI conversion that "jog" applies, and Print shows them back the same
                    // way.
                    var jointTarget = FindOrAdd(args[0], () => new RsJointTarget());
                    var axes = new RobotAxisValues();
                    RobotAxisValues.SetAxisValues(ref axes, Numbers(args, 1, 6));
                    jointTarget.SetRobotAxes(axes, null, false);
                    return null;
                case "eax":
                    var eax = new ExternalAxisValues();
                    // Syntax is "eax NAME e1..e6". The values go to a joint target if NAME is one,
                    // and otherwise to a robtarget.
                    ExternalAxisValues.SetAxisValues(ref eax, Numbers(args, 1, 6));
                    if (Task.DataDeclarations[args[0]] is RsJointTarget eaxJointTarget)
                        eaxJointTarget.SetExternalAxes(eax, false);
                    else
                        ((RsRobTarget)Task.DataDeclarations[args[0]]).SetExternalAxes(eax, false);
                    return null;
                case "path":
                    Task.PathProcedures.Add(new RsPathProcedure(args[0]));
                    return null;
                case "action":
                    var action = new RsActionInstruction(Task.InstructionDescriptions[args[1]]);
                    // Syntax is "action PATH INSTRUCTION arg=value ...". Each pair is split at its
                    // first '=' only, so "Value=a=b" sets Value to "a=b".
                    foreach (string[] pair in args.Skip(2).Select(a => a.Split(new[] { '=' }, 2)))
                        action.InstructionArguments[pair[0]].Value = pair[1];
                    Task.PathProcedures[args[0]].Instructions.Add(action);
                    return null;
                case "jog":
                    // Unlike "jointtarget", the values here are converted to metres and radians
                    // per joint before they reach the mechanism.
                    Task.Mechanism.SetJointValues(ToSI(Numbers(args, 0, 6)), true);
                    return null;
                case "select":
                    Selection.SelectedObjects.Clear();
                    // The selection is cleared first. Because Find throws on an unknown name while
                    // AddRange enumerates, an unknown name leaves the selection empty or partly
                    // filled.
                    Selection.SelectedObjects.AddRange(args.Select(Find));
                    return null;
                case "exec":
                    // The button's task is returned so that Run keeps pumping until an async
                    // handler finishes.
                    return CommandBarButton.FromID(args[0]).Execute();
                case "state":
                    var state = CommandBarButton.FromID(args[0]).UpdateState();
                    // Prints, for example, "CreatePath: enabled, checked".
                    output.WriteLine($"{args[0]}: {(state.Enabled ? "enabled" : "disabled")}{(state.Checked ? ", checked" : "")}");
                    return null;
                case "group":
                    return Group(args);
                case "popup":
                    return Popup(args);
                case "combo":
                    var combo = (CommandBarComboBox)UIEnvironment.CommandBarControls[args[0]];
                    var items = combo.ShowDropDown();
                    // With an item text, the index of the first item with that text is chosen.
                    // Without one, the items are printed with the selected one in brackets, such
                    // as "a | [b] | c".
                    if (args.Length > 1)
                        combo.Choose(items.IndexOf(items.First(i => i.Text == args[1])));
                    else
                        output.WriteLine(string.Join(" | ", items.Select((i, n) => n == combo.SelectedIndex ? "[" + i.Text + "]" : i.Text)));
                    return null;
                case "drop":
                    // The first argument is what the objects are dropped onto; the rest are the
                    // dropped objects, in order.
                    object onto = Find(args[0]);
                    object[] dropped = args.Skip(1).Select(Find).ToArray();
                    if (DragDropCreateMoveInstruction.CanCreateMoveInstruction(dropped, onto))
                        DragDropCreateMoveInstruction.DoCreateMoveInstruction(dropped, onto);
                    else
                        output.WriteLine("cannot drop there");
                    return null;
                case "interpolate":
                    var path = Task.PathProcedures[args[0]];
                    // The second argument must parse as an int; null is passed for the remaining
                    // two parameters.
                    new ConstantSpeedInterpolator().Interpolate(path, int.Parse(args[1]), null, null);
                    return null;
                case "answer":
                    answers.Enqueue(args);
                    return null;
                case "print":
                    Print();
                    return null;
                default:
                    throw new ArgumentException("unknown command " + command);
            }
        }

        private T FindOrAdd<T>(string name, Func<T> create) where T : RsDataDeclaration
        {
            // A declaration of this name that is of type T is reused. Otherwise create runs, and
            // its result is named and added to the active task.
            if (Task.DataDeclarations[name] is T existing)
                return existing;
            T data = create();
            data.Name = name;
            Task.DataDeclarations.Add(data);
            return data;
        }

        /// <summary>A target at a position of a work object, pointing down as the robot's flange does at start.</summary>
        private void AddTarget(string[] args)
        {
            // An optional fifth word names the work object. Without it, the active work object is
            // used.
            RsWorkObject wobj = args.Length > 4 ? (RsWorkObject)Task.DataDeclarations[args[4]] : Task.ActiveWorkObject;
            // An existing target of this name is reused. Otherwise its robtarget declaration is
            // found or added and wrapped in a new target.
            RsTarget target = Task.Targets[args[0]];
            if (target == null)
            {
                var robTarget = FindOrAdd(args[0], () => new RsRobTarget());
                target = new RsTarget(wobj, robTarget) { Name = args[0] };
                Task.Targets.Add(target);
            }
            // Every call resets the orientation to a half turn about y (rotation 0, π, 0), then
            // replaces the translation with the typed position.
            Matrix4 pose = new Matrix4(new Vector3(), new Vector3(0, Math.PI, 0));
            pose.Translation = Millimetres(args, 1);
            target.RobTarget.Frame.Matrix = pose;
        }

        private Task Group(string[] args)
        {
            // Syntax is "group ID [caption]". With a caption, the Tag of the first matching item
            // is executed; without one, the items are printed.
            var group = CommandBarButtonGroup.FromID(args[0]);
            var items = group.Display();
            if (args.Length > 1)
                group.Execute(items.First(i => i.Caption == args[1]).Tag);
            else
                output.WriteLine(string.Join(" | ", items));
            return null;
        }

        /// <summary>Opens a popup (by ID, or a status bar popup by caption), then each captioned item in turn.</summary>
        private Task Popup(string[] args)
        {
            // Status bar popups are searched first, so one whose caption equals the given text is
            // preferred over a popup with that ID.
            CommandBarControl control = StatusBarControls().FirstOrDefault(c => c.Caption == args[0]) ?? CommandBarPopup.FromID(args[0]);
            // The null appended after the captions makes the loop act once after the last caption.
            // If the last control reached is a button it is executed; if it is a popup, its items
            // are printed. For "popup P A", P is opened and A chosen, and then A is either
            // executed or opened and listed.
            foreach (string caption in args.Skip(1).Concat(new string[] { null }))
            {
                if (control is CommandBarButton button)
                    return button.Execute();
                var controls = ((CommandBarPopup)control).Open();
                if (caption == null)
                {
                    output.WriteLine(string.Join(" | ", controls.Select(Describe)));
                    return null;
                }
                control = controls.First(c => c.Caption == caption);
            }
            return null;
        }

        private static string Describe(CommandBarControl control)
            => control is CommandBarButton b && (b.DefaultChecked || b.UpdateState().Checked) ? "[" + b.Caption + "]" : control.ToString();

        private static IEnumerable<CommandBarControl> StatusBarControls()
            => UIEnvironment.StatusBar.Panes.Select(p => p.Control).OfType<ToolBarControl>().SelectMany(t => t.CommandBar.Controls);

        /// <summary>Finds an object by name: PATH/N is the N-th instruction of PATH; the active task is searched first.</summary>
        private object Find(string name)
        {
            string[] parts = name.Split('/');
            IEnumerable<RsTask> tasks = new[] { Task }.Concat(AllTasks());
            // "PATH/N" is 1-based, so "main/2" is the second instruction. The path comes from the
            // first task that has it, searching the active task first.
            if (parts.Length == 2 && int.TryParse(parts[1], out int n))
                return tasks.Select(t => t.PathProcedures[parts[0]]).First(p => p != null).Instructions[n - 1];
            // Candidates are gathered in priority order: per task (active task first) its targets,
            // then paths, then data declarations, followed by tasks, controllers, frames and
            // mechanisms. The first non-null candidate wins, so a target shadows a path of the
            // same name.
            var candidates = new List<ProjectObject>();
            foreach (RsTask task in tasks)
            {
                candidates.Add(task.Targets[name]);
                candidates.Add(task.PathProcedures[name]);
                candidates.Add(task.DataDeclarations[name]);
            }
            candidates.AddRange(AllTasks().Where(t => t.Name == name));
            candidates.AddRange(Station.Irc5Controllers.Where(c => c.Name == name));
            candidates.AddRange(Station.Frames.Where(f => f.Name == name));
            // Tasks without a mechanism give null, which the ?. keeps from throwing.
            candidates.AddRange(AllTasks().Select(t => t.Mechanism).Where(m => m?.Name == name));
            return candidates.FirstOrDefault(c => c != null) ?? throw new ArgumentException("no object named " + name);
        }

        /// <summary>
        /// Tasks held directly by the station come first, followed by each controller's tasks.
        /// </summary>
        private IEnumerable<RsTask> AllTasks() => Station.Tasks.Concat(Station.Irc5Controllers.SelectMany(c => c.Tasks));

        private void Print()
        {
            foreach (RsTask task in AllTasks())
            {
                output.WriteLine($"task {task.Name}{(task == Task ? " (active)" : "")}: tool {task.ActiveTool?.Name}, wobj {task.ActiveWorkObject?.Name}, " +
                    $"path {task.ActivePathProcedure?.Name}, process {task.ActiveProcessDefinition?.Name}/{task.ActiveProcessDefinition?.ActiveProcessTemplate?.Name}");
                if (task.Mechanism != null)
                    output.WriteLine($"  robot {task.Mechanism.Name}: joints {Format(FromSI(task.Mechanism.GetJointValues()))}");
                foreach (RsDataDeclaration data in task.DataDeclarations.Where(d => !(d is RsGenericDataDeclaration)))
                    output.WriteLine($"  {data.DataType} {data.Name}{Describe(data)}");
                foreach (RsTarget target in task.Targets)
                    output.WriteLine($"  target {target.Name} in {target.WorkObject?.Name}: {Format(Millimetres(target.Transform.GlobalMatrix.Translation))} global");
                foreach (RsPathProcedure path in task.PathProcedures)
                {
                    output.WriteLine($"  path {path.Name}");
                    foreach (RsInstruction instruction in path.Instructions)
                        output.WriteLine($"    {instruction.Name} " + string.Join(" ", instruction.InstructionArguments.Where(a => a.Enabled).Select(a => a.Name + ":=" + a.Value)));
                }
            }
            output.WriteLine("selected: " + string.Join(" ", Selection.SelectedObjects.Select(o => (o as ProjectObject)?.DisplayName ?? o.ToString())));
            output.WriteLine("status bar: " + string.Join(" | ", StatusBarControls().Select(c => c.ToString())));
            foreach (TemporaryGraphic graphic in Station.TemporaryGraphics)
                output.WriteLine($"graphic {graphic.Part?.Name} at {Format(Millimetres(graphic.GlobalMatrix.Translation))}");
        }

        private static string Describe(RsDataDeclaration data)
        {
            switch (data)
            {
                case RsRobTarget robTarget:
                    return $": {Format(Millimetres(robTarget.Frame.Matrix.Translation))} cfg {robTarget.ConfigurationData} {robTarget.ConfigurationStatus}{Eax(robTarget.GetExternalAxes(false))}";
                case RsJointTarget jointTarget:
                    return ": " + Format(jointTarget.GetRobotAxes(false).GetAxisValues()) + Eax(jointTarget.GetExternalAxes(false));
                case RsToolData tool:
                    return $": {Format(Millimetres(tool.Frame.Matrix.Translation))}{(tool.RobotHold ? "" : " fixed")}";
                case RsWorkObject wobj:
                    return $": {Format(Millimetres(wobj.UserFrame.Matrix.Translation))}{(wobj.RobotHold ? " held" : "")}";
                default:
                    return "";
            }
        }

        /// <summary>The external axis values (9E9: unused), when any is used.</summary>
        private static string Eax(ExternalAxisValues values)
            => values.GetAxisValues().Any(v => v < 9E9) ? " eax " + Format(values.GetAxisValues()) : "";

        /// <summary>Answers the open dialog with the next answer: a button's text, and a list row to choose first.</summary>
        private void AnswerDialog()
        {
            // The last visible modal form in OpenForms is taken as the one currently open. The
            // collection is copied first, because answering it can change it.
            Form dialog = Application.OpenForms.Cast<Form>().ToArray().LastOrDefault(f => f.Modal && f.Visible);
            if (dialog == null)
                return;
            // Stopped so no further tick fires while this dialog is being answered, for example
            // when a click opens another modal dialog. It is restarted at the end.
            dialogTimer.Stop();
            // labels and text boxes in the order they are docked on the screen (the reverse of the controls' order)
            output.WriteLine($"dialog {dialog.Text}: " + string.Join(" ", Controls(dialog).Where(c => c is Label || c is TextBox).Reverse().Select(c => c.Text))
                + dialog.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(dialog)); // a MessageBox draws its text
            // With no answer queued, Cancel is used.
            string[] answer = answers.Count > 0 ? answers.Dequeue() : new[] { "Cancel" };
            if (answer.Length > 1)
            {
                // The row is 1-based, and it is selected in every ListView and ListBox of the
                // dialog before the button is pressed.
                int row = int.Parse(answer[1]) - 1;
                foreach (ListView list in Controls(dialog).OfType<ListView>())
                    list.Items[row].Selected = true;
                foreach (ListBox list in Controls(dialog).OfType<ListBox>())
                    list.SelectedIndex = row;
            }
            // Mnemonic ampersands are removed and case is ignored, so the answer "ok" matches
            // "&OK".
            Button button = Controls(dialog).OfType<Button>().FirstOrDefault(b => string.Equals(b.Text.Replace("&", ""), answer[0], StringComparison.OrdinalIgnoreCase));
            output.WriteLine("answered " + answer[0]);
            if (button != null)
                button.PerformClick();
            else
                dialog.DialogResult = (DialogResult)Enum.Parse(typeof(DialogResult), answer[0], true);
            dialogTimer.Start();
        }

        private static IEnumerable<Control> Controls(Control parent)
            => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));

        /// <summary>Lets the add-in's pending work (async handlers, posted continuations) finish.</summary>
        private static void Pump(Task pending)
        {
            // Pumps for at least 30 ms, and longer while pending has not completed. Sleep(1) keeps
            // the loop from spinning the CPU.
            DateTime until = DateTime.Now.AddMilliseconds(30);
            while (DateTime.Now < until || (pending != null && !pending.IsCompleted))
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(1);
            }
        }

        private static string[] Split(string line)
        {
            var words = new List<string>();
            // Splitting on quotes gives odd-indexed pieces that were quoted and are kept whole.
            // Even-indexed pieces are split on spaces and tabs. For example, exec "A B" c gives
            // exec, A B, c.
            foreach (string part in line.Trim().Split('"').Select((p, i) => i % 2 == 1 ? new[] { p } : p.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)).SelectMany(p => p))
                words.Add(part);
            return words.ToArray();
        }

        private static double[] Numbers(string[] args, int start, int count)
            => args.Skip(start).Take(count).Select(a => double.Parse(a, CultureInfo.InvariantCulture)).ToArray();

        private static Vector3 Millimetres(string[] args, int start)
        {
            double[] v = Numbers(args, start, 3);
            // Converts mm to metres, so 100 becomes 0.1.
            return new Vector3(v[0] / 1000, v[1] / 1000, v[2] / 1000);
        }

        private static double[] Millimetres(Vector3 v) => new[] { v.x * 1000, v.y * 1000, v.z * 1000 };

        // Robot joints: J2 and J3 slide (mm), the others turn (degrees).
        private static readonly bool[] Linear = { false, true, true, false, false, false };

        /// <summary>
        /// Converts to SI per joint: 500 for J2 becomes 0.5 m, and 90 for J1 becomes π/2 rad.
        /// </summary>
        private static double[] ToSI(double[] values) => values.Select((v, i) => Linear[i] ? v / 1000 : v * Math.PI / 180).ToArray();

        private static double[] FromSI(double[] values) => values.Select((v, i) => Linear[i] ? v * 1000 : v * 180 / Math.PI).ToArray();

        /// <summary>
        /// Rounds to two decimals, giving for example [100,0.12].
        /// </summary>
        private static string Format(double[] values) => "[" + string.Join(",", values.Select(v => Math.Round(v, 2).ToString(CultureInfo.InvariantCulture))) + "]";
    }
}
