/*
 * Drives a local Bluetooth stack from a Windows Forms window. Radio buttons and check boxes for
 * discoverability, connectability, pairability and security mode call into the native BluStackDll
 * library and save each choice under a Settings registry key. SetInitialSettings reads that key,
 * or creates it with defaults, and replays the values by checking the matching controls. Device
 * discovery runs an inquiry on one background worker, copies the returned native array of
 * fixed-size records into DiscoveredDevices and fills the list; a second worker then looks up each
 * device's name and updates the list entries in place. The context menu acts on the selected entry
 * by indexing DiscoveredDevices: it pushes a file on a third worker, pulls or exchanges business
 * cards on the UI thread, shows properties or opens an FTP client form. Limited discoverability
 * starts a 60-count timer that falls back to non-discoverable when it reaches zero.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

using System.Threading;

using System.IO;
using System.Diagnostics;

namespace BluStack
{
    public partial class WSControllerForm : Form
    {
        /// <summary>
        /// Managed image of one record in the native array that GetDiscoveredDevices returns. With
        /// sequential layout and only byte fields there is no padding, so each record is
        /// 6+1+1+1+3+2+248 = 262 bytes, and the field order here must match the native record
        /// exactly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class InquiryItems
        {
            /// <summary>
            /// The six raw address bytes. Utils.GetBDADDRStr turns them into the text shown in the
            /// list, and the array itself is handed to every per-device native call.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public Byte[] BDADDR; //Bluetooth BD_ADDR
            public Byte PScanRepMode;
            public Byte PScanPerMode;
            public Byte PScanMode;
            /// <summary>
            /// Three class bytes. Only the middle byte, index 1, picks the list icon; the whole
            /// array goes to the Utils helpers for the properties dialog.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public Byte[] ClassOfDevice;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Byte[] ClockOffset;
            /// <summary>
            /// Fixed 248-byte buffer filled by the inquiry copy and then passed to NameDiscovery.
            /// The name worker reads this same array again afterwards, so it must stay attached to
            /// its record.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 248)]
            public Byte[] FriendlyName;
        }

        /// <summary>
        /// Bundles the target address and file path into the single argument object that
        /// RunWorkerAsync accepts for bWSendFile.
        /// </summary>
        public class PushObject
        {
            public Byte[] bdaddr;
            public String filename;
        }

        /// <summary>
        /// Opened writable by SetInitialSettings and kept open for the form's lifetime. Every
        /// toggle handler writes through it, so SetInitialSettings must run before any of those
        /// handlers fire, or the writes go to a null key.
        /// </summary>
        private Microsoft.Win32.RegistryKey settingsKey;

        /// <summary>
        /// Security modes stored in the registry and cast to ushort for SetSecurityMode. A stored
        /// value outside 1 to 3 leaves every security radio button unchecked at startup.
        /// </summary>
        public const int NON_SECURE = 1;
        public const int SERVICE_LEVEL = 2;
        public const int LINK_LEVEL = 3;

        /// <summary>
        /// Values saved under Discoverability; each maps to one radio button in SetInitialSettings.
        /// </summary>
        public const int NON_DISCOVERABLE = 0;
        public const int LIMITED_DISCOVERABLE = 1;
        public const int GENERAL_DISCOVERABLE = 2;

        public const int NON_CONNECTABLE = 0;
        public const int CONNECTABLE = 1;

        public const int NON_PAIRABLE = 0;
        public const int PAIRABLE = 1;

        /// <summary>
        /// Current choices, mirrored into the registry whenever a handler changes them.
        /// SetInitialSettings replaces these zero initial values from the key or with defaults.
        /// </summary>
        private int discoverability = 0;
        private int connectability = 0;
        private int pairability = 0;
        private int securityMode = 0;

        /// <summary>
        /// Countdown for limited discoverability. It is set to 60 when that mode is chosen and
        /// lowered by one on each TGAP104 tick.
        /// </summary>
        private int cumulativeTGAP104 = 0;

        /// <summary>
        /// Null until the first inquiry that finds a device, and replaced only when an inquiry
        /// reports at least one. A zero-result inquiry clears the list but keeps the old array.
        /// Entry i is the record behind list item i, which the menu handlers rely on when they
        /// index it with SelectedIndex.
        /// </summary>
        private InquiryItems[] DiscoveredDevices;

        //For Frontend
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox gBDiscoverable;
        private System.Windows.Forms.GroupBox gBSecurityModes;
        private System.Windows.Forms.GroupBox gBConnectability;
        private System.Windows.Forms.GroupBox gBDeviceDiscovery;
        private System.Windows.Forms.ImageList ilClassOfDevices;
        private System.Windows.Forms.ContextMenuStrip menuDiscoveredDevices;
        private System.Windows.Forms.ToolStripMenuItem sendFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator sepStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem propertiesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem pullToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exchangeToolStripMenuItem;
        /// <summary>
        /// Each worker runs one native operation off the UI thread: bWDiscoverDevices the inquiry,
        /// bWSendFile the push, and bWNameDiscovery the per-device name lookups.
        /// </summary>
        private System.ComponentModel.BackgroundWorker bWDiscoverDevices;
        private System.ComponentModel.BackgroundWorker bWSendFile;
        /// <summary>
        /// Drives the limited-discoverability countdown through TGAP104_Tick.
        /// </summary>
        private System.Windows.Forms.Timer TGAP104;
        private Telerik.WinControls.UI.RadWaitingBar rWBDiscovery;
        private Telerik.WinControls.UI.RadPanel radPanel1;
        private Telerik.WinControls.UI.RadTitleBar radTitleBar1;
        private Telerik.WinControls.UI.RadButton rBtnDiscover;
        private Telerik.WinControls.UI.RadRadioButton rBtnSecMode2;
        private Telerik.WinControls.UI.RadRadioButton rBtnSecMode1;
        private Telerik.WinControls.UI.RadRadioButton rBtnSecMode3;
        private Telerik.WinControls.UI.RadCheckBox rBtnSendVCard;
        private Telerik.WinControls.RoundRectShape roundRectShape1;
        private Telerik.WinControls.UI.RadCheckBox rBtnPairable;
        private Telerik.WinControls.UI.RadCheckBox rBtnConnectable;
        private Telerik.WinControls.UI.RadRadioButton rBtnNonDiscoverable;
        private Telerik.WinControls.UI.RadRadioButton rBtnLimitedDiscoverable;
        private Telerik.WinControls.UI.RadRadioButton rBtnGeneralDiscoverable;
        private Telerik.WinControls.UI.RadListBox rListDiscoveredDevices;
        private Telerik.WinControls.UI.RadWaitingBar rWBDeviceOperation;
        private Telerik.WinControls.UI.RadLabel rLblStatus;
        private System.Windows.Forms.ToolStripMenuItem FTPClientToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private Telerik.WinControls.Themes.DesertTheme desertTheme1;
        private Label label1;
        private BackgroundWorker bWNameDiscovery;
        private Telerik.WinControls.UI.RadButton radButton1;

        /// <summary>
        /// Native entry points resolved by name from BluStackDll.dll on first call. A missing
        /// library or export surfaces at that call as DllNotFoundException or
        /// EntryPointNotFoundException, which only the three discoverability wrappers catch.
        /// </summary>
        [DllImport("BluStackDll.dll")]
        static extern private Int32 DeviceGeneralDiscoverable();

        [DllImport("BluStackDll.dll")]
        static extern private Int32 DeviceLimitedDiscoverable();

        [DllImport("BluStackDll.dll")]
        static extern private Int32 DeviceNonDiscoverable();

        [DllImport("BluStackDll.dll")]
        static extern private Int32 SetSecurityMode(UInt16 mode);

        [DllImport("BluStackDll.dll")]
        static extern private Int32 DeviceNonPairable();

        [DllImport("BluStackDll.dll")]
        static extern private Int32 DevicePairable();

        [DllImport("BluStackDll.dll")]
        static extern private Int32 DeviceDiscovery();

        [DllImport("BluStackDll.dll")]
        static extern private Int32 DeviceInquiry(Byte inquiryMode);

        [DllImport("BluStackDll.dll")]
        static extern private Int32 DeviceConnectable();

        [DllImport("BluStackDll.dll")]
        static extern private Int32 DeviceNonConnectable();

        /// <summary>
        /// Returns, through outArray, a block of size records laid out back to back. The caller
        /// frees it with Marshal.FreeCoTaskMem, so the block has to come from the COM task
        /// allocator.
        /// </summary>
        [DllImport("BluStackDll.dll")]
        static extern private Int32 GetDiscoveredDevices(Int32 size, out IntPtr outArray);

        [DllImport("BluStackDll.dll")]
        static extern private Int32 PushObjectOPP(byte[] bdaddr, String filename);

        [DllImport("BluStackDll.dll")]
        static extern private Int32 PullVCardOPP(byte[] bdaddr);

        [DllImport("BluStackDll.dll")]
        static extern private Int32 ExchangeVCardOPP(byte[] bdaddr);

        [DllImport("BluStackDll.dll")]
        static extern private Int32 SetVCardPull(UInt16 sendVCard);

        /// <summary>
        /// Takes the device address and the record's own FriendlyName buffer. The name is read from
        /// that buffer after the call.
        /// </summary>
        [DllImport("BluStackDll.dll")]
        static extern private Int32 NameDiscovery(byte[] bdaddr, byte[] name);

        /// <summary>
        /// Only builds the controls. Registry settings are applied separately by
        /// SetInitialSettings.
        /// </summary>
        public WSControllerForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns 0 once the native call has been made and -1 when the library or its export
        /// cannot be found; the native Int32 result itself is dropped. The two wrappers below
        /// follow the same pattern.
        /// </summary>
        private int SetGeneralDiscoverable()
        {
            try
            {
                DeviceGeneralDiscoverable();
                return 0;
            }
            catch (DllNotFoundException e)
            {
                Console.WriteLine(e);
            }
            catch (EntryPointNotFoundException e)
            {
                Console.WriteLine(e);
            }

            return -1;
        }

        private int SetLimitedDiscoverable()
        {
            try
            {
                DeviceLimitedDiscoverable();
                return 0;
            }
            catch (DllNotFoundException e)
            {
                Console.WriteLine(e);
            }
            catch (EntryPointNotFoundException e)
            {
                Console.WriteLine(e);
            }

            return -1;
        }

        private int SetNonDiscoverable()
        {
            try
            {
                DeviceNonDiscoverable();
                return 0;
            }
            catch (DllNotFoundException e)
            {
                Console.WriteLine(e);
            }
            catch (EntryPointNotFoundException e)
            {
                Console.WriteLine(e);
            }

            return -1;
        }

        /// <summary>
        /// Maps the middle class-of-device byte to an index in ilClassOfDevices. Values 1 to 8 each
        /// have their own image, and every other value, including any byte with higher bits set,
        /// falls back to image 18; for example, 0x3 gives image 10 and 0x23 gives 18.
        /// </summary>
        private int GetIconIndex(byte ClassOfDevice)
        {
            switch (ClassOfDevice)
            {
                case 0x1: //computer - desktop
                    {
                        return 20;
                    }
                case 0x2: //computer - server
                    {
                        return 22;
                    }
                case 0x3: //computer - laptop
                    {
                        return 10;
                    }
                case 0x4: //computer - handheld
                    {
                        return 9;
                    }
                case 0x5: //phone - phone
                    {
                        return 1;
                    }
                case 0x6: //phone - smart phone
                    {
                        return 6;
                    }
                case 0x7: //LAN
                    {
                        return 17;
                    }
                case 0x8: //LAN
                    {
                        return 16;
                    }
            }

            return 18;
        }

        /// <summary>
        /// Collects a file path on the UI thread, then hands the push to bWSendFile so the transfer
        /// runs off the UI thread. The status text, wait cursor and waiting bar set here are undone
        /// in bWSendFile_RunWorkerCompleted.
        /// </summary>
        private void sendFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected. Any other value indexes
            // DiscoveredDevices directly, relying on list order and array order matching.
            if (this.rListDiscoveredDevices.SelectedIndex == -1) //nothing selected
            {
                MessageBox.Show("Select a device first.");
                return;
            }

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = false;
            openFileDialog.Title = "Send Archive";

            DialogResult result = openFileDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                // Takes a reference to the stored record's address array rather than a copy,
                // before the worker starts.
                Byte[] bdaddr = this.DiscoveredDevices[this.rListDiscoveredDevices.SelectedIndex].BDADDR;

                PushObject push = new PushObject();
                push.bdaddr = bdaddr;
                push.filename = openFileDialog.FileName;

                rLblStatus.Text = "Sending File...";
                this.Cursor = Cursors.WaitCursor;
                this.rWBDeviceOperation.WaitingIndicatorWidth = 10;
                this.rWBDeviceOperation.StartWaiting();
                bWSendFile.RunWorkerAsync(push);
            }
        }

        private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.rListDiscoveredDevices.SelectedIndex == -1) //nothing selected
            {
                MessageBox.Show("Select a device first.");
                return;
            }

            DisplayDeviceProperties(this.DiscoveredDevices[this.rListDiscoveredDevices.SelectedIndex]);
        }

        /// <summary>
        /// Builds all display strings with the Utils helpers and shows the dialog modally. Dispose
        /// runs after ShowDialog returns because a form shown with ShowDialog is not disposed when
        /// it closes.
        /// </summary>
        private void DisplayDeviceProperties(InquiryItems device)
        {
            DevicePropertiesDlg dlg =
                new DevicePropertiesDlg(Utils.GetBDADDRStr(device.BDADDR),
                                        Utils.GetFriendlyNameStr(device.FriendlyName),
                                        Utils.GetClassOfDeviceStr(device.ClassOfDevice),
                                        Utils.GetServiceClass(device.ClassOfDevice),
                                        Utils.GetDeviceType(device.ClassOfDevice),
                                        ilClassOfDevices.Images[GetIconIndex(device.ClassOfDevice[1])]);
            dlg.ShowDialog();
            dlg.Dispose();
        }

        /// <summary>
        /// Unlike sending a file, the pull runs on the UI thread: the handler returns only after
        /// PullVCardOPP does, and the waiting bar and cursor are reset right after.
        /// </summary>
        private void pullToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.rListDiscoveredDevices.SelectedIndex == -1) //nothing selected
            {
                MessageBox.Show("Select a device first.");
                return;
            }

            Byte[] bdaddr = this.DiscoveredDevices[this.rListDiscoveredDevices.SelectedIndex].BDADDR;

            rLblStatus.Text = "Pulling Business Card";
            this.Cursor = Cursors.WaitCursor;
            this.rWBDeviceOperation.WaitingIndicatorWidth = 10;
            this.rWBDeviceOperation.StartWaiting();

            PullVCardOPP(bdaddr);

            this.rWBDeviceOperation.WaitingIndicatorWidth = 0;
            this.rWBDeviceOperation.EndWaiting();
            this.Cursor = Cursors.Default;
            rLblStatus.Text = "Ready";
        }

        /// <summary>
        /// Same synchronous pattern as the pull, calling ExchangeVCardOPP on the UI thread before
        /// restoring the Ready state.
        /// </summary>
        private void exchangeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.rListDiscoveredDevices.SelectedIndex == -1) //nothing selected
            {
                MessageBox.Show("Select a device first.");
                return;
            }

            Byte[] bdaddr = this.DiscoveredDevices[this.rListDiscoveredDevices.SelectedIndex].BDADDR;

            rLblStatus.Text = "Exchanging Business Card";
            this.Cursor = Cursors.WaitCursor;
            this.rWBDeviceOperation.WaitingIndicatorWidth = 10;
            this.rWBDeviceOperation.StartWaiting();

            ExchangeVCardOPP(bdaddr);

            this.rWBDeviceOperation.WaitingIndicatorWidth = 0;
            this.rWBDeviceOperation.EndWaiting();

            this.Cursor = Cursors.Default;
            rLblStatus.Text = "Ready";
        }

        /// <summary>
        /// Settings live under HKEY_LOCAL_MACHINE at Software\company\product\Settings, with the
        /// company and product names taken from the application's assembly attributes.
        /// </summary>
        private Microsoft.Win32.RegistryKey m_rootKey = Registry.LocalMachine;
        private String keyName = "Software\\" + Application.CompanyName + "\\" + Application.ProductName;

        /// <summary>
        /// Must be called once after construction and before the user touches the controls. It
        /// loads the four values from the Settings key, or creates the key and writes defaults. It
        /// then applies each value by checking the matching control, so the toggle handlers make
        /// the native call and rewrite the registry value. Pairable and connectable, when off, are
        /// instead applied by calling the native function directly.
        /// </summary>
        public void SetInitialSettings()
        {
            //use this to pick the settings from the registry
            this.settingsKey = m_rootKey.OpenSubKey(this.keyName + "\\" + "Settings", true);

            //load settings
            if (settingsKey != null)
            {
                // Values were written as integers and are read back through ToString and
                // int.Parse. GetValue returns null for an absent name, so all four names must
                // exist once the key does.
                discoverability = int.Parse(settingsKey.GetValue("Discoverability").ToString());
                connectability = int.Parse(settingsKey.GetValue("Connectable").ToString());
                pairability = int.Parse(settingsKey.GetValue("Pairable").ToString());
                securityMode = int.Parse(settingsKey.GetValue("SecurityMode").ToString());
            }
            else //set default settings
            {
                // First run: the key is created and the defaults are written, giving
                // non-discoverable, non-connectable, non-pairable and security mode 1.
                settingsKey = m_rootKey.CreateSubKey(this.keyName + "\\" + "Settings");

                discoverability = NON_DISCOVERABLE;
                connectability = NON_CONNECTABLE;
                pairability = NON_PAIRABLE;

                securityMode = NON_SECURE;

                settingsKey.SetValue("Discoverability", this.discoverability);
                settingsKey.SetValue("Connectable", this.connectability);
                settingsKey.SetValue("Pairable", this.pairability);
                settingsKey.SetValue("SecurityMode", this.securityMode);
            }

            // Checking the box routes through rBtnPairable_ToggleStateChanged, which calls
            // DevicePairable and saves the value. The other branch leaves the box alone, so it
            // calls DeviceNonPairable itself.
            if (pairability == PAIRABLE)
            {
                this.rBtnPairable.IsChecked = true;
            }
            else
            {
                DeviceNonPairable();
            }

            // Half-second pauses on the calling thread separate the setting groups, adding 1.5
            // seconds before the method returns.
            Thread.Sleep(500);

            // Checking a radio button invokes its handler, which calls SetSecurityMode and saves
            // the mode. A value outside 1 to 3 matches no case, and nothing is applied.
            switch (securityMode)
            {
                case NON_SECURE:
                    {
                        this.rBtnSecMode1.IsChecked = true;
                        break;
                    }
                case SERVICE_LEVEL:
                    {
                        this.rBtnSecMode2.IsChecked = true;
                        break;
                    }
                case LINK_LEVEL:
                    {
                        this.rBtnSecMode3.IsChecked = true;
                        break;
                    }
            }

            Thread.Sleep(500);

            // Same pattern for discoverability. LIMITED_DISCOVERABLE also starts the 60-count
            // timer through its handler.
            switch (discoverability)
            {
                case NON_DISCOVERABLE:
                    {
                        this.rBtnNonDiscoverable.IsChecked = true;
                        break;
                    }
                case LIMITED_DISCOVERABLE:
                    {
                        this.rBtnLimitedDiscoverable.IsChecked = true;
                        break;
                    }
                case GENERAL_DISCOVERABLE:
                    {
                        this.rBtnGeneralDiscoverable.IsChecked = true;
                        break;
                    }
            }

            Thread.Sleep(500);

            // As with pairability, only the connectable case goes through the check box handler.
            if (connectability == CONNECTABLE)
            {
                this.rBtnConnectable.IsChecked = true;
            }
            else
            {
                DeviceNonConnectable();
            }
        }

        /// <summary>
        /// Runs on a worker thread. The mode byte chosen in rBtnDiscover_Click goes to
        /// DeviceInquiry, and its Int32 result becomes e.Result, which the completion handler uses
        /// as the count of records to fetch.
        /// </summary>
        private void bWDiscoverDevices_DoWork(object sender, DoWorkEventArgs e)
        {
            Byte mode = (Byte)e.Argument;
            e.Result = DeviceInquiry(mode);
        }

        /// <summary>
        /// Runs on the UI thread after the inquiry. With a positive count it copies the native
        /// records into a new DiscoveredDevices array, builds one list item per record in the same
        /// order, frees the native block and starts bWNameDiscovery, leaving the controls disabled
        /// until that worker finishes. With zero or a negative count it re-enables the controls at
        /// once.
        /// </summary>
        private void bWDiscoverDevices_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Reading Result throws instead of returning a count if DeviceInquiry threw inside
            // DoWork.
            Int32 numberOfResponses = (Int32)e.Result;

            rListDiscoveredDevices.BeginUpdate();
            rListDiscoveredDevices.Items.Clear();

            if (numberOfResponses > 0)
            {
                IntPtr pointer;
                GetDiscoveredDevices(numberOfResponses, out pointer);
                
                this.DiscoveredDevices = new InquiryItems[numberOfResponses];
                
                // Records sit back to back, so the pointer advances by the marshaled size of 262
                // bytes: with three devices, the copies start at offsets 0, 262 and 524.
                IntPtr itemPointer = pointer;
                for (int i = 0; i < numberOfResponses; i++)
                {
                    this.DiscoveredDevices[i] = new InquiryItems();
                    Marshal.PtrToStructure(itemPointer, this.DiscoveredDevices[i]);
                    Marshal.DestroyStructure(itemPointer, typeof(InquiryItems));
                    itemPointer = itemPointer + Marshal.SizeOf(this.DiscoveredDevices[i]);

                    Telerik.WinControls.UI.RadListBoxItem listBoxItem = new Telerik.WinControls.UI.RadListBoxItem();
                    listBoxItem.BorderThickness = new Padding(1, 1, 1, 1);
                    listBoxItem.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(204)));
                    listBoxItem.CanFocus = true;
                    listBoxItem.DefaultSize = new Size(0, 0);
                    // Both the text and the description start as the address string;
                    // bWNameDiscovery_ProgressChanged later replaces only Text with the friendly
                    // name.
                    listBoxItem.DescriptionText = Utils.GetBDADDRStr(this.DiscoveredDevices[i].BDADDR);
                    listBoxItem.Text = Utils.GetBDADDRStr(this.DiscoveredDevices[i].BDADDR);
                    listBoxItem.TextImageRelation = TextImageRelation.ImageBeforeText;
                    listBoxItem.TextSeparatorVisibility = Telerik.WinControls.ElementVisibility.Visible;
                    listBoxItem.Image = ilClassOfDevices.Images[GetIconIndex(this.DiscoveredDevices[i].ClassOfDevice[1])];

                    rListDiscoveredDevices.Items.Add(listBoxItem);
                }

                // Freed only after every record has been copied, since the copies above read from
                // this block.
                Marshal.FreeCoTaskMem(pointer);
                rBtnDiscover.Enabled = true;
                // The button now acts as Cancel for the name lookups; rBtnDiscover_Click tells the
                // two states apart by this text.
                rBtnDiscover.Text = "Cancel";
                bWNameDiscovery.RunWorkerAsync();
            }
            else
            {
                rWBDiscovery.EndWaiting();
                rWBDiscovery.WaitingIndicatorWidth = 0;

                gBConnectability.Enabled = true;
                gBDiscoverable.Enabled = true;
                gBSecurityModes.Enabled = true;
                rBtnDiscover.Enabled = true;
                rListDiscoveredDevices.Enabled = true;
                this.Cursor = Cursors.Default;
            }

            rListDiscoveredDevices.EndUpdate();
        }

        /// <summary>
        /// Runs the push on a worker thread and ignores PushObjectOPP's result, so completion is
        /// reported the same way whatever the native call returned.
        /// </summary>
        private void bWSendFile_DoWork(object sender, DoWorkEventArgs e)
        {
            PushObject push = (PushObject)e.Argument;
            PushObjectOPP(push.bdaddr, push.filename);
        }

        /// <summary>
        /// Back on the UI thread, the status shows File Sent and is then set to Ready within the
        /// same handler, so Ready is what remains.
        /// </summary>
        private void bWSendFile_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            rLblStatus.Text = "File Sent";

            this.rWBDeviceOperation.WaitingIndicatorWidth = 0;
            this.rWBDeviceOperation.EndWaiting();

            this.Cursor = Cursors.Default;
            rLblStatus.Text = "Ready";
        }

        /// <summary>
        /// Runs on the UI thread at each timer interval. It lowers the count, shows it in the label
        /// and, at zero, checks the non-discoverable button, whose handler makes the native call
        /// and saves the setting. Starting from 60, the label reads Limited (59 Sec) after the
        /// first tick, and the fallback happens on the sixtieth.
        /// </summary>
        private void TGAP104_Tick(object sender, EventArgs e)
        {
            cumulativeTGAP104--;

            rBtnLimitedDiscoverable.Text = "Limited (" + cumulativeTGAP104 + " Sec)";

            if (cumulativeTGAP104 == 0)
            {
                rBtnLimitedDiscoverable.Text = "Limited";
                rBtnNonDiscoverable.IsChecked = true;
                // Stops further ticks so the count does not go below zero.
                TGAP104.Enabled = false;
            }
        }

        // =========== Frontend ==================
        private void rBtnDiscover_Click(object sender, EventArgs e)
        {
            // The button text selects the action: Discover starts an inquiry, and any other text
            // (Cancel while names are being looked up) requests cancellation.
            if (rBtnDiscover.Text.Equals("Discover"))
            {
                Byte mode = 0;

                this.Cursor = Cursors.WaitCursor;

                this.rWBDiscovery.WaitingIndicatorWidth = 10;
                this.rWBDiscovery.StartWaiting();

                // The setting groups, the button and the list stay disabled until a completion
                // handler re-enables them, keeping the settings and the list out of reach while
                // the inquiry runs.
                this.gBConnectability.Enabled = false;
                this.gBDiscoverable.Enabled = false;
                this.gBSecurityModes.Enabled = false;
                rBtnDiscover.Enabled = false;

                rListDiscoveredDevices.Enabled = false;

                // Mode 2 is passed when limited discoverability is selected for this device,
                // otherwise mode 1; DeviceInquiry receives this byte as its argument.
                if (rBtnLimitedDiscoverable.IsChecked)
                {
                    rWBDiscovery.Text = "Discovering Devices (Limited)...";
                    mode = 2;
                }
                else
                {
                    rWBDiscovery.Text = "Discovering Devices...";
                    mode = 1;
                }

                bWDiscoverDevices.RunWorkerAsync(mode);

            }
            else
            {
                // CancelAsync only sets CancellationPending. The button stays disabled until
                // bWNameDiscovery_RunWorkerCompleted restores it.
                bWNameDiscovery.CancelAsync();
                rBtnDiscover.Enabled = false;
            }
        }

        /// <summary>
        /// Fires on both check and uncheck of this radio button but acts only on the check, so
        /// switching modes makes one native call, from the newly checked button. The two handlers
        /// below work the same way.
        /// </summary>
        private void rBtnSecMode1_ToggleStateChanged(object sender, Telerik.WinControls.UI.StateChangedEventArgs args)
        {
            if (sender.Equals(rBtnSecMode1))
            {
                if (rBtnSecMode1.IsChecked)
                {
                    this.securityMode = NON_SECURE;
                    SetSecurityMode((ushort)this.securityMode);

                    settingsKey.SetValue("SecurityMode", this.securityMode);
                }
            }
        }

        private void rBtnSecMode2_ToggleStateChanged(object sender, Telerik.WinControls.UI.StateChangedEventArgs args)
        {
            if (sender.Equals(rBtnSecMode2))
            {
                if (rBtnSecMode2.IsChecked)
                {
                    this.securityMode = SERVICE_LEVEL;
                    SetSecurityMode((ushort)this.securityMode);

                    settingsKey.SetValue("SecurityMode", this.securityMode);
                }
            }
        }

        private void rBtnSecMode3_ToggleStateChanged(object sender, Telerik.WinControls.UI.StateChangedEventArgs args)
        {
            if (sender.Equals(rBtnSecMode3))
            {
                if (rBtnSecMode3.IsChecked)
                {
                    this.securityMode = LINK_LEVEL;
                    SetSecurityMode((ushort)this.securityMode);

                    settingsKey.SetValue("SecurityMode", this.securityMode);
                }
            }
        }

        /// <summary>
        /// Maps the check box to SetVCardPull with 1 or 0. Unlike the other settings, this one is
        /// not saved to the registry.
        /// </summary>
        private void rBtnSendVCard_ToggleStateChanged(object sender, Telerik.WinControls.UI.StateChangedEventArgs args)
        {
            if (sender.Equals(rBtnSendVCard))
            {
                if (rBtnSendVCard.IsChecked)
                {
                    SetVCardPull(1);
                }
                else
                {
                    SetVCardPull(0);
                }
            }
        }

        /// <summary>
        /// Both states call native code and save, so every toggle, including one made by
        /// SetInitialSettings, rewrites Connectable.
        /// </summary>
        private void rBtnConnectable_ToggleStateChanged(object sender, Telerik.WinControls.UI.StateChangedEventArgs args)
        {
            if (sender.Equals(rBtnConnectable))
            {
                if (rBtnConnectable.IsChecked)
                {
                    DeviceConnectable();
                    connectability = CONNECTABLE;
                }
                else
                {
                    DeviceNonConnectable();
                    connectability = NON_CONNECTABLE;
                }

                settingsKey.SetValue("Connectable", connectability);
            }
        }

        /// <summary>
        /// Same shape as the connectable handler, calling DevicePairable or DeviceNonPairable and
        /// saving Pairable.
        /// </summary>
        private void rBtnPairable_ToggleStateChanged(object sender, Telerik.WinControls.UI.StateChangedEventArgs args)
        {
            if (sender.Equals(rBtnPairable))
            {
                if (rBtnPairable.IsChecked)
                {
                    DevicePairable();
                    pairability = PAIRABLE;
                }
                else
                {
                    DeviceNonPairable();
                    pairability = NON_PAIRABLE;
                }

                settingsKey.SetValue("Pairable", pairability);
            }
        }

        /// <summary>
        /// Leaving limited mode by this route stops the countdown and restores the plain label;
        /// this also covers the timer's own fallback at zero.
        /// </summary>
        private void rBtnNonDiscoverable_ToggleStateChanged(object sender, Telerik.WinControls.UI.StateChangedEventArgs args)
        {
            if (sender.Equals(rBtnNonDiscoverable))
            {
                if (rBtnNonDiscoverable.IsChecked)
                {
                    TGAP104.Enabled = false;
                    rBtnLimitedDiscoverable.Text = "Limited";

                    SetNonDiscoverable();
                    discoverability = NON_DISCOVERABLE;

                    settingsKey.SetValue("Discoverability", discoverability);
                }
            }
        }

        /// <summary>
        /// Saves the mode and starts a 60-count countdown. TGAP104_Tick switches to
        /// non-discoverable when it runs out, and choosing either other mode first stops it.
        /// </summary>
        private void rBtnLimitedDiscoverable_ToggleStateChanged(object sender, Telerik.WinControls.UI.StateChangedEventArgs args)
        {
            if (sender.Equals(rBtnLimitedDiscoverable))
            {
                if (rBtnLimitedDiscoverable.IsChecked)
                {
                    SetLimitedDiscoverable();
                    discoverability = LIMITED_DISCOVERABLE;

                    settingsKey.SetValue("Discoverability", discoverability);

                    // start timer
                    cumulativeTGAP104 = 60;
                    rBtnLimitedDiscoverable.Text = "Limited (" + cumulativeTGAP104 + " Sec)";
                    TGAP104.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Also stops the countdown and resets the label, so general mode never expires on its own.
        /// </summary>
        private void rBtnGeneralDiscoverable_ToggleStateChanged(object sender, Telerik.WinControls.UI.StateChangedEventArgs args)
        {
            if (sender.Equals(rBtnGeneralDiscoverable))
            {
                if (rBtnGeneralDiscoverable.IsChecked)
                {
                    TGAP104.Enabled = false;
                    rBtnLimitedDiscoverable.Text = "Limited";

                    SetGeneralDiscoverable();
                    discoverability = GENERAL_DISCOVERABLE;

                    settingsKey.SetValue("Discoverability", discoverability);
                }
            }
        }

        /// <summary>
        /// Opens the FTP client modally for the selected device, passing its address and decoded
        /// name. The name is whatever the record's FriendlyName buffer holds at that moment.
        /// </summary>
        private void FTPClientToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.rListDiscoveredDevices.SelectedIndex == -1) //nothing selected
            {
                MessageBox.Show("Select a device first.");
                return;
            }

            Byte[] bdaddr = this.DiscoveredDevices[this.rListDiscoveredDevices.SelectedIndex].BDADDR;
            String deviceName = Utils.GetFriendlyNameStr(this.DiscoveredDevices[this.rListDiscoveredDevices.SelectedIndex].FriendlyName);

            rLblStatus.Text = "FTP Client";

            FTPClientForm ftpClient = new FTPClientForm(bdaddr, deviceName);
            ftpClient.ShowDialog();
            ftpClient.Dispose();

            rLblStatus.Text = "Ready";
        }

        /// <summary>
        /// Runs on a worker thread over every discovered record. NameDiscovery fills each record's
        /// FriendlyName buffer, and ReportProgress passes the index i, not a percentage, to the UI
        /// thread. After cancellation the loop still runs to the end but skips the remaining native
        /// calls, and e.Cancel marks the run as cancelled.
        /// </summary>
        private void bWNameDiscovery_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            for (int i = 0; i < this.DiscoveredDevices.Length; i++)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                }
                else
                {
                    // The buffer is shared with the UI thread, which reads it in ProgressChanged
                    // after this call has returned for that index.
                    NameDiscovery(this.DiscoveredDevices[i].BDADDR, this.DiscoveredDevices[i].FriendlyName);
                    worker.ReportProgress(i);
                }
            }
        }

        /// <summary>
        /// e.ProgressPercentage carries the device index. List item and array entry share that
        /// index, so item 2's text becomes the name held in DiscoveredDevices[2].
        /// </summary>
        private void bWNameDiscovery_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int index = e.ProgressPercentage;
            this.rListDiscoveredDevices.Items[index].Text = Utils.GetFriendlyNameStr(this.DiscoveredDevices[index].FriendlyName);
        }

        /// <summary>
        /// Ends a discovery round whether the name lookups finished or were cancelled. It restores
        /// the Discover text that rBtnDiscover_Click checks and re-enables everything that was
        /// disabled when the inquiry started.
        /// </summary>
        private void bWNameDiscovery_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            rBtnDiscover.Text = "Discover";

            rWBDiscovery.EndWaiting();
            rWBDiscovery.WaitingIndicatorWidth = 0;

            gBConnectability.Enabled = true;
            gBDiscoverable.Enabled = true;
            gBSecurityModes.Enabled = true;
            rBtnDiscover.Enabled = true;
            rListDiscoveredDevices.Enabled = true;
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Opens Explorer on a fixed share folder under Program Files; any failure to start the
        /// process is swallowed.
        /// </summary>
        private void radButton1_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start("explorer.exe", "C:\\Program Files\\Welsabex\\BluStack\\share\\");
            }
            catch (Exception)
            {
                
            }
        }


        /// <summary>
        /// Any Dispose call, with either flag, only hides the form, so the form object and its
        /// controls stay in place and it can be shown again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.Hide();
        }
    }
}
