using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using digiCentralAuthenticate.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace digiCentralAuthenticateConfiguration.Tests
{
    /// <summary>
    /// Runs the configuration program's forms in the test process: settings and registered services
    /// in a private folder, the service registered with the stand-in service manager, one UI
    /// thread per test.
    /// </summary>
    internal static class Harness
    {
        public const string ServiceName = "digiCentral Authenticate";
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "cfgtests" + Process.GetCurrentProcess().Id);
        private const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

        public static string SettingsFile => Path.Combine(Root, "settings", "application.config");

        /// <summary>Fresh settings (saved when <paramref name="saved"/> is given) and services.</summary>
        public static void Setup(bool registered, Action<ApplicationSettings> saved = null)
        {
            StopService();
            if (Directory.Exists(Root))
                Directory.Delete(Root, true);
            Environment.SetEnvironmentVariable("SERVICEMANAGER_DIR", Path.Combine(Root, "services"));
            typeof(ApplicationSettings).GetField("pathAppData", Members).SetValue(null, Path.Combine(Root, "settings"));
            typeof(ApplicationSettings).GetField("defaultInstance", Members).SetValue(null, Activator.CreateInstance(typeof(ApplicationSettings), true));
            // The splash of an earlier test's Wizard is closed but still set.
            typeof(SplashScreen).GetField("splash", Members).SetValue(null, null);
            if (saved != null)
            {
                saved(ApplicationSettings.Default);
                ApplicationSettings.SaveSettings();
            }
            ApplicationSettings.LoadSettings();
            if (registered)
            {
                // bin/<configuration>/net48 of this project and of the service
                string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
                string program = Path.GetFullPath(Path.Combine(bin, "../../../../../digiCentralAuthenticate/bin",
                    Path.GetFileName(Path.GetDirectoryName(bin)), "net48/digiCentralAuthenticate.exe"));
                using (Process p = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" register \"{1}\" \"{1}\" \"{2}\"",
                    typeof(ServiceController).Assembly.Location, ServiceName, program)) { UseShellExecute = false, RedirectStandardOutput = true }))
                {
                    p.WaitForExit();
                    Assert.Equal(0, p.ExitCode);
                }
            }
        }

        public static void StopService()
        {
            try
            {
                var service = new ServiceController(ServiceName);
                if (service.Status == ServiceControllerStatus.Running)
                    service.Stop();
                for (int i = 0; i < 100 && service.Status != ServiceControllerStatus.Stopped; i++, service.Refresh())
                    Thread.Sleep(100);
            }
            catch (InvalidOperationException)
            {
                // not registered
            }
        }

        /// <summary>
        /// Runs a test on the UI thread, then disposes the forms it left open. All tests share one
        /// UI thread: Mono's timers stop firing in the modal loops of a later UI thread.
        /// </summary>
        public static void Ui(Action test)
        {
            Exception error = null;
            var done = new ManualResetEventSlim();
            Work.Add(() =>
            {
                try { test(); }
                catch (Exception e) { error = e is TargetInvocationException ? e.InnerException : e; }
                finally
                {
                    Dialogs.End();
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToList())
                        form.Dispose();
                    done.Set();
                }
            });
            Assert.True(done.Wait(180000), "the test did not end");
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        private static readonly BlockingCollection<Action> Work = StartUiThread();

        private static BlockingCollection<Action> StartUiThread()
        {
            var work = new BlockingCollection<Action>();
            var thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        public static T Show<T>(T form) where T : Form
        {
            form.Show();
            Pump();
            return form;
        }

        public static void Pump(int milliseconds = 500)
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(milliseconds); DateTime.Now < end; Thread.Sleep(10))
                Application.DoEvents();
        }

        public static T F<T>(object o, string field) => (T)o.GetType().GetField(field, Members).GetValue(o);

        public static object Call(object o, string method, params object[] args) => o.GetType().GetMethod(method, Members).Invoke(o, args);

        public static string R(string name) =>
            new ResourceManager("digiCentralAuthenticateConfiguration.Properties.Resources", typeof(Wizard).Assembly).GetString(name);
    }

    /// <summary>
    /// Answers the modal dialogs opened on the creating thread: message boxes with the given
    /// answers in turn (OK when none is left), recording their texts; the program's own forms with
    /// the handlers given to Then, in turn. A new instance ends the previous one.
    /// </summary>
    internal sealed class Dialogs
    {
        private static System.Windows.Forms.Timer timer;
        public readonly List<string> Texts = new List<string>();
        private readonly Queue<DialogResult> answers;
        private readonly Queue<Action<Form>> handlers = new Queue<Action<Form>>();
        private readonly HashSet<Form> seen = new HashSet<Form>();

        public Dialogs(params DialogResult[] answers)
        {
            this.answers = new Queue<DialogResult>(answers);
            End();
            timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += Tick;
            timer.Start();
        }

        public static void End() => timer?.Dispose();

        public Dialogs Then(Action<Form> handler)
        {
            handlers.Enqueue(handler);
            return this;
        }

        private void Tick(object sender, EventArgs e)
        {
            Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !f.InvokeRequired && !seen.Contains(f));
            if (top == null)
                return;
            seen.Add(top);
            if (top.GetType().Assembly == typeof(Wizard).Assembly)
            {
                // Run later, not in this Tick: Mono does not tick a timer again while its Tick runs.
                top.BeginInvoke(handlers.Dequeue(), top);
                return;
            }
            // Mono's MessageBox keeps its text in a field; the ExceptionMessageBox in a label.
            FieldInfo text = top.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            Texts.Add(text != null ? (string)text.GetValue(top) : top.Controls.OfType<Label>().First().Text);
            top.DialogResult = answers.Count > 0 ? answers.Dequeue() : DialogResult.OK;
        }
    }
}
