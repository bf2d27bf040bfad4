/*
 * Gives an OPCHDADocument the shared GenericDocProperty behaviour, adding nothing but a
 * display-name key taken from the attribute.
 */
using AvalonDock;
using ConfigSuite;
using ConfigSuite.AttributeHelper;

namespace OPCDAClientEditor.Objects.Properties
{
    #region OPCHDADOCPROPERTY
    [AttributeDisplayName("DisplayName_OPCHDADocument")]
    public class OPCHDADocProperty : GenericDocProperty
    {
        public OPCHDADocProperty(OPCHDAClientEditor.OPCHDADocument doc) : base(doc)
        {
        }
    }
    #endregion
}
