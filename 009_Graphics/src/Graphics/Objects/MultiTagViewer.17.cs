/*
 * Reads a data source's row configuration and can rebuild this viewer's rows from it. The path can
 * be resolved first, the configuration is read for the configured column paths, and the tag that
 * reports the vector size can be subscribed again. Rebuilding happens under a lock on the row list
 * and a system-wide named mutex. Old rows are detached from the engine and from their handlers,
 * and new rows are built from tag properties fetched for all column paths at once. The finally
 * block re-attaches whatever rows exist on every exit after the null check.
 */
using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using WPFHelpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using WPFHelpers.Collections;
using Containers;

namespace Graphics.Objects
{
  /// <summary>
  /// Defines a tags viewer that shows a multittag viewer data.
  /// </summary>
  public partial class MultiTagViewer : AbstractObjectWithItems, 
    ICloneable,
    IEventHandler,
    INumberOfDecimals
  {
    /// <summary>
    /// Reads the row configuration of the data source and, if asked, creates the rows again.
    /// </summary>
    /// <param name="_resolvePath">resolve and format the data source path before reading the configuration.</param>
    /// <param name="_forceUpdate">subscribe again to the tag that holds the dynamic vector size.</param>
    /// <param name="_rebuildRows">unsubscribe the current rows and create the row collection again.</param>
    /// <returns>if a row configuration has been found.</returns>
    private bool RefreshTagRows(bool _resolvePath, bool _forceUpdate, bool _rebuildRows = false)
    {
      // Stays null unless the rebuild path takes the named mutex, so the finally block releases
      // only a mutex that is still held.
      Mutex mutex = null;
      string nativePLCPath;
      string[] columnPaths;
      MultiTagViewerRowConfig[] mtvrConfig;

      try
      {
        // With no row list there is nothing to fill or re-attach, and the finally block skips its
        // work as well.
        if (rows == null)
        {
          return false;
        }

        columnPaths = config.ColumnsFields.Select(x => x.Path).ToArray();

        //Gets the tag path
        nativePLCPath = config.DataSource;
        // Without resolving, the raw data source string is used as the path. With resolving, it is
        // formatned by the tag manager and every '@' is removed.
        if (_resolvePath)
        {
          nativePLCPath = ResolveTagPath(config.DataSource);
          nativePLCPath = TagManager.FormatName(nativePLCPath).Replace("@", "");
        }
        dynamicVectorName = nativePLCPath;

        mtvrConfig = ViewerTagManager.GetMTVRowConfiguration(nativePLCPath, columnPaths);
        // When the size tag reports more entries than the configuration returned, the
        // configuration is read one more time with the same arguments.
        if (tagProperty != null && mtvrConfig != null && tagProperty.ValueInt > mtvrConfig.Length)
        {
          mtvrConfig = ViewerTagManager.GetMTVRowConfiguration(nativePLCPath, columnPaths);
        }

        // If the formatted path gives no rows, the resolved path is tried without formatting. The
        // vector name used for the size lookup changes only when that path is not empty.
        if ((mtvrConfig == null || mtvrConfig.Length == 0) && _resolvePath)
        {
          nativePLCPath = ResolveTagPath(config.DataSource);
          if (!string.IsNullOrEmpty(nativePLCPath))
          {
            mtvrConfig = ViewerTagManager.GetMTVRowConfiguration(nativePLCPath, columnPaths);
            dynamicVectorName = nativePLCPath;
          }
        }

        if (_forceUpdate)
        {
          // The old size event is unsubscribed and dropped before a new one is looked up, so the
          // viewer holds at most one.
          if (tagProperty != null && tagEvent != null)
          {
            tagProperty.Subscribe(tagEvent, false, false);
            tagEvent = null;
            tagProperty = null;
          }

          tagProperty = ViewerTagManager.GetDynamicVectorSize(dynamicVectorName);
          // If the vector itself has no size tag, the first column whose "vector.column" path has
          // one is used.
          if (tagProperty == null)
          {
            foreach (var item in Config.ColumnsFields)
            {
              var columnPath = dynamicVectorName + "." + item.Path;
              tagProperty = ViewerTagManager.GetDynamicVectorSize(columnPath);
              if (tagProperty != null)
                break;
            }
          }

          if (tagProperty != null)
          {
            tagEvent = _engine.CreateEvent(EngEventType.Cyclic, TagEventType.Asynchronous);
            tagEvent.Id = 5;
            tagEvent.Info = tagProperty;
            tagEvent.Handler = this;
            // A pending bind fires the new event once right away, and the flag is cleared so this
            // happens only once.
            if (isBound)
            {
              tagEvent.Set();
              isBound = false;
            }
            tagProperty.Subscribe(tagEvent, true, false);
          }
        }

        if (mtvrConfig == null)
        {
          return false;
        }

        // Without a rebuild request the caller only learns whether a configuration exists, and the
        // current rows are kept.
        if (!_rebuildRows)
        {
          return true;
        }

        lock (rows)
        {
          mutex = new Mutex(true, ViewerTagManager.CLEAR_LOCK_MUTEX_NAME, out var acquiredNew);
          // When the mutex already exists, this thread waits up to one second to own it. On
          // timeout the call returns false and the rows are left as they are.
          if (!acquiredNew)
          {
            acquiredNew = mutex.WaitOne(1000);
          }
          if (!acquiredNew)
          {
            mutex.Close();
            mutex = null;
            return false;
          }

          if (rows != null)
          {
            // unsubscribe the current rows
            int rowCount = rows.Count;
            for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
              MultiTagViewerRow rowData = rows[rowIndex];
              rowData.subscribe(_engine, false);
              rowData.Reset();
              while (rowData.MoveNext())
              {
                MultiTagViewerRowItemWrapper itemWrapper = rowData.Current.Value;
                int idx = config.ColumnsFields.IndexOf(itemWrapper.MultiTagItem);
                // The column id is the item's position in ColumnsFields as text, and the row id is
                // the row's position offset by StartIndex. This matches the ids used when
                // subscribing in the finally block.
                SubscribeTag(_engine, false, itemWrapper.MultiTagItem, this, idx.ToString(), rowIndex + Config.StartIndex);
                itemWrapper.UnregisterOnPropertyChanged(OnSourcePropertyChanged);
                itemWrapper.UnregisterOnGetGridCellEvent(FindRowCell);
                itemWrapper.UnregisterOnUpdateTextBoxEvent(OnUpdateTextBox);
                itemWrapper.unhookOnPropertyChanged();
              }
            }

            // Releases and closes the named mutex once the old rows are detached, before the new rows are
            // built. Setting it to null keeps the finally block from closing it a second time.
            mutex.ReleaseMutex();
            mutex.Close();
            mutex = null;
            rows = new TagViewerRowList(config.ColumnsFields);
          }

          if (tagKeyProperties == null)
          {
            tagKeyProperties = new Dictionary<TagKey, ITagProperty>();
          }
          else
          {
            tagKeyProperties.Clear();
          }

          var tagPaths = new List<string>();
          foreach (var rowConfig in mtvrConfig)
          {
            tagPaths.AddRange(rowConfig.ColumnsTagPath);
          }
          // One batched lookup replaces the dictionary that was just cleared or created.
          tagKeyProperties = ViewerTagManager.GetTagsProperties(tagPaths);
          tagPaths.Clear();

          lock (rows)
          {
            // Entries before StartIndex are skipped, and once Count rows exist the rest are
            // skipped. For example, with 10 entries, StartIndex 2, UseCount and Count 3, rows come
            // from entries 2, 3 and 4.
            for (int i = 0; i < mtvrConfig.Length; i++)
            {
              if (i < Config.StartIndex)
              {
                continue;
              }

              // if we are over the max number of items skip the row
              if (Config.UseCount && rows.Count >= Config.Count)
              {
                continue;
              }

              ITagProperty[] rowTags = ResolveTags(tagKeyProperties, mtvrConfig[i].ColumnsTagPath);
              rows.Add(rowTags, Config.StartIndex);
              // Each entry that became a row is disposed and cleared from the array once its tags
              // are resolved.
              mtvrConfig[i].Dispose();
              mtvrConfig[i] = null;
            }
          }

          // If the configuration had entries but produced no rows, the reason is logged: a warning
          // when StartIndex is past the end, or info for a count of zero or less.
          if (mtvrConfig.Length != 0 && rows.Count == 0)
          {
            if (Config.StartIndex > mtvrConfig.Length)
            {
              Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, RuntimeSource.Viewer, string.Format(StringTable.MTV_Info_StartIndexBiggerThanLength, this.Name.Text, mtvrConfig.Length));
            }
            else if (Config.UseCount && Config.Count <= 0)
            {
              Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Info, RuntimeSource.Viewer, string.Format(StringTable.MTV_Info_ZeroCount, this.Name.Text));
            }
          }
        }

        return true;
      }
      finally
      {
        if (rows != null)
        {
          lock (rows)
          {
            foreach (var rowData in rows)
            {
              rowData.Reset();
              while (rowData.MoveNext())
              {
                MultiTagViewerRowItemWrapper itemWrapper = rowData.Current.Value;
                // The row id and column id are built the same way as when unsubscribing, so the
                // engine sees matching keys.
                int id = rowData.Index + Config.StartIndex;
                int idx = config.ColumnsFields.IndexOf(itemWrapper.MultiTagItem);
                string tagOfColumn = idx.ToString();

                // Subscribes to the MultiTagViewerRowItemWrapper
                SubscribeTag(_engine, true, itemWrapper.MultiTagItem, this, tagOfColumn, id);
                itemWrapper.RegisterOnPropertyChanged(OnSourcePropertyChanged);
                itemWrapper.RegisterOnUpdateTextBoxEvent(OnUpdateTextBox);
                itemWrapper.RegisterOnGetGridCellEvent(FindRowCell);
              }
            }
          }
        }

        // Still set only when the rows were not rebuilt after the mutex was taken, because the
        // rebuild path releases it and sets it to null first.
        if (mutex != null)
        {
          mutex.ReleaseMutex();
          mutex.Close();
        }
      }
    }
  }
}
