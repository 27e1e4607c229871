// Stand-in for the Falcon bus driver (EIBA.Interop.Falcon) and for the bus behind it: the media
// coupler and the radio devices of a radio-world file, each keeping its own state. Failures are
// thrown as COMException with the driver's HRESULT, as the real driver reports them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace EIBA.Interop.Falcon
{
    public enum EibPropertyDataType
    {
        EIB_PDT_GENERIC_01
    }

    public interface IConnectionCustom
    {
        void SendUnidirFrame(byte[] abFrame);
    }

    public interface IPropertyAccess3
    {
        int InvokeFunctionProperty(int iObjectIndex, int iPropertyId, string sData, ref object oResult);
        int ReadFunctionProperty(int iObjectIndex, int iPropertyId, string sData, ref object oResult);
        void Write(int iObjectIndex, int iPropertyId, EibPropertyDataType eType, int iCount, int iStart, string sValue, bool bVerify);
    }

    public interface INetworkManagement4
    {
        void IndividualAddressWriteBySN(byte[] abSN, ushort iAddress);
        ushort IndividualAddressReadBySN(byte[] abSN);
        void DomainAddressWriteBySN(byte[] abSN, byte[] abDomainAddress);
        byte[] DomainAddressReadBySN(byte[] abSN, out bool bConfigured);
        void ConfigTypeWrite(ushort iAddress, byte[] abDomainAddress, byte bConfigType);
        void PhysicalEffect(byte[] abSN, bool bOn, bool bEnd);
        void ScanStart();
        /// <summary>The DD2 of the next radio device that answered the scan, null when none waits.</summary>
        byte[] ScanNext();
        void ScanStop();
    }

    public interface IGroupDataTransfer
    {
    }

    /// <summary>
    /// A connection opened on the coupler's individual address; it serves every interface of the
    /// driver, as a COM object answers each of its interfaces.
    /// </summary>
    public class FalconConnection : IConnectionCustom, IPropertyAccess3, INetworkManagement4, IGroupDataTransfer
    {
        private const int PID_RF_GROUP_TRANSLATION = 62;
        private const int E_BADINDEX = unchecked((int)0xC0042A29);
        private SimulatedBus m_bus = SimulatedBus.Instance();
        private Queue<byte[]> m_scanAnswers = new Queue<byte[]>();
        private bool m_bOpen;

        public void Open(string sAddress)
        {
            if (sAddress != m_bus.CouplerIA)
            {
                throw SimulatedBus.Error(0xC0042A20); // no response
            }
            m_bOpen = true;
        }

        public void Close()
        {
            m_bOpen = false;
        }

        public void SendUnidirFrame(byte[] abFrame)
        {
            CheckOpen();
            m_bus.UnidirFrames.Add((byte[])abFrame.Clone());
        }

        /// <summary>
        /// PID 62, the radio group translation table: the first byte is the action (0 set, 1
        /// delete, 2 delete for the serial number, 3 delete all), the bytes after it the entry
        /// (length, serial number, radio address, wired address). The reply confirms the entry.
        /// </summary>
        public int InvokeFunctionProperty(int iObjectIndex, int iPropertyId, string sData, ref object oResult)
        {
            CheckOpen();
            byte[] abData = SimulatedBus.ParseBytes(sData);
            if (iPropertyId != PID_RF_GROUP_TRANSLATION || abData.Length == 0)
            {
                return E_BADINDEX;
            }
            byte[] abEntry = abData.Skip(1).ToArray();
            List<byte[]> table = m_bus.TranslationTable;
            switch (abData[0])
            {
                case 0:
                    if (!table.Any(e => e.SequenceEqual(abEntry)))
                    {
                        table.Add(abEntry);
                    }
                    break;
                case 1:
                    table.RemoveAll(e => e.SequenceEqual(abEntry));
                    break;
                case 2:
                    table.RemoveAll(e => e.Skip(1).Take(6).SequenceEqual(abEntry.Skip(1).Take(6)));
                    break;
                case 3:
                    table.Clear();
                    break;
                default:
                    return E_BADINDEX;
            }
            oResult = abEntry.Length == 0 ? null : abEntry;
            return 0;
        }

        /// <summary>
        /// PID 62: the translation entry at the index given as two bytes, high then low.
        /// </summary>
        public int ReadFunctionProperty(int iObjectIndex, int iPropertyId, string sData, ref object oResult)
        {
            CheckOpen();
            byte[] abIndex = SimulatedBus.ParseBytes(sData);
            int iIndex = abIndex.Length == 2 ? abIndex[0] * 0x100 + abIndex[1] : -1;
            if (iPropertyId != PID_RF_GROUP_TRANSLATION || iIndex < 0 || iIndex >= m_bus.TranslationTable.Count)
            {
                return E_BADINDEX;
            }
            oResult = m_bus.TranslationTable[iIndex];
            return 0;
        }

        public void Write(int iObjectIndex, int iPropertyId, EibPropertyDataType eType, int iCount, int iStart, string sValue, bool bVerify)
        {
            CheckOpen();
            m_bus.CouplerProperties[iPropertyId] = SimulatedBus.ParseBytes(sValue);
        }

        public void IndividualAddressWriteBySN(byte[] abSN, ushort iAddress)
        {
            CheckOpen();
            m_bus.BySN(abSN).IA = iAddress;
        }

        public ushort IndividualAddressReadBySN(byte[] abSN)
        {
            CheckOpen();
            return m_bus.BySN(abSN).IA;
        }

        public void DomainAddressWriteBySN(byte[] abSN, byte[] abDomainAddress)
        {
            CheckOpen();
            RadioDevice device = m_bus.BySN(abSN);
            device.DomainAddress = (byte[])abDomainAddress.Clone();
            device.Configured = true;
        }

        public byte[] DomainAddressReadBySN(byte[] abSN, out bool bConfigured)
        {
            CheckOpen();
            RadioDevice device = m_bus.BySN(abSN);
            bConfigured = device.Configured;
            return (byte[])device.DomainAddress.Clone();
        }

        public void ConfigTypeWrite(ushort iAddress, byte[] abDomainAddress, byte bConfigType)
        {
            CheckOpen();
            RadioDevice device = m_bus.Devices.FirstOrDefault(d => d.IA == iAddress && d.DomainAddress.SequenceEqual(abDomainAddress));
            if (device == null)
            {
                throw SimulatedBus.Error(0xC0042A0B); // device does not exist
            }
            device.ConfigType = bConfigType;
        }

        public void PhysicalEffect(byte[] abSN, bool bOn, bool bEnd)
        {
            CheckOpen();
            RadioDevice device = m_bus.BySN(abSN);
            bool bEffectOn = bOn && !bEnd;
            if (device.EffectOn != bEffectOn)
            {
                Console.WriteLine("Radio device " + device.SN + ": effect " + (bEffectOn ? "on" : "off"));
            }
            device.EffectOn = bEffectOn;
        }

        public void ScanStart()
        {
            CheckOpen();
            m_scanAnswers.Clear();
            foreach (RadioDevice device in m_bus.Devices)
            {
                m_scanAnswers.Enqueue((byte[])device.DD2.Clone());
            }
        }

        public byte[] ScanNext()
        {
            CheckOpen();
            return m_scanAnswers.Count == 0 ? null : m_scanAnswers.Dequeue();
        }

        public void ScanStop()
        {
            m_scanAnswers.Clear();
        }

        private void CheckOpen()
        {
            if (!m_bOpen)
            {
                throw SimulatedBus.Error(0xC0042A10); // no connection
            }
        }
    }

    /// <summary>
    /// One radio device: its DD2 (bytes 0-1 its individual address, 2-7 its serial number) and its
    /// state.
    /// </summary>
    public class RadioDevice
    {
        public byte[] DD2;
        public byte[] DomainAddress = new byte[6];
        public bool Configured;
        public byte ConfigType;
        public bool EffectOn;

        public string SN
        {
            get { return BitConverter.ToString(DD2, 2, 6).Replace("-", ""); }
        }

        public ushort IA
        {
            get { return (ushort)(DD2[0] << 8 | DD2[1]); }
            set
            {
                DD2[0] = (byte)(value >> 8);
                DD2[1] = (byte)value;
            }
        }
    }

    /// <summary>
    /// The simulated bus: the coupler (its individual address, the property values written to it
    /// and its radio group translation table), the radio devices, and the frames sent to
    /// unidirectional devices.
    /// </summary>
    public class SimulatedBus
    {
        private static SimulatedBus m_instance;

        public string CouplerIA = "";
        public Dictionary<int, byte[]> CouplerProperties = new Dictionary<int, byte[]>();
        public List<byte[]> TranslationTable = new List<byte[]>();
        public List<RadioDevice> Devices = new List<RadioDevice>();
        public List<byte[]> UnidirFrames = new List<byte[]>();

        public static SimulatedBus Instance()
        {
            if (m_instance == null)
            {
                m_instance = new SimulatedBus();
            }
            return m_instance;
        }

        /// <summary>
        /// A fresh bus: the coupler at sCouplerIA and one radio device for each non-blank line of
        /// the radio-world file, given by its DD2 text ("0xHH" bytes joined by spaces).
        /// </summary>
        public static SimulatedBus Load(string sCouplerIA, string sRadioWorldFile)
        {
            m_instance = new SimulatedBus();
            m_instance.CouplerIA = sCouplerIA;
            foreach (string sLine in File.ReadAllLines(sRadioWorldFile))
            {
                if (sLine.Trim() != "")
                {
                    m_instance.Devices.Add(new RadioDevice { DD2 = ParseBytes(sLine) });
                }
            }
            return m_instance;
        }

        internal RadioDevice BySN(byte[] abSN)
        {
            RadioDevice device = Devices.FirstOrDefault(d => d.DD2.Skip(2).Take(6).SequenceEqual(abSN));
            if (device == null)
            {
                throw Error(0xC0042A0B); // device does not exist
            }
            return device;
        }

        internal static byte[] ParseBytes(string sText)
        {
            return sText.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => Convert.ToByte(s, 16)).ToArray();
        }

        internal static COMException Error(uint iHResult)
        {
            return new COMException("Exception from HRESULT: 0x" + iHResult.ToString("X8"), unchecked((int)iHResult));
        }
    }
}
