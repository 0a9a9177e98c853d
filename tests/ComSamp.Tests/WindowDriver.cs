using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using ComSamp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComSamp.Tests
{
    /// <summary>
    /// Runs the real MainWindow on one UI thread, joined to the device stand-in through socat,
    /// and drives its own handlers.
    /// </summary>
    public class WindowDriver : IDisposable
    {
        static readonly BlockingCollection<Action> UiQueue = new BlockingCollection<Action>();
        static readonly Dictionary<int, Process> Devices = new Dictionary<int, Process>();
        public static readonly string SettingFolder = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "ComSamp3");
        public static readonly string Root = FindRoot();

        public MainWindow Window;
        public List<string> Boxes = new List<string>();
        readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
        readonly HashSet<Form> answered = new HashSet<Form>();

        static WindowDriver()
        {
            var thread = new Thread(() => { foreach (var action in UiQueue.GetConsumingEnumerable()) action(); });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        static string FindRoot()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "device.py")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            return dir;
        }

        /// <summary>The port that the device stand-in answers on, in the given protocol.</summary>
        public static string Port(int protocol)
        {
            string link = "/dev/ttyUSB" + (10 + protocol);
            lock (Devices)
            {
                if (!Devices.ContainsKey(protocol))
                {
                    // The cable goes when this process does: its end of the pipe closes, and read returns.
                    var info = new ProcessStartInfo("sh", "-c 'socat pty,rawer,link=" + link + " EXEC:\"python3 " + Path.Combine(Root, "stubs", "device.py") + " " + protocol + "\" & read x; kill $!'");
                    info.UseShellExecute = false;
                    info.RedirectStandardInput = true;
                    Devices[protocol] = Process.Start(info);
                    var watch = Stopwatch.StartNew();
                    while (!File.Exists(link) && watch.ElapsedMilliseconds < 5000)
                    {
                        Thread.Sleep(20);
                    }
                }
            }
            return link;
        }

        /// <summary>
        /// Starts the program afresh: the settings folder holds only the given lines (keys left out
        /// keep their defaults), written as the program writes them.
        /// </summary>
        public WindowDriver(string comSetting = null, string initSetting = null, int errorBoxes = 0)
        {
            for (int i = 0; i < errorBoxes; i++)
            {
                Answer("OK");
            }
            if (Directory.Exists(SettingFolder))
            {
                Directory.Delete(SettingFolder, true);
            }
            if (comSetting != null || initSetting != null)
            {
                Directory.CreateDirectory(SettingFolder);
                File.WriteAllText(Path.Combine(SettingFolder, "ComSetting.ini"), comSetting ?? "", System.Text.Encoding.UTF32);
                File.WriteAllText(Path.Combine(SettingFolder, "InitSetting.ini"), initSetting ?? "", System.Text.Encoding.UTF32);
            }
            Ui(() =>
            {
                Window = new MainWindow();
                Window.Show();
            });
        }

        /// <summary>Runs code on the UI thread, answering the modal boxes it opens.</summary>
        public void Ui(Action action)
        {
            Exception error = null;
            var done = new ManualResetEvent(false);
            UiQueue.Add(() =>
            {
                // A dialog that is kept and shown again by a later call counts as a new box.
                answered.Clear();
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) => AnswerBoxes();
                timer.Start();
                try { action(); }
                catch (Exception ex) { error = ex; }
                finally { timer.Dispose(); done.Set(); }
            });
            done.WaitOne();
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error is TargetInvocationException ? error.InnerException : error).Throw();
            }
        }

        /// <summary>The next modal box that opens is handed to this step.</summary>
        public WindowDriver Answer(Action<Form> step)
        {
            answers.Enqueue(step);
            return this;
        }

        /// <summary>The next modal box that opens is answered with this button.</summary>
        public WindowDriver Answer(string button)
        {
            return Answer(form => Click(form, button));
        }

        void AnswerBoxes()
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form != Window && form.Visible && !answered.Contains(form))
                {
                    answered.Add(form);
                    Boxes.Add(form.GetType().Name);
                    if (answers.Count == 0)
                    {
                        var text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                        form.Close();
                        Assert.Fail("unexpected modal box " + form.GetType().Name + " " + (text == null ? "" : text.GetValue(form)));
                    }
                    // Run from the box's own loop, not inside the tick, so that a box it opens in
                    // turn is answered by the next tick.
                    var step = answers.Dequeue();
                    form.BeginInvoke((Action)(() => step(form)));
                    return;
                }
            }
        }

        /// <summary>The next modal box is a file box: the path is typed as the file name, then Save or Open.</summary>
        public WindowDriver AnswerFile(string path)
        {
            return Answer(form =>
            {
                foreach (Control control in form.Controls)
                {
                    if (control.GetType() == typeof(ComboBox) && ((ComboBox)control).DropDownStyle == ComboBoxStyle.DropDown)
                    {
                        control.Text = path;
                    }
                }
                if (!Click(form, "Save"))
                {
                    Click(form, "Open");
                }
            });
        }

        public static bool Click(Control parent, string text)
        {
            foreach (Control control in parent.Controls)
            {
                if (control is Button && control.Text == text)
                {
                    ((Button)control).PerformClick();
                    return true;
                }
                if (Click(control, text))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Pumps the UI thread until the condition holds.</summary>
        public void Until(Func<bool> condition, int msec = 10000)
        {
            Ui(() =>
            {
                var watch = Stopwatch.StartNew();
                while (!condition())
                {
                    Assert.True(watch.ElapsedMilliseconds < msec, "timed out waiting for the window");
                    Application.DoEvents();
                    Thread.Sleep(5);
                }
            });
        }

        public void Pump(int msec)
        {
            var watch = Stopwatch.StartNew();
            Until(() => watch.ElapsedMilliseconds >= msec, msec + 5000);
        }

        public object Get(string name)
        {
            return Field(Window, name);
        }

        public static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        public T Get<T>(string name, int row)
        {
            return ((T[])Get(name))[row];
        }

        public object Call(string name, params object[] args)
        {
            object result = null;
            Ui(() => result = typeof(MainWindow).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Window, args));
            return result;
        }

        /// <summary>Fills send lines from the first row on, ticking each.</summary>
        public void Lines(params string[] lines)
        {
            Ui(() =>
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    Get<TextBox>("SendData", i).Text = lines[i];
                    Get<CheckBox>("SendSw", i).Checked = true;
                }
            });
        }

        public string Received(int row)
        {
            return Get<TextBox>("ReceiveData", row).Text;
        }

        public string Mode
        {
            get { return Get("SendMode").ToString(); }
        }

        /// <summary>Clicks a button of the main window through its own handler.</summary>
        public void Press(string handler)
        {
            Call(handler, null, EventArgs.Empty);
        }

        public void Dispose()
        {
            Ui(() =>
            {
                if (!Window.IsDisposed)
                {
                    Answer("OK");
                    Window.Close();
                    Window.Dispose();
                }
            });
        }
    }
}
