/*
 * Exposes database operations as static calls on a remote gRPC database-connection service, all
 * sharing one lazily created client held in _client. The single-request methods build a request,
 * send it with a ten-second deadline and turn the reply into a bool or an int code. Select and
 * ReadTable instead run a three-step exchange: an init call returns an id, repeated read calls
 * with that id return length-prefixed chunks that are gathered in a MemoryStream until an empty
 * chunk arrives, and a finalize call in a finally block releases the id before the buffer is
 * deserialized with protobuf-net. Every failure is logged and clears _client, so the next access
 * builds a new channel, and the caller gets false, -1 or an empty list instead of an exception.
 */
using GrpcProto.Protos;
using Kernel.DataBaseHelper;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.IO;
using ProjectSettings = ConfigSuite.ProjectSettings;
using DbConnectionModel = GrpcProto.Protos.Dbconnection;
using GoogleProtobuf = Google.Protobuf;

namespace Kernel.AppClient
{
    /// <summary>
    /// Declared abstract with only static members, so callers use it through the type name and
    /// every caller in the process shares the same cached client.
    /// </summary>
    public abstract class DbConnectionClientHelper
    {
        /// <summary>
        /// Shared cached client; it is set to null after each failed call, after each successful
        /// create, append or remove call, and by Close, so the next access to Client builds a new
        /// channel.
        /// </summary>
        private static DbConnectionModel.DbconnectionClient _client;
        /// <summary>
        /// The ??= creates the client only when the field is null and reuses the cached instance
        /// otherwise; the false passed to CreateGrpcChannel is forwarded unchanged.
        /// </summary>
        public static DbConnectionModel.DbconnectionClient Client =>
            _client ??= new DbConnectionModel.DbconnectionClient(GrpcCertificateHelper.CreateGrpcChannel(false));
        
        /// <summary>
        ///     Creates database.
        /// </summary>
        /// <param name="channelName">The name of the channel.</param>
        /// <param name="docName">The name of the doc.</param>
        /// <param name="connectionItem">The type of connection item.</param>
        /// <param name="action">The action.</param>
        /// <param name="retryInterval">The retry interval.</param>
        /// <param name="timeout">The timeout.</param>
        public static bool CreateDatabase(string channelName, string docName, string connectionItem, int action,
          int retryInterval, int timeout)
        {
            // Stays false if the call throws, so a transport failure and a reply of "not created"
            // look the same to the caller.
            var hasCreated = false;
            try
            {
                var request = new CreateDatabaseRequest
                {
                    ChannelName = channelName,
                    DocName = docName,
                    ConnectionItem = connectionItem,
                    Action = action,
                    RetryInterval = retryInterval,
                    Timeout = timeout
                };

                // The deadline is an absolute UTC time ten seconds from now; a reply arriving
                // later makes the call throw, and the catch below handles it.
                var now = DateTime.UtcNow;
                var result = Client.CreateDatabase(request, null, now.AddMilliseconds(10_000));

                // The client is dropped even after a successful reply, so the next call of any
                // method starts with a fresh channel.
                _client = null;
                hasCreated = result.HasCreated;
            }
            catch (Exception ex)
            {
                // Clearing the client here keeps a channel that just failed from being reused; the
                // exception is logged and not rethrown.
                _client = null;
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Database,
                    "DbConnectionClientHelper.CreateDatabase", ex);
            }

            // Returns the server's HasCreated flag, or false when any step above threw.
            return hasCreated;
        }

        /// <summary>
        ///     Creates the table query.
        /// </summary>
        /// <param name="docName">The name of the doc.</param>
        /// <param name="queryName">Name of the query.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="ts">The ts.</param>
        /// <param name="quality">The quality.</param>
        public static bool CreateTableQuery(string docName, string queryName, string tableName, string key, string value,
          string ts, string quality)
        {
            // Same pattern as CreateDatabase: false unless the server reports that the table query
            // was created.
            var hasCreated = false;

            try
            {
                var request = new CreateTableQueryRequest
                {
                    DocName = docName,
                    QueryName = queryName,
                    TableName = tableName,
                    Key = key,
                    Value = value,
                    Ts = ts,
                    Quality = quality
                };

                var now = DateTime.UtcNow;
                var result = Client.CreateTableQuery(request, null, now.AddMilliseconds(10_000));

                // Reset after success, as in CreateDatabase, so the next call opens a new channel.
                _client = null;
                hasCreated = result.HasCreated;
            }
            catch (Exception ex)
            {
                _client = null;
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Database,
                    "DbConnectionClientHelper.CreateTableQuery", ex);
            }

            // False on any exception, including a missed ten-second deadline.
            return hasCreated;
        }

        /// <summary>
        ///     Appends the tags to the created database.
        /// </summary>
        /// <param name="docName">The name of the doc.</param>
        /// <param name="tags">The tags for being appended to the database.</param>
        public static bool AppendTagsToDatabase(string docName, Dictionary<string, string> tags)
        {
            // Both paths return from inside try/catch, so no shared result variable is needed
            // here.
            try
            {
                var request = new AppendTagsToDatabaseRequest
                {
                    DocName = docName
                };

                // The caller's dictionary is converted by ProtobufConverter to the service's tag
                // type before being added to the request's Tags collection.
                request.Tags.Add(ProtobufConverter.ConvertToDbConnectionDictionary(tags));

                var now = DateTime.UtcNow;
                var result = Client.AppendTagsToDatabase(request, null, now.AddMilliseconds(10_000));

                _client = null;

                // The client is cleared before returning so the success path matches the other
                // create and append calls.
                return result.HasAppended;
            }
            catch (Exception ex)
            {
                _client = null;
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Database,
                    "DbConnectionClientHelper.AppendTagsToDatabase", ex);

                // Any exception, including one from the tag conversion, ends up here and is
                // reported only as false.
                return false;
            }
        }

        /// <summary>
        ///     Removes the existing tags from database.
        /// </summary>
        /// <param name="docName">The name of the doc.</param>
        /// <param name="tags">The tags for removing from database.</param>
        public static bool RemoveTagsFromDatabase(string docName, List<string> tags)
        {
            try
            {
                var request = new RemoveTagsFromDatabaseRequest
                {
                    DocName = docName
                };

                // The whole list of tag names is added to the request's repeated Tags field in one
                // call.
                request.Tags.Add(tags);

                var now = DateTime.UtcNow;
                var result = Client.RemoveTagsFromDatabase(request, null, now.AddMilliseconds(10_000));

                _client = null;

                // Returns the server's HasRemoved flag; an exception before this point returns
                // false instead.
                return result.HasRemoved;
            }
            catch (Exception ex)
            {
                _client = null;
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Database,
                    "DbConnectionClientHelper.RemoveTagsFromDatabase", ex);

                return false;
            }
        }

        /// <summary>
        ///     Selects results from the database.
        /// </summary>
        /// <param name="connParameter">The conn parameter.</param>
        /// <param name="selString">The sel string.</param>
        public static List<List<string>> Select(string connParameter, string selString)
        {
            // HasProviderParameter false tells the request that only a connection parameter is
            // given and Provider is left unset.
            var request = new InitializeDbSelectRequest
            {
                ConnString = connParameter,
                SelString = selString,
                HasProviderParameter = false
            };

            return Select(request);
        }

        /// <summary>
        ///     Selects results from the database.
        /// </summary>
        /// <param name="provider">Name of the database provider.</param>
        /// <param name="connString">The connection string.</param>
        /// <param name="selString">The select query.</param>
        public static List<List<string>> Select(string provider, string connString, string selString)
        {
            // HasProviderParameter true marks that Provider is filled in alongside the connection
            // string.
            var request = new InitializeDbSelectRequest
            {
                Provider = provider,
                ConnString = connString,
                SelString = selString,
                HasProviderParameter = true
            };

            return Select(request);
        }

        /// <summary>
        /// Shared worker for both Select overloads; returns rows of strings converted from DbItem
        /// records, or an empty list on any logged failure.
        /// </summary>
        public static List<List<string>> Select(InitializeDbSelectRequest request)
        {
            // Stays null when the server returns a negative id or the first chunk is empty, and is
            // then passed to ConvertDatabaseValues as is.
            List<DbItem> returnList = null;

            try
            {
                var now = DateTime.UtcNow;
                // The init call only opens a server-side select and returns an id; the rows come
                // back through ReadDbSelect.
                var result = Client.InitializeDbSelect(request, null, now.AddMilliseconds(10_000));
                var identifier = result.Id;

                // A negative id means no select was opened, so neither read nor finalize is sent.
                if (identifier >= 0)
                {
                    MemoryStream stream = null;

                    try
                    {
                        stream = new MemoryStream();
                        byte[] input = null;

                        // The same request with the same id is sent for every chunk; the id names
                        // the open select, and each call returns the next piece.
                        var readRequest = new ReadDbSelectRequest { Id = identifier };
                        var readResult = Client.ReadDbSelect(readRequest, null, DateTime.UtcNow.AddMilliseconds(10_000));

                        // An empty first reply means there is no data: stream is set to null so
                        // nothing is deserialized.
                        if (readResult.FileBytes != GoogleProtobuf.ByteString.Empty && readResult.FileBytes.Length > 0)
                        {
                            input = readResult.FileBytes.ToByteArray();
                        }
                        else
                        {
                            stream = null;
                        }

                        // Loops until a reply carries no bytes; each reply holds one
                        // length-prefixed chunk.
                        while (input != null && input.Length > 0)
                        {
                            // The first two bytes are a big-endian length: bytes 0x01 and 0x2C
                            // give (1 << 8) | 44 = 300, so 300 payload bytes are copied starting
                            // at index 2. A chunk can carry at most 65535 bytes this way.
                            var length = input[0] << 8;
                            length |= input[1];
                            stream.Write(input, 2, length);

                            // Requests the next chunk with the same id and a fresh ten-second
                            // deadline.
                            readResult = Client.ReadDbSelect(readRequest, null, DateTime.UtcNow.AddMilliseconds(10_000));

                            if (readResult.FileBytes != GoogleProtobuf.ByteString.Empty)
                            {
                                input = readResult.FileBytes.ToByteArray();
                            }
                            else
                            {
                                // An empty reply ends the loop, and the data gathered so far is
                                // complete.
                                input = null;
                            }
                        }

                        if (stream != null)
                        {
                            // The stream must be rewound to the start, or the deserializer would
                            // read from the end and find nothing.
                            stream.Seek(0, SeekOrigin.Begin);
                            // protobuf-net rebuilds the list of DbItem records from all chunk
                            // payloads joined in order.
                            returnList = ProtoBuf.Serializer.Deserialize<List<DbItem>>(stream);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while reading or deserializing returns an empty list; the
                        // finally block below still runs first.
                        _client = null;
                        RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Database,
                            "DbConnectionClientHelper.Select - Internal", ex);

                        return new List<List<string>>();
                    }
                    finally
                    {
                        // Finalize is sent once an id was obtained, whether reading succeeded or
                        // threw, so the server can release the select. If the inner catch has just
                        // cleared _client, this goes through a newly created client.
                        var finalizeRequest = new FinalizeDbSelectRequest { Id = identifier };
                        // If this call throws, the outer catch logs it under a different source
                        // name and returns an empty list.
                        Client.FinalizeDbSelect(finalizeRequest, null, DateTime.UtcNow.AddMilliseconds(10_000));

                        if (stream != null)
                        {
                            // The buffer is closed and released here; only deserialized objects
                            // leave the method.
                            stream.Close();
                            stream.Dispose();
                            stream = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures of the init call and of finalize; both yield an empty list.
                _client = null;
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Database,
                    "DbConnectionClientHelper.Select", ex);

                return new List<List<string>>();
            }

            // Unlike the single-request methods, the success path here leaves the cached client in
            // place.
            return ProtobufConverter.ConvertDatabaseValues(returnList);
        }

        /// <summary>
        ///     Insert query to the database.
        /// </summary>
        /// <param name="connParameter">The conn parameter.</param>
        /// <param name="query">The query.</param>
        public static int Insert(string connParameter, string query)
        {
            // -1 is returned when the call throws; otherwise the code comes from the server's
            // reply.
            var code = -1;
            try
            {
                var request = new DbInsertRequest
                {
                    ConnParameter = connParameter,
                    InsString = query
                };

                var now = DateTime.UtcNow;
                // On success the cached client is kept, unlike the create, append and remove calls
                // above.
                code = Client.DbInsert(request, null, now.AddMilliseconds(10_000)).Code;
            }
            catch (Exception ex)
            {
                _client = null;
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Database,
                    "DbConnectionClientHelper.Insert", ex);
            }

            return code;
        }

        /// <summary>
        ///     Insert query to the database.
        /// </summary>
        /// <param name="provider">Name of the database provider.</param>
        /// <param name="connString">The connection string.</param>
        /// <param name="query">The query.</param>
        public static int Insert(string provider, string connString, string query)
        {
            // Provider form of Insert; it uses the DbInsert1 request, which carries provider and
            // connection string separately.
            var code = -1;
            try
            {
                var request = new DbInsert1Request
                {
                    Provider = provider,
                    ConnString = connString,
                    InsString = query
                };

                var now = DateTime.UtcNow;
                // Same ten-second deadline; the Code field from the reply is returned unchanged.
                code = Client.DbInsert1(request, null, now.AddMilliseconds(10_000)).Code;
            }
            catch (Exception ex)
            {
                _client = null;
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Database,
                    "DbConnectionClientHelper.Insert", ex);
            }

            return code;
        }

        /// <summary>
        ///     Deletes a query from the database.
        /// </summary>
        /// <param name="connParameter">The conn parameter.</param>
        /// <param name="query">The query.</param>
        public static int Delete(string connParameter, string query)
        {
            // -1 marks a failed call, as in Insert.
            var code = -1;
            try
            {
                var request = new DbDeleteRequest
                {
                    ConnParameter = connParameter,
                    DelString = query
                };

                var now = DateTime.UtcNow;
                // The delete statement is sent as DelString together with the connection
                // parameter.
                code = Client.DbDelete(request, null, now.AddMilliseconds(10_000)).Code;
            }
            catch (Exception ex)
            {
                _client = null;
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Database,
                    "DbConnectionClientHelper.Delete", ex);
            }

            return code;
        }

        /// <summary>
        ///     Deletes a query from the database.
        /// </summary>
        /// <param name="provider">Name of the database provider.</param>
        /// <param name="connString">The connection string.</param>
        /// <param name="query">The query.</param>
        public static int Delete(string provider, string connString, string query)
        {
            // Provider form of Delete; it uses DbDelete1 with provider and connection string as
            // separate fields.
            var code = -1;
            try
            {
                var request = new DbDelete1Request
                {
                    Provider = provider,
                    ConnString = connString,
                    DelString = query
                };

                var now = DateTime.UtcNow;
                code = Client.DbDelete1(request, null, now.AddMilliseconds(10_000)).Code;
            }
            catch (Exception ex)
            {
                _client = null;
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Database,
                    "DbConnectionClientHelper.Delete", ex);
            }

            return code;
        }

        /// <summary>
        ///     Updates rows in the database.
        /// </summary>
        /// <param name="connParameter">The conn parameter.</param>
        /// <param name="query">The query.</param>
        public static int Update(string connParameter, string query)
        {
            // -1 marks a failed call; any other value is the server's code.
            var code = -1;
            try
            {
                var request = new DbUpdateRequest
                {
                    ConnParameter = connParameter,
                    UpdString = query
                };

                var now = DateTime.UtcNow;
                // The update statement is sent as UpdString together with the connection
                // parameter.
                code = Client.DbUpdate(request, null, now.AddMilliseconds(10_000)).Code;
            }
            catch (Exception ex)
            {
                _client = null;
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Database,
                    "DbConnectionClientHelper.Update", ex);
            }

            return code;
        }

        /// <summary>
        ///     Updates rows in the database.
        /// </summary>
        /// <param name="provider">Name of database provider.</param>
        /// <param name="connString">The connection string.</param>
        /// <param name="query">The query.</param>
        public static int Update(string provider, string connString, string query)
        {
            // Provider form of Update; it uses DbUpdate1 with provider and connection string as
            // separate fields.
            var code = -1;
            try
            {
                var request = new DbUpdate1Request
                {
                    Provider = provider,
                    ConnString = connString,
                    UpdString = query
                };

                var now = DateTime.UtcNow;
                code = Client.DbUpdate1(request, null, now.AddMilliseconds(10_000)).Code;
            }
            catch (Exception ex)
            {
                _client = null;
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Database,
                    "DbConnectionClientHelper.Update", ex);
            }

            return code;
        }

        /// <summary>
        /// Table form: the server builds the read from table name, columns, filter and optional
        /// ordering; formatDateTime stays false and dateTimeFields stays empty.
        /// </summary>
        public static List<List<object>> ReadTable(string connectionItem, string tableName, string columns, string filter,
          int maxColumns, string orderBy = "")
        {

            return ReadTablee(connectionItem, tableName: tableName, columns: columns, filter: filter, maxColumns: maxColumns, orderBy: orderBy);
        }

        /// <summary>
        /// Query form: a complete query is passed, and the table, column, filter and ordering
        /// arguments stay empty.
        /// </summary>
        public static List<List<object>> ReadTable(string connectionItem, string query, int maxColumns)
        {

            return ReadTablee(connectionItem, query: query, maxColumns: maxColumns);
        }
        /// <summary>
        /// connectionItem is typed object but cast to string; a non-string value would throw
        /// InvalidCastException, which the catch turns into an empty list. Both callers pass
        /// strings.
        /// </summary>
        private static List<List<object>> ReadTablee(object connectionItem, string query = "", string tableName = "", string columns = "", string filter = "",
          int maxColumns = 0, string orderBy = "", bool formatDateTime = false, string dateTimeFields = "")
        {
            try
            {
                var returnList = new List<List<object>>();
                var request = new InitReadTableRequest
                {
                    ConnectionItem = (string)connectionItem,
                    Query = query,
                    TableName = tableName,
                    Columns = columns,
                    Filter = filter,
                    MaxColumns = maxColumns,
                    OrderBy = orderBy,
                    FormatDateTime = formatDateTime,
                    DateTimeFields = dateTimeFields
                };

                // Unlike the other calls, InitReadTable, ReadTable and FinalizeReadTable are sent
                // without a deadline.
                var identifier = Client.InitReadTable(request).Id;

                // A negative id skips reading and finalizing and returns the empty list created
                // above.
                if (identifier >= 0)
                {
                    MemoryStream stream = null;

                    try
                    {
                        stream = new MemoryStream();
                        byte[] input = null;

                        var readRequest = new ReadTableRequest { Id = identifier };
                        var result = Client.ReadTable(readRequest);

                        // An empty first reply sets stream to null, so the method returns an empty
                        // list without deserializing.
                        if (result.Bytes != GoogleProtobuf.ByteString.Empty && result.Bytes.Length > 0)
                        {
                            input = result.Bytes.ToByteArray();
                        }
                        else
                        {
                            stream = null;
                        }

                        while (input != null && input.Length > 0)
                        {
                            // Chunks here carry a four-byte big-endian length: bytes 00 00 01 00
                            // give 256, so 256 payload bytes are copied starting at index 4.
                            var length = input[0] << 24;
                            length |= input[1] << 16;
                            length |= input[2] << 8;
                            length |= input[3];
                            stream.Write(input, 4, length);
                            // Cleared so the loop ends unless the next reply brings a non-empty
                            // chunk.
                            input = null;

                            result = Client.ReadTable(readRequest);

                            if (result.Bytes != GoogleProtobuf.ByteString.Empty)
                            {
                                input = result.Bytes.ToByteArray();
                            }
                        }

                        if (stream != null)
                        {
                            stream.Seek(0, SeekOrigin.Begin);

                            // The payload is a protobuf-net list of CsvItem, not DbItem as in
                            // Select.
                            var csvItems = ProtoBuf.Serializer.Deserialize<List<CsvItem>>(stream);

                            // Converted to rows of objects by FileHelper, with an empty string, an
                            // empty array and an empty list passed as its remaining arguments.
                            returnList = FileHelper.ConvertToListOfList(csvItems, "", new string[0],
                              new List<string[]>());
                        }
                    }
                    finally
                    {
                        // There is no inner catch, so any read or deserialization exception passes
                        // through this finally and finalizes the id before reaching the outer
                        // catch.
                        var finalizeRequest = new FinalizeReadTableRequest { Id = identifier };
                        Client.FinalizeReadTable(finalizeRequest);

                        if (stream != null)
                        {
                            stream.Close();
                            stream.Dispose();
                            stream = null;
                        }
                    }
                }

                // Empty when no id was opened or no data came back.
                return returnList;
            }
            catch (Exception ex)
            {
                _client = null;

                // ObjectDisposedException is not logged, but the client is still cleared and an
                // empty list is still returned.
                if (ex is not ObjectDisposedException)
                {
                    RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Database,
                        "DbConnectionClientHelper.ReadTable", ex);
                }

                return new List<List<object>>();
            }
        }

        /// <summary>
        /// Only clears the cached reference; the next access to Client creates a new client and
        /// channel.
        /// </summary>
        public static void Close()
        {
            _client = null;
        }
    }
}
