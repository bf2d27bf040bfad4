using System.Linq;
using DriverEditor;

namespace DriverEngine
{
    /// <summary>
    /// DriverDocument.LoadProperties, as the engine calls it (LoadDocumentAsync): the document's properties read
    /// again from its saved file, its driver's configuration made again from them, and the driver connected.
    /// </summary>
    internal static class DriverDocumentExtensions
    {
        internal static void LoadProperties(this DriverDocument document, DriverEngine engine, bool tryReconnect, bool isAutoReadEnabledChanged)
        {
            DriverDocument saved = new DriverEditor.DriverEditor().CreateDocument(document.Path) as DriverDocument;
            if (saved != null && saved != document)
            {
                foreach (var property in saved.PropsDocument)
                {
                    var current = document.PropsDocument.FirstOrDefault(p => p.Name == property.Name);
                    if (current != null)
                        current.Value = property.Value;
                }
            }
            engine.ReloadConfiguration(document);
            engine.ConnectDriver(document, tryReconnect, isAutoReadEnabledChanged);
        }
    }
}
