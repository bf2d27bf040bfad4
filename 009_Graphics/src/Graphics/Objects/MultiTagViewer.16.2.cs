/*
 * Refreshes a multi-tag viewer's binding to its data source. It resolves the source path and looks
 * up a row configuration for the current column paths. It can also swap the subscription to a tag
 * that tracks the vector's dynamic size, and can tear down and rebuild the row list. Teardown of
 * the existing rows runs under a lock on rows and a named system mutex shared through
 * ViewerTagManager. The finally block then re-subscribes and re-registers every cell of whatever
 * rows exist when the method exits, whether it returns early, succeeds or throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Instruments;
using Graphics.Objects.Handlers;
using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Painter;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using TagViewerBinding;
using WPFHelpers.Binding;
using WPFHelpers.Converters;

using System.Windows;
using System.Windows.Data;
using WPFHelpers;
using WPFHelpers.Collections;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Cursors = System.Windows.Input.Cursors;
using Keyboard = System.Windows.Input.Keyboard;
using MessageBox = System.Windows.MessageBox;
using Mouse = System.Windows.Input.Mouse;
using Rectangle = System.Windows.Shapes.Rectangle;


namespace Graphics.Objects
{
    #region multitagviewer

    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Returns false when rows is null, when no configuration is found, or when the mutex wait
        /// times out, and true otherwise. The three flags choose the work: evaluateSource resolves
        /// and formats the source expression, subscribe replaces the size-tag subscription, and
        /// rebuildRows recreates the rows.
        /// </summary>
        private bool UpdateBinding(bool evaluateSource, bool subscribe, bool rebuildRows = false)
        {
            // Declared outside the try so the finally block can release it on any exit; null means
            // this call does not hold it.
            Mutex tableAccessMutex = null;
            try
            {
                // This exit still runs the finally block, which does nothing because rows is null.
                if (rows == null)
                {
                    return false;
                }

                // The column paths are passed to every configuration lookup, so the rows are built
                // for the current column set.
                var headers = config.ColumnsFields.Select(item => item.Path).ToArray();

                var pathTmp = config.DataSource;
                // Without evaluateSource the raw DataSource text is queried unchanged; with it,
                // the resolved name is formatted and every "@" is stripped.
                if (evaluateSource)
                {
                    pathTmp = ResolveDataSource(config.DataSource);
                    pathTmp = Kernel.Tag.TagManager.FormatName(pathTmp).Replace("@", "");
                }

                // expressionText records the path actually queried, and the size-tag lookups below
                // are based on it.
                expressionText = pathTmp;
                var rowsConfiguration = ViewerTagManager.GetMTVRowConfiguration(pathTmp, headers);

                // If the size tag reports more elements than the configuration has rows, the
                // configuration is requested again with the same arguments.
                if (tagProperty != null && rowsConfiguration != null &&
                    tagProperty.ValueInt > rowsConfiguration.Length)
                {
                    rowsConfiguration = ViewerTagManager.GetMTVRowConfiguration(pathTmp, headers);
                }

                // Fallback: when the formatted path yields nothing, the resolved but unformatted
                // path is tried, and it becomes expressionText only if it is not empty.
                if ((rowsConfiguration == null || rowsConfiguration.Length == 0) && evaluateSource)
                {
                    pathTmp = ResolveDataSource(config.DataSource);
                    if (!string.IsNullOrEmpty(pathTmp))
                    {
                        rowsConfiguration = ViewerTagManager.GetMTVRowConfiguration(pathTmp, headers);
                        expressionText = pathTmp;
                    }
                }

                if (subscribe)
                {
                    // The previous size tag and event are detached (Subscribe with false) and
                    // cleared before a new one is looked up, so at most one such subscription is
                    // held.
                    if (tagProperty != null && tagEvent != null)
                    {
                        tagProperty.Subscribe(tagEvent, false, false);
                        tagEvent = null;
                        tagProperty = null;
                    }

                    tagProperty = ViewerTagManager.GetDynamicVectorSize(expressionText);

                    // When the whole expression has no size tag, each column is tried in order as
                    // "expression.column", and the first hit wins. For example, "Pumps" with
                    // column "Speed" tries "Pumps.Speed".
                    if (tagProperty == null)
                    {
                        foreach (var column in Config.ColumnsFields)
                        {
                            tagProperty = ViewerTagManager.GetDynamicVectorSize(
                                string.Concat(expressionText, ".", column.Path));
                            if (tagProperty != null)
                            {
                                break;
                            }
                        }
                    }

                    if (tagProperty != null)
                    {
                        // The event carries id 5 and routes to this viewer as handler. A pending
                        // isFiltered flag makes it Set once before subscribing and is then
                        // cleared.
                        tagEvent = _engine.CreateEvent(EngEventType.OPCEngine, TagEventType.Reader);
                        tagEvent.Id = 5;
                        tagEvent.Info = tagProperty;
                        tagEvent.Handler = this;
                        if (isFiltered)
                        {
                            tagEvent.Set();
                            isFiltered = false;
                        }

                        tagProperty.Subscribe(tagEvent, true, false);
                    }
                }

                // A missing configuration gives false even though the subscription above may
                // already have been refreshed.
                if (rowsConfiguration == null)
                {
                    return false;
                }

                // Without a rebuild the existing rows stay, and the finally block still
                // re-registers their cells.
                if (!rebuildRows)
                {
                    return true;
                }

                lock (rows)
                {
                    // The named mutex is requested with initial ownership. If it already existed,
                    // ownership is not granted, so this waits up to one second. On timeout it is
                    // closed and set to null so the finally block does not release a mutex it
                    // never owned.
                    tableAccessMutex = new Mutex(true, ViewerTagManager.CLEAR_LOCK_MUTEX_NAME,
                        out var mutexWasCreated);

                    if (!mutexWasCreated)
                    {
                        var procFinished = tableAccessMutex.WaitOne(1000);

                        if (!procFinished)
                        {
                            tableAccessMutex.Close();
                            tableAccessMutex = null;
                            return false;
                        }
                    }

                    if (rows != null)
                    {
                        var count = rows.Count;

                        // Each cell is unsubscribed with its column index and absolute row index j
                        // + StartIndex, and its handlers are removed, before the list is replaced.
                        // Otherwise the old cells would keep calling into this viewer.
                        for (var j = 0; j < count; j++)
                        {
                            var row = rows[j];
                            row.subscribe(_engine, false);
                            row.Reset();

                            while (row.MoveNext())
                            {
                                var item = row.Current.Value;
                                var columnIndex = config.ColumnsFields.IndexOf(item.MultiTagItem);
                                SubscribeTag(_engine, false, item.MultiTagItem, this,
                                    columnIndex.ToString(), j + Config.StartIndex);
                                item.UnregisterOnPropertyChanged(OnSourcePropertyChanged);
                                item.UnregisterOnGetGridCellEvent(HandleGetGridCell);
                                item.UnregisterOnUpdateTextBoxEvent(HandleUpdateTextBox);
                                item.unhookOnPropertyChanged();
                            }
                        }

                        // The mutex is released right after teardown, before the new tag
                        // properties are fetched. Nulling it stops a second release in finally.
                        tableAccessMutex.ReleaseMutex();
                        tableAccessMutex.Close();
                        tableAccessMutex = null;

                        rows = new TagViewerRowList(config.ColumnsFields);
                    }

                    if (tagPropertyMap == null)
                    {
                        tagPropertyMap = new Dictionary<TagKey, ITagProperty>();
                    }
                    else
                    {
                        tagPropertyMap.Clear();
                    }

                    var tagsToCreate = new List<string>();

                    // The column paths of every configured row are flattened into one batch, so
                    // all tag properties come from a single GetTagsProperties call.
                    foreach (var rowConfig in rowsConfiguration)
                    {
                        tagsToCreate.AddRange(rowConfig.ColumnsTagPath);
                    }

                    tagPropertyMap = ViewerTagManager.GetTagsProperties(tagsToCreate);
                    tagsToCreate.Clear();

                    lock (rows)
                    {
                        // Entries before StartIndex are skipped, and with UseCount filling stops
                        // once Count rows exist. For example, StartIndex 2 and Count 3 over 10
                        // entries turns entries 2, 3 and 4 into rows. Each used entry is disposed
                        // and nulled.
                        for (var i = 0; i < rowsConfiguration.Length; i++)
                        {
                            if (i < Config.StartIndex)
                            {
                                continue;
                            }

                            if (Config.UseCount && rows.Count >= Config.Count)
                            {
                                break;
                            }

                            var rowConfig = rowsConfiguration[i];
                            var tagProperties = ResolveTags(tagPropertyMap, rowConfig.ColumnsTagPath);
                            rows.Add(tagProperties, Config.StartIndex);
                            rowConfig.Dispose();
                            rowsConfiguration[i] = null;
                        }
                    }

                    // A non-empty configuration that produced no rows is logged. A StartIndex past
                    // the length is an error; UseCount with a Count of zero or less is a warning.
                    if (rowsConfiguration.Length != 0 && rows.Count == 0)
                    {
                        if (Config.StartIndex > rowsConfiguration.Length)
                        {
                            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error,
                                RuntimeSource.Objects, string.Format(
                                    StringTable
                                        .MTV_Info_StartIndexBiggerThanLength,
                                    Name.Text, rowsConfiguration.Length));
                        }
                        else if (Config.UseCount && Config.Count <= 0)
                        {
                            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.warning,
                                RuntimeSource.Objects,
                                string.Format(StringTable
                                    .MTV_Info_ZeroCount, Name.Text));
                        }
                    }
                }

                return true;
            }
            finally
            {
                // Runs on every exit. Each cell of the current rows is subscribed again and gets
                // its three handlers, matching what the teardown loop removed.
                if (rows != null)
                {
                    lock (rows)
                    {
                        foreach (var row in rows)
                        {
                            row.Reset();

                            while (row.MoveNext())
                            {
                                var item = row.Current.Value;
                                // row.Index is offset by StartIndex so the subscription uses the
                                // same absolute index that teardown used (j + StartIndex).
                                var rowIndex = row.Index + Config.StartIndex;
                                var columnIndex = config.ColumnsFields.IndexOf(item.MultiTagItem);
                                SubscribeTag(_engine, true, item.MultiTagItem, this,
                                    columnIndex.ToString(), rowIndex);
                                item.RegisterOnPropertyChanged(OnSourcePropertyChanged);
                                item.RegisterOnUpdateTextBoxEvent(HandleUpdateTextBox);
                                item.RegisterOnGetGridCellEvent(HandleGetGridCell);
                            }
                        }
                    }
                }

                // Covers exits where the owned mutex was not already released and closed after
                // teardown, such as an exception.
                tableAccessMutex?.ReleaseMutex();
                tableAccessMutex?.Close();
            }
        }
    }

    #endregion multitagviewer
}
