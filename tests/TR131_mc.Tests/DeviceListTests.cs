/*
 * Exercises the device list window from end to end: it is opened for one project device, filled by
 * a scan of the simulated radio world, and driven through its controls from the test thread. Each
 * step that touches a form goes through Host.Ui or a Host wait, because the forms run on their own
 * UI thread. The stub's radio devices keep their own state, so the tests check address, domain
 * address, configuration type and effect there, and check the project parameters through
 * Host.Param.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EIBA.Interop.Falcon;
using Xunit;

namespace TR131_mc.Tests
{
    /// <summary>
    /// Scr1Form, opened from HomeForm: the scan, the list and its filters, the address assignment,
    /// the physical effect, Localize and Quit.
    /// </summary>
    public class DeviceListTests
    {
        /// <summary>
        /// These are the serial numbers of devices in rfworld.txt, each taken from bytes 2 to 7 of
        /// its DD2.
        /// </summary>
        private const string SN_COMPATIBLE = "00AA00000001";
        private const string SN_WRONG_VERSION = "00AA00000002";
        private const string SN_UNIDIR = "00AA00000003";
        private const string SN_IN_PROJECT = "00AA00000004";

        [Fact]
        public void ScanFillsTheRFDevicesFromTheRadioWorld()
        {
            Host.Run(home =>
            {
                Form scr1 = Host.OpenDeviceList(home, "1.1.1");
                Host.Scan(scr1);
                // The scan returns one DD2 for each device line, so every device is counted here,
                // including ones the list hides.
                Assert.Equal(4, RFDevices.Instance().Devices.Count);
                RFDevice rfDevice = RFDevices.Instance().GetBySN(SN_WRONG_VERSION);
                // IA is bytes 0 and 1 of the DD2, here 05 FF.
                Assert.Equal("05FF", rfDevice.IA);
                Assert.Equal("3001", rfDevice.DeviceType);
                Assert.Equal("21", rfDevice.DD2Version);
                // The DD2 text is kept as it was read, so it equals the second line of the file.
                Assert.Equal(File.ReadAllLines("rfworld.txt")[1], rfDevice.DD2);
            });
        }

        [Fact]
        public void ListShowsCompatibleOrAllDevicesSortsByColumnAndWarnsOnARedRow()
        {
            Host.Run(home =>
            {
                Form scr1 = Host.OpenDeviceList(home, "1.1.1");
                Host.Scan(scr1);
                // Rows are keyed by the serial-number column, and by default the unidirectional
                // device is not among them.
                var rows = Host.Rows(scr1).ToDictionary(r => r.SubItems[3].Text, r => r.ForeColor);
                Assert.Equal(new[] { SN_COMPATIBLE, SN_WRONG_VERSION, SN_IN_PROJECT }, rows.Keys.OrderBy(s => s));
                Assert.Equal(Color.Orange, rows[SN_WRONG_VERSION]);
                Assert.Equal(Color.Red, rows[SN_IN_PROJECT]);

                CheckBox check2 = Host.Get<CheckBox>(scr1, "check2Scr1");
                // Ticking check2Scr1 brings the hidden device into the list.
                Host.Ui(scr1, () => check2.Checked = true);
                // OnColumnClick is not public, so it is found through reflection and invoked on
                // the UI thread.
                MethodInfo onColumnClick = typeof(Scr1Form).GetMethod("OnColumnClick", BindingFlags.NonPublic | BindingFlags.Instance);
                // After two clicks on the serial column the rows are in descending serial order,
                // as the next assertion expects.
                Host.Ui(scr1, () => onColumnClick.Invoke(scr1, new object[] { null, new ColumnClickEventArgs(3) }));
                Host.Ui(scr1, () => onColumnClick.Invoke(scr1, new object[] { null, new ColumnClickEventArgs(3) }));
                Assert.Equal(new[] { SN_IN_PROJECT, SN_UNIDIR, SN_WRONG_VERSION, SN_COMPATIBLE }, Host.Rows(scr1).Select(r => r.SubItems[3].Text));

                // Selecting the red row raises a Warning dialog that has to be closed before the
                // test can go on, and the assign button stays disabled.
                Host.Select(scr1, SN_IN_PROJECT);
                Form warning = Host.WaitForm(f => f.Text == "Warning");
                Host.Ui(warning, warning.Close);
                Assert.False(Host.Get<ToolStripButton>(scr1, "toolStripButton3").Enabled);
            });
        }

        [Fact]
        public void AssigningABidirectionalDeviceWritesItsAddressesAndTheProjectParameters()
        {
            Host.Run(home =>
            {
                Form scr1 = Host.OpenDeviceList(home, "1.1.1");
                Host.Scan(scr1);
                Host.Select(scr1, SN_COMPATIBLE);
                // toolStripButton3 assigns the selected device, and the list closes when the
                // assignment succeeds.
                Host.Click(scr1, "toolStripButton3");
                Host.WaitClosed(scr1);

                var radio = Host.Radio(SN_COMPATIBLE);
                Assert.Equal(0x1101, radio.IA);
                // The domain-address write sets Configured. ConfigTypeWrite finds the device by
                // its new address and domain address, so both of these have to be written before
                // the configuration type can be set.
                Assert.True(radio.Configured);
                Assert.Equal(new byte[] { 0x00, 0x09, 0x12, 0x34, 0x56, 0x78 }, radio.DomainAddress);
                Assert.Equal((byte)Globals.TypeConfigTool.CONFIG_ETS, radio.ConfigType);
                Assert.Equal("1101", Host.Param("1.1.1", "RFPhyAddr"));
                Assert.Equal("000912345678", Host.Param("1.1.1", "RFDoA"));
                Assert.Equal(SN_COMPATIBLE, Host.Param("1.1.1", "RFSerialNumber"));
                Assert.Equal("0001300112000000000000000000", Host.Param("1.1.1", "RFDD2"));
                Assert.Equal("3001", Host.Param("1.1.1", "RFDeviceType"));
                Assert.Equal("1234", Host.Param("1.1.1", "RFPinCode"));
                Assert.Contains("Device configured : RF-PB2 - RF push button", Host.Events(home));
            });
        }

        [Fact]
        public void AssigningABPAddrUnidirDeviceWritesOnlyTheProjectParameters()
        {
            Host.Run(home =>
            {
                // The list is opened for 1.1.4 so that the unidirectional device can be chosen.
                Form scr1 = Host.OpenDeviceList(home, "1.1.4");
                Host.Scan(scr1);
                Host.Select(scr1, SN_UNIDIR);
                Host.Click(scr1, "toolStripButton3");
                Host.WaitClosed(scr1);

                var radio = Host.Radio(SN_UNIDIR);
                // The device keeps its scanned address 05FF and stays unconfigured, which shows
                // that nothing was written over the bus.
                Assert.Equal(0x05FF, radio.IA);
                Assert.False(radio.Configured);
                Assert.Equal("05FF", Host.Param("1.1.4", "RFPhyAddr"));
                // For this device the serial number goes into RFDoA.
                Assert.Equal(SN_UNIDIR, Host.Param("1.1.4", "RFDoA"));
                Assert.Equal(SN_UNIDIR, ETSDevices.Instance().GetByIA("1.1.4").SN);
            });
        }

        [Fact]
        public void AssigningADeviceThatNoLongerAnswersChangesNothing()
        {
            Host.Run(home =>
            {
                Form scr1 = Host.OpenDeviceList(home, "1.1.1");
                Host.Scan(scr1);
                // Removing the device after the scan keeps its row but makes every by-serial call
                // throw 0xC0042A0B, which is reported as FALCON_E_DEVICE_NOT_EXIST.
                EIBA.Interop.Falcon.SimulatedBus.Instance().Devices.Remove(Host.Radio(SN_COMPATIBLE));
                Host.Select(scr1, SN_COMPATIBLE);
                Host.Click(scr1, "toolStripButton3");
                // The test waits for the final failure event so that the assertions run only after
                // the assignment has given up.
                Host.WaitFor(() => Host.Events(home).FirstOrDefault(s => s == "Unable to reach RF device"));

                Assert.Contains("IAWriteBySN >>FALCON_E_DEVICE_NOT_EXIST", Host.Events(home));
                Assert.Equal("", Host.Param("1.1.1", "RFPhyAddr"));
                // The list stays open after a failed assignment.
                Assert.True(Host.Ui(scr1, () => scr1.Visible));
            });
        }

        [Fact]
        public void PhysicalEffectRunsUntilStopThenEnds()
        {
            Host.Run(home =>
            {
                Form scr1 = Host.OpenDeviceList(home, "1.1.1");
                Host.Scan(scr1);
                Host.Select(scr1, SN_COMPATIBLE);
                // toolStripButton4 starts the physical effect and opens its Scr2Form dialog.
                Host.Click(scr1, "toolStripButton4");
                Form scr2 = Host.WaitForm(f => f is Scr2Form);
                var radio = Host.Radio(SN_COMPATIBLE);
                // The stub sets EffectOn to bOn and not bEnd, so this poll waits until a switch-on
                // call has arrived.
                Host.WaitFor(() => radio.EffectOn ? radio : null);
                Assert.Equal("Physical effect", Host.Ui(scr2, () => scr2.Text));

                Button stop = Host.Get<Button>(scr2, "btnStopScr2");
                // The stop click is posted to the dialog's own thread and is not run on the test
                // thread.
                scr2.BeginInvoke(new MethodInvoker(stop.PerformClick));
                Host.WaitClosed(scr2);
                // An empty call on the list's thread lets its pending work finish before the
                // effect state is read.
                Host.Ui(scr1, () => { });
                Assert.False(radio.EffectOn);

                // The device no longer answers, so the effect ends before its dialog thread, held
                // while the previous one leaves, gets to a dialog; that thread still gives its
                // count back, or the next dialog thread would wait for ever.
                SimulatedBus.Instance().Devices.Remove(radio);
                // The count is static, so the test can raise it by hand from outside the form.
                Scr1Form.iThreadNumber++;
                Host.Click(scr1, "toolStripButton4");
                // This lets the click's work on the list thread run before the count is lowered
                // again.
                Host.Ui(scr1, () => { });
                Scr1Form.iThreadNumber--;
                // A five-second join fails the test instead of leaving it hanging when the thread
                // never ends.
                Assert.True(Host.Get<Thread>(scr1, "ThreadJobUpdateDialog").Join(5000));
                // The test's raise and lower cancel out, so zero means the dialog thread gave its
                // count back.
                Assert.Equal(0, Scr1Form.iThreadNumber);
            });
        }

        [Fact]
        public void LocalizeShowsItsMessageAndQuitClosesTheList()
        {
            Host.Run(home =>
            {
                Form scr1 = Host.OpenDeviceList(home, "1.1.1");
                Host.Scan(scr1);
                // toolStripButton5 is Localize, and its Information message is closed before Quit,
                // toolStripButton1, is clicked.
                Host.Click(scr1, "toolStripButton5");
                Form info = Host.WaitForm(f => f.Text == "Information");
                Host.Ui(info, info.Close);
                Host.Click(scr1, "toolStripButton1");
                Host.WaitClosed(scr1);
            });
        }
    }
}
