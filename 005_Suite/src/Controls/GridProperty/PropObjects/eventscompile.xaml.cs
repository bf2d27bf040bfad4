/*
 * Window that loads its XAML content, then sets its icon through a shared helper.
 */
using System.Windows;

namespace Suite.Controls.GridProperty.PropObjects
{
    public partial class EventsCompile : Window
    {
        public EventsCompile()
        {
            InitializeComponent();

            WPFHelpers.ConfigurationHelper.SetWindowImage(this, "Suite");
        }
    }
}
