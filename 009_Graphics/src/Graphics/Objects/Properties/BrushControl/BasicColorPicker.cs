using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Graphics.Objects.Properties.BrushControl
{
    /// <summary>
    /// The palette of a ColorPicker: the named WPF brushes (Colors, the static properties of
    /// Brushes, in their declared order) as a list the user picks from. SelectedColorIndex is the
    /// position in Colors of the highlighted entry (-1: none); the ColorPicker finds it by
    /// comparing the colours' string forms. Picking an entry raises SelectedItemChanged with its
    /// brush; setting SelectedColorIndex from code does not. DisplayType says how an entry looks
    /// (DisplayTemplateSelector reads it from the nearest enclosing picker).
    /// </summary>
    public class BasicColorPicker : UserControl, INotifyPropertyChanged
    {
        /// <summary>How each palette entry is shown.</summary>
        public enum DisplayTypes
        {
            OnlyText,
            ColorAndText,
            OnlyColor
        }

        public static readonly DependencyProperty DisplayTypeProperty = DependencyProperty.Register(
            "DisplayType", typeof(DisplayTypes), typeof(BasicColorPicker),
            new PropertyMetadata(DisplayTypes.OnlyColor, OnDisplayTypeChanged));

        private static readonly PropertyInfo[] namedBrushes = typeof(Brushes).GetProperties(BindingFlags.Public | BindingFlags.Static);

        private readonly ListBox list;
        private bool settingFromCode;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised with the brush of the entry the user picked.</summary>
        public event SelectedItemChanged SelectedItemChanged;

        public BasicColorPicker()
        {
            var selector = new DisplayTemplateSelector
            {
                OnlyText = TextTemplate(),
                OnlyColor = SwatchTemplate(false),
                ColorAndText = SwatchTemplate(true)
            };
            list = new ListBox
            {
                ItemsSource = namedBrushes,
                ItemTemplateSelector = selector,
                MaxHeight = 90
            };
            ScrollViewer.SetHorizontalScrollBarVisibility(list, ScrollBarVisibility.Disabled);
            list.ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            list.SelectionChanged += List_SelectionChanged;
            Content = list;
        }

        public DisplayTypes DisplayType
        {
            get => (DisplayTypes)GetValue(DisplayTypeProperty);
            set => SetValue(DisplayTypeProperty, value);
        }

        /// <summary>The palette: the static brush properties of Brushes (read with GetValue(x, null)).</summary>
        public PropertyInfo[] Colors => namedBrushes;

        /// <summary>The highlighted entry's position in Colors, -1 when none.</summary>
        public int SelectedColorIndex
        {
            get => list.SelectedIndex;
            set
            {
                if (list.SelectedIndex == value)
                    return;
                settingFromCode = true;
                try
                {
                    list.SelectedIndex = value;
                    if (value >= 0)
                        list.ScrollIntoView(list.SelectedItem);
                }
                finally
                {
                    settingFromCode = false;
                }
            }
        }

        /// <summary>The brush of the highlighted entry, null when none is.</summary>
        public Brush BasicSelectedColor =>
            list.SelectedItem is PropertyInfo named ? (Brush)named.GetValue(null, null) : null;

        public void SetChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Leaves no entry highlighted (without raising SelectedItemChanged).</summary>
        public void CleanControl()
        {
            SelectedColorIndex = -1;
        }

        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetChanged(nameof(SelectedColorIndex));
            SetChanged(nameof(BasicSelectedColor));
            if (!settingFromCode && BasicSelectedColor is Brush picked)
                SelectedItemChanged?.Invoke(picked);
        }

        private static void OnDisplayTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The selector is asked again for every entry.
            var picker = (BasicColorPicker)d;
            var selector = picker.list.ItemTemplateSelector;
            picker.list.ItemTemplateSelector = null;
            picker.list.ItemTemplateSelector = selector;
        }

        private static DataTemplate TextTemplate()
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(PropertyInfo.Name)));
            return new DataTemplate { VisualTree = text };
        }

        private static DataTemplate SwatchTemplate(bool withText)
        {
            var swatch = new FrameworkElementFactory(typeof(Rectangle));
            swatch.SetValue(FrameworkElement.WidthProperty, 14.0);
            swatch.SetValue(FrameworkElement.HeightProperty, 14.0);
            swatch.SetValue(Shape.StrokeProperty, Brushes.Gray);
            swatch.SetValue(Shape.StrokeThicknessProperty, 1.0);
            swatch.SetBinding(Shape.FillProperty, new Binding { Converter = NamedBrushConverter.Instance });
            swatch.SetBinding(FrameworkElement.ToolTipProperty, new Binding(nameof(PropertyInfo.Name)));
            if (!withText)
                return new DataTemplate { VisualTree = swatch };

            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.AppendChild(swatch);
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 0, 0, 0));
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(PropertyInfo.Name)));
            panel.AppendChild(text);
            return new DataTemplate { VisualTree = panel };
        }

        /// <summary>A palette entry (a static property of Brushes) to its brush.</summary>
        private sealed class NamedBrushConverter : IValueConverter
        {
            public static readonly NamedBrushConverter Instance = new NamedBrushConverter();

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
                (value as PropertyInfo)?.GetValue(null, null);

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
                throw new NotSupportedException();
        }
    }
}
