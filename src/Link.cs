/*
 * Represents one link entry: target address text, a twelve-character serial, a group address and
 * an object number. It stores the entry as text in the numbered PAR_LINK_n parameters of the
 * target device. ToString writes "LNK <target> <serial> <group as 4 hex> <object as 4 hex> " with
 * a trailing space, and the string constructor parses that layout back. setFromMC or set fill the
 * fields and report whether they are usable. AddLinkToDeviceParam and DelLinkFromDeviceParam then
 * read and write the parameters through ParametersProc, keyed by the target address. Searches
 * match the whole ToString text, so every field must be set before them.
 */
using System;
using System.Collections.Generic;
using EIBA.Interop.EtecDOM;


namespace TR131_mc
{
    class Link
    {
        private string mTargetIndAdd;
        private string mSerialNumber;
        /// <summary>
        /// Set from the group address, or by set to a communication object number plus one.
        /// </summary>
        private int mGrpAdd;
        private short mObjNum;

        // init blind Link
        internal Link()
        { }

        // init Link from string
        internal Link(string ParStr)
        {
            // Only text starting with "LNK" is parsed; anything else leaves the fields null or 0.
            // Fewer than five space-separated tokens throw IndexOutOfRangeException, and non-hex
            // tokens throw FormatException. For example, "LNK T1 0011223344AA 0A01 0003" gives
            // group 2561 and object 3.
            if (ParStr.StartsWith("LNK"))
            {
                string[] pch = ParStr.Split(" ".ToCharArray());
                mTargetIndAdd = pch[1];
                mSerialNumber = pch[2];
                mGrpAdd = int.Parse(pch[3], System.Globalization.NumberStyles.HexNumber);
                mObjNum = short.Parse(pch[4], System.Globalization.NumberStyles.HexNumber);
            }
        }

        internal string IATarget
        {
            get { return mTargetIndAdd; }
        }
        
        internal string SN
        {
            get { return mSerialNumber; }
        }

        /// <summary>
        /// The short field is widened to int on return.
        /// </summary>
        internal int ObjNum
        {
            get { return mObjNum; }
        }

        internal int GrpAdd
        {
            get { return mGrpAdd; }
        }

        /// <summary>
        /// Stores the target and object number first. The group address and serial are stored only
        /// if the group address is a boxed Int32. Returns true only when the serial is also exactly
        /// 12 characters, so a false result can leave the fields partly updated. A null
        /// GroupAddress throws on GetType.
        /// </summary>
        internal bool setFromMC(string ParIndAdd, short ParObjNum, string ParSNMC, IGroupAddress ParGroupAddress)
        {
            object oValue;
            mTargetIndAdd = ParIndAdd;
            mObjNum = ParObjNum;
            oValue = ParGroupAddress.GroupAddress;
            if (oValue.GetType() == typeof(System.Int32))
            {
                mGrpAdd = (int)oValue;
                mSerialNumber = ParSNMC;
                if (mSerialNumber != null)
                {
                    if (mSerialNumber.Length == 12)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads RFSerialNumber and then RFDirectionType from the device that owns ParTxObj,
        /// through ParametersProc. A serial of any length other than 12, or a failed lookup,
        /// returns false. For the two unidirectional types, the group address is replaced by the
        /// transmit object's number plus one; for example, object 4 gives group 5. Any other
        /// direction type keeps the group address.
        /// </summary>
        internal bool set(string ParIndAdd, short ParObjNum, IDeviceCommunicationObject ParTxObj, IDeviceCommunicationObject ParRxObj, IGroupAddress ParGroupAddress)
        {
            object oValue;
            mTargetIndAdd = ParIndAdd;
            mObjNum = ParObjNum;
            oValue = ParGroupAddress.GroupAddress;
            if (oValue.GetType() == typeof(System.Int32))
            {
                mGrpAdd = (int)oValue;
                oValue = null;
                if (ParametersProc.Instance().GetParamValue(((IDevice)ParTxObj.Parent).IndividualAddressText, "RFSerialNumber", out oValue))
                {
                    mSerialNumber = (string)oValue;
                    if (mSerialNumber != null)
                    {
                        if (mSerialNumber.Length == 12)
                        {
                            oValue = null;
                            if (ParametersProc.Instance().GetParamValue(((IDevice)ParTxObj.Parent).IndividualAddressText, "RFDirectionType", out oValue))
                            {
                                // This is an exact, case-sensitive comparison with the two listed
                                // texts.
                                if (oValue.ToString() == "CodePin Unidir" || oValue.ToString() == "BP Addr Unidir")
                                {
                                    oValue = ParTxObj.CommunicationObjectNumber;
                                    // CommunicationObjectNumber must box as Int16; any other type
                                    // ends in false.
                                    if (oValue.GetType() == typeof(System.Int16))
                                    {
                                        mGrpAdd = (short)oValue;
                                        mGrpAdd++;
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

        /// <summary>
        /// Returns true without writing if some parameter already contains this entry's text.
        /// Otherwise it appends the text to the first free parameter. Returns false when no free
        /// parameter is found.
        /// </summary>
        internal bool AddLinkToDeviceParam()
        {
            string Param; //the chosen Param

            // find a Param with the right link already inside
            if (FindParam(out Param))
            {
                // Param already exist
                return true;
            }

            // did not find the link a param --> add one
            if (GetFreeParam(out Param))
            {
                object temp;
                string templink = "";
                if (ParametersProc.Instance().GetParamValue(mTargetIndAdd, Param, out temp))
                {
                    templink = (string)temp;
                }
                // Appends rather than replaces, so one parameter can hold several entries, e.g.
                // "LNK ... LNK ... ". If the read fails, the new value is just this entry.
                ParametersProc.Instance().ModifyETSParamByIA(mTargetIndAdd, Param, templink + this.ToString());

                return true;
            }

            // No Free PAram found to add this ELK --> Error
            else
            {
                return false;
            }
            
        }

        /// <summary>
        /// Each pass removes this entry's text from the first parameter that contains it, writes
        /// the result back and returns true. When no parameter contains the text, the method also
        /// returns true.
        /// </summary>
        internal bool DelLinkFromDeviceParam()
        {
            string Param; //the chosen Param

            // find and remove all parameters with the right link
            while (FindParam(out Param))
            {
                object temp;
                if (ParametersProc.Instance().GetParamValue(mTargetIndAdd, Param, out temp))
                {
                    string templink = (string)temp;
                    // FindParam has already confirmed that the value contains the text, so IndexOf
                    // finds it and Remove cuts exactly its length.
                    templink = templink.Remove(templink.IndexOf(this.ToString()), this.ToString().Length);

                    ParametersProc.Instance().ModifyETSParamByIA(mTargetIndAdd, Param, templink);

                    return true;
                }
            }

            // no parameter with corresponding value found
            return true;
        }

        /// <summary>
        /// Sucht einen freien Parameter im ETS-Device heraus.
        /// </summary>
        /// <param name="ParParam">Parameter, der am Ende der Suche (erfolgreich im Fehlerfall) eine
        /// freie Stelle enthält</param>
        /// <returns>bool-Wert</returns>
        private bool GetFreeParam(out string ParParam)
        {
            // Scans PAR_LINK_1 to PAR_LINK_500; the "d1" format adds no padding, so index 12 gives
            // "PAR_LINK_12". A failed lookup with a null value ends the search with false. Any
            // value not starting with "LNK" counts as free.
            ParParam = null;
            object tempParams;
            
            for (int index = 1; index <= 500; index++)
            {
                // try to find a parameter
                if (!ParametersProc.Instance().GetParamValue(mTargetIndAdd, "PAR_LINK_" + index.ToString("d1"), out tempParams))
                {
                    string temp = (string)tempParams;

                    if (tempParams == null)
                    {
                        //last Param found
                        return false;
                    }

                    if (!temp.StartsWith("LNK"))
                    {
                        ParParam = "PAR_LINK_" + index.ToString("d1");
                        return true;
                    }
                }
                else
                {
                    string temp = (string)tempParams;

                    if (!temp.StartsWith("LNK"))
                    {
                        ParParam = "PAR_LINK_" + index.ToString("d1");
                        return true;
                    }
                    else
                    {
                        // Splitting on 'L' gives n+1 pieces for n entries if no other 'L' appears
                        // in the text. A parameter with up to five entries is therefore still
                        // free; for example, two entries give three pieces.
                        string[] pch = temp.Split("L".ToCharArray());
                        if (pch != null)
                        {
                            if (pch.Length < 7)
                            {
                                ParParam = "PAR_LINK_" + index.ToString("d1");
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sucht einen Parameter im ETS-Device, der den aktuellen Link-Eintrag enthält.
        /// </summary>
        /// <param name="ParParam">Der Schüsselparameter. Enthält den importierten Link-Parameter.</param>
        /// <returns>bool-Wert</returns>
        private bool FindParam(out string ParParam)
        {
            // Scans PAR_LINK_1 to PAR_LINK_499 for a value containing this entry's full text. A
            // successful lookup with a blank value is skipped. A failed lookup with a null or
            // blank value ends the search with false, but a failed lookup with any other value
            // continues.
            ParParam = null;
            object value;

            for (int index = 1; index < 500; index++)
            {
                // start searching for a param until we find free space or the same PAram
              if (ParametersProc.Instance().GetParamValue(mTargetIndAdd, "PAR_LINK_" + index.ToString("d1"), out value))
                {
                    //free space
                    if (value != null)
                    {
                        if (value.ToString().Trim() != string.Empty)
                        {
                           //the same Param
                            if (((string)value).Contains(this.ToString()))
                            {
                                ParParam = "PAR_LINK_" + index.ToString("d1");
                                return true;

                            }
                        }
                    }

              }
                else
                {
                    if (value == null)
                    { return false; }
                    else
                    {
                        if (value.ToString().Trim() == string.Empty)
                        {
                            return false;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// For example, group 2561 and object 3 give "LNK T1 0011223344AA 0A01 0003 ". The trailing
        /// space is part of the text that is matched and removed.
        /// </summary>
        public override string ToString()
        {
            string res = "LNK ";
            res = res + this.mTargetIndAdd + " ";
            res = res + this.mSerialNumber + " ";
            res = res + this.mGrpAdd.ToString("X4") + " ";
            res = res + this.mObjNum.ToString("X4") + " ";
            return res;
        }

    }
}
