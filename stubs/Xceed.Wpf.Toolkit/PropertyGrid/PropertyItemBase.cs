// Stand-in for the Extended WPF Toolkit's PropertyItemBase, CustomPropertyItem and PropertyItemCollection:
// the rows of the PropertyGrid. Each row is a control whose DataContext is itself, so editors placed in it
// find their PropertyItem through DataContext or an ancestor binding, as the program's editors do.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    public abstract class PropertyItemBase : Control
    {
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register(
            "DisplayName", typeof(string), typeof(PropertyItemBase), new PropertyMetadata(null));

        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(
            "Description", typeof(string), typeof(PropertyItemBase), new PropertyMetadata(null));

        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(
            "IsExpanded", typeof(bool), typeof(PropertyItemBase), new PropertyMetadata(false));

        protected PropertyItemBase()
        {
            DataContext = this;
            Properties = new PropertyItemCollection(new ObservableCollection<PropertyItem>());
        }

        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>The PropertyGrid (or parent item) that shows this row.</summary>
        public FrameworkElement ParentElement { get; internal set; }

        /// <summary>The sub-items of an expandable property.</summary>
        public PropertyItemCollection Properties { get; internal set; }
    }

    public class CustomPropertyItem : PropertyItemBase
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(object), typeof(CustomPropertyItem),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((CustomPropertyItem)d).OnValueChanged(e.OldValue, e.NewValue)));

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected virtual void OnValueChanged(object oldValue, object newValue)
        {
        }
    }

    /// <summary>The rows of a PropertyGrid, in display order.</summary>
    public class PropertyItemCollection : ReadOnlyObservableCollection<PropertyItem>
    {
        public PropertyItemCollection(ObservableCollection<PropertyItem> items) : base(items)
        {
        }

        internal IList<PropertyItem> Editable => Items;
    }
}
