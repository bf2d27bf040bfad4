/*
 * Moves connection settings held in separate legacy fields into propsDocument as named
 * DriverDocumentProperty entries, each holding a name, a type label and a string value. Each of
 * the three methods covers one set of fields: general and MQTT settings, TCP/IP settings, or
 * IP/port plus a BACnet device id. They share the ip and port fields. After a field is copied it
 * is reset to its empty marker (null, or -1 for port), so any later call of these methods skips
 * it.
 */
using Editors;
using Kernel.Helpers;
using DriverEditor.Objects.Properties;

namespace DriverEditor
{
    public partial class DriverDocument : AbstractDocument, IDriverDocument, IDriverAsDeviceDocument
    {
        /// <summary>
        /// Adds one property for each of ip, port, mqttDeviceId, mqttUser and mqttPassword that is
        /// set and skips the rest, so the number of entries added ranges from zero to five.
        /// </summary>
        private void BuildProperties()
        {
            if (ip != null)
            {
                DriverDocumentProperty prIp = new DriverDocumentProperty();
                prIp.Name = "Ip";
                prIp.Type = "string";
                prIp.Value = ip;
                propsDocument.Add(prIp);
                // Clearing ip here means a second call, or a call to BuildTcpIpProperties or
                // BuildDeviceProperties2, adds no second Ip entry.
                ip = null;
            }
            // -1 marks an unset port. For example, port 502 becomes a "Port" entry with Type "int"
            // and Value "502", since every value is stored as a string.
            if (port != -1)
            {
                DriverDocumentProperty prPort = new DriverDocumentProperty();
                prPort.Name = "Port";
                prPort.Type = "int";
                prPort.Value = port.ToString();
                propsDocument.Add(prPort);
                port = -1;
            }
            if (mqttDeviceId != null)
            {
                DriverDocumentProperty prMqttId = new DriverDocumentProperty();
                // The MQTT device id is stored under the property name "ClientId" rather than
                // under the field's own name.
                prMqttId.Name = "ClientId";
                prMqttId.Type = "string";
                prMqttId.Value = mqttDeviceId;
                propsDocument.Add(prMqttId);
                mqttDeviceId = null;
            }
            if (mqttUser != null)
            {
                DriverDocumentProperty prUser = new DriverDocumentProperty();
                prUser.Name = "User";
                prUser.Type = "string";
                prUser.Value = mqttUser;
                propsDocument.Add(prUser);
                mqttUser = null;
            }
            if (mqttPassword != null)
            {
                DriverDocumentProperty prPassword = new DriverDocumentProperty();
                prPassword.Name = "Password";
                prPassword.Type = "string";
                prPassword.Value = mqttPassword;
                propsDocument.Add(prPassword);
                mqttPassword = null;
            }
        }

        /// <summary>
        /// The "Type" entry set to "TCP/IP" is added on every call, whether or not ip or port are
        /// set.
        /// </summary>
        private void BuildTcpIpProperties()
        {
            DriverDocumentProperty prType = new DriverDocumentProperty();
            prType.Name = "Type";
            prType.Type = "string";
            prType.Value = "TCP/IP";
            propsDocument.Add(prType);
            if (ip != null)
            {
                DriverDocumentProperty prIp = new DriverDocumentProperty();
                prIp.Name = "Ip";
                prIp.Type = "string";
                prIp.Value = ip;
                propsDocument.Add(prIp);
                ip = null;
            }
            if (port != -1)
            {
                DriverDocumentProperty prPort = new DriverDocumentProperty();
                prPort.Name = "Port";
                prPort.Type = "int";
                prPort.Value = port.ToString();
                propsDocument.Add(prPort);
                port = -1;
            }
        }

        /// <summary>
        /// Handles ip and port in the same way as BuildProperties, then adds bacnetDeviceId under
        /// the name "DeviceId".
        /// </summary>
        private void BuildDeviceProperties2()
        {
            if (ip != null)
            {
                DriverDocumentProperty prIp = new DriverDocumentProperty();
                prIp.Name = "Ip";
                prIp.Type = "string";
                prIp.Value = ip;
                propsDocument.Add(prIp);
                ip = null;
            }
            if (port != -1)
            {
                DriverDocumentProperty prPort = new DriverDocumentProperty();
                prPort.Name = "Port";
                prPort.Type = "int";
                prPort.Value = port.ToString();
                propsDocument.Add(prPort);
                port = -1;
            }
            if (bacnetDeviceId != null)
            {
                DriverDocumentProperty prDeviceId = new DriverDocumentProperty();
                prDeviceId.Name = "DeviceId";
                prDeviceId.Type = "string";
                prDeviceId.Value = bacnetDeviceId;
                propsDocument.Add(prDeviceId);
                bacnetDeviceId = null;
            }
        }
    }
}
