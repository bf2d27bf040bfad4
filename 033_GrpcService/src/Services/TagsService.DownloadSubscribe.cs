using System.Globalization;
using System.Reflection;
using ConfigSuite.ProjectSettings;
using Kernel.Engine;
using Kernel.Tag;
using GrpcProto.Protos;
using Grpc.Core;
using GrpcService.HelpersGrpc;
using ServiceCommonTypes.Tags;

namespace GrpcService.Services
{
    /// <summary>
    /// Service per gestire la struttura ad albero delle Tag
    /// </summary>
    public partial class TagsService : Tags.TagsBase
    {
        /// <summary>
        /// Restituisce il nome della Tag a partire dal nome della Tag usato nella pagina
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<GetTagNameFromScreenTagNameReply> GetTagNameFromScreenTagName(GetTagNameFromScreenTagNameRequest request, ServerCallContext context)
        {
            string tagName = string.Empty;

            if (!string.IsNullOrEmpty(request.TagName))
            {
                string expr = request.TagName;
                string sExpr = expr;
                object? var = null;
                VectorTagEnumerator vectEnum;

                // The first enumeration only finds the index expressions. The placeholders inside
                // them are resolved into expr, and expr is then parsed again so the lookup uses
                // concrete indexes.
                vectEnum = new VectorTagEnumerator(sExpr, null) { AllowTagInIndex = true };
                if (vectEnum.MoveNext() == true)
                {
                    if (vectEnum.Current.Indexes.Length > 0)
                        ResolveIndexPlaceholders(ref expr, vectEnum.Current.Indexes);
                    if (vectEnum.Current.Member != null && vectEnum.Current.Member.Indexes.Length > 0)
                        ResolveIndexPlaceholders(ref expr, vectEnum.Current.Member.Indexes);
                    vectEnum = new VectorTagEnumerator(expr, null) { AllowTagInIndex = true };
                    if (vectEnum.MoveNext() == true)
                    {
                        using GeneralTagEnumerator globalEnumerator = new GeneralTagEnumerator(expr, null);
                        if (globalEnumerator.MoveNext() == true)
                        {
                            // The tag is looked up only when the general parse of expr reports no
                            // error. Otherwise var stays null and an empty name is returned.
                            if (globalEnumerator.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                            {
                                var = globalEnumerator.FindTag(vectEnum.Current);
                            }
                        }
                    }
                }
                
                if (var is ITag tag)
                {
                    tagName = tag.Name.ValueString;
                }

            }
            // An empty request, a parse failure or an expression that does not resolve to an ITag
            // all produce an empty TagName rather than an error.
            return Task.FromResult(new GetTagNameFromScreenTagNameReply() { TagName = tagName});
        }

        #region ***** InitialiazeDownloadAllTags *****

        /// <summary>
        /// Restituisce ogni volta un valore unico progressivo
        /// </summary>
        /// <returns></returns>
        private static long NextDownloadId()
        {
            // The increment is not atomic, so two concurrent InitializeDownloadAllTags calls could
            // get the same id, and the second Add to pendingDownloads would then throw.
            return downloadIdCounter++;
        }

        /// <summary>
        /// Metodo per eseguire il download di tutte le tags (comprese istanze di tipo 11)
        /// </summary>
        /// <returns></returns>
        private ChangedItemDownload[] CollectChangedTags()
        {
            List<ChangedItemDownload> lListSources = new List<ChangedItemDownload>();

            foreach (TagManager tagManager in TagManager.Managers.Values)
            {
                ChangedItemDownload lSource;
                ChangedItemDownload lSource2;
                string name;
                ChangedItemDownload lSource3;
                ChangedItemDownload lSource4;
                // The SystemTags manager is skipped using a case-insensitive comparison of its
                // name.
                if (tagManager.Name.ToUpper() == "SystemTags".ToUpper())
                    continue;
                foreach (ITag tag in tagManager.FlatTags)
                {
                    // Keeps only the text after the last '/'. With no '/', LastIndexOf returns -1
                    // and nothing is removed, so "A/B/C" becomes "C" and "C" stays "C".
                    name = tag.Name.ValueString.Remove(0, tag.Name.ValueString.LastIndexOf('/') + 1);
                    if (TagManager.IsViewerSystemTag(name))
                        continue;
                    // For each tag the entries are added in the order 4, 0, 3 (numeric tags only),
                    // 9, then 10 (only when not null). The list order therefore depends on this
                    // sequence.
                    lSource = GetChangedItemDownload(tag, 4, name);
                    lListSources.Add(lSource);
                    lSource = null;
                    lSource2 = GetChangedItemDownload(tag, 0, name);
                    lListSources.Add(lSource2);
                    lSource2 = null;
                    lSource3 = null;
                    if (tag is ITagNumeric)
                    {
                        lSource3 = GetChangedItemDownload(tag, 3, name);
                        lListSources.Add(lSource3);
                        lSource3 = null;
                    }
                    lSource4 = GetChangedItemDownload(tag, 9, name);
                    lListSources.Add(lSource4);
                    lSource4 = null;

                    lSource = GetChangedItemDownload(tag, 10, name);
                    if (lSource != null)
                    {
                        lListSources.Add(lSource);
                        lSource = null;
                    }
                }
            }

            // Entries from m_dDynVectors are added after all tag managers, each one as items 0, 4
            // and 10, keyed by the dictionary key rather than a tag name.
            foreach(var info in TagManager.m_dDynVectors)
            {
                ChangedItemDownload type_11, type_11sourceAlarm, type_11countAlarm;

                type_11 = GetChangedItemDownload(info.Value, 0, info.Key);
                lListSources.Add(type_11);
                type_11 = null;

                type_11sourceAlarm = GetChangedItemDownload(info.Value, 4, info.Key);
                lListSources.Add(type_11sourceAlarm);
                type_11sourceAlarm = null;

                type_11countAlarm = GetChangedItemDownload(info.Value, 10, info.Key);
                lListSources.Add(type_11countAlarm);
                type_11countAlarm = null;
            }

            return lListSources.ToArray();
        }

        /// <summary>
        /// Metodo per inizializzare lo scaricamento di tutte le tags del progetto, compsese istanze di tipo 11
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<InitializeDownloadAllTagsReply> InitializeDownloadAllTags(InitializeDownloadAllTagsRequest request, ServerCallContext context)
        {
            long lId = NextDownloadId();
            InitializeDownloadAllTagsReply lReply;
            try
            {
                ChangedItemDownload[] lArraySources = CollectChangedTags();

                MemoryStream lMemoryStreamTags = new MemoryStream();
                // The serialized form is a protobuf-net array of ChangedItemDownload, and the
                // client must deserialize it with the same contract.
                ProtoBuf.Serializer.Serialize<ChangedItemDownload[]>(lMemoryStreamTags, lArraySources);
                lMemoryStreamTags.Seek(0, SeekOrigin.Begin);
                // The stream is rewound before it is stored so that the first ReadDownloadChunk
                // starts from the beginning of the serialized data. It stays in pendingDownloads
                // until FinalizeDownloadAllTags disposes it.
                pendingDownloads.Add(lId, lMemoryStreamTags);

                // The items can be disposed once the stream holds their serialized bytes. If an
                // exception is thrown before this point, the items are not disposed here.
                if (lArraySources != null)
                {
                    // Libero le risorse
                    for (int i = 0; i < lArraySources.Length; i++)
                    {
                        if (lArraySources[i] != null)
                        {
                            lArraySources[i].Dispose();
                            lArraySources[i] = null;
                        }
                    }
                    lArraySources = null;
                }
            }
            catch (Exception)
            {
                // On failure the client receives -1. Any download id it later sends that was never
                // stored makes ConsumeDownloadAllTags return an empty reply.
                lId = -1;
            }

            lReply = new InitializeDownloadAllTagsReply { Id = lId };
            return Task.FromResult(lReply);
        }

        /// <summary>
        /// Metodo per consumare la struttura eseguita dal metodo InitializeDownloadAllTags
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<ConsumeDownloadAllTagsReply> ConsumeDownloadAllTags(ConsumeDownloadAllTagsRequest request, ServerCallContext context)
        {
            byte[]? lBuffer = ReadDownloadChunk(request.Id);
            ConsumeDownloadAllTagsReply lReply = lBuffer != null ? new ConsumeDownloadAllTagsReply() { FileBytes = Google.Protobuf.ByteString.CopyFrom(lBuffer) } : new ConsumeDownloadAllTagsReply();
            return Task.FromResult(lReply);
        }

        /// <summary>
        /// Metodo per leggere a chunk il download di tutte le tags
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private byte[]? ReadDownloadChunk(long id)
        {
            if (!pendingDownloads.ContainsKey(id))
                return null;

            MemoryStream lMemoryStreamTags = pendingDownloads[id];

            // Each chunk holds at most 1,500,000 bytes including a 4-byte prefix, so a 10-byte
            // stream gives a 14-byte buffer and a large stream gives 1,499,996 payload bytes per
            // call.
            long lMaximumPacketLength = Math.Min(1500000, lMemoryStreamTags.Length + 4);
            byte[] lBuffer = new byte[lMaximumPacketLength];

            // Payload starts at offset 4 so the length header can be written in front of it. Each
            // call continues from the stream position left by the previous one, so chunks must be
            // requested in order for a given id.
            int lCountReaded = lMemoryStreamTags.Read(lBuffer, 4, lBuffer.Length - 4);

            // Once the stream is fully read, null is returned and the reply carries no bytes. This
            // is how a client knows the download is complete.
            if (lCountReaded <= 0)
            {
                return null;
            }

            // The byte count is written big-endian in the first four bytes; 300 gives 00 00 01 2C.
            // The last chunk may be shorter than the buffer, so the client must rely on this count
            // and not on the buffer length.
            lBuffer[0] = (byte)((lCountReaded & 0xFF000000) >> 24);
            lBuffer[1] = (byte)((lCountReaded & 0x00FF0000) >> 16);
            lBuffer[2] = (byte)((lCountReaded & 0x0000FF00) >> 8);
            lBuffer[3] = (byte)((lCountReaded & 0x000000FF));
            return lBuffer;
        }

        /// <summary>
        /// metodo per finalizzare lo scarico di tutte le tags
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<FinalizeDownloadAllTagsReply> FinalizeDownloadAllTags(FinalizeDownloadAllTagsRequest request, ServerCallContext context)
        {
            long lId = request.Id;

            if (pendingDownloads.ContainsKey(lId))
            {
                MemoryStream lMemoryStreamTags = pendingDownloads[lId];
                lMemoryStreamTags.Flush();
                // The stream is disposed and its entry removed, so later consume calls with this
                // id return empty replies. An unknown id is ignored.
                lMemoryStreamTags.Close();
                lMemoryStreamTags.Dispose();
                lMemoryStreamTags = null;
                pendingDownloads.Remove(lId);
            }
            return Task.FromResult(new FinalizeDownloadAllTagsReply());
        }
        #endregion

        /// <summary>
        /// Metodo eseguito quando richiesta un'espressione da parte del client con nomi di tags e restituisce l'espressione con i valori
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<ChangeTagsNameToValueReply> ChangeTagsNameToValue(ChangeTagsNameToValueRequest request, ServerCallContext context)
        {
            string lStr = TagManager.ChangeTagsNameToValue(request.Expr);
            return Task.FromResult(new ChangeTagsNameToValueReply() { NewExpr = lStr });
        }



        #region ***** Subscribe *****

        /// <summary>
        /// Rimuove un evento secondo il nome di un TagKey
        /// </summary>
        /// <param name="ev"></param>
        public static void RemoveEventReply(IEvent ev)
        {
            if (countsByKey == null)
                return;
            if (eventsByTagKey == null)
                return;

            lock (eventsByTagKey)
            {
                // The entry is found by reference equality on the event instance, not by key. When
                // nothing matches, FirstOrDefault returns a default pair whose Key is null.
                var lKey = eventsByTagKey.FirstOrDefault(cl => ReferenceEquals(ev, cl.Value));

                if (lKey.Key == null)
                    return;
                if (ev == null)
                    return;
                if (!countsByKey.ContainsKey(ev.Id))
                    return;

                // TagProperty.RemoveEvents raises this once no viewer holds the event, after
                // taking it off its property, so the entry goes whatever its count: a later
                // subscriber then gets a new event instead of one that no longer receives changes.
                countsByKey.Remove(ev.Id);

                if (ev.Info is ITagProperty)
                    ((ITagProperty)ev.Info!).Subscribe(ev, false, false);
                ev.Dispose();
                eventsByTagKey.Remove(lKey.Key);
            }
        }

        /// <summary>
        /// Subscribe delle Tags dal client nel caso in cui vengano effettuate le sottoscrizioni
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<SubscribeReply> Subscribe(SubscribeRequest request, ServerCallContext context)
        {
            ChangedItem[] lItems;
            try
            {
                // Recupero le stringhe ed i bytes trasmessi dal client per le properties delle tags
                string[] lTags = request.Tags.ToArray();
                byte[] lProperties = request.Properties.ToByteArray();

                // Se 0 restituisce un array vuoto
                // Nel caso in cui il numero di tags sia diverso dal numero di properties restituisce un array vuoto
                if (lTags.Length < 1 || lTags.Length != lProperties.Length)
                {
                    lItems = new ChangedItem[0];
                }
                else
                {
                    // Creo un dizionario delle tags con associata la lista delle properties
                    Dictionary<string, List<byte>> lTagsProperties = new Dictionary<string, List<byte>>();

                    // Copio nel dizionario le tags e le properties
                    for (int i = 0; i < lTags.Length; i++)
                    {
                        // Keys are upper-cased, so tags that differ only in case are merged and
                        // their property bytes are collected in one list, duplicates included.
                        if (!lTagsProperties.ContainsKey(lTags[i].ToUpper()))
                        {
                            lTagsProperties.Add(lTags[i].ToUpper(), new List<byte>());
                        }

                        lTagsProperties[lTags[i].ToUpper()].Add(lProperties[i]);
                        lTags[i] = null;
                    }
                    lTags = null;
                    lProperties = null;

                    // Esegue effettivamente la subscribe con il metodo definitivo
                    lItems = BuildChangedItem(lTagsProperties, request.ViewerId);
                }
            }
            catch
            {
                // Any failure yields an empty item list instead of a gRPC error.
                lItems = new ChangedItem[0];
            }
            return Task.FromResult(new SubscribeReply { Items = { ConvertProtobuf.CovertToChangedItemsProto(lItems) } });
        }

        /// <summary>
        /// Subscribe delle Tags dal client nel caso in cui vengano effettuate le sottoscrizioni considerando il tipo 
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<SubscribeWithTypeReply> SubscribeWithType(SubscribeWithTypeRequest request, ServerCallContext context)
        {
            ChangedItemWithTypeServer[]? changedItemWithTypeServer = null;

            string[] lTags = request.Tags.ToArray();
            byte[] lProperties = request.Properties.ToByteArray();
            
            try
            {
                // Se 0 restituisce un array vuoto
                // Nel caso in cui il numero di tags sia diverso dal numero di properties restituisce un array vuoto
                if (lTags.Length < 1 || lTags.Length != lProperties.Length)
                {
                    changedItemWithTypeServer = null;
                }
                else
                {
                    changedItemWithTypeServer = new ChangedItemWithTypeServer[lTags.Length];
                    int icount = 0;
                    foreach (string tagStr in lTags)
                    {
                        changedItemWithTypeServer[icount] = new ChangedItemWithTypeServer();
                        ITag? tag = TagManager.GetRuntimeTagFromTagName(tagStr) as ITag;
                        // Tags that are unknown or dummy still keep their position in the reply,
                        // with an empty Key, so the results stay aligned with the request order.
                        if (tag == null || TagManager.IsDummyTag(tag))
                        {
                            changedItemWithTypeServer[icount].Key = "";
                            icount++;
                            tag = null;
                            continue;
                        }

                        ITagProperty? prop = tag.GetProperty(lProperties[icount]);
                        if (prop == null)
                        {
                            changedItemWithTypeServer[icount].Key = "";
                            icount++;
                            tag = null;
                            prop = null;
                            continue;
                        }


                        TagKey lTagKey = new TagKey(tagStr, prop.Index);
                        IEvent? ev = null;

                        // The lookup-or-create step and the count change must happen under a
                        // single lock. Otherwise two callers could each create an event for the
                        // same TagKey.
                        lock (eventsByTagKey!)
                        {
                            if (!eventsByTagKey.ContainsKey(lTagKey))
                            {
                                // The first subscriber for a TagKey creates the event, subscribes
                                // it to the property and starts its count at 1. Later subscribers
                                // share that event and only increment the count.
                                ev = engine.CreateEvent( EngEventType.Tag, TagEventType.PLC);
                                // Event ids come from an atomic counter and are the keys in
                                // countsByKey, so they must be unique.
                                ev.Id = Interlocked.Increment(ref eventIdSequence);
                                ev.Info = prop;
                                prop.Subscribe(ev, true, false);

                                eventsByTagKey.Add(lTagKey, ev);
                                countsByKey!.Add(ev.Id, 1);
                            }
                            else
                            {
                                ev = eventsByTagKey[lTagKey];
                                countsByKey![ev.Id]++;
                            }
                        }

                        changedItemWithTypeServer[icount].Key = lTagKey.Name;
                        changedItemWithTypeServer[icount].PropertyIndex = lTagKey.PropertyIndex;
                        changedItemWithTypeServer[icount].Type = (int)prop.Type;
                        // EventHashCode carries the shared event id, so every client subscribed to
                        // the same tag and property receives the same value.
                        changedItemWithTypeServer[icount].EventHashCode = ev.Id;

                        if (prop.Type == EnumTagType.DateTime)
                        {
                            // DateTime values are formatted with the project's historics format
                            // and the invariant culture, so the text does not depend on the server
                            // locale.
                            changedItemWithTypeServer[icount].Value = prop.ValueDateTime.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            changedItemWithTypeServer[icount].Value = prop.Value;
                        }
                        prop = null;
                        tag = null;
                        lTagKey = null;
                        ev = null;
                        icount++;
                    }
                }
            }
            catch (Exception) 
            {
            }

            return Task.FromResult(new SubscribeWithTypeReply { Items = { ConvertProtobuf.CovertToChangedItemsWithTypeServer(changedItemWithTypeServer) } });
        }


        /// <summary>
        /// UnSubscribe delle Tags
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<UnsubscribeReply> Unsubscribe(UnsubscribeRequest request, ServerCallContext context)
        {
            TagKey lTagKey = new TagKey(request.PropertyName);

            lock (eventsByTagKey!)
            {
                if (eventsByTagKey.ContainsKey(lTagKey))
                {
                    // Decremento di 1 le references all'evento
                    IEvent ev = eventsByTagKey[lTagKey];
                    // This assumes every key in eventsByTagKey has an entry in countsByKey.
                    // Otherwise the indexer throws.
                    countsByKey![ev.Id]--;

                    // Se l'evento non ha più references allora rimuovo l'evento
                    if (countsByKey![ev.Id] <= 0 && eventsByTagKey.ContainsKey(lTagKey))
                    {
                        IEvent ev2 = eventsByTagKey[lTagKey];
                        if (ev2.Info is ITagProperty)
                            ((ITagProperty)ev2.Info!).Subscribe(ev2, false, false);
                        ev2.Dispose();
                        ev2 = null;
                        eventsByTagKey.Remove(lTagKey);
                    }
                }
            }
            lTagKey = null;
            return Task.FromResult(new UnsubscribeReply());      
        }
        #endregion
    }
}
