/*
 * Wraps a device so its parameters can be found by key. The constructor builds two lookups once,
 * in one pass over DeviceParameters. The first is by name: parameters that share a name go into
 * one list, in device order. The second is by Parameter.UniqueNumber, which must be distinct.
 */
using EIBA.Interop.EtecDOM;
using System;
using System.Collections.Generic;

namespace TR131_mc
{
    public class DeviceWithKeyedParams
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device">The EtecManager device to enhance with access by key</param>
        public DeviceWithKeyedParams(IDevice device)
        {
            m_device = device;

            // Create names mapping
            m_paramsByName = new Dictionary<string, List<IDeviceParameter>>();
            // The capacity is preset to the parameter count because each parameter adds exactly
            // one entry here.
            m_paramsByUniqueNumber = new Dictionary<int, IDeviceParameter>(m_device.DeviceParameters.Count);
            
            foreach (IDeviceParameter p in m_device.DeviceParameters)
            {
                List<IDeviceParameter> listParam;
                if (m_paramsByName.TryGetValue(p.Name, out listParam))
                {
                    // Uses the list that is already obtained in TryGetValue
                    listParam.Add(p);
                }
                else
                {
                    listParam = new List<IDeviceParameter>();
                    listParam.Add(p);
                    m_paramsByName.Add(p.Name, listParam);
                }
                // Dictionary.Add throws ArgumentException if a UniqueNumber repeats, which aborts
                // construction.
                m_paramsByUniqueNumber.Add(p.Parameter.UniqueNumber, p);
            }
        }

        public IDevice DeviceObject
        {
            get { return m_device; }
        }
        /// <summary>
        /// Both getters return the live dictionaries, so caller edits change these lookups. Nothing
        /// rebuilds them if the device's parameters change later.
        /// </summary>
        public Dictionary<string, List<IDeviceParameter>> ParamsByName
        {
            get { return m_paramsByName; }
        }
        public Dictionary<int, IDeviceParameter> ParamsByUniqueNumber
        {
            get { return m_paramsByUniqueNumber; }
        }

        private IDevice m_device = null;

        private Dictionary<string, List<IDeviceParameter>> m_paramsByName = null;
        private Dictionary<int, IDeviceParameter> m_paramsByUniqueNumber = null;
    }
}
