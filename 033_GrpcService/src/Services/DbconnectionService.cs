using Grpc.Core;
using GrpcProto.Protos;
using GrpcService.HelpersGrpc;
using Kernel.Helpers;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace GrpcService.Services
{
    /// <summary>
    /// gRPC service for the Dbconnection contract: the table reads of the viewer's data grid
    /// (022 DbConnectionClientHelper.ReadTable). InitReadTable reads the table on the runtime's
    /// database connection (DbConnectionHelper.ReadTable) into a protobuf-net list of CsvItem,
    /// ReadTable hands it out in chunks with a 4-byte big-endian length prefix, an empty reply
    /// once it is all read, and FinalizeReadTable drops it.
    /// </summary>
    public class DbconnectionService : GrpcProto.Protos.Dbconnection.DbconnectionBase
    {
        private static readonly ConcurrentDictionary<long, MemoryStream> openReads = new ConcurrentDictionary<long, MemoryStream>();
        private static long lastReadId;
        private readonly ILogger<DbconnectionService> _logger;

        public DbconnectionService(ILogger<DbconnectionService> logger)
        {
            _logger = logger;
        }

        public override Task<InitReadTableReply> InitReadTable(InitReadTableRequest request, ServerCallContext context)
        {
            var rows = DbConnectionHelper.ReadTable(request.ConnectionItem, request.Query, request.TableName, request.Columns,
                request.Filter, request.MaxColumns, request.OrderBy, request.FormatDateTime, request.DateTimeFields);
            var stream = new MemoryStream();
            ProtoBuf.Serializer.Serialize(stream, FileHelper.ConvertToCsvItem(rows));
            stream.Seek(0, SeekOrigin.Begin);
            long id = Interlocked.Increment(ref lastReadId);
            openReads[id] = stream;
            return Task.FromResult(new InitReadTableReply { Id = id });
        }

        public override Task<ReadTableReply> ReadTable(ReadTableRequest request, ServerCallContext context)
        {
            var reply = new ReadTableReply();
            if (openReads.TryGetValue(request.Id, out MemoryStream stream))
            {
                var bytes = new byte[(int)System.Math.Min(1500000, stream.Length + 4)];
                int read = stream.Read(bytes, 4, bytes.Length - 4);
                if (read > 0)
                {
                    bytes[0] = (byte)(read >> 24);
                    bytes[1] = (byte)(read >> 16);
                    bytes[2] = (byte)(read >> 8);
                    bytes[3] = (byte)read;
                    reply.Bytes = Google.Protobuf.ByteString.CopyFrom(bytes, 0, read + 4);
                }
            }
            return Task.FromResult(reply);
        }

        public override Task<FinalizeReadTableReply> FinalizeReadTable(FinalizeReadTableRequest request, ServerCallContext context)
        {
            if (openReads.TryRemove(request.Id, out MemoryStream stream))
                stream.Dispose();
            return Task.FromResult(new FinalizeReadTableReply());
        }
    }
}
