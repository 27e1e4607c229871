using System.Windows.Forms;

/// Globals class that contain properties, enum and function available in all files
class Globals
{
    /// Set the trace mode level getting from the properties
    public enum TypeTraceLevel
    {
        /// <summary>
        /// Linked to TypeLog so a level read from the registry matches the logging modes: 0 none, 1
        /// file, 2 message box.
        /// </summary>
        NoTrace = (int)TR131_mc.TypeLog.Nothing,
        Error = (int)TR131_mc.TypeLog.WriteFile,
        MsgBox = (int)TR131_mc.TypeLog.MsgBox,
        EtecManagerTraces = 3
    }

   

    /// <summary>
    /// Which job the waiting dialog (Scr2Form) shows: the device search, or the physical effect.
    /// </summary>
    public enum TypeScreen
    {
        BIDIR_WOP,
        BIDIR_WOP_DURING_CONF,
        BIDIR_PHY_EFFECT
    }

    public enum TypeBool
    {
        NO,
        YES
    }

    /// <summary>
    /// The tool that configured a radio device, written to it after its addresses.
    /// </summary>
    public enum TypeConfigTool : byte
    {
        CONFIG_ETS = 0x01
    }

    /// <summary>
    /// The value is sent as the first byte of the translation command.
    /// </summary>
    public enum TypeTranslation : byte
    {
        Set = 0x00,
        Delete = 0x01,
        DeleteForSN = 0x02,
        DeleteAll = 0x03
    }

    public enum TypeRoutingMode : byte 
    {
        Filtering = 0x00, // Filtering
        FilteringThroughRouter = 0x01, // Router filtering
        AutoConfig = 0x02, // Autoconfiguration
        AutoConfigRouter = 0x03, // Autoconfiguration with Router
        ForcedForwarding = 0x04, // Forced transmission
    }

    /// <summary>
    /// Sent as the low digit after a fixed high nibble of 1, so values must stay below 0x10.
    /// </summary>
    public enum TypeRoutingModeGroupAddress : byte
    {
        Filtering = 0x00, ///< Filtering
        FilteringThroughRouter = 0x01, ///< Router filtering
        AutoConfig = 0x02, ///< Autoconfiguration
        AutoConfigRouter = 0x03, ///< Autoconfiguration with Router
        ForcedForwarding = 0x04, ///< Forced transmission
        Ignore = 0x08 ///< ignore
    }

    public enum eEtatPg131
    {
        AVANT_PRESSION_TOUCHE,
        APRES_PRESSION_TOUCHE,
        APRES_TEMPO
    }

    public enum eTypeLed
    {
        STATIQUE,
        CLIGNOTANTE
    }
}
