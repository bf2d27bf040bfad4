using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Graphics.Objects.ViewModel;
using Kernel.Alarm;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    /// <summary>
    /// What GAlarm's pieces call and none declares, written from those callers: the alarm list
    /// (CreateComponent; its columns, rows and filters come from BuildGrid and LoadComponentData), its
    /// colours, the column sort, the removal of an alarm whose time left the window, and the modes of a
    /// date of the window.
    /// </summary>
    public partial class GAlarm
    {
        /// <summary>AlarmDates.IndexCBStart/IndexCBEnd: a fixed date, a tag's value, the current time.</summary>
        private static class AbsolutEnum
        {
            public const int Absolut = 0;
            public const int Tag = 1;
            public const int Now = 2;
        }

        protected override FrameworkElement CreateComponent()
        {
            if (disposed)
                return null;

            alarmGrid = new DataGridFix();
            alarmGrid.AutoGenerateColumns = false;
            alarmGrid.IsReadOnly = true;
            alarmGrid.CanUserAddRows = false;
            alarmGrid.CanUserDeleteRows = false;
            alarmGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            alarmGrid.SelectionMode = DataGridSelectionMode.Single;
            alarmGrid.Loaded += OnGridLoaded;

            // At run time a click outside the rows clears the selection, and a click on the
            // selected row acknowledges it (before the click changes the selection).
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                alarmGrid.PreviewMouseLeftButtonDown += OnRowMouseUp;
                alarmGrid.PreviewMouseDown += OnGridClickOutsideRow;
                alarmGrid.Sorting += OnGridSorting;
            }
            return alarmGrid;
        }

        /// <summary>
        /// The list's colours: background, rows, alternated rows, the selected row and the headers.
        /// </summary>
        private void ApplyGridColors()
        {
            if (alarmGrid == null)
                return;
            if (backgroundBrush?.SelectedBrush != null)
                alarmGrid.Background = backgroundBrush.SelectedBrush;
            if (lineStyleBrush?.SelectedBrush != null)
                alarmGrid.RowBackground = lineStyleBrush.SelectedBrush;
            if (alternatedLineStyleBrush?.SelectedBrush != null)
                alarmGrid.AlternatingRowBackground = alternatedLineStyleBrush.SelectedBrush;
            if (selectedLineStyleBrush?.SelectedBrush != null)
            {
                alarmGrid.Resources[SystemColors.HighlightBrushKey] = selectedLineStyleBrush.SelectedBrush;
                alarmGrid.Resources[SystemColors.InactiveSelectionHighlightBrushKey] = selectedLineStyleBrush.SelectedBrush;
            }

            Style header = new Style(typeof(DataGridColumnHeader));
            if (headerBackgroundBrush?.SelectedBrush != null)
                header.Setters.Add(new Setter(Control.BackgroundProperty, headerBackgroundBrush.SelectedBrush));
            if (headerForegroundBrush?.SelectedBrush != null)
                header.Setters.Add(new Setter(Control.ForegroundProperty, headerForegroundBrush.SelectedBrush));
            alarmGrid.ColumnHeaderStyle = header;
        }

        /// <summary>
        /// A click on a column header sorts the list by that column, the other way at each click.
        /// </summary>
        private void OnGridSorting(object sender, DataGridSortingEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Column.SortMemberPath))
                return;
            e.Handled = true;
            sortDirection = e.Column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            ApplySort(e.Column.SortMemberPath, sortDirection == ListSortDirection.Ascending);
            e.Column.SortDirection = sortDirection;
        }

        /// <summary>
        /// An alarm whose time left the window of a relative period is taken off the list (the handler
        /// VMAlarm calls through RefreshAlarm, on the grid's thread).
        /// </summary>
        private void RefreshGridRows(VMAlarm alarm)
        {
            if (alarmEvents == null)
                return;
            lock (alarmEvents)
            {
                alarmEvents.Remove(alarm);
            }
        }
    }

    /// <summary>
    /// The test the alarm lists make before adding a row: an equal row is there already (VMAlarm compares
    /// what it shows). Written from those callers.
    /// </summary>
    public static class ExtensionObservableCollection
    {
        public static bool ContainsItem<T>(this ObservableCollection<T> collection, T item)
        {
            if (collection == null || item == null)
                return false;
            if (item is VMAlarm alarm)
                return collection.OfType<VMAlarm>().Any(row => ReferenceEquals(row, alarm) || row.Equals(alarm));
            return collection.Contains(item);
        }
    }
}
