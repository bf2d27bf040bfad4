/*
 * Streams alarm or event file contents from the server over gRPC and raises the matching
 * completion event for each reply batch. Each method keeps its active call in a field while
 * reading and sets that field to null if starting or reading the stream throws.
 */
using System;
using System.Collections.Generic;
using Grpc.Core;
using GrpcProto.Protos;
using Kernel.Alarm;
using Kernel.Helpers;

namespace Kernel.AppClient
{
    public partial class MasterListenerClientHelper
    {
        /// <summary>
        /// As async void, callers start the download without awaiting it, and exceptions surface
        /// only as the cleared call field.
        /// </summary>
        private async void DownLoadAlarmFiles(Dictionary<string, long> dic)
        {
            try
            {
                // The dictionary's entries are copied into the request's map field; the using
                // block disposes the call when reading ends or throws.
                using (_callDownLoadAlarmFiles = Client.DownloadAlarmFilesStream(new DownloadAlarmFilesRequest
                {
                    AlarmFilesNames = { dic }
                }))
                {
                    var responseStream = _callDownLoadAlarmFiles.ResponseStream;
                    try
                    {
                        // Each reply raises the event separately, so one download may invoke
                        // handlers several times.
                        await foreach (var reply in responseStream.ReadAllAsync())
                        {
                            var item = ProtobufConverter.ConvertToDicAlarmItems(reply.Items);
                            // The local copy stops a handler removed after the null check from
                            // causing a null reference.
                            var processAlarmItemRedundancyHandler = AlarmFilesDownloadCompleted;
                            processAlarmItemRedundancyHandler?.Invoke(item);
                        }
                    }
                    catch
                    {
                        // This catch covers read failures; the outer one covers starting the call.
                        _callDownLoadAlarmFiles = null;
                    }
                }
            }
            catch
            {
                _callDownLoadAlarmFiles = null;
            }
        }
        
        /// <summary>
        /// Same flow as the alarm download, but replies become data-change events.
        /// </summary>
        private async void DownLoadEventFiles(Dictionary<string, long> dic)
        {
            try
            {
                using (_callDownLoadEventFiles = Client.DownloadEventFilesStream(new DownloadEventFilesRequest
                {
                    EventFilesNames = { dic }
                }))
                {
                    var responseStream = _callDownLoadEventFiles.ResponseStream;
                    try
                    {
                        await foreach (var reply in responseStream.ReadAllAsync())
                        {
                            var item = ProtobufConverter.ConvertToDicDataChangeEvent(reply.Items);
                            var processAlarmItemRedundancyHandler = EventFilesDownloadCompleted;
                            processAlarmItemRedundancyHandler?.Invoke(item);
                        }
                    }
                    catch
                    {
                        _callDownLoadEventFiles = null;
                    }
                }
            }
            catch (Exception)
            {
                _callDownLoadEventFiles = null;
            }
        }
    }
}
