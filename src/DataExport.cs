/*
 * Writes the coupler, the other devices and the parameter and link tables held by the TheDevice,
 * ParametersProc and LinksProc singletons into one indented UTF-16 XML file. The constructor opens
 * the writer on the file name, and Export walks the data in a fixed order: a TR131Data root
 * holding Devices, then ParametersProc, then LinksProc. Dispose closes the writer and with it the
 * file. Call Export first and then Dispose, since the close is what releases the file and flushes
 * what is still buffered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using EIBA.Interop.EtecDOM;

namespace TR131_mc
{
    public class DataExport : IDisposable
    {
        /// <summary>
        /// Owns the writer, and CloseOutput in the settings makes closing it also close the
        /// underlying file stream.
        /// </summary>
        private XmlWriter m_document;
        public DataExport(string fileName)
        {
            // Create opens the file at once, replacing any existing file of that name.
            // Encoding.Unicode gives UTF-16 output with a matching declaration, and Indent puts
            // each element on its own line.
            m_document = XmlWriter.Create(fileName, new XmlWriterSettings
            {
                CloseOutput = true,
                Encoding = Encoding.Unicode,
                Indent = true
            });
        }

        /// <summary>
        /// With onlyCoupler true, only the Coupler element is written inside Devices. The other
        /// devices and the ParametersProc and LinksProc sections are skipped, and so are the
        /// closing of the root and WriteEndDocument, which happen only in the final branch.
        /// </summary>
        public void Export(bool onlyCoupler)
        {
            m_document.WriteStartDocument();
            m_document.WriteStartElement("TR131Data");
            //devices
            m_document.WriteStartElement("Devices");
            //--->cpl
            m_document.WriteStartElement("Coupler");
            // The coupler comes from TheDevice.Instance().Coupler: DeviceObject supplies the
            // descriptive fields and ParamsByName the parameters.
            IDevice device = TheDevice.Instance().Coupler.DeviceObject;
            // Each attribute is a Start, Value, End triple. XmlWriter needs every attribute of an
            // element before its first child, which is why the parameters come after all of them.
            m_document.WriteStartAttribute("IA");
            m_document.WriteValue(device.IndividualAddressText);
            m_document.WriteEndAttribute();
            m_document.WriteStartAttribute("Name");
            m_document.WriteValue(device.Name);
            m_document.WriteEndAttribute();
            m_document.WriteStartAttribute("OrderNumber");
            m_document.WriteValue(device.OrderNumber);
            m_document.WriteEndAttribute();
            m_document.WriteStartAttribute("ProductName");
            m_document.WriteValue(device.ProductName);
            m_document.WriteEndAttribute();
            m_document.WriteStartAttribute("RoomName");
            // The ?? "" turns an unset room name or description into an empty attribute, so both
            // attributes are present on every coupler.
            m_document.WriteValue(device.RoomName ?? "");
            m_document.WriteEndAttribute();
            m_document.WriteStartAttribute("Description");
            m_document.WriteValue(device.Description ?? "");
            m_document.WriteEndAttribute();
            m_document.WriteStartAttribute("LastDownload");
            m_document.WriteValue(device.LastDownload);
            m_document.WriteEndAttribute();
            m_document.WriteStartAttribute("LastModified");
            m_document.WriteValue(device.LastModified);
            m_document.WriteEndAttribute();
            m_document.WriteStartAttribute("ApplicationProgram.Version");
            // ApplicationProgram is dereferenced without a check, so the device must have one for
            // the export to go through.
            m_document.WriteValue(device.ApplicationProgram.Version);
            m_document.WriteEndAttribute();
            m_document.WriteStartAttribute("ApplicationProgram.DeviceType");
            m_document.WriteValue(device.ApplicationProgram.DeviceType);
            m_document.WriteEndAttribute();
            // ParamsByName maps a name to a list, so parameters sharing a name are each exported
            // as their own element, in the dictionary's enumeration order.
            foreach (List<IDeviceParameter> parameters in TheDevice.Instance().Coupler.ParamsByName.Values)
            {
                parameters.ForEach(parameter =>
                                       {
                                           //on n'exporte pas les parametres que l'on ajoute au device par le convertir
                                           if (!parameter.Name.Contains("Added by Converter"))
                                           {
                                               // Each Parameter element has four attributes and
                                               // then three child elements holding text: Value,
                                               // Parameter.DefaultValue and
                                               // Parameter.ParentParameterValue.
                                               m_document.WriteStartElement("Parameter");
                                               m_document.WriteStartAttribute("Parameter.UniqueNumber");
                                               m_document.WriteValue(parameter.Parameter.UniqueNumber);
                                               m_document.WriteEndAttribute();
                                               m_document.WriteStartAttribute("Name");
                                               m_document.WriteValue(parameter.Name);
                                               m_document.WriteEndAttribute();
                                               m_document.WriteStartAttribute("Visible");
                                               m_document.WriteValue(parameter.Visible);
                                               m_document.WriteEndAttribute();
                                               m_document.WriteStartAttribute("Parameter.Description");
                                               m_document.WriteValue(parameter.Parameter.Description ?? "");
                                               m_document.WriteEndAttribute();
                                               m_document.WriteStartElement("Value");
                                               // A DBNull value is written as empty text. Any other
                                               // value goes through WriteValue(object), which
                                               // converts it to its XML text form.
                                               m_document.WriteValue((parameter.Value is DBNull) ? "" : parameter.Value);
                                               m_document.WriteEndElement();
                                               m_document.WriteStartElement("Parameter.DefaultValue");
                                               m_document.WriteValue((parameter.Parameter.DefaultValue is DBNull) ? "" : parameter.Parameter.DefaultValue);
                                               m_document.WriteEndElement();
                                               m_document.WriteStartElement("Parameter.ParentParameterValue");
                                               m_document.WriteValue((parameter.Parameter.ParentParameterValue is DBNull) ? "" : parameter.Parameter.ParentParameterValue);
                                               m_document.WriteEndElement();
                                               m_document.WriteEndElement();
                                           }
                                       });
            }
            // Closes the Coupler element after all its Parameter children.
            m_document.WriteEndElement();
            //<---
            if (!onlyCoupler)
            {
                //--->devices
                foreach (KeyValuePair<string, DeviceWithKeyedParams> pair in TheDevice.Instance().Devices)
                {
                    // Each entry of TheDevice.Instance().Devices becomes a Device element. Its IA
                    // attribute is the dictionary key rather than a field of the device object,
                    // and the rest mirrors the coupler.
                    m_document.WriteStartElement("Device");
                    m_document.WriteStartAttribute("IA");
                    m_document.WriteValue(pair.Key);
                    m_document.WriteEndAttribute();
                    m_document.WriteStartAttribute("Name");
                    m_document.WriteValue(pair.Value.DeviceObject.Name);
                    m_document.WriteEndAttribute();
                    m_document.WriteStartAttribute("OrderNumber");
                    m_document.WriteValue(pair.Value.DeviceObject.OrderNumber);
                    m_document.WriteEndAttribute();
                    m_document.WriteStartAttribute("ProductName");
                    m_document.WriteValue(pair.Value.DeviceObject.ProductName);
                    m_document.WriteEndAttribute();
                    m_document.WriteStartAttribute("RoomName");
                    m_document.WriteValue(pair.Value.DeviceObject.RoomName ?? "");
                    m_document.WriteEndAttribute();
                    m_document.WriteStartAttribute("Description");
                    m_document.WriteValue(pair.Value.DeviceObject.Description ?? "");
                    m_document.WriteEndAttribute();
                    m_document.WriteStartAttribute("LastDownload");
                    m_document.WriteValue(pair.Value.DeviceObject.LastDownload);
                    m_document.WriteEndAttribute();
                    m_document.WriteStartAttribute("LastModified");
                    m_document.WriteValue(pair.Value.DeviceObject.LastModified);
                    m_document.WriteEndAttribute();
                    m_document.WriteStartAttribute("ApplicationProgram.Version");
                    m_document.WriteValue(pair.Value.DeviceObject.ApplicationProgram.Version);
                    m_document.WriteEndAttribute();
                    m_document.WriteStartAttribute("ApplicationProgram.DeviceType");
                    m_document.WriteValue(pair.Value.DeviceObject.ApplicationProgram.DeviceType);
                    m_document.WriteEndAttribute();
                    // Same parameter layout and filter as for the coupler, so both blocks must
                    // change together to keep the file format consistent for both kinds of
                    // element.
                    foreach (List<IDeviceParameter> parameters in pair.Value.ParamsByName.Values)
                    {
                        parameters.ForEach(parameter =>
                                               {
                                                   //on n'exporte pas les parametres que l'on ajoute au device par le convertir
                                                   if (!parameter.Name.Contains("Added by Converter"))
                                                   {
                                                       m_document.WriteStartElement("Parameter");
                                                       m_document.WriteStartAttribute("Parameter.UniqueNumber");
                                                       m_document.WriteValue(parameter.Parameter.UniqueNumber);
                                                       m_document.WriteEndAttribute();
                                                       m_document.WriteStartAttribute("Name");
                                                       m_document.WriteValue(parameter.Name);
                                                       m_document.WriteEndAttribute();
                                                       m_document.WriteStartAttribute("Visible");
                                                       m_document.WriteValue(parameter.Visible);
                                                       m_document.WriteEndAttribute();
                                                       m_document.WriteStartAttribute("Parameter.Description");
                                                       m_document.WriteValue(parameter.Parameter.Description ?? "");
                                                       m_document.WriteEndAttribute();
                                                       m_document.WriteStartElement("Value");
                                                       m_document.WriteValue((parameter.Value is DBNull) ? "" : parameter.Value);
                                                       m_document.WriteEndElement();
                                                       m_document.WriteStartElement("Parameter.DefaultValue");
                                                       m_document.WriteValue((parameter.Parameter.DefaultValue is DBNull) ? "" : parameter.Parameter.DefaultValue);
                                                       m_document.WriteEndElement();
                                                       m_document.WriteStartElement("Parameter.ParentParameterValue");
                                                       m_document.WriteValue((parameter.Parameter.ParentParameterValue is DBNull) ? "" : parameter.Parameter.ParentParameterValue);
                                                       m_document.WriteEndElement();
                                                       m_document.WriteEndElement();
                                                   }
                                               });
                    }
                    // Closes this Device element. The end element after the loop then closes
                    // Devices.
                    m_document.WriteEndElement();
                }
            }
            //<--
            m_document.WriteEndElement();
            //<---
            if (!onlyCoupler)
            {
                //ParametersProc
                m_document.WriteStartElement("ParametersProc");
                // dictParams is a static field keyed by device address, and each entry holds
                // values keyed by a byte index.
                foreach (KeyValuePair<string, Dictionary<byte,string>> pair in ParametersProc.dictParams)
                {
                    // One ETSDevice per address, with one VDParameter per entry: the byte key is
                    // the Index attribute and the string is the element text. For example, index 3
                    // with "01" gives Index="3" and text 01.
                    m_document.WriteStartElement("ETSDevice");
                    m_document.WriteStartAttribute("IA");
                    m_document.WriteValue(pair.Key);
                    m_document.WriteEndAttribute();
                    foreach (var entry in pair.Value)
                    {
                        m_document.WriteStartElement("VDParameter");
                        m_document.WriteStartAttribute("Index");
                        m_document.WriteValue(entry.Key);
                        m_document.WriteEndAttribute();
                        m_document.WriteValue(entry.Value);
                        m_document.WriteEndElement();
                    }
                    m_document.WriteEndElement();
                }
                m_document.WriteEndElement();
                
                //LinksProc
                m_document.WriteStartElement("LinksProc");
                //-->device coupler links
                m_document.WriteStartElement("DevicesETSLinks");
                // For each device address, only the keys of its Links dictionary are written.
                // Links.AddEntry stores each link under its ToString text, so the keys are those
                // texts and duplicates have already been dropped.
                foreach (KeyValuePair<string, Links> pair in LinksProc.Instance().mDictionnaryETSLinks)
                {
                    foreach (var linkText in pair.Value.Dictionnary.Keys)
                    {
                        m_document.WriteStartElement("Link");
                        m_document.WriteStartAttribute("DeviceIA");
                        m_document.WriteValue(pair.Key);
                        m_document.WriteEndAttribute();
                        m_document.WriteValue(linkText);
                        m_document.WriteEndElement();
                    }
                }
                m_document.WriteEndElement();
                // RF links use the same layout as the ETS links above: one Link element per link
                // text, each with a DeviceIA attribute.
                m_document.WriteStartElement("DevicesRFLinks");
                foreach (KeyValuePair<string, Links> pair in LinksProc.Instance().mDictionnaryRFLinks)
                {
                    foreach (var linkText in pair.Value.Dictionnary.Keys)
                    {
                        m_document.WriteStartElement("Link");
                        m_document.WriteStartAttribute("DeviceIA");
                        m_document.WriteValue(pair.Key);
                        m_document.WriteEndAttribute();
                        m_document.WriteValue(linkText);
                        m_document.WriteEndElement();
                    }
                }
                m_document.WriteEndElement();
                //<--
                //-->coupler links
                m_document.WriteStartElement("CouplerETSLinks");
                // The coupler's own ETS links carry no DeviceIA attribute, only their text.
                foreach (var linkText in LinksProc.Instance().mListETSTrans.Dictionnary.Keys)
                {
                    m_document.WriteStartElement("Link");
                    m_document.WriteValue(linkText);
                    m_document.WriteEndElement();
                }
                m_document.WriteEndElement();
                m_document.WriteStartElement("CouplerRFLinks");
                // TransTable items are written through their ToString text, in list order.
                TheDevice.Instance().TransTable.ForEach(l =>
                                                            {
                                                                m_document.WriteStartElement("Link");
                                                                m_document.WriteValue(l.ToString());
                                                                m_document.WriteEndElement();
                                                            });
                m_document.WriteEndElement();
                //<--
                m_document.WriteEndElement();
                //<---
                m_document.WriteEndElement();
                // WriteEndDocument closes any elements still open and marks the document complete.
                // The text reaches the file once Dispose closes the writer.
                m_document.WriteEndDocument();
            }
        }

        public void Dispose()
        {
            // Close flushes pending output and, with CloseOutput set, closes the file. Any later
            // Export call on this instance fails.
            m_document.Close();
        }
    }
}
