/*
 * Streams history, alarm and event records from a gRPC master-listener service and hands each
 * received batch to subscribers through delegate events, and uploads alarm and event history
 * files. Each call first checks _client, and a null _client makes it return at once. Any exception
 * from a call, its stream or a subscriber sets _client to null, so later calls do nothing while it
 * stays null. Subscribers join through the Register methods, which drop an earlier copy of the
 * same handler before adding it. The alarm and event events are static, and each download method
 * is async void and fires its event once per streamed response message.
 */
using GrpcProto.Protos;
using Grpc.Core;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using Kernel.Alarm;
using Kernel.Helpers;
using Kernel.History;

namespace Kernel.AppClient
{
    public partial class MasterListenerClientHelper
    {

        // Process Hist Item Redundancy
        public delegate void OnProcessHistItemRedundancyHandler(Dictionary<string, HistoryItem[]> histItemRedundancy);

        /// <summary>
        /// Removing before adding keeps one copy per handler. A first call with h finds the backing
        /// field null and just adds h. A second call with h finds h in the invocation list and
        /// removes it, leaving null, then adds it again, so h still runs once per batch.
        /// </summary>
        public void RegisterOnProcessHistItemRedundancyEvent(OnProcessHistItemRedundancyHandler handler)
        {
            if (_onProcessHistItemRedundancyEvent != null)
                UnregisterOnProcessHistItemRedundancyEvent(handler);

            OnProcessHistItemRedundancyEvent += handler;
        }

        public void UnregisterOnProcessHistItemRedundancyEvent(OnProcessHistItemRedundancyHandler handler)
        {
            if (_onProcessHistItemRedundancyEvent != null)
            {
                var invocationList = _onProcessHistItemRedundancyEvent.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    // Entries are matched on Method only, but the -= below goes through
                    // Delegate.Remove, which removes handler only where target and method both
                    // match. An entry from another object with the same method passes this test
                    // yet leaves the list unchanged.
                    if (invocationList[i].Method == handler.Method)
                    {
                        OnProcessHistItemRedundancyEvent -= handler;
                    }                    
                }
            }
        }

        /// <summary>
        /// async void: the caller cannot await completion or observe exceptions. A failure in the
        /// stream or in a handler is caught here and clears _client, like the other calls.
        /// </summary>
        public async void DownloadParcialHistoryFiles(List<string> tagNames, DateTime startDate, DateTime endDate)
        {
            if (_client is null)
                return;

            try
            {
            // The DateTime values are sent as Windows file times, counted in 100-nanosecond ticks,
            // and a Local time is converted to UTC first. A date before the file-time epoch makes
            // ToFileTimeUtc throw; that happens inside the try, so it clears _client.
            using (var call = Client.DownloadParcialHistoryFiles(new DownloadParcialHistoryFilesRequest()
            {
                TagNames = { tagNames },
                TimeStart = startDate.ToFileTimeUtc(),
                TimeEnd = endDate.ToFileTimeUtc(),
            }))
            {
                // MoveNext awaits the next server message and returns false when the server ends
                // the stream. The event fires once per message, so one call can deliver several
                // batches.
                while (await call.ResponseStream.MoveNext())
                {
                    var serverResponse = call.ResponseStream.Current;

                    // Each message's Items becomes a dictionary of HistoryItem arrays, the
                    // argument type of the handler delegate.
                    var iteration = ProtobufConverter.ConvertToDicHistoryItems(serverResponse.Items);
                    _onProcessHistItemRedundancyEvent?.Invoke(iteration);
                }
            }
            }
            catch
            {
                // Nothing is rethrown or returned, so the only visible trace of a failure is that
                // later calls here return early.
                _client = null;
            }
        }

        /// <summary>
        /// Asks for each named file from a given position and streams the results to the same
        /// history event as the partial download, with the same failure handling.
        /// </summary>
        public async void DownloadHistoryFiles(Dictionary<string, long> dic)
        {
            if (_client is null)
                return;

            DownloadHistoryFilesRequest request = new();
            
            // Each dictionary entry becomes one file request: an entry ("A", 500) is sent as Name
            // "A", From 500. An empty dictionary sends a request with no files.
            foreach (var (key, value) in dic)
            {
                request.Files.Add(new DownloadFileFromTimeRequest() { Name = key, From = value });
            }

            try
            {
            using (var call = Client.DownloadHistoryFiles(request))
            {
                while (await call.ResponseStream.MoveNext())
                {
                    var serverResponse = call.ResponseStream.Current;

                    var iteration = ProtobufConverter.ConvertToDicHistoryItems(serverResponse.Items);
                    _onProcessHistItemRedundancyEvent?.Invoke(iteration);
                }
            }
            }
            catch
            {
                _client = null;
            }
        }

        /// <summary>
        /// Only drops the reference. Afterwards every method here returns early, and the uploads
        /// return false.
        /// </summary>
        public void Close()
        {
            if (_client is null)
                return;

            _client = null;
        }

        public void SetLoggerPath(string loggerPath)
        {
            if (_client == null)
                return;

            try
            {
                // This call goes through _client rather than Client, and its reply is not read.
                // Only a thrown exception has an effect, and it clears _client.
                _client.SetLoggerPath(new SetLoggerPathRequest()
                {
                    LoggerPath = loggerPath,
                });
            }
            catch
            {
                _client = null;
            }
        }

        // Process Alarm Item Redundancy
        public delegate void OnProcessAlarmItemRedundancyHandler(Dictionary<string, AlarmEngItem[]> iteration);

        /// <summary>
        /// Static, so every instance shares one subscriber list. The accessors update it without a
        /// lock: each pass reads the current delegate and builds the new one. CompareExchange then
        /// stores it only if the field still holds what was read. If another thread changed it
        /// meanwhile, the loop retries with the newer value, so no concurrent subscription is lost.
        /// </summary>
        public static event OnProcessAlarmItemRedundancyHandler OnProcessAlarmItemRedundancyEvent
        {
            add
            {
                OnProcessAlarmItemRedundancyHandler current = _onProcessAlarmItemRedundancyEvent;
                OnProcessAlarmItemRedundancyHandler previous;
                do
                {
                    previous = current;
                    var combined = (OnProcessAlarmItemRedundancyHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref _onProcessAlarmItemRedundancyEvent, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                OnProcessAlarmItemRedundancyHandler current = _onProcessAlarmItemRedundancyEvent;
                OnProcessAlarmItemRedundancyHandler previous;
                do
                {
                    previous = current;
                    var reduced = (OnProcessAlarmItemRedundancyHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref _onProcessAlarmItemRedundancyEvent, reduced, previous);
                }
                while (current != previous);
            }
        }

        /// <summary>
        /// Same remove-then-add as the history registration, so a handler registered twice still
        /// runs once per batch. Because the event is static, this applies across all instances.
        /// </summary>
        public void RegisterOnProcessAlarmItemRedundancyEvent(OnProcessAlarmItemRedundancyHandler handler)
        {
            if (_onProcessAlarmItemRedundancyEvent != null)
                UnregisterOnProcessAlarmItemRedundancyEvent(handler);

            OnProcessAlarmItemRedundancyEvent += handler;
        }

        public void UnregisterOnProcessAlarmItemRedundancyEvent(OnProcessAlarmItemRedundancyHandler handler)
        {
            if (_onProcessAlarmItemRedundancyEvent != null)
            {
                var invocationList = _onProcessAlarmItemRedundancyEvent.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    if (invocationList[i].Method == handler.Method)
                    {
                        OnProcessAlarmItemRedundancyEvent -= handler;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the server replies with HasUploaded set. No client, null content
        /// or any exception gives false, and an exception also clears _client.
        /// </summary>
        public bool UploadAlarmHistoryFile(string projectName, string fileName, byte[] fileContent)
        {
            if (_client == null)
                return false;

            try
            {
                if (fileContent != null)
                {
                    // ByteString.CopyFrom copies the array, so later changes to fileContent do not
                    // alter the sent message.
                    var reply = Client.UploadAlarmHistoryFile(new UploadAlarmHistoryFileRequest()
                    {
                        ProjectName = projectName,
                        FileName = fileName,
                        FileContent = Google.Protobuf.ByteString.CopyFrom(fileContent)
                    });

                    return reply.HasUploaded;
                }
                return false;
            }
            catch
            {
                // A failure marks the client unusable, then falls through to the final return
                // false.
                _client = null;
            }
            return false;
        }

        /// <summary>
        /// Same stream pattern as DownloadHistoryFiles, but each item goes to the
        /// static alarm event, so every instance's subscribers share it.
        /// </summary>
        public async void DownloadAlarmFiles(Dictionary<string, long> dic)
        {
            if (_client is null)
                return;

            // The served stream rpc, in the form of DownLoadAlarmFiles (MasterListenerClientHelper.AlarmEventStreams.cs): the names with the ticks held.
            try
            {
            // Initializing the map field this way adds every entry of dic to AlarmFilesNames.
            using (var call = Client.DownloadAlarmFilesStream(new DownloadAlarmFilesRequest { AlarmFilesNames = { dic } }))
            {
                while (await call.ResponseStream.MoveNext())
                {
                    var serverResponse = call.ResponseStream.Current;

                    // Each message becomes a dictionary of AlarmEngItem arrays, the handler's
                    // argument type.
                    var iteration = ProtobufConverter.ConvertToDicAlarmItems(serverResponse.Items);

                    // The ?. operator reads the backing field once, so a handler removed on
                    // another thread between the check and the call cannot cause a null
                    // invocation.
                    _onProcessAlarmItemRedundancyEvent?.Invoke(iteration);
                }
            }
            }
            catch
            {
                _client = null;
            }
        }

        // Process Event Item Redundancy
        public delegate void OnProcessEventItemRedundancyHandler(List<EventEngItem> iteration);

        /// <summary>
        /// Uses the same lock-free add and remove loop as the alarm event, for event-item
        /// subscribers, and is likewise shared by all instances.
        /// </summary>
        public static event OnProcessEventItemRedundancyHandler OnProcessEventItemRedundancyEvent
        {
            add
            {
                OnProcessEventItemRedundancyHandler current = _onProcessEventItemRedundancyEvent;
                OnProcessEventItemRedundancyHandler previous;
                do
                {
                    previous = current;
                    var combined = (OnProcessEventItemRedundancyHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref _onProcessEventItemRedundancyEvent, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                OnProcessEventItemRedundancyHandler current = _onProcessEventItemRedundancyEvent;
                OnProcessEventItemRedundancyHandler previous;
                do
                {
                    previous = current;
                    var reduced = (OnProcessEventItemRedundancyHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref _onProcessEventItemRedundancyEvent, reduced, previous);
                }
                while (current != previous);
            }
        }

        public void RegisterOnProcessEventItemRedundancyEvent(OnProcessEventItemRedundancyHandler handler)
        {
            if (_onProcessEventItemRedundancyEvent != null)
                UnregisterOnProcessEventItemRedundancyEvent(handler);

            OnProcessEventItemRedundancyEvent += handler;
        }

        public void UnregisterOnProcessEventItemRedundancyEvent(OnProcessEventItemRedundancyHandler handler)
        {
            if (_onProcessEventItemRedundancyEvent != null)
            {
                var invocationList = _onProcessEventItemRedundancyEvent.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    if (invocationList[i].Method == handler.Method)
                    {
                        OnProcessEventItemRedundancyEvent -= handler;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same flow as DownloadAlarmFiles, but each batch is a flat list and goes to
        /// the static event-item event. A stream, conversion or subscriber failure clears _client.
        /// </summary>
        public async void DownloadEventFiles(Dictionary<string, long> dic)
        {
            if (_client is null)
                return;

            try
            {
            using (var call = Client.DownloadEventFilesStream(new DownloadEventFilesRequest { EventFilesNames = { dic } }))
            {
                while (await call.ResponseStream.MoveNext())
                {
                    var serverResponse = call.ResponseStream.Current;

                    // Items is copied into a List before conversion, and each message yields one
                    // List<EventEngItem> for the handlers.
                    var iteration = ProtobufConverter.ConvertToListEventItems(serverResponse.Items.ToList());

                    _onProcessEventItemRedundancyEvent?.Invoke(iteration);
                }
            }
            }
            catch
            {
                _client = null;
            }
        }

        /// <summary>
        /// Mirrors UploadAlarmHistoryFile for event history files: true only when HasUploaded is
        /// set. It returns false when there is no client, when the content is null or when the call
        /// throws.
        /// </summary>
        public bool UploadEventHistoryFile(string projectName, string fileName, byte[] fileContent)
        {
            if (_client == null)
                return false;

            try
            {
                // Null content skips the call entirely and returns false without touching _client.
                if (fileContent != null)
                {
                    var reply = Client.UploadEventHistoryFile(new UploadEventHistoryFileRequest()
                    {
                        ProjectName = projectName,
                        FileName = fileName,
                        FileContent = Google.Protobuf.ByteString.CopyFrom(fileContent)
                    });

                    return reply.HasUploaded;
                }
                return false;
            }
            catch
            {
                _client = null;
            }
            return false;
        }
    }
}
