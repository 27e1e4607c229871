/*
 * Holds program-wide state around one device in a single shared object created on the first
 * Instance call. It stores the device object, two files, address and serial values, iPin, trace
 * and log settings, and a table of LinkMC entries. It also holds connection and interface handles,
 * a dictionary of DeviceWithKeyedParams and a coupler entry. Only the constructor does work,
 * creating a Logging object; every other member stores and returns what callers assign. Interface,
 * table and dictionary fields therefore stay null until set. sMCSN converts between the byte array
 * and a hex string.
 */
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using EIBA.Interop.EtecDOM;
using EIBA.Interop.Falcon;
using System.Windows.Forms;

namespace TR131_mc
{
    public class TheDevice
    {

        /// <summary>
        /// The single instance; Instance creates it on first use.
        /// </summary>
        private static TheDevice m_instance;

        private IDevice m_theDevice;
        private FileInfo m_fiCaller;
        private FileInfo m_fiMyMC;

        private bool m_bExistMC;
        
        // decides, if function ExportMC of ETS should be executed or not
        private bool m_bFromMC;

        /// <summary>
        /// Just stored; nothing here updates it when Devices changes.
        /// </summary>
        private int m_iDevices;

        private string m_sMCIA = "";
        internal string sMCIA
        {
            get { return m_sMCIA; }
            set { m_sMCIA = value; }
        }
        private string m_sMCDoA = "";

        internal string sMCDoA
        {
            get { return m_sMCDoA; }
            set { m_sMCDoA = value; }
        }
        private string m_sMCVer;

        internal string sMCVer
        {
            get { return m_sMCVer; }
            set { m_sMCVer = value; }
        }

        /// <summary>
        /// sMCSN reads and writes the first six bytes of this array.
        /// </summary>
        private byte[] m_aMCSN;
        /// <summary>
        /// Exposed as iTraceLevel.
        /// </summary>
        private short m_iLevel;
        private bool m_bLog;
        private ushort m_iPin;

        // log message viewer
        InfoPanel mEvtViewer;

        // transtable
        List<LinkMC> m_TransTable;

        // conection to the device
        // 1 IP for IP connection
        // 2 physical address hardware for physical connection
        private object m_ConnectionIA;
        /// <summary>
        /// This field and the interface fields below stay null until a caller assigns them.
        /// </summary>
        private FalconConnection m_fcConnection;
        private IConnectionCustom m_Connection;
        private IPropertyAccess3 m_PropAccess;
        private INetworkManagement4 m_NetworkMgt;
        private IGroupDataTransfer m_GrpDataTransfer;
        private Dictionary<string, DeviceWithKeyedParams> m_devices;
        private DeviceWithKeyedParams m_coupler;
        private Logging m_LogFile;
        private System.Globalization.CultureInfo m_Culture;      


        /// <summary>
        /// Private, so instances come only from Instance. Creating the Logging object here means
        /// LogFile is non-null unless a caller replaces it.
        /// </summary>
        private TheDevice()
        {
            m_LogFile = new Logging();
        }

        public static TheDevice Instance()
        {
            if (m_instance == null)
            {
                m_instance = new TheDevice();
            }
            return m_instance;
        }

        internal InfoPanel EvtViewer
        {
            get { return mEvtViewer;  }
            set { mEvtViewer = value; }
        }

        internal Logging LogFile
        {
            get { return m_LogFile; }
            set { m_LogFile = value; }
        }

        public IDevice EibDevice
        {
            get { return m_theDevice; }
            set { m_theDevice = value; }
        }

        public FileInfo fiCaller
        {
            get { return m_fiCaller; }
            set { m_fiCaller = value; }
        }

        public FileInfo fiMyMC
        {
            get { return m_fiMyMC; }
            set { m_fiMyMC = value; }
        }

        internal bool bExistMC
        {
            get { return m_bExistMC; }
            set { m_bExistMC = value; }
        }

        internal bool bFromMC
        {
            get { return m_bFromMC; }
            set { m_bFromMC = value; }
        }

        internal int iDevices
        {
            get { return m_iDevices; }
            set { m_iDevices = value; }
        }

        /// <summary>
        /// Reads the first six bytes of aMCSN as 12 uppercase hex digits; for example,
        /// {0x00,0x11,0x22,0x33,0x44,0xAA} gives "0011223344AA". No array or fewer than six bytes
        /// gives null, and extra bytes are ignored.
        /// </summary>
        internal string sMCSN
        {
            get
            {
                string sTemp = null;
                if (aMCSN != null && aMCSN.Length >= 6)
                {
                    sTemp = aMCSN[0].ToString("X2");
                    sTemp += aMCSN[1].ToString("X2");
                    sTemp += aMCSN[2].ToString("X2");
                    sTemp += aMCSN[3].ToString("X2");
                    sTemp += aMCSN[4].ToString("X2");
                    sTemp += aMCSN[5].ToString("X2");
                    return sTemp;
                }
                // not valid
                return null;
            }
            set
            {
                // Only a 12-character value is accepted; any other length is ignored without
                // error, and null throws NullReferenceException. An existing array is reused, so
                // an array with more than six bytes keeps its extra bytes. A non-hex pair throws
                // FormatException after the earlier bytes are already written. For example,
                // "0011223344AA" gives 0x00, 0x11, 0x22, 0x33, 0x44, 0xAA.
                if (value.Length == 12)
                {
                    if (aMCSN == null)
                        aMCSN = new byte[6];
                    for (int i = 0; i < 6; i++)
                    {
                        aMCSN[i] = byte.Parse(value.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);
                    }
                }
            }
        }
        internal byte[] aMCSN
        {
            get { return m_aMCSN; }
            set { m_aMCSN = value; }
        }

        /// <summary>
        /// Null until a caller assigns a list.
        /// </summary>
        internal List<LinkMC>TransTable
        {
            get{ return m_TransTable; }
            set { m_TransTable = value; }
        }

        internal ushort iPin
        {
            get { return m_iPin; }
            set { m_iPin = value; }
        }
        
        internal short iTraceLevel
        {
            get { return m_iLevel; }
            set { m_iLevel = value; }
        }

        internal bool bLog
        {
            get { return m_bLog; }
            set { m_bLog = value; }
        }

        /// <summary>
        /// Typed as object so it can hold either kind of address described above; readers must
        /// check the runtime type.
        /// </summary>
        internal object oConnectionIA
        {
            get { return m_ConnectionIA; }
            set { m_ConnectionIA = value; }
        }

        internal FalconConnection pfcConnection
        {
            get { return m_fcConnection; }
            set { m_fcConnection = value; }
        }

        internal IConnectionCustom ptrConnection
        {
            get { return m_Connection; }
            set { m_Connection = value; }
        }

        internal IPropertyAccess3 ptrPropAccess
        {
            get { return m_PropAccess;}
            set { m_PropAccess = value; }
        }
        internal INetworkManagement4 ptrNetworkMgt
        {
            get { return m_NetworkMgt; }
            set { m_NetworkMgt = value; }
        }

        internal IGroupDataTransfer ptrGrpDataTransfer
        {
            get { return m_GrpDataTransfer; }
            set { m_GrpDataTransfer = value; }
        }

        /// <summary>
        /// Null until assigned; nothing here creates the dictionary.
        /// </summary>
        internal Dictionary<string, DeviceWithKeyedParams> Devices
        {
            get { return m_devices; }
            set { m_devices = value; }
        }

        internal DeviceWithKeyedParams Coupler
        {
            get { return m_coupler; }
            set { m_coupler = value; }
        }

        /// <summary>
        /// Null until assigned; code that formats with it must set it first.
        /// </summary>
        internal System.Globalization.CultureInfo Culture
        {
            get { return m_Culture; }
            set { m_Culture = value; }
        }
    }

}
