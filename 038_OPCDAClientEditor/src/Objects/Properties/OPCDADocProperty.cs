using AvalonDock;
using ConfigSuite.AttributeHelper;

namespace OPCDAClientEditor.Objects.Properties
{
    /// <summary>
    /// The property grid's object of an OPC DA client document (OPCDAView.getPropertyForDoc): the
    /// generic document properties, as the other client documents show.
    /// </summary>
    [AttributeDisplayName("DisplayName_OPCDADocument")]
    public class OPCDADocProperty : GenericDocProperty
    {
        public OPCDADocProperty(OPCDADocument doc) : base(doc)
        {
        }
    }
}
