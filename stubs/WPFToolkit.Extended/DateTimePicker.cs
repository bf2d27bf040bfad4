// Stand-in for the older Extended WPF Toolkit's Microsoft.Windows.Controls.DateTimePicker (XAML
// clr-namespace:Microsoft.Windows.Controls;assembly=WPFToolkit.Extended): the Xceed.Wpf.Toolkit stand-in's
// DateTimePicker under its older name.
namespace Microsoft.Windows.Controls
{
    public class DateTimePicker : Xceed.Wpf.Toolkit.DateTimePicker
    {
    }
}
