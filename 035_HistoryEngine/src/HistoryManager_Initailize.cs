/*
 * Registers history documents that save on a fixed time period, keeps their next due times, and
 * starts one shared background save thread. It also drains the queued tag and document writes and
 * changes per-tag settings in HistoryItemsByName, which is keyed by upper-cased tag name. A
 * registered document and its next due time are appended to activeDocuments and lastUpdateTimes
 * together under one lock. StopTagFrequencyTimer cancels that thread's token. OnTagEvent sends a
 * change event to the tag, vector or disk writer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Kernel;
using Kernel.History;
using Kernel.Engine;
using Kernel.Tag;
using Kernel.DataBaseHelper;
using HistoryEditor;
using HistoryItem = HistoryEditor.HistoryItem;

namespace HistoryEngine
{
    public partial class HistoryManager
    {
        #region private functions

        public void timerCreateByTagFrequency(HistoryDocument doc, IEngine engine)
        {
            if (doc != null)
            {
                // Only text that parses as false disables the document; an empty or unparsable
                // Enable value lets it through.
                bool enable;
                if (Boolean.TryParse(doc.Enable, out enable) && !enable)
                    return;

                if (doc.Items.Count == 0)
                    return;

                // A single item with no tag leaves nothing to save.
                if (doc.Items.Count == 1 && String.IsNullOrEmpty(doc.Items[0].Tag))
                    return;

                if (doc.DefaultItem != null && doc.DefaultItem.IsTimeFrequency)
                {
                    // Values starting with '@' are not handled by this timer path.
                    if (!String.IsNullOrEmpty(doc.DefaultItem.TimeFrequency) && !doc.DefaultItem.TimeFrequency.StartsWith('@'))
                    {
                        double tickPerSecond = 0;

                        // Despite its name, the parsed value is used as the period in seconds, as
                        // the FromSeconds call below shows; zero or negative values are rejected.
                        if (Double.TryParse(doc.DefaultItem.TimeFrequency, out tickPerSecond) && tickPerSecond > 0)
                        {
                            lock (activeDocuments)
                            {
                                activeDocuments.Add(doc);

                                var dt = DateTime.Now;

                                // Aligns the first due time to the period. Example: at
                                // 10:00:05.300 with period 2, adding 2000-300 ms gives
                                // 10:00:07.000. With period 0.2 the result, 10:00:05.200, is
                                // already past, so the check below moves it to 10:00:05.400.
                                dt = dt.AddMilliseconds(tickPerSecond * 1000 - dt.Millisecond);

                                if (dt < DateTime.Now)
                                    dt += TimeSpan.FromSeconds(tickPerSecond);

                                lastUpdateTimes.Add(dt);

                                // Running total of items over all registered documents.
                                itemCount += doc.Items.Count;
                            }

                            // Called on every registration; a new thread is created only when
                            // processingThread is null.
                            StartTimerThread(engine);
                        }
                    }
                }
            }
        }

        public void StartTimerThread(IEngine engine)
        {
            var worker = new BackgroundSaveWorker();
            worker.owner = this;
            worker.engine = engine;

            if (processingThread == null)
            {
                processingThread = new Thread(new ThreadStart(worker.RunSaveLoop));

                // The cancellation source is created before Start, so the token already exists
                // when the loop begins.
                cancelSource = new CancellationTokenSource();
                cancelToken = cancelSource.Token;

                processingThread.Priority = ThreadPriority.Highest;
                processingThread.Name = "History Manager Timer";

                processingThread.Start();
            }
        }

        public void StopTagFrequencyTimer()
        {
            if (processingThread != null)
            {
                // The thread is not joined. Clearing processingThread lets a later
                // StartTimerThread create a fresh thread.
                if (cancelSource != null)
                {
                    cancelSource.Cancel();
                    cancelSource.Dispose();
                    cancelSource = null;

                    processingThread = null;
                }
            }
        }

        private void DrainTagQueue()
        {
            // Empties the queue completely, saving each buffered entry.
            while (historyQueue.TryDequeue(out KeyValuePair<HistoryItem, Dictionary<string, List<HistoryEngItem>>> result))
            {
                SaveHistoryBuffer(result, true);
            }

            // Decremented once per drain call, not once per dequeued entry.
            pendingWriteCount--;
        }

        private void DrainDocumentQueue()
        {
            while (documentQueue.TryDequeue(out (HistoryDocument doc, List<DataBaseItems> items) data))
            {
                WriteSingleTable(data.doc, data.items);
            }

            // Likewise decremented once per call, however many documents were written.
            pendingTagCount--;
        }

        #endregion
        
        #region public functions

        public bool IsTagMonitored(string sTag)
        {
            // Tag names match case-insensitively by upper-casing. A null name throws.
            return HistoryItemsByName.ContainsKey(sTag.ToUpper());
        }

        /// <summary>
        /// Tags that are not monitored are silently skipped.
        /// </summary>
        public void UpdateTagsDeadband(Dictionary<string, double> dic)
        {
            foreach (var item in dic)
            {
                if (HistoryItemsByName.ContainsKey(item.Key.ToUpper()))
                {
                    HistoryItemsByName[item.Key.ToUpper()].TagChangeDeadBand = item.Value;
                }
            }
        }

        /// <summary>
        /// When isProperty is true, the type is set to 0 and the existing DatabaseConnection is
        /// kept. Otherwise the type is 1 with the given connection.
        /// </summary>
        public void UpdateHistoryType(List<string> tags, bool isProperty, string connectionItem)
        {
            foreach (var item in tags)
            {
                if (HistoryItemsByName.ContainsKey(item.ToUpper()))
                {
                    if (isProperty)
                    {
                        HistoryItemsByName[item.ToUpper()].HistoryType = 0;
                    }
                    else
                    {
                        HistoryItemsByName[item.ToUpper()].HistoryType = 1;
                        HistoryItemsByName[item.ToUpper()].DatabaseConnection = connectionItem;
                    }
                }
            }
        }

        /// <summary>
        /// Setting NeverDeleteHistory leaves DaysToKeep unchanged.
        /// </summary>
        public void UpdateHistorySettings(List<string> tags, bool neverDelete, int daysToKeep)
        {
            foreach (var item in tags)
            {
                if (HistoryItemsByName.ContainsKey(item.ToUpper()))
                {
                    if (neverDelete)
                    {
                        HistoryItemsByName[item.ToUpper()].NeverDeleteHistory = true;
                    }
                    else
                    {
                        HistoryItemsByName[item.ToUpper()].NeverDeleteHistory = false;
                        HistoryItemsByName[item.ToUpper()].DaysToKeep = daysToKeep;
                    }
                }
            }
        }

        public void OnTagEvent(
            String sTagName,
            HistoryEngItem item,
            Boolean tryConnect)
        {
            // Taken before the lookups, so every writer receives the event time.
            var currentDateTime = DateTime.Now;
            
            if (!HistoryItemsByName.TryGetValue(sTagName.ToUpper(), out HistoryItem hisConfigItem))
                return;
            // Only items configured to record on change are handled.
            if (hisConfigItem.IsOnTagChanged == false)
                return;

            ITypeString rti = TagManager.GetRuntimeTagFromTagName(sTagName);

            // An ITag whose config has a blank TagName skips this branch and ends at the disk
            // fallback.
            if (rti is ITag && !String.IsNullOrWhiteSpace(hisConfigItem.TagName))
            {
                WriteTagHistory(rti as ITag, hisConfigItem, currentDateTime, true, tryConnect);
                return;
            }

            if (rti is AbstractVector)
            {
                WriteVectorHistory(rti as AbstractVector, hisConfigItem, currentDateTime, true, tryConnect);
                return;
            }

            WriteHistoryItemOnDisk(hisConfigItem, item, sTagName.ToUpper());
        }
        #endregion
    }
}
