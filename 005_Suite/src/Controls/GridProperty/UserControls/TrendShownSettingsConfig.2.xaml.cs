/*
 * User control exposing one dependency property, TrendShownSettings, holding a GTrendShownSettings
 * object so that XAML can bind to it and the control's markup can read it.
 */
using System.Windows.Controls;
using System.Windows;

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaktionslogik für TrendShownSettingsConfig.xaml
    /// </summary>
    public partial class TrendShownSettingsConfig : UserControl
    {
        public TrendShownSettingsConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered with empty metadata, so the default value is null and no change callback
        /// runs.
        /// </summary>
        public static readonly DependencyProperty TrendShownSettingsProperty =
            DependencyProperty.Register("TrendShownSettings", typeof(Graphics.Objects.Properties.GTrendShownSettings), typeof(TrendShownSettingsConfig),
          new PropertyMetadata());

        public Graphics.Objects.Properties.GTrendShownSettings TrendShownSettings
        {
            get { return (Graphics.Objects.Properties.GTrendShownSettings)GetValue(TrendShownSettingsProperty); }
            set { SetValue(TrendShownSettingsProperty, value); }
        }
    }
}
