using digiCentralAuthenticate;
using Valnenix.digiDevice;
using Resources = digiCentralAuthenticateConfiguration.Properties.Resources;
namespace digiCentralAuthenticateConfiguration
{
    partial class Configure
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Configure));
            System.Windows.Forms.TableLayoutPanel tableLayoutButtons;
            System.Windows.Forms.Label labelIntro;
            System.Windows.Forms.Label labelTitle;
            System.Windows.Forms.Label lblHostName;
            System.Windows.Forms.Label lblPortNumber;
            System.Windows.Forms.Label lblSOCKSProxy;
            System.Windows.Forms.Label lblProxyPortNumber;
            System.Windows.Forms.Label lblProxyUsername;
            System.Windows.Forms.Label lblProxyPassword;
            System.Windows.Forms.TableLayoutPanel tableLayoutBanner1;
            System.Windows.Forms.TableLayoutPanel tableLayoutdigiCentral;
            System.Windows.Forms.Label label7;
            System.Windows.Forms.Label label3;
            System.Windows.Forms.Label label13;
            System.Windows.Forms.TableLayoutPanel tableLayoutBanner2;
            System.Windows.Forms.Label labelDialogTitle2;
            System.Windows.Forms.Label labelDescription2;
            System.Windows.Forms.TableLayoutPanel tableLayoutCompanyCard;
            System.Windows.Forms.TableLayoutPanel tableLayoutBanner3;
            System.Windows.Forms.Label labelDialogTitle3;
            System.Windows.Forms.Label labelDescription3;
            System.Windows.Forms.TableLayoutPanel tableLayoutCardReader;
            System.Windows.Forms.TableLayoutPanel tableLayoutBanner4;
            System.Windows.Forms.Label labelDialogTitle4;
            System.Windows.Forms.Label labelDescription4;
            System.Windows.Forms.TableLayoutPanel tableLayoutCompleted;
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.buttonBack = new System.Windows.Forms.Button();
            this.textBoxHostName = new System.Windows.Forms.TextBox();
            this.numericPortNumber = new System.Windows.Forms.NumericUpDown();
            this.checkBoxUseProxy = new System.Windows.Forms.CheckBox();
            this.textBoxProxyServer = new System.Windows.Forms.TextBox();
            this.numericProxyPortNumber = new System.Windows.Forms.NumericUpDown();
            this.radioButtonSOCKS4 = new System.Windows.Forms.RadioButton();
            this.radioButtonSOCKS5 = new System.Windows.Forms.RadioButton();
            this.textBoxProxyUsername = new System.Windows.Forms.TextBox();
            this.textBoxProxyPassword = new System.Windows.Forms.TextBox();
            this.buttonTestServer = new System.Windows.Forms.Button();
            this.buttonTestIdentification = new System.Windows.Forms.Button();
            this.textBoxID = new System.Windows.Forms.TextBox();
            this.textBoxKey = new System.Windows.Forms.TextBox();
            this.textBoxNotes = new System.Windows.Forms.TextBox();
            this.comboBoxCardReader = new System.Windows.Forms.ComboBox();
            this.butTestCardReader = new System.Windows.Forms.Button();
            this.buttonFlashLED = new System.Windows.Forms.Button();
            this.textBoxSummary = new System.Windows.Forms.TextBox();
            this.tableLayoutPage1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPage2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPage3 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPage4 = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutButtons = new System.Windows.Forms.TableLayoutPanel();
            labelIntro = new System.Windows.Forms.Label();
            labelTitle = new System.Windows.Forms.Label();
            lblHostName = new System.Windows.Forms.Label();
            lblPortNumber = new System.Windows.Forms.Label();
            lblSOCKSProxy = new System.Windows.Forms.Label();
            lblProxyPortNumber = new System.Windows.Forms.Label();
            lblProxyUsername = new System.Windows.Forms.Label();
            lblProxyPassword = new System.Windows.Forms.Label();
            tableLayoutBanner1 = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutdigiCentral = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutCompanyCard = new System.Windows.Forms.TableLayoutPanel();
            label7 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            label13 = new System.Windows.Forms.Label();
            tableLayoutBanner2 = new System.Windows.Forms.TableLayoutPanel();
            labelDialogTitle2 = new System.Windows.Forms.Label();
            labelDescription2 = new System.Windows.Forms.Label();
            tableLayoutBanner3 = new System.Windows.Forms.TableLayoutPanel();
            labelDialogTitle3 = new System.Windows.Forms.Label();
            labelDescription3 = new System.Windows.Forms.Label();
            tableLayoutCardReader = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutBanner4 = new System.Windows.Forms.TableLayoutPanel();
            labelDialogTitle4 = new System.Windows.Forms.Label();
            labelDescription4 = new System.Windows.Forms.Label();
            tableLayoutCompleted = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutButtons.SuspendLayout();
            tableLayoutBanner1.SuspendLayout();
            tableLayoutdigiCentral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericPortNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericProxyPortNumber)).BeginInit();
            tableLayoutCompanyCard.SuspendLayout();
            tableLayoutBanner2.SuspendLayout();
            tableLayoutBanner3.SuspendLayout();
            tableLayoutCardReader.SuspendLayout();
            tableLayoutBanner4.SuspendLayout();
            tableLayoutCompleted.SuspendLayout();
            this.tableLayoutPage1.SuspendLayout();
            this.tableLayoutPage2.SuspendLayout();
            this.tableLayoutPage3.SuspendLayout();
            this.tableLayoutPage4.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutButtons
            // 
            resources.ApplyResources(tableLayoutButtons, "tableLayoutButtons");
            tableLayoutButtons.Controls.Add(this.buttonCancel, 3, 0);
            tableLayoutButtons.Controls.Add(this.buttonNext, 2, 0);
            tableLayoutButtons.Controls.Add(this.buttonBack, 1, 0);
            tableLayoutButtons.Name = "tableLayoutButtons";
            tableLayoutButtons.CellPaint += new System.Windows.Forms.TableLayoutCellPaintEventHandler(this.tableLayoutButtons_CellPaint);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonNext
            // 
            resources.ApplyResources(this.buttonNext, "buttonNext");
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // buttonBack
            // 
            resources.ApplyResources(this.buttonBack, "buttonBack");
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.UseVisualStyleBackColor = true;
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // labelIntro
            // 
            resources.ApplyResources(labelIntro, "label2");
            labelIntro.Name = "label2";
            labelIntro.UseMnemonic = false;
            // 
            // labelTitle
            // 
            resources.ApplyResources(labelTitle, "label1");
            labelTitle.Name = "label1";
            labelTitle.UseMnemonic = false;
            // 
            // lblHostName
            // 
            resources.ApplyResources(lblHostName, "label5");
            lblHostName.Name = "label5";
            // 
            // lblPortNumber
            // 
            resources.ApplyResources(lblPortNumber, "label8");
            lblPortNumber.Name = "label8";
            // 
            // lblSOCKSProxy
            // 
            resources.ApplyResources(lblSOCKSProxy, "lblSOCKSProxy");
            lblSOCKSProxy.Name = "lblSOCKSProxy";
            // 
            // lblProxyPortNumber
            // 
            resources.ApplyResources(lblProxyPortNumber, "lblProxyPortNumber");
            lblProxyPortNumber.Name = "lblProxyPortNumber";
            // 
            // lblProxyUsername
            // 
            resources.ApplyResources(lblProxyUsername, "lblProxyUsername");
            lblProxyUsername.Name = "lblProxyUsername";
            // 
            // lblProxyPassword
            // 
            resources.ApplyResources(lblProxyPassword, "lblProxyPassword");
            lblProxyPassword.Name = "lblProxyPassword";
            // 
            // tableLayoutBanner1
            // 
            resources.ApplyResources(tableLayoutBanner1, "tableLayoutBanner1");
            tableLayoutBanner1.BackColor = System.Drawing.Color.Transparent;
            tableLayoutBanner1.Controls.Add(labelTitle, 0, 0);
            tableLayoutBanner1.Controls.Add(labelIntro, 0, 1);
            tableLayoutBanner1.Name = "tableLayoutBanner1";
            // 
            // tableLayoutdigiCentral
            // 
            resources.ApplyResources(tableLayoutdigiCentral, "tableLayoutdigiCentral");
            tableLayoutdigiCentral.Controls.Add(lblHostName, 1, 1);
            tableLayoutdigiCentral.Controls.Add(lblPortNumber, 1, 2);
            tableLayoutdigiCentral.Controls.Add(this.textBoxHostName, 2, 1);
            tableLayoutdigiCentral.Controls.Add(this.numericPortNumber, 2, 2);
            tableLayoutdigiCentral.Controls.Add(this.checkBoxUseProxy, 1, 4);
            tableLayoutdigiCentral.Controls.Add(lblSOCKSProxy, 1, 5);
            tableLayoutdigiCentral.Controls.Add(lblProxyPortNumber, 1, 6);
            tableLayoutdigiCentral.Controls.Add(this.textBoxProxyServer, 2, 5);
            tableLayoutdigiCentral.Controls.Add(this.numericProxyPortNumber, 2, 6);
            tableLayoutdigiCentral.Controls.Add(this.radioButtonSOCKS4, 1, 7);
            tableLayoutdigiCentral.Controls.Add(this.radioButtonSOCKS5, 2, 7);
            tableLayoutdigiCentral.Controls.Add(lblProxyUsername, 1, 8);
            tableLayoutdigiCentral.Controls.Add(this.textBoxProxyUsername, 2, 8);
            tableLayoutdigiCentral.Controls.Add(lblProxyPassword, 1, 9);
            tableLayoutdigiCentral.Controls.Add(this.textBoxProxyPassword, 2, 9);
            tableLayoutdigiCentral.Controls.Add(this.buttonTestServer, 2, 10);
            tableLayoutdigiCentral.Name = "tableLayoutdigiCentral";
            // 
            // textBoxHostName
            // 
            resources.ApplyResources(this.textBoxHostName, "textBoxHostName");
            this.textBoxHostName.Name = "textBoxHostName";
            // 
            // numericPortNumber
            // 
            resources.ApplyResources(this.numericPortNumber, "numericPortNumber");
            this.numericPortNumber.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numericPortNumber.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericPortNumber.Name = "numericPortNumber";
            this.numericPortNumber.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // checkBoxUseProxy
            // 
            resources.ApplyResources(this.checkBoxUseProxy, "checkBoxUseProxy");
            tableLayoutdigiCentral.SetColumnSpan(this.checkBoxUseProxy, 2);
            this.checkBoxUseProxy.Name = "checkBoxUseProxy";
            this.checkBoxUseProxy.UseVisualStyleBackColor = true;
            this.checkBoxUseProxy.Click += new System.EventHandler(this.checkBoxUseProxy_CheckedChanged);
            // 
            // textBoxProxyServer
            // 
            resources.ApplyResources(this.textBoxProxyServer, "textBoxProxyServer");
            this.textBoxProxyServer.Name = "textBoxProxyServer";
            // 
            // numericProxyPortNumber
            // 
            resources.ApplyResources(this.numericProxyPortNumber, "numericProxyPortNumber");
            this.numericProxyPortNumber.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numericProxyPortNumber.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericProxyPortNumber.Name = "numericProxyPortNumber";
            this.numericProxyPortNumber.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // radioButtonSOCKS4
            // 
            resources.ApplyResources(this.radioButtonSOCKS4, "radioButtonSOCKS4");
            this.radioButtonSOCKS4.Name = "radioButtonSOCKS4";
            this.radioButtonSOCKS4.TabStop = true;
            this.radioButtonSOCKS4.UseVisualStyleBackColor = true;
            this.radioButtonSOCKS4.CheckedChanged += new System.EventHandler(this.radioButtonSOCKS_CheckChanged);
            // 
            // radioButtonSOCKS5
            // 
            resources.ApplyResources(this.radioButtonSOCKS5, "radioButtonSOCKS5");
            this.radioButtonSOCKS5.Name = "radioButtonSOCKS5";
            this.radioButtonSOCKS5.TabStop = true;
            this.radioButtonSOCKS5.UseVisualStyleBackColor = true;
            this.radioButtonSOCKS5.CheckedChanged += new System.EventHandler(this.radioButtonSOCKS_CheckChanged);
            // 
            // textBoxProxyUsername
            // 
            resources.ApplyResources(this.textBoxProxyUsername, "textBoxProxyUsername");
            this.textBoxProxyUsername.Name = "textBoxProxyUsername";
            // 
            // textBoxProxyPassword
            // 
            resources.ApplyResources(this.textBoxProxyPassword, "textBoxProxyPassword");
            this.textBoxProxyPassword.Name = "textBoxProxyPassword";
            this.textBoxProxyPassword.UseSystemPasswordChar = true;
            // 
            // buttonTestServer
            // 
            resources.ApplyResources(this.buttonTestServer, "buttonTestServer");
            this.buttonTestServer.Name = "buttonTestServer";
            this.buttonTestServer.UseVisualStyleBackColor = true;
            this.buttonTestServer.Click += new System.EventHandler(this.buttonTestServer_Click);
            // 
            // tableLayoutCompanyCard
            // 
            resources.ApplyResources(tableLayoutCompanyCard, "tableLayoutCompanyCard");
            tableLayoutCompanyCard.Controls.Add(this.buttonTestIdentification, 2, 4);
            tableLayoutCompanyCard.Controls.Add(this.textBoxID, 2, 1);
            tableLayoutCompanyCard.Controls.Add(label7, 1, 2);
            tableLayoutCompanyCard.Controls.Add(label3, 1, 1);
            tableLayoutCompanyCard.Controls.Add(this.textBoxKey, 2, 2);
            tableLayoutCompanyCard.Controls.Add(label13, 1, 3);
            tableLayoutCompanyCard.Controls.Add(this.textBoxNotes, 2, 3);
            tableLayoutCompanyCard.Name = "tableLayoutCompanyCard";
            // 
            // buttonTestIdentification
            // 
            resources.ApplyResources(this.buttonTestIdentification, "buttonTestIdentification");
            this.buttonTestIdentification.Name = "buttonTestIdentification";
            this.buttonTestIdentification.UseVisualStyleBackColor = true;
            this.buttonTestIdentification.Click += new System.EventHandler(this.buttonTestIdentification_Click);
            // 
            // textBoxID
            // 
            resources.ApplyResources(this.textBoxID, "textBoxID");
            this.textBoxID.Name = "textBoxID";
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // textBoxKey
            // 
            resources.ApplyResources(this.textBoxKey, "textBoxKey");
            this.textBoxKey.Name = "textBoxKey";
            // 
            // label13
            // 
            resources.ApplyResources(label13, "label13");
            label13.Name = "label13";
            // 
            // textBoxNotes
            // 
            resources.ApplyResources(this.textBoxNotes, "textBoxNotes");
            this.textBoxNotes.Name = "textBoxNotes";
            // 
            // tableLayoutBanner2
            // 
            resources.ApplyResources(tableLayoutBanner2, "tableLayoutBanner2");
            tableLayoutBanner2.BackColor = System.Drawing.Color.Transparent;
            tableLayoutBanner2.Controls.Add(labelDialogTitle2, 0, 0);
            tableLayoutBanner2.Controls.Add(labelDescription2, 0, 1);
            tableLayoutBanner2.Name = "tableLayoutBanner2";
            // 
            // labelDialogTitle2
            // 
            resources.ApplyResources(labelDialogTitle2, "label4");
            labelDialogTitle2.Name = "label4";
            labelDialogTitle2.UseMnemonic = false;
            // 
            // labelDescription2
            // 
            resources.ApplyResources(labelDescription2, "label6");
            labelDescription2.Name = "label6";
            labelDescription2.UseMnemonic = false;
            // 
            // tableLayoutBanner3
            // 
            resources.ApplyResources(tableLayoutBanner3, "tableLayoutBanner3");
            tableLayoutBanner3.BackColor = System.Drawing.Color.Transparent;
            tableLayoutBanner3.Controls.Add(labelDialogTitle3, 0, 0);
            tableLayoutBanner3.Controls.Add(labelDescription3, 0, 1);
            tableLayoutBanner3.Name = "tableLayoutBanner3";
            // 
            // labelDialogTitle3
            // 
            resources.ApplyResources(labelDialogTitle3, "label9");
            labelDialogTitle3.Name = "label9";
            labelDialogTitle3.UseMnemonic = false;
            // 
            // labelDescription3
            // 
            resources.ApplyResources(labelDescription3, "label10");
            labelDescription3.Name = "label10";
            labelDescription3.UseMnemonic = false;
            // 
            // tableLayoutCardReader
            // 
            resources.ApplyResources(tableLayoutCardReader, "tableLayoutCardReader");
            tableLayoutCardReader.Controls.Add(this.comboBoxCardReader, 1, 2);
            tableLayoutCardReader.Controls.Add(this.butTestCardReader, 1, 7);
            tableLayoutCardReader.Controls.Add(this.buttonFlashLED, 1, 4);
            tableLayoutCardReader.Name = "tableLayoutCardReader";
            // 
            // comboBoxCardReader
            // 
            resources.ApplyResources(this.comboBoxCardReader, "comboBoxCardReader");
            tableLayoutCardReader.SetColumnSpan(this.comboBoxCardReader, 2);
            this.comboBoxCardReader.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCardReader.FormattingEnabled = true;
            this.comboBoxCardReader.Name = "comboBoxCardReader";
            // 
            // butTestCardReader
            // 
            resources.ApplyResources(this.butTestCardReader, "butTestCardReader");
            tableLayoutCardReader.SetColumnSpan(this.butTestCardReader, 2);
            this.butTestCardReader.Name = "butTestCardReader";
            this.butTestCardReader.UseVisualStyleBackColor = true;
            this.butTestCardReader.Click += new System.EventHandler(this.butTestCardReader_Click);
            // 
            // buttonFlashLED
            // 
            resources.ApplyResources(this.buttonFlashLED, "buttonFlashLED");
            this.buttonFlashLED.Name = "buttonFlashLED";
            this.buttonFlashLED.UseVisualStyleBackColor = true;
            this.buttonFlashLED.Click += new System.EventHandler(this.buttonFlashLED_Click);
            // 
            // tableLayoutBanner4
            // 
            resources.ApplyResources(tableLayoutBanner4, "tableLayoutBanner4");
            tableLayoutBanner4.BackColor = System.Drawing.Color.Transparent;
            tableLayoutBanner4.Controls.Add(labelDialogTitle4, 0, 0);
            tableLayoutBanner4.Controls.Add(labelDescription4, 0, 1);
            tableLayoutBanner4.Name = "tableLayoutBanner4";
            // 
            // labelDialogTitle4
            // 
            resources.ApplyResources(labelDialogTitle4, "label11");
            labelDialogTitle4.Name = "label11";
            labelDialogTitle4.UseMnemonic = false;
            // 
            // labelDescription4
            // 
            resources.ApplyResources(labelDescription4, "label12");
            labelDescription4.Name = "label12";
            labelDescription4.UseMnemonic = false;
            // 
            // tableLayoutCompleted
            // 
            resources.ApplyResources(tableLayoutCompleted, "tableLayoutCompleted");
            tableLayoutCompleted.Controls.Add(this.textBoxSummary, 1, 1);
            tableLayoutCompleted.Name = "tableLayoutCompleted";
            // 
            // textBoxSummary
            // 
            resources.ApplyResources(this.textBoxSummary, "textBoxSummary");
            this.textBoxSummary.Name = "textBoxSummary";
            this.textBoxSummary.ReadOnly = true;
            // 
            // tableLayoutPage1
            // 
            resources.ApplyResources(this.tableLayoutPage1, "tableLayoutPage1");
            this.tableLayoutPage1.Controls.Add(tableLayoutBanner1, 0, 0);
            this.tableLayoutPage1.Controls.Add(tableLayoutdigiCentral, 0, 1);
            this.tableLayoutPage1.Name = "tableLayoutPage1";
            this.tableLayoutPage1.CellPaint += new System.Windows.Forms.TableLayoutCellPaintEventHandler(this.tableLayoutPage_CellPaint);
            // 
            // tableLayoutPage2
            // 
            resources.ApplyResources(this.tableLayoutPage2, "tableLayoutPage2");
            this.tableLayoutPage2.Controls.Add(tableLayoutBanner2, 0, 0);
            this.tableLayoutPage2.Controls.Add(tableLayoutCompanyCard, 0, 1);
            this.tableLayoutPage2.Name = "tableLayoutPage2";
            this.tableLayoutPage2.CellPaint += new System.Windows.Forms.TableLayoutCellPaintEventHandler(this.tableLayoutPage_CellPaint);
            // 
            // tableLayoutPage3
            // 
            resources.ApplyResources(this.tableLayoutPage3, "tableLayoutPage3");
            this.tableLayoutPage3.Controls.Add(tableLayoutBanner3, 0, 0);
            this.tableLayoutPage3.Controls.Add(tableLayoutCardReader, 0, 1);
            this.tableLayoutPage3.Name = "tableLayoutPage3";
            this.tableLayoutPage3.CellPaint += new System.Windows.Forms.TableLayoutCellPaintEventHandler(this.tableLayoutPage_CellPaint);
            // 
            // tableLayoutPage4
            // 
            resources.ApplyResources(this.tableLayoutPage4, "tableLayoutPage4");
            this.tableLayoutPage4.Controls.Add(tableLayoutBanner4, 0, 0);
            this.tableLayoutPage4.Controls.Add(tableLayoutCompleted, 0, 1);
            this.tableLayoutPage4.Name = "tableLayoutPage4";
            this.tableLayoutPage4.CellPaint += new System.Windows.Forms.TableLayoutCellPaintEventHandler(this.tableLayoutPage_CellPaint);
            // 
            // Configure
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPage3);
            this.Controls.Add(this.tableLayoutPage2);
            this.Controls.Add(this.tableLayoutPage1);
            this.Controls.Add(this.tableLayoutPage4);
            this.Controls.Add(tableLayoutButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Configure";
            tableLayoutButtons.ResumeLayout(false);
            tableLayoutBanner1.ResumeLayout(false);
            tableLayoutBanner1.PerformLayout();
            tableLayoutdigiCentral.ResumeLayout(false);
            tableLayoutdigiCentral.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericPortNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericProxyPortNumber)).EndInit();
            tableLayoutCompanyCard.ResumeLayout(false);
            tableLayoutCompanyCard.PerformLayout();
            tableLayoutBanner2.ResumeLayout(false);
            tableLayoutBanner2.PerformLayout();
            tableLayoutBanner3.ResumeLayout(false);
            tableLayoutBanner3.PerformLayout();
            tableLayoutCardReader.ResumeLayout(false);
            tableLayoutCardReader.PerformLayout();
            tableLayoutBanner4.ResumeLayout(false);
            tableLayoutBanner4.PerformLayout();
            tableLayoutCompleted.ResumeLayout(false);
            tableLayoutCompleted.PerformLayout();
            this.tableLayoutPage1.ResumeLayout(false);
            this.tableLayoutPage2.ResumeLayout(false);
            this.tableLayoutPage3.ResumeLayout(false);
            this.tableLayoutPage4.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.Button buttonBack;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPage1;
        private System.Windows.Forms.TextBox textBoxHostName;
        private System.Windows.Forms.NumericUpDown numericPortNumber;
        private System.Windows.Forms.CheckBox checkBoxUseProxy;
        private System.Windows.Forms.TextBox textBoxProxyServer;
        private System.Windows.Forms.NumericUpDown numericProxyPortNumber;
        private System.Windows.Forms.RadioButton radioButtonSOCKS4;
        private System.Windows.Forms.RadioButton radioButtonSOCKS5;
        private System.Windows.Forms.TextBox textBoxProxyUsername;
        private System.Windows.Forms.TextBox textBoxProxyPassword;
        private System.Windows.Forms.Button buttonTestServer;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPage2;
        private System.Windows.Forms.TextBox textBoxID;
        private System.Windows.Forms.TextBox textBoxKey;
        internal System.Windows.Forms.Button buttonTestIdentification;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPage3;
        private System.Windows.Forms.ComboBox comboBoxCardReader;
        private System.Windows.Forms.Button butTestCardReader;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPage4;
        private System.Windows.Forms.TextBox textBoxSummary;
        private System.Windows.Forms.Button buttonFlashLED;
        private System.Windows.Forms.TextBox textBoxNotes;
    }
}
