using System;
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
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SettingsKey))
            {
                return key.GetValue(name);
            }
        }

        [Fact]
        public void FirstStartWritesTheDefaultsAndALaterStartRestoresTheSavedSettings()
        {
            Registry.LocalMachine.DeleteSubKeyTree("Software\\Welsabex", false);
            long mark = Ui.Mark();
            Ui.RunProgram(delegate (WSControllerForm form)
            {
                Assert.True(form.Visible);
                Assert.Equal(new object[] { 0, 0, 0, 1 }, new[] { Saved("Discoverability"), Saved("Connectable"), Saved("Pairable"), Saved("SecurityMode") });
                Assert.True(Ui.Get<RadRadioButton>(form, "rBtnNonDiscoverable").IsChecked);
                Assert.True(Ui.Get<RadRadioButton>(form, "rBtnSecMode1").IsChecked);
            });
            String said = Ui.StandInSaid(mark);
            Assert.Contains("DeviceNonPairable", said);
            Assert.Contains("SetSecurityMode(1)", said);
            Assert.Contains("DeviceNonDiscoverable", said);
            Assert.Contains("DeviceNonConnectable", said);

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SettingsKey, true))
            {
                key.SetValue("Discoverability", 2);
                key.SetValue("Connectable", 1);
                key.SetValue("Pairable", 1);
                key.SetValue("SecurityMode", 3);
            }
            mark = Ui.Mark();
            Ui.RunProgram(delegate (WSControllerForm form)
            {
                Assert.True(Ui.Get<RadRadioButton>(form, "rBtnGeneralDiscoverable").IsChecked);
                Assert.True(Ui.Get<RadCheckBox>(form, "rBtnConnectable").IsChecked);
                Assert.True(Ui.Get<RadCheckBox>(form, "rBtnPairable").IsChecked);
                Assert.True(Ui.Get<RadRadioButton>(form, "rBtnSecMode3").IsChecked);
            });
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
                Ui.Until(() => limited.Text == "Limited (59 Sec)", 3);
                for (int tick = 0; tick < 59; tick++)
                {
                    Ui.Call(form, "TGAP104_Tick", null, EventArgs.Empty);
                }
                Assert.Equal("Limited", limited.Text);
                Assert.True(Ui.Get<RadRadioButton>(form, "rBtnNonDiscoverable").IsChecked);
                Assert.Equal(0, Saved("Discoverability"));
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
                Assert.True(said.IndexOf("SetVCardPull(1)") >= 0 && said.IndexOf("SetVCardPull(1)") < said.IndexOf("SetVCardPull(0)"), said);
            });
        }

        [Fact]
        public void PropertiesWithNoDeviceSelectedAsksForOne()
        {
            Ui.RunProgram(delegate (WSControllerForm form)
            {
                var texts = Ui.Answer("OK");
                Ui.Click(Ui.Get<System.Windows.Forms.ToolStripMenuItem>(form, "propertiesToolStripMenuItem"));
                Assert.Equal(new[] { "Select a device first." }, texts);
            });
        }
    }
}
