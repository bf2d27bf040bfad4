/*
 * Window code-behind whose constructor builds the XAML-defined content first, then passes the
 * window and the key "Suite" to a configuration helper for its image.
 */
using System.Windows;
using System.Windows.Controls;
using Editors.EventsEditor;
using Kernel.Draw;

namespace Suite.Controls.GridProperty.PropObjects
{
    /// <summary>
    /// Interaktionslogik für EventsCompile.xaml
    /// </summary>
    public partial class EventsCompile : Window
    {
        public EventsCompile()
        {
            this.InitializeComponent();
            WPFHelpers.ConfigurationHelper.SetWindowImage(this, "Suite");
        }
    }
}
