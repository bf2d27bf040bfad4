using System.Collections.Generic;
using System.Threading;
using Kernel.Tag;
using ServiceCommonTypes.Tags;

namespace Kernel.Clients
{
    /// <summary>
    /// The members the pieces of TagsClientEngine use and none declares. Most pieces name the
    /// engine's state with scrambled names, TagsClientEngine.cs with plain ones; both name the same
    /// state, so each scrambled name refers to its plain field (a ref property reads and writes that
    /// field), and a value set under one name is read under the other.
    /// </summary>
    public partial class TagsClientEngine
    {
        #region Names of the engine's fields

        // The tags service client, one connection for every piece.
        private ref GrpcProto.Protos.Tags.TagsClient xyGiiVGZNr => ref m_TagsServer;
        private ref GrpcProto.Protos.Tags.TagsClient tagsClient => ref m_TagsServer;
        private ref GrpcProto.Protos.Tags.TagsClient _tagsClient => ref m_TagsServer;
        private ref GrpcProto.Protos.Tags.TagsClient _clientGrpc => ref m_TagsServer;
        private ref GrpcProto.Protos.Tags.TagsClient TagsClient => ref m_TagsServer;
        private ref GrpcProto.Protos.Tags.TagsClient tagsClientEngine => ref m_TagsServer;

        private ref FileServiceClients FQHix630GD => ref m_FileServiceClients;

        // The subscribed tag properties and their events.
        private ref Dictionary<TagKey, IEvent> Js8iLSfcbw => ref m_Subscriptions;
        private ref Dictionary<TagKey, IEvent> subscribedEvents => ref m_Subscriptions;

        // Properties waiting to be subscribed on the server (SubscribeProperty, SendPendingProperties).
        private ref List<object> jUxi8x5dA9 => ref m_PendingItems;
        private ref List<object> subscribedTags => ref m_PendingItems;

        // Events received from the other engines, sent to the server as changed values (SubscribeTags).
        private ref List<IEvent> EaSi53YoXM => ref m_Events;
        private ref List<IEvent> _cachedEvents => ref m_Events;

        private ref TagEventType NAPi2KIqxD => ref m_EventType;

        private ref System.Threading.Timer yx0ij9Qn27 => ref m_Timer;

        // Results of parallel subscription batches, by task id.
        private static ref Dictionary<long, List<ChangedItem>> xmri3j3OsL => ref m_ReceivedPackets;
        private static ref long iyVi9bTQqV => ref m_PacketId;

        // Names of the machine-wide mutexes that keep one download of each kind at a time.
        private string oRbiBS0Kol => m_RetrieveAllTagsName;
        private string ErEivH49I2 => m_RetrieveTagsNameByManagerName;
        private string Ogkir6Yxek => m_RetrieveDynamicTagsNamesName;
        private string csqiXb0Oqu => m_GetChartValuesName;
        private string _globalMutexGetName => m_GetManagersName;
        private string _globalMutexGetUDTsName => m_GetUdtsName;

        // The connection the property downloads read through: Io.Items is null while no tags
        // client exists.
        private TagsClientEngine Io => this;
        private GrpcProto.Protos.Tags.TagsClient Items => m_TagsServer;

        #endregion

        #region Fields no piece declares

        // Held while ViewerTagManager builds a tag property from a value the server sent.
        public readonly object SYNC_ITAGPROPERTY = new object();

        // Shared fallbacks returned when the server is not reached.
        private static readonly string[] fklidxpXA4 = new string[0];
        private static readonly string[] EmptyStrArr = new string[0];
        private static readonly string[] emptyMTVfields = new string[0];
        private static readonly ChangedItemWithTypeServer[] spDiu5kAGI = new ChangedItemWithTypeServer[0];

        // Token sources of the server streams (reload, communication, tag changes), cancelled on close.
        private CancellationTokenSource LlgilDSFdF;
        private CancellationTokenSource vNtiIkP7sK;
        private CancellationTokenSource DfMipBdfwL;
        private CancellationTokenSource cancelToken;
        private ref CancellationTokenSource _cancellationTokenSource => ref DfMipBdfwL;
        private CancellationTokenSource CancelProcessor;

        // Set while the servers are being stopped: the periodic check stops rescheduling itself.
        private bool RYBiHrA4u3;

        // Set while a restart after a failure is under way, so a second failure does not restart again.
        private bool VKWiRTJ6J4;

        // Set while pending properties are being processed; ProcessTasks skips its cycle meanwhile.
        private bool _processPendingProperties;

        // True while the tag-changes stream is open.
        private bool _isOnline;

        // The studio's callback that RegisterReloadTagsClient reloads changed tags through.
        private ITagChangedCallback callback;

        private GrpcProto.Protos.Tags.TagsClient communicationChangeClient => m_TagsServer;

        #endregion

        #region Methods no piece declares

        // The server checks of the pieces, under their several names: a call is skipped while no
        // tags client exists.
        private bool VjPiUeRin0() => IsTagsServerNull;
        private bool IsDisconnected() => IsTagsServerNull;
        private bool ClientUnavailable() => IsTagsServerNull;
        private bool CheckServerAvailability() => IsTagsServerNull;
        private bool IsEnabledLoop() => IsTagsServerNull;
        private bool IsSingleMode() => IsTagsServerNull;
        private bool IsEnabledAndIsServerConnected() => !IsTagsServerNull;
        private bool IsLocalInstance => IsTagsServerNull;
        private bool IsInDesignMode => IsTagsServerNull;

        private void JJslFtP8cj() => ClearSubscriptions();

        private long rOelnPs0oD() => GetNextTaskId();

        private void RJXlMkGgEt(List<object> tags, List<KeyValuePair<string[], byte[]>> subscribedTagKeys) => FillTagKeys(tags, subscribedTagKeys);

        private void fcAlye9CAv(List<ChangedItem> changedItems) => ProcessChangedItems(changedItems);

        // The events ProcessEvents cached are sent to the server as changed values.
        private void ProcessCachedEvents() => SubscribeTags();

        private void StopTagsServer()
        {
            RYBiHrA4u3 = true;
            try
            {
                CloseConnections();
            }
            finally
            {
                RYBiHrA4u3 = false;
            }
        }

        #endregion
    }
}
