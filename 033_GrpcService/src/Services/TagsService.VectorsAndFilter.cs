/*
 * Serves the gRPC tag operations: it clears dynamic vectors, adds and removes tags and vector
 * elements, streams tag filter results and reads or changes tag properties. Clearing runs on a
 * worker thread, and clients poll isClearingVector through IsClearDynamicVectorFinalized to learn
 * when it is done. Filtering is a three-call protocol that shares filterStream and filterBuffer:
 * InitializeFilter serializes the matching tag names, ReadFilter is called repeatedly to fetch
 * length-prefixed chunks until it returns nothing, and FinalizeFilter releases both. Most mutating
 * calls queue the affected name with TagManager.AddPendingReloadChangedTags.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Google.Protobuf;
using Grpc.Core;
using GrpcProto.Protos;
using GrpcService.HelpersGrpc;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using ZentaDex.Libs;
using ProtoBuf;
using ServiceCommonTypes.Tags;
using System.Globalization;
using static ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using RuntimeSource = Kernel.Messages.RuntimeSource;

namespace GrpcService.Services;

public partial class TagsService : Tags.TagsBase
{
    public override Task<ClearDynamicVectorReply> ClearDynamicVector(ClearDynamicVectorRequest request, ServerCallContext context)
    {
        // The name is checked in upper case against m_dDynVectors, so a name whose upper-case form
        // is not a key is only logged as an error and nothing is cleared.
        if (TagManager.m_dDynVectors.ContainsKey(request.VectorName.ToUpper()))
        {
            // The flag is raised before the thread starts, so a client that polls
            // IsClearDynamicVectorFinalized right after this reply sees false rather than a
            // premature true.
            isClearingVector = true;
            SendActionInfoToClients(new string[] { request.VectorName }, ServiceCommonTypes.Tags.ActionType.Clear);
            clearWorkerThread = new Thread(RunClearDynamicVector);
            // RunClearDynamicVector unpacks this array by position, so the order name,
            // IsRemovingTun, CanPauseUnpause must stay the same in both places.
            clearWorkerThread.Start(new object[] { request.VectorName, request.IsRemovingTun, request.CanPauseUnpause });

        }
        else
        {
            string strMessage = string.Format(StringTable.TagsService_TagIsNotDynamicVector, request.VectorName);
            RuntimeLogger.Log(Error, RuntimeSource.Tags, strMessage);
        }
        // The reply is sent while clearing may still be running; completion is learned only by
        // polling.
        return Task.FromResult(new ClearDynamicVectorReply());
    }

    private void RunClearDynamicVector(object o)
    {
        string vectorName = (string)((object[])o)[0];
        bool isRemovingTun = (bool)((object[])o)[1];
        bool bCanPauseUnpause = (bool)((object[])o)[2];
        // Runs on the worker thread; the final true argument is passed unchanged to
        // TagManager.ClearDynamicVector.
        TagManager.ClearDynamicVector(vectorName, isRemovingTun, bCanPauseUnpause, true);
        TagManager.AddPendingReloadChangedTags(vectorName);
        // The flag drops only after both the clear and the reload queuing have returned.
        isClearingVector = false;

    }
    public override Task<IsClearDynamicVectorFinalizedReply> IsClearDynamicVectorFinalized(IsClearDynamicVectorFinalizedRequest request, 
        ServerCallContext context)
    {
        // IsFinalized is the inverse of the shared flag, so it is true both after a clear ends and
        // when no clear was ever started.
        return Task.FromResult(new IsClearDynamicVectorFinalizedReply() { IsFinalized = !isClearingVector });
    }
    public override Task<AddTagReply> AddTag(AddTagRequest request, ServerCallContext context)
    {
        TagManager.AddTag(request.TagName, request.Type, request.File);
        // The reload is queued only when request.File does not exist on disk.
        if (!File.Exists(request.File))
        {
            TagManager.AddPendingReloadChangedTags(request.TagName);
        }
        return Task.FromResult(new AddTagReply());
    }
    public override Task<AddTagToDynamicVectorReply> AddTagToDynamicVector(AddTagToDynamicVectorRequest request, ServerCallContext context)
    {
        // The returned Index is -2 when the license refuses another tag, -1 when the name is not a
        // dynamic vector, otherwise the value from TagManager.AddTagToDynamicVector.
        int iIndex = -1;
        // The vector's current sample length is what the license check counts against.
        int iNumberOfTags = TagManager.GetDynamicTagSampleLength(request.VectorName);
        if (!ProjectInfo.LicenseInfo.CanCreateNewTagRT(iNumberOfTags))
        {
            RuntimeLogger.Log(Error, RuntimeSource.NumberOfTags, StringTable.RuntimeNumberOfTags_CantCreateMoreTags);
            iIndex = -2;
        }
        else
        {
            try
            {
                Dictionary<string, object> properties = ConvertProtobuf.ConvertToDicStringObject(request.Properties);
                int index = -1;
                if (TagManager.m_dDynVectors.ContainsKey(request.VectorName.ToUpper()))
                {
                    index = TagManager.AddTagToDynamicVector(request.VectorName, properties, false, false, request.CanPauseUnpause, request.CanSaveManager, true);
                }
                else if (request.VectorName.Contains('['))//test if it could be "tag"[x]
                {
                    ITypeString tag = TagManager.GetRuntimeTagFromTagName(request.VectorName);
                    if (tag is DynamicVector)
                    {
                        index = TagManager.AddTagToDynamicVector(request.VectorName, properties, false, false, request.CanPauseUnpause, request.CanSaveManager, true);
                    }
                    else
                    {
                        string strMessage = string.Format(StringTable.TagsService_TagIsNotDynamicVector, request.VectorName);
                        RuntimeLogger.Log(Error, RuntimeSource.Tags, strMessage);
                    }
                }
                else//not a dynamic vector
                {
                    string strMessage = string.Format(StringTable.TagsService_TagIsNotDynamicVector, request.VectorName);
                    RuntimeLogger.Log(Error, RuntimeSource.Tags, strMessage);
                }

                // index stays -1 on either rejection branch.
                iIndex = index;
            }
            finally
            {
                // If anything above throws, iIndex is still -1, so no reload is queued and the
                // exception leaves the method.
                if (iIndex >= 0)
                {
                    TagManager.AddPendingReloadChangedTags(request.VectorName);
                }
            }
        }
        return Task.FromResult(new AddTagToDynamicVectorReply() { Index = iIndex });
    }
    public override Task<RemoveTagReply> RemoveTag(RemoveTagRequest request, ServerCallContext context)
    {
        // Clients are told and the reload is queued before the tag is actually removed.
        SendActionInfoToClients(new string[] { request.TagName }, ServiceCommonTypes.Tags.ActionType.Remove);
        TagManager.AddPendingReloadChangedTags(request.TagName);
        TagManager.RemoveTag(request.TagName, request.File);
        return Task.FromResult(new RemoveTagReply());
    }

    public override Task<RemoveTagFromDynamicVectorReply> RemoveTagFromDynamicVector(RemoveTagFromDynamicVectorRequest request, ServerCallContext context)
    {
        // Unlike AddTagToDynamicVector, the reload here is queued without checking the outcome of
        // the removal.
        TagManager.RemoveTagFromDynamicVector(request.VectorName, request.Index, request.IsRemovingTun, request.CanPauseUnpause, true, true);

        TagManager.AddPendingReloadChangedTags(request.VectorName);
        return Task.FromResult(new RemoveTagFromDynamicVectorReply());
    }

    public override Task<InitializeFilterReply> InitializeFilter(InitializeFilterRequest request, ServerCallContext context)
    {
        bool bHasInitialized = false;
        try
        {
            var filter = request.Filters;
            ServiceCommonTypes.Tags.TagsFilter filterToSend = ConvertProtobuf.ConvertToTagFilterProto(filter);

            if (filterToSend != null)
            {
                // Each initialization creates a fresh stream, which later ReadFilter calls read
                // from.
                filterStream = new System.IO.MemoryStream();
                List<string> lstOriginalTags = SVTags.Filter(request.DocName, filterToSend.Filters, request.Satisfies, request.ExcludeMembers);
                // The name list is written with protobuf-net into memory, so the whole result sits
                // in memory until FinalizeFilter.
                Serializer.Serialize(filterStream, lstOriginalTags);
                // Rewinding is required; without it the first ReadFilter would start at the end
                // and return nothing.
                filterStream.Seek(0, System.IO.SeekOrigin.Begin);

                bHasInitialized = true;
            }
        }
        catch { } //when error, hasInitialize is false
        return Task.FromResult(new InitializeFilterReply() { HasInitialized = bHasInitialized });

    }

    public override Task<ReadFilterReply> ReadFilter(ReadFilterRequest request, ServerCallContext context)
    {
        byte[] arBytes = ReadFilter();
        ReadFilterReply reply = new ReadFilterReply();
        // A null chunk, because no filter is open or the stream is exhausted, becomes a reply with
        // empty FileBytes, which marks the end for the client.
        if (arBytes != null)
            reply = new ReadFilterReply() { FileBytes = ByteString.CopyFrom(arBytes) };
        return Task.FromResult(reply);

    }
    public override Task<FinalizeFilterReply> FinalizeFilter(FinalizeFilterRequest request, ServerCallContext context)
    {
        // Does nothing when no filter is open; otherwise the stream and chunk buffer are released
        // so the next InitializeFilter starts clean.
        if (filterStream != null)
        {
            filterStream.Flush();
            filterStream.Close();
            filterStream.Dispose();
            filterStream = null;
            filterBuffer = null;
        }
        return Task.FromResult(new FinalizeFilterReply());

    }
    /// <summary>
    /// Each chunk is the whole 16384-byte buffer: two big-endian length bytes, then up to 16382
    /// payload bytes. Example: 300 bytes read gives 0x01 and 0x2C in the first two bytes. Bytes
    /// after the payload may be left over from an earlier chunk, so the receiver must trust only
    /// the prefix.
    /// </summary>
    public byte[] ReadFilter()
    {
        if (filterStream == null)
            return null;
        if (filterBuffer == null)
            filterBuffer = new byte[16384];

        int read = filterStream.Read(filterBuffer, 2, filterBuffer.Length - 2);
        if (read <= 0)
            return null;

        filterBuffer[0] = (byte)((read & 0xFF00) >> 8);
        filterBuffer[1] = (byte)((read & 0x00FF));
        return filterBuffer;
    }

    public override Task<GetPropertyFromTagReply> GetPropertyFromTag(GetPropertyFromTagRequest request, ServerCallContext context)
    {
        ChangedItemWithTypeServer item = GetPropertyFromTag(request.TagName, (byte)request.Property);
        return Task.FromResult(new GetPropertyFromTagReply() { Item = ConvertProtobuf.CovertToChangedItemWithTypeServer(item) });
    }

    public ChangedItemWithTypeServer GetPropertyFromTag(string tagName, byte property)
    {
        ITypeString tag = null;
        ChangedItemWithTypeServer chgItem = new ChangedItemWithTypeServer();
        // For an empty name the item returned carries an empty Key, the not-found signal used
        // throughout.
        if (!string.IsNullOrEmpty(tagName) && property >= 0)
        {
            tag = TagManager.GetRuntimeTagFromTagName(tagName);
            return GetChangedItemWithType(tag, property, tagName);
        }
        else
        {
            chgItem.Key = "";
            return chgItem;
        }

    }
    /// <summary>
    /// Flattens the typed item into a download item, turning a null Value into an empty string.
    /// </summary>
    private ChangedItemDownload GetChangedItemDownload(ITypeString tag, int index, string key)
    {
        ChangedItemWithTypeServer change = GetChangedItemWithType(tag, index, key);

        ChangedItemDownload item = new ChangedItemDownload();
        item.Key = change.Key;
        item.Type = change.Type;
        item.PropertyIndex = change.PropertyIndex;
        item.Value = change.Value != null ? change.Value.ToString() : string.Empty;

        return item;
    }

    //get property from tag
    private ChangedItemWithTypeServer GetChangedItemWithType(ITypeString tag, int i, string key)
    {
        // Null or dummy tags give no property. An ITag resolves any index, while other tag types
        // accept only index 0, which maps to their Size1 property; DynamicVector is matched before
        // Vector1Dim and read through a Vector1Dim cast.
        ChangedItemWithTypeServer item = new ChangedItemWithTypeServer();
        ITagProperty property;

        if (tag == null || Kernel.Tag.TagManager.IsDummyTag(tag))
        {
            property = null;
        }
        else if (tag is ITag nTag)
        {
            property = nTag.GetProperty(i);
        }
        else if (i != 0)
        {
            property = null;
        }
        else if (tag is DynamicVector vD)//dynamic vector
        {
            property = ((Vector1Dim)vD).Size1;
        }
        else if (tag is Vector1Dim v1)//vector
        {
            property = v1.Size1;
        }
        else if (tag is Vector2Dim v2)
        {
            property = v2.Size1;
        }
        else if (tag is Kernel.Tag.Vector3Dim v3)
        {
            property = v3.Size1;
        }
        else
        {
            property = null;
        }


        // Timestamps are formatted with the invariant culture and DateTimeFormatWithSeparator;
        // other values keep their raw object, and the key is upper-cased.
        if (property != null)
        {
            item.Key = key.ToUpper();
            item.PropertyIndex = property.Index;
            if (property.Type == EnumTagType.TIMESTAMP)
            {
                item.Value = property.ValueDateTime.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator, CultureInfo.InvariantCulture);
            }
            else
            {
                item.Value = property.Value;
            }
            item.Type = (int)property.Type;
        }
        else
        {
            // Callers detect failure by the empty key; Type -1 is not a valid EnumTagType cast.
            item.Key = "";//return empty key
            item.Value = null;
            item.Type = -1;
        }
        return item;
    }

    public override Task<GetPropertiesFromTagsReply> GetPropertiesFromTags(GetPropertiesFromTagsRequest request, ServerCallContext context)
    {
        // One proto item is produced per built item, in the same order.
        ChangedItemWithTypeServer[] items = BuildChangedItems(request.TagNames.ToArray());

        ChangedItemWithTypeServerProto[] itemsToReturn = new ChangedItemWithTypeServerProto[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            itemsToReturn[i] = ConvertProtobuf.CovertToChangedItemWithTypeServer(items[i]);
        }

        return Task.FromResult(new GetPropertiesFromTagsReply() { Items = { itemsToReturn } });

    }

    public override Task<GetPropertiesFromTagReply> GetPropertiesFromTag(GetPropertiesFromTagRequest request, ServerCallContext context)
    {
        // Each byte of Properties is one property index to read from the same tag.
        byte[] properties = request.Properties.ToByteArray();
        string tagName = request.TagName;

        ChangedItemWithTypeServerProto[] items = new ChangedItemWithTypeServerProto[0];

        if (!string.IsNullOrEmpty(tagName) && properties != null && properties.Length > 0)
        {
            items = new ChangedItemWithTypeServerProto[properties.Length];
            // The tag is resolved once and cast to ITag, so vector tags yield null here and every
            // entry gets an empty key.
            ITag tag = TagManager.GetRuntimeTagFromTagName(tagName) as ITag;
            for (int i = 0; i < properties.Length; i++)
            {
                items[i] = new ChangedItemWithTypeServerProto();
                if (properties[i] < 0)
                {
                    items[i].Key = "";//return empty key
                }
                else
                {
                    if (tagName.Contains('/'))
                    {
                        // "Doc/Tag1" becomes "Tag1"; only the second segment is kept, so "a/b/c"
                        // becomes "b". This key is not upper-cased, unlike GetChangedItemWithType.
                        tagName = tagName.Split('/')[1];
                    }

                    if (tag == null || TagManager.IsDummyTag(tag))
                    {
                        items[i].Key = "";//return empty key
                    }
                    else
                    {
                        ITagProperty tagProperty = tag.GetProperty(properties[i]);
                        if (tagProperty == null)
                        {
                            items[i].Key = "";//return empty key
                        }
                        else
                        {
                            items[i].Key = tagName;
                            items[i].PropertyIndex = tagProperty.Index;
                            if (tagProperty.Type == EnumTagType.TIMESTAMP)
                                items[i].Value = tagProperty.ValueDateTime.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture);
                            else
                                items[i].Value = Convert.ToString(tagProperty.Value);
                            items[i].Type = (int)tagProperty.Type;

                        }
                    }
                }
            }
        }
        // The list is empty when the name is empty or no property bytes were sent.
        return Task.FromResult(new GetPropertiesFromTagReply() { Items = { items } });

    }
    public override Task<ChangeTagPropertyReply> ChangeTagProperty(ChangeTagPropertyRequest request, ServerCallContext context)
    {
        try
        {
            // Any exception is swallowed, so the reply is identical whether or not the change
            // succeeded.
            TagManager.ChangeTagProperty(request.PropertyName, request.Value);
        }
        catch { }
        return Task.FromResult(new ChangeTagPropertyReply());
    }

}
