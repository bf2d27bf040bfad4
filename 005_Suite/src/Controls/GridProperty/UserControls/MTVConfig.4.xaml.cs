/*
 * Registers, once per type in a static constructor, the WPF dependency property through which this
 * user control exposes a GMultiTagViewer configuration for binding.
 */
namespace Suite.Controls.GridProperty.UserControls
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using Graphics.Objects.Properties;
    using Graphics.Objects.Properties.BrushControl;
    using WPFHelpers.Controls;
    using WPFHelpers.InterfacesWpf;

    /// <summary>
    /// Interaction logic for MTVConfig.xaml
    /// </summary>
    public partial class MTVConfig : UserControl, INotifyPropertyChanged, IPGUserControl
    {
        static MTVConfig()
        {
            // The empty PropertyMetadata leaves the default value null and adds no change
            // callback.
            MTVConfigurationProperty = DependencyProperty.Register(
             "MTVConfiguration", typeof(GMultiTagViewer), typeof(MTVConfig), new PropertyMetadata());
        }
    }
}
