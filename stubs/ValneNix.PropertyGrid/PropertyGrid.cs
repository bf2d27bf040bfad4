// Stand-in for the ValneNix.PropertyGrid property grid (not served), written from the calls of the rule-based
// system editor (045 Properties/NodeAssertionListPropertyEditorControl, PropertyUtility, ListObjectEditor): a
// grid that lists the properties of its SelectedObject, one PropertyItem each, by name or by category.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ValneNix.PropertyGrid
{
    public enum PropertyGridViewMode
    {
        Categorized,
        Alphabetical
    }

    public class PropertyGrid : ContentControl
    {
        private object selectedObject;
        private PropertyGridViewMode viewMode;

        public object SelectedObject
        {
            get { return selectedObject; }
            set { selectedObject = value; Refresh(); }
        }

        public PropertyGridViewMode ViewMode
        {
            get { return viewMode; }
            set { viewMode = value; Refresh(); }
        }

        /// <summary>The browsable properties of the selected object, sorted by name, or by category then name.</summary>
        private void Refresh()
        {
            StackPanel items = new StackPanel();
            if (selectedObject != null)
            {
                var properties = TypeDescriptor.GetProperties(selectedObject).Cast<PropertyDescriptor>().Where(p => p.IsBrowsable);
                properties = viewMode == PropertyGridViewMode.Alphabetical
                    ? properties.OrderBy(p => p.DisplayName)
                    : properties.OrderBy(p => p.Category).ThenBy(p => p.DisplayName);
                foreach (PropertyDescriptor property in properties)
                    items.Children.Add(new PropertyItem(selectedObject, property));
            }
            Content = new ScrollViewer { Content = items, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }
    }

    /// <summary>One property of the grid's object: its name and its value, read and written through its descriptor.</summary>
    public class PropertyItem : ContentControl
    {
        public static readonly RoutedUICommand ResetValueCommand = new RoutedUICommand("Reset", "ResetValue", typeof(PropertyItem));

        private readonly object instance;
        private readonly PropertyDescriptor descriptor;
        private readonly TextBox editor;

        public PropertyItem(object instance, PropertyDescriptor descriptor)
        {
            this.instance = instance;
            this.descriptor = descriptor;

            Grid row = new Grid();
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.Children.Add(new TextBlock { Text = descriptor.DisplayName, ToolTip = descriptor.Description });
            editor = new TextBox { IsReadOnly = descriptor.IsReadOnly || !descriptor.Converter.CanConvertFrom(typeof(string)) };
            editor.LostFocus += (sender, e) => Commit();
            Grid.SetColumn(editor, 1);
            row.Children.Add(editor);
            Content = row;
            Show();
        }

        public AttributeCollection Attributes => descriptor.Attributes;

        public object Value
        {
            get { return descriptor.GetValue(instance); }
            set
            {
                descriptor.SetValue(instance, value);
                Show();
            }
        }

        private void Show()
        {
            editor.Text = descriptor.Converter.ConvertToString(Value);
        }

        private void Commit()
        {
            if (editor.IsReadOnly)
                return;
            try
            {
                Value = descriptor.Converter.ConvertFromString(editor.Text);
            }
            catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex is ArgumentException)
            {
                Show();
            }
        }
    }

    /// <summary>The editor of a kind of property: the control it creates for a property item.</summary>
    public abstract class GridPropertyEditor
    {
        protected abstract FrameworkElement CreateElement(PropertyItem property);
    }

    /// <summary>
    /// A property edited in the grid as an object of its own: its name and type, the object it
    /// belongs to (Reference) and its value, read from the reference's property of that name when it
    /// has one, else kept here.
    /// </summary>
    public abstract class PropertyBase<T> : INotifyPropertyChanged
    {
        private object value;

        protected PropertyBase(string name, Type type, T reference, bool isReadOnly, object value)
        {
            Name = name;
            Type = type;
            Reference = reference;
            IsReadOnly = isReadOnly;
            this.value = value;
        }

        public string Name { get; }

        public Type Type { get; }

        public T Reference { get; }

        public bool IsReadOnly { get; }

        public object Value
        {
            get
            {
                var property = Reference?.GetType().GetProperty(Name);
                return property != null ? property.GetValue(Reference) : value;
            }
            set
            {
                var property = Reference?.GetType().GetProperty(Name);
                if (property != null && property.CanWrite)
                    property.SetValue(Reference, value);
                else
                    this.value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public static class VisualTreeExtensions
    {
        /// <summary>The nearest ancestor of the element, in the visual tree, that is a T; null when there is none.</summary>
        public static T FindVisualParent<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject parent = element != null ? VisualTreeHelper.GetParent(element) : null;
            while (parent != null && !(parent is T))
                parent = VisualTreeHelper.GetParent(parent);
            return parent as T;
        }
    }
}
