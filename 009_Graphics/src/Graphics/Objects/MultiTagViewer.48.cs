/*
 * Part of a grid control that shows several tags as rows and columns. BuildContextMenu compares
 * the configured columns with the fields that the data source reports and removes and logs any
 * column that is missing from it. It then rebuilds the grid columns and styles and, under the rows
 * lock, resubscribes each existing row and each of its cells to the engine. After that, when
 * dynamic tags are set, it swaps the last two context-menu entries for Add Tag and Remove Tag. The
 * remaining methods are thin wrappers over background creation, item loading and rebinding, plus
 * grid clearing and adorner disposal.
 */
namespace Graphics.Objects;

using Containers;

using Graphics.Objects.Properties;

using Kernel.Helpers;
using Kernel.Tag;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using WPFHelpers.Dialogs;

using PHILogLevel = ConfigSuite.ProjectSettings.LogLevel;
using PHIMessageSeverity = Kernel.Messages.RuntimeSource;

public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
{
    #region Colum generator handling

    /// <summary>
    /// Creates the grid and handles menus for the grid
    /// </summary>
    private void BuildContextMenu()
    {
        ContextMenu dataGridContextMenu;
        try
        {
            // Holds each column's Path in ColumnsFields order. These paths and the resolved data
            // source path go to GetMTVColumnsFields, and the result is later searched by Path.
            string[] mtvColumns = new string[this.config.ColumnsFields.Count];

            // obtain the path of each column
            int c = 0;
            foreach (MultiTagViewerItem col in this.config.ColumnsFields)
            {
                mtvColumns[c] = col.Path;
                c++;
            }

            // convert tags to variables
            string[] variables = ViewerTagManager.GetMTVColumnsFields(this.ResolveTagPath(this.config.DataSource), mtvColumns);

            // collect the columns that are not contained in the datasource
            List<MultiTagViewerItem> notAttached = new List<MultiTagViewerItem>();
            // Missing columns are collected first and removed in a second loop, so ColumnsFields
            // is not changed while it is being enumerated. Null entries are skipped, so they are
            // never removed or logged.
            foreach (MultiTagViewerItem item in this.Config.ColumnsFields)
            {
                if (item != null && !variables.Contains(item.Path))
                {
                    notAttached.Add(item);
                }
            }

            foreach (MultiTagViewerItem invalidItem in notAttached)
            {
                this.Config.ColumnsFields.Remove(invalidItem); // remove the tag because it is not contained in the datasource
                RuntimeLogger.Log(PHILogLevel.MessageSeverity.Warning, PHIMessageSeverity.Tag, string.Format(ConfigSuite.Internationalization.StringTable.MTV_TagException_InvalidMember, this.Config.DataSource, invalidItem.InternalPath));
            }

            // Columns are rebuilt only after pruning, so LoadColumns and ApplyColumnStyles see
            // only the columns that remain.
            this.dataGrid.Columns.Clear();
            this.LoadColumns();
            this.ApplyColumnStyles();
            this.isUpdating = true;

            // also rows
            if (this.rows != null)
            {
                TagViewerRowList rowsList = this.rows;
                // The row count is read once inside the lock. Each row is subscribed, and then its
                // enumerator is reset so every cell is walked from the start.
                lock (rowsList)
                {
                    int rowCount = this.rows.Count;
                    for (int r = 0; r < rowCount; r++)
                    {
                        MultiTagViewerRow row = this.rows[r];
                        row.subscribe(_engine, true);
                        row.Reset();
                        while (row.MoveNext())
                        {
                            MultiTagViewerItem tagItem = row.Current.Value.MultiTagItem;
                            // The column index is the cell's position in the pruned ColumnsFields
                            // and is passed as a string. IndexOf gives -1 if the cell's item is no
                            // longer in the list. The row number is offset by StartIndex, so with
                            // r = 2 and StartIndex = 10 the tag is subscribed for row 12.
                            int columnIndex = this.config.ColumnsFields.IndexOf(row.Current.Value.MultiTagItem);
                            SubscribeTag(_engine, true, tagItem, this, columnIndex.ToString(), r + this.Config.StartIndex);
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
            // Any exception in the pruning, rebuild or subscription steps shows a warning naming
            // this control and returns, so the context menu is left unchanged.
            CustomMessageBox.Show(string.Format(ConfigSuite.Internationalization.StringTable.MTV_FillError, this.Name.Text), ConfigSuite.Internationalization.StringTable.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        dataGridContextMenu = this.dataGrid.ContextMenu;
        if (this.dynamicTags != null)
        {
            // Requires at least two menu items. The last two are removed and then two new items
            // are appended, so calling this again replaces the same two slots instead of growing
            // the menu.
            dataGridContextMenu.Items.RemoveAt(dataGridContextMenu.Items.Count - 1);
            dataGridContextMenu.Items.RemoveAt(dataGridContextMenu.Items.Count - 1);

            MenuItem addTag = new MenuItem();
            addTag.Click += new System.Windows.RoutedEventHandler(this.AddSelectedTag);
            addTag.Name = "add";
            addTag.Header = "Add Tag";
            dataGridContextMenu.Items.Add(addTag);
            MenuItem removeTag = new MenuItem();
            removeTag.Click += new System.Windows.RoutedEventHandler(this.OnRemoveClicked);
            removeTag.Name = "remove";
            removeTag.Header = "Remove Tag";
            dataGridContextMenu.Items.Add(removeTag);
        }
    }

    #endregion

    #region Background stuff

    /// <summary>
    /// Handle change for proper gif status
    /// </summary>
    private void ApplyGifBackground()
    {
        this.background.CreateGifBackground(this.dataGrid);
    }

    /// <summary>
    /// Reloads the displayed items
    /// </summary>
    private void RefreshDisplay()
    {
        this.LoadItemsAsync();
    }

    /// <summary>
    /// Handle change for proper gif status
    /// </summary>
    private void ApplyGifBackgroundIfNeeded()
    {
        this.background.CreateGifBackground(this.dataGrid);
    }

    /// <summary>
    /// Handle change for proper gif status
    /// </summary>
    private void ApplyGifBackgroundOnce()
    {
        this.background.CreateGifBackground(this.dataGrid);
    }

    /// <summary>
    /// Reloads the displayed items
    /// </summary>
    private void RefreshDisplayIfNeeded()
    {
        this.LoadItemsAsync();
    }

    /// <summary>
    /// Reloads the displayed items
    /// </summary>
    private void RefreshDisplayOnce()
    {
        this.LoadItemsAsync();
    }

    /// <summary>
    /// Selectedindex query handler
    /// </summary>
    private bool MatchesSelectedIndex(MultiTagViewerRow multiViewerRow)
    {
        // A row matches when its Index equals selectedArrayIndex.Expression converted to an int.
        // The conversion is done again on every call.
        bool result = multiViewerRow.Index == Convert.ToInt32(this.selectedArrayIndex.Expression);

        return result;
    }

    /// <summary>
    /// Force rebinding
    /// </summary>
    private void ReloadRows()
    {
        this.RefreshItemsSource();
    }

    /// <summary>
    /// Clears the source from datagrid
    /// </summary>
    private void ClearGrid()
    {
        this.dataGrid.Columns.Clear();
        // Detaching the context menu means a later BuildContextMenu call has no menu to edit until
        // one is assigned again.
        this.dataGrid.ContextMenu = null;
        this.dataGrid.ItemsSource = null;
    }

    #endregion

    /// <summary>
    /// Dispose of the adorned control and attached content
    /// </summary>
    private void DisposeAdorner()
    {
        try
        {
            if (this.adorner != null)
            {
                // Content is detached before Dispose. If any step throws, the catch disposes the
                // adorner again but leaves the field set.
                this.adorner.AdornerContent = null;
                this.adorner.Content = null;
                this.adorner.Dispose();
                this.adorner = null;
            }
        }
        catch
        {
            if (this.adorner != null)
            {
                this.adorner.Dispose();
            }
        }
    }
}
