/*
 * Reads tag properties from a tags server over gRPC, except when IsSingleMode() is true, where
 * each method skips the server and returns null or the shared emptyChangedItems array. The
 * buffered method runs a session keyed by a server-issued id: initialize, then read chunks
 * repeatedly, then finalize. It deserializes the joined bytes with protobuf-net. The other methods
 * make one call and convert each protobuf item with ProtobufConverter. Every server call gets its
 * own 60-second deadline, and failures are logged and turned into null or the empty array rather
 * than thrown.
 */
using Grpc.Core;
using GrpcProto.Protos;
using ProtoBuf;
using ServiceCommonTypes.Tags;
using System;
using System.IO;
using System.Linq;

namespace Kernel.Clients
{
    public partial class TagsClientEngine : Engine.AbstractEngine
    {
        /// <summary>
        /// Return tags value read from the server as a tag buffer
        /// </summary>
        /// <param name="tagNames">Tag names</param>
        /// <returns>Item properties</returns>
        public ChangedItemWithTypeServer[] GetPropertiesFromTagsBuffer(string[] tagNames)
        {
            // tmp stays null on any failure or when the server issues no session id, so this
            // method can return null, unlike GetPropertiesFromTags, which falls back to the empty
            // array.
            ChangedItemWithTypeServer[] tmp = null;
            if (!IsSingleMode())
            {
                long id = -1;

                try
                {
                    // Send grpc request for following function calls
                    id = m_TagsServer.InitializeGetPropertiesFromTags(new InitializeGetPropertiesFromTagsRequest()
                    {
                        TagNames = { tagNames }
                    }, deadline: DateTime.UtcNow.AddMilliseconds(60000)).Id;

                    // A negative id means the server opened no session, so nothing is read and no
                    // finalize call is made.
                    if (id >= 0)
                    {
                        // Receive properties from server
                        MemoryStream mem = null;

                        try
                        {
                            mem = new MemoryStream();
                            ReadGetPropertiesFromTagsReply response;
                            byte[] currentBuffer = null;
                            int length;

                            // First buffer from server
                            response = m_TagsServer.ReadGetPropertiesFromTags(new ReadGetPropertiesFromTagsRequest { Id = id },
                                                                            deadline: DateTime.UtcNow.AddMilliseconds(60000));
                            // An empty first chunk means there is no data: mem is set to null, the
                            // loop never runs, and nothing is deserialized.
                            if (response.FileBytes != null && response.FileBytes.Length > 0)
                                currentBuffer = response.FileBytes.ToByteArray();
                            else
                                mem = null;

                            // Each reply carries one chunk, and the loop keeps asking for the same
                            // id until a reply has no bytes, which ends the stream.
                            while (currentBuffer != null && currentBuffer.Length != 0)
                            {
                                // Read length
                                length = currentBuffer[0];
                                length |= currentBuffer[1] << 16;
                                length |= currentBuffer[2] << 8;
                                length |= currentBuffer[3];
                                // The first four bytes of each chunk are a length header, combined
                                // as above. Only the payload after the header, up to that length,
                                // is appended, so headers never reach the deserializer.
                                mem.Write(currentBuffer, 4, length);

                                // Next buffer from server
                                currentBuffer = null;
                                response = m_TagsServer.ReadGetPropertiesFromTags(new ReadGetPropertiesFromTagsRequest { Id = id },
                                                                                deadline: DateTime.UtcNow.AddMilliseconds(60000));
                                if (response.FileBytes != null)
                                    currentBuffer = response.FileBytes.ToByteArray();
                            }
                            // mem is non-null here only when the first chunk had data.
                            if (mem != null)
                            {
                                // Writing left the position at the end of the stream, so it must
                                // be rewound or the deserializer would read nothing.
                                mem.Seek(0, SeekOrigin.Begin);
                                tmp = Serializer.Deserialize<ChangedItemWithTypeServer[]>(mem);
                            }
                        }
                        catch (Exception e)
                        {
                            // Errors from reading or deserializing are logged here so that the
                            // finally block still closes the server session; tmp stays null.
                            Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, e, "TagsClientEngine.GetPropertiesFromTagBuffer - Internal");
                        }
                        finally
                        {
                            // Finalize runs whether reading succeeded or failed, releasing the
                            // server-side session for this id. If it throws, the exception reaches
                            // the outer catch.
                            m_TagsServer.FinalizeGetPropertiesFromTags(new FinalizeGetPropertiesFromTagsRequest
                            {
                                Id = id
                            }, deadline: DateTime.UtcNow.AddMilliseconds(60000));
                            if (mem != null)
                            {
                                mem.Close();
                                mem.Dispose();
                                mem = null;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Catches failures of the initialize call and of finalize; the method then
                    // returns null.
                    Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, e, "TagsClientEngine.GetPropertiesFromTagBuffer");
                }
            }
            else
                tmp = emptyChangedItems;
            return tmp;
        }

        /// <summary>
        /// Return the property for a specific tag
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <param name="property">Property</param>
        /// <returns>Requested tag, if available</returns>
        public ChangedItemWithTypeServer GetPropertyFromTag(string tagName, byte property)
        {
            ChangedItemWithTypeServer tmp = null;
            try
            {
                // Unlike the array methods, single mode yields null here rather than an empty
                // result.
                if (!IsSingleMode())
                {
                    // Property tag
                    tmp = Helpers.ProtobufConverter.CovertToChangedItemWithTypeServer(m_TagsServer.GetPropertyFromTag(new GetPropertyFromTagRequest()
                    {
                        TagName = tagName,
                        Property = property
                    }, deadline: DateTime.UtcNow.AddMilliseconds(60000)).Item);
                }
                else
                    tmp = null;
            }
            catch (Exception e)
            {
                // A failure is written to a dump file, null is returned, and RestartServers is
                // called, so a single failed lookup also triggers a server restart as a side
                // effect.
                Helpers.Logger.LogDumpFile(e, "GetPropertieFromTag");
                tmp = null;
                RestartServers();
            }
            return tmp;
        }

        /// <summary>
        /// Return tags value
        /// </summary>
        /// <param name="tagNames">Tag names</param>
        /// <returns>Item properties</returns>
        public ChangedItemWithTypeServer[] GetPropertiesFromTags(string[] tagNames)
        {
            ChangedItemWithTypeServerProto[] tmp = null;
            ChangedItemWithTypeServer[] ret = null;
            try
            {
                // ret gets one converted entry per item in the server reply, in reply order, so
                // its length follows the reply and not tagNames.
                if (!IsSingleMode())
                {
                    // Property tag
                    tmp = m_TagsServer.GetPropertiesFromTags(new GetPropertiesFromTagsRequest { TagNames = { tagNames } }, deadline: DateTime.UtcNow.AddMilliseconds(60000)).Items.ToArray();

                    ret = new ChangedItemWithTypeServer[tmp.Length];
                    for (int i = 0; i < tmp.Length; i++)
                    {
                        ret[i] = Helpers.ProtobufConverter.CovertToChangedItemWithTypeServer(tmp[i]);
                    }
                }
                else
                    ret = emptyChangedItems;
            }
            catch (Exception e)
            {
                Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, e, "TagsClientEngine.GetPropertiesFromTag");
                // Errors yield the shared empty array, so callers never receive null from this
                // method.
                ret = emptyChangedItems;
            }
            return ret;
        }

        /// <summary>
        /// Return tags value
        /// </summary>
        /// <param name="tagName">Tag name</param>
        /// <param name="properties">Properties</param>
        /// <returns>Item properties</returns>
        public ChangedItemWithTypeServer[] GetPropertiesFromTag(string tagName, byte[] properties)
        {
            ChangedItemWithTypeServerProto[] tmp = null;
            ChangedItemWithTypeServer[] ret = null;
            try
            {
                // properties is sent as raw bytes, one byte per requested property, matching the
                // byte property code taken by GetPropertyFromTag. The reply items are converted in
                // order, as in GetPropertiesFromTags.
                if (!IsSingleMode())
                {
                    // Property tag
                    tmp = m_TagsServer.GetPropertiesFromTag(new GetPropertiesFromTagRequest { TagName = tagName, Properties = Google.Protobuf.ByteString.CopyFrom(properties) }, deadline: DateTime.UtcNow.AddMilliseconds(60000)).Items.ToArray();

                    ret = new ChangedItemWithTypeServer[tmp.Length];
                    for (int i = 0; i < tmp.Length; i++)
                    {
                        ret[i] = Helpers.ProtobufConverter.CovertToChangedItemWithTypeServer(tmp[i]);
                    }
                }
                else
                    ret = emptyChangedItems;
            }
            catch (Exception e)
            {
                Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, e, "TagsClientEngine.GetPropertiesFromTag");
                // As in GetPropertiesFromTags, a failed call returns the shared empty array
                // instead of null.
                ret = emptyChangedItems;
            }
            return ret;
        }
    }
}
