/*
 * Starts the plug-in through Host.Run and checks what start reads from the example project: the RF
 * devices listed in HomeForm, the coupler's serial, domain address and pin, the device types, the
 * group-address style and the start event. The second test blanks the coupler's RFDoA before
 * start.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EIBA.Interop.EtecDOM;
using Xunit;

namespace TR131_mc.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOpensHomeFormWithTheProjectsRFDevicesAndTheCouplersValues()
        {
            Host.Run(home =>
            {
                ListView listDevices = Host.Get<ListView>(home, "listDevices");
                // The coupler 1.1.0 is not in the list, which holds only the four RF devices.
                Assert.Equal(new[] { "1.1.1", "1.1.2", "1.1.3", "1.1.4" }, Host.Ui(home, () => listDevices.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray()));
                Assert.Equal("00AA00000100", TheDevice.Instance().sMCSN);
                Assert.Equal("000912345678", TheDevice.Instance().sMCDoA);
                Assert.Equal(0x1234, TheDevice.Instance().iPin);
                Assert.Equal("Bidir Always ConfProp", ETSDevices.Instance().GetByIA("1.1.2").RFDirType);
                Assert.Equal("3002", ETSDevices.Instance().GetByIA("1.1.2").DevType);
                Assert.False(Ets3Helper.UsesTwoLevelGroupaddresses);
                Assert.Contains("Plug-in started", Host.Events(home));
            });
        }

        [Fact]
        public void ACouplerWithoutDomainAddressGetsAGeneratedOneInItsParameter()
        {
            Host.Run(home =>
            {
                string sDoA = TheDevice.Instance().sMCDoA;
                // Start fills the blank domain address with 0009 followed by eight hex digits and
                // writes it back to the coupler's RFDoA parameter.
                Assert.Matches(new Regex("^0009[0-9A-F]{8}$"), sDoA);
                Assert.Equal(sDoA, Host.Param("1.1.0", "RFDoA"));
            }, coupler => coupler.DeviceParameters.Cast<IDeviceParameter>().First(p => p.Name == "RFDoA").Value = "");
        }
    }
}
