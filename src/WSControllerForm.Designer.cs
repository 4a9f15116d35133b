namespace BluStack
{
    partial class WSControllerForm
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.radTitleBar1 = new Telerik.WinControls.UI.RadTitleBar();
            this.radPanel1 = new Telerik.WinControls.UI.RadPanel();
            this.gBDiscoverable = new System.Windows.Forms.GroupBox();
            this.rBtnNonDiscoverable = new Telerik.WinControls.UI.RadRadioButton();
            this.rBtnLimitedDiscoverable = new Telerik.WinControls.UI.RadRadioButton();
            this.rBtnGeneralDiscoverable = new Telerik.WinControls.UI.RadRadioButton();
            this.gBSecurityModes = new System.Windows.Forms.GroupBox();
            this.rBtnSecMode1 = new Telerik.WinControls.UI.RadRadioButton();
            this.rBtnSecMode2 = new Telerik.WinControls.UI.RadRadioButton();
            this.rBtnSecMode3 = new Telerik.WinControls.UI.RadRadioButton();
            this.gBConnectability = new System.Windows.Forms.GroupBox();
            this.rBtnConnectable = new Telerik.WinControls.UI.RadCheckBox();
            this.rBtnPairable = new Telerik.WinControls.UI.RadCheckBox();
            this.rBtnSendVCard = new Telerik.WinControls.UI.RadCheckBox();
            this.gBDeviceDiscovery = new System.Windows.Forms.GroupBox();
            this.rListDiscoveredDevices = new Telerik.WinControls.UI.RadListBox();
            this.menuDiscoveredDevices = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.sendFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.pullToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exchangeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sepStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.FTPClientToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.propertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rWBDiscovery = new Telerik.WinControls.UI.RadWaitingBar();
            this.rBtnDiscover = new Telerik.WinControls.UI.RadButton();
            this.label1 = new System.Windows.Forms.Label();
            this.rLblStatus = new Telerik.WinControls.UI.RadLabel();
            this.rWBDeviceOperation = new Telerik.WinControls.UI.RadWaitingBar();
            this.radButton1 = new Telerik.WinControls.UI.RadButton();
            this.ilClassOfDevices = new System.Windows.Forms.ImageList(this.components);
            this.bWDiscoverDevices = new System.ComponentModel.BackgroundWorker();
            this.bWSendFile = new System.ComponentModel.BackgroundWorker();
            this.bWNameDiscovery = new System.ComponentModel.BackgroundWorker();
            this.TGAP104 = new System.Windows.Forms.Timer(this.components);
            this.roundRectShape1 = new Telerik.WinControls.RoundRectShape();
            this.desertTheme1 = new Telerik.WinControls.Themes.DesertTheme();
            this.radPanel1.SuspendLayout();
            this.gBDiscoverable.SuspendLayout();
            this.gBSecurityModes.SuspendLayout();
            this.gBConnectability.SuspendLayout();
            this.gBDeviceDiscovery.SuspendLayout();
            this.menuDiscoveredDevices.SuspendLayout();
            this.SuspendLayout();
            // 
            // radTitleBar1
            // 
            this.radTitleBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.radTitleBar1.Location = new System.Drawing.Point(0, 0);
            this.radTitleBar1.Name = "radTitleBar1";
            this.radTitleBar1.Size = new System.Drawing.Size(520, 24);
            this.radTitleBar1.TabIndex = 0;
            this.radTitleBar1.Text = "BluStack";
            this.radTitleBar1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // radPanel1
            // 
            this.radPanel1.Controls.Add(this.gBDiscoverable);
            this.radPanel1.Controls.Add(this.gBSecurityModes);
            this.radPanel1.Controls.Add(this.gBConnectability);
            this.radPanel1.Controls.Add(this.gBDeviceDiscovery);
            this.radPanel1.Controls.Add(this.label1);
            this.radPanel1.Controls.Add(this.rLblStatus);
            this.radPanel1.Controls.Add(this.rWBDeviceOperation);
            this.radPanel1.Controls.Add(this.radButton1);
            this.radPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radPanel1.Location = new System.Drawing.Point(0, 24);
            this.radPanel1.Name = "radPanel1";
            this.radPanel1.Size = new System.Drawing.Size(520, 446);
            this.radPanel1.TabIndex = 1;
            // 
            // gBDiscoverable
            // 
            this.gBDiscoverable.Controls.Add(this.rBtnNonDiscoverable);
            this.gBDiscoverable.Controls.Add(this.rBtnLimitedDiscoverable);
            this.gBDiscoverable.Controls.Add(this.rBtnGeneralDiscoverable);
            this.gBDiscoverable.Location = new System.Drawing.Point(12, 8);
            this.gBDiscoverable.Name = "gBDiscoverable";
            this.gBDiscoverable.Size = new System.Drawing.Size(158, 100);
            this.gBDiscoverable.TabIndex = 0;
            this.gBDiscoverable.TabStop = false;
            this.gBDiscoverable.Text = "Discoverability";
            // 
            // rBtnNonDiscoverable
            // 
            this.rBtnNonDiscoverable.Location = new System.Drawing.Point(12, 20);
            this.rBtnNonDiscoverable.Name = "rBtnNonDiscoverable";
            this.rBtnNonDiscoverable.Size = new System.Drawing.Size(140, 22);
            this.rBtnNonDiscoverable.TabIndex = 0;
            this.rBtnNonDiscoverable.Text = "Non";
            this.rBtnNonDiscoverable.ToggleStateChanged += new Telerik.WinControls.UI.StateChangedEventHandler(this.rBtnNonDiscoverable_ToggleStateChanged);
            // 
            // rBtnLimitedDiscoverable
            // 
            this.rBtnLimitedDiscoverable.Location = new System.Drawing.Point(12, 44);
            this.rBtnLimitedDiscoverable.Name = "rBtnLimitedDiscoverable";
            this.rBtnLimitedDiscoverable.Size = new System.Drawing.Size(140, 22);
            this.rBtnLimitedDiscoverable.TabIndex = 1;
            this.rBtnLimitedDiscoverable.Text = "Limited";
            this.rBtnLimitedDiscoverable.ToggleStateChanged += new Telerik.WinControls.UI.StateChangedEventHandler(this.rBtnLimitedDiscoverable_ToggleStateChanged);
            // 
            // rBtnGeneralDiscoverable
            // 
            this.rBtnGeneralDiscoverable.Location = new System.Drawing.Point(12, 68);
            this.rBtnGeneralDiscoverable.Name = "rBtnGeneralDiscoverable";
            this.rBtnGeneralDiscoverable.Size = new System.Drawing.Size(140, 22);
            this.rBtnGeneralDiscoverable.TabIndex = 2;
            this.rBtnGeneralDiscoverable.Text = "General";
            this.rBtnGeneralDiscoverable.ToggleStateChanged += new Telerik.WinControls.UI.StateChangedEventHandler(this.rBtnGeneralDiscoverable_ToggleStateChanged);
            // 
            // gBSecurityModes
            // 
            this.gBSecurityModes.Controls.Add(this.rBtnSecMode1);
            this.gBSecurityModes.Controls.Add(this.rBtnSecMode2);
            this.gBSecurityModes.Controls.Add(this.rBtnSecMode3);
            this.gBSecurityModes.Location = new System.Drawing.Point(181, 8);
            this.gBSecurityModes.Name = "gBSecurityModes";
            this.gBSecurityModes.Size = new System.Drawing.Size(158, 100);
            this.gBSecurityModes.TabIndex = 1;
            this.gBSecurityModes.TabStop = false;
            this.gBSecurityModes.Text = "Security Mode";
            // 
            // rBtnSecMode1
            // 
            this.rBtnSecMode1.Location = new System.Drawing.Point(12, 20);
            this.rBtnSecMode1.Name = "rBtnSecMode1";
            this.rBtnSecMode1.Size = new System.Drawing.Size(140, 22);
            this.rBtnSecMode1.TabIndex = 0;
            this.rBtnSecMode1.Text = "Mode 1 (Non secure)";
            this.rBtnSecMode1.ToggleStateChanged += new Telerik.WinControls.UI.StateChangedEventHandler(this.rBtnSecMode1_ToggleStateChanged);
            // 
            // rBtnSecMode2
            // 
            this.rBtnSecMode2.Location = new System.Drawing.Point(12, 44);
            this.rBtnSecMode2.Name = "rBtnSecMode2";
            this.rBtnSecMode2.Size = new System.Drawing.Size(140, 22);
            this.rBtnSecMode2.TabIndex = 1;
            this.rBtnSecMode2.Text = "Mode 2 (Service level)";
            this.rBtnSecMode2.ToggleStateChanged += new Telerik.WinControls.UI.StateChangedEventHandler(this.rBtnSecMode2_ToggleStateChanged);
            // 
            // rBtnSecMode3
            // 
            this.rBtnSecMode3.Location = new System.Drawing.Point(12, 68);
            this.rBtnSecMode3.Name = "rBtnSecMode3";
            this.rBtnSecMode3.Size = new System.Drawing.Size(140, 22);
            this.rBtnSecMode3.TabIndex = 2;
            this.rBtnSecMode3.Text = "Mode 3 (Link level)";
            this.rBtnSecMode3.ToggleStateChanged += new Telerik.WinControls.UI.StateChangedEventHandler(this.rBtnSecMode3_ToggleStateChanged);
            // 
            // gBConnectability
            // 
            this.gBConnectability.Controls.Add(this.rBtnConnectable);
            this.gBConnectability.Controls.Add(this.rBtnPairable);
            this.gBConnectability.Controls.Add(this.rBtnSendVCard);
            this.gBConnectability.Location = new System.Drawing.Point(350, 8);
            this.gBConnectability.Name = "gBConnectability";
            this.gBConnectability.Size = new System.Drawing.Size(158, 100);
            this.gBConnectability.TabIndex = 2;
            this.gBConnectability.TabStop = false;
            this.gBConnectability.Text = "Connectability";
            // 
            // rBtnConnectable
            // 
            this.rBtnConnectable.Location = new System.Drawing.Point(12, 20);
            this.rBtnConnectable.Name = "rBtnConnectable";
            this.rBtnConnectable.Size = new System.Drawing.Size(140, 22);
            this.rBtnConnectable.TabIndex = 0;
            this.rBtnConnectable.Text = "Connectable";
            this.rBtnConnectable.ToggleStateChanged += new Telerik.WinControls.UI.StateChangedEventHandler(this.rBtnConnectable_ToggleStateChanged);
            // 
            // rBtnPairable
            // 
            this.rBtnPairable.Location = new System.Drawing.Point(12, 44);
            this.rBtnPairable.Name = "rBtnPairable";
            this.rBtnPairable.Size = new System.Drawing.Size(140, 22);
            this.rBtnPairable.TabIndex = 1;
            this.rBtnPairable.Text = "Pairable";
            this.rBtnPairable.ToggleStateChanged += new Telerik.WinControls.UI.StateChangedEventHandler(this.rBtnPairable_ToggleStateChanged);
            // 
            // rBtnSendVCard
            // 
            this.rBtnSendVCard.Location = new System.Drawing.Point(12, 68);
            this.rBtnSendVCard.Name = "rBtnSendVCard";
            this.rBtnSendVCard.Size = new System.Drawing.Size(140, 22);
            this.rBtnSendVCard.TabIndex = 2;
            this.rBtnSendVCard.Text = "Send vCard";
            this.rBtnSendVCard.ToggleStateChanged += new Telerik.WinControls.UI.StateChangedEventHandler(this.rBtnSendVCard_ToggleStateChanged);
            // 
            // gBDeviceDiscovery
            // 
            this.gBDeviceDiscovery.Controls.Add(this.rListDiscoveredDevices);
            this.gBDeviceDiscovery.Controls.Add(this.rWBDiscovery);
            this.gBDeviceDiscovery.Controls.Add(this.rBtnDiscover);
            this.gBDeviceDiscovery.Location = new System.Drawing.Point(12, 116);
            this.gBDeviceDiscovery.Name = "gBDeviceDiscovery";
            this.gBDeviceDiscovery.Size = new System.Drawing.Size(496, 272);
            this.gBDeviceDiscovery.TabIndex = 3;
            this.gBDeviceDiscovery.TabStop = false;
            this.gBDeviceDiscovery.Text = "Device Discovery";
            // 
            // rListDiscoveredDevices
            // 
            this.rListDiscoveredDevices.ContextMenuStrip = this.menuDiscoveredDevices;
            this.rListDiscoveredDevices.Location = new System.Drawing.Point(12, 20);
            this.rListDiscoveredDevices.Name = "rListDiscoveredDevices";
            this.rListDiscoveredDevices.Size = new System.Drawing.Size(472, 204);
            this.rListDiscoveredDevices.TabIndex = 0;
            // 
            // menuDiscoveredDevices
            // 
            this.menuDiscoveredDevices.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sendFileToolStripMenuItem,
            this.toolStripMenuItem1,
            this.sepStripMenuItem1,
            this.FTPClientToolStripMenuItem,
            this.toolStripSeparator1,
            this.propertiesToolStripMenuItem});
            this.menuDiscoveredDevices.Name = "menuDiscoveredDevices";
            this.menuDiscoveredDevices.Size = new System.Drawing.Size(160, 104);
            // 
            // sendFileToolStripMenuItem
            // 
            this.sendFileToolStripMenuItem.Name = "sendFileToolStripMenuItem";
            this.sendFileToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.sendFileToolStripMenuItem.Text = "Send File";
            this.sendFileToolStripMenuItem.Click += new System.EventHandler(this.sendFileToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pullToolStripMenuItem,
            this.exchangeToolStripMenuItem});
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(159, 22);
            this.toolStripMenuItem1.Text = "Business Card";
            // 
            // pullToolStripMenuItem
            // 
            this.pullToolStripMenuItem.Name = "pullToolStripMenuItem";
            this.pullToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.pullToolStripMenuItem.Text = "Pull";
            this.pullToolStripMenuItem.Click += new System.EventHandler(this.pullToolStripMenuItem_Click);
            // 
            // exchangeToolStripMenuItem
            // 
            this.exchangeToolStripMenuItem.Name = "exchangeToolStripMenuItem";
            this.exchangeToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.exchangeToolStripMenuItem.Text = "Exchange";
            this.exchangeToolStripMenuItem.Click += new System.EventHandler(this.exchangeToolStripMenuItem_Click);
            // 
            // sepStripMenuItem1
            // 
            this.sepStripMenuItem1.Name = "sepStripMenuItem1";
            this.sepStripMenuItem1.Size = new System.Drawing.Size(156, 6);
            // 
            // FTPClientToolStripMenuItem
            // 
            this.FTPClientToolStripMenuItem.Name = "FTPClientToolStripMenuItem";
            this.FTPClientToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.FTPClientToolStripMenuItem.Text = "FTP Client";
            this.FTPClientToolStripMenuItem.Click += new System.EventHandler(this.FTPClientToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(156, 6);
            // 
            // propertiesToolStripMenuItem
            // 
            this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
            this.propertiesToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.propertiesToolStripMenuItem.Text = "Properties";
            this.propertiesToolStripMenuItem.Click += new System.EventHandler(this.propertiesToolStripMenuItem_Click);
            // 
            // rWBDiscovery
            // 
            this.rWBDiscovery.Location = new System.Drawing.Point(12, 232);
            this.rWBDiscovery.Name = "rWBDiscovery";
            this.rWBDiscovery.Size = new System.Drawing.Size(360, 28);
            this.rWBDiscovery.TabIndex = 1;
            // 
            // rBtnDiscover
            // 
            this.rBtnDiscover.Location = new System.Drawing.Point(384, 232);
            this.rBtnDiscover.Name = "rBtnDiscover";
            this.rBtnDiscover.Size = new System.Drawing.Size(100, 28);
            this.rBtnDiscover.TabIndex = 2;
            this.rBtnDiscover.Text = "Discover";
            this.rBtnDiscover.Click += new System.EventHandler(this.rBtnDiscover_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 400);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Status:";
            // 
            // rLblStatus
            // 
            this.rLblStatus.Location = new System.Drawing.Point(60, 396);
            this.rLblStatus.Name = "rLblStatus";
            this.rLblStatus.Size = new System.Drawing.Size(300, 20);
            this.rLblStatus.TabIndex = 5;
            this.rLblStatus.Text = "Ready";
            this.rLblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // rWBDeviceOperation
            // 
            this.rWBDeviceOperation.Location = new System.Drawing.Point(12, 420);
            this.rWBDeviceOperation.Name = "rWBDeviceOperation";
            this.rWBDeviceOperation.Size = new System.Drawing.Size(360, 18);
            this.rWBDeviceOperation.TabIndex = 6;
            // 
            // radButton1
            // 
            this.radButton1.Location = new System.Drawing.Point(384, 400);
            this.radButton1.Name = "radButton1";
            this.radButton1.Size = new System.Drawing.Size(124, 32);
            this.radButton1.TabIndex = 7;
            this.radButton1.Text = "Share Folder";
            this.radButton1.Click += new System.EventHandler(this.radButton1_Click);
            // 
            // ilClassOfDevices
            // 
            this.ilClassOfDevices.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.ilClassOfDevices.ImageSize = new System.Drawing.Size(24, 24);
            this.ilClassOfDevices.TransparentColor = System.Drawing.Color.Transparent;
            this.ilClassOfDevices.Images.AddStrip(new System.Drawing.Bitmap(552, 24));
            // 
            // bWDiscoverDevices
            // 
            this.bWDiscoverDevices.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bWDiscoverDevices_DoWork);
            this.bWDiscoverDevices.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bWDiscoverDevices_RunWorkerCompleted);
            // 
            // bWSendFile
            // 
            this.bWSendFile.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bWSendFile_DoWork);
            this.bWSendFile.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bWSendFile_RunWorkerCompleted);
            // 
            // bWNameDiscovery
            // 
            this.bWNameDiscovery.WorkerReportsProgress = true;
            this.bWNameDiscovery.WorkerSupportsCancellation = true;
            this.bWNameDiscovery.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bWNameDiscovery_DoWork);
            this.bWNameDiscovery.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bWNameDiscovery_ProgressChanged);
            this.bWNameDiscovery.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bWNameDiscovery_RunWorkerCompleted);
            // 
            // TGAP104
            // 
            this.TGAP104.Interval = 1000;
            this.TGAP104.Tick += new System.EventHandler(this.TGAP104_Tick);
            // 
            // WSControllerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(520, 470);
            this.Controls.Add(this.radPanel1);
            this.Controls.Add(this.radTitleBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "WSControllerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BluStack";
            this.radPanel1.ResumeLayout(false);
            this.radPanel1.PerformLayout();
            this.gBDiscoverable.ResumeLayout(false);
            this.gBSecurityModes.ResumeLayout(false);
            this.gBConnectability.ResumeLayout(false);
            this.gBDeviceDiscovery.ResumeLayout(false);
            this.menuDiscoveredDevices.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
