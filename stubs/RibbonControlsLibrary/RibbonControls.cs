// Stand-in for the old ribbon library's items that WPF's System.Windows.Controls.Ribbon lacks, as the studio (005)
// calls them: the combo box item, the application menu's list of recent files, the marker of ribbon controls and
// the skins.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Microsoft.Windows.Controls.Ribbon
{
    /// <summary>An item of a ribbon combo box.</summary>
    public class RibbonComboBoxItem : ComboBoxItem
    {
    }

    /// <summary>A control hosted in the ribbon.</summary>
    public interface IRibbonControl
    {
    }

    /// <summary>The file chosen in the recent files list.</summary>
    public class MostRecentFileSelectedEventArgs : RoutedEventArgs
    {
        public MostRecentFileSelectedEventArgs(RoutedEvent routedEvent, object selectedItem) : base(routedEvent)
        {
            SelectedItem = selectedItem;
        }

        public object SelectedItem { get; private set; }
    }

    public delegate void MostRecentFileSelectedEventHandler(object sender, MostRecentFileSelectedEventArgs e);

    /// <summary>
    /// The application menu's list of recent files: the item under the mouse is highlighted (selected), and a click
    /// on it raises MostRecentFileSelected with that item.
    /// </summary>
    public class RibbonHighlightingList : ListBox
    {
        public static readonly RoutedEvent MostRecentFileSelectedEvent = EventManager.RegisterRoutedEvent(
            "MostRecentFileSelected", RoutingStrategy.Bubble, typeof(MostRecentFileSelectedEventHandler), typeof(RibbonHighlightingList));

        public event MostRecentFileSelectedEventHandler MostRecentFileSelected
        {
            add { AddHandler(MostRecentFileSelectedEvent, value); }
            remove { RemoveHandler(MostRecentFileSelectedEvent, value); }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            ListBoxItem item = ItemsControl.ContainerFromElement(this, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (item != null)
                item.IsSelected = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            ListBoxItem item = ItemsControl.ContainerFromElement(this, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (item != null)
                RaiseEvent(new MostRecentFileSelectedEventArgs(MostRecentFileSelectedEvent, ItemContainerGenerator.ItemFromContainer(item)));
        }
    }

    /// <summary>The skins of the ribbon: resource dictionaries merged into a window's resources.</summary>
    public static class PopularApplicationSkins
    {
        private static ResourceDictionary office2007Silver;

        /// <summary>Silver: the window and ribbon backgrounds in light greys.</summary>
        public static ResourceDictionary Office2007Silver
        {
            get
            {
                if (office2007Silver == null)
                {
                    office2007Silver = new ResourceDictionary();
                    office2007Silver[SystemColors.WindowBrushKey] = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0xF4, 0xF5, 0xF7));
                    office2007Silver[SystemColors.ControlBrushKey] = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0xDD, 0xE0, 0xE5));
                }
                return office2007Silver;
            }
        }
    }
}
