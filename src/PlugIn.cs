using System.Collections.Generic;
using System.Globalization;
using EIBA.Interop.EtecDOM;

namespace TR131_mc
{
    /// <summary>
    /// The plug-in's start, called by the host with the coupler's device and the project's devices.
    /// </summary>
    public class PlugIn
    {
        /// <summary>
        /// Sets up TheDevice and ETSDevices from the project, opens the error log session and shows
        /// HomeForm until it is closed.
        /// </summary>
        public static void Start(IDevice coupler, IEnumerable<IDevice> devices)
        {
            TheDevice td = TheDevice.Instance();
            td.EibDevice = coupler;
            td.Coupler = new DeviceWithKeyedParams(coupler);
            td.sMCIA = coupler.IndividualAddressText;
            td.Devices = new Dictionary<string, DeviceWithKeyedParams>();
            foreach (IDevice device in devices)
            {
                td.Devices[device.IndividualAddressText] = new DeviceWithKeyedParams(device);
            }
            td.TransTable = new List<LinkMC>();
            td.Culture = new CultureInfo((int)Ets3Helper.CurrentRunningEts3Language);
            td.LogFile.StartLogMode(false);

            td.sMCSN = ParamText(td.sMCIA, "RFSerialNumber");
            td.sMCDoA = ParamText(td.sMCIA, "RFDoA");
            if (td.sMCDoA == "")
            {
                new Calculations().GenerateAndStoreUniqueDoA();
            }
            ushort iPin;
            ushort.TryParse(ParamText(td.sMCIA, "RFPinCode"), NumberStyles.HexNumber, null, out iPin);
            td.iPin = iPin;

            // The host may start the plug-in again in the same process: drop the last session's
            // devices.
            ETSDevices.Instance().Devices.Clear();
            ETSDevices.Instance().ListOfSlowModeDevices.Clear();
            RFDevices.Instance().Devices.Clear();
            foreach (IDevice device in devices)
            {
                string sIA = device.IndividualAddressText;
                object oDirType;
                if (ParametersProc.Instance().GetParamValue(sIA, "RFDirectionType", out oDirType))
                {
                    ETSDevice ed = new ETSDevice();
                    ed.IA = sIA;
                    ed.Name = device.Name;
                    ed.Order = device.OrderNumber;
                    ed.APVer = device.ApplicationProgram.Version;
                    ed.DevType = device.ApplicationProgram.DeviceType.ToString("X4");
                    ed.SN = ParamText(sIA, "RFSerialNumber");
                    ed.RFDirType = oDirType.ToString();
                    ed.IO = ParamText(sIA, "RFIO");
                    ETSDevices.Instance().AddETSDevice(ed);
                }
            }

            using (HomeForm home = new HomeForm())
            {
                home.ShowDialog();
            }
            td.EvtViewer = null;
            td.LogFile.StopLogMode();
        }

        /// <summary>
        /// The parameter's value as text, empty when the parameter is absent.
        /// </summary>
        private static string ParamText(string sIA, string sName)
        {
            object oValue;
            ParametersProc.Instance().GetParamValue(sIA, sName, out oValue);
            return (oValue == null) ? "" : oValue.ToString();
        }
    }
}
