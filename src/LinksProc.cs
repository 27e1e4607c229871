using System.Collections.Generic;

namespace TR131_mc
{
    /// <summary>
    /// Registry of the links: those of each project device (wired and radio side, by IA) and the
    /// coupler's translation links.
    /// </summary>
    internal class LinksProc
    {
        private static LinksProc m_instance;

        internal Dictionary<string, Links> mDictionnaryETSLinks = new Dictionary<string, Links>();
        internal Dictionary<string, Links> mDictionnaryRFLinks = new Dictionary<string, Links>();
        internal LinkMCs mListETSTrans = new LinkMCs();

        private LinksProc()
        {
        }

        /// <summary>
        /// Created on first call; every later call returns the same instance.
        /// </summary>
        internal static LinksProc Instance()
        {
            if (m_instance == null)
            {
                m_instance = new LinksProc();
            }
            return m_instance;
        }

        /// <summary>
        /// Drops the links of the device at sIA from both dictionaries.
        /// </summary>
        internal static void PurgeLinksByIA(string sIA)
        {
            Instance().mDictionnaryETSLinks.Remove(sIA);
            Instance().mDictionnaryRFLinks.Remove(sIA);
        }
    }
}
