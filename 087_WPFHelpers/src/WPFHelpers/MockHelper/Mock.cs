using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace WPFHelpers.MockHelper
{
    /// <summary>
    /// The seam between the program and the WPF user interface: the program asks here for the
    /// main window, for containers, cells and visual children, and shows its dialogs through
    /// notification, so that an automated run can stand in for each of them. IsEnabled tells the
    /// callers that such a run is on (they then take the answers from notification instead of
    /// asking the user).
    /// </summary>
    public static class Mock
    {
        public static bool IsEnabled { get; set; }

        public static Notification notification = new Notification();

        public static Window MainWindow => Application.Current?.MainWindow;

        public static Dispatcher CurrentDispatcher => Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

        /// <summary>
        /// The container of the item at index. A container not generated yet is looked for once
        /// more after layout (retry), since virtualizing panels generate it on their next pass.
        /// </summary>
        public static DependencyObject ContainerFromIndex(ItemContainerGenerator generator, int index, bool retry)
        {
            DependencyObject container = generator.ContainerFromIndex(index);
            if (container == null && retry)
            {
                WPFHelper.DoEvents();
                container = generator.ContainerFromIndex(index);
            }
            return container;
        }

        public static DependencyObject ContainerFromItem(ItemsControl itemsControl, object item)
        {
            return itemsControl.ItemContainerGenerator.ContainerFromItem(item);
        }

        public static T FindVisualChild<T>(Visual visual) where T : Visual
        {
            return WPFHelper.FindVisualChild<T>(visual);
        }

        public static List<T> FindAllVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            return WPFHelper.FindAllVisualChild<T>(obj);
        }

        public static T GetVisualParent<T>(Visual child) where T : Visual
        {
            return WPFHelper.GetVisualParent<T>(child);
        }

        public static DataGridCell GetCell(DataGrid dataGrid, int row, int column)
        {
            return DataGridHelper.GetCell(dataGrid, row, column);
        }

        public static DataGridRow GetRow(DataGrid dataGrid, int index)
        {
            return DataGridHelper.GetRow(dataGrid, index);
        }

        public static DataGridCellInfo CreateDataGridCellInfo(DataGridCell cell)
        {
            return new DataGridCellInfo(cell);
        }

        /// <summary>
        /// The new size of the element (which 0) or its previous size (any other).
        /// </summary>
        public static Size GetSizeChangedValues(SizeChangedEventArgs e, int which)
        {
            return which == 0 ? e.NewSize : e.PreviousSize;
        }

        public static object GetOriginalSource(RoutedEventArgs e)
        {
            return e.OriginalSource;
        }

        public static DependencyObject GetTemplatedParent(FrameworkElement element)
        {
            return element?.TemplatedParent;
        }

        public static GridViewColumn GetColumn(GridViewColumnHeader header)
        {
            return header?.Column;
        }

        public static Window GetWindow(DependencyObject element)
        {
            return Window.GetWindow(element);
        }

        public static void SetDialogResult(Window window, bool? result)
        {
            window.DialogResult = result;
        }

        public static bool IsElementFocused(UIElement element)
        {
            return element.IsFocused || element.IsKeyboardFocusWithin;
        }
    }
}
