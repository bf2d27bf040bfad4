/*
 * Part of MultiTagViewer that paints the brushes of one grid column row by row, plus a key lookup
 * for combo box items. ApplyItemColors locks the shared rows collection and moves each row's
 * enumerator to the column. It then finds the row container and cell, forcing layout or scrolling
 * when a container is not yet generated. Finally it copies the current value's background and
 * foreground brushes onto the cell and onto the control that tag.GetControl returns for it.
 * Replacing a brush that differs from the control's existing one sets DynamicChanged on the tag's
 * Background or Foreground.
 */
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using Newtonsoft.Json;
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WPFHelpers;
using WPFHelpers.MockHelper;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Methods

        private void ApplyItemColors(MultiTagViewerItem tag, int columnIndex)
        {
            if (tag is null)
                return;

            // Each row's enumerator is moved here, so the lock keeps other users of rows from
            // interleaving with this walk.
            lock (rows)
            {
                foreach (var item in rows)
                {
                    // циклом по всем записям DataGrid'a
                    item.Reset();
                    // After Reset, MoveNext runs columnIndex + 1 times so Current lands on this
                    // column's element; for columnIndex 2 it moves three times.
                    for (var index = 0; index <= columnIndex; index++)
                    {
                        item.MoveNext();
                    }

                    // Rows with no generated container come back null and are skipped.
                    var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(item);
                    if (row is null)
                        continue;

                    var presenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(row);
                    if (presenter is null)
                    {
                        // Forcing a layout pass builds the row's visual tree so the second lookup
                        // can find the presenter.
                        dataGrid.UpdateLayout();
                        presenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(row);
                    }
                    if (presenter is null)
                        continue;

                    var cell = Mock.ContainerFromIndex(presenter.ItemContainerGenerator, columnIndex, true) as DataGridCell;
                    if (cell is null)
                    {
                        // Scrolling the row and column into view lets the cell container be
                        // generated for the retry; cell may still be null afterwards.
                        dataGrid.ScrollIntoView(item, dataGrid.Columns[columnIndex]);
                        cell = (DataGridCell)Mock.ContainerFromIndex(presenter.ItemContainerGenerator, columnIndex, true);
                    }

#pragma warning disable CS0618 // Тип или член устарел
                    // Either control or cell may be null here, so each assignment below checks its
                    // own target.
                    var control = tag.GetControl(cell);

                    var background = item.Current.Value.GetBackgroundBrush();
                    if (background is not null)
                    {
                        if (cell != null)
                        {
                            cell.Background = background;
                        }

                        if (control is not null)
                        {
                            // A control with no brush yet just receives it and is not flagged as
                            // changed.
                            if (control.Background is null)
                                control.Background = control.Background = background;
                            else if (!control.Background.Equals(background))
                            {
                                // The flag is raised only when an existing, different brush is
                                // replaced.
                                tag.Background.DynamicChanged = true;
                                control.Background = background;
                            }

                            // For a CheckBox, the cell's first Grid and the Grid nested in it are
                            // painted too.
                            if (control is CheckBox)
                            {
                                var grid = WPFHelper.FindVisualChild<Grid>(cell);
                                if (grid is not null)
                                {
                                    grid.Background = background;
                                    var deepGrid = WPFHelper.FindVisualChild<Grid>(grid);
                                    if(deepGrid is not null)
                                    {
                                        deepGrid.Background = background;
                                    }
                                }
                            }
                        }
                    }

                    var color = item.Current.Value.GetForegroundBrush();
                    if (color is not null)
                    {
                        if (cell != null)
                        {
                            cell.Foreground = color;
                        }

                        if(control is not null)
                        {
                            if (control.Foreground is null)
                                control.Foreground = color;
                            else if (!control.Foreground.Equals(color))
                            {
                                tag.Foreground.DynamicChanged = true;
                                control.Foreground = color;
                            }

                            // For a CheckBox, the first TextBlock found in the cell gets the same
                            // foreground.
                            if (control is CheckBox)
                            {
                                if(WPFHelper.FindVisualChild<TextBlock>(cell) is TextBlock textBlock)
                                {
                                    textBlock.Foreground = color;
                                }
                            }
                        }
                    }
#pragma warning restore CS0618 // Тип или член устарел
                }
            }
        }

        /// <summary>
        /// Scans ItemsForComboBox in order and stops at the first pair whose Key equals val; an
        /// empty collection gives false.
        /// </summary>
        private bool ContainsItemKey(Graphics.Objects.ItemObjects.GItemComboBox tag, int val)
        {
            bool ret = false;
            foreach (var pair in tag.ItemsForComboBox)
            {
                if (pair.Key == val)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        #endregion Methods
    }
}
