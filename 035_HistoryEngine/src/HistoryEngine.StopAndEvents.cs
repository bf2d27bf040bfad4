/*
 * Shuts down the history engine and routes runtime events to the history manager. During stopping,
 * the engine first removes its callbacks from SVHistory, TagController and HistoryService, then
 * stops the manager's timers, and only then drops its own state. OnEvent checks each incoming
 * event in a fixed order, and the first case that matches handles it and returns. ProcessTasks
 * starts a redundancy merge in the background when a file is waiting, and only one merge runs at a
 * time.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Editors;
using GrpcService.Services;
using HistoryEditor;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.History;
using Kernel.Messages;
using Kernel.Tag;
using ZentaDex.Libs;
using WebAppServerApi.Controllers;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace HistoryEngine
{
    public partial class HistoryEngine : AbstractEngine
    {
        #region Override methods

        protected override void Stopping()
        {
            RuntimeLogger.Log(MessageSeverity.MSG, RuntimeSource.Engine, string.Format(StringTable.StoppingEngine, "History"));

            // The external callbacks are removed before any state is cleared, so none of them is
            // called after the maps they read have been set to null.
            SVHistory.UnregisterOnLoadHistoryToTag(this.CollectHistoryForRange);

            TagController.UnregisterOnGetTagHistoryEvent(this.BuildHistoryJson);
            TagController.UnregisterOnGetTagsHistoryEvent(this.GroupHistoryByTag);

            SVHistory.UnregisterGetHistory(this.ReadHistoryItems);
            SVHistory.UnregisterGetHistories(this.HandleGetTagsHistory);

            HistoryService.GetHistory -= this.HandleGetHistory;
            HistoryService.GetFirstHistoricDateEvent -= this.HandleFirstHistoricDate;

            try
            {
                if (historyManager != null)
                {
                    //We must stop all timer, otherwise we might end up with a time writing in an unloaded history engine
                    historyManager.StopTagFrequencyTimer();
                    historyManager.StopWriteFilesTimer();
                    historyManager.UnloadSaveTriggers(this);
                }

                // After this, OnEvent reaches the manager only through null-conditional calls, so
                // a late event does nothing.
                historyManager = null;

                if (tagEventMap != null)
                {
                    foreach (var pair in tagEventMap)
                        pair.Key.Subscribe(pair.Value, false, false);
                }

                if (Subscriptions != null)
                {
                    foreach (var pair in Subscriptions)
                        SubscribeTriggerEvents(pair.Key, false);
                }

                SetEventSubscriptions(false);

                tagEventMap?.Clear();
                tagEventMap = null;

                Subscriptions?.Clear();
                Subscriptions = null;

                historicDatesByTag?.Clear();
                historicDatesByTag = null;

                historyItemsByTag?.Clear();
                historyItemsByTag = null;

                documents?.Clear();
                documents = null;

                if (tagRemover != null)
                    tagRemover.Stop();
                tagRemover = null;

                // The base class stops only after the engine's own resources are released.
                base.Stopping();

                RuntimeLogger.Log(MessageSeverity.MSG, RuntimeSource.Engine, string.Format(StringTable.StoppedEngine, "History"));
            }
            catch
            {
            }
        }

        protected override string WatchedDirectory
        {
            get { return "History"; }
        }

        public override void OnEvent(IEvent ev)
        {
            // A modified document is written only when its save trigger evaluates true, and a null
            // manager skips the write.
            if (ev.Id == (int)EventReservedId.InfoModified)
            {
                var saveDocument = ev.Info as HistoryDocument;
                if (saveDocument?.EvaluateSaveTrigger() == true)
                    historyManager?.WriteDocument(saveDocument, this);
                return;
            }

            if (ev.Id == (int)EventReservedId.TagValue)
            {
                // The tag's value string is taken as a new frequency for the document's items.
                var time = ((TagProperty)((AbstractTag)((SimpleTagEvent)ev).Tag).Value).ValueString;

                var h = ev.Info as HistoryDocument;
                if (h == null)
                    return;

                // "500" parses, so each item gets the string "500" and the timer is rebuilt, while
                // "abc" or "1.5" fails to parse, so a warning is logged and the items keep their
                // old frequency.
                if (int.TryParse(time, out _))
                {
                    foreach (var tmp in h.Items)
                        tmp.TimeFrequency = time;

                    // Deploy new settings on document ...
                    historyManager?.timerCreateByTagFrequency(h, this);
                }
                else
                {
                    RuntimeLogger.Log(MessageSeverity.WRN, RuntimeSource.Engine,
                        string.Format(StringTable.HistoryFrequencyInvalidTagValue, ((AbstractTag)((SimpleTagEvent)ev).Tag).NameInternal,
                            h.FullNameDocument));
                }
                return;
            }

            // Info that handles its own events takes precedence over the HistoryDocument case
            // below.
            if (ev.Info is IEventHandler)
            {
                ((IEventHandler)ev.Info).ProcessEvent(ev);
                return;
            }

            var historyDocument = ev.Info as HistoryDocument;
            if (historyDocument != null)
            {
                historyDocument.EnableChanged();

                // A document is loaded as a single table only if it is flagged single-table and
                // its save trigger holds, but EnableChanged runs in either case.
                if (historyDocument.IsSingleTable && historyDocument.EvaluateSaveTrigger())
                    historyManager?.LoadSingleTable(historyDocument);
                return;
            }

            var param = ev as ITagEvent;
            if (param?.Tag == null)
                return;

            // Only the leaf part of the tag's full name is passed to the manager as its key.
            var value = ExtractLeafName((param.Tag as ITag).Name.ValueString);
            historyManager?.OnTagEvent(value, new Kernel.History.HistoryEngItem((ITag)param.Tag), true);
        }
        
        public override void ProcessTasks()
        {
            base.ProcessTasks();
            
            // Nothing is started unless a file is waiting to be processed.
            if (!RedundancyHelper.HasHFFileToProcess)
                return;

            // Only one merge runs at a time; a new one starts only after the previous task has
            // finished, whether it ran to completion, faulted or was cancelled.
            if (backgroundTask != null && !backgroundTask.IsCompleted)
                return;

            // Task.Run puts the merge on the thread pool, so ProcessTasks returns without waiting
            // for it.
            backgroundTask = Task.Run(this.RunRedundancyMerge);
        }

        public override string EngineName
        {
            get { return "History"; }
        }
        
        #endregion
    }
}
