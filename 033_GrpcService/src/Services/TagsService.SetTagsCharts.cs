/*
 * Applies tag values sent by clients and answers chart queries about tag names. SetTags matches
 * each received item to an event registered by BuildChangedItem in eventsByTagKey, writes changed
 * values through the tag property, and queues one StateInfoWithTypeServer on every list in
 * tagStatesByName when anything changed. BuildChangedItem creates or reuses one event per tag name
 * and property index, and counts its users in countsByKey. The vector name calls share the
 * bufferOne field, so they must run in order: InitGetChartValuesNameVector fills it,
 * ReadChartValuesNameVector reads chunks from it, and FinalizeGetChartValuesNameVector releases
 * it.
 */
using ConfigSuite.ProjectSettings;
using Google.Protobuf;
using GrpcProto.Protos;
using GrpcService.HelpersGrpc;
using Grpc.Core;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Security;
using Kernel.Tag;
using ProtoBuf;
using ServiceCommonTypes.Tags;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;

namespace GrpcService.Services
{
    public partial class TagsService : Tags.TagsBase
    {
        public override Task<SetTagsReply> SetTags(SetTagsRequest request, ServerCallContext context)
        {
            Kernel.Tag.ITag itemTag;
            // The items arrive in request order, and that order also sets the slots of the
            // TagsData array built below.
            ChangedItem[] receivedItems = request.Items.ToArray().CovertToChangedItems();
            bool send = false;

            if (receivedItems is not null && receivedItems.Length > 0)
            {
                StateInfoWithTypeServer stateInfoClient = new();
                // One slot per received item, by position; items that are skipped or left
                // unchanged keep a null slot, so readers of TagsData must allow for nulls.
                stateInfoClient.TagsData = new ChangedItemWithTypeServer[receivedItems.Length];

                // The version check runs only when the request carries items; it flags a reload
                // once per change of TagManager.SavedVersion and then records the new version.
                if (lastTagVersion != TagManager.SavedVersion)
                {
                    stateInfoClient.NeedsReload = true;
                    lastTagVersion = TagManager.SavedVersion;
                }
                else
                {
                    stateInfoClient.NeedsReload = false;
                }

                for (int i = 0; i < receivedItems.Length; i++)
                {
                    // Items without a key, such as the empty-key placeholders made by
                    // BuildChangedItem for unknown tags, are ignored.
                    if (receivedItems[i] is not null && receivedItems[i].Key is not null)
                    {
                        TagKey key = new(receivedItems[i]);

                        // Only keys that BuildChangedItem has registered can be written; an item
                        // whose key has no event is skipped.
                        if (eventsByTagKey is not null && eventsByTagKey.Count > 0)
                        {
                            Kernel.Tag.IEvent anEvent = null;
                            lock (eventsByTagKey)
                            {
                                if (eventsByTagKey.ContainsKey(key))
                                    anEvent = eventsByTagKey[key];
                            }
                            if (anEvent is not null)
                            {

                                if (anEvent.Info is Kernel.Tag.ITagProperty)
                                {
                                    Kernel.Tag.ITagProperty tagProp = anEvent.Info as Kernel.Tag.ITagProperty;
                                    itemTag = tagProp.Tag as Kernel.Tag.ITag;

                                    // Viewer tags are never written from this call.
                                    if (itemTag is not null && itemTag.IsViewerTag)
                                    {
                                        continue;
                                    }

                                    // Property index 0 goes through ValueChanging and indexes 9
                                    // and 10 go through MinMaxValueChanging; when either returns
                                    // false, SendEvents runs and the item is skipped without
                                    // writing.
                                    if (tagProp.Tag is Kernel.Tag.ITagNumeric)
                                    {
                                        if (((tagProp.Index == 9 || tagProp.Index == 10)
                                            && ((Kernel.Tag.TagNumeric)tagProp.Tag).MinMaxValueChanging(tagProp, 0, receivedItems[i]!.Value) == false) ||
                                            (tagProp.Index == 0
                                            && ((Kernel.Tag.TagNumeric)tagProp.Tag).ValueChanging(tagProp, 0, receivedItems[i]!.Value) == false))
                                        {
                                            tagProp.SendEvents();
                                            tagProp = null;
                                            continue;
                                        }
                                    }

                                    if (tagProp is not null && tagProp.Tag is Kernel.Tag.ITag)
                                    {
                                        // Either a different runtime type or a different string
                                        // form counts as a change; for example, a stored int 5
                                        // against a received string "5" counts even though both
                                        // read "5".
                                        if (tagProp.Value.GetType() != receivedItems[i]!.Value.GetType() ||
                                            tagProp.Value.ToString() != receivedItems[i]!.Value.ToString())
                                        {
                                            send = true;
                                            // IsServerUpdate stays true only while the value is
                                            // written under ServerUpdateLocker, and is reset before
                                            // the lock is released, even if the write throws.
                                            if (PermissionHandler.ServerUpdateLocker == null) PermissionHandler.ServerUpdateLocker = new object();
                                            // The lock and the IsServerUpdate flag cover only the
                                            // computation and write of the value; the event signal
                                            // and the reply entry below run after the flag is
                                            // reset.
                                            lock (PermissionHandler.ServerUpdateLocker)
                                            try
                                            {
                                                PermissionHandler.IsServerUpdate = true;
                                                object? result = null;
                                                // DateTime properties compare parsed DateTime
                                                // values, and all other types compare strings, so a
                                                // value is written only when it really differs from
                                                // the stored one; result stays null otherwise.
                                                if (tagProp.Type == Kernel.Tag.EnumTagType.DateTime)
                                                {
                                                    var datetimeFormatValue = Kernel.Helpers.ProtobufConverter.ConvertToDatetime(receivedItems[i]!.Value.ToString()!);

                                                    if (tagProp.ValueDateTime != datetimeFormatValue)
                                                    {
                                                        result = datetimeFormatValue;
                                                    }
                                                }
                                                else
                                                {
                                                    var tstring = Convert.ToString(receivedItems[i]!.Value);
                                                    if (tagProp.ValueString != tstring)
                                                    {
                                                        result = tstring;
                                                    }
                                                }

                                                if (result != null)
                                                {
                                                    // The viewer id is passed as a string together with
                                                    // the new value.
                                                    tagProp.SetValueFromClient(result, receivedItems[i]!.ViewerId.ToString());
                                                }
                                            }
                                            finally
                                            {
                                                PermissionHandler.IsServerUpdate = false;
                                            }

                                            // After the write the stored value is compared with
                                            // the received one again, and the event is set only
                                            // when they still differ.
                                            if (tagProp.CompareTo(receivedItems[i]!.Value) != 0)
                                            {
                                                anEvent.Set();
                                            }

                                            // The reply entry echoes the received key, index,
                                            // viewer and value, but its Type is taken from the
                                            // server-side property.
                                            stateInfoClient!.TagsData[i] = new ChangedItemWithTypeServer();
                                            stateInfoClient.TagsData[i].Key = receivedItems[i]!.Key;
                                            stateInfoClient.TagsData[i].PropertyIndex = receivedItems[i]!.PropertyIndex;
                                            stateInfoClient.TagsData[i].Type = (int)tagProp.Type;
                                            stateInfoClient.TagsData[i].ViewerId = receivedItems[i]!.ViewerId;
                                            stateInfoClient.TagsData[i].Value = receivedItems[i]!.Value;
                                        }
                                    }
                                    tagProp = null;
                                }
                            }
                        }
                        key = null;
                    }
                }

                if (send)
                {
                    // The same stateInfoClient instance is added to every list in tagStatesByName,
                    // so all of them share one object.
                    lock (tagStatesByName)
                    {
                        foreach (var item in tagStatesByName)
                        {
                            item.Value.Add(stateInfoClient!);
                        }
                    }
                }

                if (receivedItems is not null)
                    receivedItems = null;
            }

            // The reply is always empty; the results reach clients only through tagStatesByName.
            return Task.FromResult(new SetTagsReply());
        }

        /// <summary>
        /// Turns tag names and property indexes into ChangedItem entries holding current values,
        /// and registers the viewer on one event per tag key. The output has one entry per listed
        /// byte, in dictionary then list order; entries that cannot be resolved keep an empty Key.
        /// For example, {"A": [0, 9], "B": [0]} with B unknown gives three items, the last with Key
        /// "". On any exception the error is logged and an empty array is returned.
        /// </summary>
        private ChangedItem[] BuildChangedItem(Dictionary<string, List<byte>> propList, string viewerId)
        {
            List<ChangedItem> val = new List<ChangedItem>();
            try
            {
                ITypeString tag = null;
                // k is always the index of the item just added, because each pass of the inner
                // loop adds exactly one item and increments k once.
                int k = 0;

                foreach (string tagName in propList.Keys)
                {
                    tag = TagManager.GetRuntimeTagFromTagName(tagName);
                    // A tag counts as a dummy when it is not found at runtime or when it is an
                    // ITag that TagManager reports as a dummy; every property requested for it
                    // gets a placeholder.
                    bool isDuumyTag = tag == null || (tag is ITag && TagManager.IsDummyTag(tag as ITag));
                    List<byte> vs = propList[tagName];

                    foreach (byte v in vs)
                    {
                        val.Add(new ChangedItem());
                        if (isDuumyTag)
                        {
                            val[k].Key = "";
                            k++;
                            continue;
                        }

                        ITagProperty t = null;
                        if (tag is ITag)
                        {
                            t = ((ITag)tag).GetProperty(v);
                        }
                        else if (tag is DynamicVector && v == ((DynamicVector)tag).Size1.Index)
                        {
                            t = ((DynamicVector)tag).Size1;
                        }

                        if (t is null || TagManager.IsDummyTag(t.Tag as ITypeString))
                        {
                            val[k].Key = "";
                            k++;
                            t = null;
                            continue;
                        }

                        TagKey tk = new(tagName, t.Index);
                        Kernel.Tag.IEvent ev = null;
                        // Create and reuse share one lock so that two callers cannot both add an
                        // event for the same key.
                        lock (eventsByTagKey)
                        {
                            if (!eventsByTagKey.ContainsKey(tk))
                            {
                                // A new event is immediate, carries the property as Info, takes
                                // the next value of eventIdSequence as its Id, subscribes to the
                                // property and starts with a count of 1.
                                ev = engine.CreateEvent(Kernel.Engine.EngEventType.Immediate, Kernel.Tag.TagEventType.Value);
                                ev.Id = Interlocked.Increment(ref eventIdSequence);
                                ev.Info = t;
                                if (ev.ViewerIds == null)
                                    ev.ViewerIds = new List<string>();
                                ev.ViewerIds.Add(viewerId);
                                t.Subscribe(ev, true, false);
                                eventsByTagKey.Add(tk, ev);
                                countsByKey.Add(ev.Id, 1);
                            }
                            else
                            {
                                ev = eventsByTagKey[tk];
                                // Reusing an event raises its count and adds the viewer id again,
                                // so a viewer that subscribes twice appears twice in ViewerIds.
                                countsByKey[ev.Id]++;
                                if (ev.ViewerIds == null)
                                    ev.ViewerIds = new List<string>();
                                ev.ViewerIds.Add(viewerId);
                            }
                        }

                        val[k].Key = tk.Name;
                        val[k].PropertyIndex = tk.PropertyIndex;

                        if (t.Type == EnumTagType.DateTime)
                        {
                            // DateTime values are sent as text in the project's separator format
                            // with the invariant culture; other types keep the property's Value
                            // object.
                            val[k].Value = t.ValueDateTime.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator, CultureInfo.InvariantCulture);
                        }
                        else
                            val[k].Value = t.Value;

                        // EventHashCode holds the event Id, not a hash code.
                        val[k].EventHashCode = ev.Id;

                        t = null;
                        tk = null;
                        ev = null;
                        k++;
                    }
                }

                // The caller's lists and dictionary are emptied here, so propList cannot be reused
                // after this call; setting the parameter to null affects only the local reference.
                foreach (KeyValuePair<string, List<byte>> kvp in propList)
                {
                    kvp.Value.Clear();
                }
                propList.Clear();
                propList = null;

                return val.ToArray();
            }
            catch (Exception ex)
            {
                Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, ex);
                return new ChangedItem[0];
            }
            finally
            {
                // The returned array was copied by ToArray before this runs, so clearing the list
                // leaves the result intact.
                val.Clear();
                val = null;
            }
        }

        /// <summary>
        /// Returns the names of the chart categories for a tag: a plain ITag gives its own
        /// requested name, and any other tag, including a DynamicVector, gives the names of all
        /// ITags that GetAllITags collects from it. An unknown tag name returns an empty list.
        /// </summary>
        public override Task<GetChartCategoryTagNamesReply> GetChartCategoryTagNames(GetChartCategoryTagNamesRequest request, ServerCallContext context)
        {
            string[] categories = null;
            Kernel.Tag.ITypeString tag = TagManager.GetRuntimeTagFromTagName(request.TagName);

            if (tag is not null)
            {
                if (tag is DynamicVector)
                {
                    List<ITag> tagLists = new List<ITag>();
                    TagManager.GetAllITags(tag, tagLists);
                    categories = new string[tagLists.Count];
                    int j = 0;
                    foreach (ITag item in tagLists)
                    {
                        categories[j] = item.Name.ValueString;
                        j++;
                    }
                }
                else if (tag is ITag)
                {
                    categories = new string[] { request.TagName };
                }
                else
                {
                    List<ITag> tagLists = new List<ITag>();
                    TagManager.GetAllITags(tag, tagLists);
                    categories = new string[tagLists.Count];
                    int j = 0;
                    foreach (ITag item in tagLists)
                    {
                        categories[j] = item.Name.ValueString;
                        j++;
                    }
                }
            }

            // The empty-array fallback covers the unknown tag, when categories is still null.
            return Task.FromResult(new GetChartCategoryTagNamesReply { Categories = { categories ?? Array.Empty<string>() } });
        }

        public override Task<GetChartValuesNameReply> GetChartValuesName(GetChartValuesNameRequest request, ServerCallContext context)
        {
            string[] tagArray = ResolveTagNames(request.TagName, request.SerieName);

            // A null or empty result gives a reply with an empty Values list.
            var result = tagArray == null || tagArray.Length == 0
                ? new GetChartValuesNameReply()
                : new GetChartValuesNameReply { Values = { tagArray } };

            return Task.FromResult(result);
        }

        /// <summary>
        /// Builds one flat list of chart value names from several entries, keeping their order, and
        /// serializes it with protobuf-net into bufferOne, rewound to the start for
        /// ReadChartValuesNameVector. For example, ["1.5", "X"] where X resolves to ["X.a", "X.b"]
        /// gives ["1.5", "X.a", "X.b"]. The reply reports only whether serialization succeeded.
        /// </summary>
        public override Task<InitGetChartValuesNameVectorReply> InitGetChartValuesNameVector(InitGetChartValuesNameVectorRequest request, ServerCallContext context)
        {
            string[] tagNames = request.TagNames.ToArray();
            List<string[]> lstToArray = new List<string[]>();
            string[] finalTagArray = null;
            int lenghtArray = 0;
            bool initialized = false;

            for (int i = 0; i < tagNames.Length; i++)
            {
                string[] getValueTag = null;
                string currentTagName = tagNames[i];
                double chkDouble = 0.0;

                // Entries that parse as a number under the current culture are kept as literal
                // text and are not looked up.
                if (double.TryParse(currentTagName, out chkDouble))
                {
                    getValueTag = new string[] { currentTagName };
                }
                else
                {
                    getValueTag = ResolveTagNames(currentTagName, request.SerieName);

                    if (getValueTag == null)
                    {
                        // A name that cannot be resolved becomes a single "0", so it still takes
                        // one position; an empty resolved array adds nothing.
                        getValueTag = new string[] { "0" };
                    }
                }

                lstToArray.Add(getValueTag);
                lenghtArray += getValueTag.Length;
            }

            // The length is the sum of all part lengths counted above, so the copy loop fills
            // every slot exactly once.
            finalTagArray = new string[lenghtArray];
            int index = 0;

            foreach (string[] finalTagsArrayName in lstToArray)
            {
                foreach (string tagName in finalTagsArrayName)
                {
                    finalTagArray[index] = tagName;
                    index++;
                }
            }

            try
            {
                // Each call assigns a new stream to the shared bufferOne field, so a later Init
                // replaces the buffer that any reader is still using.
                bufferOne = new MemoryStream();
                ProtoBuf.Serializer.Serialize(bufferOne, finalTagArray);
                bufferOne.Seek(0, SeekOrigin.Begin);
                initialized = true;
            }
            catch
            {
                initialized = false;
            }

            return Task.FromResult(new InitGetChartValuesNameVectorReply { HasInitialized = initialized });
        }

        /// <summary>
        /// Returns the next chunk read from the buffer prepared by InitGetChartValuesNameVector; a
        /// null chunk gives a reply without FileBytes, and ByteString.CopyFrom copies the chunk
        /// into the reply.
        /// </summary>
        public override Task<ReadChartValuesNameVectorReply> ReadChartValuesNameVector(ReadChartValuesNameVectorRequest request, ServerCallContext context)
        {
            byte[] file = ReadFramedChunk();

            var result = file == null
                ? new ReadChartValuesNameVectorReply()
                : new ReadChartValuesNameVectorReply { FileBytes = ByteString.CopyFrom(file) };

            return Task.FromResult(result);
        }

        /// <summary>
        /// Releases the stream made by InitGetChartValuesNameVector and clears bytesOne; when no
        /// buffer is open it does nothing and still replies normally.
        /// </summary>
        public override Task<FinalizeGetChartValuesNameVectorReply> FinalizeGetChartValuesNameVector(FinalizeGetChartValuesNameVectorRequest request, ServerCallContext context)
        {
            if (bufferOne != null)
            {
                bufferOne.Flush();
                bufferOne.Close();
                bufferOne.Dispose();
                bufferOne = null;
                bytesOne = null;
            }

            return Task.FromResult(new FinalizeGetChartValuesNameVectorReply());
        }
    }
}
