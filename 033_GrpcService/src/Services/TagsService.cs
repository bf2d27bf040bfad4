using Grpc.Core;
using GrpcProto.Protos;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using System.Threading;
using ProtoBuf;
using Editors.Controls;
using Kernel.Collections;
using ServiceCommonTypes.Tags;
using Kernel.Helpers;
using Kernel.ProjectInfo;
using ServiceCommonTypes;

namespace GrpcService.Services
{
    /// <summary>
    /// Classe de serviço para reposta às request's realizadas pelo client
    /// </summary>
    public partial class TagsService : Tags.TagsBase
    {
        /// <summary>
        /// Logger
        /// </summary>
        private readonly ILogger<TagsService> logger;

        /// <summary>
        /// Flag que indica se os eventos de tag foram registrados (Eventos do TagsEngine e TagsManager)
        /// </summary>
        private static bool isSetUp = false;

        /// <summary>
        /// Lista de mudanças de estado de tags pendentes, por chave de subscrição do client
        /// </summary>
        private static readonly Dictionary<string, List<StateInfoWithTypeServer>> tagStatesByName = new Dictionary<string, List<StateInfoWithTypeServer>>();

        /// <summary>
        /// Lista das páginas cuja comunicação foi alterada
        /// </summary>
        private static readonly List<string> pendingTmNames = new List<string>();

        /// <summary>
        /// Membros de stream do serviço
        /// </summary>
        private static MemoryStream responseBufferOne = null;
        private static byte[] responseBytesOne = null;

        private bool isClearingVector = false;

        private Thread clearWorkerThread;

        /// <summary>
        /// Member de stream do serviço
        /// </summary>
        private static MemoryStream filterStream = null;
        private static byte[] filterBuffer = null;
        private static Dictionary<long, MemoryStream> openStreams = new Dictionary<long, MemoryStream>();
        private static long lastStreamId = 0;

        /// <summary>
        /// Member de stream do serviço
        /// </summary>
        private static Dictionary<long, MemoryStream> pendingDownloads = new Dictionary<long, MemoryStream>();
        private static long downloadIdCounter = 0;
        private static int lastTagVersion = 0;

        /// <summary>
        /// Member para envio das configurações de eventos do server
        /// </summary>
        private static Dictionary<TagKey, IEvent> eventsByTagKey = new Dictionary<TagKey, IEvent>();

        private static Dictionary<int, int> countsByKey = new Dictionary<int, int>();

        private static int eventIdSequence = -1;

        /// <summary>
        /// TagsEngine
        /// </summary>
        private static TagsEngine engine;

        private static readonly object setUpLock = new object();

        /// <summary>
        /// Member de stream do serviço
        /// </summary>
        private static MemoryStream bufferOne = null;
        private static byte[] bytesOne = null;

        /// <summary>
        /// Member de stream do serviço
        /// </summary>
        private static MemoryStream AllTagsNameStream = null;
        private static byte[] bufferRetrieveFinalData = null;

        /// <summary>
        /// Member de stream do serviço
        /// </summary>
        private static MemoryStream TagsByManagerStream = null;
        private static byte[] TagsByManagerBuffer = null;

        /// <summary>
        /// Member de stream do serviço
        /// </summary>
        private static MemoryStream DynamicTagsNamesStream = null;

        /// <summary>
        /// Member de stream do serviço
        /// </summary>
        private static MemoryStream TagsNameTypeStream = null;
        private static byte[] bufferIsTagConfiguredReply = null;

        /// <summary>
        /// Member de stream do serviço
        /// </summary>
        private static byte[] DynamicTagsNamesBuffer = null;

        /// <summary>
        /// Member de stream do serviço
        /// </summary>
        private static MemoryStream ManagersStream = null;
        private static byte[] ManagersBuffer = null;

        /// <summary>
        /// Member de stream do serviço
        /// </summary>
        private static MemoryStream UdtsStream = null;

        /// <summary>
        /// Classe que implementa a interface para notifificação de subscrições de tags do server
        /// </summary>
        private List<ITagChangedCallback> callbackList = null;

        /// <summary>
        /// Classe que implementa a interface para notifificação de subscrições de tags do server
        /// </summary>
        private static PHIObservableCollection<ITagChangedCallback> callbackCollection = null;

        private static TagsService instance;

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="logger"></param>
        public TagsService(ILogger<TagsService> logger)
        {
            callbackList = new List<ITagChangedCallback>();

            // gRPC services are created per call by default, so this constructor runs for every
            // request, and the first requests come at the same time. Shared state lives in static
            // fields; the lock lets only the first instance create the engine and register on it.
            lock (setUpLock)
            {
                if (engine == null)
                    engine = new TagsEngine();

                // The logger field is always null in a new instance, so this branch runs on every
                // construction. The isSetUp flag is what limits the registration to once.
                if (this.logger == null)
                {
                    this.logger = logger;

                    //Registra os eventos apenas uma vez
                    if (!isSetUp)
                    {
                        // The handlers are bound to the first instance created and keep it
                        // alive. They still serve every later call because they only touch
                        // static lists.
                        engine.RegisterOnReceiveSetEventEvent(new TagsEngine.OnReceiveSetEventHandler(AddStateInfoToAllTags));

                        TagManager.RegisterCommunicationChangedEvent(new TagManager.CommunicationChanged(RecordCommunicationChange));
                        TagManager.RegisterRemoveEventSubscribeEvent(new TagManager.RemoveEventSubscribe(RemoveEventReply));

                        isSetUp = true;
                    }
                }
            }
        }

#if false // repeat of TagsService.TagsChangedStream.cs CheckTagsChangedStream (the client sends Id and reads Info)
        /// <summary>
        /// Check tags changed stream
        /// </summary>
        /// <param name="request"></param>
        /// <param name="responseStream"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task CheckTagsChangedStream(CheckTagsChangedStreamRequest request, IServerStreamWriter<CheckTagsChangedStreamReply> responseStream, ServerCallContext context)
        {
            // The key must exist before the loop starts, because changes are only fanned out to
            // keys already in the dictionary. Anything raised earlier is never delivered to this
            // client. Each open stream needs its own key: a shared list goes to whichever stream
            // drains it first, and the finally block removes the key for all of them.
            lock (tagStatesByName)
            {
                if (!tagStatesByName.ContainsKey(request.TagKey))
                {
                    tagStatesByName[request.TagKey] = new List<StateInfoWithTypeServer>();
                }
            }

            List<StateInfoWithTypeServer> changedList = null;
            try
            {
                while (!context.CancellationToken.IsCancellationRequested)
                {
                    /// Necessário colocar para não estar elevando a cpu na thread. N Retire.
                    await Task.Delay(1);

                    List<StateInfoWithTypeServer> pending = null;

                    try
                    {
                        // Every read or change of tagStatesByName and its lists must hold the lock
                        // on the dictionary itself. AddStateInfoToAllTags and RemoveTagStateInfo
                        // lock the same object.
                        Monitor.Enter(tagStatesByName);

                        changedList = tagStatesByName[request.TagKey];

                        //Verifica se contem eventos
                        if (changedList.Count > 0)
                        {
                            // The pending items are copied and cleared while the lock is held, but
                            // written outside it. This keeps the event handler from waiting on
                            // network writes to a slow client.
                            pending = new List<StateInfoWithTypeServer>(changedList);

                            //Remove as notificações obtidas
                            changedList.Clear();
                        }
                    }
                    finally
                    {
                        Monitor.Exit(tagStatesByName);
                    }

                    if (pending != null)
                    {
                        foreach (StateInfoWithTypeServer info in pending)
                        {
                            await responseStream.WriteAsync(new CheckTagsChangedStreamReply() { ChangedItemWithTypeServerProto = HelpersGrpc.ConvertProtobuf.ConvertToChangedItemWithTypeServerProto(info) });

                            // This entry is a clone owned by this stream's list, so it is released
                            // once it has been sent. If the loop stops first, RemoveTagStateInfo
                            // disposes entries that were never sent.
                            info.Dispose();
                        }
                    }
                }
            }
            finally
            {
                // This runs on cancellation and also when a write throws. It removes the key so
                // the engine event stops cloning states for a client that is gone.
                RemoveTagStateInfo(request.TagKey);
            }
        }
#endif

        /// <summary>
        /// Remove a lista de estados associada à chave informada, liberando os seus itens
        /// </summary>
        /// <param name="tagKey"></param>
        private void RemoveTagStateInfo(string tagKey)
        {
            // A null or empty key returns at once, so nothing is looked up. A null key would make
            // the dictionary throw.
            if (string.IsNullOrEmpty(tagKey))
                return;

            Monitor.Enter(tagStatesByName);

            try
            {
                List<StateInfoWithTypeServer> states = null;

                if (tagStatesByName.TryGetValue(tagKey, out states))
                {
                    // The key is removed while the lock is held, so no new clones can be added
                    // after the existing ones are disposed.
                    tagStatesByName.Remove(tagKey);

                    foreach (StateInfoWithTypeServer info in states)
                    {
                        info.Dispose();
                    }

                    states.Clear();
                }
            }
            finally
            {
                Monitor.Exit(tagStatesByName);
            }
        }

        /// <summary>
        /// Método para processar o evento de mudança no estado de um tag
        /// </summary>
        /// <param name="info"></param>
        private void AddStateInfoToAllTags(StateInfoWithTypeServer info)
        {
            try
            {
                //Lock na lista
                Monitor.Enter(tagStatesByName);

                foreach (KeyValuePair<string, List<StateInfoWithTypeServer>> tags in tagStatesByName)
                {
                    //Adiciona com uma nova referência
                    tags.Value.Add(info.Clone() as StateInfoWithTypeServer);
                }
            }
            finally
            {
                //Unlock na lista
                Monitor.Exit(tagStatesByName);
            }
        }

        /// <summary>
        /// Evento recebido quando o estado de comunicação de qualquer página se alterar
        /// </summary>
        /// <param name="pageName">Nome da página</param>
        private void RecordCommunicationChange(string pageName)
        {
            var list = pendingTmNames;

            bool lockTaken = false;

            try
            {
                // The lock is released only if Enter actually took it, even when Enter throws.
                Monitor.Enter(list, ref lockTaken);

                pendingTmNames.Add(pageName);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(list);
            }
        }

#if false // repeat of TagsService.CommunicationStream.cs CheckCommunicationChangedStream (the client reads TmName)
        /// <summary>
        /// Check comunication changed stream
        /// </summary>
        /// <param name="request"></param>
        /// <param name="responseStream"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task CheckCommunicationChangedStream(CheckCommunicationChangedStreamRequest request, IServerStreamWriter<CheckCommunicationChangedStreamReply> responseStream, ServerCallContext context)
        {
            // All communication streams drain this one static list. With more than one stream
            // open, each page name reaches only the stream that read it first. Names queued while
            // no stream is open go to the next stream that connects.
            List<string> currTagsChanged = pendingTmNames;

            while (!context.CancellationToken.IsCancellationRequested)
            {
                /// Necessário colocar para não estar elevando a cpu na thread. N Retire.
                await Task.Delay(1);
                await Task.Yield();

                List<string> pages = null;

                bool lockAcquired = false;

                try
                {
                    Monitor.Enter(currTagsChanged, ref lockAcquired);

                    if (currTagsChanged.Count > 0)
                    {
                        pages = new List<string>(currTagsChanged);

                        //Remove as notificações obtidas
                        currTagsChanged.Clear();
                    }
                }
                finally
                {
                    if (lockAcquired)
                        Monitor.Exit(currTagsChanged);
                }

                if (pages != null)
                {
                    foreach (string page in pages)
                    {
                        await responseStream.WriteAsync(new CheckCommunicationChangedStreamReply() { PageName = page });
                    }
                }
            }
        }
#endif

        /// <summary>
        /// Always answers true, so the client only learns that the server can be reached.
        /// </summary>
        public override Task<IsConnectedReply> IsConnected(IsConnectedRequest request, ServerCallContext context)
        {
            return Task.FromResult(new IsConnectedReply
            {
                IsConnected = true
            });
        }

        public override Task<GetRedundantStatusReply> GetRedundantStatus(GetRedundantStatusRequest request, ServerCallContext context)
        {
            int returnStatus = 0;
            // Status is 0 when no project setting is loaded or the application is not redundant.
            // Otherwise it is the numeric value of RedundancyHelper.ServerStatus.
            if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting != null &&
                ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting.IsAppRedundant)
            {
                returnStatus = (int)RedundancyHelper.ServerStatus;
            }
            return Task.FromResult(new GetRedundantStatusReply
            {
                Status = returnStatus
            });
        }

        /// <summary>
        /// The reply is always PingOk = true. The ping is only recorded in LicenseInfo.
        /// </summary>
        public override Task<ViewPingReply> ViewPing(ViewPingRequest request, ServerCallContext context)
        {
            // Salva na lista de viewers conectados
            LicenseInfo.UpdateConnectedViewerPing(request.Id, false, request.Ip);

            return Task.FromResult(new ViewPingReply
            {
                PingOk = true
            });
        }

        public override Task<RemoveViewerReply> RemoveViewer(RemoveViewerRequest request, ServerCallContext context)
        {
            // Remove da lista de viewers conectados
            LicenseInfo.RemoveViewer(request.Id);

            return Task.FromResult(new RemoveViewerReply
            {
                RemoveViewerOk = true
            });
        }

        public override Task<CheckNumberOfViewersReply> CheckNumberOfViewers(CheckNumberOfViewersRequest request, ServerCallContext context)
        {
            bool result = LicenseInfo.CheckNumberOfViewers();

            return Task.FromResult(new CheckNumberOfViewersReply
            {
                NumberOfViewersOk = result
            });
        }

        /// <summary>
        /// GetFullTagName method
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<GetFullTagNameReply> GetFullTagName(GetFullTagNameRequest request, ServerCallContext context)
        {
            // Kernel
            string fullName = request.TagName;

            ITypeString tagProperty = TagManager.GetRuntimeTagFromTagName(request.TagName);

            // Dummy tags fall through, so the requested name is returned unchanged.
            if (!TagManager.IsDummyTag(tagProperty))
            {
                // For a vector, the name is taken from its sample element.
                if (tagProperty is AbstractVector)
                    tagProperty = ((AbstractVector)tagProperty).getSample();

                if (tagProperty is TagManager)
                    fullName = ((TagManager)tagProperty).Name;
                else if (tagProperty is ITag)
                {
                    fullName = ((ITag)tagProperty).Name.ValueString;
                }
                // Drops the trailing index that the resolved name has and the request did not.
                // Example: request "Vec" resolves to "Vec[0]", so "Vec" is returned. A request
                // "Vec[0]" is returned as resolved.
                if (fullName.LastIndexOf(']') == (fullName.Length - 1) && request.TagName.LastIndexOf(']') != (request.TagName.Length - 1))
                {
                    fullName = fullName.Substring(0, fullName.LastIndexOf('['));
                }
            }
            return Task.FromResult(new GetFullTagNameReply
            {
                FullName = fullName
            });
        }

        /// <summary>
        /// GetPropertyFromName method
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<GetPropertyFromNameReply> GetPropertyFromName(GetPropertyFromNameRequest request, ServerCallContext context)
        {
            string result = TagManager.GetPropertyFromName(request.TagName) is ITagProperty property && property.Tag is ITypeString owner ? new ServiceCommonTypes.Tags.TagKey(TagManager.GetVectorFullName(owner), property.Index).ToString() : "";

            return Task.FromResult(new GetPropertyFromNameReply
            {
                PropertyName = result
            });
        }

        /// <summary>
        /// GetTagType method
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<GetTagTypeReply> GetTagType(GetTagTypeRequest request, ServerCallContext context)
        {
            string result = TagManager.GetTagType(request.TagName, false);

            return Task.FromResult(new GetTagTypeReply
            {
                TagType = result
            });
        }

        /// <summary>
        /// GetTagSize method
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<GetTagSizeReply> GetTagSize(GetTagSizeRequest request, ServerCallContext context)
        {
            int result = TagManager.GetTagSize(request.TagName, request.Dim);

            return Task.FromResult(new GetTagSizeReply
            {
                TagSize = result
            });
        }

        /// <summary>
        /// GetSizePropertyName method
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<GetSizePropertyNameReply> GetSizePropertyName(GetSizePropertyNameRequest request, ServerCallContext context)
        {
            // Kernel
            string result = string.Empty;

            ITypeString tag = TagManager.GetRuntimeTagFromTagName(request.TagName);

            if (tag != null && tag is DynamicVector)
            {
                // Result format is "<vector full name>;<size index>", for example "Vec;2". It is
                // an empty string when the tag is not a DynamicVector.
                result = TagManager.GetVectorFullName((DynamicVector)tag) + ";" + ((DynamicVector)tag).Size1.Index;
            }

            return Task.FromResult(new GetSizePropertyNameReply
            {
                SizePropName = result
            });
        }

        /// <summary>
        /// GetDynamicSizeProperty method
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<GetDynamicSizePropertyReply> GetDynamicSizeProperty(GetDynamicSizePropertyRequest request, ServerCallContext context)
        {
            // Kernel & Protobuf
            ChangedItemWithTypeServerProto result = new ChangedItemWithTypeServerProto();

            ITypeString tag = TagManager.GetRuntimeTagFromTagName(request.TagName);

            // When the tag is not a DynamicVector, the reply holds an empty proto with default
            // Key, Type and Value.
            if (tag is DynamicVector)
            {
                ITagProperty size = ((DynamicVector)tag).Size1;

                // The key is the requested name in upper case, not the resolved vector name.
                result.Key = request.TagName.ToUpper();
                result.Type = (int)((DynamicVector)tag).Size1.Type;
                result.Value = ((DynamicVector)tag).Size1.ValueString;
            }

            tag = null;

            return Task.FromResult(new GetDynamicSizePropertyReply
            {
                TagSizeProp = result
            });
        }

        /// <summary>
        /// GetTagMembers method
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<GetTagMembersReply> GetTagMembers(GetTagMembersRequest request, ServerCallContext context)
        {
            List<string> result = TagManager.GetTagMembers(request.TagName);

            return Task.FromResult(new GetTagMembersReply
            {
                Members = { result }
            });
        }

        /// <summary>
        /// GetManagerNameFromTagName method
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<GetManagerNameFromTagNameReply> GetManagerNameFromTagName(GetManagerNameFromTagNameRequest request, ServerCallContext context)
        {
            string result = null;

            TagManager tm = TagManager.GetManagerFromTagName(request.TagName);

            if (tm != null)
            {
                result = tm.Name;
            }
            else
            {
                // An empty string is used instead of null because Google.Protobuf string fields
                // throw on null.
                result = "";
            }

            return Task.FromResult(new GetManagerNameFromTagNameReply
            {
                ManagerName = result
            });
        }

        /// <summary>
        /// LoadAllTagsDataWatcher method
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<LoadAllTagsDataWatcherReply> LoadAllTagsDataWatcher(LoadAllTagsDataWatcherRequest request, ServerCallContext context)
        {
            // Kernel & Protobuf
            List<DataWatcherItem> items = TagManager.LoadAllTagsDataWatcher(request.LoadSystemTags, request.LoadAll, request.TagsToImport != null ? request.TagsToImport.ToList() : null);

            List<DataWatcherItemProto> list = HelpersGrpc.ConvertProtobuf.ConvertToListDataWatcherItemProto(items);

            return Task.FromResult(new LoadAllTagsDataWatcherReply
            {
                Items = { list }
            });
        }

        public override Task<InitializeRetrieveFeederItemsReply> InitializeRetrieveFeederItems(InitializeRetrieveFeederItemsRequest request, ServerCallContext context)
        {
            bool hasCopy = true;
            try
            {
                // The feeder download uses one static buffer for all clients. Calls go Initialize,
                // then ReadFeededItems, then Finalize. A second Initialize replaces the buffer of
                // the first.
                responseBufferOne = new MemoryStream();

                ProtoBuf.Serializer.Serialize(responseBufferOne, TagPickerFeeder.Instance.Feeder);
                // Serialization leaves the position at the end, so it is rewound for reading from
                // the start.
                responseBufferOne.Seek(0, SeekOrigin.Begin);
            }
            catch
            {
                // Any serialization error is reported as HasOpened = false instead of failing the
                // call.
                hasCopy = false;
            }

            return Task.FromResult(new InitializeRetrieveFeederItemsReply
            {
                HasOpened = hasCopy
            });
        }

        public override Task<ReadFeededItemsReply> ReadFeededItems(ReadFeededItemsRequest request, ServerCallContext context)
        {
            var bufferFile = ReadFrameBuffer();

            // A null frame gives a reply whose FileBytes stays at the empty default. CopyFrom
            // copies the bytes, so the reply does not depend on the returned array.
            var reply = (bufferFile == null) ? new ReadFeededItemsReply() :
                                                new ReadFeededItemsReply()
                                                {
                                                    FileBytes = Google.Protobuf.ByteString.CopyFrom(bufferFile)
                                                };
            return Task.FromResult(reply);
        }

        public override Task<FinalizeRetrieveFeederItemsReply> FinalizeRetrieveFeederItems(FinalizeRetrieveFeederItemsRequest request, ServerCallContext context)
        {
            // Calling Finalize without a prior Initialize, or twice, does nothing.
            if (responseBufferOne != null)
            {
                responseBufferOne.Flush();
                responseBufferOne.Close();
                responseBufferOne.Dispose();
                responseBufferOne = null;
                responseBytesOne = null;
            }

            return Task.FromResult(new FinalizeRetrieveFeederItemsReply { });
        }
    }
}
