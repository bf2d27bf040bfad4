/*
 * Pushes tag value changes and alarm events to browser pages, each tracked as a WebViewer keyed by
 * page guid. All state is held in static dictionaries shared by every instance: viewers by guid,
 * subscribed events by upper-case "NAME;INDEX" property key, and the page guids that want each
 * key. SetEvent formats a changed property into a keyed string and queues a copy on every viewer
 * subscribed to that key, while SetEventAlarm appends alarm history to every viewer.
 * InitWebApiServer must run first: it starts a 30-second sweep that drops dead viewers and closed
 * documents, and it hooks the tag-removal and alarm callbacks that FinalizeWebApiServer later
 * unhooks.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel;
using Kernel.Alarm;
using Kernel.Engine;
using Kernel.Tag;
using Microsoft.AspNetCore.Http;
using ServiceCommonTypes.Alarm;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using WebAppServerApi.Classes;
using ActionType = ServiceCommonTypes.Tags.ActionType;
using TagKey = ServiceCommonTypes.Tags.TagKey;

namespace WebAppServerApi
{
    /// <summary>
    /// Instances only configure thread culture; every pool, the timer and the callbacks are static,
    /// so all instances share the same viewers and subscriptions.
    /// </summary>
    public class WebApiServer : AbstractEngine
    {
        /// <summary>
        /// Holds the IEvent subscribed on each property, so the property can be unsubscribed once
        /// no page needs it; the part after ';' is the property index.
        /// </summary>
        private static Dictionary<string, IEvent> _eventPool;
        /// <summary>
        /// Lists the page guids subscribed to each property key; SetEvent uses it to route a change
        /// only to pages that asked for it.
        /// </summary>
        private static Dictionary<string, List<string>> _subscribedTagsPool;
        /// <summary>
        /// Besides mapping guids to viewers, this dictionary is the lock object for viewer add,
        /// remove and broadcast.
        /// </summary>
        private static Dictionary<string, WebViewer> _viewers;
        private static System.Threading.Timer _timer;
        private static WebApiServer _instance;
        public const string SUBSCRIBE_LOCK = "SUBSCRIBING_LOCK";
        /// <summary>
        /// These accessors return the shared dictionary instances themselves, so changes made
        /// through them alter the live pools.
        /// </summary>
        public static Dictionary<string, IEvent> IndexToEvent { get { return _eventPool; } }
        public static Dictionary<string, List<string>> IndexToId { get { return _subscribedTagsPool; } }
        public static Dictionary<string, WebViewer> IdToViewer { get { return _viewers; } }

        /// <summary>
        /// The culture is changed only when both a culture and a current project setting exist, and
        /// each override is applied only when its setting is non-empty. Only the thread running
        /// this constructor gets the culture, and SetEvent's date formatting reads the current
        /// thread's culture.
        /// </summary>
        public WebApiServer()
        {
            CultureInfo _culture = ConfigSuite.Internationalization.InternationalizationHelper.GetCulture();
            if (_culture != null && ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting != null)
            {
                if (!String.IsNullOrEmpty(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat))
                {
                    _culture.DateTimeFormat.ShortDatePattern = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat;
                }
                if (!String.IsNullOrEmpty(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateSeparator))
                {
                    _culture.DateTimeFormat.DateSeparator = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateSeparator;
                }
                if (!String.IsNullOrEmpty(ConfigSuite.ProjectSettings.ProjectSettingsHandler.TimeFormat))
                {
                    _culture.DateTimeFormat.LongTimePattern = ConfigSuite.ProjectSettings.ProjectSettingsHandler.TimeFormat;
                }
                Thread.CurrentThread.CurrentCulture = _culture;
                Thread.CurrentThread.CurrentUICulture = _culture;
            }
        }

        /// <summary>
        /// Creates the pools before any static member is used, so callers never see null
        /// dictionaries; the timer stays null until InitWebApiServer.
        /// </summary>
        static WebApiServer()
        {
            _viewers = new Dictionary<string, WebViewer>();
            _timer = null;
            _eventPool = new Dictionary<string, IEvent>();
            _subscribedTagsPool = new Dictionary<string, List<string>>();
        }

        public static void InitWebApiServer()
        {
            // Disposing a previous timer keeps repeated initialisation from running two sweeps at
            // once.
            if (_timer != null)
            {
                _timer.Dispose();
            }
            int num;
            num = 30000;
            // A due time of 0 runs CheckViewer immediately, then every 30000 ms (30 s).
            _timer = new System.Threading.Timer(new TimerCallback(CheckViewer), null, 0, num);
            TagManager.RegisterOnTagRemoved(new TagManager.OnTagRemovedHandler(UpdateTagSubscription));
            GrpcService.Services.AlarmsService.RegisterOnSetEvent(new GrpcService.Services.SetEventHandler(SetEventAlarm));
        }

        public static void FinalizeWebApiServer()
        {
            // Setting the field back to null lets a later InitWebApiServer see that no timer is
            // running.
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
            TagManager.UnregisterOnTagRemoved(new TagManager.OnTagRemovedHandler(UpdateTagSubscription));
            GrpcService.Services.AlarmsService.UnregisterOnSetEvent(new GrpcService.Services.SetEventHandler(SetEventAlarm));
        }

        /// <summary>
        /// Timer callback. Dead viewers are only collected while the lock is held; Unsubscribe
        /// removes entries from _viewers, which cannot happen while the foreach is still
        /// enumerating it. Live viewers have their counters reset and their closed documents
        /// released.
        /// </summary>
        public static void CheckViewer(object param)
        {
            var listKeysToClear = new List<WebViewer>();
            Monitor.Enter(_viewers);
            try
            {
                foreach (var id in _viewers.Values)
                {
                    if (!id.IsAlive())
                    {
                        listKeysToClear.Add(id);
                    }
                    else
                    {
                        id.ResetCount();
                        CheckCloseDocs(id);
                        id.ResetViewerDocsCount();
                    }
                }
            }
            finally
            {
                Monitor.Exit(_viewers);
            }
            // Runs after the lock is released; Unsubscribe takes the same lock itself for the
            // removal.
            foreach (WebViewer keyToClear in listKeysToClear)
            {
                Unsubscribe(keyToClear.Id);
            }
        }

        /// <summary>
        /// The viewer reports which of its documents closed; each one keys ItemsSubscribeByDoc. For
        /// each closed document, the viewer picks which of that document's tags to drop, those are
        /// unsubscribed, and the document entry is removed even when nothing was dropped.
        /// </summary>
        static void CheckCloseDocs(object d)
        {
            if (d == null) return;
            var removedTags = ((WebViewer)d).CheckCloseDocs();
            foreach (var tag in removedTags)
            {
                HashSet<string> listPage;
                if (((WebViewer)d).ItemsSubscribeByDoc.TryGetValue(tag, out listPage))
                {
                    var tagsToRemove = ((WebViewer)d).CheckTagsToUnsubscribe(tag, listPage);
                    if (tagsToRemove.Count > 0)
                    {
                        UnsubscribeProperties(((WebViewer)d).Id, tagsToRemove.ToArray());
                    }
                    ((WebViewer)d).ItemsSubscribeByDoc.Remove(tag);
                }
            }
        }

        /// <summary>
        /// Alarm callback. Both accepted types are copied into one EventItem; any other object
        /// leaves that item at its default field values, and it is still broadcast.
        /// </summary>
        static void SetEventAlarm(object d)
        {
            EventItem alarm = new EventItem();
            if (d is EventItemSCT)
            {
                alarm.GroupString = ((EventItemSCT)d).Group;
                alarm.MessageString = ((EventItemSCT)d).Message;
                alarm.PriorityInt = ((EventItemSCT)d).Priority;
                alarm.EventTime = ((EventItemSCT)d).OrderTime;
            }
            else if (d is EventItem)
            {
                alarm.GroupString = ((EventItem)d).GroupString;
                alarm.MessageString = ((EventItem)d).MessageString;
                alarm.PriorityInt = ((EventItem)d).PriorityInt;
                alarm.EventTime = ((EventItem)d).EventTime;
            }
            var viewers = _viewers;
            if (viewers == null) return;
            bool lockWasTaken = false;
            try
            {
                Monitor.Enter(viewers, ref lockWasTaken);
                // One history item is built once and the same instance is added to every viewer.
                // Its time is written in quotes with the project date-time format and the
                // invariant culture.
                AlarmEventHistItem alarmHist = new()
                {
                    EventTime = "\"" + alarm.EventTime.ToString(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator, System.Globalization.CultureInfo.InvariantCulture) + "\"",
                    Message = alarm.MessageString,
                    Priority = alarm.PriorityInt,
                    Group = alarm.GroupString,
                };
                foreach (var viewer in viewers)
                {
                    // Each viewer's EventItems list is locked on its own, so this append is
                    // serialized with any other code that locks the same list.
                    bool _lockWasTaken = false;
                    List<AlarmEventHistItem> eventItems = viewer.Value.EventItems;
                    try
                    {
                        Monitor.Enter(eventItems, ref _lockWasTaken);
                        eventItems.Add(alarmHist);
                    }
                    finally
                    {
                        if (_lockWasTaken) Monitor.Exit(eventItems);
                    }
                }
            }
            finally
            {
                if (lockWasTaken) Monitor.Exit(viewers);
            }
        }

        /// <summary>
        /// RemoveAll drops every index of the named tags; any other action drops only vector
        /// element keys.
        /// </summary>
        public static void UpdateTagSubscription(string[] removedTags, ActionType action)
        {
            if (action != ActionType.RemoveAll)
            {
                RemoveTagEvents(removedTags);
            }
            else
                RemoveAllTagEvents(removedTags);
        }

        /// <summary>
        /// Matches each event key that starts with the upper-cased formatted name. This covers
        /// every index, because keys have the form "NAME;INDEX".
        /// </summary>
        static void RemoveAllTagEvents(object d)
        {
            List<string> tagsModified = new List<string>();
            foreach (string s2 in (string[])d)
            {
                string s = TagKey.FormatTagName(s2);
                foreach (var key in _eventPool.Keys)
                {
                    if (key.StartsWith(s.ToUpper()))
                    {
                        tagsModified.Add(key);
                    }
                }
            }
            // Keys are collected first because UnsubscribeEvents removes them from _eventPool,
            // which cannot happen while its Keys are being enumerated.
            UnsubscribeEvents(tagsModified);
        }

        /// <summary>
        /// Only bracketed keys that start with the formatted name, and are not that name itself,
        /// are candidates. A candidate is kept only when its part before ';' equals the raw removed
        /// name exactly and its index is "0". For example, key "X[1];0" splits into "X[1]" and "0".
        /// </summary>
        static void RemoveTagEvents(object d)
        {
            string[] removedTags = (string[])d;
            List<string> tagsModified = new List<string>();
            foreach (var str in removedTags)
            {
                string vectorName = TagKey.FormatTagName(str);
                foreach (var key in _eventPool.Keys)
                {
                    if (key.Equals(vectorName)) continue;
                    if (!key.StartsWith(vectorName.ToUpper())) continue;
                    if (!key.Contains("[")) continue;
                    if (!key.Contains(";") || !key.Split(';')[0].Equals(str) || !key.Split(';')[1].Equals("0"))
                    {
                        tagsModified.Add(key);
                    }
                }
            }
            UnsubscribeEvents(tagsModified);
        }

        /// <summary>
        /// Every key passed in must exist in _eventPool, because the indexer throws otherwise; both
        /// callers take keys from _eventPool.Keys. A key whose event Info is not an ITagProperty
        /// stays in the pool, yet it is still reported to viewers.
        /// </summary>
        private static void UnsubscribeEvents(List<string> removedTags)
        {
            foreach (var tag in removedTags)
            {
                IEvent ev = _eventPool[tag];
                ITagProperty prop = ev.Info as ITagProperty;
                if (prop != null)
                {
                    prop.Subscribe(ev, false, false);
                    _eventPool.Remove(tag);
                }
            }
            // Every viewer is told about the removed keys, whether or not it subscribed to them.
            foreach (var viewer in _viewers.Values)
            {
                viewer.RemovedProperties.AddRange(removedTags);
            }
        }

        protected override bool EnableReloadOnTagChange => false;

        public override string EngineName => "WebTagsService";

        /// <summary>
        /// Engine entry for one changed property. It holds the _viewers lock for the whole routing
        /// step and returns false on every path. With a null event, TagsData is never set here, so
        /// nothing is routed.
        /// </summary>
        public override bool SetEvent(IEvent ev)
        {
            if (_viewers == null) return false;
            var viewers = _viewers;
            bool flag = false;
            ChangedItemWithType[] items;
            try
            {
                Monitor.Enter(viewers, ref flag);
                StateInfoWithType stateInfo = new StateInfoWithType();
                if (ev != null)
                {
                    items = new ChangedItemWithType[1];
                    ITagProperty property = ev.Info as ITagProperty;
                    ChangedItemWithType nodeIndexed = new ChangedItemWithType();
                    items[0] = nodeIndexed;
                    ITag tag = property.Tag as ITag;
                    // Properties not owned by an ITag are keyed only when they belong to a
                    // DynamicVector, using the vector's full name. Anything else gets an empty
                    // key, which matches only an empty subscription key.
                    if (tag == null)
                    {
                        if (property.Tag is DynamicVector)
                        {
                            string vectorName = TagKey.FormatTagName(TagManager.GetVectorFullName((DynamicVector)property.Tag));
                            // For example, a vector formatted as "Vec" with property index 2 gives
                            // the key "VEC;2".
                            nodeIndexed.Key = string.Format("{0};{1}", vectorName, property.Index).ToUpper();
                        }
                        else
                        {
                            nodeIndexed.Key = "";
                        }
                    }
                    else
                    {
                        // Viewer tags are never forwarded; the finally block still releases the
                        // lock.
                        if (tag.IsViewerTag) return false;
                        nodeIndexed.Key = string.Format("{0};{1}", TagKey.FormatTagName(tag.Name.ValueString), property.Index).ToUpper();
                    }
                    nodeIndexed.Type = (int)property.Type;

                    bool readValueOnBad = true;
                    // Index 0 is the tag's value. If the tag does not allow values on bad quality
                    // and its quality exists and is anything other than 192, the value is masked.
                    if (property.Index == 0 && tag != null)
                    {
                        if (!tag.ValueOnBadQuality.ValueBool)
                        {
                            ITagProperty quality = tag.Quality;
                            if (quality != null && quality.ValueInt != 192)
                            {
                                readValueOnBad = false;
                            }
                        }
                    }

                    string s;
                    if (!readValueOnBad)
                    {
                        s = "----";
                    }
                    else if (property.Type == EnumTagType.Float)
                    {
                        // Normalizes a decimal comma to a dot, e.g. "3,5" becomes "3.5".
                        if (property.ValueString.Contains(','))
                            s = property.ValueString.Replace(',', '.');
                        else
                            s = property.ValueString;
                    }
                    else if (property.Type == EnumTagType.Integer)
                    {
                        // Integers get a trailing '#', e.g. 42 becomes "42#".
                        s = Convert.ToString(property.Value) + "#";
                    }
                    else if (property.Type == EnumTagType.DateTime)
                    {
                        DateTime d = (DateTime)property.Value;
                        CultureInfo culture = CultureInfo.InvariantCulture;
                        // The culture choice depends on whether DateTimeFormatWithSeparator
                        // contains the "tt" AM/PM specifier. Without it, the current thread
                        // culture set by the constructor is used; with it, the invariant culture
                        // is used. The output itself is DateFormat and TimeFormat joined by a
                        // space, in quotes.
                        if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator.IndexOf("tt", 0, ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator.Length) == -1)
                            culture = Thread.CurrentThread.CurrentCulture;
                        s = "\"" + d.ToString(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat + " " + ConfigSuite.ProjectSettings.ProjectSettingsHandler.TimeFormat, culture) + "\"";
                    }
                    else
                        s = property.Value.ToString();
                    nodeIndexed.Value = s;

                    // Runs after value formatting and before the subscription lookup, so "A\B;0"
                    // is looked up as "A/B;0".
                    if (nodeIndexed.Key.Contains("\\"))
                    {
                        nodeIndexed.Key = nodeIndexed.Key.Replace("\\", "/");
                    }
                    stateInfo.TagsData = items;
                }
                stateInfo.Action = 0;
                if (stateInfo.TagsData != null && stateInfo.TagsData.Count() > 0)
                {
                    for (int tagArrayIndex = 0; tagArrayIndex < stateInfo.TagsData.Length; tagArrayIndex++)
                    {
                        ChangedItemWithType item = stateInfo.TagsData[tagArrayIndex];
                        // Keys that no page subscribed to are dropped here.
                        if (!_subscribedTagsPool.ContainsKey(item.Key))
                        {
                            continue;
                        }
                        foreach (string pageGuid in _subscribedTagsPool[item.Key])
                        {
                            // A guid can still sit in a subscription list after its viewer was
                            // removed, so it is skipped.
                            if (!_viewers.ContainsKey(pageGuid))
                            {
                                continue;
                            }
                            WebViewer viewer = _viewers[pageGuid];
                            // Each viewer gets its own clone rather than the shared item.
                            ChangedItemWithType itemToSend = item.Clone() as ChangedItemWithType;
                            var items1 = viewer.Items;
                            bool itemsLockTaken = false;
                            try
                            {
                                // Takes the viewer's Items lock while _viewers is already held, so
                                // the lock order is always _viewers first, then the viewer's
                                // items.
                                Monitor.Enter(items1, ref itemsLockTaken);
                                viewer.AddItemForUpdate(itemToSend);
                            }
                            finally
                            {
                                if (itemsLockTaken) Monitor.Exit(items1);
                            }
                        }
                    }
                }
            }
            finally
            {
                if (flag) Monitor.Exit(viewers);
            }
            return false;
        }

        /// <summary>
        /// The license check receives the client address, with both loopback forms mapped to
        /// "localhost".
        /// </summary>
        public static bool CanAddNewViewer(HttpRequest request)
        {
            string IP = GetClientIp(request);
            return Kernel.ProjectInfo.LicenseInfo.CanAddNewViewer(IP);
        }

        /// <summary>
        /// Returns null for a null guid or for a guid with no viewer; it never creates one.
        /// </summary>
        public static WebViewer getCurrentWebViewer(string? pageGuid) {
            if(pageGuid != null && _viewers.ContainsKey(pageGuid))
            {
                if (_viewers.ContainsKey(pageGuid))
                {
                    return _viewers[pageGuid];
                }
            }
            return null;
        }

        /// <summary>
        /// A new viewer starts with its total count and its per-document count each incremented
        /// once. It records the TagManager version seen for this document and its first screen,
        /// formed as screenPath + docName. For an existing viewer, only a screen not yet listed is
        /// added, and counts and versions are left unchanged.
        /// </summary>
        public static void TryAddViewer(string pageGuid, string docName, string screenPath)
        {
            if (!_viewers.TryGetValue(pageGuid, out var value))
            {
                value = new WebViewer();
                value.IncrementCount();
                value.IncrementCount(docName);
                value.Id = pageGuid;
                value.TagManagerVersion.Add(docName, TagManager.SavedVersion);
                value.Screens.Add(screenPath + docName);
                bool lockWasTaken = false;
                try
                {
                    // The dictionary is locked only for the insert; the lookup above runs without
                    // the lock.
                    Monitor.Enter(_viewers, ref lockWasTaken);
                    _viewers.Add(pageGuid, value);
                }
                finally
                {
                    if (lockWasTaken) Monitor.Exit(_viewers);
                }
            }
            else if (!value.Screens.Contains(screenPath + docName))
            {
                value.Screens.Add(screenPath + docName);
            }
        }

        /// <summary>
        /// With add false, an unknown guid gives null. A viewer created here gets only its total
        /// count incremented, with no document, version or screen recorded.
        /// </summary>
        public static WebViewer GetWebViewer(string pageGuid, bool add)
        {
            WebViewer? value = null;
            if (!_viewers.ContainsKey(pageGuid))
            {
                if (!add) return null;
                value = new WebViewer();
                value.IncrementCount();
                value.Id = pageGuid;
                bool lockWasTaken = false;
                try
                {
                    Monitor.Enter(_viewers, ref lockWasTaken);
                    _viewers.Add(pageGuid, value);
                }
                finally
                {
                    if (lockWasTaken) Monitor.Exit(_viewers);
                }
                return value;
            }
            value = _viewers[pageGuid];
            return value;
        }

        /// <summary>
        /// Releases every property the page subscribed to, one key at a time. When a key loses its
        /// last subscriber, the underlying event is unsubscribed and dropped from _eventPool. Any
        /// exception ends the loop silently, but the viewer is still removed from _viewers
        /// afterwards.
        /// </summary>
        public static void Unsubscribe(string pageGuid)
        {
            bool flag = false;
            if (!_viewers.ContainsKey(pageGuid)) return;
            WebViewer value = _viewers[pageGuid];
            try
            {
                while (value.PropertyIndexes.Count > 0)
                {
                    string key = value.PropertyIndexes.ElementAt(0);
                    value.PropertyIndexes.Remove(key);
                    _subscribedTagsPool[key].Remove(pageGuid);
                    if (_subscribedTagsPool[key].Count == 0)
                    {
                        IEvent ev = _eventPool[key];
                        var prop = ev.Info as ITagProperty;
                        if (prop != null)
                        {
                            prop.Subscribe(ev, false, false);
                            _eventPool.Remove(key);
                        }
                    }
                }
            }
            catch { }
            try
            {
                Monitor.Enter(_viewers, ref flag);
                _viewers.Remove(pageGuid);
            }
            finally
            {
                if (flag) Monitor.Exit(_viewers);
            }
        }

        /// <summary>
        /// Each name is turned into a pool key by formatting it, dropping the first character and
        /// upper-casing it. Names with no subscription are skipped. When the page was the last
        /// subscriber, the event is unsubscribed and the key is removed from both pools. An
        /// exception stops the loop, and the remaining names are left untouched.
        /// </summary>
        public static void UnsubscribeProperties(string pageGuid, string[] tags)
        {
            string key = "";
            IEvent ev;
            ITagProperty prop;
            if (!_viewers.ContainsKey(pageGuid)) return;
            try
            {
                foreach (var tag in tags)
                {
                    key = TagManager.FormatName(tag).Substring(1).ToUpper();
                    if (!_subscribedTagsPool.ContainsKey(key))
                    {
                        continue;
                    }
                    _subscribedTagsPool[key].Remove(pageGuid);
                    if (_subscribedTagsPool[key].Count != 0)
                    {
                        continue;
                    }
                    ev = _eventPool[key];
                    prop = ev.Info as ITagProperty;
                    if (prop == null)
                    {
                        continue;
                    }
                    prop.Subscribe(ev, false, false);
                    _eventPool.Remove(key);
                    _subscribedTagsPool.Remove(key);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// IPv4 and IPv6 loopback addresses both map to "localhost"; any other address is returned
        /// in its standard text form.
        /// </summary>
        public static string GetClientIp(HttpRequest request)
        {
            IPAddress Ip;

            Ip = request.HttpContext.Connection.RemoteIpAddress;
            if(Ip.ToString() == "127.0.0.1")
            {
                return "localhost";
            } else if (Ip.ToString() == "::1")
            {
                return "localhost";
            }
            return Ip.ToString();
        }
    }
}
