/*
 * Fetches tag data from a remote tags service over gRPC for the engine. The two bulk methods
 * follow a three-step session. An initialize call returns a session id. Repeated read or consume
 * calls with that id return chunks, which are appended to one memory stream. Once reading starts,
 * a finalize call in a finally block ends the session, and the collected bytes are deserialized
 * with protobuf-net into an array. The three string methods each make one call with a 60-second
 * deadline, and every method returns early without calling the service when Io.Items is null.
 */
using System;
using System.IO;
using ConfigSuite;
using Kernel.Helpers;
using ProtoBuf;
using ServiceCommonTypes;
using ServiceCommonTypes.Tags;
using ProjectSettings = ConfigSuite.ProjectSettings;

namespace Kernel.Clients
{
    public partial class TagsClientEngine : Engine.AbstractEngine
    {
        #region Fields

        /// <summary>
        /// Returns a reference to m_TagsServer rather than a copy, so each call below uses whatever
        /// client the field holds at that moment.
        /// </summary>
        private ref global::GrpcProto.Protos.Tags.TagsClient _client => ref m_TagsServer;
        #endregion

        #region Public Member Methods

        /// <summary>
        /// Returns the deserialized items, or null when Io.Items is null, the session id is
        /// negative, no chunk arrives, or a read or deserialization step throws; that exception is
        /// logged at Debug level.
        /// </summary>
        public ChangedItemWithTypeServer[] GetPropertyFromTags(string[] tagNames, byte[] properties)
        {
            long id = -1;

            byte[] buffer = null;
            int length;
            if (Io.Items == null)
            {
                return null;
            }

            ChangedItemWithTypeServer[] result = null;

            // This call sits outside the try, so if it throws, the exception reaches the caller
            // and no finalize call is made.
            var initRes = _client.InitializeGetPropertyFromTags(new GrpcProto.Protos.InitializeGetPropertyFromTagsRequest
            {
                TagNames = { tagNames },
                Properties = Google.Protobuf.ByteString.CopyFrom(properties)
            }, new Grpc.Core.CallOptions(
                            deadline: DateTime.UtcNow.AddMilliseconds(60000)));
            id = initRes.Id;

            // A negative id means no session was opened, so returning here also skips the finalize
            // call.
            if (id < 0)
            {
                return result;
            }

            MemoryStream memo = null;

            try
            {
                GrpcProto.Protos.ReadGetPropertiesFromTagsReply res;

                memo = new MemoryStream();

                // Pulls chunks until an empty chunk or a missing payload ends the stream.
                while (true)
                {
                    res = _client.ReadGetPropertiesFromTags(new GrpcProto.Protos.ReadGetPropertiesFromTagsRequest
                    {
                        Id = id
                    }, new Grpc.Core.CallOptions(
                                deadline: DateTime.UtcNow.AddMilliseconds(60000)));

                    if (res.FileBytes != null)
                    {
                        buffer = res.FileBytes.ToByteArray();
                        if (buffer == null || buffer.Length == 0)
                        {
                            break;
                        }

                        // The first four bytes are a length prefix and the rest is payload. For
                        // prefix bytes 0,0,1,4 the shifts give 0 | 0 | 256 | 4 = 260, so 260 bytes
                        // starting at offset 4 are appended. A chunk shorter than four bytes makes
                        // the indexing throw, and the catch below logs it.
                        length = (buffer[0] | (buffer[1] << 16) | (buffer[2] << 8) | (buffer[3]));
                        memo.Write(buffer, 4, length);
                    }
                    else
                    {
                        // A null buffer means no chunk was ever received, so there is nothing to
                        // deserialize; the finally block still finalizes the session.
                        if (buffer == null)
                        {
                            return result;
                        }
                        break;
                    }
                }

                // Rewinds to the start because the writes left the position at the end of the
                // collected data.
                memo.Seek(0, SeekOrigin.Begin);
                result = Serializer.Deserialize<ChangedItemWithTypeServer[]>(memo);
                memo.Close();
                memo.Dispose();
                memo = null;
            }
            catch (Exception ex)
            {
                Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Debug, ex, "TagsClientEngine.GetPropertiesFromTag - Internal");
            }
            finally
            {
                // Runs after success, early return and caught exceptions alike, releasing the
                // service-side session with the same id.
                _client.FinalizeGetPropertiesFromTags(new GrpcProto.Protos.FinalizeGetPropertiesFromTagsRequest
                {
                    Id = id
                }, new Grpc.Core.CallOptions(
                                deadline: DateTime.UtcNow.AddMilliseconds(60000)));
                // memo is non-null here only when the loop or deserialization did not reach the
                // explicit close above.
                if (memo != null)
                {
                    memo.Close();
                    memo.Dispose();
                    memo = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Same session pattern as GetPropertyFromTags, but with no deadlines and no catch:
        /// exceptions from the consume loop or deserialization reach the caller after the finally
        /// block finalizes the session.
        /// </summary>
        public ChangedItemDownload[] DownloadAllTags()
        {

            if (Io.Items == null)
            {
                // Returns an empty array here, whereas a negative session id or an empty stream
                // below yields null, so callers must handle both.
                return new ChangedItemDownload[0];
            }

            ChangedItemDownload[] res2 = null;

            long id = -1;

            // Runs outside the try, so a failure here is not followed by a finalize call.
            id = _client.InitializeDownloadAllTags(new GrpcProto.Protos.InitializeDownloadAllTagsRequest()).Id;

            if (id < 0)
            {
                return res2;
            }

            MemoryStream memo = null;
            byte[] buffer = null;
            int length = -1;
            try
            {
                GrpcProto.Protos.ConsumeDownloadAllTagsReply res;

                memo = new MemoryStream();

                while (true)
                {
                    res = _client.ConsumeDownloadAllTags(new GrpcProto.Protos.ConsumeDownloadAllTagsRequest
                    {
                        Id = id
                    });
                    if (res.FileBytes != null)
                    {
                        buffer = res.FileBytes.ToByteArray();
                        if (buffer == null || buffer.Length == 0)
                        {
                            break;
                        }

                        // Same length-prefix decoding as in GetPropertyFromTags: four header
                        // bytes, then that many payload bytes written from offset 4.
                        length = (buffer[0] | (buffer[1] << 16) | (buffer[2] << 8) | (buffer[3]));
                        memo.Write(buffer, 4, length);
                    }
                    else
                    {
                        if (buffer == null)
                        {
                            return res2;
                        }
                        break;
                    }

                }

                memo.Seek(0, SeekOrigin.Begin);
                res2 = Serializer.Deserialize<ChangedItemDownload[]>(memo);

            }
            finally
            {
                // Releases the service-side session whether the loop finished, returned early or
                // threw.
                _client.FinalizeDownloadAllTags(new GrpcProto.Protos.FinalizeDownloadAllTagsRequest
                {
                    Id = id
                });

                if (memo != null)
                {
                    memo.Close();
                    memo.Dispose();
                    memo = null;
                }
            }

            return res2;
        }

        /// <summary>
        /// Sends the expression to the service and returns the rewritten expression from the reply.
        /// Any exception is logged at Debug level and becomes an empty string, so an empty result
        /// covers both a failed call and Io.Items being null.
        /// </summary>
        public string ChangeTagsNameToValue(string expr)
        {
            string res = "";

            if (Io.Items == null)
            {
                return "";
            }

            try
            {
                var finalValue = _client.ChangeTagsNameToValue(new GrpcProto.Protos.ChangeTagsNameToValueRequest
                {
                    Expr = expr
                },
                new Grpc.Core.CallOptions(
                                deadline: DateTime.UtcNow.AddMilliseconds(60000)));
                res = finalValue.NewExpr;
            }
            catch (Exception ex)
            {
                Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Debug, ex, "TagsClientEngine.ChangeTagsNameToValue");
                res = "";
            }

            return res;
        }

        /// <summary>
        /// Returns the FullName the service reports for tagName. It returns an empty string when
        /// Io.Items is null or the call throws, including when the 60-second deadline passes.
        /// </summary>
        public string GetFullTagName(string tagName)
        {
            string res = "";

            if (Io.Items == null)
            {
                return "";
            }

            try
            {
                var finalValue = _client.GetFullTagName(new GrpcProto.Protos.GetFullTagNameRequest
                {
                    TagName = tagName
                },
             new Grpc.Core.CallOptions(
                                deadline: DateTime.UtcNow.AddMilliseconds(60000)));
                res = finalValue.FullName;
            }
            catch (Exception ex)
            {
                Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Debug, ex, "TagsClientEngine.GetFullTagName");
                res = "";
            }

            return res;
        }

        /// <summary>
        /// Same single-call pattern, returning the PropertyName field of the reply, or an empty
        /// string on a null Io.Items or any exception.
        /// </summary>
        public string GetPropertyFromName(string tagName)
        {
            string res = "";

            if (Io.Items == null)
            {
                return "";
            }

            try
            {
                var finalValue = _client.GetPropertyFromName(new GrpcProto.Protos.GetPropertyFromNameRequest
                {
                    TagName = tagName
                },
             new Grpc.Core.CallOptions(
                                deadline: DateTime.UtcNow.AddMilliseconds(60000)));
                res = finalValue.PropertyName;
            }
            catch (Exception ex)
            {
                Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Debug, ex, "TagsClientEngine.GetPropertieFromName");
                res = "";
            }

            return res;
        }
        #endregion
    }
}
