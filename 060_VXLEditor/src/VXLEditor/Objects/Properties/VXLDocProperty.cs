/*
 * Property object for a VXLDocument that adds nothing to GenericDocProperty beyond a display name
 * taken from an attribute key.
 */
using System.Windows.Controls;

using ConfigSuite;
using WPFHelpers;
using Editors;
using AvalonDock;

namespace VXLEditor.Objects.Properties
{
    [AttributeHelper.AttributeDisplayName("DisplayName_VXLDocument")]
    public class VXLDocProperty : GenericDocProperty
    {
        public VXLDocProperty(VXLDocument doc) : base(doc) { }
        //Deliberately empty
    }
}
