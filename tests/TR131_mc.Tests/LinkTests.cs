/*
 * Drives link storage inside a running host: Host.Run loads the example project, and each script
 * then reads and writes device parameters through the ParametersProc singleton. Links are plain
 * text entries appended to a device's PAR_LINK_n parameters, and the next parameter is used when
 * one is full. Coupler links are built by LinkMC from a communication object and a group address,
 * and they are kept in the LinksProc table.
 */
using System.Linq;
using EIBA.Interop.EtecDOM;
using Xunit;

namespace TR131_mc.Tests
{
    /// <summary>
    /// Links kept in the PAR_LINK_n parameters of a project device, through ParametersProc.
    /// </summary>
    public class LinkTests
    {
        private const string LINK = "LNK 1.1.1 00AA00000001 0A01 0003 ";

        [Fact]
        public void ALinkIsAddedOnceToAParameterAndDeleted()
        {
            Host.Run(home =>
            {
                Link link = new Link(LINK);
                Assert.True(link.AddLinkToDeviceParam());
                // A second add of the same link still reports success but leaves only one copy in
                // PAR_LINK_1, as the next assert shows.
                Assert.True(link.AddLinkToDeviceParam());
                Assert.Equal(LINK, Host.Param("1.1.1", "PAR_LINK_1"));
                Assert.True(link.DelLinkFromDeviceParam());
                Assert.Equal("", Host.Param("1.1.1", "PAR_LINK_1"));
            });
        }

        [Fact]
        public void AFullParameterPassesTheLinkOnAndNoFreeParameterFails()
        {
            Host.Run(home =>
            {
                // Six entries fill PAR_LINK_1, so the new link goes to PAR_LINK_2.
                string sSixLinks = "";
                for (int i = 1; i <= 6; i++)
                {
                    sSixLinks += "LNK 1.1.1 00AA00000001 0B0" + i + " 0003 ";
                }
                ParametersProc.Instance().ModifyETSParamByIA("1.1.1", "PAR_LINK_1", sSixLinks);
                Assert.True(new Link(LINK).AddLinkToDeviceParam());
                Assert.Equal(LINK, Host.Param("1.1.1", "PAR_LINK_2"));

                ParametersProc.Instance().ModifyETSParamByIA("1.1.1", "PAR_LINK_2", sSixLinks);
                // Device 1.1.1 has no PAR_LINK_3, as the last test shows, so with both parameters
                // full the add returns false.
                Assert.False(new Link("LNK 1.1.1 00AA00000001 0C01 0003 ").AddLinkToDeviceParam());
            });
        }

        [Fact]
        public void ACouplerLinkTakesTheObjectNumberAsRadioAddressForUnidirectionalDevices()
        {
            Host.Run(home =>
            {
                // The serials set here are the ones that appear in the link texts checked below.
                ParametersProc.Instance().ModifyETSParamByIA("1.1.4", "RFSerialNumber", "00AA00000003");
                ParametersProc.Instance().ModifyETSParamByIA("1.1.1", "RFSerialNumber", "00AA00000001");
                GroupAddressObject groupAddress = new GroupAddressObject { GroupAddress = 0x0A01 };
                LinkMC unidir = new LinkMC();
                Assert.True(unidir.setRF2TP(ComObject("1.1.4", 4), groupAddress));
                LinkMC bidir = new LinkMC();
                Assert.True(bidir.setRF2TP(ComObject("1.1.1", 4), groupAddress));
                // For the unidirectional 1.1.4 the radio address comes from object number 4 and
                // reads 0005, while the bidirectional 1.1.1 repeats the group address 0A01 in its
                // place.
                Assert.Equal("TRA 00AA00000003 0005 0A01", unidir.ToString());
                Assert.Equal("TRA 00AA00000001 0A01 0A01", bidir.ToString());

                LinkMCs table = LinksProc.Instance().mListETSTrans;
                table.AddEntry(new LinkMC(unidir.ToString()));
                table.AddEntry(unidir);
                // A link parsed from the text and the object that text came from count as one
                // entry.
                Assert.Single(table.Dictionnary);
                table.RemoveLink(unidir);
                Assert.False(new LinkMC().setRF2TP(ComObject("1.1.3", 4), groupAddress));
            });
        }

        /// <summary>
        /// Builds a communication object with the given number whose parent is the project device
        /// at sIA.
        /// </summary>
        private static IDeviceCommunicationObject ComObject(string sIA, short iNumber)
        {
            IDevice device = TheDevice.Instance().Devices[sIA].DeviceObject;
            return new DeviceCommunicationObject { Parent = device, CommunicationObjectNumber = iNumber };
        }

        [Fact]
        public void ParametersOfAnAbsentDeviceOrNameAreNeitherReadNorWritten()
        {
            Host.Run(home =>
            {
                object oValue;
                Assert.False(ParametersProc.Instance().ModifyETSParamByIA("1.1.1", "PAR_LINK_3", LINK));
                Assert.False(ParametersProc.Instance().ModifyETSParamByIA("1.1.9", "RFDoA", "000912345678"));
                Assert.False(ParametersProc.Instance().GetParamValue("1.1.9", "RFDoA", out oValue));
                // A failed read still sets the out value, to null.
                Assert.Null(oValue);
                Assert.True(ParametersProc.Instance().GetParamValue("1.1.0", "RFDoA", out oValue));
                Assert.Equal("000912345678", oValue);
            });
        }
    }
}
