using System.Collections.Generic;
using DriverEditor.Objects.Properties;
using System.Runtime.Serialization;
using Kernel.Logic;

namespace DriverEditor
{
    /// <summary>
    /// The pieces name the fields of DriverDocument.cs under other names as well; each of these names is the
    /// same field (refreshTime, propsDocument, propsDocumentLogics, enableLogic, enableDefault, compiler, the MQTT
    /// client id and user).
    /// </summary>
    public partial class DriverDocument
    {
        private ref int lXjUkntRGST => ref refreshTime;
        private ref List<DriverDocumentProperty> u0hUnit41le => ref propsDocument;
        private ref List<DriverDocumentProperty> PropsDocument_ => ref propsDocument;
        private ref Dictionary<int, ILogicalExpr> FfqUnxuwoJd => ref propsDocumentLogics;
        private ref ILogicalExpr RBbUkFXp3uN => ref enableLogic;
        private ref bool JUtUnRqvfbk => ref enableDefault;
        private ref ILogicalCompiler COoUnKCHB5p => ref compiler;
        private ref string wR3Unuf5JGT => ref mqttDeviceId;
        private ref string oi5UnduCyug => ref mqttUser;

        /// <summary>The MQTT broker the constructor clears; no piece declared it.</summary>
        private string mqttBroker;

        /// <summary>
        /// The conversion of an older OPC document (Deserialized): its TCP/IP settings become properties.
        /// </summary>
        private void gUhUken4VTF() => BuildTcpIpProperties();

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
