using System.Windows.Controls;

namespace Graphics.Objects
{
    /// <summary>
    /// Interaction logic for GContentControl.xaml
    /// </summary>
    public partial class GContentControl : UserControl
    {
        public GContentControl()
        {
            // Loads the paired XAML layout; without it the control shows nothing.
            this.InitializeComponent();
        }
    }
}
