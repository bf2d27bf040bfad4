/*
 * Groups incoming history items into per-table batches and writes them to disk through runtime
 * tags, and loads a history document's tags so each table name can later be traced back to its
 * document. WriteHistoryWork runs as a background worker handler: it splits items by the table
 * name that GetHdTableName gives, resolves a tag for each batch and writes each item.
 * LoadSingleTable expands document items into runtime tags, caches them per document in
 * TagsByDocument and fills documentsByName. Both caches are created on first use.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using HistoryEditor;
using Kernel;
using Kernel.Helpers;
using Kernel.History;
using Kernel.Messages;
using Kernel.Tag;
using ProtoBuf.Meta;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;

namespace HistoryEngine
{
    public partial class HistoryManager
    {
        /// <summary>
        /// e.Argument is expected to be a dictionary from a key, passed to GetHdTableName, to that
        /// key's history items.
        /// </summary>
        private void WriteHistoryWork(object sender, DoWorkEventArgs e)
        {
            ProcessedCount++;

            Dictionary<string, List<global::Kernel.History.HistoryItem>> definitive = (e.Argument as Dictionary<string, List<Kernel.History.HistoryItem>>);

            Dictionary<string, List<global::Kernel.History.HistoryItem>> toSave = new Dictionary<string, List<global::Kernel.History.HistoryItem>>();
            foreach (var item in definitive)
            {
                foreach (var hi in item.Value)
                {
                    // Items sharing a key can land in different batches when their timestamps give
                    // different table names.
                    string hdTableName = GetHdTableName(item.Key, hi.Timestamp);
                    if (!toSave.ContainsKey(hdTableName))
                    {
                        toSave.Add(hdTableName, new List<global::Kernel.History.HistoryItem>());
                    }
                    toSave[hdTableName].Add(hi);
                }
            }


            foreach (var tableItem in toSave)
            {
                // The tag name is the text before the last underscore, so a batch named "Pump1_7"
                // resolves the tag "Pump1".
                var tableName = tableItem.Key.Substring(0, tableItem.Key.LastIndexOf('_'));
                ITag tag;

                tag = TagManager.GetRuntimeTagFromTagName(tableName) as ITag;
                // A batch whose name does not resolve to an ITag is skipped without logging.
                if (tag == null)
                {
                    continue;
                }

                // The try covers a whole batch, so an exception drops that table's remaining
                // items, logs a warning and moves on to the next table.
                try
                {
                    foreach (global::Kernel.History.HistoryItem hi in tableItem.Value)
                    {
                        HistoryEngItem engItem = new HistoryEngItem(tag);
                        engItem.Value = hi.Value;
                        engItem.Quality = hi.Quality;
                        // The timestamp is passed on as DateTime ticks.
                        engItem.Timestamp = hi.Timestamp.Ticks;

                        // The editor item is looked up by upper-cased name; if none is found, null
                        // is passed on as the table.
                        HistoryItemsByName.TryGetValue(tableName.ToUpper(), out HistoryEditor.HistoryItem table);
                        WriteHistoryItemOnDisk(table, engItem, tableName);
                    }
                }
                catch (Exception ex)
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, RuntimeSource.HistoryManager, tableName + ": " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Load the tags of a history document and store table name - document info in a dictionary for successive load
        /// </summary>
        public void LoadSingleTable(HistoryDocument doc)
        {
            List<ITag> tableTags;

            if (doc == null)
            {
                return;
            }

            if (TagsByDocument == null)
            {
                TagsByDocument = new ConcurrentDictionary<HistoryDocument, List<ITag>>();
            }

            // Tags are resolved only once per document; later calls reuse the cached list and only
            // refresh the name map.
            if (!TagsByDocument.TryGetValue(doc, out tableTags))
            {
                tableTags = new List<ITag>();

                foreach (HistoryEditor.HistoryItem item in doc.Items)
                {
                    string logMessage;

                    // An item with no Tag but with a TagName is logged as invalid, and an item
                    // with neither is skipped silently.
                    if (string.IsNullOrEmpty(item.Tag))
                    {
                        if (string.IsNullOrEmpty(item.TagName))
                        {
                            continue;
                        }

                        logMessage = string.Format(StringTable.HistoryManager_InvalidTag, item.TagName, doc.Name);
                        RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, RuntimeSource.HistoryManager, logMessage);
                        continue;
                    }

                    ITag[] tags = new ITag[] { };
                    var runtimeTag = TagManager.GetRuntimeTagFromTagName(item.Tag);

                    // Dummy tags are logged with the document name and left out.
                    if (TagManager.IsDummyTag(runtimeTag))
                    {
                        logMessage = string.Format(StringTable.HistoryManager_InvalidTag, item.Tag, doc.Name);
                        RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, RuntimeSource.HistoryManager, logMessage);
                        continue;
                    }

                    ITag t = runtimeTag as ITag;
                    if(t != null)
                    {
                        tags = new ITag[] { t };
                    }
                    else
                    {
                        // A vector contributes each of its members that is an ITag, and any other
                        // runtime object is skipped.
                        AbstractVector v = runtimeTag as AbstractVector;

                        if (v == null)
                        {
                            continue;
                        }

                        tags = v.GetTags().Where(x => x is ITag).Select(x => x as ITag).ToArray<ITag>();
                    }


                    if (tags != null && tags.Length > 0)
                    {
                        tableTags.AddRange(tags);
                    }

                }

                // If another thread cached this document first, TryAdd keeps that entry, but the
                // list built here is still used below.
                TagsByDocument.TryAdd(doc, tableTags);
            }

            if (documentsByName == null)
            {
                documentsByName = new ConcurrentDictionary<string, HistoryDocument>();
            }

            foreach (ITag tag in tableTags)
            {
                string tableName = null;

                // Only the segment after the first slash is kept, so "Area/Pump1" gives "Pump1"
                // and "A/B/C" gives "B".
                if (tag.Name.ValueString.Contains('/'))
                {
                    tableName = tag.Name.ValueString.Split('/')[1];
                }
                else
                {
                    tableName = tag.Name.ValueString;
                }

                // The first document to claim a table name keeps it, and later documents with the
                // same name do not replace it.
                if (documentsByName.ContainsKey(tableName))
                {
                    continue;
                }
                else
                {
                    documentsByName.TryAdd(tableName, doc);
                }
            }
        }


    }
}
