/*
 * Answers a standby server's requests for alarm history, event history and this server's license
 * data. Each download stream reads a map from archive names to tick counts, keeps the names, and
 * takes the earliest tick as the start time. It then asks the registered discrepant-alarm or
 * discrepant-event handler for records from that start until now. The result is converted to
 * protobuf and sent back as one message on the stream. The license reply copies the static
 * LicenseInfo values into the gRPC message.
 */
using Grpc.Core;
using GrpcService.HelpersGrpc;
using Kernel.Alarm;
using Kernel.ProjectInfo;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Threading.Tasks;

using GrpcAlarmItem = GrpcProto.Protos.AlarmItemProto;
using GrpcAlarmItems = GrpcProto.Protos.AlarmItemsProto;
using GrpcGetRedundancyLicenseInfoReply = GrpcProto.Protos.GetRedundancyLicenseInfoReply;
using GrpcGetRedundancyLicenseInfoRequest = GrpcProto.Protos.GetRedundancyLicenseInfoRequest;

namespace GrpcService.Services
{
    /// <summary>
    /// Сервис для обработки запросов от резервного сервера
    /// </summary>
    public partial class MasterListenerService : GrpcProto.Protos.MasterListener.MasterListenerBase
    {
        /// <summary>
        /// Метод для получения файлов алармов по потоку
        /// </summary>
        /// <param name="request">Запрос с именами архивов</param>
        /// <param name="responseStream">Возвращаемый ответ с файлом архива</param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task DownloadAlarmFilesStream(GrpcProto.Protos.DownloadAlarmFilesRequest request, IServerStreamWriter<GrpcProto.Protos.DownloadAlarmFilesReply> responseStream, ServerCallContext context)
        {
            // Map keys become the name list passed to the handler, and the smallest value becomes
            // the start time. Example: values for 10:00 and 08:00 give a start of 08:00.
            var pathFiles = new List<string>();
            DateTime? datetimeFrom = null;

            foreach (var pair in request.AlarmFilesNames)
            {
                pathFiles.Add(pair.Key);
                // The value is read as raw ticks; the resulting DateTime has Kind Unspecified.
                var dt = new DateTime(pair.Value);
                if (!datetimeFrom.HasValue || datetimeFrom.Value > dt)
                    datetimeFrom = dt;
            }

            // The request needs at least one entry, since datetimeFrom stays null otherwise and
            // .Value throws. ToLocalTime treats the Unspecified start as UTC and shifts it to
            // local time. If no alarm handler is registered, the result is an empty dictionary.
            var alarms = MasterListenerService.InvokeAlarmHandler(pathFiles, datetimeFrom.Value.ToLocalTime(), DateTime.Now.ToLocalTime());
            // Each handler list is copied to an array because the protobuf converter takes arrays.
            var items = new Dictionary<string, AlarmEngItem[]>();
            foreach (var pair in alarms)
                items.Add(pair.Key, pair.Value.ToArray());
            // The whole result goes out as a single streamed reply, not in chunks.
            await responseStream.WriteAsync(new GrpcProto.Protos.DownloadAlarmFilesReply { Items = { ConvertProtobuf.ConvertToMapAlarmProto(items) } });
        }

        /// <summary>
        /// Метод для передачи файла архива событий по потоку
        /// </summary>
        /// <param name="request">Запрос с именами архивов</param>
        /// <param name="responseStream">Возвращаемый ответ с файлом архива</param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task DownloadEventFilesStream(GrpcProto.Protos.DownloadEventFilesRequest request, IServerStreamWriter<GrpcProto.Protos.DownloadEventFilesReply> responseStream, ServerCallContext context)
        {
            var pathFiles = new List<string>();
            DateTime? datetimeFrom = null;

            foreach (var pair in request.EventFilesNames)
            {
                pathFiles.Add(pair.Key);
                var dt = new DateTime(pair.Value);
                if (!datetimeFrom.HasValue || datetimeFrom.Value > dt)
                    datetimeFrom = dt;
            }

            // The same earliest-time logic applies here; the handler gets only the start and end
            // times, not the names.
            var events = MasterListenerService.InvokeEventHandler(pathFiles, datetimeFrom.Value.ToLocalTime(), DateTime.Now.ToLocalTime());
            await responseStream.WriteAsync(new GrpcProto.Protos.DownloadEventFilesReply { Items = { ConvertProtobuf.ConvertToListEventProto(events) } });
        }

        /// <summary>
        /// Метод для получения лицензионных данных резервного сервера
        /// </summary>
        /// <param name="request">Запрос на получения данных</param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override Task<GrpcGetRedundancyLicenseInfoReply> GetRedundancyLicenseInfo(GrpcGetRedundancyLicenseInfoRequest request, ServerCallContext context)
        {
            // The license counts are read from static state when the call arrives; the viewer
            // count is sent as NumberOfClients.
            var result = new GrpcGetRedundancyLicenseInfoReply()
            {
                LicenseType = LicenseInfo.LicenseType,
                LicenseVersion = LicenseInfo.LicenseVersion,
                NumberOfTags = LicenseInfo.NumberOfTags,
                NumberOfClients = LicenseInfo.NumberOfViewers,
            };
            return Task.FromResult(result);
        }
    }
}
