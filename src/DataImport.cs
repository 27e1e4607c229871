/*
 * Reads an XML file forward-only and copies each Parameter's Value text into the coupler parameter
 * with the same unique number. Import drives one reader through nested loops that look for
 * TR131Data, then Devices, then Coupler, then Parameter, then Value elements. Dispose closes the
 * reader and, with it, the file.
 */
using System;
using System.Xml;
using EIBA.Interop.EtecDOM;

namespace TR131_mc
{
    /// <summary>
    /// Wraps a single device parameter, which starts as null until the property is set.
    /// </summary>
    class TmpDeviceVisibleParameters
    {
        private IDeviceParameter _devParameter;
        internal TmpDeviceVisibleParameters()
        {
            _devParameter = null;
        }
        internal IDeviceParameter devParameter
        {
            get { return _devParameter; }
            set { _devParameter = value; }
        }
    }
    
    public class DataImport : IDisposable
    {
        private XmlReader m_document;

        public DataImport(String fileName)
        {
            // CloseInput makes closing the reader also close the file stream it opened from
            // fileName.
            m_document = XmlReader.Create(fileName, new XmlReaderSettings { CloseInput = true }); 
        }

        public void Import()
        {
            while (m_document.Read())
            {
                if (m_document.Name == "TR131Data" && m_document.NodeType == XmlNodeType.Element)
                {
                    // Each nested loop reads from the same reader until the input ends, so once a
                    // level matches, the outer loops never see another node. The elements must
                    // therefore start in the order TR131Data, Devices, Coupler, and every
                    // Parameter after the first Coupler start tag is handled.
                    while (m_document.Read())
                    {
                        if (m_document.Name == "Devices" && m_document.NodeType == XmlNodeType.Element)
                        {
                            while (m_document.Read())
                            {
                                if (m_document.Name == "Coupler" && m_document.NodeType == XmlNodeType.Element) 
                                {
                                    DeviceWithKeyedParams device = TheDevice.Instance().Coupler;
                                    while (m_document.Read())
                                    {
                                        int nr;
                                        // A Parameter whose unique number is missing, not an
                                        // integer or not on the coupler is skipped, and its Value
                                        // is never read.
                                        if (m_document.Name == "Parameter" && m_document.NodeType == XmlNodeType.Element &&
                                            Int32.TryParse(m_document.GetAttribute("Parameter.UniqueNumber"), out nr) &&
                                            device.ParamsByUniqueNumber.ContainsKey(nr))
                                        {
                                            // Scans forward to the first Value element after this
                                            // Parameter's start tag. ReadElementString moves past
                                            // its end tag, and break returns to the Parameter
                                            // search.
                                            while (m_document.Read())
                                            {
                                                if (m_document.Name == "Value" && m_document.NodeType == XmlNodeType.Element)
                                                {
                                                    device.ParamsByUniqueNumber[nr].Value = m_document.ReadElementString();
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            // Closes the reader and, through CloseInput, the underlying file.
            m_document.Close();
        }
    }
    
}
