/*
 * Bridges the engine's tag manager (ViewerTagManager) to OPC clients. ValidateItems creates items
 * in Config.Items, where each item's handle is its index, registers them with the server, and
 * queues engine subscriptions on the thread pool. ProcessEvent later receives tag-change events
 * and pushes value, quality and timestamp to every handle recorded for that tag in the shared,
 * locked subscriptions map. Writes are grouped into name/value dictionaries split by estimated
 * size. Two browse styles are served: BrowseChangePosition with BrowseItemIDs, which walk a
 * dot-separated current branch, and Browse, which pages results through a continuation point.
 */
using _Kernel.Misc;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using OpcUa.Engine;
using ServiceCommonTypes.Tags;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Threading;

namespace QuaveTo
{
    public class AppPlugin : GenericServer, IEventHandler
    {
        /// <summary>
        /// Event ids stamped on engine subscriptions; ProcessEvent uses them to tell a single tag's
        /// value change (1) from a dynamic vector size change (4).
        /// </summary>
        private const int SubscribeValueEventId = 1;
        private const int MaxItemsChangedEventId = 4;

        /// <summary>
        /// Property indexes used when reading a tag's value, timestamp and quality from
        /// ViewerTagManager.
        /// </summary>
        private const byte ValueIndex = 0;
        private const byte TimestampIndex = 3;
        private const byte QualityIndex = 4;

        /// <summary>
        /// Values of a tag's OPCACCESS property. Any other value, for example 0, maps to
        /// OPCAccess.READABLE in the validation code.
        /// </summary>
        private const int OpcAccessWrite = 1;
        private const int OpcAccessReadWrite = 2;
        private const int OpcAccessNone = 3;

        /// <summary>
        /// Quality passed to AddItem when an item is first registered.
        /// </summary>
        private const short QualityGood = 192;
        /// <summary>
        /// Upper bound, in estimated bytes, for one ChangeTagProperty batch built by
        /// CheckWriteItems.
        /// </summary>
        private const int MaxWriteMessageSize = 1500000;
        /// <summary>
        /// Per-item codes returned to clients: a write to a read-only item, and a property id that
        /// QueryProperties does not know.
        /// </summary>
        private const int OpcBadRights = -1073479674;
        private const int OpcInvalidPropertyId = -1073479165;

        /// <summary>
        /// Direction value meaning "up" in BrowseChangePosition; any other value is treated as
        /// "down".
        /// </summary>
        private const int BrowseUp = 1;
        /// <summary>
        /// BrowseType values for BrowseItemIDs: branches are listed at the root and under folder
        /// branches, leaves only under a valid manager.
        /// </summary>
        private const int BranchBrowseType = 1;
        private const int LeafBrowseType = 2;

        /// <summary>
        /// browseType values for Browse; a mismatch with the branch kind returns S_FALSE with no
        /// nodes.
        /// </summary>
        private const int BrowseAll = 1;
        private const int BrowseBranches = 2;
        private const int BrowseItems = 3;

        /// <summary>
        /// BrowseNodeInfo.Flags values: a branch node that can be expanded, or a readable item.
        /// </summary>
        private const int NodeHasChildren = 1;
        private const int NodeIsItem = 2;

        /// <summary>
        /// Item table shared with the server; an item's handle equals its index, because new items
        /// take Config.Items.Count as their handle before they are added.
        /// </summary>
        internal static ConfigData Config;
        private OpcUaEngine engine;
        /// <summary>
        /// When set, ValidateItems accepts every id with no lookup and creates no items.
        /// </summary>
        private bool _isPublicAccessEnabled;
        /// <summary>
        /// Scratch list reused by the browse methods; each call clears it first, so it holds only
        /// the last call's distinct names.
        /// </summary>
        private List<string> tagNames;
        /// <summary>
        /// Maps each subscribed tag to every item handle fed by it, so one engine subscription can
        /// update several items. All access goes through lock (subscriptions).
        /// </summary>
        private Dictionary<TagKey, List<int>> subscriptions;
        /// <summary>
        /// True until the first "up to root" browse; while true, BrowseChangePosition replaces
        /// currBranch instead of appending to it.
        /// </summary>
        private bool firstBrowse;

        public AppPlugin()
        {
            tagNames = new List<string>();
            subscriptions = new Dictionary<TagKey, List<int>>();
            firstBrowse = true;
        }

        /// <summary>
        /// Reports only whether the runtime is available: E_FAIL when there is no engine or it is
        /// not running, otherwise S_OK. The action and instanceHandle arguments are not read.
        /// </summary>
        public int ServerInstancesChange(int action, int instanceHandle)
        {
            if (engine == null || !engine.IsRunTimeRunning())
                return HRESULTS.E_FAIL;

            return HRESULTS.S_OK;
        }

        /// <summary>
        /// Thread-pool style callback (object state). Subscribes to every dynamic vector size tag
        /// with event id 4 and the tag name in upper case, so ProcessEvent sends those changes to
        /// UpdateItemValues. Any exception ends the loop silently, so tags after a failing one stay
        /// unsubscribed.
        /// </summary>
        private void SubscribeDynamicVectors(object state)
        {
            ITagEvent ev;

            try
            {
                List<ITagProperty> tags = ViewerTagManager.SubscribeDynamicVectorsSizes(false, true);

                for (int i = 0; i < tags.Count; i++)
                {
                    ITagProperty t = tags[i];

                    ev = engine.CreateEvent(Kernel.Engine.EngEventType.Tagevent, 
                        Kernel.Tag.TagEventType.ExternalCallRequest) as ITagEvent;

                    ev.Tag = t.Tag.ToString().ToUpper();
                    ev.Id = MaxItemsChangedEventId;
                    ev.Handler = this;

                    t.Subscribe(ev, true, false);
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Marks items whose names can no longer be resolved: each valid handle whose GetItemInfo
        /// lookup fails gets a null value, BAD quality and the current time. Invalid handles are
        /// skipped, items that resolve are left untouched, and the result is always S_OK.
        /// </summary>
        public int RefreshItems(int[] appHandles)
        {
            int[] handles = appHandles;

            CacheItemInfo itemInfo = new CacheItemInfo();

            for (int i = 0; i < handles.Length; i++)
            {
                int handle = handles[i];

                if (!IsValidHandle(handle))
                    continue;

                if (HRESULTS.Failed(GetItemInfo(Config.Items[handle].name, out itemInfo)))  // Item not found, so give it a bad quality
                {
                    SetItemValue(handle, null, Convert.ToInt16(OPCQuality.BAD), DateTime.Now);
                    continue;
                }
            }

            return HRESULTS.S_OK;
        }

        /// <summary>
        /// err[i] stays 0 for an accepted id and becomes S_FALSE for a rejected one. The method
        /// itself always returns S_OK, so callers must read err.
        /// </summary>
        public int ValidateItems(int instanceHandle, string[] FullItemId, int reason, out int[] err)
        {
            int count = FullItemId.Length;

            List<int> ids = new List<int>();

            err = new int[FullItemId.Length];

            if (_isPublicAccessEnabled)
                return HRESULTS.S_OK;

            // A single id goes through CheckPattern; a batch goes through one bulk property lookup
            // instead. Both paths return S_OK and report per-item results in err.
            if (FullItemId.Length == 1)
            {
                if (!CheckPattern(FullItemId[0]))
                    err[0] = HRESULTS.S_FALSE;

                return HRESULTS.S_OK;
            }

            CheckBatchValidatation(FullItemId, ref ids);

            foreach (int id in ids)
                err[id] = HRESULTS.S_FALSE;

            return HRESULTS.S_OK;
        }

        /// <summary>
        /// Strips each id up to and including its first '.', normalises it with
        /// TagKey.FormatTagName and removes duplicates, keeping the first original id for each key.
        /// Example: ["Srv.TankA", "X.TankA", "Srv.TankB"] gives two keys. If TankA, at key position
        /// 0, is rejected, indexes 0 and 1 are both added to ids, and only "Srv.TankA" gets an
        /// item.
        /// </summary>
        private bool CheckBatchValidatation(string[] FullItemId, ref List<int> ids)
        {
            Dictionary<string, string> converter = new Dictionary<string, string>();
            string[] formatted = new string[FullItemId.Length];

            for (int n = 0; n < FullItemId.Length; n++)
            {
                string t = FullItemId[n];

                string correspondentKey = t;

                if (t.IndexOf('.') != -1)
                    correspondentKey = t.Substring(t.IndexOf('.') + 1);

                correspondentKey = TagKey.FormatTagName(correspondentKey);
                formatted[n] = correspondentKey;

                if (!converter.ContainsKey(correspondentKey))
                    converter.Add(correspondentKey, t);
            }

            // The key order must be taken before InsertItemsAndValidate runs, because it clears
            // this same dictionary. Enumeration order does not change between the two calls, so
            // position p in order matches the counter value p in that method.
            List<string> order = converter.Keys.ToList();
            List<int> positions = new List<int>();
            bool result = InsertItemsAndValidate(converter, ref positions);

            for (int n = 0; n < formatted.Length; n++)
            {
                if (positions.Contains(order.IndexOf(formatted[n])))
                    ids.Add(n);
            }

            return result;
        }

        /// <summary>
        /// Validates and registers all keys with one bulk property read. A key is rejected, and its
        /// position added to ids, when its value or OPCACCESS entry is missing or null, when access
        /// is None, or when any step throws. An exception outside the loop returns false, and ids
        /// then holds only the keys handled so far.
        /// </summary>
        private bool InsertItemsAndValidate(Dictionary<string, string> converter, ref List<int> ids)
        {
            try
            {
                // The OPCACCESS property index is read from a Boolean placeholder tag and used as
                // the access index for every tag in the batch.
                byte propAccessIndex = (byte)((AbstractTag)ViewerTagManager.GetFakeTag(EnumTagType.Boolean.ToString())).GetPropertyIndex("OPCACCESS");
                List<byte> indexes = new List<byte>() { ValueIndex, propAccessIndex, TimestampIndex, QualityIndex };

                Dictionary<TagKey, ITagProperty> tagProps = ViewerTagManager.GetTagsProperties(converter.Keys.ToList(), indexes);

                // validsCounter starts at -1 and is raised first thing in each pass, so it equals
                // the position of the current key in converter; CheckBatchValidatation maps it back
                // to the caller's array indexes.
                int validsCounter = -1;

                foreach (string name in converter.Keys)
                {
                    try
                    {
                        validsCounter++;

                        ITagProperty tagValue = null;
                        ITagProperty tagAccessAllowance = null;

                        TagKey key = new TagKey(name, ValueIndex);
                        TagKey key2 = new TagKey(name, propAccessIndex);
                        
                        if (!tagProps.ContainsKey(key) || !tagProps.ContainsKey(key2))
                        {
                            key = null;
                            key2 = null;

                            ids.Add(validsCounter);

                            continue;
                        }

                        tagValue = tagProps[key];
                        
                        if (tagValue == null)
                        {
                            ids.Add(validsCounter);

                            continue;
                        }

                        key = null;

                        tagAccessAllowance = tagProps[key2];
                        
                        if (tagAccessAllowance == null)
                        {
                            ids.Add(validsCounter);

                            continue;
                        }

                        key2 = null;

                        if (tagAccessAllowance.ValueInt != OpcAccessNone)
                        {
                            // The new handle is the current count, so the Add below places the
                            // item exactly at index currentNextHandle, which AddItem and the
                            // subscription then use.
                            int currentNextHandle = Config.Items.Count;
                            // The client's original id, with '/' turned into '.', becomes the item
                            // name. The stripped key is used only for the lookup.
                            string fullItemId = converter[name].Replace('/', '.');
                            OPCAccess accessRights = OPCAccess.READABLE;

                            if (tagAccessAllowance.ValueInt == OpcAccessWrite)
                                accessRights = OPCAccess.WRITEABLE;
                            else if (tagAccessAllowance.ValueInt == OpcAccessReadWrite)
                                accessRights = OPCAccess.READWRITEABLE;

                            Config.Items.Add(Config.NewItem(fullItemId, currentNextHandle, accessRights, tagValue.Value, OPCQuality.GOOD));

                            AddItem(currentNextHandle, Config.Items[currentNextHandle].name, (short)accessRights, Config.Items[currentNextHandle].Value, QualityGood, DateTime.Now, 500);

                            InternalSubscribe(fullItemId, tagValue, true, currentNextHandle);
                        }
                        else
                        {
                            ids.Add(validsCounter);
                        }
                    }
                    catch
                    {
                        ids.Add(validsCounter);
                    }
                }

                // This clears the caller's dictionary as well, since it is the same instance.
                converter.Clear();
                converter = null;
                
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Single-id counterpart of InsertItemsAndValidate. It returns false for an unknown tag, a
        /// missing value or access property, access None, or any exception, and otherwise registers
        /// and subscribes one item. A missing index in the returned dictionary throws on lookup and
        /// lands in the catch.
        /// </summary>
        private bool CheckPattern(string FullItemId)
        {
            try
            {
                string tagName = FullItemId;

                if (!_isPublicAccessEnabled && FullItemId.IndexOf('.') != -1)
                    tagName = FullItemId.Substring(FullItemId.IndexOf('.') + 1);

                tagName = TagKey.FormatTagName(tagName);

                List<byte> indexes = new List<byte>() { ValueIndex, TimestampIndex, QualityIndex };

                EnumTagType etype = EnumTagType.Boolean;

                byte propAccessIndex = (byte)((AbstractTag)ViewerTagManager.GetFakeTag(etype.ToString())).GetPropertyIndex("OPCACCESS");

                indexes.Add(propAccessIndex);

                Dictionary<int, ITagProperty> tags = ViewerTagManager.GetTagProperties(tagName, indexes);

                if (tags.Count == 0)
                    return false;

                ITagProperty tagValue = tags[ValueIndex];

                if (tagValue == null)
                    return false;

                ITagProperty tagAccessAllowance = tags[propAccessIndex];

                if (tagAccessAllowance == null)
                    return false;

                if (tagAccessAllowance.ValueInt == OpcAccessNone)
                    return false;

                int currentNextHandle = Config.Items.Count;

                string fullItemId = FullItemId.Replace('/', '.');

                OPCAccess accessRights = OPCAccess.READABLE;

                if (tagAccessAllowance.ValueInt == OpcAccessWrite)
                    accessRights = OPCAccess.WRITEABLE;
                else if (tagAccessAllowance.ValueInt == OpcAccessReadWrite)
                    accessRights = OPCAccess.READWRITEABLE;

                Config.Items.Add(Config.NewItem(fullItemId, currentNextHandle, accessRights, tagValue.Value, OPCQuality.GOOD));

                AddItem(currentNextHandle, Config.Items[currentNextHandle].name, (short)accessRights, Config.Items[currentNextHandle].Value, QualityGood, DateTime.Now, 500);

                // Subscribe ignores the name argument and keys the subscription on tagValue.Tag,
                // so passing the stripped name here rather than the full id does not change the
                // key.
                InternalSubscribe(tagName, tagValue, true, currentNextHandle);

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Packs the arguments as [name, property, flag, handle] for Subscribe, which reads indexes
        /// 1 to 3. The engine subscription is made on the thread pool, so it may not exist yet when
        /// validation returns.
        /// </summary>
        private void InternalSubscribe(string fullItemId, ITagProperty tagValue, bool v, int currentNextHandle)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(Subscribe), new object[] { fullItemId, tagValue, v, currentNextHandle });
        }

        /// <summary>
        /// Creates at most one engine subscription per TagKey. The check, the CreateEvent/Subscribe
        /// call and the map insert all happen inside one lock, so two workers for the same tag
        /// cannot both subscribe. The second one only appends its handle. Exceptions are swallowed,
        /// so a failed subscribe leaves the handle with no updates.
        /// </summary>
        private void Subscribe(object state)
        {
            ITagEvent ev;
            ITagProperty tagVal;

            object[] parameters;

            try
            {
                parameters = state as object[];

                tagVal = ((ITagProperty)parameters[1]);

                lock (subscriptions)
                {
                    if (subscriptions.ContainsKey(tagVal.Tag as TagKey))
                    {
                        subscriptions[tagVal.Tag as TagKey].Add((int)parameters[3]);

                        return;
                    }

                    ev = engine.CreateEvent(Kernel.Engine.EngEventType.Tagevent, Kernel.Tag.TagEventType.ExternalCallRequest) as ITagEvent;

                    ev.Id = SubscribeValueEventId;
                    ev.Tag = tagVal.Tag;
                    ev.Handler = this;
                    ev.Info = null;

                    tagVal.Subscribe(ev, (bool)parameters[2], false);

                    subscriptions.Add(tagVal.Tag as TagKey, new List<int>() { (int)parameters[3] });
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// errors is filled by CheckWriteItems with one code per input value. The return value is
        /// always S_OK.
        /// </summary>
        public int WriteItems(int instanceHandle, DeviceItemValue[] values, out int[] errors)
        {
            errors = null;

            CheckWriteItems(values, out errors);

            return HRESULTS.S_OK;
        }

        /// <summary>
        /// Works on the array in place: every later entry whose tag name (the text after the first
        /// '.') was already seen is set to null, so the first write for a tag wins. Example:
        /// handles named "A.T1" and "B.T1" both write T1, so the second entry becomes null and its
        /// error code stays 0. Entries with invalid handles are left for CheckWriteItems to reject.
        /// </summary>
        private DeviceItemValue[] RemoveDuplicated(DeviceItemValue[] values)
        {
            Dictionary<string, string> tagNames = new Dictionary<string, string>();

            int handle;
            string fullName;
            string name;

            for (int i = 0; i < values.Length; i++)
            {
                handle = values[i].Handle;

                if (!IsValidHandle(handle))
                    continue;

                fullName = Config.Items[handle].name;
                name = fullName;

                if (fullName.IndexOf('.') != -1)
                    name = fullName.Substring(fullName.IndexOf('.') + 1);

                if (tagNames.ContainsKey(name))
                {
                    values[i] = null;

                    continue;
                }

                tagNames.Add(name, name);
            }

            tagNames.Clear();
            tagNames = null;

            return values;
        }
        
        /// <summary>
        /// Sends writes in chunks. Each outer pass builds one dictionary of "tag.Value", and
        /// optionally "tag.Quality" and "tag.Timestamp", entries and passes it to
        /// ChangeTagProperty. Null entries are skipped, invalid handles get E_FAIL, and read-only
        /// items get OpcBadRights. Removing duplicates first keeps two writes to one tag from
        /// adding the same key twice.
        /// </summary>
        private void CheckWriteItems(DeviceItemValue[] values, out int[] errors)
        {
            int n = 0;

            errors = new int[values.Length];

            RemoveDuplicated(values);

            while (n < values.Length)
            {
                Dictionary<string, object> tagValues = new Dictionary<string, object>();

                int msgSize = 0;

                while (n < values.Length)
                {
                    errors[n] = 0;

                    if (values[n] == null)
                    {
                        n++;

                        continue;
                    }

                    int itemHandle = values[n].Handle;

                    if (!IsValidHandle(itemHandle))
                    {
                        errors[n] = HRESULTS.E_FAIL;

                        n++;

                        continue;
                    }

                    if (Config.Items[itemHandle].itemDefs.accRight == OPCAccess.READABLE)
                    {
                        errors[n] = OpcBadRights;

                        n++;

                        continue;
                    }

                    string itemName = Config.Items[itemHandle].name;
                    string tagName = itemName;

                    if (itemName.IndexOf('.') != -1)
                        tagName = itemName.Substring(itemName.IndexOf('.') + 1);

                    string valueKey = tagName + ".Value";
                    string qualityKey = tagName + ".Quality";
                    string timestampKey = tagName + ".Timestamp";

                    tagValues.Add(valueKey, values[n].Value);

                    // Size estimate: two bytes per key character plus the value's object size,
                    // plus 2 bytes for a quality entry. For example, tag "T1" gives the key
                    // "T1.Value", which counts 16 bytes before the value.
                    int itemSize = valueKey.Length * 2;

                    itemSize += ServiceCommonTypes.Helpers.ServiceHelpers.GetObjectSize(values[n].Value);

                    if (values[n].QualitySpecified)
                    {
                        tagValues.Add(qualityKey, values[n].Quality);

                        itemSize += (qualityKey.Length * 2) + 2;
                    }

                    if (values[n].TimestampSpecified)
                    {
                        tagValues.Add(timestampKey, values[n].Timestamp);

                        itemSize += (timestampKey.Length * 2) + ServiceCommonTypes.Helpers.ServiceHelpers.GetObjectSize(values[n].Timestamp);
                    }

                    // The msgSize > 0 test always admits the first item of a chunk, even one
                    // larger than the limit, so the loop keeps moving. Example: with 1,499,990
                    // bytes collected, a 20-byte item reaches 1,500,000 and ends the chunk. n is
                    // not advanced, so the next pass starts with that item.
                    if (msgSize > 0 && msgSize + itemSize >= MaxWriteMessageSize)
                        break;

                    msgSize += itemSize;

                    n++;
                }

                ViewerTagManager.ChangeTagProperty(tagValues);
            }
        }

        /// <summary>
        /// Overload without an instance handle; forwards to the main WriteItems with instance 0.
        /// </summary>
        public int WriteItems(DeviceItemValue[] values, out int[] errors)
        {
            return WriteItems(0, values, out errors);
        }

        /// <summary>
        /// A handle is valid only as an index into Config.Items.
        /// </summary>
        private bool IsValidHandle(int handle)
        {
            return handle >= 0 && handle < Config.Items.Count;
        }

        /// <summary>
        /// Returns the item's properties as four parallel arrays of equal length. An invalid handle
        /// gives E_FAIL and an item with no properties gives S_FALSE, both with null arrays and
        /// numProp 0.
        /// </summary>
        public int QueryProperties(int ItemHandle, out int numProp, out int[] IDs, out string[] Names, out string[] Descriptions, out object[] Values)
        {
            if (!IsValidHandle(ItemHandle))
            {
                numProp = 0;
                IDs = null;
                Names = null;
                Descriptions = null;
                Values = null;
                return HRESULTS.E_FAIL;
            }

            if (Config.Items[ItemHandle].itemDefs.properties.Count == 0)
            {
                numProp = 0;
                IDs = null;
                Names = null;
                Descriptions = null;
                Values = null;
                return HRESULTS.S_FALSE;
            }

            numProp = Config.Items[ItemHandle].itemDefs.properties.Count;
            IDs = new int[numProp];
            Names = new string[numProp];
            Descriptions = new string[numProp];
            Values = new object[numProp];

            for (int i = 0; i < numProp; i++)
            {
                IDs[i] = Config.Items[ItemHandle].itemDefs.properties[i].id;
                Names[i] = Config.Items[ItemHandle].itemDefs.properties[i].name;
                Descriptions[i] = Config.Items[ItemHandle].itemDefs.properties[i].descr;
                Values[i] = Config.Items[ItemHandle].itemDefs.properties[i].val;
            }

            return HRESULTS.S_OK;
        }

        /// <summary>
        /// Finds the first property whose id equals pID by a linear scan. Value stays null unless
        /// S_OK is returned. An unknown id returns OpcInvalidPropertyId, and a null property list
        /// returns S_FALSE.
        /// </summary>
        public int GetPropertyValue(int ItemHandle, int pID, out object Value)
        {
            Value = null;

            if (!IsValidHandle(ItemHandle))
            {
                return HRESULTS.E_FAIL;
            }

            if (Config.Items[ItemHandle].itemDefs.properties == null)
            {
                return HRESULTS.S_FALSE;
            }

            for (int i = 0; i < Config.Items[ItemHandle].itemDefs.properties.Count; i++)
            {
                if (pID == Config.Items[ItemHandle].itemDefs.properties[i].id)
                {
                    Value = Config.Items[ItemHandle].itemDefs.properties[i].val;
                    return HRESULTS.S_OK;
                }
            }

            return OpcInvalidPropertyId;
        }

        public void ProcessEvent(IEvent ev)
        {
            ITagEvent tagEvent;

            try
            {
                tagEvent = ev as ITagEvent;

                // Size-change events are not handled inline. UpdateItemValues is queued on the
                // Dispatcher of the thread that raised the event, and it runs only when that
                // thread processes its dispatcher queue.
                if (tagEvent.Id == MaxItemsChangedEventId)
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => UpdateItemValues(tagEvent)));

                    return;
                }

                TagKey key = tagEvent.Tag as TagKey;

                ITagProperty value;
                ITagProperty quality;
                ITagProperty timestamp;

                List<byte> indexes = new List<byte>() { ValueIndex, TimestampIndex, QualityIndex };

                // Current value, timestamp and quality are read again from the tag manager by
                // name, rather than taken from the event.
                Dictionary<int, ITagProperty> tagValues = ViewerTagManager.GetTagProperties(key.Name, indexes);

                if (tagValues.Count == 0) return;

                value = tagValues[ValueIndex];
                timestamp = tagValues[TimestampIndex];
                quality = tagValues[QualityIndex];

                if (value == null || timestamp == null || quality == null)
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.OPCServer,
                        string.Format(ConfigSuite.Internationalization.StringTable.OPCServer_ProcesseEventError, key.Name));

                    return;
                }

                List<int> handles;

                lock (subscriptions)
                {
                    if (!subscriptions.ContainsKey(key)) return;

                    // The handle list is copied under the lock and SetItemValue runs outside it,
                    // so Subscribe is not blocked while the server is updated and the list cannot
                    // change during the loop.
                    handles = new List<int>(subscriptions[key]);
                }

                foreach (int id in handles)
                {
                    SetItemValue(id, value.Value, Convert.ToInt16(quality.Value), timestamp.ValueDateTime);
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Runs after a dynamic vector's size changes. It selects items whose name after the first
        /// '.' starts with the vector name and holds '['. It marks those whose index is at or
        /// beyond the new size as BAD, drops their subscriptions, and then re-subscribes and
        /// refreshes every one still listed as a member. Exceptions are logged instead of thrown.
        /// </summary>
        private void UpdateItemValues(ITagEvent tagEvent)
        {
            try
            {
                string prefix = tagEvent.Tag.ToString();

                ITagProperty sizeProperty = ViewerTagManager.GetTagProperty(prefix, 0, false);

                if (sizeProperty == null)
                    return;

                // Split('.')[1] needs at least one '.' in every item name. A name without one
                // throws and ends the method through the catch.
                List<ItemData> items = Config.Items.Cast<ItemData>()
                    .Where(item => item.name.Split('.')[1].ToUpper().StartsWith(prefix) && item.name.Split('.')[1].ToUpper().Contains("["))
                    .ToList();

                foreach (ItemData item in items)
                {
                    int index = -1;

                    // The index is the text between the first '[' and ']'. Example: "Srv.VEC[5]"
                    // gives 5, and with a new size of 3, 5 >= 3 marks the item BAD.
                    int.TryParse(item.name.Split(new char[] { '[', ']' })[1], out index);

                    if (index > -1 && (ScriptVar)index >= sizeProperty.ValueScript)
                    {
                        item.Quality = OPCQuality.BAD;

                        SetItemValue(item.handle, item.Value, Convert.ToInt16(item.Quality), item.Timestamp);
                    }
                }

                ViewerTagManager.ClearTagMembersSubscription(prefix);

                lock (subscriptions)
                {
                    // A whole TagKey entry is removed if any of these items is among its handles,
                    // including any other handles it shares with them. Such items get a
                    // subscription again only in the loop below.
                    foreach (TagKey cleared in subscriptions.Where(s => items.Any(item => s.Value.Contains(item.handle))).Select(s => s.Key).ToList())
                        subscriptions.Remove(cleared);
                }

                string[] members = ViewerTagManager.GetTagValues(prefix, "");

                if (members.Length == 0)
                    return;

                foreach (ItemData item in items)
                {
                    string tagName = item.name.Substring(item.name.IndexOf('.') + 1);

                    // Members are compared as "name;0" strings. Item "Srv.VEC[1]" is kept only if
                    // "VEC[1];0" is in the list.
                    if (!members.Contains(string.Format("{0};{1}", tagName, 0)))
                        continue;

                    tagName = TagKey.FormatTagName(tagName);

                    List<byte> indexes = new List<byte>() { ValueIndex, TimestampIndex, QualityIndex };

                    Dictionary<int, ITagProperty> tagValues = ViewerTagManager.GetTagProperties(tagName, indexes);

                    // An empty lookup returns from the whole method, so the items after it are not
                    // re-subscribed either.
                    if (tagValues.Count == 0)
                        return;

                    ITagProperty value = tagValues[ValueIndex];
                    ITagProperty timestamp = tagValues[TimestampIndex];
                    ITagProperty quality = tagValues[QualityIndex];

                    InternalSubscribe(item.name, value, true, item.handle);

                    // The server is updated only if the value text, the quality or the timestamp
                    // differs from the cached item. On an update, the item's quality is restored
                    // to GOOD.
                    if (item.Value.ToString() != value.ValueString
                        || Convert.ToInt16(item.Quality) != quality.ValueInt
                        || item.Timestamp != timestamp.ValueDateTime)
                    {
                        SetItemValue(item.handle, value.Value, Convert.ToInt16(quality.Value), timestamp.ValueDateTime);

                        item.Timestamp = timestamp.ValueDateTime;
                        item.Quality = OPCQuality.GOOD;
                    }
                }
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new MessageData(ex, "PHIOPCServer.ProcessEvent"));
            }
        }

        /// <summary>
        /// Moves the dot-separated currBranch. "Up" with an empty Position goes straight to the
        /// root (E_FAIL if already there) and ends the first-browse phase. Any other empty Position
        /// also resets to the root. Example: after that phase, currBranch "Area1" with Position
        /// "Pumps" moving down becomes "Area1.Pumps". While firstBrowse is true, it becomes "Pumps"
        /// instead. Moving up with a non-empty Position leaves currBranch unchanged.
        /// </summary>
        public int BrowseChangePosition(int dwBrowseDirection, string Position, ref string currBranch)
        {
            if (dwBrowseDirection == BrowseUp && string.IsNullOrEmpty(Position))
            {
                firstBrowse = false;

                if (currBranch == "")
                {
                    return HRESULTS.E_FAIL;
                }

                currBranch = "";

                return HRESULTS.S_OK;
            }

            if (Position == null || Position.Length == 0)
            {
                currBranch = "";

                return HRESULTS.S_OK;
            }

            if (currBranch == "" || firstBrowse)
            {
                if (dwBrowseDirection != BrowseUp)
                {
                    currBranch = Position;
                }

                return HRESULTS.S_OK;
            }

            if (dwBrowseDirection != BrowseUp)
            {
                currBranch += "." + Position;
            }

            return HRESULTS.S_OK;
        }

        /// <summary>
        /// Lists names under currBranch in three cases. At the root, with branch browsing only, it
        /// lists the distinct first segments of manager paths. Under a valid manager, with leaf
        /// browsing, it lists tags whose access is not None. Under an existing folder in
        /// Paths.TagsPath, with branch browsing, it lists the child segments. ItemIDs may be longer
        /// than NrItems, with null entries after the filled ones.
        /// </summary>
        public int BrowseItemIDs(int BrowseType, string FilterCriteria, Type DataTypeFilter, int AccessRightsFilter, string currBranch, out int NrItems, out string[] ItemIDs)
        {
            NrItems = 0;
            ItemIDs = null;
            tagNames.Clear();

            string branchPath = currBranch?.Replace('.', '/');
            string[] tagsManager;

            int i;
            string dataPath;

            if (currBranch == null || currBranch.Length == 0)
            {
                if (BrowseType != BranchBrowseType)
                    return HRESULTS.S_OK;

                tagsManager = ViewerTagManager.GetManagers();

                for (i = 0; i < tagsManager.Length; i++)
                {
                    string p = tagsManager[i];
                    string s = p;

                    // Example: managers "Plant/Line1", "Plant/Line2" and "Util" give the root
                    // branches "Plant" and "Util".
                    if (p.Contains('/'))
                        s = p.Substring(0, p.IndexOf('/'));

                    if (!tagNames.Contains(s))
                        tagNames.Add(s);
                }

                ItemIDs = new string[tagNames.Count];

                foreach (string name in tagNames)
                {
                    ItemIDs[NrItems] = name;
                    NrItems++;
                }

                return HRESULTS.S_OK;
            }

            if (ViewerTagManager.IsManagerValid(branchPath.ToUpper()) && BrowseType == LeafBrowseType)
            {
                IList<string> tagsNames = ViewerTagManager.RetrieveTagsNameByManager(branchPath.ToUpper(), true);

                if (tagsNames == null || tagsNames.Count <= 0)
                    return HRESULTS.S_OK;

                if (tagsNames[0].ToUpper().Equals(ConfigSuite.Internationalization.StringTable.ViewerTagManager_EngineError.ToUpper()))
                    return HRESULTS.S_OK;

                ItemIDs = new string[tagsNames.Count];

                byte propAccessIndex = (byte)((AbstractTag)ViewerTagManager.GetFakeTag(EnumTagType.Boolean.ToString())).GetPropertyIndex("OPCACCESS");
                List<byte> indexes = new List<byte>() { propAccessIndex };

                List<string> nextTagNames = new List<string>();
                List<string> formattedNames = new List<string>();

                foreach (string t in tagsNames)
                {
                    nextTagNames.Add(t);
                    formattedNames.Add(TagKey.FormatTagName(t));
                }

                Dictionary<TagKey, ITagProperty> nextTags = ViewerTagManager.GetTagsProperties(formattedNames, indexes);

                if (nextTags.Count == 0)
                    return HRESULTS.S_OK;

                foreach (string name in nextTagNames)
                {
                    TagKey key = new TagKey(name, propAccessIndex);

                    if (!nextTags.ContainsKey(key))
                        continue;

                    ITagProperty tagAccessAllowance = nextTags[key];

                    if (tagAccessAllowance == null || tagAccessAllowance.ValueInt == OpcAccessNone)
                        continue;

                    // Only the last '/' segment is returned, so "Plant/Line1/T1" is listed as
                    // "T1".
                    if (name.LastIndexOf('/') == -1)
                        ItemIDs[NrItems] = name;
                    else
                        ItemIDs[NrItems] = name.Substring(name.LastIndexOf('/') + 1);

                    NrItems++;
                }

                return HRESULTS.S_OK;
            }

            // The dotted branch is mapped to a folder path, and a missing folder gives an empty
            // list.
            dataPath = Path.Combine(Paths.TagsPath, currBranch.Replace(".", "\\"));

            if (dataPath.Length <= 0 || !Directory.Exists(dataPath) || BrowseType != BranchBrowseType)
                return HRESULTS.S_OK;

            tagsManager = ViewerTagManager.GetManagers();

            for (i = 0; i < tagsManager.Length; i++)
            {
                string p = tagsManager[i];

                // Only managers under the branch (a prefix test up to its separator) are children.
                // The rest after the branch and its separator is cut at the next '/', so each child
                // branch shows once.
                if (!p.StartsWith(branchPath + "/"))
                    continue;

                string rest = p.Substring(branchPath.Length + 1);
                int separator = rest.IndexOf('/');
                string s = separator != -1 ? rest.Substring(0, separator) : rest;

                if (!tagNames.Contains(s))
                    tagNames.Add(s);
            }

            ItemIDs = new string[tagNames.Count];

            foreach (string name in tagNames)
            {
                ItemIDs[NrItems] = name;
                NrItems++;
            }

            return HRESULTS.S_OK;
        }

        /// <summary>
        /// Joins the branch and the item name with '.' after turning '/' into '.'. When currBranch
        /// already contains '.', its last segment is dropped first. Example: "Plant.Line1" with
        /// "T1" gives "Plant.T1", while "Plant/Line1" gives "Plant.Line1.T1". The LastIndexOf on
        /// the unconverted string stays valid because Replace keeps the length.
        /// </summary>
        public int BrowseGetFullItemID(string ItemName, string currBranch, out string FullItemID)
        {
            if (currBranch == "")
                FullItemID = ItemName;
            else
                if (currBranch.Contains('.'))
                    FullItemID = currBranch.Replace('/', '.').Substring(0, currBranch.LastIndexOf('.')) + "." + ItemName;
                else
                    FullItemID = currBranch.Replace('/', '.') + "." + ItemName;
            
            return HRESULTS.S_OK;
        }

        /// <summary>
        /// Paged browse. continuationPoint comes in as the id of the first entry to return and goes
        /// out as the id of the first entry that did not fit, or empty when all entries fit.
        /// Entries are skipped until the one matching the incoming point. If none matches, no nodes
        /// are returned. nodes is sized min(maxElements, candidates), and numNodes counts the
        /// filled slots.
        /// </summary>
        public int Browse(string branch, int maxElements, int browseType, string nameFilter, string vendorFilter, ref string continuationPoint, out int numNodes, out BrowseNodeInfo[] nodes)
        {
            string[] relationshipsTags;
            List<string> nextTagNames;
            string nextTagReference;
            string startPoint;
            BrowseNodeInfo node;

            tagNames.Clear();

            numNodes = 0;

            startPoint = continuationPoint;

            continuationPoint = string.Empty;

            if (string.IsNullOrEmpty(branch))
            {
                if (browseType != BrowseAll && browseType != BrowseBranches)
                {
                    nodes = new BrowseNodeInfo[0];
                    numNodes = nodes.Length;

                    return HRESULTS.S_FALSE;
                }

                relationshipsTags = ViewerTagManager.GetManagers();

                for (int i = 0; i < relationshipsTags.Length; i++)
                {
                    nextTagReference = relationshipsTags[i];

                    if (nextTagReference.Contains('/'))
                        nextTagReference = nextTagReference.Substring(0, nextTagReference.IndexOf('/'));

                    if (!tagNames.Contains(nextTagReference))
                        tagNames.Add(nextTagReference);
                }

                // At the root, the continuation point is checked before the name filter. Under a
                // manager and under a folder branch, the filter runs first.
                nodes = new BrowseNodeInfo[Math.Min(maxElements, tagNames.Count)];

                foreach (string name in tagNames)
                {
                    if (!string.IsNullOrEmpty(startPoint))
                    {
                        if (startPoint != name)
                            continue;

                        startPoint = null;
                    }

                    if (!FilterByName(name, nameFilter))
                        continue;

                    if (numNodes >= maxElements)
                    {
                        continuationPoint = name;

                        return HRESULTS.S_OK;
                    }

                    node = new BrowseNodeInfo();
                    node.Name = name;
                    node.ItemID = name;
                    node.Flags = NodeHasChildren;

                    nodes[numNodes] = node;
                    numNodes++;
                }

                return HRESULTS.S_OK;
            }

            // Dots become '/' so the branch can be matched against manager paths.
            branch = branch.Replace(".", "/");

            if (ViewerTagManager.IsManagerValid(branch.ToUpper()))
            {
                if (browseType != BrowseAll && browseType != BrowseItems)
                {
                    nodes = new BrowseNodeInfo[0];
                    numNodes = nodes.Length;

                    return HRESULTS.S_FALSE;
                }

                IList<string> tagsNames = ViewerTagManager.RetrieveTagsNameByManager(branch.ToUpper(), true);

                if (tagsNames == null || tagsNames.Count <= 0
                    || tagsNames[0].ToUpper().Equals(ConfigSuite.Internationalization.StringTable.ViewerTagManager_EngineError.ToUpper()))
                {
                    nodes = new BrowseNodeInfo[0];
                    numNodes = nodes.Length;

                    return HRESULTS.S_FALSE;
                }

                nodes = new BrowseNodeInfo[Math.Min(maxElements, tagsNames.Count)];

                foreach (string t in tagsNames)
                {
                    string name = TagKey.FormatTagNameNormalCase(t);

                    if (!FilterByName(name, nameFilter))
                        continue;

                    string itemId;

                    // The item id is built from the dotted branch through BrowseGetFullItemID, and
                    // this id is what the continuation point is compared against.
                    BrowseGetFullItemID(name, branch.Replace("/", "."), out itemId);

                    if (!string.IsNullOrEmpty(startPoint))
                    {
                        if (startPoint != itemId)
                            continue;

                        startPoint = null;
                    }

                    if (numNodes >= maxElements)
                    {
                        continuationPoint = itemId;

                        return HRESULTS.S_OK;
                    }

                    node = new BrowseNodeInfo();
                    node.Name = name;
                    node.ItemID = itemId;
                    node.Flags = NodeIsItem;

                    nodes[numNodes] = node;
                    numNodes++;
                }

                return HRESULTS.S_OK;
            }

            if (browseType != BrowseAll && browseType != BrowseBranches)
            {
                nodes = new BrowseNodeInfo[0];
                numNodes = nodes.Length;

                return HRESULTS.S_FALSE;
            }

            relationshipsTags = ViewerTagManager.GetManagers();

            nextTagNames = new List<string>();

            // Every manager below the branch is a candidate, at any depth, and its remainder is
            // used whole. Under "Plant", the manager "Plant/Line1/Cell" becomes node "Line1/Cell"
            // with ItemID "Plant.Line1/Cell".
            for (int i = 0; i < relationshipsTags.Length; i++)
            {
                if (relationshipsTags[i].StartsWith(branch + "/"))
                    nextTagNames.Add(relationshipsTags[i]);
            }

            nodes = new BrowseNodeInfo[Math.Min(maxElements, nextTagNames.Count)];

            foreach (string path in nextTagNames)
            {
                nextTagReference = path.Substring(branch.Length + 1);

                if (!FilterByName(nextTagReference, nameFilter))
                    continue;

                if (!string.IsNullOrEmpty(startPoint))
                {
                    if (startPoint != branch + "." + nextTagReference)
                        continue;

                    startPoint = null;
                }

                if (numNodes >= maxElements)
                {
                    continuationPoint = branch + "." + nextTagReference;

                    return HRESULTS.S_OK;
                }

                node = new BrowseNodeInfo();
                node.Name = nextTagReference;
                node.ItemID = branch + "." + nextTagReference;
                node.Flags = NodeHasChildren;

                nodes[numNodes] = node;
                numNodes++;
            }

            return HRESULTS.S_OK;
        }
        
        /// <summary>
        /// An empty filter matches everything. A filter with '*' is matched as a wildcard pattern.
        /// Any other filter needs exact, case-sensitive equality, so other characters such as '?'
        /// are taken literally.
        /// </summary>
        private bool FilterByName(string name, string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return true;
            }

            if (filter.Contains("*"))
            {
                return Regex.IsMatch(name, ToRegexPattern(filter));
            }

            return filter.Equals(name);
        }

        /// <summary>
        /// Escapes the whole filter, turns each escaped '*' back into ".*", and anchors both ends.
        /// Example: "Pump*" becomes "^Pump.*$", which matches "Pump12" but not "MyPump".
        /// </summary>
        static string ToRegexPattern(object pattern)
        {
            return "^" + Regex.Escape((string)pattern).Replace("\\*", ".*") + "$";
        }
    }
}
