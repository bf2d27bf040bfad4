/*
 * Starts the history engine, connects it to history-editor change notifications, and reads stored
 * history back into tags. Starting logs, registers handlers and sets the watched file pattern
 * before calling the base start. It then subscribes the handlers to HistoryUtil events, creates
 * frequency timers for each loaded document and starts the timed tag remover.
 * CollectHistoryForRange merges saved and unsaved entries, sorts them and writes them into one tag
 * or into the elements of a vector. The event handlers find the named history document and either
 * reload it or update saving for its items.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using HistoryEditor;
using HistoryEditor.Utils;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.History;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using static HistoryEditor.Utils.HistoryUtil;

namespace HistoryEngine
{
    public partial class HistoryEngine : AbstractEngine
    {
        /// <summary>
        /// Reads daysToGapCheck + 1 days of files, starting at actualTime, so a value of 2 reads
        /// three days and a negative value reads none. Unsaved entries are still added. Any
        /// exception while filling the result is swallowed, so the result can be left partly
        /// filled.
        /// </summary>
        private void CollectHistoryForRange(DateTime actualTime, int daysToGapCheck, string documentName, long maxEntryToGather, ITypeString resultVar)
        {
            List<HistoryEngItem> hDataItems = new List<HistoryEngItem>();
            int daysSub;
            DateTime day;
            for (daysSub = 0; daysSub <= daysToGapCheck; daysSub++)
            {
                day = actualTime.AddDays(daysSub);
                hDataItems.AddRange(historyManager.GetHistoryDataFromFile(documentName, day));
            }
            #region Unsaved
            hDataItems.AddRange(historyManager.GetUnsavedHistories(documentName));
            #endregion

            // After the descending sort, index 0 holds the entry whose TimeFormatted sorts last,
            // and that is the only entry a single tag receives.
            hDataItems = hDataItems.OrderByDescending(HistItem => HistItem.TimeFormatted).ToList();

            try
            {
                int index;
                if (resultVar is ITag)
                {
                    // With no entries, the tag keeps its previous values.
                    if (hDataItems.Count > 0)
                        ApplyHistoryItemToTag(resultVar as ITag, hDataItems[0]);
                }
                else if (resultVar is Vector1Dim)
                {
                    Vector1Dim V1Dim;
                    ITag v1DimItem;
                    index = 0;
                    V1Dim = resultVar as Vector1Dim;
                    // Reset comes first so that filling starts at the first element, and existing
                    // elements are overwritten in order.
                    V1Dim.Reset();
                    while (V1Dim.MoveNext())
                    {
                        // Stops at the smallest of the entry count, maxEntryToGather and the
                        // vector length. For example, 5 entries, a limit of 3 and 10 elements fill
                        // elements 0 to 2.
                        if (index >= hDataItems.Count || index >= maxEntryToGather)
                            break;

                        v1DimItem = V1Dim.Current as ITag;
                        // An element that is not an ITag still uses up an index, so the matching
                        // history entry is skipped rather than moved to the next element.
                        if (v1DimItem != null)
                            ApplyHistoryItemToTag(v1DimItem, hDataItems[index]);

                        index++;
                    }
                    // A dynamic vector continues from where the pass above stopped and appends
                    // elements. For example, 2 existing elements, 5 entries and a limit of 4
                    // overwrite two elements and append two more.
                    if (resultVar is DynamicVector)
                    {
                        DynamicVector Vector = resultVar as DynamicVector;
                        while (index < hDataItems.Count && index < maxEntryToGather)
                        {
                            v1DimItem = Vector.Add(false, true) as ITag;

                            if (v1DimItem != null)
                                ApplyHistoryItemToTag(v1DimItem, hDataItems[index]);

                            index++;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void ApplyHistoryItemToTag(ITag tagResult, HistoryEngItem val)
        {
            // A null tag or item changes nothing, and the three fields are written through
            // ValueScript.
            if (tagResult != null && val != null)
            {
                tagResult.Timestamp.ValueScript = val.TimeFormatted;
                tagResult.Value.ValueScript = val.Value;
                tagResult.Quality.ValueScript = val.Quality;
            }
        }

        /// <summary>
        /// Returns the text after the last '/', so "area/doc" gives "doc". The cast throws if
        /// docName is not a string.
        /// </summary>
        private static string ExtractLeafName(object docName)
        {
            string name = (string)docName;
            if (name.Contains('/')) return name.Split('/').Last();
            else return name;
        }

        /// <summary>
        /// Replaces every collection and the HistoryManager with new, empty instances.
        /// StartFrequencyTimer reads documents and historyManager, so these must already exist when
        /// it runs.
        /// </summary>
        private void InitializeCollections()
        {
            tagEventMap = new Dictionary<ITagProperty, ITagEvent>();
            Subscriptions = new Dictionary<HistoryDocument, ITagEvent>();
            FrequencySubscriptions = new Dictionary<HistoryDocument, ITagEvent>();
            historicDatesByTag = new Dictionary<string, List<DateTime>>();
            historyItemsByTag = new Dictionary<string, List<HistoryEngItem>>();

            historyManager = new HistoryManager();

            documents = new List<HistoryDocument>();
        }

        protected override void Starting()
        {
            RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.History, string.Format(StringTable.StartingEngine, "History"));
            RegisterHandlers();

            //define what files this engine should subscribe to changes
            m_sWatchedExtension = "*.hist";
            base.Starting();

            // The event subscriptions and timers are set up only after base.Starting() returns.
            SetEventSubscriptions(true);
            StartFrequencyTimer();

            // An existing remover is reused, so a restart does not create a second one.
            if (tagRemover == null)
                tagRemover = new TimedTagRemover();
            tagRemover.Start();

            RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.History, string.Format(StringTable.StartedEngine, "History"));
        }

        public void StartFrequencyTimer()
        {
            //Para cada doc do frequency, crie os timers.
            try
            {
                // A null document list creates no timers. An exception from any document ends the
                // loop silently, so later documents get no timer.
                if (documents != null) foreach (var historyDoc in documents)
                        historyManager.timerCreateByTagFrequency(historyDoc, this);
            }
            catch { }
        }

        /// <summary>
        /// true adds the seven handlers and false removes the same method groups, so each register
        /// call must be paired with an unregister call to avoid duplicate handlers.
        /// </summary>
        private void SetEventSubscriptions(bool register)
        {
            if (register)
            {
                HistoryUtil.RegisterUpdateHistoryRuntimeEvent(ProcessHistoryDocument);
                HistoryUtil.RegisterUpdateTagsHistoryEvent(HandleTagsHistoryUpdate);
                HistoryUtil.RegisterUpdateTagsDeadbandEvent(ApplyTagDeadbands);
                HistoryUtil.RegisterUpdateHistTypeEvent(ApplyHistoryType);
                HistoryUtil.RegisterUpdateHistSettingsEvent(ApplyHistorySettings);
                HistoryUtil.RegisterUpdateSaveModeEvent(ApplyTagHistory);
                HistoryUtil.RegisterUpdateTableTypeEvent(ActivateHistoryDocument);
            }
            else
            {
                HistoryUtil.UnregisterUpdateHistoryRuntimeEvent(ProcessHistoryDocument);
                HistoryUtil.UnregisterUpdateTagsHistoryEvent(HandleTagsHistoryUpdate);
                HistoryUtil.UnregisterUpdateTagsDeadbandEvent(ApplyTagDeadbands);
                HistoryUtil.UnregisterUpdateHistTypeEvent(ApplyHistoryType);
                HistoryUtil.UnregisterUpdateHistSettingsEvent(ApplyHistorySettings);
                HistoryUtil.UnregisterUpdateSaveModeEvent(ApplyTagHistory);
                HistoryUtil.UnregisterUpdateTableTypeEvent(ActivateHistoryDocument);
            }
        }

        private void ProcessHistoryDocument(string documentName)
        {
            // Names that match no document are ignored. The document is reloaded before its save
            // expression is loaded.
            HistoryDocument histDoc = GetHistoryDocument(documentName);
            if (histDoc != null)
            {
                LoadDocument(histDoc, true);
                histDoc.LoadSaveExpression(this);
            }
        }

        private void HandleTagsHistoryUpdate(string documentName, bool adding, List<string> tagsToChange)
        {
            HistoryDocument histDoc = GetHistoryDocument(documentName);
            if (histDoc != null)
            {
                foreach (var hi in histDoc.Items)
                {
                    // Check if the Historian Editor is requesting an update to a known Tag.
                    if (tagsToChange.FirstOrDefault(requestedName => requestedName == hi.TagName) != null)
                        SaveItemForTag(histDoc, hi, adding);
                }
                // The save expression is reloaded only when tags are added, not when they are
                // removed.
                if (adding == true)
                    histDoc.LoadSaveExpression(this);
            }
        }
    }
}
