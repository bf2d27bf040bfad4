/*
 * Streams event files and history files from the master over gRPC and passes each received batch
 * to a redundancy callback. Both methods send the given name-to-long map as the request, read the
 * server stream until it ends, and convert each response's items into local item lists. On any
 * failure they clear InMasterServicesMode and log the exception at debug level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grpc.Core;
using GrpcProto.Protos;
using Kernel.Alarm;
using Kernel.Historical;
using Kernel.Helpers;
using static OpenIOT.Logger;

namespace Kernel.AppClient
{
    public partial class MasterListenerClientHelper
    {
        /// <summary>
        /// دانلود فایل های اصلی بسته
        /// </summary>
        public async void DownloadEventsAsync_Stream(Dictionary <string, long> dic)
        {
            // The method is async void, so callers cannot observe its exceptions; this catch is
            // the only place failures are handled.
            try
            {
                using var call = Client.DownloadEventFilesStream(new DownloadEventFilesRequest
                {
                    EventFilesNames = { dic }
                });

                // Each batch is handed on before the next response is read.
                await foreach (var item in call.ResponseStream.ReadAllAsync())
                {
                    var _data = item.Items.ToList().ConvertToListEventItems();
                    // If no handler is subscribed, the converted batch is discarded.
                    OnProcessEventItemRedundancy?.Invoke(_data);
                }
            }
            catch (Exception ex)
            {
                // Batches delivered before a mid-stream failure are not rolled back.
                InMasterServicesMode = false;
                SaveLog(LogType.Debug, ex.ToString(), "MasterCommunication");
            }
        }

        /// <summary>
        /// دانلود فایل های تاریخچه بسته
        /// </summary>
        public async void DownloadHistoryFilesAsync_Stream(Dictionary <string, long> dic)
        {
            try
            {
                using var call = Client.DownloadHistoryFilesStream(new DownloadHistoryFilesRequest
                {
                    HistoryFilesNames = { dic }
                });

                // The history stream follows the same read, convert and invoke order as the event
                // stream.
                await foreach (var item in call.ResponseStream.ReadAllAsync())
                {
                    var _data = item.Items.ToList().ConvertToListHistoricalDataItems();
                    OnProcessHistoryItemRedundancy?.Invoke(_data);
                }
            }
            catch (Exception ex)
            {
                InMasterServicesMode = false;
                SaveLog(LogType.Debug, ex.ToString(), "MasterCommunication");
            }
        }

    }
}
