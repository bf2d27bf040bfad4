using System.Collections.Generic;
using DriverEditor.Objects.Properties;
using System.Runtime.Serialization;
using Kernel.Logic;

namespace DriverEditor
{
    /// <summary>
    /// The pieces name the field propsDocument of DriverDocument.cs as PropsDocument_ as well.
    /// </summary>
    public partial class DriverDocument
    {
        private ref List<DriverDocumentProperty> PropsDocument_ => ref propsDocument;

        /// <summary>The MQTT broker the constructor clears; no piece declared it.</summary>
        private string mqttBroker;

        /// <summary>
        /// The device folder of the document: the second part of its name ("Modbus\Ch1\Dev1" gives "Ch1"), the
        /// level SaveFileDialog_FileOk adds for a device.
        /// </summary>
        public string FullDir
        {
            get
            {
                string[] parts = (FullNameDocument ?? "").Split('\\', '/');
                return parts.Length > 1 ? parts[1] : "";
            }
        }

        /// <summary>
        /// The driver's folder: the first part of the document's name ("Modbus\\Ch1\\Sheet1" gives "Modbus"). DriverType
        /// gives the same name, on Linux with "Lnx" added for the driver engine's assembly; the conversions of older
        /// addresses (UpdateOldCommunication, BuildObjectReferenceKey) compare and look up the driver by this name.
        /// </summary>
        public string DriverName
        {
            get { return (FullNameDocument ?? "").Split('\\', '/')[0]; }
        }

        /// <summary>
        /// The sheets a channel document was made from by the driver-as-device migration (DriverEditor.CreateDeviceDocument).
        /// </summary>
        [DataMember(Name = "DocsConverted")]
        public List<string> DocsConverted { get; set; }
    }
}
