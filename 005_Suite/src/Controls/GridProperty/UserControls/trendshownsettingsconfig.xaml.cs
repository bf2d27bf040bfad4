/*
 * User control that exposes a GTrendShownSettings object as a dependency property so XAML can bind
 * the settings being edited; the control keeps no other state of its own.
 */
using Editors;
using Graphics.Objects.Properties;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;

namespace Suite.Controls.GridProperty.UserControls
{
    public partial class TrendShownSettingsConfig : UserControl
    {
        /// <summary>
        /// Registered with default metadata, so the value starts as null and no change callback
        /// runs.
        /// </summary>
        public static readonly DependencyProperty TrendShownSettingsProperty = 
            DependencyProperty.Register(nameof(TrendShownSettings), typeof(GTrendShownSettings), typeof(TrendShownSettingsConfig), new PropertyMetadata());

        public TrendShownSettingsConfig()
        {
            InitializeComponent();
        }

        public GTrendShownSettings TrendShownSettings
        {
            get { return (GTrendShownSettings)GetValue(TrendShownSettingsProperty); }
            set { SetValue(TrendShownSettingsProperty, value); }
        }
    }
}
