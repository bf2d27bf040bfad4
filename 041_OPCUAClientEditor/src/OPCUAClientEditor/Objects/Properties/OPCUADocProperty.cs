using AvalonDock;
using ConfigSuite.AttributeHelper;

namespace OPCUAClientEditor.Objects.Properties
{
    /// <summary>
    /// The property grid's object of an OPC UA client document (OPCUAView.getPropertyForDoc): the
    /// generic document properties, as the other client documents show.
    /// </summary>
    [AttributeDisplayName("DisplayName_OPCUADocument")]
    public class OPCUADocProperty : GenericDocProperty
    {
        public OPCUADocProperty(OPCUADocument doc) : base(doc)
        {
        }
    }
}
