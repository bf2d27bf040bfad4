/*
 * Finds rows and cells of a WPF DataGrid by index, even when their containers have not been
 * generated yet. GetCell gets the row from GetRow, then searches that row's visual tree with
 * GetVisualChild for the cells presenter. Both fall back to UpdateLayout and scrolling the target
 * into view before asking the container generator again. ScrollToItem does nothing unless the
 * shared static CanScrollToItem flag is set. GetRow forces the flag on for its own scroll and then
 * restores it.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace WPFHelpers
{
  public abstract class DataGridHelper
  {
    #region Properties

    private static bool _canScroll;

    public static bool CanScrollToItem
    {
      get { return _canScroll; }
      set { _canScroll = value; }
    }

    #endregion Properties

    #region Helper functions

    /// <summary>
    /// Depth-first search that tests each child before that child's descendants and returns the
    /// first match in child order. Returns null when no descendant is of type T.
    /// </summary>
    public static T GetVisualChild<T>(Visual parent) where T : Visual
    {
      T child = default(T);

      int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
      for (int i = 0; i < numVisuals; i++)
      {
        Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
        child = v as T;
        if (child == null)
        {
          child = GetVisualChild<T>(v);
        }
        if (child != null)
        {
          break;
        }
      }
      return child;
    }

    public static DataGridCell GetCell(DataGrid dg, int row, int column)
    {
      DataGridRow rowContainer = GetRow(dg, row);
      DataGridCell cell = null;
      if (rowContainer != null)
      {
        DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);
        // A missing presenter means the row has not been laid out yet, so the row and column are
        // scrolled into view to realize it.
        if (presenter == null)
        {
          dg.UpdateLayout();
          dg.ScrollIntoView(rowContainer, dg.Columns[column]);
          presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);
        }
        if (presenter != null)
        {
          cell =(DataGridCell)WPFHelpers.MockHelper.Mock.ContainerFromIndex(presenter.ItemContainerGenerator, column, true);
        }
        else
        {
          return null;
        }
        // A cell that is still null gets one more lookup after a layout pass.
        if (cell == null)
        {
          dg.UpdateLayout();
          cell = (DataGridCell)WPFHelpers.MockHelper.Mock.ContainerFromIndex(presenter.ItemContainerGenerator, column, true);
        }
      }
      return cell;
    }

    /// <summary>
    /// Indices are clamped: a negative index scrolls to the first item, and one past the end
    /// scrolls to the last. With 5 items, index 9 scrolls to item 4. If scrolling throws, the same
    /// scroll is queued at background priority, followed by DoEvents.
    /// </summary>
    public static void ScrollToItem(int index, DataGrid dg)
    {
      if (!CanScrollToItem)
        return;

      if (dg != null)
      {
        if (dg.Items != null)
        {
          if (dg.Items.Count != 0)
          {
            try
            {
              if (index < 0)
              {
                dg.ScrollIntoView(dg.Items[0]);
              }
              else if (index >= dg.Items.Count)
              {
                dg.ScrollIntoView(dg.Items[dg.Items.Count - 1]);
              }
              else
              {
                dg.ScrollIntoView(dg.Items[index]);
              }
            }
            catch
            {
              // The queued retry clamps again and ignores its own errors.
              Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(delegate (object arg)
              {
                try
                {
                  if (index < 0)
                  {
                    dg.ScrollIntoView(dg.Items[0]);
                  }
                  else if (index >= dg.Items.Count)
                  {
                    dg.ScrollIntoView(dg.Items[dg.Items.Count - 1]);
                  }
                  else
                  {
                    dg.ScrollIntoView(dg.Items[index]);
                  }
                }
                catch
                { }
                //this is "dispatched" so we return a null object
                return null;
              }), null);
              WPFHelper.DoEvents();
            }
          }
          else
          {
            return;
          }
        }
        else
        {
          return;
        }
      }
      else
      {
        return;
      }
    }

    public static DataGridRow GetRow(DataGrid dg, int index)
    {
      DataGridRow row = null;

      // Only indices inside the item count are requested from the generator directly.
      if ((index >= 0) && (dg.Items.Count > index))
      {
        row = (DataGridRow)WPFHelpers.MockHelper.Mock.ContainerFromIndex(dg.ItemContainerGenerator, index, true);
      }

      if (row == null)
      {
        dg.UpdateLayout();
        // Saves the flag so the scroll below runs even when scrolling is disabled. The flag is
        // restored afterwards.
        bool _tmp = _canScroll;
        _canScroll = true;
        DataGridHelper.ScrollToItem(index, dg);

        row = (DataGridRow)WPFHelpers.MockHelper.Mock.ContainerFromIndex(dg.ItemContainerGenerator, index, true);

        // When scrolling was disabled, the grid is scrolled back to the first item after the
        // lookup.
        if (!_tmp)
          DataGridHelper.ScrollToItem(0, dg);

        _canScroll = _tmp;
      }
      return row;
    }

    #endregion Helper functions
  }
}
