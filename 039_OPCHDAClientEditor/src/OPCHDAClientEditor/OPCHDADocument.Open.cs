using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using ConfigSuite.Internationalization;
using Editors;
using Kernel.Helpers;
using Kernel.Messages;
using OPCHDAClientEditor.OPCHDAKernel;

namespace OPCHDAClientEditor
{
    /// <summary>
    /// An OPC HDA client file holds the document's OPCHDAProperties, which Save writes
    /// (OPCHDA_Contract.Save), not the document itself, so the document reads them back here. A
    /// device document, which CreateDeviceDocument writes whole (SaveForced), is read by
    /// AbstractDocument.Open and given the contract its constructor would have made.
    /// </summary>
    public partial class OPCHDADocument
    {
        public override IDocument Open(string path)
        {
            OPCHDAProperties properties = null;
            try
            {
                using (Stream input = Paths.GetStream(path, FileMode.Open))
                using (XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(input, new XmlDictionaryReaderQuotas
                {
                    MaxDepth = 1024,
                    MaxArrayLength = 4194304,
                    MaxStringContentLength = 10485760
                }))
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(OPCHDAProperties));
                    if (serializer.IsStartObject(reader))
                        properties = (OPCHDAProperties)serializer.ReadObject(reader);
                }
            }
            catch (Exception e)
            {
                Logger.Log(LogLevel.MessageSeverity.Error,
                    new MessageData(StringTable.Error_Open_Document + ": '" + e.Message + "'", Name));
                return null;
            }

            if (properties == null)
            {
                OPCHDADocument device = base.Open(path) as OPCHDADocument;
                if (device != null && device.contract == null)
                {
                    device.contract = new OPCHDA_Contract();
                    device.contract.Document = device;
                }
                return device;
            }

            OPCHDADocument doc = new OPCHDADocument();
            doc.contract.OPCHDASerialization = properties;
            doc.Editor = Editor;
            doc.Path = path;
            doc.HasFile = true;
            return doc;
        }
    }
}
