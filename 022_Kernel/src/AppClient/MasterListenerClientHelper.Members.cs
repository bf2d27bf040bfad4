using System.Threading;
using Grpc.Core;
using GrpcProto.Protos;

namespace Kernel.AppClient
{
    /// <summary>
    /// The members the pieces of MasterListenerClientHelper use and none declares. The pieces name
    /// the master listener client and the three redundancy download events under several names; each
    /// name refers to the one field (a ref property reads and writes it), so a handler registered
    /// under one name is raised under the others.
    /// </summary>
    public partial class MasterListenerClientHelper
    {
        // The master listener client (Client creates it, a failed call clears it).
        private ref MasterListener.MasterListenerClient _client => ref _masterClient;

        // History items downloaded from the partner server.
        private static OnProcessHistItemRedundancyHandler _onProcessHistItemRedundancyEvent;
        private static ref OnProcessHistItemRedundancyHandler ProcessHistItemRedundancy => ref _onProcessHistItemRedundancyEvent;

        // Alarm items downloaded from the partner server.
        private static OnProcessAlarmItemRedundancyHandler _onProcessAlarmItemRedundancyEvent;
        private static ref OnProcessAlarmItemRedundancyHandler AlarmFilesDownloadCompleted => ref _onProcessAlarmItemRedundancyEvent;

        // Event items downloaded from the partner server.
        private static OnProcessEventItemRedundancyHandler _onProcessEventItemRedundancyEvent;
        private static ref OnProcessEventItemRedundancyHandler EventFilesDownloadCompleted => ref _onProcessEventItemRedundancyEvent;

        // The alarm and event file downloads under way (DownLoadAlarmFiles, DownLoadEventFiles).
        private AsyncServerStreamingCall<DownloadAlarmFilesReply> _callDownLoadAlarmFiles;
        private AsyncServerStreamingCall<DownloadEventFilesReply> _callDownLoadEventFiles;
    }
}
