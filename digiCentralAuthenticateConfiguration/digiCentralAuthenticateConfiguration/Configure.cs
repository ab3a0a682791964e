/*
 * Runs a four-page setup wizard: server and proxy, company card account, card reader, then a
 * summary. Each page is its own TableLayoutPanel, and only one is visible at a time. Back and Next
 * swap visibility and record the visible page in currentPage, which every other handler reads to
 * know where the user is. Controls are filled from the stored application settings on load. Each
 * test button builds a short-lived client from the current, unsaved control values. On the last
 * page Cancel becomes Finish, which saves the settings, restarts the service and then opens
 * Wizard.
 */
using Resources = digiCentralAuthenticateConfiguration.Properties.Resources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace digiCentralAuthenticateConfiguration
{
    public partial class Configure : Form
    {
        /// <summary>
        /// The only record of which page is showing; every page change must update both the panels'
        /// Visible flags and this field, or Back, Next and Cancel will act on the wrong page.
        /// </summary>
        private TableLayoutPanel currentPage;

        public Configure()
        {
            InitializeComponent();
            this.Icon = Resources.App;
            this.Text = ObveRix.Utilities.ApplicationInfo.Title;
            ObveRix.Utilities.FontHelper.UseStandardFont(this.Controls);

            // Tracking starts at page 1, the host page that OnShown focuses.
            this.currentPage = this.tableLayoutPage1;

        }

        /// <summary>
        /// ShowCardReader calls Invoke, which needs the form's window handle, so the lists are
        /// filled here rather than in the constructor.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.ShowNetworkInfo();
            this.ShowCardReader();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // A closed form no longer hears of readers coming and going.
            this.UnsubscribeCardReaders();
            base.OnFormClosed(e);
        }

        private void UnsubscribeCardReaders()
        {
            Valnenix.digiDevice.DeviceManager.CardReaders.CardReaderConnected -= new Valnenix.digiDevice.CardReaderConnectionEventHandler(CardReaders_CardReaderConnected);
            Valnenix.digiDevice.DeviceManager.CardReaders.CardReaderDisconnected -= new Valnenix.digiDevice.CardReaderConnectionEventHandler(CardReaders_CardReaderDisconnected);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Selecting the loaded host name lets the user overwrite it by typing straight away.
            this.textBoxHostName.SelectAll();
            this.ActiveControl = this.textBoxHostName;
        }

        /// <summary>
        /// Mirrors buttonNext_Click step for step; page 1 has no branch because there is no earlier
        /// page.
        /// </summary>
        private void buttonBack_Click(object sender, EventArgs e)
        {
            if (this.currentPage == this.tableLayoutPage2)
            {
                this.tableLayoutPage2.Visible = false;
                this.tableLayoutPage1.Visible = true;
                this.currentPage = this.tableLayoutPage1;
                // Back stays disabled on page 1 until Next re-enables it.
                this.buttonBack.Enabled = false;
                this.textBoxHostName.SelectAll();
                this.ActiveControl = this.textBoxHostName;
            }
            else if (this.currentPage == this.tableLayoutPage3)
            {
                this.tableLayoutPage3.Visible = false;
                this.tableLayoutPage2.Visible = true;
                this.currentPage = this.tableLayoutPage2;
                this.textBoxID.SelectAll();
                this.ActiveControl = this.textBoxID;
            }
            else if (this.currentPage == this.tableLayoutPage4)
            {
                this.tableLayoutPage4.Visible = false;
                this.tableLayoutPage3.Visible = true;
                this.currentPage = this.tableLayoutPage3;

                // Leaving the summary undoes what Next did on entering it: the Finish label goes
                // back to Cancel and Next is enabled again.
                this.buttonCancel.Text = Resources.ButtonCancel;

                this.buttonNext.Enabled = true;

                this.ActiveControl = this.comboBoxCardReader;
            }
        }

        /// <summary>
        /// The same button cancels or finishes; the choice rests on currentPage, not on the button
        /// text. Cancelling and a successful finish both end by showing Wizard and closing this
        /// form.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            if (this.currentPage == this.tableLayoutPage4)
            {
                //Save configuration
                using (new Hourglass())
                {
                    try
                    {
                        // Settings are written before the service is restarted. If either step
                        // throws, the error is shown and the method returns, so the form stays
                        // open on the summary and the user can go back and correct values.
                        this.SaveConfiguration();
                        this.StartService();
                    }
                    catch (Exception Ex)
                    {
                        ObveRix.Utilities.ExceptionHelper.ShowException(Ex);
                        return;
                    }
                }
            }

            // Hiding first means only the modal Wizard is on screen; this form closes once Wizard
            // returns.
            this.Hide();

            Wizard wizard = new Wizard();
            wizard.ShowDialog();

            this.Close();
        }

        /// <summary>
        /// Page 4 has no branch, because Next is disabled while the summary is shown.
        /// </summary>
        private void buttonNext_Click(object sender, EventArgs e)
        {
            if (this.currentPage == this.tableLayoutPage1)
            {
                this.tableLayoutPage1.Visible = false;
                this.tableLayoutPage2.Visible = true;
                this.currentPage = this.tableLayoutPage2;

                this.buttonBack.Enabled = true;

                this.textBoxID.SelectAll();
                this.ActiveControl = this.textBoxID;
            }
            else if (this.currentPage == this.tableLayoutPage2)
            {
                this.tableLayoutPage2.Visible = false;
                this.tableLayoutPage3.Visible = true;
                this.currentPage = this.tableLayoutPage3;

                this.ActiveControl = this.comboBoxCardReader;
            }
            else if (this.currentPage == this.tableLayoutPage3)
            {
                this.tableLayoutPage3.Visible = false;
                this.tableLayoutPage4.Visible = true;
                this.currentPage = this.tableLayoutPage4;

                // buttonCancel_Click only saves when currentPage is page 4; this relabelling just
                // tells the user so.
                this.buttonCancel.Text = Resources.ButtonFinish;

                this.buttonNext.Enabled = false;

                // The summary is rebuilt on every entry, so edits made after going back are
                // reflected.
                this.ShowConfigurationSummary();
            }
        }

        private void buttonFlashLED_Click(object sender, EventArgs e)
        {
            // With no reader selected there is nothing to flash, so the click is ignored.
            if (string.IsNullOrEmpty((string)this.comboBoxCardReader.SelectedItem))
            {
                return;
            }

            try
            {
                Valnenix.digiDevice.CardReader cardReader = Valnenix.digiDevice.DeviceManager.CardReaders.FindReader((string)this.comboBoxCardReader.SelectedItem);

                // A null result means no reader with that name was found, and nothing happens.
                if (cardReader != null)
                {
                    cardReader.LEDFlash(Valnenix.digiDevice.LEDColor.Flashing, 200, 5);
                }
            }
            catch (Exception Ex)
            {
                ObveRix.Utilities.ExceptionHelper.ShowException(Ex);
            }
        }

        private void buttonRefreshReaders_Click(object sender, EventArgs e)
        {
            this.ShowCardReader();
        }

        private void butTestCardReader_Click(object sender, EventArgs e)
        {
            // Disabling the whole form blocks a second click while the card is read; the finally
            // block re-enables it, including after the early return on success.
            this.Enabled = false;

            using (new Hourglass())
            {
                try
                {
                    //Get tachograph card type
                    Valnenix.digiDevice.EquipmentType cardType = Valnenix.digiDevice.DeviceManager.CardReaders.FindReader((string)this.comboBoxCardReader.SelectedItem).GetTachographCardType();

                    //If the card type is a company card
                    if (cardType == Valnenix.digiDevice.EquipmentType.CompanyCard)
                    {
                        MessageBox.Show(this, Resources.TestSuccess, ObveRix.Utilities.ApplicationInfo.Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }

                    //the tachograph card type is incorrect
                    MessageBox.Show(this, Resources.ReadCardFailed, ObveRix.Utilities.ApplicationInfo.Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                catch (Valnenix.digiDevice.SmartCardException ex)
                {
                    // Card errors are wrapped so the user sees the ReadCardFailed message, with
                    // the original exception kept as the inner exception.
                    ObveRix.Utilities.ExceptionHelper.ShowException(new ApplicationException(Resources.ReadCardFailed, ex));
                }
                catch (Exception Ex)
                {
                    ObveRix.Utilities.ExceptionHelper.ShowException(Ex);
                }
                finally
                {
                    this.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Runs the same connection sequence as buttonTestServer_Click, then sends the account ID
        /// and key instead of asking for an acknowledgement.
        /// </summary>
        private void buttonTestIdentification_Click(object sender, EventArgs e)
        {
            this.Enabled = false;

            using (new Hourglass())
            {
                // Made before try, so that finally closes its connection also after an error.
                digiCentral.Client digiCentralClient = new digiCentral.Client();
                try
                {
                    //Connect to digiCentral server
                    digiCentralClient.SetProxyServer(this.GetSelectedProxyOption()
                                               , this.textBoxProxyServer.Text
                                               , (int)this.numericProxyPortNumber.Value
                                               , this.textBoxProxyUsername.Text
                                               , this.textBoxProxyPassword.Text);
                    digiCentralClient.Connect(this.textBoxHostName.Text
                        , (int)this.numericPortNumber.Value);

                    //Verify the Card ID
                    Valnenix.System.ByteArray bytes = new Valnenix.System.ByteArray(0);
                    bytes.Append(Valnenix.System.ByteArray.FromIA5String(this.textBoxID.Text));
                    bytes.Append(new byte[] { 0x00 });
                    bytes.Append(Valnenix.System.ByteArray.FromIA5String(this.textBoxKey.Text));
                    bytes.Append(new byte[] { 0x00 });

                    digiCentralClient.SetCardHost(bytes.ToBytes());

                    //Close connection to digiCentral server
                    digiCentralClient.Disconnect();

                    // The success message is reached only if Connect, SetCardHost and Disconnect
                    // all return without throwing.
                    MessageBox.Show(this, Resources.TestSuccess, ObveRix.Utilities.ApplicationInfo.Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                catch (Exception Ex)
                {
                    ObveRix.Utilities.ExceptionHelper.ShowException(Ex);
                }
                finally
                {
                    digiCentralClient.Disconnect();
                    this.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Tests reachability only: it connects through the selected proxy option and asks the
        /// server to acknowledge. Any exception along the way is shown instead of the success
        /// message.
        /// </summary>
        private void buttonTestServer_Click(object sender, EventArgs e)
        {
            this.Enabled = false;

            using (new Hourglass())
            {
                // Made before try, so that finally closes its connection also after an error.
                digiCentral.Client digiCentralClient = new digiCentral.Client();
                try
                {
                    //Connect to digiCentral server
                    digiCentralClient.SetProxyServer(this.GetSelectedProxyOption()
                                               , this.textBoxProxyServer.Text
                                               , (int)this.numericProxyPortNumber.Value
                                               , this.textBoxProxyUsername.Text
                                               , this.textBoxProxyPassword.Text);
                    digiCentralClient.Connect(this.textBoxHostName.Text
                        , (int)this.numericPortNumber.Value);

                    //Ask the server to acknowledge
                    digiCentralClient.AskAcknowledge();

                    //Close connection to digiCentral server
                    digiCentralClient.Disconnect();

                    MessageBox.Show(this, Resources.TestSuccess, ObveRix.Utilities.ApplicationInfo.Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                catch (Exception Ex)
                {
                    ObveRix.Utilities.ExceptionHelper.ShowException(Ex);
                }
                finally
                {
                    digiCentralClient.Disconnect();
                    this.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Used both for hardware events and for the initial fill in ShowCardReader. Events raised
        /// off the UI thread re-enter this method through a synchronous Invoke.
        /// </summary>
        private void CardReaders_CardReaderConnected(object sender, Valnenix.digiDevice.CardReaderConnectionEventArgs e)
        {
            if (this.InvokeRequired)
            {
                //Switch to GUI thread
                this.Invoke(new Valnenix.digiDevice.CardReaderConnectionEventHandler(this.CardReaders_CardReaderConnected), new object[] { sender, e });
            }
            else
            {
                // The name check keeps the list free of duplicates when a reader is both
                // enumerated and reported as connected.
                if (!this.comboBoxCardReader.Items.Contains(e.CardReader.Name))
                {
                    this.comboBoxCardReader.Items.Add(e.CardReader.Name);

                    // Only an empty selection is filled, so a reader appearing later does not
                    // replace the user's choice.
                    if (comboBoxCardReader.SelectedIndex == -1)
                    {
                        this.comboBoxCardReader.SelectedIndex = 0;
                    }
                }
            }
        }

        private void CardReaders_CardReaderDisconnected(object sender, Valnenix.digiDevice.CardReaderConnectionEventArgs e)
        {
            if (this.InvokeRequired)
            {
                //Switch to GUI thread
                this.Invoke(new Valnenix.digiDevice.CardReaderConnectionEventHandler(this.CardReaders_CardReaderDisconnected), new object[] { sender, e });
            }
            else
            {
                // Removing a name that is not in the list does nothing.
                this.comboBoxCardReader.Items.Remove(e.CardReader.Name);
            }
        }

        /// <summary>
        /// Wired to Click, so it runs only on user clicks, not when Checked is set in code.
        /// Checking the box selects SOCKS4 as the default. Unchecking clears both radio buttons,
        /// which through radioButtonSOCKS_CheckChanged also disables the username and password
        /// boxes.
        /// </summary>
        private void checkBoxUseProxy_CheckedChanged(object sender, EventArgs e)
        {
            this.textBoxProxyServer.Enabled = this.checkBoxUseProxy.Checked;
            this.numericProxyPortNumber.Enabled = this.checkBoxUseProxy.Checked;
            this.radioButtonSOCKS4.Enabled = this.checkBoxUseProxy.Checked;
            this.radioButtonSOCKS4.Checked = this.checkBoxUseProxy.Checked;
            this.radioButtonSOCKS5.Enabled = this.checkBoxUseProxy.Checked;

            if (!this.checkBoxUseProxy.Checked)
            {
                this.radioButtonSOCKS4.Checked = false;
                this.radioButtonSOCKS5.Checked = false;
            }
        }

        private void radioButtonSOCKS_CheckChanged(object sender, EventArgs e)
        {
            // SOCKS4 enables only the username, SOCKS5 enables the username and the password, and
            // no proxy disables both.
            this.textBoxProxyUsername.Enabled = this.radioButtonSOCKS4.Checked | this.radioButtonSOCKS5.Checked;
            this.textBoxProxyPassword.Enabled = this.radioButtonSOCKS5.Checked;
        }

        private void tableLayoutPage_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {
            // Row 0 of each page holds the banner: a white fill and a dark line with a light line
            // below it, drawn along the bottom edge as an etched separator.
            if (e.Row == 0)
            {
                e.Graphics.FillRectangle(Brushes.White, e.CellBounds);
                e.Graphics.DrawLine(SystemPens.ControlDark, e.CellBounds.Left, e.CellBounds.Bottom - 1, e.CellBounds.Right, e.CellBounds.Bottom - 1);
                e.Graphics.DrawLine(SystemPens.ControlLightLight, e.CellBounds.Left, e.CellBounds.Bottom, e.CellBounds.Right, e.CellBounds.Bottom);
            }
        }

        private void tableLayoutButtons_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {
            if (e.Row == 0)
            {
                // Draws the same two-tone line along the top of the button bar, dark first and
                // light one pixel lower.
                e.Graphics.DrawLine(SystemPens.ControlDark, e.CellBounds.Left, e.CellBounds.Top, e.CellBounds.Right, e.CellBounds.Top);
                e.Graphics.DrawLine(SystemPens.ControlLightLight, e.CellBounds.Left, e.CellBounds.Top + 1, e.CellBounds.Right, e.CellBounds.Top + 1);
            }
        }

        /// <summary>
        /// Returns None when the proxy box is unchecked or when neither radio button is checked.
        /// Both test buttons use this method; SaveConfiguration works out its own value.
        /// </summary>
        private digiCentral.ProxyOptions GetSelectedProxyOption()
        {
            if (this.checkBoxUseProxy.Checked)
            {
                if (this.radioButtonSOCKS4.Checked)
                {
                    return digiCentral.ProxyOptions.SOCKS4;
                }
                if (this.radioButtonSOCKS5.Checked)
                {
                    return digiCentral.ProxyOptions.SOCKS5;
                }
            }
            return digiCentral.ProxyOptions.None;
        }

        private void SaveConfiguration()
        {
            // Every field is written to ApplicationSettings.Default, and SaveSettings persists
            // them at the end. The proxy fields are stored even when no proxy is used.
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.HostName = this.textBoxHostName.Text;
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.PortNumber = (int)this.numericPortNumber.Value;
            if (!this.checkBoxUseProxy.Checked)
            {
                digiCentralAuthenticate.Properties.ApplicationSettings.Default.UseProxy = digiCentral.ProxyOptions.None;
            }
            else if (this.radioButtonSOCKS4.Checked)
            {
                digiCentralAuthenticate.Properties.ApplicationSettings.Default.UseProxy = digiCentral.ProxyOptions.SOCKS4;
            }
            else if (this.radioButtonSOCKS5.Checked)
            {
                digiCentralAuthenticate.Properties.ApplicationSettings.Default.UseProxy = digiCentral.ProxyOptions.SOCKS5;
            }
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.ProxyServer = this.textBoxProxyServer.Text;
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.ProxyPortNumber = (int)this.numericProxyPortNumber.Value;
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.ProxyUsername = this.textBoxProxyUsername.Text;
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.ProxyPassword = this.textBoxProxyPassword.Text;
            // Clearing first leaves exactly one company card entry after saving, replacing any
            // earlier entries.
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.CompanyCardSettings.Clear();
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.CompanyCardSettings.Add(new digiCentralAuthenticate.Properties.CompanyCardSetting()
            {
                AccountID = this.textBoxID.Text
                      ,Key = this.textBoxKey.Text
                      ,Notes = this.textBoxNotes.Text
                      ,CardReader = (string)this.comboBoxCardReader.SelectedItem
            });

            digiCentralAuthenticate.Properties.ApplicationSettings.SaveSettings();


        }

        /// <summary>
        /// Clears the list, subscribes to connect and disconnect events, and then feeds each
        /// present reader through the connected handler with a null sender. The initial fill and
        /// later plug-ins therefore share the same duplicate check. Subscribing before enumerating
        /// means a reader plugged in mid-enumeration is still caught.
        /// </summary>
        private void ShowCardReader()
        {
            this.comboBoxCardReader.Items.Clear();

            // A refresh subscribes again: the earlier subscription goes first.
            this.UnsubscribeCardReaders();
            Valnenix.digiDevice.DeviceManager.CardReaders.CardReaderConnected += new Valnenix.digiDevice.CardReaderConnectionEventHandler(CardReaders_CardReaderConnected);
            Valnenix.digiDevice.DeviceManager.CardReaders.CardReaderDisconnected += new Valnenix.digiDevice.CardReaderConnectionEventHandler(CardReaders_CardReaderDisconnected);

            foreach (Valnenix.digiDevice.CardReader cardReader in Valnenix.digiDevice.DeviceManager.CardReaders)
            {
                this.Invoke(new Valnenix.digiDevice.CardReaderConnectionEventHandler(this.CardReaders_CardReaderConnected), new object[] { null, new Valnenix.digiDevice.CardReaderConnectionEventArgs(cardReader) });
            }

            // After sorting, index 0 is the alphabetically first reader, whatever order the
            // readers were found in.
            this.comboBoxCardReader.Sorted = true;

            if (comboBoxCardReader.Items.Count > 0)
            {
                this.comboBoxCardReader.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Builds the summary from resource format strings: host and port, then the proxy
        /// checkbox's own label on an indented line when a proxy is used, then ID and key, then the
        /// reader. Blank lines separate the sections.
        /// </summary>
        private void ShowConfigurationSummary()
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.AppendLine();
            stringBuilder.AppendFormat(Resources.SummarydigiCentral, this.textBoxHostName.Text, this.numericPortNumber.Value);
            if (this.checkBoxUseProxy.Checked)
            {
                stringBuilder.Append("\r\n\t" + this.checkBoxUseProxy.Text);
            }

            stringBuilder.AppendLine();
            stringBuilder.AppendLine();
            stringBuilder.AppendFormat(Resources.SummaryCompanyCard, this.textBoxID.Text, this.textBoxKey.Text);
            stringBuilder.AppendLine();
            stringBuilder.AppendLine();
            stringBuilder.AppendFormat(Resources.SummarySmartCardReader, this.comboBoxCardReader.SelectedItem);

            this.textBoxSummary.Text = stringBuilder.ToString();
        }

        private void ShowNetworkInfo()
        {
            // Only the server and proxy fields are loaded here. Stored port numbers must lie
            // between 1 and 65535, the range set on both NumericUpDown controls, because assigning
            // a value outside it throws.
            this.textBoxHostName.Text = digiCentralAuthenticate.Properties.ApplicationSettings.Default.HostName;
            this.numericPortNumber.Value = digiCentralAuthenticate.Properties.ApplicationSettings.Default.PortNumber;
            // Setting Checked here does not raise Click, so checkBoxUseProxy_CheckedChanged does
            // not run for the loaded value.
            this.checkBoxUseProxy.Checked = digiCentralAuthenticate.Properties.ApplicationSettings.Default.UseProxy != digiCentral.ProxyOptions.None;
            this.textBoxProxyServer.Text = digiCentralAuthenticate.Properties.ApplicationSettings.Default.ProxyServer;
            this.numericProxyPortNumber.Value = digiCentralAuthenticate.Properties.ApplicationSettings.Default.ProxyPortNumber;
            this.radioButtonSOCKS4.Checked = (digiCentralAuthenticate.Properties.ApplicationSettings.Default.UseProxy == digiCentral.ProxyOptions.SOCKS4);
            this.radioButtonSOCKS5.Checked = (digiCentralAuthenticate.Properties.ApplicationSettings.Default.UseProxy == digiCentral.ProxyOptions.SOCKS5);
            this.textBoxProxyUsername.Text = digiCentralAuthenticate.Properties.ApplicationSettings.Default.ProxyUsername;
            this.textBoxProxyPassword.Text = digiCentralAuthenticate.Properties.ApplicationSettings.Default.ProxyPassword;
        }

        /// <summary>
        /// The service name is read from a new instance of the service class. A service that is not
        /// stopped is stopped first. The code then polls once a second, for up to 30 seconds, while
        /// it reports StopPending; it starts the service and polls the same way while it reports
        /// StartPending. For example, a service that takes 3 seconds to stop is refreshed about
        /// four times. Reaching either time limit ends the wait without an error, while exceptions
        /// from Stop or Start reach the catch in buttonCancel_Click.
        /// </summary>
        private void StartService()
        {
            System.ServiceProcess.ServiceController serviceController = new System.ServiceProcess.ServiceController(new digiCentralAuthenticate.Service().ServiceName);

            if (serviceController.Status != System.ServiceProcess.ServiceControllerStatus.Stopped)
            {
                serviceController.Stop();

                DateTime stopEndTime = DateTime.Now.AddSeconds(30);
                do
                {
                    serviceController.Refresh();

                    if (serviceController.Status != System.ServiceProcess.ServiceControllerStatus.StopPending)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(1000);
                }
                while (DateTime.Now < stopEndTime);
            }

            serviceController.Start();

            DateTime startEndTime = DateTime.Now.AddSeconds(30);
            do
            {
                serviceController.Refresh();

                if (serviceController.Status != System.ServiceProcess.ServiceControllerStatus.StartPending)
                {
                    break;
                }
                System.Threading.Thread.Sleep(1000);
            }
            while (DateTime.Now < startEndTime);
        }
    }
}
