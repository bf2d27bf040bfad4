/*
 * Loads a multi-tag viewer's data by checking its configured columns against a data source and
 * then building either the live grid or the design-time preview. Column paths are checked through
 * ViewerTagManager when it is running, or through the compiled object when it is not. Columns that
 * fail the check are removed, and an error is queued for each in Config.ToLog. A subscribed viewer
 * detaches its old rows, rebuilds the row list and grid, starts a 250 ms polling timer when the
 * tag manager runs, and restores selection and column visibility. The queued log entries are
 * flushed near the end, and any exception stops the load and is logged only at runtime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using WPFHelpers.Controls;
using Path = System.IO.Path;
using ConfigSuite.Internationalization;
using System.Threading;
using System.Windows.Threading;
using WPFHelpers;
using System.Timers;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        protected override void LoadComponentData()
        {
            try
            {
                // When CheckViability fails, the method returns before base loading, so nothing
                // below runs.
                if (!CheckViability()) return;

                base.LoadComponentData();

                // The map is recreated on every load, so entries from an earlier load are dropped.
                columnIndexByItem = new Dictionary<MultiTagViewerItem, string>();

                if (ViewerTagManager.IsRunning)
                {
                    // The array is sized to the column count and holds each column's Path in
                    // configuration order, which is the list looked up below.
                    string[] columnPaths = new string[config.ColumnsFields.Count];
                    int index = 0;
                    foreach (MultiTagViewerItem item in config.ColumnsFields)
                    {
                        columnPaths[index] = item.Path;
                        index++;
                    }

                    string viewerType = config.DataSource;
                    string tagName = NormalizeTagName(viewerType);
                    // Legacy mode needs a "#" in the data source and the normalized name as a key
                    // of ScreenTagDic. For an indexed name the part before "[" is checked instead,
                    // so "Pump[3]" is checked as "Pump".
                    isLegacyMode = config.DataSource.Contains("#")
                        && (Config.ScreenTagDic.ContainsKey(tagName)
                            || (tagName.Contains("[") && Config.ScreenTagDic.ContainsKey(tagName.Split('[')[0])));

                    string[] tagExpTable = null;
                    string resolvedPath = null;
                    if (isLegacyMode)
                    {
                        // In legacy mode the lookup runs only when the resolved path is non-empty
                        // and not "?????". Otherwise tagExpTable stays null.
                        resolvedPath = ResolveTagPath(config.DataSource);
                        if (!string.IsNullOrEmpty(resolvedPath) && !resolvedPath.Equals("?????"))
                        {
                            tagExpTable = ViewerTagManager.GetMTVColumnsFields(resolvedPath, columnPaths);
                        }
                    }
                    else
                    {
                        tagExpTable = ViewerTagManager.GetMTVColumnsFields(viewerType, columnPaths);
                    }

                    // check for invalid column path
                    if (!isLegacyMode || (!string.IsNullOrEmpty(resolvedPath) && !resolvedPath.Equals("?????")))
                    {
                        // The guard repeats the condition under which tagExpTable was fetched.
                        // Invalid items are gathered first and removed in a second loop, because
                        // removing from ColumnsFields inside its own foreach would break the
                        // enumeration.
                        List<MultiTagViewerItem> invalidItems = new List<MultiTagViewerItem>();
                        foreach (MultiTagViewerItem item in Config.ColumnsFields)
                        {
                            if (item != null && !tagExpTable.Contains(item.Path))
                            {
                                invalidItems.Add(item);
                            }
                        }

                        foreach (MultiTagViewerItem item in invalidItems)
                        {
                            Config.ColumnsFields.Remove(item);
                            // Each removed column queues a severity and message pair in ToLog, and
                            // these are written to the logger near the end of the method.
                            Config.ToLog.Add(new object[] { LogLevel.MessageSeverity.Error, string.Format(StringTable.MTV_TagException_InvalidMember, Config.DataSource, item.InternalPath) });
                        }
                    }
                }
                else
                {
                    // Without a running tag manager, columns are checked against CompiledObject
                    // instead of the live lookup.
                    VerifyColumnsFields();
                    Config.ValidateColumnsFields(CompiledObject);
                }

                bool noColumns = false;
                if (IsSubscribed)
                {
                    adorner.IsAdornerVisible = true;

                    // The rebuild is bracketed by BeginInit and EndInit, and ItemsSource is
                    // cleared so the grid stops observing the old list while it is replaced.
                    this.dataGrid.BeginInit();

                    this.dataGrid.ItemsSource = null;

                    if (rows != null)
                    {
                        // Under the lock, each cell wrapper in the old rows has its three handlers
                        // and its property hook removed, so old cells stop calling back into this
                        // viewer. Only then is the list replaced.
                        lock (rows)
                        {
                            int count = rows.Count;
                            for (int v = 0; v < count; v++)
                            {
                                MultiTagViewerRow row = rows[v];
                                row.Reset();
                                while (row.MoveNext())
                                {
                                    KeyValuePair<Guid, MultiTagViewerRowItemWrapper> cell = row.Current;
                                    cell.Value.UnregisterOnPropertyChanged(OnSourcePropertyChanged);
                                    cell.Value.UnregisterOnGetGridCellEvent(FindRowCell);
                                    cell.Value.UnregisterOnUpdateTextBoxEvent(OnUpdateTextBox);
                                    cell.Value.unhookOnPropertyChanged();
                                }
                            }

                            rows = new Containers.TagViewerRowList(config.ColumnsFields);
                        }
                    }
                    else
                    {
                        rows = new Containers.TagViewerRowList(config.ColumnsFields);
                    }

                    this.dataGrid.PreviewMouseRightButtonDown += SelectRowOnMouseDown;
                    this.dataGrid.LayoutUpdated += BindColumnsOnLoad;
                    this.dataGrid.PreviewKeyDown += HandleKeyDown;

                    // Grid setup, styles, columns and the context menu are applied only when the
                    // grid has no columns. A grid that already has columns keeps them.
                    noColumns = this.dataGrid.Columns.Count == 0;
                    if (noColumns)
                    {
                        this.dataGrid.AutoGenerateColumns = false;
                        this.dataGrid.SelectionMode = DataGridSelectionMode.Single;
                        this.dataGrid.SelectionUnit = DataGridSelectionUnit.FullRow;

                        // With an AlternationCount of 2, rows alternate between alternation
                        // indices 0 and 1 for styling.
                        this.dataGrid.AlternationCount = 2;

                        if (showHeader.Value)
                        {
                            this.dataGrid.HeadersVisibility = DataGridHeadersVisibility.All;
                        }
                        else
                        {
                            this.dataGrid.HeadersVisibility = DataGridHeadersVisibility.None;
                        }

                        RefreshStyles();
                        ApplyColumnStyles();
                    }

                    this.dataGrid.ItemsSource = rows;

                    this.dataGrid.EndInit();

                    if (ViewerTagManager.IsRunning)
                    {
                        // The dispatcher of the loading thread is captured. Timer.Elapsed runs on
                        // a thread-pool thread here, because no SynchronizingObject is set.
                        dispatcher = Dispatcher.CurrentDispatcher;

                        // With AutoReset set to true, the timer fires about four times per second
                        // until it is stopped.
                        refreshTimer = new System.Timers.Timer(250);
                        refreshTimer.Elapsed += OnPollingTimerElapsed;
                        refreshTimer.Enabled = true;
                        refreshTimer.AutoReset = true;
                        refreshTimer.Start();

                        // Send is the highest dispatcher priority, so MarkPending runs ahead of
                        // other queued work on this dispatcher.
                        dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(MarkPending));
                    }
                    else
                    {
                        // Without the tag manager, the data source is resolved once through
                        // ResolveTagValue, and the values returned by reference are not used here.
                        string dataSource = config.DataSource;
                        object viewer = null;
                        ITypeString ts = null;
                        ResolveTagValue(dataSource, ref viewer, ref ts);
                    }

                    try
                    {
                        try
                        {
                            // An integer expression such as "2" selects row 2. Text that is not a
                            // number leaves the selection unchanged, and an exception while
                            // setting the index resets it to -1.
                            int pos = -1;
                            if (int.TryParse(selectedArrayIndex.Expression, out pos))
                            {
                                this.dataGrid.SelectedIndex = pos;
                            }
                        }
                        catch (Exception)
                        {
                            this.dataGrid.SelectedIndex = -1;
                        }

                        // OnOpenValue is copied into the expression once and then cleared, so a
                        // later load does not apply it again.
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
                        // Columns are loaded after ItemsSource is set. The total width is computed
                        // only when the tag manager runs.
                        LoadColumns();

                        if (ViewerTagManager.IsRunning)
                        {
                            ComputeTotalWidth();
                        }

                        // Column styles are applied again after LoadColumns, so they also reach
                        // the columns that call adds.
                        this.dataGrid.RowHeight = RowHeight.Value;
                        ApplyColumnStyles();

                        // The menu has two items with fixed English headers, and their clicks call
                        // the move-up and move-down handlers.
                        ContextMenu contextMenu = new ContextMenu();

                        MenuItem menuItem = new MenuItem();
                        menuItem.Click += OnMoveUpClick;
                        menuItem.Name = "moveUp";
                        menuItem.Header = "Move Up";
                        contextMenu.Items.Add(menuItem);

                        menuItem = new MenuItem();
                        menuItem.Click += OnMoveDownClick;
                        menuItem.Name = "moveDown";
                        menuItem.Header = "Move Down";
                        contextMenu.Items.Add(menuItem);

                        this.dataGrid.ContextMenu = contextMenu;
                    }

                    this.dataGrid.SelectionChanged += OnGridSelectionChanged;
                    this.dataGrid.SizeChanged += OnSizeChanged;
                }
                else if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    // This branch is the design-time case, where the viewer is neither subscribed
                    // nor running.
                    this.dataGrid.PreviewMouseWheel += OnMouseWheel;

                    if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
                    {
                        // The preview is refreshed from the data source except while
                        // LogicalCompiler is validating the application.
                        Config.UpdateFromDataSource();
                        RefreshPreview();
                    }

                    // IsSubscribed is always false in this branch, so change notification is
                    // switched off.
                    Config.SetNotificationChanges(IsSubscribed);

                    if (ParentDocument != null)
                    {
                        Config.FileName = ParentDocument.Name;
                    }
                }

                if (this.dataGrid != null)
                {
                    // A gray border is used when no border brush is selected.
                    this.dataGrid.BorderBrush = borderColor.SelectedBrush ?? Brushes.Gray;
                    this.dataGrid.Background = background.SelectedBrush;
                }

                // The comparison ignores case, so "Sel" and "SEL" count as equal, and the grid
                // index expression is then cleared. The inner check skips the assignment when it
                // is already empty.
                if (selectedGridIndex.Expression.ToLower() == selectedArrayIndex.Expression.ToLower())
                {
                    if (selectedGridIndex.Expression != "")
                    {
                        selectedGridIndex.Expression = "";
                    }
                }

                // At runtime, saved visibility is restored per column index, and keys at or beyond
                // the column count are skipped. When a column's IsVisible has a logical
                // expression, that expression is overwritten with "1" or "0" to match.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime && columnVisibilityOnOpen != null && columnVisibilityOnOpen.Count > 0)
                {
                    foreach (KeyValuePair<int, bool> entry in columnVisibilityOnOpen)
                    {
                        if (entry.Key < Config.ColumnsFields.Count)
                        {
                            if (entry.Value)
                            {
                                SetColumnVisibility(entry.Key, true);
                                MultiTagViewerItem item = Config.ColumnsFields[entry.Key];
                                if (item.IsVisible.LogicalExpr != null)
                                {
                                    item.IsVisible.Expression = "1";
                                }
                            }
                            else
                            {
                                SetColumnVisibility(entry.Key, false);
                                MultiTagViewerItem item = Config.ColumnsFields[entry.Key];
                                if (item.IsVisible.LogicalExpr != null)
                                {
                                    item.IsVisible.Expression = "0";
                                }
                            }
                        }
                    }
                }

                // Flushing the log marks the document dirty. Each entry is cast back to a severity
                // and a message, and the list is cleared so entries are not written twice. During
                // validation the entries stay queued.
                if (Config.ToLog.Count > 0 && !Kernel.Logic.LogicalCompiler.ValidatingApplication)
                {
                    ParentDocument.IsDirty = true;

                    foreach (object[] i in Config.ToLog)
                    {
                        Logger.Log((LogLevel.MessageSeverity)i[0], new MessageData((string)i[1], ParentDocument.Name));
                    }

                    Config.ToLog.Clear();
                }

                // Both image sources are refreshed on every load, in design-time as well as
                // subscribed loads.
                background.UpdateImageSource();
                headerBackground.UpdateImageSource();
            }
            catch (Exception ex)
            {
                // Any exception skips the rest of the load. It is logged as a warning only at
                // runtime and is otherwise dropped without a message.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.RuntimeMessage, ex);
                }
            }
        }
    }
}
