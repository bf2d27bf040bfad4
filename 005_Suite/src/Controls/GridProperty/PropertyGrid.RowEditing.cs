/*
 * Manages editing of the property grid's configuration tables, each a DataGrid whose Tag holds a
 * GPropSmartMessageSettings. It puts the grid into edit mode when the current cell moves, and
 * stops edits to the first row. It also stops deletes of protected rows. It marks rows whose
 * third-column value is duplicated. AttachSettings links a grid to its settings, subscribes to row
 * and TagType changes, and runs a full check; DetachSettings undoes the link. Every check ends in
 * SetRowValidity, which sets the Tag of the visual cell at column index 2 to "Invalid" or "".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Editors;
using Graphics.Objects.Properties;

namespace Suite.Controls.GridProperty
{
    /// <summary>
    /// Interaction logic for PropertyGrid.xaml
    /// </summary>
    public partial class PropertyGrid : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Editing is limited only for column display index 2 of a grid with settings: row 0 is
        /// cancelled, and other rows save the cell's current text and row index. Rows past the
        /// table's end, such as the new-item row, save "". DisplayIndex also indexes ItemArray, so
        /// reordering columns changes which field is read.
        /// </summary>
        private void OnGridBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            DataGrid dg = sender as DataGrid;
            if (dg == null)
            {
                return;
            }
            GPropSmartMessageSettings settings = dg.Tag as GPropSmartMessageSettings;
            if (settings == null || e.Column.DisplayIndex != 2)
            {
                return;
            }
            if (e.Row.GetIndex() != 0)
            {
                if (e.Row.GetIndex() < settings.ConfigurationTable.Rows.Count)
                {
                    editingCellValue = settings.ConfigurationTable.Rows[e.Row.GetIndex()].ItemArray[e.Column.DisplayIndex].ToString();
                }
                else
                {
                    editingCellValue = "";
                }
                currentRowIndex = e.Row.GetIndex();
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void OnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }

        private void OnCurrentCellChanged(object sender, EventArgs e)
        {
            DataGrid dg = sender as DataGrid;
            if (dg == null)
            {
                return;
            }
            // When several rows are selected, the grid does not enter edit mode, so the selection
            // is left alone.
            if (dg.SelectedItems.Count > 1)
            {
                return;
            }
            if ((dg.CurrentColumn is DataGridTemplateColumn || dg.CurrentItem == null))
            {
                return;
            }
            if (dg.CurrentItem != null)
            {
                // The new-item placeholder's ToString returns this text, so the blank add-row
                // never enters edit mode by itself.
                if (dg.CurrentItem.ToString() == "{NewItemPlaceholder}")
                {
                    return;
                }
            }
            dg.BeginEdit();
        }

        /// <summary>
        /// In the preview stage, setting Handled stops the DataGrid's own Delete, so the whole
        /// selection stays if any selected row has a State that is DBNull or 1. Non-int states and
        /// items that are not DataRowView do not block it.
        /// </summary>
        private void PropertiesListPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                DataGrid dg = sender as DataGrid;
                if (dg == null)
                {
                    return;
                }
                foreach (var item in dg.SelectedItems)
                {
                    var rowView = item as DataRowView;
                    if (rowView != null)
                    {
                        var state = rowView.Row["State"];
                        if (state == DBNull.Value)
                        {
                            e.Handled = true;
                            break;
                        }

                        if (!(state is int))
                        {
                            continue;
                        }

                        if ((int)state == 1)
                        {
                            e.Handled = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The values array is the changed row's items, and index 2 is the checked column. An empty
        /// value returns before any check, so the cells keep their earlier marks. The loop runs at
        /// most once, like an if.
        /// </summary>
        private void HandleRowChanged(object sender, object[] values)
        {
            GPropSmartMessageSettings s = sender as GPropSmartMessageSettings;
            while (s != null)
            {
                string value = values[2].ToString();

                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                ValidateDuplicatedRowValue(s.AttachedDataGrid, s, value);
                break;
            }
        }

        /// <summary>
        /// Checks every row again after TagType changes, but only while a grid is attached.
        /// </summary>
        private void OnTagTypePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TagType")
            {
                GPropSmartMessageSettings prop = sender as GPropSmartMessageSettings;
                while (prop != null)
                {
                    if (prop.AttachedDataGrid != null)
                    {
                        ValidateDuplicatedRowValues(prop.AttachedDataGrid, prop);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Sets AttachedDataGrid before subscribing, so HandleRowChanged can reach the grid. It
        /// then checks all rows once so that existing duplicates are marked at once.
        /// </summary>
        private void AttachSettings(object sender, RoutedEventArgs e)
        {
            DataGrid prop = sender as DataGrid;
            while (prop != null)
            {
                GPropSmartMessageSettings  models = prop.Tag as GPropSmartMessageSettings;
                if (models == null)
                {
                    break;
                }

                models.AttachedDataGrid = prop;
                models.RowChanged += new OnRowChanged(HandleRowChanged);
                models.RegisterOnPropertyChanged(OnTagTypePropertyChanged);
                ValidateDuplicatedRowValues(prop, models);
                break;
            }
        }

        private void DetachSettings(object sender, RoutedEventArgs e)
        {
            DataGrid prop = sender as DataGrid;
            while (prop != null)
            {
                GPropSmartMessageSettings models = prop.Tag as GPropSmartMessageSettings;
                if (models == null)
                {
                    break;
                }

                models.UnregisterOnPropertyChanged(OnTagTypePropertyChanged);
                // Removing works even with a new delegate, because delegates compare equal by
                // target and method.
                models.RowChanged -= new OnRowChanged(HandleRowChanged);
                models.AttachedDataGrid = null;
                break;
            }
        }

        /// <summary>
        /// Searches depth-first in child order and returns the first descendant of type T, or null
        /// if there is none.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject visualObject) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visualObject); i++)
            {
                var child = VisualTreeHelper.GetChild(visualObject, i);

                var correctlyTyped = child as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }
                var descendent = FindVisualChild<T>(child);
                if (descendent != null)
                {
                    return descendent;
                }
            }
            return null;
        }

        public static void SetRowValidity(DataGrid datagrid, int index, bool isDuplicated)
        {
            // UpdateLayout and ScrollIntoView make the grid create a container for a virtualized,
            // off-screen row. Otherwise ContainerFromIndex gives null and the row is skipped
            // without a mark. If the index is out of range, there is nothing to scroll to and the
            // method returns early.
            datagrid.UpdateLayout();
            if (index < datagrid.Items.Count)
            {
                datagrid.ScrollIntoView(datagrid.Items[index]);
            }
            var row =
                datagrid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;

            if (row == null)
            {
                return;
            }

            var rowParent = FindVisualChild<DataGridCellsPresenter>(row);

            if (rowParent == null)
            {
                return;
            }

            var cell = rowParent.ItemContainerGenerator.ContainerFromIndex(2) as DataGridCell;

            if (cell == null)
            {
                return;
            }

            cell.SetValue(FrameworkElement.TagProperty, isDuplicated ? "Invalid" : "");
        }

        /// <summary>
        /// Each item index is matched against the settings' duplicate row indices. Example:
        /// duplicates {1, 3} with four items marks rows 1 and 3 "Invalid" and clears rows 0 and 2.
        /// </summary>
        public static void ValidateDuplicatedRowValues(DataGrid datagrid, GPropSmartMessageSettings settings)
        {
            HashSet<int> rows = settings.GetDuplicatedRows();

            for (int i = 0; i < datagrid.Items.Count; i++)
            {
                var isDuplicated = rows.Contains(i);

                SetRowValidity(datagrid, i, isDuplicated);
            }

        }

        /// <summary>
        /// Only rows that hold this value are updated. If the value is in rows 2 and 5, both are
        /// marked invalid; if it is only in row 2, row 2 is cleared.
        /// </summary>
        public void ValidateDuplicatedRowValue(DataGrid datagrid, GPropSmartMessageSettings settings, string value)
        {
            {
                var rows = settings.GetRowsWithValue(value);

                Array.ForEach(rows, (index) =>
                                     {
                                         var isDuplicated = rows.Length > 1;
                                         SetRowValidity(datagrid, index, isDuplicated);
                                     });
            }
        }
    }
}
