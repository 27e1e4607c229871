// Stand-in for ETS3's framework services (EIBA.Interop.EtecFwk): the UI language and the
// formatting of a group address, the two that Ets3Helper asks for.
using System.Globalization;

namespace EIBA.Interop.EtecFwk
{
    public interface ILocalise
    {
        void GetDefaultLCID(out uint lcid);
    }

    /// <summary>
    /// The host's language is the machine's UI culture.
    /// </summary>
    public class LocaliseClass : ILocalise
    {
        public void GetDefaultLCID(out uint lcid)
        {
            lcid = (uint)CultureInfo.CurrentUICulture.LCID;
        }
    }

    public class FormatterParserClass
    {
        /// <summary>
        /// "eteC.GroupAddress": a group address number as main/middle/sub (5, 3 and 8 bits), so 1
        /// gives "0/0/1". Other types are not formatted by this stand-in.
        /// </summary>
        public string Format(object oValue, string sType, int iFlags)
        {
            if (sType != "eteC.GroupAddress")
            {
                throw new System.NotSupportedException(sType);
            }
            int iAddress = System.Convert.ToInt32(oValue);
            return (iAddress >> 11 & 0x1F) + "/" + (iAddress >> 8 & 0x07) + "/" + (iAddress & 0xFF);
        }
    }
}
