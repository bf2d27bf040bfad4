/*
 * Implements cut and copy for the driver grid. Copying finds, for each row, a span of selected
 * column display indexes, builds one clipboard text per format (HTML, plain, Unicode and CSV) from
 * the tags grid's cell values, and places all of them on the system clipboard. Cutting copies
 * first, then removes the selected driver items as one compound undo step, drops empty items and
 * appends a new one. In the tags grid, column 0 is the item's Tag and later columns are elements
 * of its '¨'-separated line.
 */
using Memento;
using System;
using System.Windows.Controls;
using System.Windows;
using Kernel.Helpers;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Text;
using Kernel.Helpers.Drivers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using Editors.Controls;
using Editors;

namespace DriverEditor
{
  public partial class DriverView : ScrollViewer, IView, ISelectable, IDisposable, ICommunicationView, System.ComponentModel.INotifyPropertyChanged
  {
    /// <summary>
    /// Returns -1 when the row is not hosted by a DataGrid.
    /// </summary>
    private int GetRowIndex(DataGridRow dataGridRow)
    {
      System.Windows.Controls.DataGrid grid = ItemsControl.ItemsControlFromItemContainer(dataGridRow) as System.Windows.Controls.DataGrid;
      if (grid != null)
      {
        return grid.ItemContainerGenerator.IndexFromContainer(dataGridRow);
      }
      return -1;
    }
    private void CutSelectedRows(DataGrid grid)
    {
      // Copying must come first, because it reads the selected cells and removing the rows would
      // lose them.
      CopySelectedCells(grid);
      RemoveSelectedItems(grid);
      RemoveEmptyItems();
      AppendNewItem(true);
    }
    private void RemoveSelectedItems(DataGrid grid)
    {
      if (grid.SelectedItems.Count == 0)
        return;

      // Collect the items first, so that SelectedItems is not enumerated while rows are removed;
      // entries that are not driver items are skipped.
      System.Collections.Generic.List<Kernel.Helpers.Drivers.IDriverItem> list = new System.Collections.Generic.List<Kernel.Helpers.Drivers.IDriverItem>();

      foreach (object o in grid.SelectedItems)
      {
        // add only driver items
        if (o is Kernel.Helpers.Drivers.IDriverItem)
          list.Add(o as IDriverItem);
      }
      if (list.Count > 0)
      {
        // The compound block makes all removals a single undo step.
        undoHistory.BeginCompoundDo();

        foreach (Kernel.Helpers.Drivers.IDriverItem driverItem in list)
        {
          // The index is looked up again after each earlier removal, so it matches the current row
          // positions.
          int index = FindItemRowIndex(grid, driverItem);
          undoHistory.Do(new RemoveRowMemento(arrayListCache.IndexOf(grid), index, driverItem));
          this.driverItems2.RemoveAt(index);
        }

        undoHistory.EndCompoundDo();
        // The document is marked dirty only when at least one item was removed.
        Document.IsDirty = true;
      }
    }
    private void CopySelectedCells(DataGrid grid)
    {
      // to be compatible with excel:
      // copy items including if not begin at position 0 then row as well. 
      // As we can pase in absolutely any position we can not specify any coordinates
      string[] names = { System.Windows.DataFormats.Html, System.Windows.DataFormats.Text, System.Windows.DataFormats.UnicodeText, System.Windows.DataFormats.CommaSeparatedValue };
      Collection<string> formats = new Collection<string>(names);

      Dictionary<string, StringBuilder> contents = new Dictionary<string, StringBuilder>(formats.Count);
      foreach (string name in formats)
        contents[name] = new StringBuilder();
      // If no cells are selected, the method returns and the clipboard is left unchanged.
      Dictionary<int, System.Collections.Generic.KeyValuePair<int, int>> ranges = GetSelectedColumnRanges(grid);
      if (ranges.Count == 0)
        return;

      // foreach selection range
      foreach (KeyValuePair<int, System.Collections.Generic.KeyValuePair<int, int>> r in ranges)
      {
        // build the args
        DataGridRowClipboardEventArgs args = new DataGridRowClipboardEventArgs(this.Items[r.Key], r.Value.Key, r.Value.Value, false);

        // Fills args.ClipboardRowContent with this row's values, which FormatClipboardCellValues
        // then renders in each format.
        OnCopyingRowClipboardContent(args);

        foreach (string name in formats)
        {
          contents[name].Append(args.FormatClipboardCellValues(name));
        }
      }

      ClipboardHelper.GetClipboardContentForHtml(contents[DataFormats.Html]);

      try
      {
        DataObject o = new DataObject();
        foreach (string name in formats)
          o.SetData(name, contents[name].ToString(), true);

        // Any clipboard failure is swallowed, so the copy then silently does nothing.
        Clipboard.SetDataObject(o);
      }
      catch (Exception)
      {
      }
    }
    /// <summary>
    /// Reads column headers from the tags grid, not from the grid being copied; if there is no tags
    /// grid, no cells are added.
    /// </summary>
    protected void OnCopyingRowClipboardContent(DataGridRowClipboardEventArgs args) //copiere cell la clipboard
    {
      DataGridFix grid = GetTagsGrid();
      if (grid == null)
        return;

      for (int columnIndex = args.StartColumnDisplayIndex; columnIndex <= args.EndColumnDisplayIndex; columnIndex++)
      {
        DataGridColumn column = grid.ColumnFromDisplayIndex(columnIndex);
        object value = null;
        // Column 0 holds the Tag of a driver item and an empty string for any other item.
        if (columnIndex == 0)
          value = (args.Item is Kernel.Helpers.Drivers.IDriverItem) ? ((Kernel.Helpers.Drivers.IDriverItem)args.Item).Tag : "";
        else if ((args.Item is Kernel.Helpers.Drivers.TagsGridDriverItem))
          value = Kernel.Helpers.StringLine.GetElement(((Kernel.Helpers.Drivers.TagsGridDriverItem)args.Item).Item, columnIndex, '¨');
        else
          value = "";
        args.ClipboardRowContent.Add(new DataGridClipboardCellContent(args.Item, column, value));
      }
    }
    /// <summary>
    /// Maps each row index to a pair (start, end) of display indexes. The first selected cell found
    /// in a row sets both ends, and each later one replaces only the end. For example, cells in
    /// columns 1 then 3 of row 2 give {2: (1, 3)}, so the copy also includes the unselected column
    /// 2. The result depends on the order of SelectedCells.
    /// </summary>
    private Dictionary<int, System.Collections.Generic.KeyValuePair<int, int>> GetSelectedColumnRanges(DataGrid grid)
    {
      Dictionary<int, System.Collections.Generic.KeyValuePair<int, int>> rowSelection = new Dictionary<int, System.Collections.Generic.KeyValuePair<int, int>>();

      // there is a selection
      if (grid.SelectedCells.Count > 0)
      {
        int index = 0;
        foreach (Kernel.Helpers.Drivers.IDriverItem item in grid.Items)
        {
          foreach (DataGridCellInfo cell in grid.SelectedCells)
          {
            if (item == cell.Item)
            {
              int temp = cell.Column.DisplayIndex;
              if (rowSelection.ContainsKey(index))
              {
                System.Collections.Generic.KeyValuePair<int, int> range = rowSelection[index];
                range = new KeyValuePair<int, int>(range.Key, temp);
                rowSelection[index] = range;
              }
              else
              {
                KeyValuePair<int, int> range = new KeyValuePair<int, int>(temp, temp);
                rowSelection.Add(index, range);
              }
            }
          }
          // The index is counted over all items, so it is the row's position in grid.Items.
          index++;
        }
      }

      return rowSelection;
    }
  }
}
