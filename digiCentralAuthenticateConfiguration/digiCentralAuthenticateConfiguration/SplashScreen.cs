/*
 * Runs the splash form on its own background STA thread with its own message loop, so it keeps
 * painting while the caller loads the main program. Show starts that thread and waits until
 * ShowForm has set the shared static form. Hide later sends Close to the splash thread, which ends
 * Application.Run there.
 */
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace digiCentralAuthenticateConfiguration
{
    public partial class SplashScreen : Form
    {
        private static SplashScreen splash;
        private static Thread thread;

        private delegate void CloseFormCallback();

        public SplashScreen()
        {
            InitializeComponent();

            // Set the application icon
            this.Icon = Properties.Resources.App;

            // Keep the application title font while the other controls use the standard font. The
            // clone stays undisposed: the title label paints with it (Mono fails on a disposed font).
            var f = (Font)applicationTitle.Font.Clone();
            {
                // This call also changes the title label, so its cloned font is put back just
                // after.
                ObveRix.Utilities.FontHelper.UseStandardFont(this.Controls);
                applicationTitle.Font = f;
            }

            // Set the items in this dialog
            applicationTitle.Text = ObveRix.Utilities.ApplicationInfo.Title;
            // The designer text serves as the format string, taking Major, Minor, Build and
            // Revision as arguments 0 to 3.
            version.Text = string.Format(
                version.Text,
                ObveRix.Utilities.ApplicationInfo.Version.Major,
                ObveRix.Utilities.ApplicationInfo.Version.Minor,
                ObveRix.Utilities.ApplicationInfo.Version.Build,
                ObveRix.Utilities.ApplicationInfo.Version.Revision
            );
            copyright.Text = ObveRix.Utilities.ApplicationInfo.Copyright;
        }

        protected override void OnLoad(System.EventArgs e) =>
            base.OnLoad(e);

        public static void Show()
        {
            // Show the splash screen
            thread = new Thread(new ThreadStart(ShowForm));
            thread.IsBackground = true;
            // Windows Forms needs a single-threaded apartment on this new thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            // Wait until the form and its window handle are created (Hide invokes on it)
            while (splash == null || !splash.IsHandleCreated)
            {
                // DoEvents keeps the caller's own messages flowing while it waits for the form to
                // be created.
                Thread.Sleep(1);
                Application.DoEvents();
            }
        }

        public static void ShowForm()
        {
            // Set the language so that the splash screen matches the main
            // program language
            Thread.CurrentThread.CurrentUICulture = Properties.Settings.Default.Language;

            // Show the splash screen
            splash = new SplashScreen();
            Application.Run(splash);
        }

        /// <summary>
        /// Show must have run first. Invoke blocks until Close has run on the splash thread.
        /// </summary>
        public static void Hide() =>
            splash.Invoke(new CloseFormCallback(CloseForm));

        private static void CloseForm() =>
            splash.Close();
    }
}
