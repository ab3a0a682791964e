/*
 * Runs the configuration program as a single-instance Windows Forms application. Startup sets the
 * UI language, checks that the service is installed, loads the shared application settings and
 * configures digiDevice, and the main form is then chosen by whether settings were found. User
 * settings are saved at shutdown, and unhandled exceptions go to an Abort/Ignore box.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualBasic.ApplicationServices;
using ObveRix.Utilities;
using Valnenix.digiDevice;
using Valnenix.MessageBox;
using digiCentralAuthenticateConfiguration.Properties;

namespace digiCentralAuthenticateConfiguration
{
	static class Program
	{
		[STAThread]
		static void Main(string[] commandLine)
		{
			Application.SetCompatibleTextRenderingDefault(false);

			MyApplication app = new MyApplication();
			app.Run(commandLine);
		}
	}

	class MyApplication : WindowsFormsApplicationBase
	{

		public MyApplication()
		{
			// A second launch raises StartupNextInstance in the running instance instead of
			// opening another window, and that handler does nothing.
			IsSingleInstance = true;
			EnableVisualStyles = true;
			ShutdownStyle = ShutdownMode.AfterMainFormCloses;

			Startup += MyApplication_Startup;
			Shutdown += MyApplication_Shutdown;
			StartupNextInstance += MyApplication_StartupNextInstance;
			UnhandledException += MyApplication_UnhandledException;
		}

		protected override void OnCreateMainForm()
		{
			// This runs only after the Startup handler, so LoadSettings has already run when
			// IsDefaults is read; default settings open Configure and stored settings open Wizard.
			if (digiCentralAuthenticate.Properties.ApplicationSettings.IsDefaults)
			{
				this.MainForm = new Configure();
			}
			else
			{
				this.MainForm = new Wizard();
			}
		}

		private void MyApplication_Shutdown(object sender, EventArgs e)
		{
			Properties.Settings.Default.Save();
		}

		private void MyApplication_Startup(object sender, StartupEventArgs e)
		{
			// Set the current culture
			Thread.CurrentThread.CurrentUICulture = Properties.Settings.Default.Language;

			// Check whether the service is installed
			{
				// Created only to read the service name that its constructor sets.
				digiCentralAuthenticate.Service service = new digiCentralAuthenticate.Service();
				if (!ServiceControllerHelper.Exists(service.ServiceName))
				{
					MessageBox.Show(Resources.ServiceNotFound, ApplicationInfo.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
					// Cancelling ends the application without creating a main form, but the rest
					// of this handler still runs.
					e.Cancel = true;
				}
			}

			// Load the application settings
			digiCentralAuthenticate.Properties.ApplicationSettings.LoadSettings();

			// Set up digiDevice
			DeviceManager.Settings.Language = Properties.Settings.Default.Language;
			DeviceManager.Settings.HIDDefaultRequestTimeout = Properties.Settings.Default.HIDDefaultRequestTimeout;
			DeviceManager.Settings.SerialPortDefaultRequestTimeout = Properties.Settings.Default.SerialPortDefaultRequestTimeout;
		}

		private void MyApplication_StartupNextInstance(object sender, StartupNextInstanceEventArgs e)
		{
		}

		private void MyApplication_UnhandledException(object sender, Microsoft.VisualBasic.ApplicationServices.UnhandledExceptionEventArgs e)
		{
			// Escape or the close box gives Ignore, the box's last button, so the program keeps
			// running; only Abort exits.
			switch(new ExceptionMessageBox(e.Exception, ExceptionMessageBoxButtons.AbortIgnore).Show())
			{
				case ExceptionMessageBoxDialogResult.Ignore:
					e.ExitApplication = false;
					break;
				case ExceptionMessageBoxDialogResult.Abort:
					e.ExitApplication = true;
					break;
			}
		}

	}
}
