using System;
using EIBA.Interop.Falcon;

namespace TR131_mc
{
    internal delegate void UpdateEventHandler();

    class RFTranslation
    {
        private const int PID_MAIN_LCCONFIG = 52; ///< Property Identification, current configuration of main-sub lines in the main medium coupler
        private const int PID_SUB_LCCONFIG = 53; ///< Property Identification, current configuration of main-sub lines in the main medium coupler
        private const int PID_MAIN_LCGRPCONFIG = 54; ///< Property Identification, current configuration of main-sub lines for group telegrams in the main medium coupler
        private const int PID_SUB_LCGRPCONFIG = 55; ///< Property Identification, current configuration of main-sub lines for group telegrams in the main medium coupler
        private const int PID_RF_GROUP_TRANSLATION = 62;

        private PhysicAccesses pa = new PhysicAccesses(); ///< Declaration of a PhysicAccesses object called " pa "
        private Calculations calc = new Calculations(); ///< Declaration of a Calculations objet called " calc "

        // Checks whether a given translation is present or absent in the MC Table
        internal bool DoRFTranslation(Globals.TypeTranslation sAction,
            string sSN, string sRFAddr, string sTPAddr, bool bLongFrame)
        {
            try
            {
                // Format: (Action) (nbr octets... 8...13) (SN) (TP) SI) (R1)... (R4)
                string sValue = "0x" + ((int)sAction).ToString("X2");

                // TR131 MC parameter
                string sParam = sValue;
                int nbByte = 0;

                // Add SN
                if (sSN == TheDevice.Instance().sMCSN)
                    nbByte += 0;
                else
                    nbByte += 1;
                // Add TP
                if (bLongFrame) // Active Actuator
                    nbByte += 2;
                else
                    nbByte += 0;

                // DeleteAll sends the action byte alone.
                if (sAction != Globals.TypeTranslation.DeleteAll)
                {
                    sParam += " 0x" + nbByte.ToString("X2") + " " + calc.StrToStr0x(sSN) + " " + calc.StrToStr0x(sRFAddr) +
                        " " + calc.StrToStr0x(sTPAddr);
                }

                if(!pa.OpenFalconConnectionOn(TheDevice.Instance().sMCIA))
                {
                    return false;
                }
                object oValue = null;
                
                // Write the SN into MC table
                int iResult = TheDevice.Instance().ptrPropAccess.InvokeFunctionProperty(2, PID_RF_GROUP_TRANSLATION, sParam, ref oValue);
                if (iResult == 0)
                {
                    // A DeleteAll that returns no data counts as success.
                    if (sAction == Globals.TypeTranslation.DeleteAll && oValue == null)
                        return true;
                    if (oValue is byte[])
                    {
                        bool bSuccess = true;
                        string[] sLine = sParam.Split(" ".ToCharArray());
                        string[] sTemp = new string[sLine.Length];
                        for (byte i = 0; i < sLine.Length; i++)
                        {
                            sTemp[i] = sLine[i].Replace("0x", "");
                        }
                        byte[] SendParamArray = new byte[sLine.Length];
                        for (byte i = 0; i < sLine.Length; i++)
                        {
                            SendParamArray[i] = byte.Parse(sTemp[i], System.Globalization.NumberStyles.HexNumber);
                        }
                        byte[] Values = (byte[])oValue;
                        // The reply is checked against the sent bytes from index 1, skipping the
                        // action byte; a reply longer than the sent data throws and is caught
                        // below as a failure.
                        byte j = 1;
                        foreach (byte val in Values)
                        {
                            if (val != SendParamArray[j++])
                            {
                                bSuccess = false;
                                break;
                            }   
                        }

                        return bSuccess;
                    }
                }
                return false;
            }
            catch (Exception err)
            {
                // Error management
                TheDevice.Instance().LogFile.ErrorManagement(
                    "DoRFTranslation >>" + err.ToString());
                return false;
            }
        }

        // For SG
        private bool DoRFTranslationAndUpdateVDMC(
            Globals.TypeTranslation sAction, string sFlag,
            string sSN, string sRFAddr, string sTPAddr)
        {

            if (DoRFTranslation(sAction, sSN, sRFAddr, sTPAddr, false))
            {
                switch (sAction)
                {
                    case Globals.TypeTranslation.Set:
                        break;
                    case Globals.TypeTranslation.Delete:
                        break;
                    case Globals.TypeTranslation.DeleteForSN:
                        break;
                    case Globals.TypeTranslation.DeleteAll:
                        break;
                }
                return true;
            }
            return false;
        }

        private bool UpdateMCParamsAfter(Globals.TypeTranslation sAction)
        {
            return true;
        }

        // Read the RF_Group_translation in the MC Table
        internal bool RFTranslationRead(int Index)
        {
            try
            {
                // The index is sent as two bytes, high then low: 0x123 gives "0x01 0x23".
                if (Index > 0x800)
                    return false;

                string sValue = "0x" + (Index / 0x100).ToString("X2") + " 0x" + (Index % 0x100).ToString("X2");

                object oValue = null;

                int iResult = TheDevice.Instance().ptrPropAccess.ReadFunctionProperty(2,
                    PID_RF_GROUP_TRANSLATION, sValue, ref oValue);

                // The read bytes are not used; the method returns true whatever the read returned,
                // unless it throws.
                if (iResult == 0 && oValue is byte[])
                {
                    byte[] bValue = (byte[])oValue;
                }

                return true;
            }
            catch (Exception err)
            {
                TheDevice.Instance().LogFile.ErrorManagement(
                   "RFTranslationRead >>" + err.ToString());
                return false;
            }
        }

        // Apply changes for link configuration Main -> Sub
        internal bool RoutingConfigMainToSub(Globals.TypeRoutingMode cConf)
        {
            try
            {
                // opens the Falcon connection on the MC
                if (!pa.OpenFalconConnectionOn(TheDevice.Instance().sMCIA))
                {
                    return false;
                }

                // Value to send to the MC
                string sValue = "0x" + ((byte)cConf).ToString("X2");

                // write new configuration
                TheDevice.Instance().ptrPropAccess.Write(1, PID_MAIN_LCCONFIG,
                    EibPropertyDataType.EIB_PDT_GENERIC_01, 1, 1, sValue, false);

                return true;
            }
            catch (Exception err)
            {
                TheDevice.Instance().LogFile.ErrorManagement(
                    "RoutingConfig >>" + err.ToString());
                return false;
            }
        }

        // Apply changes for link configuration Sub -> Main
        internal bool RoutingConfigSubToMain(Globals.TypeRoutingMode cConf)
        {
            try
            {
                // opens the Falcon connection on the MC
                if (!pa.OpenFalconConnectionOn(TheDevice.Instance().sMCIA))
                {
                    return false;
                }
                // Value to send to the MC
                string sValue = "0x" + ((byte)cConf).ToString("X2");

                // write new configuration
                TheDevice.Instance().ptrPropAccess.Write(1, PID_SUB_LCCONFIG,
                    EibPropertyDataType.EIB_PDT_GENERIC_01, 1, 1, sValue, false);

                return true;
            }
            catch (Exception err)
            {
                TheDevice.Instance().LogFile.ErrorManagement(
                    "RoutingConfigSubToMain >>" + err.ToString());
                return false;
            }
        }

        // Apply changes for link configuration group address Main -> Sub
        internal bool RoutingConfigGroupAddressMainToSub(Globals.TypeRoutingModeGroupAddress cConf)
        {
            try
            {
                // opens the Falcon connection on the MC
                if (!pa.OpenFalconConnectionOn(TheDevice.Instance().sMCIA))
                {
                    return false;
                }

                // Value to send to the MC
                string sValue = "0x1" + ((byte)cConf).ToString("X1");


                // write new configuration
                TheDevice.Instance().ptrPropAccess.Write(1, PID_MAIN_LCGRPCONFIG,
                    EibPropertyDataType.EIB_PDT_GENERIC_01, 1, 1, sValue, false);

                return true;
            }
            catch (Exception err)
            {
                TheDevice.Instance().LogFile.ErrorManagement(
                    "RoutingConfigGroupAddressMainToSub >>" + err.ToString());
                return false;
            }
        }

        // Apply changes for link configuration group address Sub -> Main
        internal bool RoutingConfigGroupAddressSubToMain(Globals.TypeRoutingModeGroupAddress cConf)
        {
            try
            {
                // opens the Falcon connection on the MC
                if (!pa.OpenFalconConnectionOn(TheDevice.Instance().sMCIA))
                {
                    return false;
                }
                // Value to send to the MC
                string sValue = "0x1" + ((byte)cConf).ToString("X1");

                // write new configuration
                TheDevice.Instance().ptrPropAccess.Write(1, PID_SUB_LCGRPCONFIG,
                    EibPropertyDataType.EIB_PDT_GENERIC_01, 1, 1, sValue, false);

                return true;
            }
            catch (Exception err)
            {
                TheDevice.Instance().LogFile.ErrorManagement(
                    "RoutingConfigGroupAddressSubToMain >>" + err.ToString());
                return false;
            }
        }
    }
}
