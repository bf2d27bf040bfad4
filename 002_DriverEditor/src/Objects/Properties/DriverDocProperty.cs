/*
 * Wraps a DriverDocument in the shared GenericDocProperty base and adds only the display-name
 * attribute.
 */
using AvalonDock;
using ConfigSuite.AttributeHelper;
using Editors;

namespace DriverEditor.Objects.Properties
{
    [AttributeDisplayName("DisplayName_DriverDocument")]
    public class DriverDocProperty : GenericDocProperty
    {
        public DriverDocProperty(DriverDocument doc) : base(doc)
        {
        }
    }
}
