using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Windows.Controls;
using System.Windows;
using System.Diagnostics;

namespace Graphics.Resources
{
    public class ComboBoxStyle : UserControl, System.Windows.Markup.IComponentConnector
    {
        bool _contentLoaded;

        public ComboBoxStyle()
        {
            InitializeComponent();
        }
        public Style GetComboBoxStyle()
        {
            return FindResource("ComboBoxStyle") as Style;
        }
        public ControlTemplate GetComboBoxTemplate()
        {
            return FindResource("CustomComboBoxControlTemplate") as ControlTemplate;
        }
        [DebuggerNonUserCode()]
        [GeneratedCode("PresentationBuildTasks", "10.0.9.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Graphics;V4.1.5.0;component/resources/comboboxstyle.xaml", System.UriKind.Relative);

            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        [DebuggerNonUserCode()]
        [GeneratedCode("PresentationBuildTasks", "10.0.9.0"), EditorBrowsable(EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            _contentLoaded = true;
        }
    }
}
