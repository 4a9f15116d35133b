namespace BluStack
{
    partial class FTPClientForm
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
            this.radTxtRemoteDevice = new Telerik.WinControls.UI.RadTextBox();
            this.radBtnConnect = new Telerik.WinControls.UI.RadButton();
            this.radBtnDisconnect = new Telerik.WinControls.UI.RadButton();
            this.radPanel2 = new Telerik.WinControls.UI.RadPanel();
            this.radBtnUp = new Telerik.WinControls.UI.RadButton();
            this.radBtnHome = new Telerik.WinControls.UI.RadButton();
            this.radBtnDelete = new Telerik.WinControls.UI.RadButton();
            this.radBtnAbort = new Telerik.WinControls.UI.RadButton();
            this.dgFolderListing = new System.Windows.Forms.DataGridView();
            this.radPanel3 = new Telerik.WinControls.UI.RadPanel();
            this.radtxtFTPOperationsLog = new Telerik.WinControls.UI.RadTextBox();
            this.radStatusStrip1 = new Telerik.WinControls.UI.RadStatusStrip();
            this.radLblFTPClientStatus = new Telerik.WinControls.UI.RadLabelElement();
            this.radToolStripSeparatorItem1 = new Telerik.WinControls.UI.RadToolStripSeparatorItem();
            this.radLblFTPClientSession = new Telerik.WinControls.UI.RadLabelElement();
            this.radToolStripSeparatorItem2 = new Telerik.WinControls.UI.RadToolStripSeparatorItem();
            this.radPBFTPStatus = new Telerik.WinControls.UI.RadProgressBarElement();
            this.radLblFileStatus = new Telerik.WinControls.UI.RadLabelElement();
            this.radToolStripSeparatorItem3 = new Telerik.WinControls.UI.RadToolStripSeparatorItem();
            this.radLabelElement1 = new Telerik.WinControls.UI.RadLabelElement();
            this.radTBPacketSize = new Telerik.WinControls.UI.RadTrackBarElement();
            this.radLblObexPacketSize = new Telerik.WinControls.UI.RadLabelElement();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.bWConnect = new System.ComponentModel.BackgroundWorker();
            this.radPanel1.SuspendLayout();
            this.radPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgFolderListing)).BeginInit();
            this.radPanel3.SuspendLayout();
            this.radStatusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // radTitleBar1
            // 
            this.radTitleBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.radTitleBar1.Location = new System.Drawing.Point(0, 0);
            this.radTitleBar1.Name = "radTitleBar1";
            this.radTitleBar1.Size = new System.Drawing.Size(640, 24);
            this.radTitleBar1.TabIndex = 0;
            this.radTitleBar1.Text = "FTP Client";
            this.radTitleBar1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // radPanel1
            // 
            this.radPanel1.Controls.Add(this.radTxtRemoteDevice);
            this.radPanel1.Controls.Add(this.radBtnConnect);
            this.radPanel1.Controls.Add(this.radBtnDisconnect);
            this.radPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.radPanel1.Location = new System.Drawing.Point(0, 24);
            this.radPanel1.Name = "radPanel1";
            this.radPanel1.Size = new System.Drawing.Size(640, 44);
            this.radPanel1.TabIndex = 1;
            // 
            // radTxtRemoteDevice
            // 
            this.radTxtRemoteDevice.Location = new System.Drawing.Point(12, 12);
            this.radTxtRemoteDevice.Name = "radTxtRemoteDevice";
            this.radTxtRemoteDevice.ReadOnly = true;
            this.radTxtRemoteDevice.Size = new System.Drawing.Size(380, 20);
            this.radTxtRemoteDevice.TabIndex = 0;
            // 
            // radBtnConnect
            // 
            this.radBtnConnect.Location = new System.Drawing.Point(408, 8);
            this.radBtnConnect.Name = "radBtnConnect";
            this.radBtnConnect.Size = new System.Drawing.Size(104, 28);
            this.radBtnConnect.TabIndex = 1;
            this.radBtnConnect.Text = "Connect";
            this.radBtnConnect.Click += new System.EventHandler(this.radBtnConnect_Click);
            // 
            // radBtnDisconnect
            // 
            this.radBtnDisconnect.Enabled = false;
            this.radBtnDisconnect.Location = new System.Drawing.Point(524, 8);
            this.radBtnDisconnect.Name = "radBtnDisconnect";
            this.radBtnDisconnect.Size = new System.Drawing.Size(104, 28);
            this.radBtnDisconnect.TabIndex = 2;
            this.radBtnDisconnect.Text = "Disconnect";
            this.radBtnDisconnect.Click += new System.EventHandler(this.radBtnDisconnect_Click);
            // 
            // radPanel2
            // 
            this.radPanel2.Controls.Add(this.radBtnUp);
            this.radPanel2.Controls.Add(this.radBtnHome);
            this.radPanel2.Controls.Add(this.radBtnDelete);
            this.radPanel2.Controls.Add(this.radBtnAbort);
            this.radPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.radPanel2.Location = new System.Drawing.Point(0, 68);
            this.radPanel2.Name = "radPanel2";
            this.radPanel2.Size = new System.Drawing.Size(640, 40);
            this.radPanel2.TabIndex = 2;
            // 
            // radBtnUp
            // 
            this.radBtnUp.Enabled = false;
            this.radBtnUp.Location = new System.Drawing.Point(12, 6);
            this.radBtnUp.Name = "radBtnUp";
            this.radBtnUp.Size = new System.Drawing.Size(80, 28);
            this.radBtnUp.TabIndex = 0;
            this.radBtnUp.Text = "Up";
            this.radBtnUp.Click += new System.EventHandler(this.radBtnUp_Click);
            // 
            // radBtnHome
            // 
            this.radBtnHome.Enabled = false;
            this.radBtnHome.Location = new System.Drawing.Point(100, 6);
            this.radBtnHome.Name = "radBtnHome";
            this.radBtnHome.Size = new System.Drawing.Size(80, 28);
            this.radBtnHome.TabIndex = 1;
            this.radBtnHome.Text = "Home";
            this.radBtnHome.Click += new System.EventHandler(this.radBtnHome_Click);
            // 
            // radBtnDelete
            // 
            this.radBtnDelete.Enabled = false;
            this.radBtnDelete.Location = new System.Drawing.Point(188, 6);
            this.radBtnDelete.Name = "radBtnDelete";
            this.radBtnDelete.Size = new System.Drawing.Size(80, 28);
            this.radBtnDelete.TabIndex = 2;
            this.radBtnDelete.Text = "Delete";
            this.radBtnDelete.Click += new System.EventHandler(this.radBtnDelete_Click);
            // 
            // radBtnAbort
            // 
            this.radBtnAbort.Enabled = false;
            this.radBtnAbort.Location = new System.Drawing.Point(276, 6);
            this.radBtnAbort.Name = "radBtnAbort";
            this.radBtnAbort.Size = new System.Drawing.Size(80, 28);
            this.radBtnAbort.TabIndex = 3;
            this.radBtnAbort.Text = "Abort";
            this.radBtnAbort.Click += new System.EventHandler(this.radBtnAbort_Click);
            // 
            // dgFolderListing
            // 
            this.dgFolderListing.AllowDrop = true;
            this.dgFolderListing.AllowUserToAddRows = false;
            this.dgFolderListing.AllowUserToDeleteRows = false;
            this.dgFolderListing.AllowUserToResizeRows = false;
            this.dgFolderListing.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgFolderListing.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgFolderListing.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgFolderListing.Location = new System.Drawing.Point(0, 108);
            this.dgFolderListing.MultiSelect = false;
            this.dgFolderListing.Name = "dgFolderListing";
            this.dgFolderListing.ReadOnly = true;
            this.dgFolderListing.RowHeadersVisible = false;
            this.dgFolderListing.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgFolderListing.Size = new System.Drawing.Size(640, 278);
            this.dgFolderListing.TabIndex = 3;
            this.dgFolderListing.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgFolderListing_CellDoubleClick);
            this.dgFolderListing.DragDrop += new System.Windows.Forms.DragEventHandler(this.dgFolderListing_DragDrop);
            this.dgFolderListing.DragEnter += new System.Windows.Forms.DragEventHandler(this.dgFolderListing_DragEnter);
            // 
            // radPanel3
            // 
            this.radPanel3.Controls.Add(this.radtxtFTPOperationsLog);
            this.radPanel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.radPanel3.Location = new System.Drawing.Point(0, 386);
            this.radPanel3.Name = "radPanel3";
            this.radPanel3.Size = new System.Drawing.Size(640, 110);
            this.radPanel3.TabIndex = 4;
            // 
            // radtxtFTPOperationsLog
            // 
            this.radtxtFTPOperationsLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radtxtFTPOperationsLog.Location = new System.Drawing.Point(0, 0);
            this.radtxtFTPOperationsLog.Multiline = true;
            this.radtxtFTPOperationsLog.Name = "radtxtFTPOperationsLog";
            this.radtxtFTPOperationsLog.ReadOnly = true;
            this.radtxtFTPOperationsLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.radtxtFTPOperationsLog.Size = new System.Drawing.Size(640, 110);
            this.radtxtFTPOperationsLog.TabIndex = 0;
            // 
            // radStatusStrip1
            // 
            this.radStatusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.radLblFTPClientStatus,
            this.radToolStripSeparatorItem1,
            this.radLblFTPClientSession,
            this.radToolStripSeparatorItem2,
            this.radPBFTPStatus,
            this.radLblFileStatus,
            this.radToolStripSeparatorItem3,
            this.radLabelElement1,
            this.radTBPacketSize,
            this.radLblObexPacketSize});
            this.radStatusStrip1.Location = new System.Drawing.Point(0, 496);
            this.radStatusStrip1.Name = "radStatusStrip1";
            this.radStatusStrip1.Size = new System.Drawing.Size(640, 24);
            this.radStatusStrip1.TabIndex = 5;
            // 
            // radLblFTPClientStatus
            // 
            this.radLblFTPClientStatus.Name = "radLblFTPClientStatus";
            this.radLblFTPClientStatus.Size = new System.Drawing.Size(80, 19);
            this.radLblFTPClientStatus.Text = "Disconnected";
            // 
            // radToolStripSeparatorItem1
            // 
            this.radToolStripSeparatorItem1.Name = "radToolStripSeparatorItem1";
            this.radToolStripSeparatorItem1.Size = new System.Drawing.Size(6, 22);
            // 
            // radLblFTPClientSession
            // 
            this.radLblFTPClientSession.Name = "radLblFTPClientSession";
            this.radLblFTPClientSession.Size = new System.Drawing.Size(90, 19);
            this.radLblFTPClientSession.Text = "Session ID:     ";
            // 
            // radToolStripSeparatorItem2
            // 
            this.radToolStripSeparatorItem2.Name = "radToolStripSeparatorItem2";
            this.radToolStripSeparatorItem2.Size = new System.Drawing.Size(6, 22);
            // 
            // radPBFTPStatus
            // 
            this.radPBFTPStatus.Name = "radPBFTPStatus";
            this.radPBFTPStatus.Size = new System.Drawing.Size(120, 18);
            // 
            // radLblFileStatus
            // 
            this.radLblFileStatus.Name = "radLblFileStatus";
            this.radLblFileStatus.Size = new System.Drawing.Size(60, 19);
            // 
            // radToolStripSeparatorItem3
            // 
            this.radToolStripSeparatorItem3.Name = "radToolStripSeparatorItem3";
            this.radToolStripSeparatorItem3.Size = new System.Drawing.Size(6, 22);
            // 
            // radLabelElement1
            // 
            this.radLabelElement1.Name = "radLabelElement1";
            this.radLabelElement1.Size = new System.Drawing.Size(70, 19);
            this.radLabelElement1.Text = "Packet Size:";
            // 
            // radTBPacketSize
            // 
            this.radTBPacketSize.Maximum = 65535;
            this.radTBPacketSize.Minimum = 255;
            this.radTBPacketSize.Name = "radTBPacketSize";
            this.radTBPacketSize.Size = new System.Drawing.Size(100, 19);
            this.radTBPacketSize.Value = 1024;
            this.radTBPacketSize.Scroll += new System.EventHandler(this.radTBPacketSize_Scroll);
            // 
            // radLblObexPacketSize
            // 
            this.radLblObexPacketSize.Name = "radLblObexPacketSize";
            this.radLblObexPacketSize.Size = new System.Drawing.Size(40, 19);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.AddStrip(new System.Drawing.Bitmap(32, 16));
            // 
            // imageList2
            // 
            this.imageList2.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList2.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // bWConnect
            // 
            this.bWConnect.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bWConnect_DoWork);
            this.bWConnect.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bWConnect_RunWorkerCompleted);
            // 
            // FTPClientForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(640, 520);
            this.Controls.Add(this.dgFolderListing);
            this.Controls.Add(this.radPanel3);
            this.Controls.Add(this.radPanel2);
            this.Controls.Add(this.radPanel1);
            this.Controls.Add(this.radStatusStrip1);
            this.Controls.Add(this.radTitleBar1);
            this.Name = "FTPClientForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FTP Client";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FTPClientFrm_FormClosing);
            this.radPanel1.ResumeLayout(false);
            this.radPanel1.PerformLayout();
            this.radPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgFolderListing)).EndInit();
            this.radPanel3.ResumeLayout(false);
            this.radPanel3.PerformLayout();
            this.radStatusStrip1.ResumeLayout(false);
            this.radStatusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
