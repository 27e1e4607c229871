/*
 * Holds one link between an RF device and a TP group address: a 12-character RF serial number, an
 * RF address and a TP address. A link is filled in one of three ways: by parsing a "TRA" text line
 * in the constructor, from a device's parameters with setRF2TP, or from a given serial number with
 * setTP2RF. ToString writes the same "TRA" line back, with both addresses as four-digit uppercase
 * hex. LongFrame is not carried by that text.
 */
using System;
using System.Globalization;

namespace TR131_mc
{
  class LinkMC
  {
    #region var
    private string mRFSN;
    private int mRFAdd;
    private int mTPAdd;
    private bool mLongFrame;
    #endregion

    #region ctor
    internal LinkMC()
    {
    }
    /// <summary>
    /// Expects four space-separated fields. For "TRA AAAAAAAAAAAA 0005 1203", RFAdd becomes 5 and
    /// TPAdd becomes 0x1203 (4611). A string not starting with "TRA" leaves every field at its
    /// default, and a line with missing fields throws.
    /// </summary>
    internal LinkMC(string ParStr)
    {
      if (ParStr.StartsWith("TRA"))
      {
        string[] strArr = ParStr.Split(" ".ToCharArray());
        mRFSN = strArr[1];
        mRFAdd = int.Parse(strArr[2], System.Globalization.NumberStyles.HexNumber);
        mTPAdd = int.Parse(strArr[3], System.Globalization.NumberStyles.HexNumber);
        mLongFrame = false;
      }
    }
    #endregion

    #region PropertyMethods
    internal string RFSN
    {
      get
      {
        return mRFSN;
      }
      set
      {
        // Values of any other length are ignored without error, so the old serial number is kept.
        if (value.Length == 12)
        {
          mRFSN = value;
        }
      }
    }

    internal int RFAdd
    {
      get
      {
        return mRFAdd;
      }
      set
      {
        mRFAdd = value;
      }
    }
    internal int TPAdd
    {
      get
      {
        return mTPAdd;
      }
      set
      {
        mTPAdd = value;
      }
    }
    internal bool LongFrame
    {
      get
      {
        return mLongFrame;
      }
      set
      {
        mLongFrame = value;
      }
    }
    #endregion

    #region methods
    /// <summary>
    /// Succeeds only if the device's RFSerialNumber parameter is 12 characters, the group address
    /// is boxed as an int, and RFDirectionType is found. For the two unidirectional types, the RF
    /// address becomes the communication object number plus one, so object 3 gives 4; otherwise it
    /// equals the TP address. mRFSN and the addresses may already be overwritten when it returns
    /// false.
    /// </summary>
    internal bool setRF2TP(EIBA.Interop.EtecDOM.IDeviceCommunicationObject ParComObject, EIBA.Interop.EtecDOM.IGroupAddress ParGroupAddress)
    {
      object objData = null;
      if (ParametersProc.Instance().GetParamValue(
        (ParComObject.Parent as EIBA.Interop.EtecDOM.IDevice).IndividualAddressText,
        "RFSerialNumber", out objData))
      {
        mRFSN = (string)objData;
        if (mRFSN != null)
        {
          if (mRFSN.Length == 12)
          {
            objData = ParGroupAddress.GroupAddress;
            if (objData.GetType() == typeof(int))
            {
              mTPAdd = (int)objData;
              mRFAdd = mTPAdd;
              objData = null;
              if (ParametersProc.Instance().GetParamValue(
                (ParComObject.Parent as EIBA.Interop.EtecDOM.IDevice).IndividualAddressText,
                "RFDirectionType", out objData))
              {
                if (objData.ToString() == "CodePin Unidir" || objData.ToString() == "BP Addr Unidir")
                {
                  objData = ParComObject.CommunicationObjectNumber;
                  if (objData.GetType() == typeof(short))
                  {
                    mRFAdd = (short)objData;
                    mRFAdd++;
                    return true;
                  }
                }
                else
                {
                  return true;
                }
              }
            }
          }
        }
      }
      return false;
    }

    internal bool setTP2RF(string ParSN, EIBA.Interop.EtecDOM.IGroupAddress ParGroupAddress)
    {
      if (ParSN != null)
      {
        if (ParSN.Length == 12)
        {
          mRFSN = ParSN;
          object objData = ParGroupAddress.GroupAddress;
          if (objData.GetType() == typeof(int))
          {
            mTPAdd = (int)objData;
            mRFAdd = mTPAdd;
            return true;
          }
        }
      }
      return false;
    }

    public override string ToString()
    {
      string RetValue = "TRA ";
      RetValue += mRFSN + " ";
      RetValue += mRFAdd.ToString("X4") + " ";
      RetValue += mTPAdd.ToString("X4");
      return RetValue;
    }
    #endregion
  }
}
