namespace digiCentralAuthenticateConfiguration
{
    partial class Settings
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Settings));
            this.textBoxID = new System.Windows.Forms.TextBox();
            this.textBoxKey = new System.Windows.Forms.TextBox();
            this.buttonTestIdentification = new System.Windows.Forms.Button();
            this.textBoxNotes = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonApply = new System.Windows.Forms.Button();
            System.Windows.Forms.TabControl tabControl = new System.Windows.Forms.TabControl();
            System.Windows.Forms.TabPage tabIdentification = new System.Windows.Forms.TabPage();
            System.Windows.Forms.TableLayoutPanel tableLayoutIdentification = new System.Windows.Forms.TableLayoutPanel();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label4 = new System.Windows.Forms.Label();
            tabControl.SuspendLayout();
            tabIdentification.SuspendLayout();
            tableLayoutIdentification.SuspendLayout();
            this.SuspendLayout();
            // 
            // TabControl
            // 
            resources.ApplyResources(tabControl, "TabControl");
            tabControl.Controls.Add(tabIdentification);
            tabControl.Name = "TabControl";
            tabControl.SelectedIndex = 0;
            // 
            // tabIdentification
            // 
            resources.ApplyResources(tabIdentification, "tabIdentification");
            tabIdentification.Controls.Add(tableLayoutIdentification);
            tabIdentification.Name = "tabIdentification";
            tabIdentification.UseVisualStyleBackColor = true;
            // 
            // tableLayoutIdentification
            // 
            resources.ApplyResources(tableLayoutIdentification, "tableLayoutIdentification");
            tableLayoutIdentification.Controls.Add(label1, 0, 0);
            tableLayoutIdentification.Controls.Add(label2, 1, 2);
            tableLayoutIdentification.Controls.Add(this.textBoxID, 2, 2);
            tableLayoutIdentification.Controls.Add(label3, 1, 3);
            tableLayoutIdentification.Controls.Add(this.textBoxKey, 2, 3);
            tableLayoutIdentification.Controls.Add(this.buttonTestIdentification, 2, 5);
            tableLayoutIdentification.Controls.Add(label4, 1, 4);
            tableLayoutIdentification.Controls.Add(this.textBoxNotes, 2, 4);
            tableLayoutIdentification.Name = "tableLayoutIdentification";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            tableLayoutIdentification.SetColumnSpan(label1, 4);
            label1.Name = "label1";
            label1.UseMnemonic = false;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // textBoxID
            // 
            resources.ApplyResources(this.textBoxID, "textBoxID");
            this.textBoxID.Name = "textBoxID";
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
            // buttonTestIdentification
            // 
            resources.ApplyResources(this.buttonTestIdentification, "buttonTestIdentification");
            this.buttonTestIdentification.Name = "buttonTestIdentification";
            this.buttonTestIdentification.UseVisualStyleBackColor = true;
            this.buttonTestIdentification.Click += new System.EventHandler(this.buttonTestIdentification_Click);
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // textBoxNotes
            // 
            resources.ApplyResources(this.textBoxNotes, "textBoxNotes");
            this.textBoxNotes.Name = "textBoxNotes";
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
            // 
            // buttonApply
            // 
            resources.ApplyResources(this.buttonApply, "buttonApply");
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // Settings
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(tabControl);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonApply);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Settings";
            this.ShowInTaskbar = false;
            tabControl.ResumeLayout(false);
            tabIdentification.ResumeLayout(false);
            tableLayoutIdentification.ResumeLayout(false);
            tableLayoutIdentification.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonApply;
        private System.Windows.Forms.TextBox textBoxID;
        private System.Windows.Forms.TextBox textBoxKey;
        internal System.Windows.Forms.Button buttonTestIdentification;
        private System.Windows.Forms.TextBox textBoxNotes;
    }
}
