// Stands in for DynamicDataDisplay (the vendor's fork): the menu of the plot area; the program gives the
// plotter its own (a subclass) through ChartPlotter.DefaultContextMenu.
using System.Windows.Controls;

namespace Microsoft.Research.DynamicDataDisplay.Navigation
{
    public class DefaultContextMenu : ContextMenu
    {
    }
}
