namespace TR131_mc
{
    /// <summary>
    /// The plug-in's texts: each label is a string of Properties/Resources.resx.
    /// </summary>
    internal class RFMediaCoupler
    {
        /// <summary>
        /// The text of that label in TheDevice's culture (the project language); a culture without
        /// its own texts falls back to English.
        /// </summary>
        internal string GetTextFromLabel(string sLabel)
        {
            return Properties.Resources.ResourceManager.GetString(sLabel, TheDevice.Instance().Culture);
        }
    }
}
