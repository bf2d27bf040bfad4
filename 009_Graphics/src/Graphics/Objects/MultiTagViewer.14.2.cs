/*
 * Loads the multi-tag viewer's grid when the component is loaded. It first checks the configured
 * columns against the data source and drops any the tag manager does not report for that source.
 * When subscribed, it detaches handlers from the old rows, builds a new row list, sets up columns,
 * styles and a context menu, and at runtime starts a 250 ms refresh timer. In the editor, when not
 * subscribed, it refreshes the preview instead. It then applies brushes, column visibility
 * restored on open, and writes queued log entries to the logger.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using TagViewerBinding;

namespace Graphics.Objects
{
    [AttributeDisplayName("DisplayName_MultiTagViewer")]
    [DataContract(Name = "MultiTagViewer", Namespace = "Graphics.Objects")]
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        protected override void LoadComponentData()
        {
            try
            {
                // If viability fails, nothing below runs, so rows, columns and columnHeaderCounts
                // keep their previous state.
                if (!CheckViability())
                    return;

                base.LoadComponentData();
                // Header counts are rebuilt on each load, so entries for columns from an earlier
                // load do not carry over.
                columnHeaderCounts = new Dictionary<MultiTagViewerItem, string>();

                if (ViewerTagManager.IsRunning)
                {
                    // The array holds the column paths in the same order as ColumnsFields.
                    string[] columnPaths = new string[config.ColumnsFields.Count];
                    int k = 0;
                    foreach (MultiTagViewerItem col in config.ColumnsFields)
                    {
                        columnPaths[k] = col.Path;
                        k++;
                    }

                    string dataSource = config.DataSource;
                    string dataSourceKey = GetDataSourceKey(dataSource);
                    // The source is treated as dirty only when it contains '#' and its key, or the
                    // part before the first '[', is in ScreenTagDic; for a key "Tank[3]" both
                    // "Tank[3]" and "Tank" are tried.
                    isDirty = config.DataSource.Contains('#')
                        && (Config.ScreenTagDic.ContainsKey(dataSourceKey)
                            || (dataSourceKey.Contains("[") && Config.ScreenTagDic.ContainsKey(dataSourceKey.Split('[')[0])));

                    string[] validPaths = null;
                    bool checkColumns = true;
                    if (isDirty)
                    {
                        string resolvedPath = ResolveDataSourcePath(config.DataSource);
                        // An empty or "?????" resolved path skips column checking entirely, so no
                        // column is removed on this load.
                        checkColumns = !string.IsNullOrEmpty(resolvedPath) && !resolvedPath.Equals("?????");
                        if (checkColumns)
                            validPaths = ViewerTagManager.GetMTVColumnsFields(resolvedPath, columnPaths);
                    }
                    else
                    {
                        // A source that is not dirty is passed to the tag manager as written.
                        validPaths = ViewerTagManager.GetMTVColumnsFields(dataSource, columnPaths);
                    }

                    if (checkColumns)
                    {
                        // Invalid columns are collected first and removed in a second pass, so
                        // ColumnsFields is not changed while it is being enumerated.
                        List<MultiTagViewerItem> invalidColumns = new List<MultiTagViewerItem>();
                        foreach (MultiTagViewerItem col in Config.ColumnsFields)
                        {
                            if (col != null && !validPaths.Contains(col.Path))
                                invalidColumns.Add(col);
                        }

                        foreach (MultiTagViewerItem col in invalidColumns)
                        {
                            Config.ColumnsFields.Remove(col);
                            // Each removed column queues an error entry of severity and message;
                            // the queue is flushed to the logger near the end of this method.
                            Config.ToLog.Add(new object[] { LogLevel.MessageSeverity.Error, string.Format(StringTable.MTV_TagException_InvalidMember, Config.DataSource, col.InternalPath) });
                        }
                    }
                }
                else
                {
                    // When the tag manager is not running, columns are checked locally and then
                    // against the compiled object.
                    VerifyColumnsFields();
                    Config.ValidateColumnsFields(CompiledObject);
                }

                if (IsSubscribed)
                {
                    adornedControl.IsAdornerVisible = true;
                    // The grid is unbound inside BeginInit/EndInit so it never shows the old rows
                    // while they are being replaced.
                    dataGrid.BeginInit();
                    dataGrid.ItemsSource = null;

                    if (rows != null)
                    {
                        // Every cell of the old rows is detached under the lock, and the new list
                        // is assigned before the lock is released.
                        lock (rows)
                        {
                            int rowCount = rows.Count;
                            for (int i = 0; i < rowCount; i++)
                            {
                                MultiTagViewerRow row = rows[i];
                                // Each row is enumerated as Guid-to-wrapper pairs; Reset makes the
                                // walk start at its first cell.
                                row.Reset();
                                while (row.MoveNext())
                                {
                                    KeyValuePair<Guid, MultiTagViewerRowItemWrapper> cell = row.Current;
                                    // Detaching these handlers stops old cell wrappers from
                                    // calling back into this viewer after the rows are replaced.
                                    cell.Value.UnregisterOnPropertyChanged(OnSourcePropertyChanged);
                                    cell.Value.UnregisterOnGetGridCellEvent(HandleGetGridCell);
                                    cell.Value.UnregisterOnUpdateTextBoxEvent(HandleUpdateTextBox);
                                    cell.Value.unhookOnPropertyChanged();
                                }
                            }
                            rows = new TagViewerRowList(config.ColumnsFields);
                        }
                    }
                    else
                    {
                        rows = new TagViewerRowList(config.ColumnsFields);
                    }

                    dataGrid.PreviewMouseRightButtonDown += OnCellMouseDown;
                    dataGrid.LayoutUpdated += InitializeColumnsOnLoad;
                    dataGrid.PreviewKeyDown += HandleKeyDown;

                    // Grid setup below runs only when the grid has no columns yet; a reload that
                    // finds columns keeps their existing layout.
                    bool noColumns = dataGrid.Columns.Count == 0;
                    if (noColumns)
                    {
                        dataGrid.AutoGenerateColumns = false;
                        dataGrid.SelectionMode = DataGridSelectionMode.Single;
                        dataGrid.SelectionUnit = DataGridSelectionUnit.FullRow;
                        dataGrid.AlternationCount = 2;
                        if (showHeader.Value)
                            dataGrid.HeadersVisibility = DataGridHeadersVisibility.All;
                        else
                            dataGrid.HeadersVisibility = DataGridHeadersVisibility.None;
                        // Styles are built here once and again after the columns are loaded
                        // further down.
                        ApplyGridColors();
                        BuildColumnStyles();
                    }

                    dataGrid.ItemsSource = rows;
                    dataGrid.EndInit();

                    if (ViewerTagManager.IsRunning)
                    {
                        // The dispatcher of the loading thread is kept in a field, and
                        // SetPendingRefresh is queued on it at Send priority right after the 250
                        // ms timer starts, without waiting for the first tick.
                        dispatcher = Dispatcher.CurrentDispatcher;
                        refreshTimer = new System.Timers.Timer(250d);
                        refreshTimer.Elapsed += OnRefreshTimerElapsed;
                        refreshTimer.Enabled = true;
                        refreshTimer.AutoReset = true;
                        refreshTimer.Start();
                        dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(SetPendingRefresh));
                    }
                    else
                    {
                        string tagPath = config.DataSource;
                        object tagValue = null;
                        ITypeString tagType = null;
                        // The value and type resolved here are not used further in this method.
                        ResolveTagValue(tagPath, ref tagValue, ref tagType);
                    }

                    try
                    {
                        try
                        {
                            // Only an integer expression changes the selection; any other text
                            // leaves SelectedIndex as it was, and an exception resets it to -1.
                            int index = -1;
                            if (int.TryParse(selectedArrayIndex.Expression, out index))
                                dataGrid.SelectedIndex = index;
                        }
                        catch (Exception)
                        {
                            dataGrid.SelectedIndex = -1;
                        }

                        // The open value is applied once and then cleared, so a later load does
                        // not apply it again.
                        if (SelectedIndex.OnOpenValue != null)
                        {
                            SelectedIndex.Expression = SelectedIndex.OnOpenValue;
                            SelectedIndex.OnOpenValue = null;
                        }
                    }
                    catch (FormatException)
                    {
                    }

                    if (noColumns)
                    {
                        // Column items are loaded in both modes, but grid columns are rebuilt only
                        // while the tag manager is running.
                        LoadColumnItems();
                        if (ViewerTagManager.IsRunning)
                            RebuildGridColumns();
                        dataGrid.RowHeight = RowHeight.Value;
                        BuildColumnStyles();

                        // The context menu offers only Move Up and Move Down, with fixed English
                        // headers.
                        ContextMenu contextMenu = new ContextMenu();

                        MenuItem moveUp = new MenuItem();
                        moveUp.Click += OnMoveUpClick;
                        moveUp.Name = "moveUp";
                        moveUp.Header = "Move Up";
                        contextMenu.Items.Add(moveUp);

                        MenuItem moveDown = new MenuItem();
                        moveDown.Click += OnMoveDownClick;
                        moveDown.Name = "moveDown";
                        moveDown.Header = "Move Down";
                        contextMenu.Items.Add(moveDown);

                        dataGrid.ContextMenu = contextMenu;
                    }

                    dataGrid.SelectionChanged += OnSelectionChanged;
                    dataGrid.SizeChanged += HandleSizeChanged;
                }
                else
                {
                    // This branch is the editor preview; it does nothing in runtime when not
                    // subscribed.
                    if (!RuntimeConfiguration.Program.IsRuntime)
                    {
                        dataGrid.PreviewMouseWheel += HandleMouseWheel;
                        // The preview is not refreshed while the application is being validated.
                        if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
                        {
                            Config.UpdateFromDataSource();
                            RefreshPreview();
                        }
                        Config.SetNotificationChanges(IsSubscribed);
                        if (ParentDocument != null)
                            Config.FileName = ParentDocument.Name;
                    }
                }

                if (dataGrid != null)
                {
                    // With no border brush selected the border falls back to gray.
                    dataGrid.BorderBrush = borderColorBrush.SelectedBrush ?? Brushes.Gray;
                    dataGrid.Background = backgroundBrush.SelectedBrush;
                }

                // The comparison ignores case, so "Idx" and "idx" count as equal and the grid
                // index expression is cleared.
                if (selectedGridIndex.Expression.ToLower() == selectedArrayIndex.Expression.ToLower() && selectedGridIndex.Expression != "")
                    selectedGridIndex.Expression = "";

                // The saved visibility map, keyed by column index, is applied only in runtime.
                if (RuntimeConfiguration.Program.IsRuntime && colVisOnOpenValues != null && colVisOnOpenValues.Count > 0)
                {
                    foreach (KeyValuePair<int, bool> visibility in colVisOnOpenValues)
                    {
                        // An entry beyond the current column count is skipped. Later entries,
                        // the log flush and the brush image updates below still run.
                        if (visibility.Key >= Config.ColumnsFields.Count)
                            continue;

                        if (visibility.Value)
                        {
                            SetColumnVisibility(visibility.Key, true);
                            MultiTagViewerItem visibleColumn = Config.ColumnsFields[visibility.Key];
                            // Only a column whose visibility comes from a logic expression gets
                            // its expression set to "1" or "0", so the expression agrees with the
                            // forced state.
                            if (visibleColumn.IsVisible.LogicalExpr != null)
                                visibleColumn.IsVisible.Expression = "1";
                        }
                        else
                        {
                            SetColumnVisibility(visibility.Key, false);
                            MultiTagViewerItem hiddenColumn = Config.ColumnsFields[visibility.Key];
                            if (hiddenColumn.IsVisible.LogicalExpr != null)
                                hiddenColumn.IsVisible.Expression = "0";
                        }
                    }
                }

                // During validation the queued entries are neither logged nor cleared, so they
                // stay in Config.ToLog for a later load.
                if (Config.ToLog.Count > 0 && !Kernel.Logic.LogicalCompiler.ValidatingApplication)
                {
                    // Logging any queued entry marks the parent document as changed.
                    ParentDocument.IsDirty = true;
                    foreach (object[] fe in Config.ToLog)
                    {
                        // Each entry holds the severity at index 0 and the message text at index
                        // 1.
                        Kernel.Helpers.Logger.Log((LogLevel.MessageSeverity)fe[0], new MessageData((string)fe[1], ParentDocument.Name));
                    }
                    Config.ToLog.Clear();
                }

                // Both brushes refresh their image sources on each load that gets this far.
                backgroundBrush.UpdateImageSource();
                headerBackgroundBrush.UpdateImageSource();
            }
            catch (Exception ex)
            {
                // Any exception ends the load; it is logged as a warning only in runtime and
                // ignored in the editor.
                if (RuntimeConfiguration.Program.IsRuntime)
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.ObjectException, ex);
            }
        }
    }
}
