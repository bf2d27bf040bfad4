/*
 * Hosts the ComboBox style and template defined in its XAML and hands them out by resource key, so
 * other code can apply them to its own controls.
 */
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Resources
{
    /// <summary>
    /// Lógica interna para ComboBoxStyle.xaml
    /// </summary>
    public partial class ComboBoxStyle : UserControl
    {
        public ComboBoxStyle()
        {
            InitializeComponent();
        }

        public Style GetComboBoxStyle()
        {
            // FindResource looks in this control's resources and then further up to application
            // resources. The as cast yields null if the key holds another type.
            return this.FindResource("ComboBoxStyle") as Style;
        }

        public ControlTemplate GetComboBoxTemplate()
        {
            return this.FindResource("CustomComboBoxControlTemplate") as ControlTemplate;
        }
    }
}
