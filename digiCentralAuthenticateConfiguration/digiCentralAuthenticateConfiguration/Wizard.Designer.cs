namespace digiCentralAuthenticateConfiguration
{
    public partial class Wizard : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Wizard));
            this.treeView = new System.Windows.Forms.TreeView();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.listViewServices = new System.Windows.Forms.ListView();
            this.contextMenuServices = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemStart = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemStop = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.labelServiceStatus = new System.Windows.Forms.Label();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.tableLayoutEventLog = new System.Windows.Forms.TableLayoutPanel();
            this.linkLabelLogFolder = new System.Windows.Forms.LinkLabel();
            this.calendarEventLog = new Pabo.Calendar.MonthCalendar();
            this.tableLayoutLogging = new System.Windows.Forms.TableLayoutPanel();
            this.checkBoxNetworkInstructionReceived = new System.Windows.Forms.CheckBox();
            this.checkBoxNetworkDataReceived = new System.Windows.Forms.CheckBox();
            this.checkBoxNetworkInstructionSent = new System.Windows.Forms.CheckBox();
            this.checkBoxNetworkDataSent = new System.Windows.Forms.CheckBox();
            this.checkBoxSerialDataReceived = new System.Windows.Forms.CheckBox();
            this.checkBoxSerialDataSent = new System.Windows.Forms.CheckBox();
            this.tableLayoutAbout = new System.Windows.Forms.TableLayoutPanel();
            System.Windows.Forms.Panel panelAboutLogo = new System.Windows.Forms.Panel();
            this.LabelProductName = new System.Windows.Forms.Label();
            this.LabelVersion = new System.Windows.Forms.Label();
            this.LabelCopyright = new System.Windows.Forms.Label();
            this.LabelResourceLanguage = new System.Windows.Forms.Label();
            this.listViewAssembly = new System.Windows.Forms.ListView();
            this.tableLayoutdigiCentral = new System.Windows.Forms.TableLayoutPanel();
            this.textBoxHostName = new System.Windows.Forms.TextBox();
            this.numericPortNumber = new System.Windows.Forms.NumericUpDown();
            this.checkBoxUseProxy = new System.Windows.Forms.CheckBox();
            this.textBoxProxyServer = new System.Windows.Forms.TextBox();
            this.numericProxyPortNumber = new System.Windows.Forms.NumericUpDown();
            this.radioButtonSOCKS4 = new System.Windows.Forms.RadioButton();
            this.radioButtonSOCKS5 = new System.Windows.Forms.RadioButton();
            this.textBoxProxyUsername = new System.Windows.Forms.TextBox();
            this.textBoxProxyPassword = new System.Windows.Forms.TextBox();
            this.tableLayoutCompanyCards = new System.Windows.Forms.TableLayoutPanel();
            this.listViewCompanyCards = new System.Windows.Forms.ListView();
            System.Windows.Forms.ColumnHeader columnHeader5 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeader6 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeader7 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeader8 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeader1 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeader2 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeader3 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeader4 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.Label label6 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label7 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
            System.Windows.Forms.ColumnHeader colAssembly = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader colVersion = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader colLocation = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.Label label4 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label5 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label8 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblSOCKSProxy = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblProxyPortNumber = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblProxyUsername = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblProxyPassword = new System.Windows.Forms.Label();
            System.Windows.Forms.ToolStrip toolStripCompanyCards = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonEdit = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDelete = new System.Windows.Forms.ToolStripButton();
            System.Windows.Forms.ToolStripSeparator toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonFlashLED = new System.Windows.Forms.ToolStripButton();
            this.contextMenuServices.SuspendLayout();
            this.tableLayoutEventLog.SuspendLayout();
            this.tableLayoutLogging.SuspendLayout();
            this.tableLayoutAbout.SuspendLayout();
            this.tableLayoutdigiCentral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericPortNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericProxyPortNumber)).BeginInit();
            this.tableLayoutCompanyCards.SuspendLayout();
            toolStripCompanyCards.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeView
            // 
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.HideSelection = false;
            this.treeView.ImageList = this.imageList;
            this.treeView.Name = "treeView";
            // The nodes are built here, not read from the resources as TreeNode objects: Mono's
            // TreeNode deserialization drops Name and children, and the pages are found by Name.
            this.treeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            new System.Windows.Forms.TreeNode(resources.GetString("nodeRoot.Text"), new System.Windows.Forms.TreeNode[] {
                new System.Windows.Forms.TreeNode(resources.GetString("nodeServices.Text")) { Name = "nodeServices" },
                new System.Windows.Forms.TreeNode(resources.GetString("nodeNetwork.Text")) { Name = "nodeNetwork" },
                new System.Windows.Forms.TreeNode(resources.GetString("nodeCompanyCards.Text")) { Name = "nodeCompanyCards" } }) { Name = "nodeRoot" },
            new System.Windows.Forms.TreeNode(resources.GetString("nodeDiagnostics.Text"), new System.Windows.Forms.TreeNode[] {
                new System.Windows.Forms.TreeNode(resources.GetString("nodeEventLog.Text")) { Name = "nodeEventLog" },
                new System.Windows.Forms.TreeNode(resources.GetString("nodeLogging.Text")) { Name = "nodeLogging" } }) { Name = "nodeDiagnostics" },
            new System.Windows.Forms.TreeNode(resources.GetString("nodeSoftware.Text"), new System.Windows.Forms.TreeNode[] {
                new System.Windows.Forms.TreeNode(resources.GetString("nodeAssemblies.Text")) { Name = "nodeAssemblies" } }) { Name = "nodeSoftware" }});
            this.treeView.ShowRootLines = false;
            this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.imageList, "imageList");
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // listViewServices
            // 
            this.listViewServices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnHeader1,
            columnHeader2,
            columnHeader3,
            columnHeader4});
            this.listViewServices.ContextMenuStrip = this.contextMenuServices;
            resources.ApplyResources(this.listViewServices, "listViewServices");
            this.listViewServices.FullRowSelect = true;
            this.listViewServices.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewServices.HideSelection = false;
            this.listViewServices.MultiSelect = false;
            this.listViewServices.Name = "listViewServices";
            this.listViewServices.SmallImageList = this.imageList;
            this.listViewServices.UseCompatibleStateImageBehavior = false;
            this.listViewServices.View = System.Windows.Forms.View.Details;
            this.listViewServices.DoubleClick += new System.EventHandler(this.listViewServices_DoubleClick);
            // 
            // contextMenuServices
            // 
            this.contextMenuServices.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemStart,
            this.toolStripMenuItemStop,
            this.toolStripSeparator,
            this.toolStripMenuItemProperties});
            this.contextMenuServices.Name = "contextMenuServices";
            this.contextMenuServices.ShowImageMargin = false;
            this.contextMenuServices.ShowItemToolTips = false;
            resources.ApplyResources(this.contextMenuServices, "contextMenuServices");
            this.contextMenuServices.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuServices_Opening);
            // 
            // toolStripMenuItemStart
            // 
            this.toolStripMenuItemStart.Name = "toolStripMenuItemStart";
            resources.ApplyResources(this.toolStripMenuItemStart, "toolStripMenuItemStart");
            this.toolStripMenuItemStart.Click += new System.EventHandler(this.contextMenuServices_Click);
            // 
            // toolStripMenuItemStop
            // 
            this.toolStripMenuItemStop.Name = "toolStripMenuItemStop";
            resources.ApplyResources(this.toolStripMenuItemStop, "toolStripMenuItemStop");
            this.toolStripMenuItemStop.Click += new System.EventHandler(this.contextMenuServices_Click);
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            resources.ApplyResources(this.toolStripSeparator, "toolStripSeparator");
            // 
            // toolStripMenuItemProperties
            // 
            this.toolStripMenuItemProperties.Name = "toolStripMenuItemProperties";
            resources.ApplyResources(this.toolStripMenuItemProperties, "toolStripMenuItemProperties");
            this.toolStripMenuItemProperties.Click += new System.EventHandler(this.contextMenuServices_Click);
            // 
            // labelServiceStatus
            // 
            resources.ApplyResources(this.labelServiceStatus, "labelServiceStatus");
            this.labelServiceStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelServiceStatus.Name = "labelServiceStatus";
            // 
            // buttonSave
            // 
            resources.ApplyResources(this.buttonSave, "buttonSave");
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // tableLayoutEventLog
            // 
            resources.ApplyResources(this.tableLayoutEventLog, "tableLayoutEventLog");
            this.tableLayoutEventLog.Controls.Add(label6, 0, 1);
            this.tableLayoutEventLog.Controls.Add(this.linkLabelLogFolder, 0, 3);
            this.tableLayoutEventLog.Controls.Add(this.calendarEventLog, 0, 6);
            this.tableLayoutEventLog.Controls.Add(label7, 0, 5);
            this.tableLayoutEventLog.Name = "tableLayoutEventLog";
            // 
            // linkLabelLogFolder
            // 
            resources.ApplyResources(this.linkLabelLogFolder, "linkLabelLogFolder");
            this.linkLabelLogFolder.Name = "linkLabelLogFolder";
            this.linkLabelLogFolder.TabStop = true;
            this.linkLabelLogFolder.UseMnemonic = false;
            this.linkLabelLogFolder.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelLogFolder_LinkClicked);
            // 
            // calendarEventLog
            // 
            this.calendarEventLog.ActiveMonth.Month = 12;
            this.calendarEventLog.ActiveMonth.Year = 2008;
            this.calendarEventLog.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(198)))), ((int)(((byte)(214)))));
            this.calendarEventLog.Culture = new System.Globalization.CultureInfo("en-GB");
            this.calendarEventLog.Footer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.calendarEventLog.Header.BackColor1 = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(179)))), ((int)(((byte)(200)))));
            this.calendarEventLog.Header.BackColor2 = System.Drawing.SystemColors.Control;
            this.calendarEventLog.Header.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.calendarEventLog.Header.TextColor = System.Drawing.SystemColors.ControlText;
            this.calendarEventLog.ImageList = null;
            resources.ApplyResources(this.calendarEventLog, "calendarEventLog");
            this.calendarEventLog.MaxDate = new System.DateTime(2018, 12, 24, 11, 52, 31, 984);
            this.calendarEventLog.MinDate = new System.DateTime(1998, 12, 24, 11, 52, 31, 984);
            this.calendarEventLog.Month.BackgroundImage = null;
            this.calendarEventLog.Month.Colors.Focus.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(211)))), ((int)(((byte)(213)))), ((int)(((byte)(224)))));
            this.calendarEventLog.Month.Colors.Focus.Border = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(198)))), ((int)(((byte)(214)))));
            this.calendarEventLog.Month.Colors.Selected.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(198)))), ((int)(((byte)(214)))));
            this.calendarEventLog.Month.Colors.Selected.Border = System.Drawing.Color.FromArgb(((int)(((byte)(95)))), ((int)(((byte)(97)))), ((int)(((byte)(135)))));
            this.calendarEventLog.Month.DateFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.calendarEventLog.Month.TextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.calendarEventLog.Name = "calendarEventLog";
            this.calendarEventLog.SelectionMode = Pabo.Calendar.mcSelectionMode.One;
            this.calendarEventLog.ShowFooter = false;
            this.calendarEventLog.ShowToday = false;
            this.calendarEventLog.Theme = true;
            this.calendarEventLog.Weekdays.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.calendarEventLog.Weekdays.TextColor = System.Drawing.SystemColors.ControlText;
            this.calendarEventLog.Weeknumbers.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.calendarEventLog.Weeknumbers.TextColor = System.Drawing.Color.FromArgb(((int)(((byte)(166)))), ((int)(((byte)(164)))), ((int)(((byte)(186)))));
            this.calendarEventLog.DayRender += new Pabo.Calendar.DayRenderEventHandler(this.calendarEventLog_DayRender);
            this.calendarEventLog.DayDoubleClick += new Pabo.Calendar.DayClickEventHandler(this.calendarEventLog_DayDoubleClick);
            // 
            // tableLayoutLogging
            // 
            resources.ApplyResources(this.tableLayoutLogging, "tableLayoutLogging");
            this.tableLayoutLogging.Controls.Add(label3, 0, 1);
            this.tableLayoutLogging.Controls.Add(this.checkBoxNetworkInstructionReceived, 2, 2);
            this.tableLayoutLogging.Controls.Add(this.checkBoxNetworkDataReceived, 3, 3);
            this.tableLayoutLogging.Controls.Add(this.checkBoxNetworkInstructionSent, 2, 4);
            this.tableLayoutLogging.Controls.Add(this.checkBoxNetworkDataSent, 3, 5);
            this.tableLayoutLogging.Controls.Add(label1, 1, 2);
            this.tableLayoutLogging.Controls.Add(label2, 1, 7);
            this.tableLayoutLogging.Controls.Add(this.checkBoxSerialDataReceived, 2, 7);
            this.tableLayoutLogging.Controls.Add(this.checkBoxSerialDataSent, 2, 8);
            this.tableLayoutLogging.Name = "tableLayoutLogging";
            // 
            // checkBoxNetworkInstructionReceived
            // 
            resources.ApplyResources(this.checkBoxNetworkInstructionReceived, "checkBoxNetworkInstructionReceived");
            this.tableLayoutLogging.SetColumnSpan(this.checkBoxNetworkInstructionReceived, 2);
            this.checkBoxNetworkInstructionReceived.Name = "checkBoxNetworkInstructionReceived";
            this.checkBoxNetworkInstructionReceived.UseVisualStyleBackColor = true;
            this.checkBoxNetworkInstructionReceived.CheckedChanged += new System.EventHandler(this.checkBoxLoggingOptions_CheckedChanged);
            // 
            // checkBoxNetworkDataReceived
            // 
            resources.ApplyResources(this.checkBoxNetworkDataReceived, "checkBoxNetworkDataReceived");
            this.checkBoxNetworkDataReceived.Name = "checkBoxNetworkDataReceived";
            this.checkBoxNetworkDataReceived.UseVisualStyleBackColor = true;
            // 
            // checkBoxNetworkInstructionSent
            // 
            resources.ApplyResources(this.checkBoxNetworkInstructionSent, "checkBoxNetworkInstructionSent");
            this.tableLayoutLogging.SetColumnSpan(this.checkBoxNetworkInstructionSent, 2);
            this.checkBoxNetworkInstructionSent.Name = "checkBoxNetworkInstructionSent";
            this.checkBoxNetworkInstructionSent.UseVisualStyleBackColor = true;
            this.checkBoxNetworkInstructionSent.CheckedChanged += new System.EventHandler(this.checkBoxLoggingOptions_CheckedChanged);
            // 
            // checkBoxNetworkDataSent
            // 
            resources.ApplyResources(this.checkBoxNetworkDataSent, "checkBoxNetworkDataSent");
            this.checkBoxNetworkDataSent.Name = "checkBoxNetworkDataSent";
            this.checkBoxNetworkDataSent.UseVisualStyleBackColor = true;
            // 
            // checkBoxSerialDataReceived
            // 
            resources.ApplyResources(this.checkBoxSerialDataReceived, "checkBoxSerialDataReceived");
            this.tableLayoutLogging.SetColumnSpan(this.checkBoxSerialDataReceived, 2);
            this.checkBoxSerialDataReceived.Name = "checkBoxSerialDataReceived";
            this.checkBoxSerialDataReceived.UseVisualStyleBackColor = true;
            // 
            // checkBoxSerialDataSent
            // 
            resources.ApplyResources(this.checkBoxSerialDataSent, "checkBoxSerialDataSent");
            this.tableLayoutLogging.SetColumnSpan(this.checkBoxSerialDataSent, 2);
            this.checkBoxSerialDataSent.Name = "checkBoxSerialDataSent";
            this.checkBoxSerialDataSent.UseVisualStyleBackColor = true;
            // 
            // tableLayoutAbout
            // 
            resources.ApplyResources(this.tableLayoutAbout, "tableLayoutAbout");
            this.tableLayoutAbout.BackColor = System.Drawing.Color.White;
            this.tableLayoutAbout.Controls.Add(panelAboutLogo, 0, 3);
            this.tableLayoutAbout.Controls.Add(this.LabelProductName, 1, 0);
            this.tableLayoutAbout.Controls.Add(this.LabelVersion, 1, 1);
            this.tableLayoutAbout.Controls.Add(this.LabelCopyright, 1, 2);
            this.tableLayoutAbout.Controls.Add(this.LabelResourceLanguage, 1, 4);
            this.tableLayoutAbout.Name = "tableLayoutAbout";
            // 
            // panelAboutLogo
            // 
            this.tableLayoutAbout.SetColumnSpan(panelAboutLogo, 2);
            resources.ApplyResources(panelAboutLogo, "panelAboutLogo");
            panelAboutLogo.Name = "panelAboutLogo";
            // 
            // LabelProductName
            // 
            resources.ApplyResources(this.LabelProductName, "LabelProductName");
            this.LabelProductName.ForeColor = System.Drawing.Color.Black;
            this.LabelProductName.Name = "LabelProductName";
            // 
            // LabelVersion
            // 
            resources.ApplyResources(this.LabelVersion, "LabelVersion");
            this.LabelVersion.ForeColor = System.Drawing.Color.Black;
            this.LabelVersion.Name = "LabelVersion";
            // 
            // LabelCopyright
            // 
            resources.ApplyResources(this.LabelCopyright, "LabelCopyright");
            this.LabelCopyright.ForeColor = System.Drawing.Color.Black;
            this.LabelCopyright.Name = "LabelCopyright";
            // 
            // LabelResourceLanguage
            // 
            resources.ApplyResources(this.LabelResourceLanguage, "LabelResourceLanguage");
            this.LabelResourceLanguage.BackColor = System.Drawing.Color.Transparent;
            this.LabelResourceLanguage.ForeColor = System.Drawing.Color.Black;
            this.LabelResourceLanguage.Name = "LabelResourceLanguage";
            // 
            // listViewAssembly
            // 
            this.listViewAssembly.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            colAssembly,
            colVersion,
            colLocation});
            resources.ApplyResources(this.listViewAssembly, "listViewAssembly");
            this.listViewAssembly.FullRowSelect = true;
            this.listViewAssembly.Name = "listViewAssembly";
            this.listViewAssembly.UseCompatibleStateImageBehavior = false;
            this.listViewAssembly.View = System.Windows.Forms.View.Details;
            // 
            // tableLayoutdigiCentral
            // 
            resources.ApplyResources(this.tableLayoutdigiCentral, "tableLayoutdigiCentral");
            this.tableLayoutdigiCentral.Controls.Add(label4, 0, 1);
            this.tableLayoutdigiCentral.Controls.Add(label5, 1, 3);
            this.tableLayoutdigiCentral.Controls.Add(label8, 1, 4);
            this.tableLayoutdigiCentral.Controls.Add(this.textBoxHostName, 2, 3);
            this.tableLayoutdigiCentral.Controls.Add(this.numericPortNumber, 2, 4);
            this.tableLayoutdigiCentral.Controls.Add(this.checkBoxUseProxy, 0, 6);
            this.tableLayoutdigiCentral.Controls.Add(lblSOCKSProxy, 1, 7);
            this.tableLayoutdigiCentral.Controls.Add(lblProxyPortNumber, 1, 8);
            this.tableLayoutdigiCentral.Controls.Add(this.textBoxProxyServer, 2, 7);
            this.tableLayoutdigiCentral.Controls.Add(this.numericProxyPortNumber, 2, 8);
            this.tableLayoutdigiCentral.Controls.Add(this.radioButtonSOCKS4, 1, 9);
            this.tableLayoutdigiCentral.Controls.Add(this.radioButtonSOCKS5, 2, 9);
            this.tableLayoutdigiCentral.Controls.Add(lblProxyUsername, 1, 10);
            this.tableLayoutdigiCentral.Controls.Add(this.textBoxProxyUsername, 2, 10);
            this.tableLayoutdigiCentral.Controls.Add(lblProxyPassword, 1, 11);
            this.tableLayoutdigiCentral.Controls.Add(this.textBoxProxyPassword, 2, 11);
            this.tableLayoutdigiCentral.Name = "tableLayoutdigiCentral";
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
            this.tableLayoutdigiCentral.SetColumnSpan(this.checkBoxUseProxy, 3);
            this.checkBoxUseProxy.Name = "checkBoxUseProxy";
            this.checkBoxUseProxy.UseVisualStyleBackColor = true;
            this.checkBoxUseProxy.CheckedChanged += new System.EventHandler(this.checkBoxUseProxy_CheckedChanged);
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
            // tableLayoutCompanyCards
            // 
            resources.ApplyResources(this.tableLayoutCompanyCards, "tableLayoutCompanyCards");
            this.tableLayoutCompanyCards.Controls.Add(this.listViewCompanyCards, 0, 1);
            this.tableLayoutCompanyCards.Controls.Add(toolStripCompanyCards, 0, 0);
            this.tableLayoutCompanyCards.Name = "tableLayoutCompanyCards";
            // 
            // listViewCompanyCards
            // 
            this.listViewCompanyCards.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listViewCompanyCards.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnHeader7,
            columnHeader5,
            columnHeader6,
            columnHeader8});
            resources.ApplyResources(this.listViewCompanyCards, "listViewCompanyCards");
            this.listViewCompanyCards.FullRowSelect = true;
            this.listViewCompanyCards.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewCompanyCards.HideSelection = false;
            this.listViewCompanyCards.MultiSelect = false;
            this.listViewCompanyCards.Name = "listViewCompanyCards";
            this.listViewCompanyCards.UseCompatibleStateImageBehavior = false;
            this.listViewCompanyCards.View = System.Windows.Forms.View.Details;
            this.listViewCompanyCards.SelectedIndexChanged += new System.EventHandler(this.listViewCompanyCards_SelectedIndexChanged);
            this.listViewCompanyCards.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listViewCompanyCards_MouseDoubleClick);
            // 
            // toolStripCompanyCards
            // 
            toolStripCompanyCards.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            toolStripCompanyCards.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonEdit,
            this.toolStripButtonDelete,
            toolStripSeparator1,
            this.toolStripButtonFlashLED});
            resources.ApplyResources(toolStripCompanyCards, "toolStripCompanyCards");
            toolStripCompanyCards.Name = "toolStripCompanyCards";
            toolStripCompanyCards.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // toolStripButtonEdit
            // 
            this.toolStripButtonEdit.Image = global::digiCentralAuthenticateConfiguration.Properties.Resources.pencil;
            resources.ApplyResources(this.toolStripButtonEdit, "toolStripButtonEdit");
            this.toolStripButtonEdit.Name = "toolStripButtonEdit";
            this.toolStripButtonEdit.Click += new System.EventHandler(this.toolStripButtonEdit_Click);
            // 
            // toolStripButtonDelete
            // 
            this.toolStripButtonDelete.Image = global::digiCentralAuthenticateConfiguration.Properties.Resources.cross;
            resources.ApplyResources(this.toolStripButtonDelete, "toolStripButtonDelete");
            this.toolStripButtonDelete.Name = "toolStripButtonDelete";
            this.toolStripButtonDelete.Click += new System.EventHandler(this.toolStripButtonDelete_Click);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButtonFlashLED
            // 
            this.toolStripButtonFlashLED.Image = global::digiCentralAuthenticateConfiguration.Properties.Resources.light_bulb;
            resources.ApplyResources(this.toolStripButtonFlashLED, "toolStripButtonFlashLED");
            this.toolStripButtonFlashLED.Name = "toolStripButtonFlashLED";
            this.toolStripButtonFlashLED.Click += new System.EventHandler(this.toolStripButtonFlashLED_Click);
            // 
            // columnHeader5
            // 
            resources.ApplyResources(columnHeader5, "columnHeader5");
            // 
            // columnHeader6
            // 
            resources.ApplyResources(columnHeader6, "columnHeader6");
            // 
            // columnHeader7
            // 
            resources.ApplyResources(columnHeader7, "columnHeader7");
            // 
            // columnHeader8
            // 
            resources.ApplyResources(columnHeader8, "columnHeader8");
            // 
            // columnHeader1
            // 
            resources.ApplyResources(columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(columnHeader3, "columnHeader3");
            // 
            // columnHeader4
            // 
            resources.ApplyResources(columnHeader4, "columnHeader4");
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            this.tableLayoutLogging.SetColumnSpan(label3, 4);
            label3.Name = "label3";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // colAssembly
            // 
            resources.ApplyResources(colAssembly, "colAssembly");
            // 
            // colVersion
            // 
            resources.ApplyResources(colVersion, "colVersion");
            // 
            // colLocation
            // 
            resources.ApplyResources(colLocation, "colLocation");
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            this.tableLayoutdigiCentral.SetColumnSpan(label4, 4);
            label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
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
            // Wizard
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutLogging);
            this.Controls.Add(this.tableLayoutAbout);
            this.Controls.Add(this.tableLayoutEventLog);
            this.Controls.Add(this.tableLayoutCompanyCards);
            this.Controls.Add(this.tableLayoutdigiCentral);
            this.Controls.Add(this.listViewServices);
            this.Controls.Add(this.listViewAssembly);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.labelServiceStatus);
            this.Controls.Add(this.treeView);
            this.Name = "Wizard";
            this.contextMenuServices.ResumeLayout(false);
            this.tableLayoutEventLog.ResumeLayout(false);
            this.tableLayoutEventLog.PerformLayout();
            this.tableLayoutLogging.ResumeLayout(false);
            this.tableLayoutLogging.PerformLayout();
            this.tableLayoutAbout.ResumeLayout(false);
            this.tableLayoutAbout.PerformLayout();
            this.tableLayoutdigiCentral.ResumeLayout(false);
            this.tableLayoutdigiCentral.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericPortNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericProxyPortNumber)).EndInit();
            this.tableLayoutCompanyCards.ResumeLayout(false);
            this.tableLayoutCompanyCards.PerformLayout();
            toolStripCompanyCards.ResumeLayout(false);
            toolStripCompanyCards.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TreeView treeView;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ListView listViewServices;
        private System.Windows.Forms.ContextMenuStrip contextMenuServices;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemStart;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemStop;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemProperties;
        private System.Windows.Forms.Label labelServiceStatus;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.TableLayoutPanel tableLayoutEventLog;
        private System.Windows.Forms.LinkLabel linkLabelLogFolder;
        private Pabo.Calendar.MonthCalendar calendarEventLog;
        private System.Windows.Forms.TableLayoutPanel tableLayoutLogging;
        private System.Windows.Forms.CheckBox checkBoxNetworkInstructionReceived;
        private System.Windows.Forms.CheckBox checkBoxNetworkDataReceived;
        private System.Windows.Forms.CheckBox checkBoxNetworkInstructionSent;
        private System.Windows.Forms.CheckBox checkBoxNetworkDataSent;
        private System.Windows.Forms.CheckBox checkBoxSerialDataReceived;
        private System.Windows.Forms.CheckBox checkBoxSerialDataSent;
        private System.Windows.Forms.TableLayoutPanel tableLayoutAbout;
        private System.Windows.Forms.Label LabelProductName;
        private System.Windows.Forms.Label LabelVersion;
        private System.Windows.Forms.Label LabelCopyright;
        private System.Windows.Forms.Label LabelResourceLanguage;
        private System.Windows.Forms.ListView listViewAssembly;
        private System.Windows.Forms.TableLayoutPanel tableLayoutdigiCentral;
        private System.Windows.Forms.TextBox textBoxHostName;
        private System.Windows.Forms.NumericUpDown numericPortNumber;
        private System.Windows.Forms.CheckBox checkBoxUseProxy;
        private System.Windows.Forms.TextBox textBoxProxyServer;
        private System.Windows.Forms.NumericUpDown numericProxyPortNumber;
        private System.Windows.Forms.RadioButton radioButtonSOCKS4;
        private System.Windows.Forms.RadioButton radioButtonSOCKS5;
        private System.Windows.Forms.TextBox textBoxProxyUsername;
        private System.Windows.Forms.TextBox textBoxProxyPassword;
        private System.Windows.Forms.TableLayoutPanel tableLayoutCompanyCards;
        private System.Windows.Forms.ToolStripButton toolStripButtonEdit;
        private System.Windows.Forms.ToolStripButton toolStripButtonDelete;
        private System.Windows.Forms.ListView listViewCompanyCards;
        private System.Windows.Forms.ToolStripButton toolStripButtonFlashLED;
    }
}
