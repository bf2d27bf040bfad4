using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Editors.Controls;
using Editors.PropertyObjects;
using Graphics;
using Graphics.Objects.Properties.BrushControl;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Suite.Controls.GridProperty.UserControls;
using WPFHelpers;
using WPFHelpers.Controls;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace Suite.Controls.GridProperty
{
    /// <summary>
    /// The grid's editors for the properties of graphic objects (the view's editor templates, written as code
    /// since the grid has no XAML): each configuration control edits the properties of its type, its
    /// configuration bound to the row's value, and its DataContext is the row (PropertyItem), as the controls
    /// read it. The expressions (GExpr: a text box and the button of the expression dialog; GBool: TRUE, FALSE
    /// or an expression; GPropEditTag: a tag picker) and the brushes (a button that opens BrushControlDlg) get
    /// the templates whose elements raise the grid's handlers: a template's elements are built by LoadContent,
    /// which attaches no handler, so the grid takes their routed events (Click, KeyDown, GotFocus) and hands
    /// each to the handler of the element that raised it, the buttons told apart by their Tag.
    /// </summary>
    public partial class PropertyGrid
    {
        private const string EditLogicButton = "EditLogic";
        private const string EditExpressionButton = "EditExpression";
        private const string BrushButton = "Brush";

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
            // GBool and GPropEditTag are expressions too: their templates come before GExpr's.
            AddEditor(typeof(GBool), BoolEditor());
            AddEditor(typeof(GPropEditTag), TagEditor());
            AddEditor(typeof(GExpr), ExpressionEditor(EditLogicButton, "Value.Expression"));
            AddEditor(typeof(GPropBrush), BrushEditor());

            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnEditorClick));
            AddHandler(KeyDownEvent, new KeyEventHandler(OnEditorKeyDown), true);
            AddHandler(GotFocusEvent, new RoutedEventHandler(OnEditorGotFocus));
        }

        private void AddEditor(Type valueType, Type controlType, DependencyProperty configuration)
        {
            FrameworkElementFactory factory = new FrameworkElementFactory(controlType);
            factory.SetBinding(configuration, new Binding("Value") { Mode = BindingMode.OneWay });
            AddEditor(valueType, factory);
        }

        private void AddEditor(Type valueType, FrameworkElementFactory factory)
        {
            DataTemplate template = new DataTemplate { VisualTree = factory };
            // LoadContent builds only a sealed template.
            template.Seal();
            EditorTemplateDefinition definition = new EditorTemplateDefinition { EditingTemplate = template };
            definition.TargetProperties.Add(valueType);
            ToolkitGrid.EditorDefinitions.Add(definition);
        }

        /// <summary>The expression's text (committed when the box loses the focus) and the button of its dialog.</summary>
        private static FrameworkElementFactory ExpressionEditor(string button, string textPath)
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(DockPanel));
            FrameworkElementFactory edit = new FrameworkElementFactory(typeof(Button));
            edit.SetValue(DockPanel.DockProperty, Dock.Right);
            edit.SetValue(FrameworkElement.TagProperty, button);
            edit.SetValue(ContentControl.ContentProperty, "...");
            edit.SetValue(FrameworkElement.WidthProperty, 20d);
            panel.AppendChild(edit);
            FrameworkElementFactory text = new FrameworkElementFactory(typeof(PhiTextBox));
            text.SetBinding(PhiTextBox.ValorProperty, new Binding(textPath));
            text.SetBinding(PhiTextBox.PtbShowPopupProperty, new Binding("Value.ShowAutoComplete") { Mode = BindingMode.OneWay });
            panel.AppendChild(text);
            return panel;
        }

        /// <summary>TRUE, FALSE or an expression (GBool.IndexComboBox 0, 1, 2); the row is the combo box's Tag.</summary>
        private static FrameworkElementFactory BoolEditor()
        {
            FrameworkElementFactory combo = new FrameworkElementFactory(typeof(ComboBox));
            combo.SetBinding(FrameworkElement.TagProperty, new Binding());
            combo.SetBinding(Selector.SelectedIndexProperty, new Binding("Value.IndexComboBox") { Mode = BindingMode.TwoWay });
            foreach (string literal in new[] { "TRUE", "FALSE" })
            {
                FrameworkElementFactory item = new FrameworkElementFactory(typeof(ComboBoxItem));
                item.SetValue(ContentControl.ContentProperty, literal);
                combo.AppendChild(item);
            }
            FrameworkElementFactory expression = new FrameworkElementFactory(typeof(ComboBoxItem));
            expression.AppendChild(ExpressionEditor(EditExpressionButton, "Value.Text"));
            combo.AppendChild(expression);
            return combo;
        }

        /// <summary>The tag the property names, chosen in a tag picker.</summary>
        private static FrameworkElementFactory TagEditor()
        {
            FrameworkElementFactory picker = new FrameworkElementFactory(typeof(TagPicker));
            picker.SetBinding(TagPicker.TagPickerProperty, new Binding("Value.Tag") { Mode = BindingMode.TwoWay });
            return picker;
        }

        /// <summary>A button in the brush's colour that opens the brush dialog.</summary>
        private static FrameworkElementFactory BrushEditor()
        {
            FrameworkElementFactory button = new FrameworkElementFactory(typeof(Button));
            button.SetValue(FrameworkElement.TagProperty, BrushButton);
            button.SetBinding(Control.BackgroundProperty, new Binding("Value.SelectedBrush") { Mode = BindingMode.OneWay });
            return button;
        }

        private void OnEditorClick(object sender, RoutedEventArgs e)
        {
            object button = e.OriginalSource;
            switch ((button as FrameworkElement)?.Tag as string)
            {
                case EditLogicButton:
                    OnEditLogicClicked(button, e);
                    break;
                case EditExpressionButton:
                    OnEditExpressionClick(button, e);
                    break;
                case BrushButton:
                    OnBrushClick(button, e);
                    break;
            }
        }

        // Enter in the expression of a GBool's combo box (the key comes from its drop-down).
        private void OnEditorKeyDown(object sender, KeyEventArgs e)
        {
            ComboBoxItem item = WPFHelper.GetVisualParent<ComboBoxItem>(e.OriginalSource as Visual);
            if (item != null && ItemsControl.ItemsControlFromItemContainer(item) is ComboBox combo && combo.Tag is PropertyItem)
                OnTagAutoCompleteKeyDown(combo, e);
        }

        private void OnEditorGotFocus(object sender, RoutedEventArgs e)
        {
            TagPicker picker = WPFHelper.GetVisualParent<TagPicker>(e.OriginalSource as Visual);
            if (picker != null && picker.DataContext is PropertyItem)
                SyncScreenTagsDictionary(picker, e);
        }

        /// <summary>The brush dialog on a copy of the row's brush; its choice becomes the brush (one undo step).</summary>
        private void OnBrushClick(object sender, RoutedEventArgs e)
        {
            if (!((sender as FrameworkElement)?.DataContext is PropertyItem item) || !(item.Value is GPropBrush brush))
                return;
            BrushControlDlg dialog = new BrushControlDlg(new GPropBrush { SelectedBrush = brush.SelectedBrush }, true, true)
            {
                Owner = Window.GetWindow(this) ?? Application.Current.MainWindow
            };
            if (dialog.ShowDialog() == true)
                brush.SelectedBrush = dialog.SelectedBrush.SelectedBrush;
            e.Handled = true;
        }
    }
}
