/*
 * WPF code-behind exposing a bindable GAlarmFilterType value, stored as a dependency property so
 * XAML bindings and styles can set it.
 */
using Graphics.Objects.Properties;
using System.Windows;

namespace Suite.Controls.GridProperty.UserControls
{
    public partial class GAlarmFilterTypeConfig
    {
        /// <summary>
        /// Registered with empty metadata, so no change callback runs when the value changes.
        /// </summary>
        public static readonly DependencyProperty FilterTypeProperty = DependencyProperty.Register(
            nameof(FilterType),
            typeof(GAlarmFilterType),
            typeof(GAlarmFilterTypeConfig),
            new PropertyMetadata()
        );

        public GAlarmFilterTypeConfig() => InitializeComponent();

        public GAlarmFilterType FilterType
        {
            get => (GAlarmFilterType)GetValue(FilterTypeProperty);
            set => SetValue(FilterTypeProperty, value);
        }
    }
}
