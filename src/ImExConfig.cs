/*
 * Keeps one shared ImExConfig, which the first Instance() call creates.
 */
using EIBA.Interop.Falcon;


namespace TR131_mc
{
    class ImExConfig
    {
        private static ImExConfig m_instance;
        
        internal ImExConfig()
        {
        }

        public static ImExConfig Instance()
        {
            if (m_instance == null)
            {
                // This runs only on the first call; later calls return this same object.
                m_instance = new ImExConfig();
            }
            return m_instance;
        }

        internal bool ExportMCParamAndValuesToFile()
        {
            bool bReturn = false;

            return bReturn;
        }
    }
}
