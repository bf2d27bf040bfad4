using AvalonDock;
using ConfigSuite.AttributeHelper;

namespace DatabaseEditor.Objects.Properties
{
    /// <summary>
    /// The property-grid container of a database document (DBView.getPropertyForDoc).
    /// </summary>
    [AttributeDisplayName("DisplayName_DBDocument")]
    public class DatabaseDocProperty : GenericDocProperty
    {
        public DatabaseDocProperty(DBDocument doc) : base(doc)
        {
        }
    }
}
