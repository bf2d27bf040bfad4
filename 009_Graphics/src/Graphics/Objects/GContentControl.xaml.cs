/*
 * A WPF user control whose visuals are defined in its paired XAML markup.
 */
namespace Graphics.Objects {

    /// <summary>
    /// GContentControl
    /// </summary>
    public partial class GContentControl : System.Windows.Controls.UserControl {

        public GContentControl() {
            // Loads the XAML content; named child elements stay null until this runs.
            InitializeComponent();
        }
    }
}
