// Stand-in for the Extended WPF Toolkit's PropertyGrid (in the form the program uses, with its tag and
// settings button switches, FocusTagMember/FocusProperty and GetWindowsFolder): lists the browsable
// properties of SelectedObject by category, each as a PropertyItem with an editor for its type (the one of
// EditorDefinitions that targets it, else its own), and opens
// properties marked ExpandableObject into their own sub-properties.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    public class PropertyGrid : Control
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            "SelectedObject", typeof(object), typeof(PropertyGrid),
            new PropertyMetadata(null, (d, e) => ((PropertyGrid)d).Rebuild()));

        public static readonly DependencyProperty ShowTooltipProperty = DependencyProperty.Register(
            "ShowTooltip", typeof(bool), typeof(PropertyGrid),
            new PropertyMetadata(true, (d, e) => ((PropertyGrid)d).UpdateTooltips()));

        public static readonly DependencyProperty ShowTagButtonsProperty = DependencyProperty.Register(
            "ShowTagButtons", typeof(bool), typeof(PropertyGrid), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowTagsSettingsButtonProperty = DependencyProperty.Register(
            "ShowTagsSettingsButton", typeof(bool), typeof(PropertyGrid), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowAlarmsSettingsButtonProperty = DependencyProperty.Register(
            "ShowAlarmsSettingsButton", typeof(bool), typeof(PropertyGrid), new PropertyMetadata(false));

        private readonly ObservableCollection<PropertyItem> items = new ObservableCollection<PropertyItem>();
        private readonly StackPanel rows = new StackPanel();
        private readonly ScrollViewer scroller;

        public PropertyGrid()
        {
            Properties = new PropertyItemCollection(items);
            scroller = new ScrollViewer { Content = rows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            AddVisualChild(scroller);
            AddLogicalChild(scroller);
        }

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        /// <summary>The editors that replace the grid's own for the properties they target.</summary>
        public EditorDefinitionCollection EditorDefinitions { get; } = new EditorDefinitionCollection();

        /// <summary>The rows shown, a PropertyItemCollection.</summary>
        public IList Properties { get; }

        public bool ShowTooltip
        {
            get { return (bool)GetValue(ShowTooltipProperty); }
            set { SetValue(ShowTooltipProperty, value); }
        }

        /// <summary>Whether the tag buttons of the grid's header are shown (bound by the grid's template).</summary>
        public bool ShowTagButtons
        {
            get { return (bool)GetValue(ShowTagButtonsProperty); }
            set { SetValue(ShowTagButtonsProperty, value); }
        }

        public bool ShowTagsSettingsButton
        {
            get { return (bool)GetValue(ShowTagsSettingsButtonProperty); }
            set { SetValue(ShowTagsSettingsButtonProperty, value); }
        }

        public bool ShowAlarmsSettingsButton
        {
            get { return (bool)GetValue(ShowAlarmsSettingsButtonProperty); }
            set { SetValue(ShowAlarmsSettingsButtonProperty, value); }
        }

        /// <summary>The Windows folder of this machine ("" where there is none).</summary>
        public static string GetWindowsFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Windows);
        }

        /// <summary>Brings the row of the named member (property name or display name) into view and focuses it.</summary>
        public void FocusTagMember(string memberName)
        {
            PropertyItem item = items.FirstOrDefault(i => i.PropertyDescriptor.Name == memberName)
                ?? items.FirstOrDefault(i => i.DisplayName == memberName);
            FocusItem(item);
        }

        /// <summary>Brings into view and focuses the row of a property, found by its descriptor, else by name
        /// within the category. The id and scope name the program's own object and are not needed to find it.</summary>
        public void FocusProperty(string propertyName, object descriptor, string category, Guid id, object scope)
        {
            PropertyItem item = null;
            if (descriptor is PropertyDescriptor pd)
                item = items.FirstOrDefault(i => i.PropertyDescriptor == pd || i.PropertyDescriptor.Name == pd.Name);
            if (item == null && propertyName != null)
                item = items.FirstOrDefault(i => (i.PropertyDescriptor.Name == propertyName || i.DisplayName == propertyName)
                                              && (category == null || i.Category == category));
            FocusItem(item);
        }

        private void FocusItem(PropertyItem item)
        {
            if (item == null)
                return;
            item.BringIntoView();
            item.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.First));
        }

        private void Rebuild()
        {
            items.Clear();
            rows.Children.Clear();
            object selected = SelectedObject;
            if (selected == null)
                return;
            var descriptors = TypeDescriptor.GetProperties(selected).Cast<PropertyDescriptor>().Where(p => p.IsBrowsable);
            foreach (var group in descriptors.GroupBy(p => string.IsNullOrEmpty(p.Category) ? "Misc" : p.Category))
            {
                rows.Children.Add(new TextBlock { Text = group.Key, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 4, 0, 2) });
                foreach (PropertyDescriptor descriptor in group)
                {
                    PropertyItem item = new PropertyItem(selected, descriptor, null, this, 0);
                    items.Add(item);
                    rows.Children.Add(item);
                }
            }
            UpdateTooltips();
        }

        private void UpdateTooltips()
        {
            foreach (PropertyItem item in items)
                item.ToolTip = ShowTooltip && !string.IsNullOrEmpty(item.Description) ? item.Description : null;
        }

        protected override int VisualChildrenCount => 1;

        protected override System.Windows.Media.Visual GetVisualChild(int index) => scroller;

        protected override Size MeasureOverride(Size constraint)
        {
            scroller.Measure(constraint);
            return scroller.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            scroller.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }
}
