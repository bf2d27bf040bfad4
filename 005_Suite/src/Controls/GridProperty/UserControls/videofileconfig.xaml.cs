/*
 * User control that exposes a GVideoFileConfig as a bindable dependency property and hands both of
 * its button clicks to the IPropertyContainer held in the clicked element's Tag.
 */
using Editors;
using Graphics.Objects.Properties;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace Suite.Controls.GridProperty.UserControls
{
    public partial class VideoFileConfig : UserControl
    {
        public static readonly DependencyProperty VideoFileConfigurationProperty =
            DependencyProperty.Register("VideoFileConfiguration", typeof(GVideoFileConfig), 
                typeof(VideoFileConfig), new PropertyMetadata());

        public VideoFileConfig()
        {
            InitializeComponent();
        }

        public GVideoFileConfig VideoFileConfiguration
        {
            get { return (GVideoFileConfig)GetValue(VideoFileConfigurationProperty); }
            set { SetValue(VideoFileConfigurationProperty, value); }
        }

        private void btClickBrowse_Click(object sender, RoutedEventArgs e)
        {
            // The sender must be a FrameworkElement; if its Tag is not an IPropertyContainer,
            // nothing happens, and the loop body returns after one call, so Config runs at most
            // once.
            IPropertyContainer propContainer = (sender as FrameworkElement).Tag as IPropertyContainer;

            while (propContainer != null)
            {
                propContainer.Config(sender, e);
                return;
            }
        }

        private void Remove(object sender, RoutedEventArgs e)
        {
            IPropertyContainer propContainer = (sender as FrameworkElement).Tag as IPropertyContainer;

            while (propContainer != null)
            {
                // Works like the browse handler, except that Config receives null instead of the
                // clicked element as its sender argument.
                propContainer.Config(null, e);
                return;
            }
        }
    }
}
