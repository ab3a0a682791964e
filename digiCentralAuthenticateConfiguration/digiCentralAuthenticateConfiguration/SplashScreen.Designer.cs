namespace digiCentralAuthenticateConfiguration
{
    public partial class SplashScreen
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label applicationTitle;
        private System.Windows.Forms.Label version;
        private System.Windows.Forms.Label copyright;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashScreen));
            this.applicationTitle = new System.Windows.Forms.Label();
            this.version = new System.Windows.Forms.Label();
            this.copyright = new System.Windows.Forms.Label();
            System.Windows.Forms.TableLayoutPanel layoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            System.Windows.Forms.TableLayoutPanel layoutPanelDetails = new System.Windows.Forms.TableLayoutPanel();
            layoutPanelMain.SuspendLayout();
            layoutPanelDetails.SuspendLayout();
            this.SuspendLayout();
            // 
            // layoutPanelMain
            // 
            resources.ApplyResources(layoutPanelMain, "layoutPanelMain");
            layoutPanelMain.Controls.Add(this.applicationTitle, 1, 0);
            layoutPanelMain.Controls.Add(layoutPanelDetails, 1, 1);
            layoutPanelMain.Name = "layoutPanelMain";
            // 
            // applicationTitle
            // 
            resources.ApplyResources(this.applicationTitle, "applicationTitle");
            this.applicationTitle.BackColor = System.Drawing.Color.Transparent;
            this.applicationTitle.ForeColor = System.Drawing.Color.White;
            this.applicationTitle.Name = "applicationTitle";
            // 
            // layoutPanelDetails
            // 
            resources.ApplyResources(layoutPanelDetails, "detailsLayoutPanel");
            layoutPanelDetails.BackColor = System.Drawing.Color.Transparent;
            layoutPanelDetails.Controls.Add(this.version, 0, 0);
            layoutPanelDetails.Controls.Add(this.copyright, 0, 1);
            layoutPanelDetails.Name = "detailsLayoutPanel";
            // 
            // version
            // 
            resources.ApplyResources(this.version, "version");
            this.version.ForeColor = System.Drawing.Color.White;
            this.version.Name = "version";
            // 
            // copyright
            // 
            resources.ApplyResources(this.copyright, "copyright");
            this.copyright.ForeColor = System.Drawing.Color.White;
            this.copyright.Name = "copyright";
            // 
            // SplashScreen
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(layoutPanelMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SplashScreen";
            this.ShowInTaskbar = false;
            layoutPanelMain.ResumeLayout(false);
            layoutPanelDetails.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
