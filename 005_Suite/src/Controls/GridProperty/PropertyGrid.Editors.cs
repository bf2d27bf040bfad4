using System;
using System.Windows;
using System.Windows.Data;
using Editors.PropertyObjects;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Suite.Controls.GridProperty.UserControls;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace Suite.Controls.GridProperty
{
    /// <summary>
    /// The grid's editors for the properties of graphic objects (the view's editor templates, written as code
    /// since the grid has no XAML): each configuration control edits the properties of its type, its
    /// configuration bound to the row's value, and its DataContext is the row (PropertyItem), as the controls
    /// read it.
    /// </summary>
    public partial class PropertyGrid
    {
        private void AddEditorDefinitions()
        {
            AddEditor(typeof(GAlarmTagEdit), typeof(AlarmTagConfig), AlarmTagConfig.TagsConfigurationProperty);
            AddEditor(typeof(PropPensConfig), typeof(TrendReportConfig), TrendReportConfig.TrendConfigurationProperty);
            AddEditor(typeof(TagsGroupEditor.AlarmNotification), typeof(AlarmNotificationConfig), AlarmNotificationConfig.AlarmNotificationProperty);
            AddEditor(typeof(GDashboardTagsDocuments), typeof(DashboardTagsDocuments), DashboardTagsDocuments.ConfigurationProperty);
            AddEditor(typeof(GHotKeys), typeof(HotKeysConfig), HotKeysConfig.HotKeyConfigurationProperty);
            AddEditor(typeof(GMenuConfig), typeof(MenuConfig), MenuConfig.ConfigurationProperty);
            AddEditor(typeof(GScreenTagsPicker), typeof(ScreenTagsPicker), ScreenTagsPicker.STPConfigProperty);
            AddEditor(typeof(GSetTags), typeof(SetTags), SetTags.TagsConfigurationProperty);
            AddEditor(typeof(GTabConfig), typeof(TabConfig), TabConfig.TabConfigurationProperty);
            AddEditor(typeof(GTrendDefinitions), typeof(TrendConfig), TrendConfig.TrendConfigurationProperty);
            AddEditor(typeof(GVideoFileConfig), typeof(VideoFileConfig), VideoFileConfig.VideoFileConfigurationProperty);
            AddEditor(typeof(GAlarmFilterType), typeof(GAlarmFilterTypeConfig), GAlarmFilterTypeConfig.FilterTypeProperty);
            AddEditor(typeof(GBitmapConfig), typeof(BitmapConfig), BitmapConfig.BitmapConfigurationProperty);
            AddEditor(typeof(PropDataGridConfig), typeof(DataGridConfig), DataGridConfig.HotKeyConfigurationProperty);
            AddEditor(typeof(GTrendShownSettings), typeof(TrendShownSettingsConfig), TrendShownSettingsConfig.TrendShownSettingsProperty);
        }

        private void AddEditor(Type valueType, Type controlType, DependencyProperty configuration)
        {
            FrameworkElementFactory factory = new FrameworkElementFactory(controlType);
            factory.SetBinding(configuration, new Binding("Value") { Mode = BindingMode.OneWay });
            EditorTemplateDefinition definition = new EditorTemplateDefinition { EditingTemplate = new DataTemplate { VisualTree = factory } };
            definition.TargetProperties.Add(valueType);
            ToolkitGrid.EditorDefinitions.Add(definition);
        }
    }
}
