/*
 * Builds the alarm grid's interface in code, selects rows by tag name, reports the selected alarm
 * item and detaches event handlers on disposal. The grid, the load flag and the disposed flag are
 * shared by these methods, and the grid must exist before selection or disposal runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using Kernel;
using Kernel.Tag;
using AlarmsEditor;
using WPFHelpers.Controls;


namespace TagsEditor.Controls
{
    /// <summary>
    /// Logica di interazione per AlarmsObject.xaml
    /// </summary>
    public partial class AlarmsObject : UserControl, INotifyPropertyChanged, IDisposable
    {
        public TagAlarmItem SelectedItem
        {
            get
            {
                if (gridTags.SelectedCells != null)
                {
                    if (gridTags.SelectedCells.Count > 0)
                    {
                        // The first selected cell's row wins over the grid's SelectedItem, so
                        // cell-based selection still yields an item.
                        DataGridCellInfo c = gridTags.SelectedCells.First();
                        return c.Item as TagAlarmItem;
                    }
                }
                return gridTags.SelectedItem as TagAlarmItem;
            }
        }

        public void SelectItem(string tagName)
        {
            string s = tagName;
            // Cell selection is cleared too, because SelectedItem reads cells first and would
            // otherwise report a stale row.
            gridTags.UnselectAll();
            gridTags.UnselectAllCells();


            TagAlarmItem i;

            if (s != null)
                i = Items.FirstOrDefault(item => item.TagName.Replace(" ", "").ToLower() == s.Replace(" ", "").ToLower());
            else
                i = null;

            if (i != null)
            {
                gridTags.SelectedItem = i;
                gridTags.CurrentItem = i;
                gridTags.ScrollIntoView(i);
            }
            // Focus moves to the grid even when no tag matched.
            gridTags.Focus();
        }

        /// <summary>
        /// The isContentLoaded guard stops a second call from rebuilding the content and attaching
        /// handlers twice.
        /// </summary>
        public void InitializeComponent()
        {
            if (isContentLoaded)
                return;
            isContentLoaded = true;

            DockPanel root = new DockPanel();

            StackPanel filterPanel = new StackPanel();
            filterPanel.Orientation = Orientation.Horizontal;
            DockPanel.SetDock(filterPanel, Dock.Top);

            txtFilter = new TextBox();
            txtFilter.MinWidth = 200;
            txtFilter.TextChanged += new TextChangedEventHandler(OnFilterTextChanged);
            filterPanel.Children.Add(txtFilter);

            Button btnFilter = new Button();
            btnFilter.Content = "Filter";
            btnFilter.Click += new RoutedEventHandler(OnFilterTypesClick);
            filterPanel.Children.Add(btnFilter);

            root.Children.Add(filterPanel);

            gridTags = new DataGridFix();
            gridTags.PreviewKeyDown += new KeyEventHandler(HandleGridKeyDown);
            gridTags.PreviewKeyUp += new KeyEventHandler(HandleGridKeyUp);
            gridTags.BeginningEdit += new EventHandler<DataGridBeginningEditEventArgs>(OnBeginningEdit);

            Style editorStyle = new Style(typeof(PhiTextBox));
            editorStyle.Setters.Add(new EventSetter(UIElement.GotFocusEvent, new RoutedEventHandler(RefreshAutoCompleteTags)));
            editorStyle.Setters.Add(new EventSetter(UIElement.LostFocusEvent, new RoutedEventHandler(ClearAutoCompleteTags)));
            gridTags.Resources.Add(typeof(PhiTextBox), editorStyle);

            root.Children.Add(gridTags);

            Content = root;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return here and do nothing.
            if (isDisposed)
                return;

            if (disposing)
            {
                // A new delegate removes the handler because delegates compare equal by target and
                // method.
                gridTags.BeginningEdit -= new EventHandler<DataGridBeginningEditEventArgs>(OnBeginningEdit);
                gridTags.PreviewKeyUp -= new KeyEventHandler(HandleGridKeyUp);

                if (GridCommandBinding != null)
                {
                    gridTags.CommandBindings.Remove(GridCommandBinding);
                    GridCommandBinding = null;
                }

                gridTags.PreviewKeyDown -= new KeyEventHandler(HandleGridKeyDown);

                // After disposal, alarm enumeration updates from TagManager no longer reach this
                // control.
                TagManager.UnregisterUpdateAlarmEnumerationEvent(new TagManager.UpdateAlarmEnumerationHandler(OnAlarmEnumerationUpdated));
            }

            isDisposed = true;
        }
    }
}
