/*
 * Edits the account ID, key and notes of one company card setting, and can test the typed ID and
 * key against the host. On load the form fills its text boxes from the setting, and only then
 * hooks every input control to enable Apply, so the first fill does not count as a change. Apply
 * writes the boxes back into the setting object the caller passed in. OK applies first and closes
 * only if Apply ends up disabled.
 */
using System;
using System.Windows.Forms;

namespace digiCentralAuthenticateConfiguration
{
    public partial class Settings : Form
    {
        #region Construction

        /// <summary>
        /// The setting is kept by reference and edited in place by Apply, so Cancel does not undo
        /// edits that were already applied.
        /// </summary>
        public Settings(digiCentralAuthenticate.Properties.CompanyCardSetting setting)
        {
            InitializeComponent();
            ObveRix.Utilities.FontHelper.UseStandardFont(this.Controls);
            CompanyCardSetting = setting;
        }

        #endregion Construction

        #region Properties

        public digiCentralAuthenticate.Properties.CompanyCardSetting CompanyCardSetting
        {
            get;
            private set;
        }

        #endregion Properties

        #region Protected Methods

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            ShowIdentification();
            // Must follow ShowIdentification: hooking first would let the initial fill enable
            // Apply, and calling it twice would attach each handler twice.
            SetControlChangedEventHandler(Controls);
        }

        #endregion Protected Methods

        #region Event Handlers
        private void buttonApply_Click(object sender, EventArgs e)
        {
            // A disabled Apply means nothing was edited since the last apply, so nothing is
            // written.
            if (!buttonApply.Enabled)
                return;

            try
            {
                CompanyCardSetting.AccountID = textBoxID.Text;
                CompanyCardSetting.Key = textBoxKey.Text;
                CompanyCardSetting.Notes = textBoxNotes.Text;
                buttonApply.Enabled = false;
            }
            catch (Exception theException)
            {
                ObveRix.Utilities.ExceptionHelper.ShowException(theException);
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Runs Apply synchronously on the UI thread. If it failed, Apply stays enabled and the
            // dialog stays open.
            Invoke(new EventHandler(buttonApply_Click));
            if (buttonApply.Enabled)
                return;

            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Tests the current ID and key in the text boxes, not the saved setting, using the host
        /// and proxy from the application settings. The whole form is disabled while the test runs
        /// and enabled again in finally. Success is reported only when no call throws; any
        /// exception is shown instead.
        /// </summary>
        private void buttonTestIdentification_Click(object sender, EventArgs e)
        {
            Enabled = false;
            // Made before try, so that finally closes its connection also after an error.
            digiCentral.Client client = new digiCentral.Client();
            using (new Hourglass())
                try
                {
                    // contact host
                    client.SetProxyServer(digiCentralAuthenticate.Properties.ApplicationSettings.Default.UseProxy,
                       digiCentralAuthenticate.Properties.ApplicationSettings.Default.ProxyServer,
                       digiCentralAuthenticate.Properties.ApplicationSettings.Default.ProxyPortNumber,
                       digiCentralAuthenticate.Properties.ApplicationSettings.Default.ProxyUsername,
                       digiCentralAuthenticate.Properties.ApplicationSettings.Default.ProxyPassword);
                    client.Connect(digiCentralAuthenticate.Properties.ApplicationSettings.Default.HostName,
                        digiCentralAuthenticate.Properties.ApplicationSettings.Default.PortNumber);

                    // The payload is the ID, a zero byte, the key and a zero byte; a 3-character
                    // ID and a 4-character key give 3+1+4+1 = 9 bytes.
                    Valnenix.System.ByteArray cardHost = new Valnenix.System.ByteArray(0);
                    cardHost.Append(Valnenix.System.ByteArray.FromIA5String(textBoxID.Text));
                    cardHost.Append(new byte[1] { 0x00 });
                    cardHost.Append(Valnenix.System.ByteArray.FromIA5String(textBoxKey.Text));
                    cardHost.Append(new byte[1] { 0x00 });
                    client.SetCardHost(cardHost.ToBytes());

                    client.Disconnect();
                    MessageBox.Show(this, Properties.Resources.TestSuccess, ObveRix.Utilities.ApplicationInfo.Title,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception theException)
                {
                    ObveRix.Utilities.ExceptionHelper.ShowException(theException);
                }
                finally
                {
                    client.Disconnect();
                    Enabled = true;
                }
        }

        private void setting_Changed(object sender, EventArgs e)
        {
            buttonApply.Enabled = true;
        }
        #endregion Event Handlers


        #region Private Methods

        /// <summary>
        /// Walks the control tree depth-first. A control with children, such as the tab control,
        /// tab page or table layout, is only descended into, and each leaf input gets the event
        /// that signals a user change. Labels and buttons match none of the types and get no
        /// handler.
        /// </summary>
        private void SetControlChangedEventHandler(Control.ControlCollection cc)
        {
            foreach (Control childControl in cc)
            {
                if (childControl.Controls.Count > 0)
                    SetControlChangedEventHandler(childControl.Controls);
                else if (childControl is TextBox)
                    ((TextBox)childControl).TextChanged += setting_Changed;
                else if (childControl is ComboBox)
                    ((ComboBox)childControl).SelectionChangeCommitted += setting_Changed;
                else if (childControl is NumericUpDown)
                    ((NumericUpDown)childControl).ValueChanged += setting_Changed;
                else if (childControl is CheckBox)
                    ((CheckBox)childControl).CheckedChanged += setting_Changed;
                else if (childControl is RadioButton)
                    ((RadioButton)childControl).CheckedChanged += setting_Changed;
            }
        }

        private void ShowIdentification()
        {
            textBoxID.Text = CompanyCardSetting.AccountID;
            textBoxKey.Text = CompanyCardSetting.Key;
            textBoxNotes.Text = CompanyCardSetting.Notes;
        }
        #endregion Private Methods
    }
}
