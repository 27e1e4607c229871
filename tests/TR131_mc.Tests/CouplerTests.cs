/*
 * Drives RFTranslation and RFUnidir against the simulated bus and then checks what reached it: the
 * entries of the coupler's translation table, the property values kept by property ID, and the
 * frames kept in send order. Each test runs inside Host.Run and reads the bus through
 * SimulatedBus.Instance(), so its assertions see the same shared instance that the connection
 * wrote to.
 */
using System.Linq;
using EIBA.Interop.Falcon;
using Xunit;

namespace TR131_mc.Tests
{
    /// <summary>
    /// The coupler's translation table and routing, and the frames of unidirectional devices.
    /// </summary>
    public class CouplerTests
    {
        [Fact]
        public void TranslationEntriesAreSetAndDeletedInTheCouplersTable()
        {
            Host.Run(home =>
            {
                RFTranslation translation = new RFTranslation();
                Assert.True(translation.DoRFTranslation(Globals.TypeTranslation.Set, "00AA00000001", "0001", "0A01", false));
                // The stub stores every byte after the action byte, so the entry is expected as
                // the length byte 0x01, the six serial-number bytes, the radio address 00 01 and
                // the wired address 0A 01.
                Assert.Equal(new byte[] { 0x01, 0x00, 0xAA, 0x00, 0x00, 0x00, 0x01, 0x00, 0x01, 0x0A, 0x01 }, SimulatedBus.Instance().TranslationTable.Single());
                // Reading index 0 succeeds only while the table holds an entry, because the stub
                // answers any index at or past the count with its bad-index code.
                Assert.True(translation.RFTranslationRead(0));
                // Delete removes only entries that match byte for byte, so it takes the same four
                // arguments as the set to empty the table.
                Assert.True(translation.DoRFTranslation(Globals.TypeTranslation.Delete, "00AA00000001", "0001", "0A01", false));
                Assert.Empty(SimulatedBus.Instance().TranslationTable);
            });
        }

        [Fact]
        public void TheCouplersOwnSerialNumberAndLongFramesSetTheLengthByte()
        {
            Host.Run(home =>
            {
                RFTranslation translation = new RFTranslation();
                Assert.True(translation.DoRFTranslation(Globals.TypeTranslation.Set, "00AA00000100", "0002", "0A02", true));
                // With the last argument true, the stored entry's length byte is expected to be
                // 0x02 instead of 0x01.
                Assert.Equal(0x02, SimulatedBus.Instance().TranslationTable.Single()[0]);
                // Delete all needs no entry, so empty strings are passed, and the stub clears the
                // whole table.
                Assert.True(translation.DoRFTranslation(Globals.TypeTranslation.DeleteAll, "", "", "", false));
                Assert.Empty(SimulatedBus.Instance().TranslationTable);
            });
        }

        [Fact]
        public void RoutingModesAreWrittenToTheCouplersProperties()
        {
            Host.Run(home =>
            {
                RFTranslation translation = new RFTranslation();
                Assert.True(translation.RoutingConfigMainToSub(Globals.TypeRoutingMode.ForcedForwarding));
                Assert.True(translation.RoutingConfigGroupAddressSubToMain(Globals.TypeRoutingModeGroupAddress.Ignore));
                // Write stores the parsed value under its property ID, so each routing call leaves
                // one byte in its own slot.
                Assert.Equal(new byte[] { 0x04 }, SimulatedBus.Instance().CouplerProperties[52]);
                Assert.Equal(new byte[] { 0x18 }, SimulatedBus.Instance().CouplerProperties[55]);
            });
        }

        [Fact]
        public void NothingIsWrittenWhenTheCouplerDoesNotAnswer()
        {
            Host.Run(home =>
            {
                // Any address other than CouplerIA makes Open throw HRESULT 0xC0042A20, which the
                // application logs as FALCON_E_NORESPONSE.
                SimulatedBus.Instance().CouplerIA = "1.1.99";
                RFTranslation translation = new RFTranslation();
                Assert.False(translation.DoRFTranslation(Globals.TypeTranslation.Set, "00AA00000001", "0001", "0A01", false));
                Assert.False(translation.RoutingConfigSubToMain(Globals.TypeRoutingMode.Filtering));
                Assert.False(new RFUnidir().UnidirFactorySet());
                Assert.Empty(SimulatedBus.Instance().TranslationTable);
                Assert.Empty(SimulatedBus.Instance().CouplerProperties);
                Assert.Contains("OpenFalconConnectionOn >>FALCON_E_NORESPONSE", Host.Events(home));
            });
        }

        [Fact]
        public void UnidirectionalFramesReachTheBus()
        {
            Host.Run(home =>
            {
                byte[] abSN = { 0x00, 0xAA, 0x00, 0x00, 0x00, 0x03 };
                RFUnidir unidir = new RFUnidir();
                Assert.True(unidir.UnidirSetFunction(2, 3, abSN));
                Assert.True(unidir.UnidirSetSerialNumber(abSN));
                Assert.True(unidir.UnidirSetPincode(0x1234));
                // Only the low byte of the CRC over the six serial-number bytes is compared,
                // because the cast truncates it.
                byte bCrc = (byte)new Calculations().Crc16(abSN, 6);
                // The frames are kept in send order: the function frame first, then the serial
                // number unchanged, then PIN 0x1234 as high byte and then low byte.
                Assert.Equal(new byte[] { 0x42, bCrc, 0x06, 0x00, 0x00, 0x28 }, SimulatedBus.Instance().UnidirFrames[0]);
                Assert.Equal(abSN, SimulatedBus.Instance().UnidirFrames[1]);
                Assert.Equal(new byte[] { 0x12, 0x34, 0x00, 0x00, 0x00, 0x28 }, SimulatedBus.Instance().UnidirFrames[2]);
            });
        }
    }
}
