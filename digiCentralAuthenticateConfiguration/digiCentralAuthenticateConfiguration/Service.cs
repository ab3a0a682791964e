/*
 * Lets the user view and change a Windows service's log-on account and start mode through its WMI
 * Win32_Service object, and start or stop the service through a ServiceController. The constructor
 * keeps the WMI object, and OnLoad fills the controls from it. The change handlers then enable
 * Apply. Apply calls ChangeAccount and then ChangeStartMode; each invokes a WMI method only when
 * the form differs from the object. Afterwards the object is read again. The codeUpdating flag
 * marks the times when code, not the user, is filling controls, so those fills neither enable
 * Apply nor count as a typed password.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Management;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;

namespace digiCentralAuthenticateConfiguration
{
    public partial class Service : Form
    {
        #region Instance Variables

        /// <summary>
        /// Set by ShowServiceInfo while it writes the controls; every change handler ignores events
        /// while it is true.
        /// </summary>
        private bool codeUpdating = false;
        /// <summary>
        /// Becomes true once the user edits the password box, or once editing the account name
        /// clears it. ChangeAccount uses it to send a new password for an unchanged account name.
        /// Every ShowServiceInfo resets it.
        /// </summary>
        private bool passwordsEntered = false;

        #endregion Instance Variables

        #region Construction

        /// <summary>
        /// The WMI object must carry Name, DisplayName, StartName, StartMode, State and Started,
        /// since this form reads all of them.
        /// </summary>
        public Service(ManagementObject serviceInstance)
        {
            InitializeComponent();

            this.serviceInstance = serviceInstance;
            this.Text = (string)serviceInstance["DisplayName"];

            ObveRix.Utilities.FontHelper.UseStandardFont(this.Controls);
        }

        #endregion Construction

        #region Properties

        private ManagementObject serviceInstance 
        { 
            get; 
            set; 
        }
        /// <summary>
        /// Seconds that Start and Stop wait for a pending state to end; with the one-second sleep
        /// this is about 30 polls.
        /// </summary>
        private int timeout = 30;
        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Asks the service to start, then polls until its status leaves StartPending or the
        /// timeout passes, so the caller sees a settled state. The wait ends quietly on timeout.
        /// Any exception is shown to the user rather than thrown.
        /// </summary>
        public void Start()
        {
            using (new Hourglass())
            {
                try
                {
                    Cursor.Current = Cursors.WaitCursor;

                    ServiceController serviceController = new ServiceController((string)serviceInstance["Name"]);
                    serviceController.Start();
                    DateTime exitTime = DateTime.Now.AddSeconds(timeout);
                    while (DateTime.Now < exitTime)
                    {
                        // Refresh is needed because the controller caches Status after it is first
                        // read.
                        serviceController.Refresh();
                        if (serviceController.Status != ServiceControllerStatus.StartPending)
                            break;
                        Thread.Sleep(1000);
                    }
                }
                catch (Exception exception)
                {
                    ObveRix.Utilities.ExceptionHelper.ShowException(exception);
                }
            }
        }

        /// <summary>
        /// Works like Start but for stopping: it polls until the status is Stopped or the timeout
        /// passes.
        /// </summary>
        public void Stop()
        {
            using (new Hourglass())
            {
                try
                {
                    Cursor.Current = Cursors.WaitCursor;

                    ServiceController serviceController = new ServiceController((string)serviceInstance["Name"]);
                    serviceController.Stop();
                    DateTime exitTime = DateTime.Now.AddSeconds(timeout);
                    while (DateTime.Now < exitTime)
                    {
                        serviceController.Refresh();
                        if (serviceController.Status == ServiceControllerStatus.Stopped)
                            break;
                        Thread.Sleep(1000);
                    }
                }
                catch (Exception exception)
                {
                    ObveRix.Utilities.ExceptionHelper.ShowException(exception);
                }
            }
        }

        /// <summary>
        /// Stop waits for the stop to settle before Start runs, so the start request does not reach
        /// a service that is still stopping. Each step shows its own errors.
        /// </summary>
        public void Restart()
        {
            Stop();
            Start();
        }

        public ServiceControllerStatus Status
        { 
            get
            {
                // A new controller is used on each read, so the value is current rather than
                // cached.
                ServiceController serviceController = new ServiceController((string)serviceInstance["Name"]);
                return serviceController.Status;
            }
        }

        #endregion Public Methods

        #region Protected Methods

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            ShowServiceInfo();
        }

        #endregion Protected Methods

        #region Event Handlers

        /// <summary>
        /// Commits the account change and then the start mode, stopping at the first one that
        /// fails. Apply then stays enabled, so buttonOK_Click keeps the dialog open. If Apply is
        /// already disabled there is nothing to commit, and the method returns at once.
        /// </summary>
        private void buttonApply_Click(object sender, EventArgs e)
        {
            if (!buttonApply.Enabled)
                return;

            try
            {
                // change account
                if (!ChangeAccount())
                    return;

                // change start mode
                if (!ChangeStartMode())
                    return;

                // refresh
                RefreshServiceInfo();
                // Disabled only after both changes and the re-read succeed; buttonOK_Click treats
                // this as success.
                buttonApply.Enabled = false;
            }
            catch (Exception theException)
            {
                ObveRix.Utilities.ExceptionHelper.ShowException(theException);
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Invoke from the UI thread runs the Apply handler synchronously. Afterwards Apply is
            // disabled either because nothing was pending or because applying succeeded, and only
            // then does the dialog close with OK.
            buttonApply.Invoke(new EventHandler(buttonApply_Click));
            if (!buttonApply.Enabled)
                DialogResult = DialogResult.OK;
        }

        private void buttonStart_Click(object sender, EventArgs e)
        {
            // Disabled first so a second click cannot repeat the request during the wait;
            // RefreshServiceInfo then sets both buttons from the service's reported state.
            butStart.Enabled = false;
            Start();
            RefreshServiceInfo();
        }

        private void buttonStop_Click(object sender, EventArgs e)
        {
            butStop.Enabled = false;
            Stop();
            RefreshServiceInfo();
        }

        private void comboBoxStartupType_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (!codeUpdating)
                buttonApply.Enabled = true;
        }

        private void radioButtonAccounts_CheckedChanged(object sender, EventArgs e)
        {
            // Both radio buttons share this handler. The account boxes are disabled when the event
            // comes from the local-system button, whether it was checked or unchecked, and enabled
            // when it comes from the other button.
            textBoxAccountName.Enabled = !sender.Equals(radioButtonLocalSystem);
            textBoxPassword.Enabled = !sender.Equals(radioButtonLocalSystem);
            textBoxConfirmPassword.Enabled = !sender.Equals(radioButtonLocalSystem);
            if (!codeUpdating)
                buttonApply.Enabled = true;
        }

        private void tabPage_Paint(object sender, PaintEventArgs e)
        {
            // Draws two separator lines across the page, 150 and 200 pixels below its top, each
            // ending 12 pixels short of the right edge.
            Point start = new Point(0, 0);
            start.Offset(0, 150);
            Point end = new Point(tabPage.Width, 0);
            end.Offset(-12, 150);

            e.Graphics.DrawLine(SystemPens.ControlDark, start, end);

            start.Offset(0, 50);
            end.Offset(0, 50);

            e.Graphics.DrawLine(SystemPens.ControlDark, start, end);
        }

        private void textBoxAccountName_TextChanged(object sender, EventArgs e)
        {
            if (!codeUpdating)
            {
                // Changing the name clears both password boxes so that a password is entered for
                // the new account. Clearing the box raises textBoxPassword_TextChanged, which sets
                // passwordsEntered.
                textBoxPassword.Text = "";
                textBoxConfirmPassword.Text = "";
                buttonApply.Enabled = true;
            }
        }

        private void textBoxPassword_TextChanged(object sender, EventArgs e)
        {
            if (!codeUpdating)
            {
                passwordsEntered = true;
                buttonApply.Enabled = true;
            }
        }

        #endregion Event Handlers

        #region Private Methods

        /// <summary>
        /// Picks one of three cases by comparing the form with the WMI object's StartName: switch
        /// to LocalSystem with an empty password, switch to the typed account, or keep the account
        /// and send a newly typed password. When none applies it returns true without a WMI call.
        /// It returns false after a message when the two passwords differ or Change reports a
        /// nonzero code.
        /// </summary>
        private bool ChangeAccount()
        {
            ManagementBaseObject inParams = serviceInstance.GetMethodParameters("Change");

            // change account to log on as local system
            if ((string)serviceInstance["StartName"] != "LocalSystem" && radioButtonLocalSystem.Checked)
            {
                inParams["StartName"] = "LocalSystem";
                inParams["StartPassword"] = "";
            }
            // change account to specify user name and password
            else if ((string)serviceInstance["StartName"] != textBoxAccountName.Text && radioButtonSpecificAccount.Checked)
            {
                // check password and prepare method parameters
                if (textBoxPassword.Text != textBoxConfirmPassword.Text)
                {
                    MessageBox.Show(Properties.Resources.PasswordMismatch, ObveRix.Utilities.ApplicationInfo.Title,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
                inParams["StartName"] = textBoxAccountName.Text;
                inParams["StartPassword"] = textBoxPassword.Text;
            }
            // password changed
            else if ((string)serviceInstance["StartName"] == textBoxAccountName.Text && passwordsEntered)
            {
                // check password and prepare method parameters
                if (textBoxPassword.Text != textBoxConfirmPassword.Text)
                {
                    MessageBox.Show(Properties.Resources.PasswordMismatch, ObveRix.Utilities.ApplicationInfo.Title,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
                inParams["StartName"] = textBoxAccountName.Text;
                inParams["StartPassword"] = textBoxPassword.Text;
            }
            else
                return true;

            // ready to change log on account
            ManagementBaseObject outParams = serviceInstance.InvokeMethod("Change", inParams, null);
            // Win32_Service.Change reports success as 0. Any other code is placed in the error
            // text and makes Apply stop before the start mode is changed.
            UInt32 returnValue = Convert.ToUInt32(outParams["ReturnValue"]);
            if (returnValue == 0)
            {
                MessageBox.Show(Properties.Resources.AccountChangeRequiresReboot, 
                    ObveRix.Utilities.ApplicationInfo.Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return true;
            }
            else
            {
                MessageBox.Show(string.Format(Properties.Resources.ServiceChangeError, returnValue));
                return false;
            }

        }

        /// <summary>
        /// FindString gives the index of the first item that starts with the stored StartMode text,
        /// ignoring case. A different selected index means the user picked another mode, and that
        /// item's text is passed as StartMode. Equal indexes mean no change and no WMI call.
        /// </summary>
        private bool ChangeStartMode()
        {
            ManagementBaseObject inParams = serviceInstance.GetMethodParameters("Change");

            // change start mode
            if (comboBoxStartupType.FindString((string)serviceInstance["StartMode"]) !=
                comboBoxStartupType.SelectedIndex)
                inParams["StartMode"] = comboBoxStartupType.SelectedItem;
            else
                return true;

            // ready to change start mode 
            ManagementBaseObject outParams = serviceInstance.InvokeMethod("ChangeStartMode", inParams, null);
            UInt32 returnValue = (UInt32)outParams["ReturnValue"];
            if (returnValue == 0)
                return true;
            else
            {
                MessageBox.Show(string.Format(Properties.Resources.ServiceChangeError, returnValue));
                return false;
            }
        }

        private void RefreshServiceInfo()
        {
            // Builds a new WMI object from the service name, for example Win32_Service.Name='X'
            // for a service named X. The held object keeps the values read when it was fetched, so
            // it would not show the changes just made.
            this.serviceInstance = new ManagementObject(
                string.Format("Win32_Service.Name='{0}'", serviceInstance["Name"]));

            ShowServiceInfo();
        }

        private void ShowServiceInfo()
        {
            try
            {
                // Everything set before the finally block counts as a code update, so no handler
                // enables Apply or marks the passwords as entered.
                codeUpdating = true;

                // show account fields
                textBoxAccountName.Text = "";
                textBoxPassword.Text = "12345678";
                textBoxConfirmPassword.Text = "12345678";
                // Reset after the password boxes are filled, so only later typing by the user
                // counts as a new password.
                passwordsEntered = false;

                // Setting a radio button raises radioButtonAccounts_CheckedChanged, which sets the
                // enabled state of the account boxes to match.
                if ((string)serviceInstance["StartName"] == "LocalSystem")
                    radioButtonLocalSystem.Checked = true;
                else
                {
                    radioButtonSpecificAccount.Checked = true;
                    textBoxAccountName.Text = (string)serviceInstance["StartName"];
                }

                // show start mode
                int comboBoxIndex = comboBoxStartupType.FindString((string)serviceInstance["StartMode"]);
                if (comboBoxIndex == -1)
                    comboBoxIndex = 1;  // Manual
                comboBoxStartupType.SelectedIndex = comboBoxIndex;

                // show service controls. The Started property of MSWMI system is not the same as the the status return by service controller
                labelServiceStatus.Text = (string)serviceInstance["State"];
                // The buttons follow WMI's Started flag, so exactly one of Start and Stop is
                // enabled.
                butStart.Enabled = !(bool)serviceInstance["Started"];
                butStop.Enabled = (bool)serviceInstance["Started"];

            }
            catch (Exception theException)
            {
                ObveRix.Utilities.ExceptionHelper.ShowException(theException);
            }
            finally
            {
                codeUpdating = false;
            }
        }


        #endregion Private Methods

    }
}
