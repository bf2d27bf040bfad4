/*
 * Turns connection settings held in fields into DriverDocumentProperty entries appended to
 * propsDocument. A field counts as set when a string is non-null or an int is not -1. After each
 * entry is added, its field goes back to that unset value, so a second call adds nothing unless
 * the fields are set again. BuildSnmpProperties and BuildDeviceProperties both read ip, so only
 * the method that runs first adds an Ip entry.
 */
using Editors;
using Kernel.Helpers;
using DriverEditor.Objects.Properties;

namespace DriverEditor
{
    #region Documents
    /// <summary>
    /// Defines the <see cref="DriverDocument" />.
    /// </summary>
    public partial class DriverDocument : AbstractDocument, IDriverDocument, IDriverAsDeviceDocument
    {
        /// <summary>
        /// Moves the SNMP connection settings into the property list and clears them.
        /// </summary>
        private void BuildSnmpProperties()
        {
            // Each block creates a new property with a name, a type tag and a string value, then
            // appends it to the end of propsDocument.
            if (ip != null)
            {
                DriverDocumentProperty p = new();
                p.Name = "Ip";
                p.Type = "string";
                p.Value = ip;
                propsDocument.Add(p);
                ip = null;
            }

            // An int is stored as its text form, so a port of 5000 becomes Value "5000" with Type
            // "int". Only -1 counts as unset; any other value, including 0 or another negative
            // number, is written out.
            if (port != -1)
            {
                DriverDocumentProperty p = new();
                p.Name = "Port";
                p.Type = "int";
                p.Value = port.ToString();
                propsDocument.Add(p);
                port = -1;
            }

            if (privPassword != null)
            {
                DriverDocumentProperty p = new();
                p.Name = "PrivPassword";
                p.Type = "string";
                p.Value = privPassword;
                propsDocument.Add(p);
                privPassword = null;
            }

            // Only the entry names are fixed here; an empty but non-null password still produces
            // an entry with an empty value.
            if (authPassword != null)
            {
                DriverDocumentProperty p = new();
                p.Name = "AuthPassword";
                p.Type = "string";
                p.Value = authPassword;
                propsDocument.Add(p);
                authPassword = null;
            }

            // The properties are appended in this fixed order, so propsDocument keeps that sequence
            // after earlier entries.
            if (snmpTrapPortReceiver != -1)
            {
                DriverDocumentProperty p = new();
                p.Name = "PortTrapReceiver";
                p.Type = "int";
                p.Value = snmpTrapPortReceiver.ToString();
                propsDocument.Add(p);
                snmpTrapPortReceiver = -1;
            }

            if (snmpTrapPortSender != -1)
            {
                DriverDocumentProperty p = new();
                p.Name = "PortTrapSender";
                p.Type = "int";
                p.Value = snmpTrapPortSender.ToString();
                propsDocument.Add(p);
                snmpTrapPortSender = -1;
            }

            // The community fields are emitted last, after both trap ports, under names that drop
            // the snmp prefix.
            if (snmpReadCommunity != null)
            {
                DriverDocumentProperty p = new();
                p.Name = "ReadCommunity";
                p.Type = "string";
                p.Value = snmpReadCommunity;
                propsDocument.Add(p);
                snmpReadCommunity = null;
            }

            if (snmpWriteCommunity != null)
            {
                DriverDocumentProperty p = new();
                p.Name = "WriteCommunity";
                p.Type = "string";
                p.Value = snmpWriteCommunity;
                propsDocument.Add(p);
                snmpWriteCommunity = null;
            }
        }

        /// <summary>
        /// Moves the device connection settings into the property list and clears them.
        /// </summary>
        private void BuildDeviceProperties()
        {
            // This block uses the same ip field as BuildSnmpProperties, and clearing it here means
            // a later BuildSnmpProperties call adds no Ip entry.
            if (ip != null)
            {
                DriverDocumentProperty p = new();
                p.Name = "Ip";
                p.Type = "string";
                p.Value = ip;
                propsDocument.Add(p);
                ip = null;
            }

            // A set timeout is stored as text, so 3000 becomes Value "3000" with Type "int".
            if (timeout != -1)
            {
                DriverDocumentProperty p = new();
                p.Name = "Timeout";
                p.Type = "int";
                p.Value = timeout.ToString();
                propsDocument.Add(p);
                timeout = -1;
            }

            // abType is reset to -1 without adding any entry to propsDocument.
            if (abType != -1)
            {
                abType = -1;
            }

            // The modelIndex field is written under the name "Model", so the entry name differs
            // from the field name.
            if (modelIndex != -1)
            {
                DriverDocumentProperty p = new();
                p.Name = "Model";
                p.Type = "int";
                p.Value = modelIndex.ToString();
                propsDocument.Add(p);
                modelIndex = -1;
            }

            // abLegacyDriverIndex is written as "LegacyDriver", is stored as text like the other
            // ints, and is reset to -1 afterwards.
            if (abLegacyDriverIndex != -1)
            {
                DriverDocumentProperty p = new();
                p.Name = "LegacyDriver";
                p.Type = "int";
                p.Value = abLegacyDriverIndex.ToString();
                propsDocument.Add(p);
                abLegacyDriverIndex = -1;
            }
        }
    }
    #endregion
}
