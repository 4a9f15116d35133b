/*
 * Drives the main window through Ui.RunProgram and, after each user action, checks three things:
 * control state, the values saved under the settings registry key, and the calls reported in the
 * output read back from Ui.StandInSaid after a Ui.Mark. Settings tests read the machine-wide key
 * through Saved. Device tests first run a discovery and pick an entry by index with
 * DiscoverAndSelect, then use a menu item and check files in the world folders. In the discovered
 * list, entry 0 is the computer, 1 the headset and 2 the phone, matching the folders the transfer
 * tests read.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using Telerik.WinControls.UI;
using Xunit;

namespace BluStack.Tests
{
    public class MainWindowTests
    {
        private const String SettingsKey = "Software\\Welsabex\\BluStack\\Settings";

        private static object Saved(String name)
        {
            // Opened read-only; the key has to exist by then, since GetValue is called on whatever
            // OpenSubKey returned.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SettingsKey))
            {
                return key.GetValue(name);
            }
        }

        [Fact]
        public void FirstStartWritesTheDefaultsAndALaterStartRestoresTheSavedSettings()
        {
            long mark = Ui.Mark();
            Ui.RunProgram(delegate (WSControllerForm form)
            {
                Assert.True(form.Visible);
                // Integers written with SetValue come back as boxed int, so the expected values
                // are ints: everything off and security mode 1.
                Assert.Equal(new object[] { 0, 0, 0, 1 }, new[] { Saved("Discoverability"), Saved("Connectable"), Saved("Pairable"), Saved("SecurityMode") });
                Assert.True(Ui.Get<RadRadioButton>(form, "rBtnNonDiscoverable").IsChecked);
                Assert.True(Ui.Get<RadRadioButton>(form, "rBtnSecMode1").IsChecked);
            });
            String said = Ui.StandInSaid(mark);
            Assert.Contains("DeviceNonPairable", said);
            Assert.Contains("SetSecurityMode(1)", said);
            Assert.Contains("DeviceNonDiscoverable", said);
            Assert.Contains("DeviceNonConnectable", said);

            // Opened writable to store values other than the defaults before the second start.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SettingsKey, true))
            {
                key.SetValue("Discoverability", 2);
                key.SetValue("Connectable", 1);
                key.SetValue("Pairable", 1);
                key.SetValue("SecurityMode", 3);
            }
            mark = Ui.Mark();
            // The second start has to restore each saved value in the controls and push it to the
            // stack again.
            Ui.RunProgram(delegate (WSControllerForm form)
            {
                Assert.True(Ui.Get<RadRadioButton>(form, "rBtnGeneralDiscoverable").IsChecked);
                Assert.True(Ui.Get<RadCheckBox>(form, "rBtnConnectable").IsChecked);
                Assert.True(Ui.Get<RadCheckBox>(form, "rBtnPairable").IsChecked);
                Assert.True(Ui.Get<RadRadioButton>(form, "rBtnSecMode3").IsChecked);
            }, true);
            said = Ui.StandInSaid(mark);
            Assert.Contains("DevicePairable", said);
            Assert.Contains("SetSecurityMode(3)", said);
            Assert.Contains("DeviceGeneralDiscoverable", said);
            Assert.Contains("DeviceConnectable", said);
        }

        [Fact]
        public void LimitedDiscoverabilityIsSavedAndCountsDownBackToNon()
        {
            Ui.RunProgram(delegate (WSControllerForm form)
            {
                RadRadioButton limited = Ui.Get<RadRadioButton>(form, "rBtnLimitedDiscoverable");
                long mark = Ui.Mark();
                Ui.Click(limited);
                Assert.Contains("DeviceLimitedDiscoverable", Ui.StandInSaid(mark));
                Assert.Equal(1, Saved("Discoverability"));
                Assert.Equal("Limited (60 Sec)", limited.Text);
                // One real timer tick takes the label from 60 to 59 seconds.
                Ui.Until(() => limited.Text == "Limited (59 Sec)", 3);
                // The remaining 59 ticks are raised by hand, reaching zero without waiting a
                // minute.
                for (int tick = 0; tick < 59; tick++)
                {
                    Ui.Call(form, "TGAP104_Tick", null, EventArgs.Empty);
                }
                Assert.Equal("Limited", limited.Text);
                Assert.True(Ui.Get<RadRadioButton>(form, "rBtnNonDiscoverable").IsChecked);
                Assert.Equal(0, Saved("Discoverability"));
                // At zero the label drops its count, discoverability falls back to Non and is
                // saved as 0, and the timer stops.
                Assert.False(Ui.Get<System.Windows.Forms.Timer>(form, "TGAP104").Enabled);
            });
        }

        [Theory]
        [InlineData("rBtnConnectable", "Connectable", "DeviceConnectable", "DeviceNonConnectable")]
        [InlineData("rBtnPairable", "Pairable", "DevicePairable", "DeviceNonPairable")]
        public void ACheckBoxCallsTheStackAndIsSaved(String box, String setting, String on, String off)
        {
            Ui.RunProgram(delegate (WSControllerForm form)
            {
                long mark = Ui.Mark();
                // The box starts off, as the first-start defaults save 0, so the first click turns
                // it on and the second off again.
                Ui.Click(Ui.Get<RadCheckBox>(form, box));
                Assert.Contains(on + ":", Ui.StandInSaid(mark));
                Assert.Equal(1, Saved(setting));
                mark = Ui.Mark();
                Ui.Click(Ui.Get<RadCheckBox>(form, box));
                Assert.Contains(off + ":", Ui.StandInSaid(mark));
                Assert.Equal(0, Saved(setting));
            });
        }

        [Fact]
        public void SecurityModesCallTheStackAndAreSaved()
        {
            Ui.RunProgram(delegate (WSControllerForm form)
            {
                // Each mode differs from the one before, so every click is a change, and the run
                // ends on mode 1, the default.
                foreach (int mode in new[] { 2, 3, 1 })
                {
                    long mark = Ui.Mark();
                    Ui.Click(Ui.Get<RadRadioButton>(form, "rBtnSecMode" + mode));
                    Assert.Contains("SetSecurityMode(" + mode + ")", Ui.StandInSaid(mark));
                    Assert.Equal(mode, Saved("SecurityMode"));
                }
            });
        }

        [Fact]
        public void SendVCardTurnsTheVCardPullOnAndOff()
        {
            Ui.RunProgram(delegate (WSControllerForm form)
            {
                long mark = Ui.Mark();
                Ui.Click(Ui.Get<RadCheckBox>(form, "rBtnSendVCard"));
                Ui.Click(Ui.Get<RadCheckBox>(form, "rBtnSendVCard"));
                String said = Ui.StandInSaid(mark);
                // Both calls must appear with the on call first; said is shown as the failure
                // message.
                Assert.True(said.IndexOf("SetVCardPull(1)") >= 0 && said.IndexOf("SetVCardPull(1)") < said.IndexOf("SetVCardPull(0)"), said);
            });
        }

        /// <summary>
        /// Discovery order: computer, headset, phone; Names holds the same devices in the same
        /// order.
        /// </summary>
        private static readonly String[] Addresses = { "00:1B:DC:0F:31:A2", "00:0D:3C:52:8E:17", "00:21:FE:A4:6B:C9" };
        private static readonly String[] Names = { "Bob Laptop", "Carol Kopfhörer", "Alice Phone" };

        private static String[] Listed(RadListBox list)
        {
            return ((ListBox)list).Items.Cast<RadListBoxItem>().Select(item => item.Text).ToArray();
        }

        // Discovers the devices of the world and selects one of them.
        private static void DiscoverAndSelect(WSControllerForm form, int device)
        {
            RadButton discover = Ui.Get<RadButton>(form, "rBtnDiscover");
            Ui.Click(discover);
            // The button reading Discover and enabled again marks the end of name discovery.
            Ui.Until(() => discover.Text == "Discover" && discover.Enabled);
            Ui.Get<RadListBox>(form, "rListDiscoveredDevices").SelectedIndex = device;
        }

        [Fact]
        public void DiscoverListsTheAddressesThenTheNames()
        {
            Ui.RunProgram(delegate (WSControllerForm form)
            {
                RadButton discover = Ui.Get<RadButton>(form, "rBtnDiscover");
                RadListBox list = Ui.Get<RadListBox>(form, "rListDiscoveredDevices");
                Ui.Click(discover);
                // The list stays disabled while discovery runs.
                Assert.False(list.Enabled);
                Ui.Until(() => Listed(list).Length == 3);
                Assert.Equal(Addresses, Listed(list));
                // Addresses are listed while the button still reads Cancel, then replaced in place
                // by the names.
                Assert.Equal("Cancel", discover.Text);
                Ui.Until(() => discover.Text == "Discover");
                Assert.Equal(Names, Listed(list));
                Assert.True(list.Enabled && discover.Enabled && Ui.Get<GroupBox>(form, "gBDiscoverable").Enabled);
            });
        }

        [Fact]
        public void ALimitedInquiryListsOnlyTheLimitedDiscoverableDevice()
        {
            Ui.RunProgram(delegate (WSControllerForm form)
            {
                // With Limited chosen, the discovery is expected to run as a limited inquiry that
                // finds one device.
                Ui.Click(Ui.Get<RadRadioButton>(form, "rBtnLimitedDiscoverable"));
                long mark = Ui.Mark();
                DiscoverAndSelect(form, 0);
                Assert.Contains("DeviceInquiry(limited): 1 found", Ui.StandInSaid(mark));
                Assert.Equal(new[] { "Alice Phone" }, Listed(Ui.Get<RadListBox>(form, "rListDiscoveredDevices")));
            });
        }

        [Fact]
        public void CancelStopsTheNameDiscovery()
        {
            Ui.RunProgram(delegate (WSControllerForm form)
            {
                RadButton discover = Ui.Get<RadButton>(form, "rBtnDiscover");
                RadListBox list = Ui.Get<RadListBox>(form, "rListDiscoveredDevices");
                Ui.Click(discover);
                Ui.Until(() => discover.Text == "Cancel");
                Ui.Click(discover);
                Ui.Until(() => discover.Text == "Discover" && discover.Enabled);
                // Cancelled during name discovery, the third entry keeps its address instead of a
                // name.
                Assert.Equal(Addresses[2], list.Items[2].Text);
                Assert.True(list.Enabled);
            });
        }

        [Fact]
        public void NoDeviceFoundGivesEveryControlBack()
        {
            String empty = Path.Combine(Ui.Root, "nobody");
            Directory.CreateDirectory(empty);
            // An empty devices folder makes discovery find nothing; finally points the variable
            // back at the world's devices for later tests.
            Environment.SetEnvironmentVariable("BLUSTACK_DEVICES", empty);
            try
            {
                Ui.RunProgram(delegate (WSControllerForm form)
                {
                    RadButton discover = Ui.Get<RadButton>(form, "rBtnDiscover");
                    Ui.Click(discover);
                    Assert.False(discover.Enabled);
                    Ui.Until(() => discover.Enabled);
                    Assert.Empty(Listed(Ui.Get<RadListBox>(form, "rListDiscoveredDevices")));
                    foreach (String control in new[] { "gBConnectability", "gBDiscoverable", "gBSecurityModes", "rListDiscoveredDevices" })
                    {
                        Assert.True(Ui.Get<Control>(form, control).Enabled, control);
                    }
                    Assert.Equal("Discover", discover.Text);
                });
            }
            finally
            {
                Environment.SetEnvironmentVariable("BLUSTACK_DEVICES", Path.Combine(Ui.World, "devices"));
            }
        }

        [Fact]
        public void PropertiesShowTheDecodedClassOfTheSelectedDevice()
        {
            Ui.RunProgram(delegate (WSControllerForm form)
            {
                DiscoverAndSelect(form, 2);
                String[] shown = null;
                Image icon = null;
                Ui.OnDialog(delegate (Form dialog)
                {
                    shown = new[] { "lblAddressValue", "lblNameValue", "lblClassOfDeviceValue", "lblServiceClassesValue", "lblDeviceTypeValue" }
                        .Select(label => Ui.Get<Label>(dialog, label).Text).ToArray();
                    icon = Ui.Get<PictureBox>(dialog, "pbDeviceIcon").Image;
                    Ui.Press(dialog, "OK");
                });
                Ui.Click(Ui.Get<ToolStripMenuItem>(form, "propertiesToolStripMenuItem"));
                // The class of device is shown in hex and decoded into service classes and a
                // device type, with an icon chosen for it.
                Assert.Equal(new[] { Addresses[2], "Alice Phone", "5A:22:0C", "[Telephony] [Object Transfer] [Capturing] [Networking] Limited Discoverable Mode ", "Smart Phone" }, shown);
                Assert.NotNull(icon);
            });
        }

        [Fact]
        public void SendFilePushesTheChosenFileToTheDevice()
        {
            String file = Path.Combine(Ui.Root, "photo.txt");
            File.WriteAllText(file, "a picture, in words");
            Ui.RunProgram(delegate (WSControllerForm form)
            {
                DiscoverAndSelect(form, 1);
                Ui.OnDialog(delegate (Form dialog)
                {
                    // The editable combo box of the file dialog takes the full path of the file to
                    // send.
                    Ui.Find<ComboBox>(dialog, box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                    DateTime typed = DateTime.Now;
                    Ui.Until(() => DateTime.Now > typed.AddSeconds(1));
                    Ui.Press(dialog, "Open");
                });
                Ui.Click(Ui.Get<ToolStripMenuItem>(form, "sendFileToolStripMenuItem"));
                // Status reads Sending File... right after the menu click and returns to Ready
                // when the push ends.
                Assert.Equal("Sending File...", Ui.Get<RadLabel>(form, "rLblStatus").Text);
                Ui.Until(() => Ui.Get<RadLabel>(form, "rLblStatus").Text == "Ready");
                Assert.Equal("a picture, in words", File.ReadAllText(Path.Combine(Ui.World, "devices", "headset", "inbox", "photo.txt")));
            });
        }

        [Fact]
        public void PullReceivesTheDevicesBusinessCard()
        {
            Ui.RunProgram(delegate (WSControllerForm form)
            {
                DiscoverAndSelect(form, 2);
                Ui.Click(Ui.Get<ToolStripMenuItem>(form, "pullToolStripMenuItem"));
                // The pulled card is saved in the share under the device's name.
                Assert.Equal(File.ReadAllText(Path.Combine(Ui.World, "devices", "phone", "card.vcf")), File.ReadAllText(Path.Combine(Ui.World, "share", "Alice Phone.vcf")));
                Assert.Equal("Ready", Ui.Get<RadLabel>(form, "rLblStatus").Text);
            });
        }

        [Fact]
        public void ExchangeSendsTheOwnCardAndReceivesTheDevicesCard()
        {
            Ui.RunProgram(delegate (WSControllerForm form)
            {
                DiscoverAndSelect(form, 0);
                Ui.Click(Ui.Get<ToolStripMenuItem>(form, "exchangeToolStripMenuItem"));
                Assert.Equal(File.ReadAllText(Path.Combine(Ui.World, "share", "own.vcf")), File.ReadAllText(Path.Combine(Ui.World, "devices", "computer", "inbox", "own.vcf")));
                Assert.Equal(File.ReadAllText(Path.Combine(Ui.World, "devices", "computer", "card.vcf")), File.ReadAllText(Path.Combine(Ui.World, "share", "Bob Laptop.vcf")));
            });
        }

        [Fact]
        public void FTPClientOpensItsDialogForTheSelectedDevice()
        {
            Ui.RunProgram(delegate (WSControllerForm form)
            {
                DiscoverAndSelect(form, 0);
                String device = null;
                Ui.OnDialog(delegate (Form dialog)
                {
                    // Other dialogs may pass through this handler, so only the FTP form is
                    // handled; the Yes answers its close prompt.
                    if (dialog is FTPClientForm)
                    {
                        device = Ui.Get<RadTextBox>(dialog, "radTxtRemoteDevice").Text;
                        Ui.Answer("Yes");
                        dialog.Close();
                    }
                });
                Ui.Click(Ui.Get<ToolStripMenuItem>(form, "FTPClientToolStripMenuItem"));
                Assert.Equal("Bob Laptop", device);
                Assert.Equal("Ready", Ui.Get<RadLabel>(form, "rLblStatus").Text);
            });
        }

        [Fact]
        public void ShareFolderEndsInItsOwnCatchWhereThereIsNoExplorer()
        {
            // The test passes as long as the click throws nothing.
            Ui.RunProgram(form => Ui.Click(Ui.Get<RadButton>(form, "radButton1")));
        }

        [Fact]
        public void PropertiesWithNoDeviceSelectedAsksForOne()
        {
            Ui.RunProgram(delegate (WSControllerForm form)
            {
                var texts = Ui.Answer("OK");
                Ui.Click(Ui.Get<System.Windows.Forms.ToolStripMenuItem>(form, "propertiesToolStripMenuItem"));
                // With nothing selected, Properties shows one box asking for a device.
                Assert.Equal(new[] { "Select a device first." }, texts);
            });
        }
    }
}
