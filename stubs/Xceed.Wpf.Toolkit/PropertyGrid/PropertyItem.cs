// Stand-in for the Extended WPF Toolkit's PropertyItem: one property of the object a PropertyGrid shows,
// read and written through its PropertyDescriptor, with the editor that fits its type.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    public class PropertyItem : CustomPropertyItem
    {
        private readonly Grid layout;
        private readonly StackPanel children;
        private bool loading;

        internal PropertyItem(object instance, PropertyDescriptor descriptor, PropertyItem parent, FrameworkElement parentElement, int level)
        {
            Instance = instance;
            PropertyDescriptor = descriptor;
            ParentItem = parent;
            ParentElement = parentElement;
            ParentInstance = parent != null ? parent.Instance : instance;
            DisplayName = descriptor.DisplayName;
            Description = descriptor.Description;
            Category = string.IsNullOrEmpty(descriptor.Category) ? "Misc" : descriptor.Category;
            IsReadOnly = descriptor.IsReadOnly;
            IsExpandable = descriptor.Attributes.OfType<ExpandableObjectAttribute>().Any();
            Focusable = false;

            loading = true;
            Value = descriptor.GetValue(instance);
            loading = false;

            layout = new Grid();
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            FrameworkElement name = BuildName(level);
            layout.Children.Add(name);
            FrameworkElement editor = BuildEditor();
            Grid.SetColumn(editor, 1);
            layout.Children.Add(editor);

            children = new StackPanel { Visibility = Visibility.Collapsed };
            Grid.SetRow(children, 1);
            Grid.SetColumnSpan(children, 2);
            layout.Children.Add(children);
            AddVisualChild(layout);
            AddLogicalChild(layout);
        }

        /// <summary>The object that owns the property.</summary>
        public object Instance { get; }

        /// <summary>The object of the row above this one: the owner of the expanded property, or for a
        /// top-level row the shown object itself.</summary>
        public object ParentInstance { get; }

        public PropertyDescriptor PropertyDescriptor { get; }

        public string Category { get; }

        public bool IsReadOnly { get; }

        public bool IsExpandable { get; }

        internal PropertyItem ParentItem { get; }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => layout;

        protected override Size MeasureOverride(Size constraint)
        {
            layout.Measure(constraint);
            return layout.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            layout.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override void OnValueChanged(object oldValue, object newValue)
        {
            if (loading || IsReadOnly)
                return;
            PropertyDescriptor.SetValue(Instance, newValue);
            // The owner may adjust what was written; the row shows what the property holds now.
            loading = true;
            Value = PropertyDescriptor.GetValue(Instance);
            loading = false;
            if (IsExpanded)
                LoadChildren();
        }

        private FrameworkElement BuildName(int level)
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(level * 12, 0, 0, 0) };
            if (IsExpandable)
            {
                ToggleButton expand = new ToggleButton { Content = "+", Width = 16, Focusable = false };
                expand.Checked += (s, e) => { expand.Content = "-"; IsExpanded = true; LoadChildren(); children.Visibility = Visibility.Visible; };
                expand.Unchecked += (s, e) => { expand.Content = "+"; IsExpanded = false; children.Visibility = Visibility.Collapsed; };
                panel.Children.Add(expand);
            }
            panel.Children.Add(new TextBlock { Text = DisplayName, Margin = new Thickness(2, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center });
            return panel;
        }

        private FrameworkElement BuildEditor()
        {
            Type type = PropertyDescriptor.PropertyType;
            PropertyItem top = this;
            while (top.ParentItem != null)
                top = top.ParentItem;
            EditorTemplateDefinition definition = (top.ParentElement as PropertyGrid)?.EditorDefinitions.FirstOrDefault(d => d.Matches(PropertyDescriptor));
            if (definition != null && definition.EditingTemplate != null)
            {
                FrameworkElement custom = (FrameworkElement)definition.EditingTemplate.LoadContent();
                custom.DataContext = this;
                return custom;
            }
            Binding binding = new Binding("Value") { Source = this, Mode = IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay };
            if (IsExpandable || IsReadOnly)
            {
                TextBlock text = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
                text.SetBinding(TextBlock.TextProperty, binding);
                return text;
            }
            if (type == typeof(bool) || type == typeof(bool?))
            {
                CheckBox check = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
                check.SetBinding(ToggleButton.IsCheckedProperty, binding);
                return check;
            }
            if (type.IsEnum)
            {
                ComboBox combo = new ComboBox { ItemsSource = Enum.GetValues(type) };
                combo.SetBinding(Selector.SelectedItemProperty, binding);
                return combo;
            }
            // Every other property type gets a plain TextBox that converts through the property's
            // TypeConverter and writes when focus leaves. The Extended WPF Toolkit's PropertyGrid
            // gives numeric, DateTime and other known types their own up-down or picker editors.
            TextBox box = new TextBox();
            binding.Converter = new DescriptorConverter(PropertyDescriptor);
            binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            box.SetBinding(TextBox.TextProperty, binding);
            return box;
        }

        private void LoadChildren()
        {
            var items = Properties.Editable;
            items.Clear();
            children.Children.Clear();
            object value = Value;
            if (value == null)
                return;
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(value).Cast<PropertyDescriptor>().Where(p => p.IsBrowsable))
            {
                PropertyItem child = new PropertyItem(value, descriptor, this, this, 1);
                items.Add(child);
                children.Children.Add(child);
            }
        }

        /// <summary>Text to value and back through the property's own TypeConverter.</summary>
        private sealed class DescriptorConverter : IValueConverter
        {
            private readonly PropertyDescriptor descriptor;

            public DescriptorConverter(PropertyDescriptor descriptor)
            {
                this.descriptor = descriptor;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                    return string.Empty;
                TypeConverter converter = descriptor.Converter;
                return converter != null && converter.CanConvertTo(typeof(string))
                    ? converter.ConvertToString(null, culture, value)
                    : value.ToString();
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                string text = value as string;
                if (descriptor.PropertyType == typeof(string) || descriptor.PropertyType == typeof(object))
                    return text;
                TypeConverter converter = descriptor.Converter;
                try
                {
                    return converter.ConvertFromString(null, culture, text);
                }
                catch (Exception)
                {
                    // Text that does not convert leaves the property as it is.
                    return DependencyProperty.UnsetValue;
                }
            }
        }
    }
}
