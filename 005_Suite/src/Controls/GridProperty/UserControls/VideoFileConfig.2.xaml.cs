/*
 * User control that holds a GVideoFileConfig in a bindable dependency property and forwards two
 * button clicks to the property container stored in the clicked element's Tag.
 */
using System.Windows;
using System.Windows.Controls;

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaktionslogik für VideoFileConfig.xaml
    /// </summary>
    public partial class VideoFileConfig : UserControl
    {
        public VideoFileConfig()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty VideoFileConfigurationProperty =
            DependencyProperty.Register("VideoFileConfiguration", typeof(Graphics.Objects.Properties.GVideoFileConfig), typeof(VideoFileConfig),
          new PropertyMetadata());

        public Graphics.Objects.Properties.GVideoFileConfig VideoFileConfiguration
        {
            get { return (Graphics.Objects.Properties.GVideoFileConfig)GetValue(VideoFileConfigurationProperty); }
            set { SetValue(VideoFileConfigurationProperty, value); }
        }

        private void Config_Click(object sender, RoutedEventArgs e)
        {
            // The cast throws if the sender is not a FrameworkElement; a Tag of any other type
            // yields null, and the call is skipped.
            var propertyContainer = ((FrameworkElement)sender).Tag as Editors.IPropertyContainer;
            propertyContainer?.Config(sender, e);
        }

        private void ConfigSrcFile_Click(object sender, RoutedEventArgs e)
        {
            var propertyContainer = ((FrameworkElement)sender).Tag as Editors.IPropertyContainer;
            // Passes null instead of the sender, the only difference from Config_Click, so the
            // container gets no source element for this click.
            propertyContainer?.Config(null, e);
        }
    }
}
