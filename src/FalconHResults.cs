/*
 * Turns an exception from the device communication layer into a symbolic error name.
 * FalconErrorMsg takes the text after the first colon of the exception message, reads it as a
 * hexadecimal number and looks that number up in a fixed table of codes. A code not in the table
 * yields FALCON_E_DEFAULT. Any failure while extracting or parsing the number yields the failure's
 * own message and stack trace instead of a name. The class keeps no state, so one instance can
 * serve any number of calls.
 */
using System;
using EIBA.Interop.EtecDOM;

namespace TR131_mc
{
  class FalconHResults
  {
    internal FalconHResults()
    {

    }

    /// <summary>
    /// Returns one of three kinds of string: a FALCON_E_ name for a listed code, FALCON_E_DEFAULT
    /// for a parsed but unlisted code, or the message and stack trace of whatever went wrong while
    /// parsing. Every exception raised inside is caught here, so the method itself does not throw.
    /// </summary>
    internal string FalconErrorMsg(Exception ex)
    {
      string returnMessage;
      string hexnum;
      long comNum;
      try
      {
        // Drops everything up to the first colon plus the one character after it. For a message
        // "x: C0042A02" the colon is at index 1, so Remove(0, 3) leaves "C0042A02". Without a
        // colon IndexOf gives -1 and only the first character is removed, so the rest of the
        // message usually fails to parse and ends in the catch block. The remainder must be
        // nothing but hex digits for the parse below to succeed, so trailing text after the code
        // also ends there.
        hexnum = ex.Message.Remove(0, ex.Message.IndexOf(":")+2);
        // Parsed as a 64-bit value so that eight-digit codes such as C0042A02 stay positive and
        // can equal the long case labels; a 32-bit parse would give a negative number that no case
        // matches.
        comNum = Convert.ToInt64(hexnum, 16);

        // Codes are matched exactly and the table is not contiguous, so values in its gaps, for
        // example 0xC0042A09 or 0xC0042A12, fall through to the default.
        switch(comNum)
        {
          case 0xC0042A01L: returnMessage = "FALCON_E_UNKNOWN"; break;
          case 0xC0042A02L: returnMessage = "FALCON_E_PING"; break;
          case 0xC0042A03L: returnMessage = "FALCON_E_PHYSADDRREAD"; break;
          case 0xC0042A04L: returnMessage = "FALCON_E_PHYSADDRWRITE"; break;
          case 0xC0042A05L: returnMessage = "FALCON_E_MULTIDEVPRGMODE"; break;
          case 0xC0042A06L: returnMessage = "FALCON_E_ADDRESSUSED"; break;
          case 0xC0042A07L: returnMessage = "FALCON_E_DOMAINADDRREAD"; break;
          case 0xC0042A08L: returnMessage = "FALCON_E_DOMAINADDRWRITE"; break;
          case 0xC0042A0AL: returnMessage = "FALCON_E_DOMAINADDRSELREAD"; break;
          case 0xC0042A0BL: returnMessage = "FALCON_E_DEVICE_NOT_EXIST"; break;
          case 0xC0042A0CL: returnMessage = "FALCON_E_DEV_AUTHENTICATION"; break;
          case 0xC0042A0DL: returnMessage = "FALCON_E_DEV_MASKREAD"; break;
          case 0xC0042A0EL: returnMessage = "FALCON_E_DEV_MEM_ACC_DENIED"; break;
          case 0xC0042A0FL: returnMessage = "FALCON_E_DEV_CONF_TIMEOUT"; break;
          case 0xC0042A10L: returnMessage = "FALCON_E_NOCONNECTION"; break;
          case 0xC0042A11L: returnMessage = "FALCON_E_CON_CLOSED"; break;
          case 0xC0042A14L: returnMessage = "FALCON_E_CON_MODE_INVALID"; break;
          case 0xC0042A15L: returnMessage = "FALCON_E_GROUP_TIMEOUT"; break;
          case 0xC0042A16L: returnMessage = "FALCON_E_GROUP_WAITFAILED"; break;
          case 0xC0042A17L: returnMessage = "FALCON_E_EDI_WRITEERROR"; break;
          case 0xC0042A18L: returnMessage = "FALCON_E_ADVISE_FAILED"; break;
          case 0xC0042A19L: returnMessage = "FALCON_E_DEV_INDADDR"; break;
          case 0xC0042A1AL: returnMessage = "FALCON_E_DEV_DOMADDR"; break;
          case 0xC0042A1BL: returnMessage = "FALCON_E_VERIFY"; break;
          case 0xC0042A1CL: returnMessage = "FALCON_E_INVALID_SAP_TABLE"; break;
          case 0xC0042A1DL: returnMessage = "FALCON_E_DEVICEALREADYINUSE"; break;
          case 0xC0042A1EL: returnMessage = "FALCON_E_DEMOMODE"; break;
          case 0xC0042A1FL: returnMessage = "FALCON_E_SENDFAILED"; break;
          case 0xC0042A20L: returnMessage = "FALCON_E_NORESPONSE"; break;
          case 0xC0042A21L: returnMessage = "FALCON_E_USERMESSAGEINDEX"; break;
          case 0xC0042A22L: returnMessage = "FALCON_E_ADCREADRESPONSE"; break;
          case 0xC0042A23L: returnMessage = "FALCON_E_ADC_CHANNEL"; break;
          case 0xC0042A24L: returnMessage = "FALCON_E_ADC_READCOUNT"; break;
          case 0xC0042A25L: returnMessage = "FALCON_E_ASYNCSCANRUNNING"; break;
          case 0xC0042A26L: returnMessage = "FALCON_E_OPENDRIVER"; break;
          case 0xC0042A27L: returnMessage = "FALCON_E_EDIINIT"; break;
          case 0xC0042A28L: returnMessage = "FALCON_E_INVALIDOPENPARAMS"; break;
          case 0xC0042A29L: returnMessage = "FALCON_E_BADINDEX"; break;
          case 0xC0042A30L: returnMessage = "FALCON_E_NODEVPRGMODE"; break;
          case 0xC0042A31L: returnMessage = "FALCON_E_LOCALGATEWAYINIT"; break;
          case 0xC0042A32L: returnMessage = "FALCON_E_CANCELED"; break;
          case 0xC0042A33L: returnMessage = "FALCON_E_LICKEY_ALREADYINUSE"; break;
          case 0xC0042A34L: returnMessage = "FALCON_E_RECONNECT_FAILED"; break;
          case 0xC0042A35L: returnMessage = "FALCON_E_INVALIDROUTINGCOUNTER"; break;
          case 0xC0042A36L: returnMessage = "FALCON_E_INVALIDPRIORITY"; break;
          case 0xC0042A37L: returnMessage = "FALCON_E_DOMAINADDRWRITE_VERIFY"; break;
          case 0xC0042A38L: returnMessage = "FALCON_E_PHYSADDRWRITE_VERIFY"; break;
          case 0xC0042A39L: returnMessage = "FALCON_E_INVALID_PROPDATATYPE"; break;
          case 0xC0042A3AL: returnMessage = "FALCON_E_DEVICE_RESET"; break;
          case 0xC0042A3BL: returnMessage = "FALCON_E_UNIQUENAME_VIOLATION"; break;
          case 0xC0042A3CL: returnMessage = "FALCON_E_OBJECT_ALREADY_IN_USE"; break;
          case 0xC0042A3DL: returnMessage = "FALCON_E_ADDRESSUSED_BY_LOCAL_GATEWAY"; break;
          case 0xC0042A3EL: returnMessage = "FALCON_E_CONNECT"; break;
          case 0xC0042A3FL: returnMessage = "FALCON_E_DEVICERESET_VERIFY"; break;
          case 0xC0042A40L: returnMessage = "FALCON_E_PROPDATA_BYTECOUNT"; break;
          case 0xC0042A41L: returnMessage = "FALCON_E_OPEN_IN_DIFFERENT_LAYER"; break;
          case 0xC0042A42L: returnMessage = "FALCON_E_ONLYDRIVERMODECON"; break;
          case 0xC0042A43L: returnMessage = "FALCON_E_READLOCALINDADDR"; break;
          case 0xC0042A44L: returnMessage = "FALCON_E_INTERNALCONNECTIONALREADYOPEN"; break;
          case 0xC0042A45L: returnMessage = "FALCON_E_DRIVERNOTOPEN"; break;
          case 0xC0042A46L: returnMessage = "FALCON_E_TLALREADYOPEN"; break;
          case 0xC0042A47L: returnMessage = "FALCON_E_USB_DEVICE_NOT_FOUND"; break;
          case 0xC0042A48L: returnMessage = "FALCON_E_DEVICE_DISCONNECTED"; break;
          case 0xC0042A49L: returnMessage = "FALCON_E_INVALIDGROUPADDRESS"; break;
          case 0xC0042A4AL: returnMessage = "FALCON_E_SERIAL_EDI_MORE_THAN_ONE"; break;
          case 0xC0042A4BL: returnMessage = "FALCON_E_BUSMONMODE_NOT_SUPPORTED_BY_EDI"; break;
          case 0xC0042A4CL: returnMessage = "FALCON_E_HOST_NOT_FOUND"; break;
          case 0xC0042A4DL: returnMessage = "FALCON_E_OPEN_USB_DRIVER"; break;
          case 0xC0042A4EL: returnMessage = "FALCON_E_VERIFY_MODE"; break;
          case 0xC0042A4FL: returnMessage = "FALCON_E_MAX_CONNECTIONS_REACHED"; break;
          case 0xC0042A50L: returnMessage = "FALCON_E_REQUESTEDLAYER_NOT_SUPPORTED_BY_EDI"; break;
          // Reached for any number that parsed successfully but is not in the table, including
          // values with a different prefix.
          default: returnMessage = "FALCON_E_DEFAULT"; break;
        }
      }
      catch (Exception ex2)
      {
        // Catches a FormatException for non-hex text, or an ArgumentOutOfRangeException from
        // Remove when the message ends right at the colon. The caller then gets diagnostic text
        // rather than an error name and can only tell the two apart by looking at the string.
        returnMessage = (ex2.Message + Environment.NewLine + ex2.StackTrace);
      }
      return returnMessage;
    }
  }
}
