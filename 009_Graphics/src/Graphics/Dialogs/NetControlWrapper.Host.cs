using System.Windows;

namespace Graphics.Dialogs
{
    /// <summary>
    /// The wrapper of a Windows Forms net control (GNetControl's component when the control is not a WPF
    /// element): its constructor with the control, declared nowhere in the first commit and written from
    /// its caller. The control is hosted in wfHost; the object's name stands in the (hidden) text block;
    /// the host follows the wrapper's size (UserControl_SizeChanged, which the view does not hook).
    /// </summary>
    public partial class NetControlWrapper
    {
        public NetControlWrapper(System.Windows.Forms.Control control, string name)
            : this()
        {
            FormsControl = control;
            wfHost.Child = control;
            oTextBlock.Text = name;
            oTextBlock.Visibility = Visibility.Collapsed;
            Image.Visibility = Visibility.Collapsed;
            ControlEnabled = control != null && control.Enabled;
            SizeChanged += UserControl_SizeChanged;
        }
    }
}
