/*
 * Keeps one shared registry of project devices, keyed by individual address (IA), alongside a list
 * of serial numbers for devices flagged to use long frames. Adding and removing devices goes
 * through the registry so that the dictionary and the slow-mode list change together. Lookups by
 * IA are direct, while lookups by serial number scan the stored devices. A separate plain holder
 * carries a channel, mask, size, address and UI parameter.
 */
using System.Collections.Generic;

namespace TR131_mc
{
    #region ETSDevices

    internal class ETSDevices
    {
        #region Fields

        static private ETSDevices m_instance;
        /// <summary>
        /// Liste of Device project object from ETS DB
        /// </summary>
        private Dictionary<string, ETSDevice> m_DevicesInETS;
        private List<string> m_ListOfSlowModeDevices;

        #endregion


        #region Constructors/Destructors

        private ETSDevices()
        {
            m_DevicesInETS = new Dictionary<string, ETSDevice>();
            m_ListOfSlowModeDevices = new List<string>();
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Creates the instance lazily on first call and returns that same object on every later
        /// call.
        /// </summary>
        internal static ETSDevices Instance()
        {
            if (m_instance == null)
            {
                m_instance = new ETSDevices();
            }

            return m_instance;
        }

        internal void AddETSDevice(ETSDevice itemETS)
        {
            // If a device with the same IA is already registered, the call does nothing, so the
            // first registration wins and its serial number is not listed twice through this path.
            if (!m_DevicesInETS.ContainsKey(itemETS.IA))
            {
                m_DevicesInETS.Add(itemETS.IA, itemETS);

                if (itemETS.UseLongFrame)
                {
                    ListOfSlowModeDevices.Add(itemETS.SN);
                }
            }
        }

        internal void RemoveETSDevice(ETSDevice itemETS)
        {
            // Both removals are no-ops when the key or serial number is absent, and List.Remove
            // drops only the first matching entry.
            m_DevicesInETS.Remove(itemETS.IA);
            m_ListOfSlowModeDevices.Remove(itemETS.SN);
        }

        internal ETSDevice GetByIA(string ia)
        {
            ETSDevice device;
            // TryGetValue leaves device null when the IA is unknown, so callers get null rather
            // than an exception.
            m_DevicesInETS.TryGetValue(ia, out device);

            return device;
        }

        internal ETSDevice GetBySN(string sn)
        {
            ETSDevice temp = null;
            // Linear scan that returns the first match in dictionary enumeration order, or null
            // when nothing matches.
            foreach (ETSDevice item in m_DevicesInETS.Values)
            {
                if (item.SN == sn)
                {
                    temp = item;
                    break;
                }
            }
            return temp;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the live dictionary, so edits made through it bypass the slow-mode list
        /// bookkeeping in AddETSDevice.
        /// </summary>
        internal Dictionary<string, ETSDevice> Devices
        {
            get { return m_DevicesInETS; }
        }

        internal List<string> ListOfSlowModeDevices
        {
            get { return m_ListOfSlowModeDevices; }
        }

        #endregion

    }

    #endregion

    #region TmpDeviceDLParamaters
    /// <summary>
    /// Use for addressing ETS project device and application in ETS FW
    /// </summary>
    internal class TmpDeviceDLParamaters
    {
        #region Fields
        private byte _cChannel;
        private short _iMask;
        private short _iSize;
        private int _iAddress;
        private EIBA.Interop.EtecDOM.IUIParameter _uiParameter;
        #endregion

        #region Constructors/Destructors

        internal TmpDeviceDLParamaters()
        {
            _cChannel = 0;
            _iMask = 0;
            _iSize = 0;
            _iAddress = 0;
            _uiParameter = null;
        }
        #endregion

        #region Accessor
        internal byte cChannel
        {
            get { return _cChannel; }
            set { _cChannel = value; }
        }

        internal short iMask
        {
            get { return _iMask; }
            set { _iMask = value; }
        }

        internal short iSize
        {
            get { return _iSize; }
            set { _iSize = value; }
        }

        internal int iAddress
        {
            get { return _iAddress; }
            set { _iAddress = value; }
        }

        internal EIBA.Interop.EtecDOM.IUIParameter uiParameter
        {
            get { return _uiParameter; }
            set { _uiParameter = value; }
        }
        #endregion
    }
    #endregion
}
