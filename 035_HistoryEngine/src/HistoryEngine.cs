/*
 * Serves tag history to HistoryService requests and keeps tag change subscriptions feeding the
 * history manager. Requests arrive through the three handlers wired in the constructor. Each
 * handler looks up the tag's history item and routes the tag either to per-day proprietary files,
 * merged with unsaved values near the present, or to a database query. Tags sharing a single-table
 * document are fetched in one query and then split per tag. getHistoryData reads the per-day files
 * for several tags while holding a named system mutex. The subscription code walks tags, tag
 * managers and vectors, stores one event per Value and Quality property in tagEventMap, and
 * records the current value of newly subscribed tags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ConfigSuite.ProjectSettings;
using GrpcService.Services;
using HistoryEditor;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.History;
using Kernel.Tag;
using ZentaDex.Libs;
using HistoryItem = Kernel.History.HistoryItem;

namespace HistoryEngine
{
    public partial class HistoryEngine : AbstractEngine
    {
        #region Datenmember

        /// <summary>
        /// Holds the event subscribed on each tag property, so the same instance can be passed back
        /// to Subscribe with false when unsubscribing and checked with IsSubscribed before
        /// resubscribing.
        /// </summary>
        private Dictionary<ITagProperty, ITagEvent> tagEventMap;
        private HistoryManager historyManager;
        private Dictionary<HistoryDocument, ITagEvent> Subscriptions;
        private Dictionary<HistoryDocument, ITagEvent> FrequencySubscriptions;

        private Dictionary<string, List<DateTime>> historicDatesByTag;

        private Dictionary<string, List<HistoryEngItem>> historyItemsByTag;

        private List<HistoryDocument> documents;

        private TimedTagRemover tagRemover;

        private bool isEnabled;
        private string _timedTagRemoverSaveFileName;

        protected List<System.Timers.Timer> lstTimer;

        private Dictionary<string, List<HistoryTagValues>> tagValuesCache;
        
        /// <summary>
        /// Used to synchronize file access
        /// </summary>
        public const string MUTEX_KEY_READWRITE_FILE = "MUTEX_KEYFILE";
        /// <summary>
        /// Replaced by a new Mutex on each getHistoryData call and disposed at its end; giving it a
        /// name makes it a system-wide mutex shared with any process that opens the same name.
        /// </summary>
        private Mutex readWriteMutex;
        
        private Task backgroundTask;
        private Thread workerThread;

        private static HistoryEngine instance;

        #endregion

        public HistoryManager Manager
        {
            get { return historyManager; }
        }

        public Dictionary<string, List<HistoryEngItem>> TagsHistory
        {
            get { return historyItemsByTag; }
        }

        public HistoryEngine()
        {
            tagEventMap = new Dictionary<ITagProperty, ITagEvent>();
            historyManager = new HistoryManager();
            Subscriptions = new Dictionary<HistoryDocument, ITagEvent>();
            FrequencySubscriptions = new Dictionary<HistoryDocument, ITagEvent>();
            historicDatesByTag = new Dictionary<string, List<DateTime>>();
            historyItemsByTag = new Dictionary<string, List<HistoryEngItem>>();

            tagRemover = new TimedTagRemover();

            _timedTagRemoverSaveFileName = Path.Combine(Paths.HistoryPath, "History");

            lstTimer = new List<System.Timers.Timer>();

            tagValuesCache = new Dictionary<string, List<HistoryTagValues>>();

            // The engine's handlers are attached to HistoryService's static events here, so those
            // events reference this instance from construction on.
            HistoryService.GetHistory += HandleGetHistory;
            HistoryService.GetFirstHistoricDateEvent += HandleFirstHistoricDate;
            HistoryService.GetTagsHistory += HandleGetTagsHistory;
        }

        private HistoryItem[] ReadHistoryItems(string name, DateTime start, DateTime end, long interval)
        {
            return FetchHistoryItems(name, start, end, interval);
        }

        private HistoryItem[] HandleGetHistory(string name, DateTime start, DateTime end, long interval)
        {
            return FetchHistoryItems(name, start, end, interval);
        }

        private HistoryItem[] HandleGetTagsHistory(List<string> names, DateTime start, DateTime end, long interval)
        {
            return FetchHistoryForTags(names, start, end, interval);
        }

        private HistoryItem[] FetchHistoryItems(string name, DateTime start, DateTime end, long interval)
        {
            // An empty name or a tag without a history item yields null rather than an empty
            // array, so callers must check for null.
            if (string.IsNullOrEmpty(name))
                return null;

            var item = Manager.GetHistoryItem(name);
            if (item == null)
                return null;

            // Any type other than Proprietary is read through the item's database connection; only
            // Proprietary tags use the per-day files.
            if (item.HistoryType != HistoryType.Proprietary)
            {
                var history = GetHistoryFromDatabase(name, item, start, end);
                return history.ToArray();
            }

            var hisDoc = GetHistoryFromOwnerFile(name, start, end, interval);
            return hisDoc.ToArray();
        }

        private HistoryItem[] FetchHistoryForTags(List<string> names, DateTime start, DateTime end, long interval)
        {
            if (names == null || names.Count == 0)
                return null;

            List<HistoryItem> lstHistoryEngItem = new List<HistoryItem>();

            List<string> lsthErledigteTags = new List<string>();
            // The Where filter runs lazily as the loop advances, so names added to
            // lsthErledigteTags inside the loop, including vector members, are skipped when they
            // come up later in names; matching ignores case, so 'Temp' and 'TEMP' are fetched
            // once.
            foreach (string tagName in names.Where(tagName => !lsthErledigteTags.Contains(tagName, StringComparer.OrdinalIgnoreCase)))
            {
                if (historyManager == null)
                    return null;

                var item = Manager.GetHistoryItem(tagName);

                if (item == null)
                    continue;

                if (item.HistoryType == HistoryType.Proprietary)
                {
                    lstHistoryEngItem.AddRange(GetHistoryFromOwnerFile(tagName, start, end, interval));
                    lsthErledigteTags.Add(tagName);
                    continue;
                }

                // A tag that belongs to a single-table document is queried together with all
                // requested names, and the returned rows are then split per tag by walking the
                // document's items.
                var document = historyManager.GetSingleTableDocument(tagName);
                if (document == null)
                {
                    lstHistoryEngItem.AddRange(GetHistoryFromDatabase(tagName, item, start, end));
                    lsthErledigteTags.Add(tagName);
                    continue;
                }

                var history = GetHistoryFromDatabase(tagName, names, item, start, end);
                
                foreach (HistoryEditor.HistoryItem docItem in document.Items)
                {
                    if (string.IsNullOrEmpty(docItem.TagName))
                        continue;
                                        
                    var tagOrVectorName = TagManager.GetRuntimeTagFromTagName(docItem.TagName);
                    if (tagOrVectorName is ITag myTag)
                    {
                        // Only the part after the first '/' is kept: 'Line1/Temp' gives 'Temp',
                        // and 'A/B/C' gives 'B'.
                        var varName = myTag.Name.ValueString.Contains('/') ?
                            myTag.Name.ValueString.Split('/')[1] :
                            myTag.Name.ValueString;
                        if (names.Contains(varName, StringComparer.OrdinalIgnoreCase))
                        {
                            var vHistory = history.Where(x => x.TagName.Equals(varName,
                                StringComparison.CurrentCultureIgnoreCase)).ToList();
                            if (vHistory != null)
                            {
                                lstHistoryEngItem.AddRange(vHistory);
                            }
                        }
                        // The leaf name is marked done even when it was not requested, so a later
                        // iteration cannot fetch it again.
                        lsthErledigteTags.Add(varName);
                    }
                    else if (tagOrVectorName is AbstractVector myVector)
                    {
                        var allTags = myVector.GetTags();
                        foreach (var item1 in allTags)
                        {
                            if (!(item1 is ITag tag)) continue;
                            var vectorTagName = tag.Name.ValueString.Contains('/') ?
                                tag.Name.ValueString.Split('/')[1] :
                                tag.Name.ValueString;
                            if (names.Contains(vectorTagName, StringComparer.OrdinalIgnoreCase))
                            {
                                var vHistory = history.Where(x => x.TagName.Equals(vectorTagName,
                                    StringComparison.CurrentCultureIgnoreCase)).ToList();
                                if (vHistory != null)
                                {
                                    lstHistoryEngItem.AddRange(vHistory);
                                }
                            }
                            lsthErledigteTags.Add(vectorTagName);
                        }
                    }

                }
                // Marks the requested name as done once its document has been processed.
                lsthErledigteTags.Add(tagName);
            }
            return lstHistoryEngItem.ToArray();
        }

        public List<HistoryItem> GetHistoryFromOwnerFile(string tagName, DateTime start, DateTime end, long interval)
        {
            List<HistoryEngItem> hisList = new List<HistoryEngItem>();

            // Values not yet written to file are merged in when end plus two minutes is later than
            // now: with now at 12:00, an end of 11:59 includes them, while an end of 11:57 does
            // not.
            if (end.AddMinutes(2) > DateTime.Now)
            {
                var unsavedHistories = historyManager.GetUnsavedHistories(tagName);
                hisList.AddRange(unsavedHistories);
            }

            // The window is clamped to now and to the first historic date, so the day loop reads
            // no files for days that cannot hold data.
            if (end > DateTime.Now)
            {
                end = DateTime.Now;
            }

            var firsthdate = SVHistory.getFirstHistoricDate(tagName);
            if (start < firsthdate)
            {
                start = firsthdate;
            }

            // Stepping from start keeps start's time of day, so the bound is stretched to the last
            // tick of the following day. For start day1 10:00 and end day3 08:00, the loop visits
            // day1, day2 and day3 at 10:00; compared against end alone, day3 10:00 would stop it
            // and that day's file would be skipped.
            var endPlus = end.AddDays(1).AddTicks(-1);
            // für jeden Tag eine Datei mit verfügbaren Historien
            for (var date = start; date <= endPlus; date = date.AddDays(1))
            {
                hisList.AddRange(historyManager.GetHistoryDataFromFile(tagName, date));
            }

            // Extra days read at either end and the unsaved values are trimmed to [start, end] and
            // sorted by time before ConvertItems applies the interval.
            var allHisDates = hisList
                .Cast<HistoryEngItem>()
                .Where(x => (x.TimeFormatted >= start && x.TimeFormatted <= end))
                .OrderBy(x => x.TimeFormatted);

            var hisItems = Manager.ConvertItems(tagName, allHisDates.ToList(), interval);

            return hisItems;
        }

        public List<HistoryItem> GetHistoryFromDatabase(string tagName, HistoryEditor.HistoryItem item, DateTime start, DateTime end)
        {
            // Passing null for the tag list queries this tag alone; the overload below passes
            // every requested name for single-table documents.
            return Manager.GetHistoryItemFromDatabase(tagName, null, item.DatabaseConnection, start, end);
        }

        public List<HistoryItem> GetHistoryFromDatabase(string tagName, List<string> allTags, HistoryEditor.HistoryItem item, DateTime start, DateTime end)
        {
            return Manager.GetHistoryItemFromDatabase(tagName, allTags, item.DatabaseConnection, start, end);
        }

        private DateTime HandleFirstHistoricDate(string _tagName)
        {
            return Manager.GetFirstHistoricDate(_tagName);
        }

        /// <summary>
        /// For from day1 23:00 and thru day2 01:00, Days is 1, giving day1 23:00 and day2 23:00;
        /// the time of day of from is kept.
        /// </summary>
        private IEnumerable<DateTime> EnumerateDates(DateTime from, DateTime thru)
        {
            // Every calendar date touched by the two instants is counted, so a span crossing
            // midnight gives both dates even when it is shorter than a day.
            return Enumerable.Range(0, thru.Date.Subtract(from.Date).Days + 1)
                .Select(d => from.AddDays(d));
        }

        /// <summary>
        /// Implements history interface IGetHistoryData
        /// </summary>
        public Dictionary<string, IEnumerable<HistoryEngItem>> getHistoryData(List<string> tagNames, DateTime start, DateTime end)
        {
            var result = new Dictionary<string, IEnumerable<HistoryEngItem>>();
            // Reversed bounds give an empty dictionary, and no mutex is taken.
            if (start > end)
                return result;

            var AlleTage = EnumerateDates(start, end).ToList();

            var createdByThisProcess = false;
            // With initiallyOwned true, a thread that creates the mutex already owns it; when the
            // mutex already existed, ownership is not granted, so WaitOne must acquire it before
            // any file is read.
            readWriteMutex = new Mutex(true, MUTEX_KEY_READWRITE_FILE, out createdByThisProcess);
            if (!createdByThisProcess)
            {
                readWriteMutex.WaitOne();
            }
            try
            {
            // je Tag...
            foreach (var tagName in tagNames)
            {
                List<HistoryEngItem> hisDatesTemp = new List<HistoryEngItem>();
                // Schleife ueber die Anzahl der Suchtage; aktueller tag ist in der Schleife deshalb Suchtag und nicht HistoryTag !
                foreach (var date in AlleTage)
                {
                    IList<HistoryEngItem> onefileHistories = new List<HistoryEngItem>();
                    // Reads one day's file for this tag; the loop over AlleTage collects every
                    // touched day before filtering.
                    onefileHistories = historyManager.GetHistoryDataFromFile(tagName, date);
                    if (onefileHistories.Count > 0)
                    {
                        foreach (var ohi in onefileHistories)
                        {
                            hisDatesTemp.Add(ohi);
                        }
                    }
                }

                if (hisDatesTemp.Count > 0)
                {
                    // The filter is deferred and runs when the caller enumerates the result,
                    // against this local list, so it still works after the mutex is released. Tags
                    // with no items in any file get no key in the result.
                    var hisDates = hisDatesTemp.Where(x => (x.TimeFormatted >= start && x.TimeFormatted <= end));

                    result.Add(tagName, hisDates);
                }
            }
            }
            finally
            {
                // The mutex is released and its handle disposed whether reading completes or throws.
                readWriteMutex.ReleaseMutex();
                readWriteMutex.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Returns one timestamp per day from startDate, keeping its time of day, with endDate
        /// excluded: 1 Jan 06:00 to 3 Jan 06:00 gives 1 Jan and 2 Jan at 06:00. Equal or reversed
        /// bounds give null, not an empty list.
        /// </summary>
        List<DateTime> BuildDailyTimestamps(DateTime startDate, DateTime endDate)
        {
            if (startDate >= endDate)
                return null;

            List<DateTime> datelist = new List<DateTime>();
            for (var d = startDate; d < endDate; d = d.AddDays(1))
            {
                // new DateTime(ticks) keeps the instant but sets Kind to Unspecified.
                datelist.Add(new DateTime(d.Ticks));
            }

            return datelist;
        }

        private void RegisterTagsRecursive(ITypeString tagOrVectorName, bool subscribe)
        {

            var myTag = tagOrVectorName as ITag;
            // A TagManager is recursed through its Tags list; the order of these checks decides
            // which branch an object takes.
            var myVector = tagOrVectorName as TagManager;

            if (myTag != null)
            {
                RegisterTagEvents(myTag, 0, subscribe);
            }
            else if (myVector != null)
            {
                var allVectors = myVector.Tags;
                for (int i = 0; i < allVectors.Count; i++)
                {
                    RegisterTagsRecursive(allVectors[i] as ITypeString, subscribe);
                }
            }
            else if (tagOrVectorName is AbstractVector)
            {
                ((AbstractVector)tagOrVectorName).Reset();
                // Reset is called first so enumeration starts at the first member even if the
                // vector was enumerated before.
                while (((AbstractVector)tagOrVectorName).MoveNext())
                {
                    RegisterTagsRecursive(((AbstractVector)tagOrVectorName).Current, subscribe);
                }
            }

        }

        /// <summary>
        /// Both Quality and Value are subscribed, so a change of either raises an event;
        /// RegisterTagsRecursive always passes id 0.
        /// </summary>
        private void RegisterTagEvents(ITag tag, int id, bool subscribe)
        {
            SubscribeOrUpdateTagEvent(tag.Quality, tag, id, subscribe);
            SubscribeOrUpdateTagEvent(tag.Value, tag, id, subscribe);
        }

        private void SubscribeOrUpdateTagEvent(ITagProperty tagProperty, ITag tag, int id, bool subscribe)
        {
            // Unsubscribing a property that has no map entry does nothing; otherwise the stored
            // event is unsubscribed and its entry removed.
            if (subscribe == false)
            {
                //wenn das Tag noch nicht existiert 
                if (!tagEventMap.ContainsKey(tagProperty))
                    return;

                tagProperty.Subscribe(tagEventMap[tagProperty], false, false);
                tagEventMap.Remove(tagProperty);
                return;
            }

            bool isNewEntry = true;
            //wenn das Tag schon existiert
            if (tagEventMap.ContainsKey(tagProperty))
            {
                //wenn das Tag bereits subscribed ist
                if (tagProperty.IsSubscribed(tagEventMap[tagProperty]))
                    return;

                // A map entry whose event is no longer subscribed gets a fresh event that replaces
                // it, and the initial value recorded below is skipped.
                isNewEntry = false;
            }

            ITagEvent ev = null;
            // Each property gets its own event, carrying the tag, the id and the property itself
            // in Info.
            ev = CreateEvent(EngEventType.TAG_EVENT, TagEventType.STATUS_CHANGE) as ITagEvent;
            ev.Tag = tag;
            ev.Id = id;
            ev.Info = tagProperty;

            tagProperty.Subscribe(ev, true, false);

            if (!isNewEntry)
            {
                tagEventMap[tagProperty] = ev;
                return;
            }

            tagEventMap.Add(tagProperty, ev);

            // Only a property whose Index is 0 goes on to record an initial history entry.
            if (tagProperty.Index != 0)
                return;

            // A redundant application running as the backup server, offline or online, subscribes
            // but records no initial value.
            if (ProjectSettingsHandler.IsAppRedundant
                && (RedundancyHelper.ServerStatus == RedundancyHelper.StatusOfServer.BackupOfflineStatus
                    || RedundancyHelper.ServerStatus == RedundancyHelper.StatusOfServer.BackupOnlineStatus))
                return;

            var tagName = ExtractLeafName(tag.Name.ValueString);
            // The tag's current state is handed to the history manager once, right after its
            // property is first added to the map.
            historyManager.OnTagEvent(tagName, new HistoryEngItem(tag), false);
        }
    }
}
