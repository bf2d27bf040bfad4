using System.Collections.Generic;
using System.Threading;
using Kernel.Tag;
using ServiceCommonTypes.Tags;

namespace Kernel.Clients
{
    /// <summary>
    /// The members the pieces of TagsClientEngine use and none declares. Some pieces name the
    /// engine's state with other names than TagsClientEngine.cs; both name the same state, so each
    /// other name refers to its plain field (a ref property reads and writes that field), and a
    /// value set under one name is read under the other.
    /// </summary>
    public partial class TagsClientEngine
    {
        #region Names of the engine's fields

        // The tags service client, one connection for every piece.
        private ref GrpcProto.Protos.Tags.TagsClient tagsClient => ref m_TagsServer;
        private ref GrpcProto.Protos.Tags.TagsClient _tagsClient => ref m_TagsServer;
        private ref GrpcProto.Protos.Tags.TagsClient _clientGrpc => ref m_TagsServer;
        private ref GrpcProto.Protos.Tags.TagsClient TagsClient => ref m_TagsServer;
        private ref GrpcProto.Protos.Tags.TagsClient tagsClientEngine => ref m_TagsServer;

        // The subscribed tag properties and their events.
        private ref Dictionary<TagKey, IEvent> subscribedEvents => ref m_Subscriptions;

        // Properties waiting to be subscribed on the server (SubscribeProperty, SendPendingProperties).
        private ref List<object> subscribedTags => ref m_PendingItems;

        // Events received from the other engines, sent to the server as changed values (SubscribeTags).
        private ref List<IEvent> _cachedEvents => ref m_Events;

        // Names of the machine-wide mutexes that keep one download of each kind at a time.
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
        private static readonly string[] emptyDynamicTagsNames = new string[0];
        private static readonly string[] EmptyStrArr = new string[0];
        private static readonly string[] emptyMTVfields = new string[0];
        private static readonly ChangedItemWithTypeServer[] emptyChangedItems = new ChangedItemWithTypeServer[0];

        // Token sources of the server streams (reload, communication, tag changes), cancelled on close.
        private CancellationTokenSource reloadTokenSource;
        private CancellationTokenSource reloadClientTokenSource;
        private CancellationTokenSource tagsChangedTokenSource;
        private CancellationTokenSource cancelToken;
        private ref CancellationTokenSource _cancellationTokenSource => ref tagsChangedTokenSource;
        private CancellationTokenSource CancelProcessor;

        // Set while the servers are being stopped: the periodic check stops rescheduling itself.
        private bool _stoppingServers;

        // Set while a reload or a restart after a failure is under way, so a second failure does not restart again.
        private bool _restartingServers;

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
        private bool IsDisconnected() => IsTagsServerNull;
        private bool ClientUnavailable() => IsTagsServerNull;
        private bool CheckServerAvailability() => IsTagsServerNull;
        private bool IsEnabledLoop() => IsTagsServerNull;
        private bool IsSingleMode() => IsTagsServerNull;
        private bool IsEnabledAndIsServerConnected() => !IsTagsServerNull;
        private bool IsLocalInstance => IsTagsServerNull;
        private bool IsInDesignMode => IsTagsServerNull;

        // The events ProcessEvents cached are sent to the server as changed values.
        private void ProcessCachedEvents() => SubscribeTags();

        private void StopTagsServer()
        {
            _stoppingServers = true;
            try
            {
                CloseConnections();
            }
            finally
            {
                _stoppingServers = false;
            }
        }

        #endregion
    }
}
