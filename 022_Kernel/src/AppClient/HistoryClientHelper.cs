/*
 * Wraps a cached gRPC history client in static helpers, each of which builds a request, calls the
 * matching remote method and turns any exception into a logged default result. Every catch block
 * clears the cached client, so the next call through Client opens a fresh channel. The two history
 * readers run a session: initialize, pull chunks until an empty reply, then finalize. Chunks are
 * joined in memory and deserialized as a HistoryItem array. Both readers take the same named
 * mutex, so only one chunked session runs at a time for holders of that name.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Google.Protobuf.WellKnownTypes;
using GrpcProto.Protos;
using Kernel.Helpers;
using Kernel.History;
using Kernel.Messages;
using ProtoBuf;
using ReadGetTagHistoryRequest = GrpcProto.Protos.ReadGetTagHistoryRequest;
using ReadGetTagsHistoryRequest = GrpcProto.Protos.ReadGetTagsHistoryRequest;
using HistoryItem = Kernel.History.HistoryItem;
using Logger = Kernel.Helpers.Logger;

namespace Kernel.AppClient
{
    public abstract partial class HistoryClientHelper
    {
        /// <summary>
        /// Cached client shared by every helper; null means the next Client access must build a new
        /// one.
        /// </summary>
        private static GrpcProto.Protos.History.HistoryClient _client = null;
        /// <summary>
        /// Both history readers use this one name, so single-tag and multi-tag reads block each
        /// other. The name includes ProcessGuid, so only code that builds the same GUID contends
        /// for it.
        /// </summary>
        private static readonly string MutexName = $"HistoryClientHelper_getTagHistory{ConfigSuite.RuntimeConfiguration.Program.ProcessGuid}";

        /// <summary>
        /// Creates the client lazily over a channel from GrpcCertificateHelper and then keeps
        /// returning that instance until a failure or Close sets the field back to null.
        /// </summary>
        public static GrpcProto.Protos.History.HistoryClient Client
        {
            get
            {
                if (_client != null)
                    return _client;

                // The false argument is passed straight to CreateGrpcChannel, and its meaning is
                // decided there.
                _client = new GrpcProto.Protos.History.HistoryClient(GrpcCertificateHelper.CreateGrpcChannel(false));
                return _client;
            }
        }

        /// <summary>
        /// Returns the deserialized history of one tag between start and end. It returns null if
        /// the server does not initialize a session or if any step fails.
        /// </summary>
        public static HistoryItem[] getTagHistory(string tagName, DateTime start, DateTime end, long interval)
        {
            Mutex mutex = null;
            bool ownsMutex = false;
            try
            {
                bool createdNew;
                // The mutex is requested as initially owned. Only a newly created mutex is granted
                // to this thread at once. Otherwise the thread waits until the current holder
                // releases it, so chunked sessions never overlap.
                mutex = new Mutex(true, MutexName, out createdNew);
                // Ownership is tracked so that the finally block releases the mutex only when this
                // thread actually holds it.
                ownsMutex = createdNew;
                if (!createdNew)
                    ownsMutex = mutex.WaitOne();

                // Both bounds are converted to UTC first, because Timestamp.FromDateTime accepts
                // only DateTime values whose Kind is Utc.
                var funcReply = Client.InitializeGetTagHistory(new InitializeGetTagHistoryRequest
                {
                    TagName = tagName,
                    Start = Timestamp.FromDateTime(start.ToUniversalTime()),
                    End = Timestamp.FromDateTime(end.ToUniversalTime()),
                    Interval = interval
                });

                // When the server declines the session, nothing is read or finalized and the
                // method falls through to return null.
                if (funcReply.HasInitialized)
                {
                    Stream stream = null;
                    try
                    {
                        // Collects the payloads of all chunks so they can be deserialized as a
                        // single protobuf message.
                        stream = new MemoryStream();

                        byte[] fileBytes = null;
                        var reply = Client.ReadGetTagHistory(new ReadGetTagHistoryRequest());
                        // A null first payload clears the stream, so the loop is skipped and the
                        // method returns null instead of deserializing.
                        if (reply.FileBytes != null)
                            fileBytes = reply.FileBytes.ToByteArray();
                        else
                            stream = null;

                        // An empty chunk marks the end of the transfer; the server is polled with
                        // empty requests until it sends one.
                        while (fileBytes != null && fileBytes.Length > 0)
                        {
                            // Each chunk starts with a two-byte big-endian payload length. For
                            // example, leading bytes 0x01 0x2C give (1 << 8) | 44 = 300, so 300
                            // bytes starting at offset 2 are appended.
                            var count = fileBytes[0] << 8;
                            count |= fileBytes[1];
                            // Only the declared count is copied, so any bytes after the payload in
                            // the chunk are ignored.
                            stream.Write(fileBytes, 2, count);

                            // Asks for the next chunk of the same session; the request carries no
                            // fields, so the server tracks the position.
                            reply = Client.ReadGetTagHistory(new ReadGetTagHistoryRequest());
                            if (reply.FileBytes != null)
                                fileBytes = reply.FileBytes.ToByteArray();
                            else
                                fileBytes = null;
                        }

                        // A stream that holds no chunks skips this block and the method returns
                        // null.
                        if (stream != null)
                        {
                            // Rewinds to the start because writing left the position at the end
                            // and the deserializer reads from the current position.
                            stream.Seek(0, SeekOrigin.Begin);
                            var data = Serializer.Deserialize<HistoryItem[]>(stream);
                            return data;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Read or deserialize failures are logged here and do not reach the outer
                        // catch, so the cached client is kept.
                        Logger.Log(LogLevel.MessageSeverity.SEVERITY_ERROR, ex, "HistoryClientHelper.getTagHistory Internal");
                    }
                    finally
                    {
                        // Runs on success and on failure, closing the server-side session with a
                        // 10-second deadline before the mutex is released. An exception here goes
                        // to the outer catch.
                        Client.FinalizeGetTagHistory(new FinalizeGetTagHistoryRequest(), null, DateTime.UtcNow.AddMilliseconds(10000));

                        // The stream is still set here even after the return above, because
                        // finally runs before the method actually exits.
                        if (stream != null)
                        {
                            stream.Flush();
                            stream.Close();
                            stream.Dispose();
                            stream = null;
                        }
                    }
                }
                // Reached when the session was not initialized or when the inner block caught an
                // error.
                return null;
            }
            catch (Exception ex)
            {
                // Dropping the client makes the next call build a new channel instead of reusing
                // one that may be broken.
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.SEVERITY_ERROR, ex, "HistoryClientHelper.getTagHistory");
                return null;
            }
            finally
            {
                // Release happens only after finalization, so another reader cannot start a
                // session while this one is still open on the server.
                if (mutex != null)
                {
                    if (ownsMutex)
                        mutex.ReleaseMutex();
                    mutex = null;
                }
            }
        }

        /// <summary>
        /// Same session protocol and mutex as getTagHistory, but for a list of tags. All results
        /// come back in one flat HistoryItem array.
        /// </summary>
        public static HistoryItem[] getTagsHistory(List<string> tagsName, DateTime start, DateTime end, long interval)
        {
            Mutex mutex = null;
            bool ownsMutex = false;
            try
            {
                bool createdNew;
                mutex = new Mutex(true, MutexName, out createdNew);
                ownsMutex = createdNew;
                if (!createdNew)
                    ownsMutex = mutex.WaitOne();

                // The tag list is added to the repeated TagsName field through the collection
                // initializer.
                var funcReply = Client.InitializeGetTagsHistory(new InitializeGetTagsHistoryRequest()
                {
                    TagsName = {tagsName},
                    Start = Timestamp.FromDateTime(start.ToUniversalTime()),
                    End = Timestamp.FromDateTime(end.ToUniversalTime()),
                    Interval = interval,
                });

                if (funcReply.HasInitialized)
                {
                    Stream stream = null;
                    try
                    {
                        stream = new MemoryStream();

                        byte[] fileBytes = null;
                        var reply = Client.ReadGetTagsHistory(new ReadGetTagsHistoryRequest());
                        if (reply.FileBytes != null)
                            fileBytes = reply.FileBytes.ToByteArray();
                        else
                            stream = null;

                        // Uses the same two-byte big-endian length prefix per chunk and the same
                        // empty-chunk end marker as the single-tag reader.
                        while (fileBytes != null && fileBytes.Length > 0)
                        {
                            var count = fileBytes[0] << 8;
                            count |= fileBytes[1];
                            stream.Write(fileBytes, 2, count);

                            reply = Client.ReadGetTagsHistory(new ReadGetTagsHistoryRequest());
                            if (reply.FileBytes != null)
                                fileBytes = reply.FileBytes.ToByteArray();
                            else
                                fileBytes = null;
                        }

                        if (stream != null)
                        {
                            stream.Seek(0, SeekOrigin.Begin);
                            var data = Serializer.Deserialize<HistoryItem[]>(stream);
                            return data;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(LogLevel.MessageSeverity.SEVERITY_ERROR, ex, "HistoryClientHelper.getTagsHistory Internal");
                    }
                    finally
                    {
                        // Finalization here gets a 20-second deadline, twice the one used for the
                        // single-tag session.
                        Client.FinalizeGetTagsHistory(new FinalizeGetTagsHistoryRequest(), null,
                            DateTime.UtcNow.AddMilliseconds(20000));

                        if (stream != null)
                        {
                            stream.Flush();
                            stream.Close();
                            stream.Dispose();
                            stream = null;
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                // The cached client is cleared just as it is for single-tag reads, and the next
                // call reconnects.
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.SEVERITY_ERROR, ex, "HistoryClientHelper.getTagsHistory");
                return null;
            }
            finally
            {
                if (mutex != null)
                {
                    if (ownsMutex)
                        mutex.ReleaseMutex();
                    mutex = null;
                }
            }
        }

        /// <summary>
        /// Sends the request and discards the reply. The caller learns nothing about success,
        /// because failures are only logged and the client is reset.
        /// </summary>
        public static void LoadHistoryToTag(string startDate, int daysCount, string sourceTagName, string targetTagName, long numberOfValues)
        {
            try
            {
                // Every call that passes a deadline uses UtcNow plus 10 seconds unless noted
                // otherwise; the null argument means no extra call headers.
                Client.LoadHistoryToTag(new LoadHistoryToTagRequest
                {
                    StartDate = startDate,
                    DaysCount = daysCount,
                    SourceTagName = sourceTagName,
                    TargetTagName = targetTagName,
                    NumberOfValues = numberOfValues
                }, null, DateTime.UtcNow.AddMilliseconds(10000));
            }
            catch (Exception ex)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.SEVERITY_ERROR, ex, "HistoryClientHelper.LoadHistoryToTag");
            }
        }

        /// <summary>
        /// Returns the earliest stored date of the tag in local time. If the call fails, it returns
        /// the default DateTime value.
        /// </summary>
        public static DateTime GetFirstHistoricDate(string tagName)
        {
            try
            {
                // The Timestamp is converted to a UTC DateTime and then to local time, which
                // mirrors the UTC conversion applied to the outgoing request bounds.
                return Client.GetFirstHistoricDate(new GetFirstHistoricDateRequest
                {
                    TagName = tagName
                }, null, DateTime.UtcNow.AddMilliseconds(10000)).FirstDate.ToDateTime().ToLocalTime();
            }
            catch (Exception ex)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.SEVERITY_ERROR, ex, "HistoryClientHelper.GetFirstHistoricDate");
                // Callers can detect failure by comparing the result against a default DateTime.
                return new DateTime();
            }
        }

        /// <summary>
        /// Returns the server's HasCreated flag, or false when the call throws, so a false result
        /// does not tell a refusal apart from a transport error.
        /// </summary>
        public static bool Create(string historyName, string connectionItem, List<string> tags)
        {
            try
            {
                return Client.Create(new CreateRequest
                {
                    HistoryName = historyName,
                    ConnectionItem = connectionItem,
                    Tags = { tags }
                }, null, DateTime.UtcNow.AddMilliseconds(10000)).HasCreated;
            }
            catch (Exception ex)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.SEVERITY_ERROR, ex, "HistoryClientHelper.Create");
                return false;
            }
        }

        /// <summary>
        /// Like the other boolean helpers, returns the reply flag on success and false on any
        /// exception.
        /// </summary>
        public static bool Delete(string historyName)
        {
            try
            {
                return Client.Delete(new DeleteRequest() { HistoryName = historyName }, null, DateTime.UtcNow.AddMilliseconds(10000)).HasDeleted;
            }
            catch (Exception ex)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.SEVERITY_ERROR, ex, "HistoryClientHelper.Delete");
                return false;
            }
        }

        /// <summary>
        /// Adds tagNames to the named history and returns HasAppended, or false on error.
        /// </summary>
        public static bool AppendTags(string historyName, List<string> tagNames)
        {
            try
            {
                return Client.AppendTags(new AppendTagsRequest
                {
                    HistoryName = historyName,
                    TagNames = { tagNames }
                }, null, DateTime.UtcNow.AddMilliseconds(10000)).HasAppended;
            }
            catch (Exception ex)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.SEVERITY_ERROR, ex, "HistoryClientHelper.AppendTags");
                return false;
            }
        }

        /// <summary>
        /// Removes tagNames from the named history and returns HasRemoved, or false on error.
        /// </summary>
        public static bool RemoveTags(string historyName, List<string> tagNames)
        {
            try
            {
                return Client.RemoveTags(new RemoveTagsRequest
                {
                    HistoryName = historyName,
                    TagNames = { tagNames }
                }, null, DateTime.UtcNow.AddMilliseconds(10000)).HasRemoved;
            }
            catch (Exception ex)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.SEVERITY_ERROR, ex, "HistoryClientHelper.RemoveTags");
                return false;
            }
        }

        /// <summary>
        /// Sends a deadband value for each tag of the named history.
        /// </summary>
        public static bool UpdateTagsDeadband(string historyName, Dictionary<string, double> tags)
        {
            try
            {
                // Converts the name-to-deadband dictionary into protobuf messages before the
                // request is built. A failure here is caught like a call failure.
                var tagsList = ProtobufConverter.ConvertToListTagDeadbandProto(tags);
                return Client.UpdateTagsDeadband(new UpdateTagsDeadbandRequest()
                {
                    HistoryName = historyName,
                    Tags = { tagsList }
                }, null, DateTime.UtcNow.AddMilliseconds(10000)).HasUpdated;
            }
            catch (Exception ex)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.SEVERITY_ERROR, ex, "HistoryClientHelper.UpdateTagsDeadband");
                return false;
            }
        }

        /// <summary>
        /// Checks the history name locally before calling the server; a rejected name returns false
        /// without any remote call.
        /// </summary>
        public static bool ChangeType(string historyName, bool isProperty, string connectionItem)
        {
            // Any single character found in InvalidFolderChars rejects the whole name. A null
            // historyName throws here, outside the try block.
            if (historyName.Any(c => Constants.InvalidFolderChars.Contains(c)))
            {
                // The error message is formatted with a fixed "history name" argument and goes
                // through RuntimeLogger rather than Logger.
                Messages.MessageData msgData = new Messages.MessageData(
                    string.Format(StringTable.SVHistory_ExportTagHistoric_Invalid_Fields_Error, "history name"),
                    "SVHistory.ExportTagHistoric");
                RuntimeLogger.Log(LogLevel.MessageSeverity.SEVERITY_ERROR, msgData);
                return false;
            }

            try
            {
                // Null connectionItem is sent as an empty string, because Google.Protobuf string
                // fields throw on null assignment.
                var reply = Client.ChangeType(new ChangeTypeRequest
                {
                    HistoryName = historyName,
                    IsProperty = isProperty,
                    ConnectionItem = connectionItem ?? ""
                }, null, DateTime.UtcNow.AddMilliseconds(10000));
                return reply.HasChanged;
            }
            catch (Exception ex)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.SEVERITY_ERROR, ex, "HistoryClientHelper.ChangeType");
                return false;
            }
        }

        /// <summary>
        /// Sends a null tableName as an empty string and returns HasChanged, or false on failure.
        /// </summary>
        public static bool ChangeTableType(string docName, int tableType, string tableName, bool storeQuality)
        {
            try
            {
                var reply = Client.ChangeTableType(new ChangeTableTypeRequest()
                {
                    DocName = docName,
                    TableType = tableType,
                    TableName = tableName ?? "",
                    StoreQuality = storeQuality
                }, null, DateTime.UtcNow.AddMilliseconds(10000));
                return reply.HasChanged;
            }
            catch (Exception ex)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.SEVERITY_ERROR, ex, "HistoryClientHelper.ChangeType");
                return false;
            }
        }

        /// <summary>
        /// Uses the same local name check as ChangeType before sending the retention settings.
        /// </summary>
        public static bool ChangeSettings(string historyName, bool neverDelete, int daysToKeep)
        {
            // A rejected name is logged and the method returns false before any remote call is
            // made.
            if (historyName.Any(c => Constants.InvalidFolderChars.Contains(c)))
            {
                Messages.MessageData msgData = new Messages.MessageData(
                    string.Format(StringTable.SVHistory_ExportTagHistoric_Invalid_Fields_Error, "history name"),
                    "SVHistory.ExportTagHistoric");
                RuntimeLogger.Log(LogLevel.MessageSeverity.SEVERITY_ERROR, msgData);
                return false;
            }

            try
            {
                return Client.ChangeSettings(new ChangeSettingsRequest()
                {
                    HistoryName = historyName,
                    NeverDelete = neverDelete,
                    DaysToKeep = daysToKeep
                }, null, DateTime.UtcNow.AddMilliseconds(10000)).HasChanged;
            }
            catch (Exception ex)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.SEVERITY_ERROR, ex, "HistoryClientHelper.ChangeSettings");
                return false;
            }
        }

        /// <summary>
        /// Adds a save mode of the given type, sending a null param as an empty string, and returns
        /// HasAdded, or false on error.
        /// </summary>
        public static bool AddSaveMode(string historyName, int type, string param)
        {
            try
            {
                return Client.AddSaveMode(new AddSaveModeRequest()
                {
                    HistoryName = historyName,
                    Type = type,
                    Param = param ?? ""
                }, null, DateTime.UtcNow.AddMilliseconds(10000)).HasAdded;
            }
            catch (Exception ex)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.SEVERITY_ERROR, ex, "HistoryClientHelper.AddSaveMode");
                return false;
            }
        }

        /// <summary>
        /// Removes the save mode of the given type from the named history and returns HasRemoved,
        /// or false on error.
        /// </summary>
        public static bool RemoveSaveMode(string historyName, int type)
        {
            try
            {
                return Client.RemoveSaveMode(new RemoveSaveModeRequest()
                {
                    HistoryName = historyName,
                    Type = type
                }, null, DateTime.UtcNow.AddMilliseconds(10000)).HasRemoved;
            }
            catch (Exception ex)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.SEVERITY_ERROR, ex, "HistoryClientHelper.RemoveSaveMode");
                return false;
            }
        }

        /// <summary>
        /// Forgets the cached client so the next Client access creates a new one; this method does
        /// not shut down the channel.
        /// </summary>
        public static void Close()
        {
            _client = null;
        }

        /// <summary>
        /// Copies the repeated header field into a new List. The call passes no deadline, and on
        /// failure it returns null rather than an empty list.
        /// </summary>
        public static List<String> GetHistoryHeader(string historyName)
        {
            try
            {
                return Client.GetHistoryHeader(new GetHistoryHeaderRequest()
                {
                    HistoryName = historyName
                }).HeadersHistory.ToList();
            }
            catch (Exception ex)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.SEVERITY_ERROR, ex, "HistoryClientHelper.GetHistoryHeader");
                return null;
            }
        }

        /// <summary>
        /// Returns the tag names of the history as a new List, or null on failure after clearing
        /// the cached client.
        /// </summary>
        public static List<String> GetHistoryTagsList(string historyName)
        {
            try
            {
                return Client.GetHistoryTagsList(new GetHistoryTagsListRequest()
                {
                    HistoryName = historyName
                }).TagsHistory.ToList();
            }
            catch (Exception ex)
            {
                _client = null;
                Logger.Log(LogLevel.MessageSeverity.SEVERITY_ERROR, ex, "HistoryClientHelper.GetHistoryTagsList");
                return null;
            }
        }
    }
}
