/*
 * Handles grid refresh callbacks, a sized configuration dialog, the tag grid's width and lazy
 * loading of tag combo boxes while scrolling. RefreshGrid is static, so refreshDelegate is shared
 * by every view, and registering first detaches handlers with the same method. When a Bacnet or
 * Mitsubishi document scrolls, rows that come into view get their second combo box filled through
 * RefreshTagComboBox. Scrolling near the bottom copies more items in batches.
 */
using ConfigSuite.Internationalization;
using Editors;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Logic;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;

namespace DriverEditor;

public partial class DriverView : ScrollViewer, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged
{
    public bool HasTagIntegration
    {
        // A read-only view reports tag integration even when hasTagIntegration is false.
        get => hasTagIntegration || isReadOnly;
    }

    public void RegisterRefreshEvent(Refresh handler)
    {
        // Nothing is registered while the application is being validated.
        if (LogicalCompiler.ValidatingApplication)
        {
            return;
        }
        if (refreshDelegate != null)
        {
            // Matching is by method only, so a handler with the same method on another instance is
            // detached too.
            UnregisterRefreshEvent(handler);
        }
        RefreshEvent += handler;
    }

    public void UnregisterRefreshEvent(Refresh handler)
    {
        if (refreshDelegate == null)
        {
            return;
        }
        Delegate[] handlers = refreshDelegate.GetInvocationList();
        for (int index = 0; index < handlers.Length; index++)
        {
            Delegate existing = handlers[index];
            if (existing.Method == handler.Method)
            {
                RefreshEvent -= (Refresh)existing;
            }
        }
    }

    public static void RefreshGrid()
    {
        if (refreshDelegate != null)
        {
            refreshDelegate.Invoke();
        }
    }

    private void ShowDriverConfigDialog(object sender, RoutedEventArgs e)
    {
        Window window = new Window();
        window.Icon = WPFHelpers.MockHelper.Mock.MainWindow.Icon;
        window.Title = StringTable.Driver_Configuration;
        Grid grid = new Grid();
        TextBlock textBlock = new TextBlock();
        string text = "";
        if (m_oDocument.Type != DriverTypes.Mitsubishi)
        {
            window.Width = 450;
        }
        else if (sender is Button button && button.Tag != null && !string.IsNullOrEmpty(button.Tag.ToString()))
        {
            // The Mitsubishi tag holds five parts split by "|&|": minimum width, width, minimum
            // height, height and text. Any other count keeps the default size and empty text, and
            // a non-numeric size makes int.Parse throw.
            string[] parts = button.Tag.ToString().Split("|&|", StringSplitOptions.None);
            if (parts.Length == 5)
            {
                window.MinWidth = int.Parse(parts[0]);
                window.Width = int.Parse(parts[1]);
                window.MinHeight = int.Parse(parts[2]);
                window.Height = int.Parse(parts[3]);
                text = parts[4];
            }
        }
        textBlock.Text = text;
        textBlock.TextWrapping = TextWrapping.Wrap;
        grid.Margin = new Thickness(15);
        grid.Children.Add(textBlock);
        window.Content = grid;
        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        window.ShowDialog();
    }

    private void ResizeTagsGrid(object sender, SizeChangedEventArgs e)
    {
        // The width never drops below 610 before the 1 is subtracted: an actual width of 500 gives
        // 609, and 800 gives 799.
        gridTags.Width = (((Grid)sender).ActualWidth < 610 ? 610 : ((Grid)sender).ActualWidth) - 1;
    }

    private void HandleScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        string driverType = m_oDocument?.DriverType;
        if (driverType == "Bacnet" || driverType == "Mitsubishi")
        {
            try
            {
                if (e.VerticalChange > 0)
                {
                    if (e.VerticalOffset > lastScrollOffset)
                    {
                        // Each row passed loads the row one viewport below it. With
                        // lastScrollOffset 3, offset 5 and viewport 10, rows 14 and 15 load.
                        for (int row = lastScrollOffset + 1; row <= e.VerticalOffset; row++)
                        {
                            LoadRowTags((int)(row + e.ViewportHeight));
                        }
                        lastScrollOffset = (int)e.VerticalOffset;
                    }
                }
                else if (e.VerticalChange < 0)
                {
                    if (e.VerticalOffset < lastScrollOffset)
                    {
                        int rowCount = lastScrollOffset - (int)e.VerticalOffset;
                        // The loop is inclusive and starts at the old offset. With
                        // lastScrollOffset 8 and offset 5, rowCount is 3 and rows 8 to 11 load.
                        for (int row = 0; row <= rowCount; row++)
                        {
                            LoadRowTags(row + lastScrollOffset);
                        }
                        lastScrollOffset = (int)e.VerticalOffset;
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        // A purely horizontal change skips the batch check.
        if (e.VerticalChange == 0)
        {
            return;
        }
        if (driverItems.Count > 0)
        {
            // Batch loading starts once the viewport's bottom is within 30 units of the extent's
            // end.
            if (e.VerticalOffset + e.ViewportHeight > e.ExtentHeight - 30)
            {
                CopyItemsInBatches();
            }
        }
    }

    private void LoadRowTags(int rowIndex)
    {
        var tagsGrid = GetTagsGrid();
        if (tagsGrid == null)
        {
            return;
        }
        DataGridRow row = (DataGridRow)tagsGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
        if (row == null)
        {
            return;
        }
        List<ComboBox> comboBoxes = WPFHelper.FindAllVisualChild<ComboBox>(row);
        // Only rows with exactly two combo boxes are handled, the first choosing and the second
        // listing tags.
        if (comboBoxes == null || comboBoxes.Count != 2)
        {
            return;
        }
        ComboBox firstComboBox = comboBoxes[0];
        ComboBox secondComboBox = comboBoxes[1];
        if (firstComboBox == null || firstComboBox.SelectedItem == null || secondComboBox == null)
        {
            return;
        }
        // A second combo box that already has items is left as it is.
        if (secondComboBox.ItemsSource != null && secondComboBox.Items.Count != 0)
        {
            return;
        }
        if (firstComboBox.Tag == null)
        {
            return;
        }
        if (int.TryParse(firstComboBox.Tag.ToString(), out int index))
        {
            // The first combo box's Tag holds a zero-based index, and the refresh gets that index
            // plus one.
            RefreshTagComboBox(firstComboBox.SelectedItem.ToString(), row, row.Item as TagsGridDriverItem, index + 1, true);
        }
    }
}
