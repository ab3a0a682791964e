namespace digiCentralAuthenticateConfiguration
{
    partial class Service
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.TabControl tabControl;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Service));
            this.tabPage = new System.Windows.Forms.TabPage();
            this.labelServiceStatus = new System.Windows.Forms.Label();
            this.comboBoxStartupType = new System.Windows.Forms.ComboBox();
            this.textBoxConfirmPassword = new System.Windows.Forms.TextBox();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.butStop = new System.Windows.Forms.Button();
            this.butStart = new System.Windows.Forms.Button();
            this.textBoxAccountName = new System.Windows.Forms.TextBox();
            this.radioButtonSpecificAccount = new System.Windows.Forms.RadioButton();
            this.radioButtonLocalSystem = new System.Windows.Forms.RadioButton();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonApply = new System.Windows.Forms.Button();
            tabControl = new System.Windows.Forms.TabControl();
            System.Windows.Forms.Label label6 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label5 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label4 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            tabControl.SuspendLayout();
            this.tabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // TabControl
            // 
            resources.ApplyResources(tabControl, "TabControl");
            tabControl.Controls.Add(this.tabPage);
            tabControl.Name = "TabControl";
            tabControl.SelectedIndex = 0;
            // 
            // tabPage
            // 
            resources.ApplyResources(this.tabPage, "tabPage");
            this.tabPage.Controls.Add(this.labelServiceStatus);
            this.tabPage.Controls.Add(this.comboBoxStartupType);
            this.tabPage.Controls.Add(label6);
            this.tabPage.Controls.Add(label5);
            this.tabPage.Controls.Add(label4);
            this.tabPage.Controls.Add(this.textBoxConfirmPassword);
            this.tabPage.Controls.Add(this.textBoxPassword);
            this.tabPage.Controls.Add(label3);
            this.tabPage.Controls.Add(this.butStop);
            this.tabPage.Controls.Add(this.butStart);
            this.tabPage.Controls.Add(label2);
            this.tabPage.Controls.Add(this.textBoxAccountName);
            this.tabPage.Controls.Add(this.radioButtonSpecificAccount);
            this.tabPage.Controls.Add(this.radioButtonLocalSystem);
            this.tabPage.Controls.Add(label1);
            this.tabPage.Name = "tabPage";
            this.tabPage.UseVisualStyleBackColor = true;
            this.tabPage.Paint += new System.Windows.Forms.PaintEventHandler(this.tabPage_Paint);
            // 
            // labelServiceStatus
            // 
            resources.ApplyResources(this.labelServiceStatus, "labelServiceStatus");
            this.labelServiceStatus.Name = "labelServiceStatus";
            // 
            // comboBoxStartupType
            // 
            resources.ApplyResources(this.comboBoxStartupType, "comboBoxStartupType");
            this.comboBoxStartupType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxStartupType.FormattingEnabled = true;
            this.comboBoxStartupType.Items.AddRange(new object[] {
            resources.GetString("comboBoxStartupType.Items"),
            resources.GetString("comboBoxStartupType.Items1"),
            resources.GetString("comboBoxStartupType.Items2")});
            this.comboBoxStartupType.Name = "comboBoxStartupType";
            this.comboBoxStartupType.SelectionChangeCommitted += new System.EventHandler(this.comboBoxStartupType_SelectionChangeCommitted);
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // textBoxConfirmPassword
            // 
            resources.ApplyResources(this.textBoxConfirmPassword, "textBoxConfirmPassword");
            this.textBoxConfirmPassword.Name = "textBoxConfirmPassword";
            this.textBoxConfirmPassword.UseSystemPasswordChar = true;
            // 
            // textBoxPassword
            // 
            resources.ApplyResources(this.textBoxPassword, "textBoxPassword");
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.UseSystemPasswordChar = true;
            this.textBoxPassword.TextChanged += new System.EventHandler(this.textBoxPassword_TextChanged);
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // butStop
            // 
            resources.ApplyResources(this.butStop, "butStop");
            this.butStop.Name = "butStop";
            this.butStop.UseVisualStyleBackColor = true;
            this.butStop.Click += new System.EventHandler(this.buttonStop_Click);
            // 
            // butStart
            // 
            resources.ApplyResources(this.butStart, "butStart");
            this.butStart.Name = "butStart";
            this.butStart.UseVisualStyleBackColor = true;
            this.butStart.Click += new System.EventHandler(this.buttonStart_Click);
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // textBoxAccountName
            // 
            resources.ApplyResources(this.textBoxAccountName, "textBoxAccountName");
            this.textBoxAccountName.Name = "textBoxAccountName";
            this.textBoxAccountName.TextChanged += new System.EventHandler(this.textBoxAccountName_TextChanged);
            // 
            // radioButtonSpecificAccount
            // 
            resources.ApplyResources(this.radioButtonSpecificAccount, "radioButtonSpecificAccount");
            this.radioButtonSpecificAccount.Name = "radioButtonSpecificAccount";
            this.radioButtonSpecificAccount.UseVisualStyleBackColor = true;
            this.radioButtonSpecificAccount.CheckedChanged += new System.EventHandler(this.radioButtonAccounts_CheckedChanged);
            // 
            // radioButtonLocalSystem
            // 
            resources.ApplyResources(this.radioButtonLocalSystem, "radioButtonLocalSystem");
            this.radioButtonLocalSystem.Checked = true;
            this.radioButtonLocalSystem.Name = "radioButtonLocalSystem";
            this.radioButtonLocalSystem.TabStop = true;
            this.radioButtonLocalSystem.UseVisualStyleBackColor = true;
            this.radioButtonLocalSystem.CheckedChanged += new System.EventHandler(this.radioButtonAccounts_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonApply
            // 
            resources.ApplyResources(this.buttonApply, "buttonApply");
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // Service
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Service";
            this.ShowInTaskbar = false;
            tabControl.ResumeLayout(false);
            this.tabPage.ResumeLayout(false);
            this.tabPage.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        internal System.Windows.Forms.Button butStop;
        internal System.Windows.Forms.Button butStart;
        internal System.Windows.Forms.RadioButton radioButtonSpecificAccount;
        internal System.Windows.Forms.RadioButton radioButtonLocalSystem;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonApply;
        private System.Windows.Forms.Label labelServiceStatus;
        private System.Windows.Forms.ComboBox comboBoxStartupType;
        private System.Windows.Forms.TextBox textBoxConfirmPassword;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.TextBox textBoxAccountName;
        private System.Windows.Forms.TabPage tabPage;
    }
}
