using AvalonDock;
using ConfigSuite.AttributeHelper;

namespace HistoryEditor.Objects.Properties
{
    /// <summary>
    /// What the property grid shows of a history document (HistoryView.getPropertyForDoc): its name,
    /// path and editor.
    /// </summary>
    [AttributeDisplayName("DisplayName_HistoryDocument")]
    public class HistoryDocProperty : GenericDocProperty
    {
        public HistoryDocProperty(HistoryDocument doc) : base(doc)
        {
        }
    }
}
