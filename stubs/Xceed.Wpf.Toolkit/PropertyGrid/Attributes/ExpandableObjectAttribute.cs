// Stand-in for the Extended WPF Toolkit's ExpandableObjectAttribute: marks a property whose value the
// PropertyGrid shows as a sub-list of its own properties. WPFToolkit.Extended's
// Microsoft.Windows.Controls.PropertyGrid.Attributes.ExpandableObjectAttribute derives from it.
using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ExpandableObjectAttribute : Attribute
    {
    }
}
