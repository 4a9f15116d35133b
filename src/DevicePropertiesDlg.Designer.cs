namespace BluStack
{
    partial class DevicePropertiesDlg
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pbDeviceIcon = new System.Windows.Forms.PictureBox();
            this.lblAddress = new System.Windows.Forms.Label();
            this.lblAddressValue = new System.Windows.Forms.Label();
            this.lblName = new System.Windows.Forms.Label();
            this.lblNameValue = new System.Windows.Forms.Label();
            this.lblClassOfDevice = new System.Windows.Forms.Label();
            this.lblClassOfDeviceValue = new System.Windows.Forms.Label();
            this.lblServiceClasses = new System.Windows.Forms.Label();
            this.lblServiceClassesValue = new System.Windows.Forms.Label();
            this.lblDeviceType = new System.Windows.Forms.Label();
            this.lblDeviceTypeValue = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pbDeviceIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // pbDeviceIcon
            // 
            this.pbDeviceIcon.Location = new System.Drawing.Point(16, 16);
            this.pbDeviceIcon.Name = "pbDeviceIcon";
            this.pbDeviceIcon.Size = new System.Drawing.Size(32, 32);
            this.pbDeviceIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pbDeviceIcon.TabIndex = 0;
            this.pbDeviceIcon.TabStop = false;
            // 
            // lblAddress
            // 
            this.lblAddress.Location = new System.Drawing.Point(64, 16);
            this.lblAddress.Name = "lblAddress";
            this.lblAddress.Size = new System.Drawing.Size(100, 20);
            this.lblAddress.TabIndex = 1;
            this.lblAddress.Text = "Address:";
            // 
            // lblAddressValue
            // 
            this.lblAddressValue.Location = new System.Drawing.Point(168, 16);
            this.lblAddressValue.Name = "lblAddressValue";
            this.lblAddressValue.Size = new System.Drawing.Size(240, 20);
            this.lblAddressValue.TabIndex = 2;
            // 
            // lblName
            // 
            this.lblName.Location = new System.Drawing.Point(64, 44);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(100, 20);
            this.lblName.TabIndex = 3;
            this.lblName.Text = "Name:";
            // 
            // lblNameValue
            // 
            this.lblNameValue.Location = new System.Drawing.Point(168, 44);
            this.lblNameValue.Name = "lblNameValue";
            this.lblNameValue.Size = new System.Drawing.Size(240, 20);
            this.lblNameValue.TabIndex = 4;
            // 
            // lblClassOfDevice
            // 
            this.lblClassOfDevice.Location = new System.Drawing.Point(64, 72);
            this.lblClassOfDevice.Name = "lblClassOfDevice";
            this.lblClassOfDevice.Size = new System.Drawing.Size(100, 20);
            this.lblClassOfDevice.TabIndex = 5;
            this.lblClassOfDevice.Text = "Class of Device:";
            // 
            // lblClassOfDeviceValue
            // 
            this.lblClassOfDeviceValue.Location = new System.Drawing.Point(168, 72);
            this.lblClassOfDeviceValue.Name = "lblClassOfDeviceValue";
            this.lblClassOfDeviceValue.Size = new System.Drawing.Size(240, 20);
            this.lblClassOfDeviceValue.TabIndex = 6;
            // 
            // lblServiceClasses
            // 
            this.lblServiceClasses.Location = new System.Drawing.Point(64, 100);
            this.lblServiceClasses.Name = "lblServiceClasses";
            this.lblServiceClasses.Size = new System.Drawing.Size(100, 20);
            this.lblServiceClasses.TabIndex = 7;
            this.lblServiceClasses.Text = "Service Classes:";
            // 
            // lblServiceClassesValue
            // 
            this.lblServiceClassesValue.Location = new System.Drawing.Point(168, 100);
            this.lblServiceClassesValue.Name = "lblServiceClassesValue";
            this.lblServiceClassesValue.Size = new System.Drawing.Size(240, 40);
            this.lblServiceClassesValue.TabIndex = 8;
            // 
            // lblDeviceType
            // 
            this.lblDeviceType.Location = new System.Drawing.Point(64, 144);
            this.lblDeviceType.Name = "lblDeviceType";
            this.lblDeviceType.Size = new System.Drawing.Size(100, 20);
            this.lblDeviceType.TabIndex = 9;
            this.lblDeviceType.Text = "Device Type:";
            // 
            // lblDeviceTypeValue
            // 
            this.lblDeviceTypeValue.Location = new System.Drawing.Point(168, 144);
            this.lblDeviceTypeValue.Name = "lblDeviceTypeValue";
            this.lblDeviceTypeValue.Size = new System.Drawing.Size(240, 40);
            this.lblDeviceTypeValue.TabIndex = 10;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(333, 196);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 26);
            this.btnOK.TabIndex = 11;
            this.btnOK.Text = "OK";
            // 
            // DevicePropertiesDlg
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 236);
            this.Controls.Add(this.pbDeviceIcon);
            this.Controls.Add(this.lblAddress);
            this.Controls.Add(this.lblAddressValue);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.lblNameValue);
            this.Controls.Add(this.lblClassOfDevice);
            this.Controls.Add(this.lblClassOfDeviceValue);
            this.Controls.Add(this.lblServiceClasses);
            this.Controls.Add(this.lblServiceClassesValue);
            this.Controls.Add(this.lblDeviceType);
            this.Controls.Add(this.lblDeviceTypeValue);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DevicePropertiesDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Device Properties";
            ((System.ComponentModel.ISupportInitialize)(this.pbDeviceIcon)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
