/*
 * Builds six-byte frames for one-way radio commands, turns them into space-separated "0x" hex text
 * and sends them through PhysicAccesses.SendWup. The serial number goes through SendSN instead.
 * Frames end with the repetition count as two big-endian bytes. Each method returns the send
 * result.
 */
namespace TR131_mc
{
    class RFUnidir
    {
        /// <summary>
        /// 40 fits in one byte, so trame[4] is 0x00 and trame[5] is 0x28.
        /// </summary>
        private int NB_REPETITIONS = 40;
        PhysicAccesses pa = new PhysicAccesses();

        internal RFUnidir()
        {
        }

        internal bool UnidirSetFunction(byte ParChannelNum, byte ParFunction, byte[] ParSN)
        {
            Calculations calc = new Calculations();

            string SSend;
            byte[] trame = new byte[6];

            // create frame
            ParChannelNum |= 64;
            trame[0] = ParChannelNum;
            // Only the low byte of Crc16 over the first six serial-number bytes is kept.
            trame[1] = (byte)calc.Crc16(ParSN, 6);
            // The shift drops the function's top bit, e.g. 0x81 becomes 0x02.
            trame[2] = (byte)(ParFunction << 1);
            trame[3] = 0;
            trame[4] = (byte)(NB_REPETITIONS >> 8);
            trame[5] = (byte)NB_REPETITIONS;

            SSend = ConvByteArrayToStr0x(trame, 6);

            // Send the frame
            return pa.SendWup(SSend);
        }

        internal bool UnidirSetPincode(ushort ParPincode)
        {
            string SSend;
            byte[] trame = new byte[6];

            // create frame
            trame[0] = (byte)((ParPincode >> 8) & 0x3F);
            trame[1] = (byte)(ParPincode);
            trame[2] = 0;
            trame[3] = 0;
            trame[4] = (byte)(NB_REPETITIONS >> 8);
            trame[5] = (byte)NB_REPETITIONS;

            SSend = ConvByteArrayToStr0x(trame, 6);

            // Send the frame
            return pa.SendWup(SSend);
        }

        /// <summary>
        /// Returns the result of the send.
        /// </summary>
        internal bool UnidirGetPincode()
        {
            // force new pincode value to 0 for requesting the reading of this parameter
            return UnidirSetPincode(0);
        }

        internal bool UnidirFactorySet()
        {
            string SSend;
            byte[] trame = new byte[6];

            // create frame
            trame[0] = 0xC0;
            trame[1] = 0;
            trame[2] = 0;
            trame[3] = 0;
            trame[4] = (byte)(NB_REPETITIONS >> 8);
            trame[5] = (byte)NB_REPETITIONS;

            SSend = ConvByteArrayToStr0x(trame, 6);

            // Send the frame
            return pa.SendWup(SSend);
        }

        /// <summary>
        /// Same frame as the overload above, with the low CRC byte of ParSN added in the second
        /// position.
        /// </summary>
        internal bool UnidirFactorySet(byte[] ParSN)
        {
            Calculations calc = new Calculations();

            string SSend;
            byte[] trame = new byte[6];

            // create frame
            trame[0] = 0xC0;
            trame[1] = (byte)(calc.Crc16(ParSN, 6));
            trame[2] = 0;
            trame[3] = 0;
            trame[4] = (byte)(NB_REPETITIONS >> 8);
            trame[5] = (byte)NB_REPETITIONS;

            SSend = ConvByteArrayToStr0x(trame, 6);

            // Send the frame
            return pa.SendWup(SSend);
        }

        internal bool UnidirSetSerialNumber(byte[] ParSN)
        {
            Calculations calc = new Calculations();

            string SSend;

            // The first six serial-number bytes are formatted, then passed through Str0xToStr
            // before SendSN.
            SSend = ConvByteArrayToStr0x(ParSN, 6);

            // Send the frame
            return pa.SendSN(calc.Str0xToStr(SSend));
        }

        /// <summary>
        /// Every byte gets a trailing space, e.g. {0x40, 0x1A} with size 2 gives "0x40 0x1A ".
        /// ParSize must not exceed the array length.
        /// </summary>
        internal string ConvByteArrayToStr0x(byte[] ParData, int ParSize)
        {
            byte iCpt;
            string s = "";
            for (iCpt = 0; iCpt < ParSize; iCpt++)
            {
                s = s + "0x" + ParData[iCpt].ToString("X2") + " ";
            }
            return s;
        }
    }
}
