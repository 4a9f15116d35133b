/*
 * Shows five caller-supplied strings and an image. Each string becomes the text of one value
 * label, and the image goes into the picture box. All values are set once, in the constructor, and
 * nothing in this code reads them back from the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BluStack
{
    public partial class DevicePropertiesDlg : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private PictureBox pbDeviceIcon;
        private Label lblAddress;
        private Label lblAddressValue;
        private Label lblName;
        private Label lblNameValue;
        private Label lblClassOfDevice;
        private Label lblClassOfDeviceValue;
        private Label lblServiceClasses;
        private Label lblServiceClassesValue;
        private Label lblDeviceType;
        private Label lblDeviceTypeValue;
        private Button btnOK;

        public DevicePropertiesDlg(String address, String name, String classOfDevice, String serviceClasses, String deviceType, Image icon)
        {
            // This call must come before the assignments below. The label and picture box fields
            // have no initializer and stay null until the designed controls are built here, so
            // assigning their Text or Image first would throw a NullReferenceException.
            InitializeComponent();

            this.lblAddressValue.Text = address;
            this.lblNameValue.Text = name;
            this.lblClassOfDeviceValue.Text = classOfDevice;
            this.lblServiceClassesValue.Text = serviceClasses;
            this.lblDeviceTypeValue.Text = deviceType;
            this.pbDeviceIcon.Image = icon;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The null check is needed because components is null when the form owns no container
            // components. When disposing is false, managed objects are left alone and only the
            // base class cleanup runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
