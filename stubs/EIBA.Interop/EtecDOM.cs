// Stand-in for ETS3's project model (EIBA.Interop.EtecDOM): only the members that the plug-in
// calls, held in memory, and a loader for a project file in the layout that DataExport writes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace EIBA.Interop.EtecDOM
{
    public interface IApplicationProgram
    {
        short Version { get; }
        int DeviceType { get; }
    }

    public interface IUIParameter
    {
        int UniqueNumber { get; }
        string Description { get; }
        object DefaultValue { get; }
        object ParentParameterValue { get; }
    }

    public interface IDeviceParameter
    {
        string Name { get; }
        bool Visible { get; }
        object Value { get; set; }
        IUIParameter Parameter { get; }
    }

    public interface IDeviceParameters : IEnumerable
    {
        int Count { get; }
    }

    public interface IDevice
    {
        string IndividualAddressText { get; }
        string Name { get; }
        string OrderNumber { get; }
        string ProductName { get; }
        string RoomName { get; }
        string Description { get; }
        DateTime LastDownload { get; }
        DateTime LastModified { get; }
        IApplicationProgram ApplicationProgram { get; }
        IDeviceParameters DeviceParameters { get; }
    }

    public interface ICommunicationObject
    {
        IUIParameter ParentParameter { get; }
    }

    public interface IDeviceCommunicationObject
    {
        object Parent { get; }
        object CommunicationObjectNumber { get; }
        ICommunicationObject CommunicationObject { get; }
    }

    public interface IGroupAddress
    {
        object GroupAddress { get; }
    }

    public class ApplicationProgram : IApplicationProgram
    {
        public short Version { get; set; }
        public int DeviceType { get; set; }
    }

    public class UIParameter : IUIParameter
    {
        public int UniqueNumber { get; set; }
        public string Description { get; set; }
        public object DefaultValue { get; set; }
        public object ParentParameterValue { get; set; }
    }

    public class DeviceParameter : IDeviceParameter
    {
        public string Name { get; set; }
        public bool Visible { get; set; }
        public object Value { get; set; }
        public IUIParameter Parameter { get; set; }
    }

    public class DeviceParameters : List<IDeviceParameter>, IDeviceParameters
    {
    }

    public class Device : IDevice
    {
        private ApplicationProgram m_program = new ApplicationProgram();
        private DeviceParameters m_parameters = new DeviceParameters();

        public string IndividualAddressText { get; set; }
        public string Name { get; set; }
        public string OrderNumber { get; set; }
        public string ProductName { get; set; }
        public string RoomName { get; set; }
        public string Description { get; set; }
        public DateTime LastDownload { get; set; }
        public DateTime LastModified { get; set; }
        public IApplicationProgram ApplicationProgram { get { return m_program; } }
        public IDeviceParameters DeviceParameters { get { return m_parameters; } }
    }

    public class CommunicationObject : ICommunicationObject
    {
        public IUIParameter ParentParameter { get; set; }
    }

    public class DeviceCommunicationObject : IDeviceCommunicationObject
    {
        public object Parent { get; set; }
        public object CommunicationObjectNumber { get; set; }
        public ICommunicationObject CommunicationObject { get; set; }
    }

    public class GroupAddressObject : IGroupAddress
    {
        public object GroupAddress { get; set; }
    }

    /// <summary>
    /// Reads a project file: TR131Data, then Devices holding one Coupler and the Device elements,
    /// each with its attributes and Parameter children, as DataExport writes them.
    /// </summary>
    public static class ProjectFile
    {
        public static IDevice Load(string sPath, out List<IDevice> listDevices)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(sPath);
            listDevices = new List<IDevice>();
            foreach (XmlElement xDevice in doc.SelectNodes("/TR131Data/Devices/Device"))
            {
                listDevices.Add(ReadDevice(xDevice));
            }
            return ReadDevice((XmlElement)doc.SelectSingleNode("/TR131Data/Devices/Coupler"));
        }

        private static IDevice ReadDevice(XmlElement xDevice)
        {
            Device device = new Device();
            device.IndividualAddressText = xDevice.GetAttribute("IA");
            device.Name = xDevice.GetAttribute("Name");
            device.OrderNumber = xDevice.GetAttribute("OrderNumber");
            device.ProductName = xDevice.GetAttribute("ProductName");
            device.RoomName = xDevice.GetAttribute("RoomName");
            device.Description = xDevice.GetAttribute("Description");
            device.LastDownload = ReadDate(xDevice.GetAttribute("LastDownload"));
            device.LastModified = ReadDate(xDevice.GetAttribute("LastModified"));
            ApplicationProgram program = (ApplicationProgram)device.ApplicationProgram;
            program.Version = short.Parse(xDevice.GetAttribute("ApplicationProgram.Version"));
            program.DeviceType = int.Parse(xDevice.GetAttribute("ApplicationProgram.DeviceType"));
            foreach (XmlElement xParam in xDevice.SelectNodes("Parameter"))
            {
                UIParameter uiParam = new UIParameter();
                uiParam.UniqueNumber = int.Parse(xParam.GetAttribute("Parameter.UniqueNumber"));
                uiParam.Description = xParam.GetAttribute("Parameter.Description");
                uiParam.DefaultValue = ReadText(xParam, "Parameter.DefaultValue");
                uiParam.ParentParameterValue = ReadText(xParam, "Parameter.ParentParameterValue");
                DeviceParameter param = new DeviceParameter();
                param.Name = xParam.GetAttribute("Name");
                param.Visible = xParam.GetAttribute("Visible") != "false";
                param.Value = ReadText(xParam, "Value");
                param.Parameter = uiParam;
                ((DeviceParameters)device.DeviceParameters).Add(param);
            }
            return device;
        }

        private static DateTime ReadDate(string sDate)
        {
            return sDate == "" ? DateTime.MinValue : XmlConvert.ToDateTime(sDate, XmlDateTimeSerializationMode.RoundtripKind);
        }

        private static string ReadText(XmlElement xParam, string sChild)
        {
            XmlNode node = xParam.SelectSingleNode(sChild);
            return node == null ? "" : node.InnerText;
        }
    }
}
