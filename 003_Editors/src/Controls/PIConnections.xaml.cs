using System.Windows;

namespace Editors.Controls
{
    /// <summary>
    /// Interaction logic for PIConnections.xaml
    /// </summary>
    public partial class PIConnections : Window
    {
        /// <summary>
        /// Window with no content of its own; only builds its XAML.
        /// </summary>
        public PIConnections()
        {
            this.InitializeComponent();
        }
    }
}
