using System;
using System.Runtime.InteropServices;
using System.Threading;
using EIBA.Interop.Falcon;

namespace TR131_mc
{
    /// <summary>
    /// Access to the bus through a Falcon connection on the coupler: the scan of the radio
    /// devices, their addresses, their physical effect and the frames of the unidirectional
    /// devices. Each access returns false on failure and sends the error to the log.
    /// </summary>
    internal class PhysicAccesses
    {
        /// <summary>
        /// How long the coupler listens for the radio devices' answers to a scan, in ms.
        /// </summary>
        private const int SCAN_TIME = 3000;
        private Calculations calc = new Calculations();

        /// <summary>
        /// Opens a connection on the device at sIA and makes it TheDevice's connection, in place of
        /// the one before.
        /// </summary>
        internal bool OpenFalconConnectionOn(string sIA)
        {
            try
            {
                FalconConnection fcConnection = new FalconConnection();
                fcConnection.Open(sIA);
                if (TheDevice.Instance().pfcConnection != null)
                {
                    TheDevice.Instance().pfcConnection.Close();
                }
                TheDevice.Instance().pfcConnection = fcConnection;
                TheDevice.Instance().ptrConnection = (IConnectionCustom)fcConnection;
                TheDevice.Instance().ptrPropAccess = (IPropertyAccess3)fcConnection;
                TheDevice.Instance().ptrNetworkMgt = (INetworkManagement4)fcConnection;
                TheDevice.Instance().ptrGrpDataTransfer = (IGroupDataTransfer)fcConnection;
                TheDevice.Instance().oConnectionIA = sIA;
                return true;
            }
            catch (Exception ex)
            {
                LogError("OpenFalconConnectionOn", ex);
                return false;
            }
        }

        /// <summary>
        /// Lists the radio devices that answer the coupler during the scan window in RFDevices,
        /// keyed by serial number, each parsed from its DD2.
        /// </summary>
        internal bool DevicesInRF()
        {
            return Access("DevicesInRF", true, delegate
            {
                INetworkManagement4 nm = TheDevice.Instance().ptrNetworkMgt;
                nm.ScanStart();
                Wait(SCAN_TIME);
                for (byte[] abDD2 = nm.ScanNext(); abDD2 != null; abDD2 = nm.ScanNext())
                {
                    string sDD2 = BitConverter.ToString(abDD2).Replace("-", "");
                    RFDevice rfDevice = new RFDevice();
                    rfDevice.IA = sDD2.Substring(0, 4);
                    rfDevice.SN = sDD2.Substring(4, 12);
                    rfDevice.DeviceType = sDD2.Substring(24, 4);
                    rfDevice.DD2Version = sDD2.Substring(28, 2);
                    rfDevice.DD2 = calc.StrToStr0x(sDD2);
                    RFDevices.Instance().Devices[rfDevice.SN] = rfDevice;
                }
                nm.ScanStop();
            });
        }

        internal bool IAWriteBySN(string sSN, ushort iIA)
        {
            return Access("IAWriteBySN", true, delegate
            {
                TheDevice.Instance().ptrNetworkMgt.IndividualAddressWriteBySN(calc.StrToByteArr(sSN), iIA);
            });
        }

        /// <summary>
        /// The individual address of the device with that serial number, as 4 hex digits. With
        /// bOpenConnection NO it asks through the connection already open.
        /// </summary>
        internal bool IAReadBySN(Globals.TypeBool bOpenConnection, string sSN, out string sIA)
        {
            string sRead = null;
            bool bOk = Access("IAReadBySN", bOpenConnection == Globals.TypeBool.YES, delegate
            {
                sRead = TheDevice.Instance().ptrNetworkMgt.IndividualAddressReadBySN(calc.StrToByteArr(sSN)).ToString("X4");
            });
            sIA = sRead;
            return bOk;
        }

        internal bool DoAWriteBySN(string sSN, string sDoA)
        {
            return Access("DoAWriteBySN", true, delegate
            {
                TheDevice.Instance().ptrNetworkMgt.DomainAddressWriteBySN(calc.StrToByteArr(sSN), calc.StrToByteArr(sDoA));
            });
        }

        /// <summary>
        /// Whether the device is configured, and its domain address as 12 hex digits (sMCDoA's
        /// form).
        /// </summary>
        internal bool DomainAddressReadBySN(string sSN, out bool bConfigured, out string sDoA)
        {
            bool bReadConfigured = false;
            string sRead = null;
            bool bOk = Access("DomainAddressReadBySN", true, delegate
            {
                byte[] abDoA = TheDevice.Instance().ptrNetworkMgt.DomainAddressReadBySN(calc.StrToByteArr(sSN), out bReadConfigured);
                sRead = BitConverter.ToString(abDoA).Replace("-", "");
            });
            bConfigured = bReadConfigured;
            sDoA = sRead;
            return bOk;
        }

        /// <summary>
        /// Tells the device at sIA ("x.y.z") in domain sDoA which tool configured it.
        /// </summary>
        internal bool SetConfigType(string sIA, string sDoA, Globals.TypeConfigTool eConfigTool)
        {
            return Access("SetConfigType", true, delegate
            {
                TheDevice.Instance().ptrNetworkMgt.ConfigTypeWrite((ushort)calc.XYZsIAToInt(sIA), calc.StrToByteArr(sDoA), (byte)eConfigTool);
            });
        }

        /// <summary>
        /// Switches the physical effect of the device that the DD2 names on or off and keeps it so
        /// for iTime ms; bEnd ends the effect at once.
        /// </summary>
        internal bool SeveralPhysicalEffectByDD2(string sDD2, bool bOn, bool bEnd, int iTime)
        {
            return Access("SeveralPhysicalEffectByDD2", true, delegate
            {
                byte[] abSN = new byte[6];
                Array.Copy(calc.HexaStrToByteArr(sDD2), 2, abSN, 0, 6);
                TheDevice.Instance().ptrNetworkMgt.PhysicalEffect(abSN, bOn, bEnd);
                if (!bEnd)
                {
                    Wait(iTime);
                }
            });
        }

        /// <summary>
        /// Sends a frame given as "0xHH 0xHH ... " to the unidirectional devices.
        /// </summary>
        internal bool SendWup(string sFrame)
        {
            return Access("SendWup", true, delegate
            {
                TheDevice.Instance().ptrConnection.SendUnidirFrame(calc.HexaStrToByteArr(sFrame.Trim()));
            });
        }

        /// <summary>
        /// Sends a serial number (12 hex digits) to the unidirectional devices.
        /// </summary>
        internal bool SendSN(string sSN)
        {
            return Access("SendSN", true, delegate
            {
                TheDevice.Instance().ptrConnection.SendUnidirFrame(calc.StrToByteArr(sSN));
            });
        }

        /// <summary>
        /// Runs the access on the coupler's connection, opened first when bOpen is set.
        /// </summary>
        private bool Access(string sName, bool bOpen, ThreadStart access)
        {
            try
            {
                if (bOpen && !OpenFalconConnectionOn(TheDevice.Instance().sMCIA))
                {
                    return false;
                }
                access();
                return true;
            }
            catch (Exception ex)
            {
                LogError(sName, ex);
                return false;
            }
        }

        private void Wait(int iTime)
        {
            TimeManagement tm = new TimeManagement();
            tm.Interval = iTime;
            tm.Start();
            while (!tm.bElapsed)
            {
                Thread.Sleep(50);
            }
        }

        private void LogError(string sName, Exception ex)
        {
            string sError = (ex is COMException) ? new FalconHResults().FalconErrorMsg(ex) : ex.ToString();
            TheDevice.Instance().LogFile.ErrorManagement(sName + " >>" + sError);
        }
    }
}
