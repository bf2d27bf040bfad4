/*
 * Queues tag values for writing to history files, either as one table row set per document or as
 * per-tag entries for each item. WriteDocument is the entry point: it drops work while the engine
 * is paused and caps both queues, logging a warning when it does. It then starts a bounded number
 * of background tasks to process what it queued. BuildHistoryEntry turns one tag into a
 * single-entry map from its history file path to a one-item list. WriteTagHistory and
 * WriteVectorHistory reuse it for scalar and vector tags.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using ConfigSuite.Internationalization;
using Editors;
using HistoryEditor;
using HistoryItem = HistoryEditor.HistoryItem;
using Kernel.DataBaseHelper;
using Kernel.History;
using Kernel.Helpers;
using Kernel.Messages;
using ConfigSuite.ProjectSettings;
using Kernel;
using Kernel.Engine;
using Kernel.Tag;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace HistoryEngine
{
    public partial class HistoryManager
    {
        public void WriteDocument(HistoryDocument historyDocument, IEngine engine)
        {
            if (engine.EnginePauseState == EnginePauseState.Paused)
            {
                return;
            }

            if (historyDocument.IsSingleTable)
            {
                // Without a database manager for the default item's connection, a single-table
                // document is dropped silently.
                if (GetDatabaseManager(historyDocument.DefaultItem.DatabaseConnection) == null)
                {
                    return;
                }

                var tableList = BuildDatabaseItems(historyDocument);
                if (tableList == null || tableList.Count == 0)
                {
                    return;
                }

                // At most 1024 documents wait in documentQueue; beyond that the document is not
                // queued and only a warning is logged.
                if (documentQueue.Count < 1024)
                {
                    documentQueue.Enqueue((historyDocument, tableList));
                }
                else
                {
                    string message = string.Format(StringTable.HistoryManager_ValueSkipped_SystemOverload,
                        historyDocument.Name);
                    RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.Documents, message);
                }

                // A new background task is started only while pendingTagCount is below 16, so
                // repeated calls cannot launch unbounded tasks.
                if (pendingTagCount < maxvalue)
                {
                    pendingTagCount++;
                    Task.Run(RunStartupTasks);
                }
                return;
            }

            // Every item of one document shares this timestamp, so all rows written for one call
            // carry the same time.
            var timestamp = DateTime.Now;

            foreach (HistoryItem item in historyDocument.Items)
            {
                // Once the shared queue reaches 65536 entries, this item and every later item of
                // the document are skipped after one warning.
                if (historyQueue.Count >= maxqueue)
                {
                    string message = string.Format(StringTable.HistoryManager_ValueSkipped_SystemOverload,
                        historyDocument.Name);
                    RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.Documents, message);
                    break;
                }

                var tagName = item.TagName;
                var tags = new GeneralTagEnumerator("@" + tagName, null);

                // The '@'-prefixed name is first checked through the tag enumerator; a name that
                // yields nothing or reports any error is skipped, and the enumerator is disposed
                // on each path.
                if (!tags.MoveNext() || !(tags.Current.ErrorCode.Key is EnumTagStringErrors.NoError))
                {
                    tags.Dispose();
                    continue;
                }

                var tagArray = TagManager.GetRuntimeTagFromTagName(tagName);
                if (tagArray == null)
                {
                    tags.Dispose();
                    continue;
                }

                ITag tag = tagArray as ITag;

                // A scalar tag is written under the history item's tag name, while each element of
                // a vector is written under its own atomic name.
                if (tag != null && !string.IsNullOrWhiteSpace(tagName))
                {
                    var aux = BuildHistoryEntry(tag, item, timestamp, false);
                    if (aux.Value != null)
                    {
                        historyQueue.Enqueue(aux);
                    }
                }
                else if (tagArray is AbstractVector at)
                {
                    foreach (var v in at.GetTags())
                    {
                        if (v is ITag t)
                        {
                            var aux = BuildHistoryEntry(t, item, timestamp, false, true);
                            if (aux.Value != null)
                            {
                                historyQueue.Enqueue(aux);
                            }
                        }
                    }
                }
                else
                {
                    // Anything that is neither a tag nor a vector is only logged, and nothing is
                    // queued for it.
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Documents, StringTable.HistoryManager_DataType_Not_Allowed);
                }

                tags.Dispose();
            }

            // Same cap of 16 as the single-table branch, applied to pendingWriteCount.
            if (pendingWriteCount < maxvalue)
            {
                pendingWriteCount++;
                Task.Run(ShutdownResources);
            }

            if (RedundancyHelper.HasHFFileToProcess)
            {
                ProcessHistoryRedundancyFileMerge();
            }
        }

        /// <summary>
        /// A null Value in the returned pair means nothing should be written, and every caller
        /// checks for it. Otherwise the value holds one file path mapped to a list with this tag's
        /// single item.
        /// </summary>
        private KeyValuePair<HistoryItem, Dictionary<string, List<HistoryEngItem>>> BuildHistoryEntry(ITag tag,
            HistoryItem historyItem, DateTime timestamp, bool checkDeadBand, bool useAtomicName = false)
        {
            // In a redundant setup, the three listed server states return no entry, so no history
            // is written in them.
            if (ProjectSettingsHandler.IsAppRedundant)
            {
                if (Kernel.Helpers.RedundancyHelper.ServerStatus == RedundancyHelper.StatusOfServer.OFFDUTY ||
                    Kernel.Helpers.RedundancyHelper.ServerStatus == RedundancyHelper.StatusOfServer.ONDUTY ||
                    Kernel.Helpers.RedundancyHelper.ServerStatus == RedundancyHelper.StatusOfServer.ONEIGHBOUR)
                {
                    return new KeyValuePair<HistoryItem, Dictionary<string, List<HistoryEngItem>>>(historyItem, default);
                }
            }

            var dictionaryqueue = new Dictionary<string, List<HistoryEngItem>>();

            var l = new List<HistoryEngItem>();

            var item = new HistoryEngItem(tag);


            if (checkDeadBand)
            {
                // With checkDeadBand set, an item whose WriteItemDeadBand check fails also yields
                // no entry.
                if (!item.WriteItemDeadBand(historyItem))
                {
                    return new KeyValuePair<HistoryItem, Dictionary<string, List<HistoryEngItem>>>(historyItem, default);
                }
            }

            item.Timestamp = timestamp.Ticks;

            l.Add(item);

            string tagName = !useAtomicName ? historyItem.TagName : tag.AtomicName;

            var arrayWordFlag = tag.AtomicName.Contains('[');
            var tagArray = TagManager.GetRuntimeTagFromTagName(historyItem.TagName);
            // For a vector element whose full name has a path, only the last segment is used, e.g.
            // "Area/Vec[2]" becomes "Vec[2]".
            if ((arrayWordFlag) && (tagArray is AbstractVector) && (tag.Name.ValueString.Contains('/')))
            {
                tagName = tag.Name.ValueString.Split("/").Last();
            }

            // The file name is built from the upper-cased tag name and the item's timestamp, then
            // placed under the project's history files folder.
            string filename = getHistoryFullPath(tagName.ToUpper(), new DateTime(item.Timestamp));

            string finalfilename = Paths.AppendProjectPath(HistoryFilesFolder) + Path.DirectorySeparatorChar +
                                   filename;
            dictionaryqueue.Add(finalfilename, l);

            return new KeyValuePair<HistoryItem, Dictionary<string, List<HistoryEngItem>>>(historyItem, dictionaryqueue);
        }

        /// <summary>
        /// Writes one scalar tag under the history item's name; enqueueOption is passed straight
        /// through to EnqueHistoryHelper.
        /// </summary>
        private void WriteTagHistory(ITag tag, HistoryItem historyItem, DateTime timestamp, bool checkDeadBand, bool enqueueOption = true)
        {
            var element = BuildHistoryEntry(tag, historyItem, timestamp, checkDeadBand, false);
            if (element.Value != null)
            {
                EnqueHistoryHelper(element, enqueueOption);
            }
        }

        /// <summary>
        /// Writes each tag element of the vector under its own atomic name, with the same deadband
        /// and enqueue options for all elements.
        /// </summary>
        private void WriteVectorHistory(AbstractVector vector, HistoryItem historyItem, DateTime timestamp, bool checkDeadBand, bool enqueueOption = true)
        {
            foreach (var item in vector.GetTags())
            {
                // An element that is not an ITag becomes null here and is skipped.
                var tag = item as ITag;
                if (tag == null)
                {
                    continue;
                }
                var element = BuildHistoryEntry(tag, historyItem, timestamp, checkDeadBand, true);
                if (element.Value != null)
                {
                    EnqueHistoryHelper(element, enqueueOption);
                }
            }
        }

        /// <summary>
        /// Limit shared by pendingTagCount and pendingWriteCount on how many background task
        /// launches are counted.
        /// </summary>
        private const int maxvalue = 16;
        /// <summary>
        /// Size of historyQueue at which WriteDocument stops queueing further items.
        /// </summary>
        private const int maxqueue = 65536;
   
    }
}
