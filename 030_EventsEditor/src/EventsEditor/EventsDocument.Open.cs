/*
 * Loads an events file into a new EventsDocument: DataContractSerializer reads the XML into an
 * EventsList_Contract, which is then linked back to that document. Editor and path come from the
 * instance Open is called on. Any failure, from opening the stream to deserializing, is logged
 * under this instance's Name and gives null, so callers must check for null.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using ConfigSuite.Internationalization;
using Editors;
using Kernel.Helpers;
using Kernel.Messages;

namespace EventsEditor
{
    /// <summary>
    /// An events file holds the document's EventsList_Contract, which Save writes (EventsList_Contract.Save),
    /// not the document itself, so the document reads it back here rather than through
    /// AbstractDocument.Open.
    /// </summary>
    public partial class EventsDocument
    {
        public override IDocument Open(string path)
        {
            try
            {
                // The quotas allow a depth of 1024, arrays of 4194304 items and strings of
                // 10485760 characters; a file beyond them throws and ends in the catch.
                using (Stream input = Paths.GetStream(path, FileMode.Open))
                using (XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(input, new XmlDictionaryReaderQuotas
                {
                    MaxDepth = 1024,
                    MaxArrayLength = 4194304,
                    MaxStringContentLength = 10485760
                }))
                {
                    EventsDocument doc = new EventsDocument();
                    doc.eventsList = (EventsList_Contract)new DataContractSerializer(typeof(EventsList_Contract)).ReadObject(reader);
                    doc.eventsList.Document = doc;
                    doc.Editor = Editor;
                    doc.Path = path;
                    doc.HasFile = true;
                    return doc;
                }
            }
            catch (Exception e)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error,
                    new MessageData(StringTable.Error_Open_Document + ": '" + e.Message + "'", Name));
                return null;
            }
        }
    }
}
