// Stand-in for the old ribbon library's items that WPF's System.Windows.Controls.Ribbon lacks, as the studio (005)
// calls them: the combo box item, the application menu's list of recent files, the marker of ribbon controls and
// the skins.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Microsoft.Windows.Controls.Ribbon
{
    /// <summary>
    /// The ribbon's combo box: a combo box (its items RibbonComboBoxItem), which WPF's RibbonComboBox, a menu button
    /// over a gallery, is not. Like the ribbon's other controls it executes its command: when the selection changes,
    /// with the chosen item as the parameter unless CommandParameter is set.
    /// </summary>
    public class RibbonComboBox : ComboBox, ICommandSource
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(RibbonComboBox));
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(RibbonComboBox));
        public static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(RibbonComboBox));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (Command == null)
                return;
            object parameter = CommandParameter ?? SelectedItem;
            RoutedCommand routed = Command as RoutedCommand;
            if (routed != null)
            {
                if (routed.CanExecute(parameter, CommandTarget ?? this))
                    routed.Execute(parameter, CommandTarget ?? this);
            }
            else if (Command.CanExecute(parameter))
                Command.Execute(parameter);
        }
    }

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

    /// <summary>The ribbon's message line: the text shown at its end (the tag search's total, Main.Ribbon.cs).</summary>
    public static class RibbonMessage
    {
        public static string CaptionEnd { get; set; }
    }
}
