// Stand-in for the older Extended WPF Toolkit's
// Microsoft.Windows.Controls.PropertyGrid.Attributes.ExpandableObjectAttribute: the Xceed.Wpf.Toolkit
// stand-in's attribute under its older name, so the PropertyGrid opens properties marked with either.
namespace Microsoft.Windows.Controls.PropertyGrid.Attributes
{
    public class ExpandableObjectAttribute : Xceed.Wpf.Toolkit.PropertyGrid.Attributes.ExpandableObjectAttribute
    {
    }
}
