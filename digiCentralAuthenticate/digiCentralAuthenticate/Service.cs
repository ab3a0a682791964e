/*
 * The Windows service "digiCentral Authenticate" that hosts the company-card connections, and the
 * program's entry point, which hands the service to the service control manager.
 */
using System.Collections.Generic;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using Valnenix.digiDevice;
using digiCentralAuthenticate.Properties;

namespace digiCentralAuthenticate
{
    public partial class Service : ServiceBase
    {
        private readonly List<CompanyCard> companyCards = new List<CompanyCard>();

        public Service()
        {
            // Set here, as ApplicationSettings reads the name from a new instance.
            this.ServiceName = "digiCentral Authenticate";
        }

        static void Main()
        {
            ServiceBase.Run(new Service());
        }

        protected override void OnStart(string[] args)
        {
            Log.EventLog = this.EventLog;

            // Set the thread's language - make it the same as the application
            Thread.CurrentThread.CurrentUICulture = Properties.Settings.Default.Language;

            ApplicationSettings.LoadSettings();
            Log.WriteApplicationInfo();
            if (ApplicationSettings.IsDefaults)
            {
                Log.WriteLine(string.Format(Resources.SettingsNotFound,
                    Path.Combine(Path.GetDirectoryName(ApplicationSettings.Default.LogFolder), "application.config")), true);
            }
            Log.Clear();

            // Set up digiDevice, as the configuration program does
            DeviceManager.Settings.Language = Properties.Settings.Default.Language;
            DeviceManager.Settings.HIDDefaultRequestTimeout = digiCentralAuthenticateConfiguration.Properties.Settings.Default.HIDDefaultRequestTimeout;
            DeviceManager.Settings.SerialPortDefaultRequestTimeout = digiCentralAuthenticateConfiguration.Properties.Settings.Default.SerialPortDefaultRequestTimeout;
            // The card readers are found a second after the first use: before the cards connect
            CardReaders cardReaders = DeviceManager.CardReaders;

            // Each card connects itself a few seconds from now
            foreach (CompanyCardSetting setting in ApplicationSettings.Default.CompanyCardSettings)
            {
                companyCards.Add(new CompanyCard(setting));
            }
        }

        protected override void OnStop()
        {
            foreach (CompanyCard companyCard in companyCards)
            {
                companyCard.Close();
            }
            DeviceManager.Close();
            Log.WriteLine(Resources.ServiceStopped, true);
        }
    }
}
