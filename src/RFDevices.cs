/*
 * Keeps one shared registry of RFDevice entries in a dictionary keyed by string, created on the
 * first call to Instance. Devices exposes that dictionary itself, so callers add and remove
 * entries directly. GetBySN returns the entry stored under a key, or null. GetByIA builds a new
 * dictionary of the entries whose IA equals the given text. RFDevice is a holder of strings that
 * all start empty.
 */
using System.Collections.Generic;
using EIBA.Interop.EtecDOM;
using EIBA.Interop.EtecFwk;
using EIBA.Interop.EtecHawk;

namespace TR131_mc
{
    internal class RFDevices
    {
        private static RFDevices m_instance;
        private Dictionary<string, RFDevice> m_DevicesInRF;
        private RFDevices()
        {
            m_DevicesInRF = new Dictionary<string, RFDevice>();
        }

        /// <summary>
        /// The first call creates the registry; every later call returns that same object.
        /// </summary>
        internal static RFDevices Instance()
        {
            if (m_instance == null)
            {
                m_instance = new RFDevices();
            }
            return m_instance;
        }

        /// <summary>
        /// Returns null for a missing key; a null key makes ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        internal RFDevice GetBySN(string sn)
        {
            RFDevice retDevice = null;
            if (m_DevicesInRF.ContainsKey(sn))
            {
                retDevice = m_DevicesInRF[sn];
            }
            return retDevice;
        }

        /// <summary>
        /// Returns an empty dictionary when nothing matches. The result is keyed by each entry's SN
        /// property, so two matching entries with the same SN make Add throw ArgumentException.
        /// </summary>
        internal Dictionary<string, RFDevice> GetByIA(string ia)
        {
            Dictionary<string, RFDevice> retIANumbers = new Dictionary<string, RFDevice>();

            foreach (RFDevice rfDevice in m_DevicesInRF.Values)
            {
                if (rfDevice.IA == ia)
                {
                    retIANumbers.Add(rfDevice.SN,rfDevice);
                }
            }
            return retIANumbers;
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so changes made through it are visible
        /// to every user of the registry.
        /// </summary>
        internal Dictionary<string, RFDevice> Devices
        {
            get { return m_DevicesInRF; }
        }

    }

    internal class RFDevice
    {

        private string m_IA = "";

        internal string IA
        {
            get { return m_IA; }
            set { m_IA = value; }
        }
        private string m_SN = "";

        internal string SN
        {
            get { return m_SN; }
            set { m_SN = value; }
        }
        private string m_DeviceType = "";

        internal string DeviceType
        {
            get { return m_DeviceType; }
            set { m_DeviceType = value; }
        }
        private string m_DD2Version = "";

        internal string DD2Version
        {
            get { return m_DD2Version; }
            set { m_DD2Version = value; }
        }
        private string m_DD2 = "";

        internal string DD2
        {
            get { return m_DD2; }
            set { m_DD2 = value; }
        }
        private string m_DoA = "";

        internal string DoA
        {
            get { return m_DoA; }
            set { m_DoA = value; }
        }

        public RFDevice()
        { 
        
        }
    }
}
