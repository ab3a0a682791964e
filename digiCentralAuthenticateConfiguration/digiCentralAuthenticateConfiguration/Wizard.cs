/*
 * Runs the settings window for the authentication service. OnLoad loads the shared
 * ApplicationSettings.Default, fills every page from it, and only then attaches setting_Changed to
 * the edit controls, so loading the pages does not count as a change. The tree view decides which
 * single page is visible. The services page reads the service through a WMI Win32_Service query
 * and drives it through the Service class. The company cards page merges saved CompanyCardSetting
 * rows with readers reported live by DeviceManager.CardReaders, and the event log page marks days
 * that have log files in the calendar. buttonSave_Click copies every page back into
 * ApplicationSettings.Default, saves it and offers a restart, and buttonSave.Enabled doubles as
 * the unsaved-changes flag that is checked when the form closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Management;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;

using ObveRix.Utilities;
using Valnenix.digiDevice;

namespace digiCentralAuthenticateConfiguration
{
    /// <summary>
    /// Configuration wizard for the digiCentralAuthenticate service.
    /// </summary>
    public partial class Wizard : Form
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Wizard"/> class.
        /// </summary>
        public Wizard()
        {
            // Get the current culture before initialising components
            CultureInfo cultureInfo = Thread.CurrentThread.CurrentCulture;

            // Initialise components
            InitializeComponent();

            // Re-set the current culture after initializing components
            calendarEventLog.Culture = new CultureInfo(cultureInfo.Name);

            // Set the icon and text.
            this.Icon = Properties.Resources.App;
            // Taken after InitializeComponent has applied the resource layout, so the user can
            // enlarge the window but never shrink it below its designed size.
            this.MinimumSize = this.Size;
            this.Text = ApplicationInfo.Title;

            // Specify the font to use for each control in the dialog.
            FontHelper.UseStandardFont(this.Controls);

            // Remove the default border style from controls.
            this.labelServiceStatus.BorderStyle = BorderStyle.None;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Handles the <see cref="System.Windows.Forms.Form.FormClosing"/> event
        /// </summary>
        /// <param name="e">
        /// A <see cref="System.Windows.Forms.FormClosingEventArgs"/> containing the event data
        /// </param>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A minimized form reports off-screen coordinates, so it is restored first and the
            // Location stored below is a real on-screen position that OnLoad can reuse.
            if (this.WindowState == FormWindowState.Minimized)
            {
                this.WindowState = FormWindowState.Normal;
            }

            // The position is stored even if the close is cancelled further down. OnLoad treats
            // (0,0) as meaning no position has been stored.
            Properties.Settings.Default.Location = this.Location;
            base.OnFormClosing(e);

            // buttonSave.Enabled acts as the dirty flag. setting_Changed and the company card
            // edits turn it on, and a completed save turns it off.
            if (buttonSave.Enabled)
            {
                if (MessageBox.Show(Properties.Resources.DiscardChanges, ApplicationInfo.Title,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)
                    == DialogResult.No)
                {
                    // No is the default button and keeps the form open with its edits intact. Yes
                    // lets the close go ahead and drops the unsaved edits.
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Handles the <see cref="System.Windows.Forms.Form.Load"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="System.EventArgs"/> containing the event data.
        /// </param>
        protected override void OnLoad(EventArgs e)
        {
            // The splash screen stays up through all the page loading below, including the WMI
            // query and the log folder scan, and is hidden at the end of this method.
            SplashScreen.Show();
            base.OnLoad(e);

            // Load application settings and ensure they are convertable.
            digiCentralAuthenticate.Properties.ApplicationSettings.LoadSettings();

            // Update the treeview nodes text to take into account any word wrapping and to select localised resources.
            treeView.Nodes["nodeRoot"].Text = ApplicationInfo.Title;
            // Keeps each row at least 18 pixels high so the 16-pixel node icons fit without
            // clipping.
            treeView.ItemHeight = Math.Max(treeView.ItemHeight, 18);
            treeView.ExpandAll();
            // Selecting the node raises treeView_AfterSelect, which makes the services list the
            // page shown first.
            treeView.SelectedNode = GetTreeNodeByName(treeView.Nodes, "nodeServices");

            // Set the image for each node
            InitialiseImageList();
            // Must run after InitialiseImageList, because each node's image is looked up by a key
            // that exists only once the image list has been filled.
            SetTreeViewNodeImages(treeView.Nodes);

            // Show the Service Information
            ShowServiceInfo();

            // Show the Network Information
            ShowNetworkInfo();

            // Show the Company Cards Information
            ShowCompanyCardsInfo();

            // Show the About information.
            ShowAboutInfo();

            // Show the list of assemblies used by the application.
            ShowAssemblyInfo();

            // Show the Event Log and Logging Information
            ShowEventLogInfo();
            // Every page is filled before SetControlChangedEventHandler runs, so none of these
            // programmatic assignments raises setting_Changed or enables Save.
            ShowLoggingInfo();

            // Add the changed event handler to all controls.
            SetControlChangedEventHandler(this.Controls);

            // Set the Wizard Position
            if (Properties.Settings.Default.Location != new Point(0, 0))
            {
                // Without a stored position the form keeps the location it got from the designer
                // resources.
                this.Location = Properties.Settings.Default.Location;
            }

            // Add a pause to allow the splash screen to be appreciated
            Thread.Sleep(2000);
            // The two-second pause above runs on the UI thread, so the form does not respond to
            // input until the splash screen is hidden here.
            SplashScreen.Hide();
            // Brings the wizard to the foreground once the splash screen has gone.
            Activate();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Paint"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="PaintEventArgs"/> that contains the event data.
        /// </param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The whole clip area is repainted in the control colour before the separator is
            // drawn, which covers stale pieces of a line drawn at an earlier size.
            e.Graphics.FillRectangle(SystemBrushes.Control, e.ClipRectangle);
            // Draws the dark half of an etched separator two pixels above the tree view's bottom
            // edge. It runs from 18 pixels right of the tree view to the Close button's right
            // edge.
            e.Graphics.DrawLine(SystemPens.ControlDark,
                treeView.Left + treeView.Width + 18,
                treeView.Top + treeView.Height - 2,
                buttonClose.Right,
                treeView.Top + treeView.Height - 2);
            // The light line one pixel below the dark one gives the sunken look. Both lines are
            // recomputed on every paint, so they follow the tree view and Close button when the
            // layout changes.
            e.Graphics.DrawLine(SystemPens.ControlLightLight,
                treeView.Left + treeView.Width + 18,
                treeView.Top + treeView.Height - 1,
                buttonClose.Right,
                treeView.Top + treeView.Height - 1);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.Resize"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="EventArgs"/> that contains the event data.
        /// </param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Forces a full repaint so OnPaint redraws the separator at its new position instead
            // of leaving the old line behind.
            this.Invalidate();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Shown"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="EventArgs"/> that contains the event data.
        /// </param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // The list is empty when WMI found no service with the expected name, so there is
            // nothing to offer to start.
            if (listViewServices.Items.Count == 0)
            {
                return;
            }

            // Offer to start the service if it isn't already running.
            Service service = new Service(((ListViewServiceItem)listViewServices.Items[0]).ServiceInstance);
            // Only the first row is checked. ShowServiceInfo queries by exact service name, so the
            // list holds only the instances WMI returned for that name.
            switch (service.Status)
            {
                // A service that is already running, or on its way up, is left alone without
                // prompting.
                case ServiceControllerStatus.Running:
                case ServiceControllerStatus.StartPending:
                    break;
                // Every other state, including stopped, paused and stop pending, leads to the
                // start prompt, where Yes is the default answer.
                default:
                    if (MessageBox.Show(Properties.Resources.StartServicePrompt, ApplicationInfo.Title,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)
                        == DialogResult.Yes)
                    {
                        service.Start();
                        // Rebuilds the list and status label from a fresh WMI query so the page
                        // shows the state after the start request.
                        ShowServiceInfo();
                    }
                    break;
            }
        }

        #region Control event handlers.

        #region Main pages

        /// <summary>
        /// Closes the wizard.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="object"/> that raised this event.
        /// </param>
        /// <param name="e">
        /// A <see cref="EventArgs"/> that contains the event data.
        /// </param>
        private void buttonClose_Click(object sender, EventArgs e)
        {
            // Close raises OnFormClosing, which can ask about unsaved changes and cancel the
            // close.
            this.Close();
        }

        /// <summary>
        /// Saves the service settings
        /// </summary>
        /// <param name="sender">
        /// The <see cref="object"/> that raised this event.
        /// </param>
        /// <param name="e">
        /// A <see cref="EventArgs"/> that contains the event data.
        /// </param>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            // Makes the method a no-op when nothing has changed since the last load or save.
            if (!buttonSave.Enabled)
            {
                return;
            }

            // Save the Network Settings
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.LogSocketInstructionsReceived = checkBoxNetworkInstructionReceived.Checked;
            // The logging checkboxes are copied straight into the shared settings object. Nothing
            // reaches disk until SaveSettings further down.
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.LogSocketDataReceived = checkBoxNetworkDataReceived.Checked;
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.LogSocketInstructionsSent = checkBoxNetworkInstructionSent.Checked;
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.LogSocketDataSent = checkBoxNetworkDataSent.Checked;
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.LogReaderDataReceived = checkBoxSerialDataReceived.Checked;
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.LogReaderDataSent = checkBoxSerialDataSent.Checked;
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.HostName = textBoxHostName.Text;
            // The NumericUpDown limits this value to 1 through 65535, so the cast to int cannot
            // overflow.
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.PortNumber = (int)numericPortNumber.Value;
            // The proxy type follows the checkbox first, then whichever radio button is checked.
            // If the box is checked but neither button is, UseProxy keeps whatever value it
            // already held.
            if (!checkBoxUseProxy.Checked)
            {
                digiCentralAuthenticate.Properties.ApplicationSettings.Default.UseProxy = digiCentral.ProxyOptions.None;
            }
            else if (radioButtonSOCKS4.Checked)
            {
                digiCentralAuthenticate.Properties.ApplicationSettings.Default.UseProxy = digiCentral.ProxyOptions.SOCKS4;
            }
            else if (radioButtonSOCKS5.Checked)
            {
                digiCentralAuthenticate.Properties.ApplicationSettings.Default.UseProxy = digiCentral.ProxyOptions.SOCKS5;
            }
            // Server, port and credentials are stored even when no proxy is used, so they reappear
            // if the proxy is switched back on later.
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.ProxyServer = textBoxProxyServer.Text;
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.ProxyPortNumber = (int)numericProxyPortNumber.Value;
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.ProxyUsername = textBoxProxyUsername.Text;
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.ProxyPassword = textBoxProxyPassword.Text;

            // Save the Company Card details.
            ArrayList usedCardReaders = new ArrayList();
            // The saved company card list is rebuilt from the list view rows, so the row order on
            // screen becomes the saved order.
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.CompanyCardSettings.Clear();
            foreach (ListViewCompanyCardItem item in listViewCompanyCards.Items)
            {
                // Rows with a null or empty CardReader are left out of the saved list. Within this
                // file CardReader is assigned only by toolStripButtonEdit_Click, so a row for a
                // newly connected reader is saved only after an edit, unless the new setting
                // supplies a reader of its own.
                string cardReader = item.CompanyCardSetting.CardReader;
                if (!string.IsNullOrEmpty(cardReader))
                {
                    // usedCardReaders collects each reader name as it is saved. If rows one and
                    // three both name the same reader, the warning appears when row three is
                    // reached.
                    if (usedCardReaders.Contains(cardReader))
                    {
                        MessageBox.Show(
                            string.Format(Properties.Resources.CardReaderAlreadySelected, cardReader),
                            ApplicationInfo.Title,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        // Returning here skips SaveSettings and leaves Save enabled, so nothing is
                        // written to disk and the user can correct the rows and try again.
                        return;
                    }

                    usedCardReaders.Add(cardReader);
                    // The row's CompanyCardSetting object itself is added, not a copy, so the row
                    // and the settings list share one setting from here on.
                    digiCentralAuthenticate.Properties.ApplicationSettings.Default.CompanyCardSettings.Add(item.CompanyCardSetting);
                }
            }

            // Save the settings
            digiCentralAuthenticate.Properties.ApplicationSettings.SaveSettings();

            // Restart the service
            if (MessageBox.Show(Properties.Resources.SettingsChanged, ApplicationInfo.Title,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes
                && listViewServices.Items.Count > 0)
            {
                // The first row is the service instance found by ShowServiceInfo. Save is disabled
                // afterwards whether or not the user chose to restart.
                Service service = new Service(((ListViewServiceItem)listViewServices.Items[0]).ServiceInstance);
                service.Restart();
            }

            // Disable the save button
            buttonSave.Enabled = false;
        }

        /// <summary>
        /// Opens the date's log file when a day is double-clicked.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="object"/> that raised this event.
        /// </param>
        /// <param name="e">
        /// A <see cref="Pabo.Calendar.DayClickEventArgs"/> that contains the event data.
        /// </param>
        private void calendarEventLog_DayDoubleClick(object sender, Pabo.Calendar.DayClickEventArgs e)
        {
            // Get the filename.
            string filePath = Path.Combine(
                digiCentralAuthenticate.Properties.ApplicationSettings.Default.LogFolder,
                DateTime.Parse(e.Date).ToString("yyyy-MM-dd") + ".log");
            // e.Date arrives as text, is parsed in the current culture and is reformatted as
            // yyyy-MM-dd, so day 5 of month 3 maps to a file ending in -03-05.log inside
            // LogFolder. A day without that file does nothing.
            if (File.Exists(filePath))
            {
                // Starting a file path hands it to the Windows shell, which opens it in the
                // program associated with .log files.
                OpenInShell(filePath);
            }
        }

        /// <summary>
        /// Highlight the current date with red.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="object"/> that raised this event.
        /// </param>
        /// <param name="e">
        /// A <see cref="Pabo.Calendar.DayRenderEventArgs"/> that contains the event data.
        /// </param>
        private void calendarEventLog_DayRender(object sender, Pabo.Calendar.DayRenderEventArgs e)
        {
            // Colour current date with red.
            if (e.Date == DateTime.Now.Date)
            {
                // Take over drawing
                e.OwnerDraw = true;

                // Rectangle
                Rectangle rect = new Rectangle(0, 0, e.Width - 1, e.Height - 1);

                // Draw background
                using (SolidBrush backColor = new SolidBrush(calendarEventLog.Month.Colors.BackColor1))
                {
                    // Only today's cell is owner-drawn; every other day is left to the calendar.
                    // The whole cell is first filled with the month's background colour.
                    e.Graphics.FillRectangle(backColor, rect);
                }

                // Draw border
                using (Pen borderColor = new Pen(calendarEventLog.TodayColor))
                {
                    // The rectangle is one pixel smaller than the cell because DrawRectangle
                    // covers its width plus one pixel. This keeps the TodayColor border inside the
                    // cell.
                    e.Graphics.DrawRectangle(borderColor, rect);
                }

                // Highlight color
                using (SolidBrush highlightColor = new SolidBrush(Color.FromArgb(20, Color.Red)))
                {
                    // An alpha of 20 out of 255 lays a faint red tint, roughly 8 percent, over the
                    // white background.
                    e.Graphics.FillRectangle(highlightColor, rect);
                }

                // Text format (aligned center middle)
                StringFormat sfCenter = new StringFormat();
                sfCenter.Alignment = StringAlignment.Center;
                // Centres the day number both horizontally and vertically within the full cell.
                sfCenter.LineAlignment = StringAlignment.Center;

                // Get date info
                Pabo.Calendar.DateItem[] dateItems = calendarEventLog.GetDateInfo(DateTime.Now.Date);

                // Set font & color - also use date info if info exists for the day
                Font dateFont;
                // Today's number keeps the calendar's own marking. It is bold in the DateItem's
                // colour when today has date info, for example a log file marked by
                // ShowEventLogInfo, and otherwise uses the plain day colour. Both cases apply the
                // month's text transparency.
                Brush dateBrush;

                // No date info
                if (dateItems.Length == 0)
                {
                    dateFont = new Font(calendarEventLog.Month.DateFont, FontStyle.Regular);
                    dateBrush = new SolidBrush(Color.FromArgb(calendarEventLog.Month.Transparency.Text,
                        calendarEventLog.Month.Colors.Days.Date));
                }
                // Date info
                else
                {
                    dateFont = new Font(calendarEventLog.Month.DateFont, dateItems[0].BoldedDate ? FontStyle.Bold : FontStyle.Regular);
                    dateBrush = new SolidBrush(Color.FromArgb(calendarEventLog.Month.Transparency.Text, dateItems[0].DateColor));
                }

                // Draw text
                e.Graphics.DrawString(e.Date.Day.ToString(), dateFont, dateBrush, new Rectangle(0, 0, e.Width, e.Height), sfCenter);
                // A new font and brush are created on every render call, so both are disposed as
                // soon as the number has been drawn.
                dateFont.Dispose();
                dateBrush.Dispose();
            }
        }

        /// <summary>
        /// Handles the CardReaderConnected event of the card reader collection.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="object"/> that raised this event.
        /// </param>
        /// <param name="e">
        /// A <see cref="CardReaderConnectionEventArgs"/> that contains the event data.
        /// </param>
        void CardReaders_CardReaderConnected(object sender, CardReaderConnectionEventArgs e)
        {
            // Must call the Invoke method if accessing the form controls from thread other than the one that created them.
            if (this.InvokeRequired)
            {
                // Invoke re-runs this handler on the UI thread and blocks until it finishes. The
                // return stops the original call from touching the list on the wrong thread.
                this.Invoke(new CardReaderConnectionEventHandler(CardReaders_CardReaderConnected), new object[] { sender, e });
                return;
            }

            // Add the card reader to the list view.
            if (!listViewCompanyCards.Items.ContainsKey(e.CardReader.Name))
            {
                // Rows are keyed by reader name, so a reader that is already listed from the saved
                // settings, or from an earlier connect event, is not added a second time.
                listViewCompanyCards.Items.Add(new ListViewCompanyCardItem(e.CardReader));
                // Re-applies the ascending order by row text, which
                // ListViewCompanyCardItem.Refresh sets to the reader name.
                listViewCompanyCards.Sort();
                AutoSizeColumns(listViewCompanyCards.Columns);
            }
        }

        /// <summary>
        /// Handles the CardReaderDisconnected event of the card reader collection.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="object"/> that raised this event.
        /// </param>
        /// <param name="e">
        /// A <see cref="CardReaderConnectionEventArgs"/> that contains the event data.
        /// </param>
        void CardReaders_CardReaderDisconnected(object sender, CardReaderConnectionEventArgs e)
        {
            // Must call the Invoke method if accessing the form controls from thread other than the one that created them.
            if (this.InvokeRequired)
            {
                // Same marshalling as the connect handler, so the removal below always runs on the
                // UI thread.
                this.Invoke(new CardReaderConnectionEventHandler(CardReaders_CardReaderDisconnected), new object[] { sender, e });
                return;
            }

            // If the reader is a saved company card, then don't remove the entry.
            foreach (digiCentralAuthenticate.Properties.CompanyCardSetting item
                in digiCentralAuthenticate.Properties.ApplicationSettings.Default.CompanyCardSettings)
            {
                // Matches against the settings loaded at start-up or last saved, not the rows on
                // screen. A reader with a saved setting keeps its row while unplugged; any other
                // row, including unsaved edits to it, is removed by key.
                if (e.CardReader.Name == item.CardReader)
                {
                    return;
                }
            }

            // Remove the card reader from the list view.
            listViewCompanyCards.Items.RemoveByKey(e.CardReader.Name);
        }

        /// <summary>
        /// Each network data checkbox depends on its instruction checkbox. Data logging can be
        /// chosen only while the matching instruction logging is on, and turning instructions off
        /// also clears the data option. Only the two instruction boxes are wired to this handler.
        /// </summary>
        private void checkBoxLoggingOptions_CheckedChanged(object sender, EventArgs e)
        {
            if (sender.Equals(checkBoxNetworkInstructionReceived))
            {
                checkBoxNetworkDataReceived.Enabled = checkBoxNetworkInstructionReceived.Checked;
                if (!checkBoxNetworkDataReceived.Enabled)
                {
                    // Clearing the box also raises setting_Changed for it once that handler has
                    // been attached, so the change counts as an unsaved edit.
                    checkBoxNetworkDataReceived.Checked = false;
                }
            }
            else if (sender.Equals(checkBoxNetworkInstructionSent))
            {
                checkBoxNetworkDataSent.Enabled = checkBoxNetworkInstructionSent.Checked;
                if (!checkBoxNetworkDataSent.Enabled)
                {
                    checkBoxNetworkDataSent.Checked = false;
                }
            }
        }

        /// <summary>
        /// Turning the proxy on enables its fields and selects SOCKS4 as the default type. Turning
        /// it off disables the fields and clears both types.
        /// </summary>
        private void checkBoxUseProxy_CheckedChanged(object sender, EventArgs e)
        {
            textBoxProxyServer.Enabled = checkBoxUseProxy.Checked;
            numericProxyPortNumber.Enabled = checkBoxUseProxy.Checked;
            radioButtonSOCKS4.Enabled = checkBoxUseProxy.Checked;
            // Checking SOCKS4 raises radioButtonSOCKS_CheckChanged, which enables the username box
            // to match.
            radioButtonSOCKS4.Checked = checkBoxUseProxy.Checked;
            radioButtonSOCKS5.Enabled = checkBoxUseProxy.Checked;
            if (!checkBoxUseProxy.Checked)
            {
                // Clearing both radio buttons makes radioButtonSOCKS_CheckChanged disable the
                // username and password boxes as well.
                radioButtonSOCKS4.Checked = false;
                radioButtonSOCKS5.Checked = false;
            }
        }

        /// <summary>
        /// Handles the <see cref="ContextMenuStrip.Items"/> <see cref="ToolStripItem.Click"/> 
        /// events of the <see cref="ContextMenuStrip"/>.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="object"/> that raised this event.
        /// </param>
        /// <param name="e">
        /// An <see cref="EventArgs"/> that contains the event data.
        /// </param>
        private void contextMenuServices_Click(object sender, EventArgs e)
        {
            // Start, Stop and Properties all share this handler and are told apart by sender.
            // Nothing happens without a selected row.
            if (listViewServices.SelectedItems.Count == 0)
            {
                return;
            }

            ListViewServiceItem item = (ListViewServiceItem)listViewServices.SelectedItems[0];
            if (sender.Equals(toolStripMenuItemStart))
            {
                Service service = new Service(item.ServiceInstance);
                service.Start();
            }
            else if (sender.Equals(toolStripMenuItemStop))
            {
                Service service = new Service(item.ServiceInstance);
                service.Stop();
            }
            else if (sender.Equals(toolStripMenuItemProperties))
            {
                // Properties reuses the double-click handler, which reads only the current
                // selection and not its arguments.
                listViewServices.Invoke(new EventHandler(listViewServices_DoubleClick));
            }

            // The list is rebuilt from a fresh WMI query, so the State column and Started flag
            // reflect the start or stop request.
            ShowServiceInfo();
            item.Selected = true;
        }

        /// <summary>
        /// Handles the <see cref="ContextMenuStrip"/> <see cref="ContextMenuStrip.Opening"/> event.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="object"/> that raised this event.
        /// </param>
        /// <param name="e">
        /// A <see cref="EventArgs"/> that contains the event data.
        /// </param>
        private void contextMenuServices_Opening(object sender, CancelEventArgs e)
        {
            if (listViewServices.SelectedItems.Count == 0)
            {
                // Cancelling the Opening event stops the menu from appearing at all when no
                // service row is selected.
                e.Cancel = true;
                return;
            }

            ListViewServiceItem item = (ListViewServiceItem)listViewServices.SelectedItems[0];
            // Start and Stop are enabled from the Started flag captured when the row was built,
            // not from a live query, which is why the list is rebuilt after each action.
            toolStripMenuItemStart.Enabled = !item.Started;
            toolStripMenuItemStop.Enabled = item.Started;
        }

        private void linkLabelLogFolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // LinkData holds the full log folder path added in ShowEventLogInfo, not the shortened
            // text on screen. Starting a folder path opens it in the Windows shell.
            OpenInShell((string)e.Link.LinkData);
        }

        /// <summary>
        /// Starts a file or folder path as the Windows shell does; Mono's Process.Start does not hand
        /// a path on, so xdg-open opens it there.
        /// </summary>
        private static void OpenInShell(string path)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                System.Diagnostics.Process.Start("xdg-open", "\"" + path + "\"");
            else
                System.Diagnostics.Process.Start(path);
        }

        /// <summary>
        /// Edits the company card when the user double-clicks its row in the list view.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="object"/> that raised this event.
        /// </param>
        /// <param name="e">
        /// A <see cref="MouseEventArgs"/> that contains the event data.
        /// </param>
        private void listViewCompanyCards_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Only a left double-click that lands on a row opens the editor. Double-clicking the
            // empty space below the rows does nothing.
            if (e.Button == MouseButtons.Left && listViewCompanyCards.GetItemAt(e.X, e.Y) != null)
            {
                // On the UI thread Invoke runs the edit handler straight away. That handler
                // ignores its sender and edits the selected row.
                this.Invoke(new EventHandler(toolStripButtonEdit_Click), toolStripButtonEdit, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets the <see cref="ToolStripButton.Enabled"/> property of the <see cref="ToolStrip"/> buttons.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="object"/> that raised this event.
        /// </param>
        /// <param name="e">
        /// An <see cref="EventArgs"/> that contains the event data.
        /// </param>
        private void listViewCompanyCards_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Edit, Delete and Flash LED all act on the single selected row (MultiSelect is off),
            // so they are enabled exactly while a row is selected.
            toolStripButtonDelete.Enabled = listViewCompanyCards.SelectedItems.Count != 0;
            toolStripButtonEdit.Enabled = listViewCompanyCards.SelectedItems.Count != 0;
            toolStripButtonFlashLED.Enabled = listViewCompanyCards.SelectedItems.Count != 0;
        }

        /// <summary>
        /// Shows the service properties when the user double-clicks the Service row in the list view.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="object"/> that raised this event.
        /// </param>
        /// <param name="e">
        /// A <see cref="EventArgs"/> that contains the event data.
        /// </param>
        private void listViewServices_DoubleClick(object sender, EventArgs e)
        {
            if (listViewServices.SelectedItems.Count == 0)
            {
                return;
            }

            ListViewServiceItem item = (ListViewServiceItem)listViewServices.SelectedItems[0];
            Service service = new Service(item.ServiceInstance);
            // The dialog is modal. The list is rebuilt after it closes so it shows the service's
            // current state, and the old item is marked selected again.
            service.ShowDialog();
            ShowServiceInfo();
            item.Selected = true;
        }

        /// <summary>
        /// Handles the CheckedChanged event of the radioButtonSOCKS4 and radioButtonSOCKS5 controls.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="object"/> that raised this event.
        /// </param>
        /// <param name="e">
        /// An <see cref="EventArgs"/> that contains the event data.
        /// </param>
        private void radioButtonSOCKS_CheckChanged(object sender, EventArgs e)
        {
            // The username applies to both SOCKS versions, the password only to SOCKS5. SOCKS4
            // carries a user ID but has no password field.
            textBoxProxyUsername.Enabled = (radioButtonSOCKS4.Checked | radioButtonSOCKS5.Checked);
            textBoxProxyPassword.Enabled = radioButtonSOCKS5.Checked;
        }

        /// <summary>
        /// Enables the Save button if a setting has been modified.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="object"/> that raised this event.
        /// </param>
        /// <param name="e">
        /// An <see cref="EventArgs"/> that contains the event data.
        /// </param>
        private void setting_Changed(object sender, EventArgs e)
        {
            // SetControlChangedEventHandler attaches this to the childless edit controls, so any
            // change made through them marks the settings as unsaved.
            buttonSave.Enabled = true;
        }

        /// <summary>
        /// Handles the <see cref="ToolStripButton.Click"/> event of the <see cref="ToolStripButton"/> control.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="object"/> that raised this event.
        /// </param>
        /// <param name="e">
        /// An <see cref="EventArgs"/> that contains the event data.
        /// </param>
        private void toolStripButtonEdit_Click(object sender, EventArgs e)
        {
            if (listViewCompanyCards.SelectedItems.Count == 0)
            {
                return;
            }

            ListViewCompanyCardItem item = (ListViewCompanyCardItem)listViewCompanyCards.SelectedItems[0];
            // The dialog receives the row's own CompanyCardSetting object. The row is refreshed
            // and Save enabled only when the dialog returns OK.
            Settings settings = new Settings(item.CompanyCardSetting);
            if (settings.ShowDialog() == DialogResult.OK)
            {
                // Ties the setting to this row's reader name, which the save loop requires before
                // it keeps a row. This is the only place in this file that assigns CardReader.
                item.CompanyCardSetting.CardReader = item.Name;
                item.Refresh();
                // Column widths are recomputed because the edited values may be longer or shorter
                // than before.
                AutoSizeColumns(listViewCompanyCards.Columns);
                buttonSave.Enabled = true;
            }
        }

        /// <summary>
        /// Handles the <see cref="ToolStripButton.Click"/> event of the <see cref="ToolStripButton"/> control.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="object"/> that raised this event.
        /// </param>
        /// <param name="e">
        /// An <see cref="EventArgs"/> that contains the event data.
        /// </param>
        private void toolStripButtonDelete_Click(object sender, EventArgs e)
        {
            if (listViewCompanyCards.SelectedItems.Count == 0)
            {
                return;
            }

            ListViewCompanyCardItem item = (ListViewCompanyCardItem)listViewCompanyCards.SelectedItems[0];
            // No is the default answer, so pressing Enter keeps the current setting.
            if (MessageBox.Show(Properties.Resources.DeletePrompt, this.Text,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // Give the reader back its default values.
                item.CompanyCardSetting = new digiCentralAuthenticate.Properties.CompanyCardSetting();
                // The row keeps its Name, so the reader stays listed with its columns rebuilt from
                // the fresh setting. That fresh setting is what the save loop later examines.
                item.Refresh();

                // Enable Save
                buttonSave.Enabled = true;
            }
        }

        private void toolStripButtonFlashLED_Click(object sender, EventArgs e)
        {
            if (listViewCompanyCards.SelectedItems.Count == 0)
            {
                return;
            }

            ListViewCompanyCardItem item = (ListViewCompanyCardItem)listViewCompanyCards.SelectedItems[0];
            try
            {
                // The reader is found by the row's name in the live reader collection. Any
                // exception from the lookup or the flash is shown through ExceptionHelper, and the
                // form stays open.
                DeviceManager.CardReaders.FindReader(item.Name).LEDFlash(LEDColor.Green, 200, 5);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowException(ex);
            }
        }

        /// <summary>
        /// Handles the <see cref="ToolStripButton.Click"/> event of the <see cref="ToolStripButton"/> control.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="object"/> that raised this event.
        /// </param>
        /// <param name="e">
        /// An <see cref="EventArgs"/> that contains the event data.
        /// </param>
        private void toolStripButtonMoveUp_Click(object sender, EventArgs e)
        {
            if (listViewCompanyCards.SelectedItems.Count == 0)
            {
                return;
            }

            ListViewCompanyCardItem item = (ListViewCompanyCardItem)listViewCompanyCards.SelectedItems[0];
            int index = item.Index - 1;
            if (index < 0)
            {
                return; // the first row stays first
            }
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.CompanyCardSettings.Remove(item.CompanyCardSetting);
            listViewCompanyCards.Items.Remove(item);
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.CompanyCardSettings.Insert(Math.Min(index, digiCentralAuthenticate.Properties.ApplicationSettings.Default.CompanyCardSettings.Count), item.CompanyCardSetting);
            // The row itself goes back, keeping the reader name of a row not yet edited.
            listViewCompanyCards.Items.Insert(index, item).Selected = true;
            buttonSave.Enabled = true;
        }

        /// <summary>
        /// Handles the <see cref="ToolStripButton.Click"/> event of the <see cref="ToolStripButton"/> control.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="object"/> that raised this event.
        /// </param>
        /// <param name="e">
        /// An <see cref="EventArgs"/> that contains the event data.
        /// </param>
        private void toolStripButtonMoveDown_Click(object sender, EventArgs e)
        {
            if (listViewCompanyCards.SelectedItems.Count == 0)
            {
                return;
            }

            ListViewCompanyCardItem item = (ListViewCompanyCardItem)listViewCompanyCards.SelectedItems[0];
            int index = item.Index + 1;
            if (index >= listViewCompanyCards.Items.Count)
            {
                return; // the last row stays last
            }
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.CompanyCardSettings.Remove(item.CompanyCardSetting);
            listViewCompanyCards.Items.Remove(item);
            digiCentralAuthenticate.Properties.ApplicationSettings.Default.CompanyCardSettings.Insert(Math.Min(index, digiCentralAuthenticate.Properties.ApplicationSettings.Default.CompanyCardSettings.Count), item.CompanyCardSetting);
            // The row itself goes back, keeping the reader name of a row not yet edited.
            listViewCompanyCards.Items.Insert(index, item).Selected = true;
            buttonSave.Enabled = true;
        }

        #endregion

        #region Property pages

        /// <summary>
        /// Changes the visibility of the groups depending on which node in
        /// the tree view has been selected.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="object"/> that raised this event.
        /// </param>
        /// <param name="e">
        /// A <see cref="TreeViewEventArgs"/> that contains the event data.
        /// </param>
        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Every page is hidden before the selected one is shown, so exactly one page is
            // visible at a time.
            listViewServices.Visible = false;
            tableLayoutdigiCentral.Visible = false;
            tableLayoutCompanyCards.Visible = false;
            tableLayoutAbout.Visible = false;
            listViewAssembly.Visible = false;
            tableLayoutEventLog.Visible = false;
            tableLayoutLogging.Visible = false;

            // The root node shares the services page, and the event log and diagnostics nodes
            // share the calendar page.
            switch (treeView.SelectedNode.Name)
            {
                case "nodeRoot":
                case "nodeServices":
                    listViewServices.Visible = true;
                    break;
                case "nodeNetwork":
                    tableLayoutdigiCentral.Visible = true;
                    break;
                case "nodeCompanyCards":
                    this.tableLayoutCompanyCards.Visible = true;
                    break;
                case "nodeSoftware":
                    tableLayoutAbout.Visible = true;
                    break;
                case "nodeAssemblies":
                    listViewAssembly.Visible = true;
                    break;
                case "nodeEventLog":
                case "nodeDiagnostics":
                    tableLayoutEventLog.Visible = true;
                    // The calendar is refreshed each time its page is shown, so it picks up log
                    // files written since the page was last shown.
                    RefreshEventLogInfo();
                    break;
                case "nodeLogging":
                    tableLayoutLogging.Visible = true;
                    break;
                default:
                    // Any node name not listed here throws, so a node added to the tree needs its
                    // own case.
                    throw new NotImplementedException(this.treeView.SelectedNode.Name);
            }
        }

        #endregion

        #endregion Control event handlers.

        /// <summary>
        /// Autosizes the <see cref="ListView.ColumnHeaderCollection"/>
        /// </summary>
        /// <param name="columns">
        /// The <see cref="ListView.ColumnHeaderCollection"/> to autosize. 
        /// </param>
        private void AutoSizeColumns(ListView.ColumnHeaderCollection columns)
        {
            foreach (ColumnHeader columnheader in columns)
            {
                // Width -1 sizes the column to its longest item and -2 to its header, or, for the
                // last column, to the remaining width. Keeping the larger stops either from being
                // cut off: a header of 80 and a widest item of 120 give 120.
                columnheader.Width = -1;
                int itemWidth = columnheader.Width;
                columnheader.Width = -2;
                int headerWidth = columnheader.Width;
                columnheader.Width = Math.Max(itemWidth, headerWidth);
            }
        }

        /// <summary>
        /// Initialises an <see cref="ImageList"/> for use by the tree view and list views.
        /// </summary>
        private void InitialiseImageList()
        {
            // Each icon is requested at 16 by 16, so the closest size stored in the multi-size
            // icon resource is used.
            Icon icon = new Icon(Properties.Resources.App, new Size(16, 16));
            // These keys are the tree node names with "node" removed, as derived by
            // SetTreeViewNodeImages. Play and Stop are used by ListViewServiceItem instead.
            this.imageList.Images.Add("Root", icon);
            icon = new Icon(Properties.Resources.services, new Size(16, 16));
            this.imageList.Images.Add("Services", icon);
            icon = new Icon(Properties.Resources.network, new Size(16, 16));
            this.imageList.Images.Add("Network", icon);
            icon = new Icon(Properties.Resources.cardreader, new Size(16, 16));
            this.imageList.Images.Add("CompanyCards", icon);
            icon = new Icon(Properties.Resources.valnenix, new Size(16, 16));
            this.imageList.Images.Add("Software", icon);
            icon = new Icon(Properties.Resources.assembly, new Size(16, 16));
            this.imageList.Images.Add("Assemblies", icon);
            // Diagnostics adds a bitmap resource directly rather than an icon.
            this.imageList.Images.Add("Diagnostics", Properties.Resources.wrench);
            icon = new Icon(Properties.Resources.eventlog, new Size(16, 16));
            this.imageList.Images.Add("EventLog", icon);
            this.imageList.Images.Add("Play", Properties.Resources.PlayHS);
            this.imageList.Images.Add("Stop", Properties.Resources.StopHS);
        }

        /// <summary>
        /// Searches an <see cref="TreeNodeCollection"/> for a 
        /// <see cref="TreeNode"/> matching the Name property.
        /// </summary>
        /// <param name="nodes">
        /// The collection of nodes to search.
        /// </param>
        /// <param name="name">
        /// The name of the node to find.
        /// </param>
        /// <returns>
        /// Returns the <see cref="TreeNode"/> that was found, otherwise <b>Null</b>.
        /// </returns>
        private TreeNode GetTreeNodeByName(TreeNodeCollection nodes, string name)
        {
            // Searches depth-first in tree order. A node is tested before its children, so the
            // first match wins.
            foreach (TreeNode treeNode in nodes)
            {
                if (treeNode.Name == name)
                {
                    return treeNode;
                }
                else if (treeNode.Nodes.Count > 0)
                {
                    TreeNode node = GetTreeNodeByName(treeNode.Nodes, name);
                    if (node != null)
                    {
                        return node;
                    }
                }
            }
            // Reached only when no node at any depth carries the name.
            return null;
        }

        /// <summary>
        /// Sets the image key of all TreeNodes in the collection from the node name.
        /// </summary>
        /// <param name="nodes">
        /// The <see cref="TreeNodeCollection"/> of nodes whose images are to be set.
        /// </param>
        private void SetTreeViewNodeImages(TreeNodeCollection nodes)
        {
            foreach (TreeNode treeNode in nodes)
            {
                // Replace strips every occurrence of "node", so nodeCompanyCards becomes
                // CompanyCards, the key added in InitialiseImageList.
                treeNode.ImageKey = treeNode.Name.Replace("node", "");
                // Using the same key for the selected state keeps the icon unchanged when the node
                // is selected.
                treeNode.SelectedImageKey = treeNode.ImageKey;
                if (treeNode.Nodes.Count > 0)
                {
                    SetTreeViewNodeImages(treeNode.Nodes);
                }
            }
        }

        /// <summary>
        /// Re-checks every day from the date of the last entry in the calendar's date list up to
        /// today. Log files created since the page was filled get marked without rescanning the
        /// whole folder.
        /// </summary>
        private void RefreshEventLogInfo()
        {
            string logFolder = digiCentralAuthenticate.Properties.ApplicationSettings.Default.LogFolder;
            DateTime minDate = DateTime.Now.Date;
            if (calendarEventLog.Dates.Count > 0)
            {
                // With no entries yet, the scan starts and ends at today.
                minDate = calendarEventLog.Dates[calendarEventLog.Dates.Count - 1].Date;
            }
            // minDate is a midnight value, so the loop includes today. If the last entry is three
            // days back, four days are checked.
            while (minDate <= DateTime.Now)
            {
                // Each day's info is removed before it is re-added, so the calendar keeps at most
                // one DateItem per day.
                calendarEventLog.RemoveDateInfo(minDate);
                if (File.Exists(Path.Combine(logFolder, minDate.ToString("yyyy-MM-dd") + ".log")))
                {
                    calendarEventLog.AddDateInfo(new Pabo.Calendar.DateItem
                    {
                        Date = minDate,
                        BoldedDate = true,
                        DateColor = Color.Blue
                    });
                }
                minDate = minDate.AddDays(1);
            }
        }

        /// <summary>
        /// Set an event handler for the change events of all
        /// <see cref="Control">Controls</see> in the specified <see cref="Control.ControlCollection"/>.
        /// </summary>
        /// <param name="cc">
        /// The <see cref="Control.ControlCollection"/> to receive the handler.
        /// </param>
        private void SetControlChangedEventHandler(Control.ControlCollection cc)
        {
            // The recursion goes into any control with children before the type tests run. Only
            // controls with no children are matched by type and get setting_Changed attached.
            foreach (Control control in cc)
            {
                if (control.Controls.Count > 0)
                {
                    SetControlChangedEventHandler(control.Controls);
                }
                else if (control is TextBox)
                {
                    (control as TextBox).TextChanged += new EventHandler(setting_Changed);
                }
                else if (control is ComboBox)
                {
                    (control as ComboBox).SelectionChangeCommitted += new EventHandler(setting_Changed);
                }
                else if (control is NumericUpDown)
                {
                    (control as NumericUpDown).ValueChanged += new EventHandler(setting_Changed);
                }
                else if (control is CheckBox)
                {
                    (control as CheckBox).CheckedChanged += new EventHandler(setting_Changed);
                }
                else if (control is RadioButton)
                {
                    (control as RadioButton).CheckedChanged += new EventHandler(setting_Changed);
                }

            }
        }

        /// <summary>
        /// Shows the product name, version, copyright and resource language.
        /// </summary>
        private void ShowAboutInfo()
        {
            LabelProductName.Text = ApplicationInfo.CompanyName + " " + ApplicationInfo.Title;
            // LabelVersion and LabelResourceLanguage start out holding format strings from the
            // resources. Formatting replaces the placeholders with version numbers and the
            // language name, so this method is meant to run only once.
            LabelVersion.Text = string.Format(LabelVersion.Text,
                ApplicationInfo.Version.Major,
                ApplicationInfo.Version.Minor,
                ApplicationInfo.Version.Build,
                ApplicationInfo.Version.Revision);
            LabelCopyright.Text = ApplicationInfo.Copyright;
            LabelResourceLanguage.Text = string.Format(LabelResourceLanguage.Text, Properties.Resources.Language);
        }

        /// <summary>
        /// Shows the list of assemblies used by the application.
        /// </summary>
        private void ShowAssemblyInfo()
        {
            // The list is cleared before BeginUpdate. EndUpdate sits in finally, so drawing
            // resumes even if listing the assemblies throws.
            listViewAssembly.Items.Clear();
            listViewAssembly.BeginUpdate();
            try
            {
                foreach (AssemblyInfo assemblyInfo in AssemblyList.GetUsedAssemblyList(Assembly.GetExecutingAssembly()))
                {
                    listViewAssembly.Items.Add(assemblyInfo.Name).SubItems.AddRange(new string[] { assemblyInfo.Version, assemblyInfo.Location });
                }
                // Assigning a sorter sorts the list straight away, placing the service and company
                // assemblies ahead of the rest.
                listViewAssembly.ListViewItemSorter = new AssemblyListComparer();
                AutoSizeColumns(listViewAssembly.Columns);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowException(ex);
            }
            finally
            {
                listViewAssembly.EndUpdate();
            }
        }

        /// <summary>
        /// Shows the saved company cards and the connected card readers.
        /// </summary>
        private void ShowCompanyCardsInfo()
        {
            listViewCompanyCards.Items.Clear();
            // Ascending sorting orders the rows by text, which Refresh sets to the reader name.
            listViewCompanyCards.Sorting = SortOrder.Ascending;
            try
            {
                listViewCompanyCards.BeginUpdate();

                // Keep the list up to date as card readers come and go.
                DeviceManager.CardReaders.CardReaderConnected += new CardReaderConnectionEventHandler(CardReaders_CardReaderConnected);
                // The handlers are attached before the existing readers are listed, so a reader
                // that connects meanwhile is still caught; ContainsKey stops duplicates. OnLoad
                // calls this method once, and a second call would attach the handlers again.
                DeviceManager.CardReaders.CardReaderDisconnected += new CardReaderConnectionEventHandler(CardReaders_CardReaderDisconnected);

                // Add the saved company cards.
                foreach (digiCentralAuthenticate.Properties.CompanyCardSetting setting
                    in digiCentralAuthenticate.Properties.ApplicationSettings.Default.CompanyCardSettings)
                {
                    // Saved settings are added first, so a connected reader that has a saved
                    // setting keeps that row instead of getting a blank one.
                    listViewCompanyCards.Items.Add(new ListViewCompanyCardItem(setting));
                }

                // Add the card readers that are already connected.
                foreach (CardReader reader in DeviceManager.CardReaders)
                {
                    // On the UI thread Invoke runs the handler synchronously. The null sender is
                    // harmless because the handler never reads it.
                    this.Invoke(new CardReaderConnectionEventHandler(CardReaders_CardReaderConnected),
                        new object[] { null, new CardReaderConnectionEventArgs(reader) });
                }

                listViewCompanyCards.Sort();
                AutoSizeColumns(listViewCompanyCards.Columns);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowException(ex);
            }
            finally
            {
                listViewCompanyCards.EndUpdate();
            }
        }

        /// <summary>
        /// Shows the log folder and marks the days that have a log file in the calendar.
        /// </summary>
        private void ShowEventLogInfo()
        {
            string logFolder = digiCentralAuthenticate.Properties.ApplicationSettings.Default.LogFolder;
            // Creates the folder if it is missing, so the GetFiles scan below has a folder to
            // read.
            if (!Directory.Exists(logFolder))
            {
                Directory.CreateDirectory(logFolder);
            }

            // The path shown is shortened with a middle ellipsis to fit the label's width minus 20
            // pixels. The link data added next keeps the full path for
            // linkLabelLogFolder_LinkClicked.
            linkLabelLogFolder.Text = StringHelper.CompactString(logFolder, linkLabelLogFolder.Width - 20, linkLabelLogFolder.Font, TextFormatFlags.PathEllipsis);
            linkLabelLogFolder.Links.Add(0, logFolder.Length, logFolder);

            // Opens the calendar on the current month instead of the month set in the designer.
            calendarEventLog.ActiveMonth.Year = DateTime.Now.Year;
            calendarEventLog.ActiveMonth.Month = DateTime.Now.Month;

            // Both bounds start at today, so today stays within the calendar range even when the
            // folder holds no log files.
            DateTime minDate = DateTime.Now.Date;
            DateTime maxDate = DateTime.Now.Date;
            foreach (string file in Directory.GetFiles(logFolder))
            {
                try
                {
                    // The file name without its extension is parsed as a date in the current
                    // culture. A name that does not parse throws and is skipped by the empty catch
                    // below.
                    DateTime date = DateTime.Parse(Path.GetFileNameWithoutExtension(file));
                    if (date < minDate)
                    {
                        minDate = date;
                    }
                    if (date > maxDate)
                    {
                        maxDate = date;
                    }
                    calendarEventLog.AddDateInfo(new Pabo.Calendar.DateItem
                    {
                        Date = date,
                        BoldedDate = true,
                        DateColor = Color.Blue
                    });
                }
                catch
                {
                    // Ignore files whose names are not dates.
                }
            }

            // Use the standard font family in the calendar.
            FontFamily fontFamily = linkLabelLogFolder.Font.FontFamily;
            // Swaps in the link label's font family while keeping each font's size and unit, so
            // the calendar no longer uses the fixed designer font.
            calendarEventLog.Header.Font = new Font(fontFamily, calendarEventLog.Header.Font.Size, FontStyle.Bold, calendarEventLog.Header.Font.Unit);
            calendarEventLog.Weekdays.Font = new Font(fontFamily, calendarEventLog.Weekdays.Font.Size, FontStyle.Regular, calendarEventLog.Weekdays.Font.Unit);
            calendarEventLog.Month.DateFont = new Font(fontFamily, calendarEventLog.Month.DateFont.Size, FontStyle.Regular, calendarEventLog.Month.DateFont.Unit);

            // The bounds are set only after every file is known, so navigation runs from the
            // oldest log file to the newest one or today, whichever is later.
            calendarEventLog.MinDate = minDate;
            calendarEventLog.MaxDate = maxDate;
        }

        /// <summary>
        /// Shows the logging options.
        /// </summary>
        private void ShowLoggingInfo()
        {
            // Each instruction box is set before its data box, so
            // checkBoxLoggingOptions_CheckedChanged has already updated the data box's Enabled
            // state when its own value arrives.
            checkBoxNetworkInstructionReceived.Checked = digiCentralAuthenticate.Properties.ApplicationSettings.Default.LogSocketInstructionsReceived;
            checkBoxNetworkDataReceived.Checked = digiCentralAuthenticate.Properties.ApplicationSettings.Default.LogSocketDataReceived;
            checkBoxNetworkInstructionSent.Checked = digiCentralAuthenticate.Properties.ApplicationSettings.Default.LogSocketInstructionsSent;
            checkBoxNetworkDataSent.Checked = digiCentralAuthenticate.Properties.ApplicationSettings.Default.LogSocketDataSent;
            checkBoxSerialDataReceived.Checked = digiCentralAuthenticate.Properties.ApplicationSettings.Default.LogReaderDataReceived;
            checkBoxSerialDataSent.Checked = digiCentralAuthenticate.Properties.ApplicationSettings.Default.LogReaderDataSent;
        }

        /// <summary>
        /// Shows the server and proxy settings.
        /// </summary>
        private void ShowNetworkInfo()
        {
            textBoxHostName.Text = digiCentralAuthenticate.Properties.ApplicationSettings.Default.HostName;
            // A stored port outside 1 through 65535 makes NumericUpDown throw
            // ArgumentOutOfRangeException, because the designer sets those limits on the control.
            numericPortNumber.Value = digiCentralAuthenticate.Properties.ApplicationSettings.Default.PortNumber;
            // Setting the checkbox can run checkBoxUseProxy_CheckedChanged, which checks SOCKS4.
            // The two radio assignments below then restore the saved type.
            checkBoxUseProxy.Checked = digiCentralAuthenticate.Properties.ApplicationSettings.Default.UseProxy != digiCentral.ProxyOptions.None;
            textBoxProxyServer.Text = digiCentralAuthenticate.Properties.ApplicationSettings.Default.ProxyServer;
            // The same 1 through 65535 limit applies to the stored proxy port.
            numericProxyPortNumber.Value = digiCentralAuthenticate.Properties.ApplicationSettings.Default.ProxyPortNumber;
            radioButtonSOCKS4.Checked = digiCentralAuthenticate.Properties.ApplicationSettings.Default.UseProxy == digiCentral.ProxyOptions.SOCKS4;
            radioButtonSOCKS5.Checked = digiCentralAuthenticate.Properties.ApplicationSettings.Default.UseProxy == digiCentral.ProxyOptions.SOCKS5;
            textBoxProxyUsername.Text = digiCentralAuthenticate.Properties.ApplicationSettings.Default.ProxyUsername;
            textBoxProxyPassword.Text = digiCentralAuthenticate.Properties.ApplicationSettings.Default.ProxyPassword;
        }

        /// <summary>
        /// Shows the state of the service.
        /// </summary>
        private void ShowServiceInfo()
        {
            listViewServices.Items.Clear();
            // A service object is created only to read its ServiceName for the query.
            string serviceName = new digiCentralAuthenticate.Service().ServiceName;
            // Backslashes and single quotes in the name are escaped so it fits inside the quoted
            // WQL string literal.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2",
                "SELECT * FROM Win32_Service WHERE Name = '" + serviceName.Replace("\\", "\\\\").Replace("'", "\\'") + "'");
            // Each matching instance adds a row and rewrites the status label. With no match the
            // list stays empty and the label keeps its previous text.
            foreach (ManagementObject mo in searcher.Get())
            {
                listViewServices.Items.Add(new ListViewServiceItem(mo));
                labelServiceStatus.Text = string.Format(Properties.Resources.ServiceStatus, mo["DisplayName"], mo["State"]);
            }
            AutoSizeColumns(listViewServices.Columns);
        }

        #endregion

        /// <summary>
        /// Orders assemblies whose names start with the service name or the company name ahead of
        /// all others, then alphabetically within each group.
        /// </summary>
        private class AssemblyListComparer : IComparer
        {
            #region IComparer Members

            /// <summary>
            /// Compares two <see cref="ListViewItem"/> by their text, placing the assemblies
            /// of the service and of the company before all others.
            /// </summary>
            /// <param name="x">First <see cref="ListViewItem"/> to compare.</param>
            /// <param name="y">Second <see cref="ListViewItem"/> to compare.</param>
            /// <returns>
            /// Less than zero if <paramref name="x"/> comes first, zero if they are equal,
            /// greater than zero if <paramref name="y"/> comes first.
            /// </returns>
            public int Compare(object x, object y)
            {
                string a = ((ListViewItem)x).Text;
                string b = ((ListViewItem)y).Text;
                // A new service object is created on each comparison only to read its name.
                bool aIsCompanyAssembly = a.StartsWith(new digiCentralAuthenticate.Service().ServiceName) ||
                    a.StartsWith(ApplicationInfo.CompanyName);
                bool bIsCompanyAssembly = b.StartsWith(new digiCentralAuthenticate.Service().ServiceName) ||
                    b.StartsWith(ApplicationInfo.CompanyName);
                // Items in the same group compare with culture-aware string.Compare. Otherwise the
                // company or service assembly always comes first: against a System assembly it
                // returns -1 whatever the letters.
                if (aIsCompanyAssembly == bIsCompanyAssembly)
                {
                    return string.Compare(a, b);
                }
                else if (aIsCompanyAssembly)
                {
                    return -1;
                }

                return 1;
            }

            #endregion
        }

        /// <summary>
        /// One row per Win32_Service instance, with columns for display name, state, start mode and
        /// the account it runs as. Started and the icon are fixed when the row is built, so
        /// ShowServiceInfo rebuilds the rows to show any change.
        /// </summary>
        private class ListViewServiceItem : ListViewItem
        {
            public ManagementObject ServiceInstance { get; set; }
            public bool Started { get; set; }

            public ListViewServiceItem(ManagementObject mo)
            {
                ServiceInstance = mo;
                // The WMI Started property is unboxed straight to bool.
                Started = (bool)mo["Started"];
                Text = (string)mo["DisplayName"];
                SubItems.AddRange(new string[] { (string)mo["State"], (string)mo["StartMode"], (string)mo["StartName"] });
                // Play and Stop are the keys added by InitialiseImageList.
                this.ImageKey = Started ? "Play" : "Stop";
            }
        }

        /// <summary>
        /// One row per card reader. Name is the key used by ContainsKey and RemoveByKey in the
        /// reader handlers, and Text mirrors it.
        /// </summary>
        private class ListViewCompanyCardItem : ListViewItem
        {
            public digiCentralAuthenticate.Properties.CompanyCardSetting CompanyCardSetting { get; set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="ListViewCompanyCardItem"/> class
            /// using the specified <see cref="CompanyCardSetting"/>.
            /// </summary>
            /// <param name="setting">
            /// The <see cref="CompanyCardSetting"/> object to initialize the <see cref="ListViewCompanyCardItem"/> from.
            /// </param>
            public ListViewCompanyCardItem(digiCentralAuthenticate.Properties.CompanyCardSetting setting)
            {
                // A saved setting's CardReader becomes the row key.
                Name = setting.CardReader;
                this.CompanyCardSetting = setting;
                Refresh();
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="ListViewCompanyCardItem"/> class
            /// using the specified <see cref="CardReader"/>.
            /// </summary>
            /// <param name="reader">
            /// The <see cref="CardReader"/> object to initialize the <see cref="ListViewCompanyCardItem"/> from.
            /// </param>
            public ListViewCompanyCardItem(CardReader reader)
            {
                // A connected reader gets a fresh setting. Its name is copied into the setting
                // only when the row is edited.
                Name = reader.Name;
                this.CompanyCardSetting = new digiCentralAuthenticate.Properties.CompanyCardSetting();
                Refresh();
            }

            public void Refresh()
            {
                // Keeps the first subitem, which is the item text, and removes the rest. Repeated
                // calls after edits therefore rebuild the three data columns instead of piling up
                // more.
                while (SubItems.Count > 1)
                {
                    SubItems.RemoveAt(1);
                }
                // Text mirrors Name, so the list's ascending sort orders rows by reader name.
                Text = Name;
                // The three data columns show the setting's AccountID, Key and Notes, in the order
                // of the list view's columns.
                SubItems.AddRange(new string[] { this.CompanyCardSetting.AccountID, this.CompanyCardSetting.Key, this.CompanyCardSetting.Notes });
            }
        }
    }
}
