using System;
using System.Windows;

namespace WPFHelpers.InterfacesWpf
{
    /// <summary>
    /// A configuration control of the property grid that can bring a tag it uses into view:
    /// FocusTag selects the entry that uses the tag (aux) and returns the element to focus, or null.
    /// </summary>
    public interface IPGUserControl
    {
        FrameworkElement FocusTag(Guid id, string aux);
    }
}
