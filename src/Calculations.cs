/*
 * Converts hex byte text between three forms: space-separated "0x.." tokens, compact hex digit
 * strings and byte arrays. It also computes a 16-bit CRC over a buffer and packs dotted three-part
 * addresses into one integer. It builds a random six-byte value and stores it both in
 * ParametersProc, as parameter "RFDoA" of the device's address, and in TheDevice. The methods
 * share no state, and only GenerateAndStoreUniqueDoA touches the ParametersProc and TheDevice
 * singletons.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace TR131_mc
{
    internal class Calculations 
    {
        internal Calculations()
        {
 	        
        }

        /// <summary>
        /// Expects tokens like "0x1A" separated by single spaces, and Substring(2) drops the
        /// prefix, so "0x0A 0xFF" gives {0x0A, 0xFF}. Any parse or length failure returns an empty
        /// array, not null.
        /// </summary>
        internal byte [] HexaStrToByteArr(string str) 
        {
            try 
            {
                string[] tmp = str.Split(" ".ToCharArray());
                byte[] retVal = new byte[tmp.Length];
                for (int i = 0; i < tmp.Length; i++) 
                {
                    retVal[i] = byte.Parse(tmp[i].Substring(2), System.Globalization.NumberStyles.HexNumber);
                }
                return retVal;
            } 
            catch (Exception) 
            {
                return new byte[0];
            }
        }

        internal byte[] StrToByteArr(string str) 
        {
            // Only exactly twelve hex digits are accepted, mapping to six bytes: "00091A2B3C4D"
            // gives {0x00, 0x09, 0x1A, 0x2B, 0x3C, 0x4D}. Other lengths return null, and non-hex
            // digits throw here because nothing catches them.
            if (str.Length != 12) 
            {
                return null;
            }

            byte[] retVal = new byte[6];
            for (int i = 0; i < retVal.Length; i++) 
            {
                retVal[i] = byte.Parse(str.Substring(i * 2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            }
            return retVal;
        }

        internal string Str0xToStr(string sIn)
        {
            // Inverse of StrToStr0x: "0x00 0x09" becomes "0009".
            return sIn.Replace("0x", "").Replace(" ", "");
        }

        internal string StrToStr0x(string sIn)
        {
            // Each digit pair grows to five characters ("0x", two digits, a space), hence the
            // capacity. The last space is removed afterwards, so "0009" gives "0x00 0x09", and an
            // odd length makes Substring throw.
            StringBuilder tempStr = new StringBuilder(sIn.Length * 5 / 2);

            // format string 
            for (int iChar = 0; iChar < sIn.Length; iChar += 2)
            {
                tempStr.Append("0x");
                tempStr.Append(sIn.Substring(iChar, 2));
                tempStr.Append(" ");
            }
            tempStr.Remove(tempStr.Length - 1, 1);
            return tempStr.ToString();
        }

        internal ushort Crc16(byte[] Buffer, ushort iLength)
        {
            byte cData;
            byte cBit;
            ushort iCrc;
            cBit = 0;
            iCrc = 0;
            ushort i;
            for (i = 0; i < iLength; i++)
            {
                cData = Buffer[i];
                cBit = 0;
                // Bits are taken most significant first. The register shifts left and is XORed
                // with 0x3D65 exactly when the data bit and the register's top bit differ, which
                // is what the four branches encode.
                while (cBit < 8)
                {
                    if ((cData & 0x80) == 0x80)
                    {
                        if ((iCrc & 0x8000) == 0x8000)
                        {
                            iCrc <<= 1;

                        }
                        else
                        {
                            iCrc <<= 1;
                            iCrc ^= 0x3D65;
                        }
                    }
                    else
                    {
                        if ((iCrc & 0x8000) == 0x8000)
                        {
                            iCrc <<= 1;
                            iCrc ^= 0x3D65;
                        }
                        else
                        {
                            iCrc <<= 1;
                        }
                    }
                    cBit++; cData <<= 1;
                }
            }
            // The register starts at zero and is inverted only once, after all bytes.
            iCrc = (ushort)(iCrc ^ 0xFFFF);
            return iCrc;
        }

        internal void GenerateAndStoreUniqueDoA()
        {
            byte[] randBuf= new byte[4];
            System.Random lRdm = new System.Random();
            lRdm.NextBytes(randBuf);

            //on genere un Domain sur 6 Bytes
            string lDoATmp = "0x00 0x09";
            //on concat les 2 
            for (int i = 0; i < 4; i++)
            {
                // Four random bytes in two-digit uppercase hex follow the fixed "0x00 0x09"
                // prefix, giving six bytes in all.
                lDoATmp += " 0x"+randBuf[i].ToString("X2");
            }
            // Both stores get the compact form without prefixes and spaces, such as
            // "0009A1B2C3D4", and the parameter is filed under the device address sMCIA.
            ParametersProc.Instance().ModifyETSParamByIA(TheDevice.Instance().sMCIA, "RFDoA", Str0xToStr(lDoATmp));
            TheDevice.Instance().sMCDoA = Str0xToStr(lDoATmp);
        }
        
        internal int XYZsIAToInt(string sXYZ)
        {
            string[] tsXYZ = sXYZ.Split(new char[] { '.' });
            byte xX = byte.Parse(tsXYZ[0], System.Globalization.NumberStyles.Integer);
            byte xY = byte.Parse(tsXYZ[1], System.Globalization.NumberStyles.Integer);
            byte xZ = byte.Parse(tsXYZ[2], System.Globalization.NumberStyles.Integer);
            // X fills the bits from 12 up, Y those from 8 and Z the low byte, so "1.2.3" gives
            // 4096 + 512 + 3 = 4611. A part above 255 or fewer than three parts throw.
            int iIA = (xX << 12) + (xY << 8) + xZ;
            return iIA;
        }
    }    
}
