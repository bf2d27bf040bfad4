using System.Windows;

namespace Editors.Controls
{
    /// <summary>
    /// Interaction logic for PISearchPoints.xaml
    /// </summary>
    public partial class PISearchPoints : Window
    {
        /// <summary>Initializes a new instance of the <see cref="T:Editors.Controls.PISearchPoints" /> class.</summary>
        public PISearchPoints()
        {
            // Loads the empty XAML window; there is no search logic or state to set up.
            this.InitializeComponent();
        }
    }
}
