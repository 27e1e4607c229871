/*
 * Checks helper code without the host: conversions between bytes, hex text and dotted addresses
 * together with a CRC, the coupler serial kept in the TheDevice singleton, error names read from
 * exception messages, and the buffer of the RFTelegrams singleton.
 */
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace TR131_mc.Tests
{
    public class HelperTests
    {
        [Fact]
        public void CalculationsConvertAddressesAndBytesAndComputeTheCrc()
        {
            Calculations calc = new Calculations();
            Assert.Equal(0xC2B7, calc.Crc16(Encoding.ASCII.GetBytes("123456789"), 9));
            // The dotted address packs into 16 bits: 1 in the top four bits, 2 in the next four
            // and 3 in the low byte, giving 0x1203.
            Assert.Equal(0x1203, calc.XYZsIAToInt("1.2.3"));
            Assert.Equal(new byte[] { 0x0A, 0xFF }, calc.HexaStrToByteArr("0x0A 0xFF"));
            // One bad token makes the whole result empty rather than a partial array.
            Assert.Empty(calc.HexaStrToByteArr("0x0A 0xZZ"));
            Task<byte[]> convert = Task.Run(() => calc.HexaStrToByteArr(string.Join(" ", Enumerable.Repeat("0x01", 256))));
            // The 256-token conversion must end within five seconds, so a hang fails the test
            // instead of stalling the run.
            Assert.True(convert.Wait(5000));
            Assert.Equal(256, convert.Result.Length);
            Assert.Null(calc.StrToByteArr("0009"));
            Assert.Equal("0x00 0x09", calc.StrToStr0x(calc.Str0xToStr("0x00 0x09")));
        }

        [Fact]
        public void CouplerSerialNumberIsKeptAsSixBytes()
        {
            // TheDevice is a singleton shared across tests, so the serial is cleared before it is
            // read.
            TheDevice.Instance().aMCSN = null;
            Assert.Null(TheDevice.Instance().sMCSN);
            TheDevice.Instance().sMCSN = "0011223344AA";
            // A four-digit string is not taken, and the six bytes set just before stay.
            TheDevice.Instance().sMCSN = "0011";
            Assert.Equal(new byte[] { 0x00, 0x11, 0x22, 0x33, 0x44, 0xAA }, TheDevice.Instance().aMCSN);
            Assert.Equal("0011223344AA", TheDevice.Instance().sMCSN);
        }

        [Fact]
        public void FalconErrorsAreNamedFromTheirCode()
        {
            FalconHResults results = new FalconHResults();
            Assert.Equal("FALCON_E_NOCONNECTION", results.FalconErrorMsg(new System.Exception("Exception from HRESULT: 0xC0042A10")));
            Assert.Equal("FALCON_E_DEFAULT", results.FalconErrorMsg(new System.Exception("Error: 0xC0042AFF")));
        }

        [Fact]
        public void TelegramBufferGrowsToTheIndexAndRepeatCountStaysBelowEight()
        {
            RFTelegrams telegram = RFTelegrams.Instance();
            telegram[3] = 0x55;
            // An out-of-range 9 is stored as 0, not wrapped to 1.
            telegram.RC = 9;
            Assert.Equal(new byte[] { 0, 0, 0, 0x55 }, telegram.Data);
            Assert.Equal(0, telegram.RC);
        }
    }
}
