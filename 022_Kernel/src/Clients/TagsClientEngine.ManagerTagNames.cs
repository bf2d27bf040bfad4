/*
 * Fetches tag metadata from the tags server as a chunked protobuf-net blob and rebuilds it
 * locally: one method returns a manager's tag name-to-type map and the other the dynamic tag
 * names. Both use the same sequence. They take a named mutex, send an init request, and call the
 * read endpoint until it returns a null or empty chunk. Whenever init succeeds, they then send a
 * finalize request. Each chunk holds a two-byte big-endian length followed by payload bytes, which
 * are appended to a memory stream and deserialized at the end.
 */
using System.Collections.Generic;
using ConfigSuite;
using GrpcProto.Protos;
using Kernel.Helpers;
using ProtoBuf;
using Logger = Kernel.Helpers.Logger;
using ProjectSettings = ConfigSuite.ProjectSettings;
using System.IO;
using System.Threading;
using System;

namespace Kernel.Clients
{
    public partial class TagsClientEngine : Kernel.Engine.AbstractEngine
    {
        /// <summary>
        /// Returns the server's map for the manager, or a new empty dictionary when running
        /// locally, when init is not confirmed, when no data arrives, or when any step throws.
        /// Failures are logged, not propagated.
        /// </summary>
        public Dictionary<string, string> RetrieveTagsNameTypeByManager(string managerName, bool flatTags)
        {
            if (IsLocalInstance)
            {
                return new Dictionary<string, string>();
            }
            Mutex? mutex = null;
            try
            {
                // The named mutex keeps one init/read/finalize sequence at a time for every caller
                // sharing the name. Initial ownership is granted only when this call creates the
                // mutex, hence the explicit wait otherwise.
                mutex = new Mutex(true, m_RetrieveTagsNameByManagerName, out bool createdNew);
                if (!createdNew)
                {
                    mutex.WaitOne();
                }
                var client = m_TagsServer;
                var initRequest = new InitRetrieveTagsNameTypeByManagerRequest()
                {
                    ManagerName = managerName,
                    FlatTags = flatTags
                };
                // Each server call gets its own 60-second deadline (1000 * 60 ms), recomputed
                // before every request, so the transfer as a whole has no single time limit.
                DateTime? deadline = DateTime.UtcNow.AddMilliseconds(1000 * 60);
                var initReply = client.InitRetrieveTagsNameTypeByManager(initRequest, null, deadline);
                // Without confirmed initialization no read or finalize is sent, and the method
                // falls through to the empty result.
                if (initReply.HasInitialized)
                {
                    MemoryStream? ms = null;
                    try
                    {
                        ms = new MemoryStream();
                        byte[]? buffer = null;
                        var dataRequest = new ReadTagsNameTypeByManagerRequest();
                        deadline = DateTime.UtcNow.AddMilliseconds(1000 * 60);
                        var dataReply = client.ReadTagsNameTypeByManager(dataRequest, null, deadline);
                        // A null first chunk sets the stream to null, so the loop is skipped,
                        // nothing is deserialized, and the empty dictionary is returned after
                        // finalizing.
                        if (dataReply.FileBytes != null)
                        {
                            buffer = dataReply.FileBytes.ToByteArray();
                        }
                        else
                        {
                            ms = null;
                        }
                        // An empty chunk ends the transfer. For bytes 0x01, 0x2C the length is 256
                        // + 44 = 300, so 300 payload bytes are copied from index 2. Bytes after 2
                        // + length are ignored.
                        while (buffer != null && buffer.Length > 0)
                        {
                            int length = (buffer[0] << 8);
                            length |= buffer[1];
                            ms.Write(buffer, 2, length);
                            dataRequest = new ReadTagsNameTypeByManagerRequest();
                            deadline = DateTime.UtcNow.AddMilliseconds(1000 * 60);
                            dataReply = client.ReadTagsNameTypeByManager(dataRequest, null, deadline);
                            if (dataReply.FileBytes != null)
                            {
                                buffer = dataReply.FileBytes.ToByteArray();
                            }
                            else
                            {
                                buffer = null;
                            }
                        };
                        if (ms != null)
                        {
                            ms.Seek(0, SeekOrigin.Begin);
                            // The stream is rewound because writing left its position at the end.
                            // The finally block below runs before this value reaches the caller.
                            return Serializer.Deserialize<Dictionary<string, string>>(ms);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Read or deserialize errors are logged and swallowed here, so control
                        // continues to the empty result rather than the outer handler.
                        Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, ex, "TagsClientEngine.RetrieveTagsNamesTypeByManager - Internal");
                    }
                    finally
                    {
                        // Finalize is sent whenever init succeeded, even after a failed read. If
                        // finalize itself throws, the outer catch logs it and the empty dictionary
                        // replaces any deserialized result.
                        client = m_TagsServer;
                        var finalizeRequest = new FinalizeRetrieveTagsNameTypeByManagerRequest();
                        deadline = DateTime.UtcNow.AddMilliseconds(1000 * 60);
                        client.FinalizeRetrieveTagsNameTypeByManager(finalizeRequest, null, deadline);
                        if (ms != null)
                        {
                            ms.Close();
                            ms.Dispose();
                            ms = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, ex, "TagsClientEngine.RetrieveTagsNamesTypeByManager");
            }
            finally
            {
                // The mutex is null if its constructor threw, so nothing is released in that case.
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                    mutex = null;
                }
            }
            return new Dictionary<string, string>();
        }
        /// <summary>
        /// Uses the same sequence as the manager query and passes the flag to the server as
        /// RetriveDataType. It returns emptyDynamicTagsNames when local, when init is not
        /// confirmed, when no data arrives, or after a read failure. It returns null when locking,
        /// init or finalize throws.
        /// </summary>
        public string[]? RetrieveDynamicTagsNames(bool retriveDatatype)
        {
            if (IsLocalInstance)
            {
                return emptyDynamicTagsNames;
            }
            Mutex? mutex = null;
            try
            {
                mutex = new Mutex(true, m_RetrieveDynamicTagsNamesName, out bool createdNew);
                if (!createdNew)
                {
                    mutex.WaitOne();
                }
                var client = m_TagsServer;
                var initRequest = new InitRetrieveDynamicTagsNamesRequest()
                {
                    RetriveDataType = retriveDatatype
                };
                DateTime? deadline = DateTime.UtcNow.AddMilliseconds(1000 * 60);
                var initReply = client.InitRetrieveDynamicTagsNames(initRequest, null, deadline);
                if (initReply.HasInitialized)
                {
                    MemoryStream? ms = null;
                    try
                    {
                        ms = new MemoryStream();
                        byte[]? buffer = null;
                        var dataRequest = new ReadDynamicTagsNamesRequest();
                        deadline = DateTime.UtcNow.AddMilliseconds(1000 * 60);
                        var dataReply = client.ReadDynamicTagsNames(dataRequest, null, deadline);
                        if (dataReply.FileBytes != null)
                        {
                            buffer = dataReply.FileBytes.ToByteArray();
                        }
                        else
                        {
                            ms = null;
                        }

                        // Uses the same framing: a two-byte big-endian length, then that many
                        // payload bytes starting at index 2.
                        while (buffer != null && buffer.Length > 0)
                        {
                            int length = (buffer[0] << 8);
                            length |= buffer[1];
                            ms.Write(buffer, 2, length);
                            dataRequest = new ReadDynamicTagsNamesRequest();
                            deadline = DateTime.UtcNow.AddMilliseconds(1000 * 60);
                            dataReply = client.ReadDynamicTagsNames(dataRequest, null, deadline);
                            if (dataReply.FileBytes != null)
                            {
                                buffer = dataReply.FileBytes.ToByteArray();
                            }
                            else
                            {
                                buffer = null;
                            }
                        };

                        if (ms != null)
                        {
                            ms.Seek(0, SeekOrigin.Begin);
                            // The names are deserialized from the rewound stream. The finalize in
                            // the finally block still runs before they are returned.
                            return Serializer.Deserialize<string[]>(ms);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, ex, "TagsClientEngine.RetrieveDynamicTagsNames - Internal");
                    }
                    finally
                    {
                        client = m_TagsServer;
                        var finalizeRequest = new FinalizeRetrieveDynamicTagsNamesRequest();
                        deadline = DateTime.UtcNow.AddMilliseconds(1000 * 60);
                        // As above, a throwing finalize sends control to the outer catch, so the
                        // caller gets null even if names were already deserialized.
                        client.FinalizeRetrieveDynamicTagsNames(finalizeRequest, null, deadline);
                        if (ms != null)
                        {
                            ms.Close();
                            ms.Dispose();
                            ms = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, ex, "TagsClientEngine.RetrieveDynamicTagsNames");
                // Null separates a failed session from the emptyDynamicTagsNames result returned
                // on the other paths.
                return null;
            }
            finally
            {
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                    mutex = null;
                }
            }
            return emptyDynamicTagsNames;
        }
    }
}
