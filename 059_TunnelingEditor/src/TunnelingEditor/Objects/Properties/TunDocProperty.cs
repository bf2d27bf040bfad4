/*
 * Property object for a TunDocument, passed to GenericDocProperty under a localized display-name
 * attribute.
 */
using AvalonDock;
using ConfigSuite.AttributeHelper;
using Editors;

namespace TunnelingEditor.Objects.Properties
{
    [AttributeDisplayName("DisplayName_TunDocument")]
    public class TunDocProperty : GenericDocProperty
    {
        public TunDocProperty(TunDocument doc) : base(doc)
        {
        }
    }
}
