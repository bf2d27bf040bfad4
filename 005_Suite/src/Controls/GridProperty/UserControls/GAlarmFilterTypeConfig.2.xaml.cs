/*
 * Exposes one GAlarmFilterType value as a WPF dependency property on a user control so it can be
 * bound and styled, while the constructor only loads the layout defined in markup.
 */
using System.Windows;
using System.Windows.Controls;
using Graphics.Objects.Properties;
using WPFHelpers.ObjectConverter;
using Graphics.Objects;
using Graphics.Objects.Helpers;
using FunctionLibrary;
using ConfigSuite.Internationalization;
using Graphics.Editor;
using WPFHelpers.Helpers;
using Graphics;
using Graphics.Enums.Screen;
using Graphics.Enums.ScriptAdapter;
using Graphics.Helpers;

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaction logic for GAlarmFilterTypeConfig.xaml
    /// </summary>
    public partial class GAlarmFilterTypeConfig : UserControl
    {
        /// <summary>
        /// Registered with empty metadata, so there is no change callback or coercion; nothing in
        /// this class reacts when the value changes, and bindings that write through
        /// FilterTypeProperty skip the setter below.
        /// </summary>
        public static readonly DependencyProperty FilterTypeProperty = DependencyProperty.Register(nameof(FilterType), typeof(GAlarmFilterType), typeof(GAlarmFilterTypeConfig), new PropertyMetadata());
        public GAlarmFilterType FilterType
        {
            get { return (GAlarmFilterType)GetValue(FilterTypeProperty); }
            set
            {
                SetValue(FilterTypeProperty, value);
            }
        }


        public GAlarmFilterTypeConfig()
        {
            InitializeComponent();
        }
    }
}
