/*
 * A WPF user control that exposes a GBitmapConfig through a dependency property and routes its
 * button events to whatever object the clicked element carries in its Tag. Remove and
 * setRightToggle forward the event to an IPropertyContainer's Config, while OpenSourceFile passes
 * a GBrowser's SourceFile to the image editor. Each handler does nothing when the Tag is not of
 * the expected type.
 */
using Editors;
using System.Windows;
using Graphics;
using Graphics.Objects.Properties;
using System.Windows.Controls;
using Microsoft.Win32;
using ImageViewing;

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaction logic for BitmapConfig.xaml
    /// </summary>
    public partial class BitmapConfig : UserControl
    {
        /// <summary>
        /// Plain PropertyMetadata gives a null default and no change callback.
        /// </summary>
        public static readonly DependencyProperty
            BitmapConfigurationProperty = DependencyProperty.Register(
                "BitmapConfiguration",
                typeof(GBitmapConfig),
                typeof(BitmapConfig),
                new PropertyMetadata());

        public GBitmapConfig BitmapConfiguration
        {
            get { return (GBitmapConfig)GetValue(BitmapConfigurationProperty); }
            set { SetValue(BitmapConfigurationProperty, value); }
        }

        public BitmapConfig()
        {
            InitializeComponent();
        }

        private void Remove(object sender, RoutedEventArgs e)
        {
            var host = ((FrameworkElement)sender).Tag as IPropertyContainer;
            // Passing null as the sender sets this call apart from setRightToggle, which passes
            // the real sender.
            host?.Config(null, e);
        }

        void setRightToggle(object sender, RoutedEventArgs e)
        {
            var host = ((FrameworkElement)sender).Tag as IPropertyContainer;
            if (host == null) return;
            // Hidden is set before Config runs, so Config already sees the brush with ShowDynamic
            // hidden.
            if (host is GPropBrush) (host as GPropBrush).ShowDynamic = System.Windows.Visibility.Hidden;
            host.Config(sender, e);
        }

        void OpenSourceFile(object sender, RoutedEventArgs e)
        {
            var host = ((FrameworkElement)sender).Tag as GBrowser;
            if (host == null) return;
            ImageEditorLauncher.OpenImage(host.SourceFile);
        }
    }
}
