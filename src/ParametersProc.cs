using System.Collections.Generic;
using EIBA.Interop.EtecDOM;

namespace TR131_mc
{
    /// <summary>
    /// Reads and writes the named parameters of the project devices (TheDevice.Devices, by IA) and
    /// of the coupler (TheDevice.Coupler, at sMCIA).
    /// </summary>
    internal class ParametersProc
    {
        private static ParametersProc m_instance;

        /// <summary>
        /// Parameter values by IA, then by index; DataExport writes them as VDParameter elements.
        /// </summary>
        internal static Dictionary<string, Dictionary<byte, string>> dictParams = new Dictionary<string, Dictionary<byte, string>>();

        private ParametersProc()
        {
        }

        /// <summary>
        /// Created on first call; every later call returns the same instance.
        /// </summary>
        internal static ParametersProc Instance()
        {
            if (m_instance == null)
            {
                m_instance = new ParametersProc();
            }
            return m_instance;
        }

        /// <summary>
        /// Sets the value of the parameter sName of the device at sIA; false when the device or the
        /// parameter is absent.
        /// </summary>
        internal bool ModifyETSParamByIA(string sIA, string sName, string sValue)
        {
            IDeviceParameter param = FindParam(sIA, sName);
            if (param == null)
            {
                return false;
            }
            param.Value = sValue;
            return true;
        }

        /// <summary>
        /// The value of the parameter sName of the device at sIA; false, with a null value, when
        /// the device or the parameter is absent.
        /// </summary>
        internal bool GetParamValue(string sIA, string sName, out object oValue)
        {
            IDeviceParameter param = FindParam(sIA, sName);
            oValue = (param == null) ? null : param.Value;
            return param != null;
        }

        internal void PurgeParamsByIA(string sIA)
        {
            dictParams.Remove(sIA);
        }

        /// <summary>
        /// The first parameter of that name, or null.
        /// </summary>
        private IDeviceParameter FindParam(string sIA, string sName)
        {
            DeviceWithKeyedParams device = null;
            if (sIA == TheDevice.Instance().sMCIA)
            {
                device = TheDevice.Instance().Coupler;
            }
            else if (TheDevice.Instance().Devices != null)
            {
                TheDevice.Instance().Devices.TryGetValue(sIA, out device);
            }

            List<IDeviceParameter> listParams;
            if (device == null || !device.ParamsByName.TryGetValue(sName, out listParams))
            {
                return null;
            }
            return listParams[0];
        }
    }
}
