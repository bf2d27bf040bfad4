/*
 * Fetches tag name lists from a remote tags service through a three-step session: an Init call
 * with the request options, repeated Read calls that each return one length-prefixed chunk, and a
 * Finalize call. Each method holds a named mutex for the whole session, so callers sharing that
 * name take turns running that retrieval. The chunk payloads are joined in a memory stream and
 * deserialized as a protobuf-net string array. Failures are logged, and the shared
 * emptyDynamicTagsNames array is returned instead.
 */
using System;
using System.IO;
using System.Threading;
using ConfigSuite;
using Google.Protobuf;
using Kernel.Engine;
using Kernel.Helpers;
using ProjectSettings = ConfigSuite.ProjectSettings;

namespace Kernel.Clients
{
    public partial class TagsClientEngine : AbstractEngine
    {
        /// <summary>
        /// Returns the tag names, with system tags included by default. On any failure it logs the
        /// error and returns emptyDynamicTagsNames.
        /// </summary>
        public String[] RetrieveAllTagsName(Boolean includeSystemTags = true)
        {
            // When IsTagsServerNull is true, no request is sent and the lock is not taken.
            if (IsTagsServerNull) return emptyDynamicTagsNames;

            Mutex mutex = null;

            try
            {
                // The mutex is requested as initially owned, but when the name already exists
                // (createdNew false) the call does not grant ownership.
                mutex = new Mutex(true, m_RetrieveAllTagsName, out var createdNew);
                // Blocks until the current holder releases it, so ReleaseMutex in the outer
                // finally always releases a mutex this thread owns.
                if (!createdNew) mutex.WaitOne();

                // Initialize the RetrieveAllTags
                var responseInit = m_TagsServer.InitRetrieveAllTagsName(
                    new() { IncludeSystemTags = includeSystemTags },
                    deadline: DateTime.UtcNow.AddMilliseconds(60000));

                // If the service does not report initialization, emptyDynamicTagsNames is returned. Finalize
                // is not called on this path, but the lock is still released.
                if (!responseInit.HasInitialized) return emptyDynamicTagsNames;

                MemoryStream memoryStream = null;

                try
                {
                    memoryStream = new MemoryStream();
                    int lenPacket = 0;
                    Byte[] lenBytes = null;
                    // Every Read call, including this first one, gets its own 60-second deadline,
                    // so a long transfer is not bounded by a single timeout.
                    var resp = m_TagsServer.ReadAllTagsName(new(), deadline: DateTime.UtcNow.AddMilliseconds(60000));

                    // The loop ends when the service returns no FileBytes or an empty payload.
                    while (resp.FileBytes != null)
                    {
                        lenBytes = resp.FileBytes.ToByteArray();

                        if (lenBytes == null || lenBytes.Length == 0) break;

                        // The first two bytes are a big-endian payload length: bytes 0x01, 0x2C
                        // give (1 << 8) | 44 = 300.
                        lenPacket = lenBytes[0] << 8;
                        lenPacket = lenPacket | lenBytes[1];

                        // Offset 2 skips the length header. If the stated length exceeds the bytes
                        // after the header, Write throws, and the exception is caught and logged
                        // below.
                        memoryStream.Write(lenBytes, 2, lenPacket);

                        resp = m_TagsServer.ReadAllTagsName(new(), deadline: DateTime.UtcNow.AddMilliseconds(60000));
                    }

                    // The stream must be rewound, because writing left the position at the end and
                    // deserializing from there would read nothing.
                    memoryStream.Seek(0, SeekOrigin.Begin);

                    var names = ProtoBuf.Serializer.Deserialize<String[]>(memoryStream);

                    return names;
                }
                catch (Exception ex)
                {
                    Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, ex, "TagsClientEngine.RetrieveAllTagsName - Internal");
                }
                finally
                {
                    // Runs whether the reads succeed or throw, so every initialized session is
                    // closed before the outer finally releases the mutex.
                    m_TagsServer.FinalizeRetrieveAllTagsName(
                        new(),
                        deadline: DateTime.UtcNow.AddMilliseconds(60000));

                    memoryStream?.Close();
                    memoryStream?.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, ex, "TagsClientEngine.RetrieveAllTagsNames");
            }
            finally
            {
                // Because the release sits in the outer finally, it also runs on the early return
                // when Init reports no initialization.
                mutex?.ReleaseMutex();
            }

            // Only reached after an exception has been logged by either catch block.
            return emptyDynamicTagsNames;
        }

        /// <summary>
        /// Uses the same protocol as RetrieveAllTagsName, scoped by managerName and flatTags and
        /// guarded by the mutex named m_RetrieveTagsNameByManagerName. It returns
        /// emptyDynamicTagsNames when the server is null, Init fails, or an exception occurs.
        /// </summary>
        public String[] RetrieveTagsNameByManager(String managerName, Boolean flatTags)
        {
            if (IsTagsServerNull) return emptyDynamicTagsNames;

            Mutex mutex = null;

            try
            {
                mutex = new Mutex(true, m_RetrieveTagsNameByManagerName, out var createdNew);
                if (!createdNew) mutex.WaitOne();

                var responseInit = m_TagsServer.InitRetrieveTagsNameByManager(
                        new() { ManagerName = managerName, FlatTags = flatTags },
                        deadline: DateTime.UtcNow.AddMilliseconds(60000));

                // This early return skips FinalizeRetrieveTagsNameByManager, but the mutex is
                // still released.
                if (!responseInit.HasInitialized)
                    return emptyDynamicTagsNames;

                MemoryStream memoryStream = null;

                try
                {
                    memoryStream = new MemoryStream();
                    int lenPacket = 0;
                    Byte[] lenBytes = null;
                    var resp = m_TagsServer.ReadTagsNameByManager(new(), deadline: DateTime.UtcNow.AddMilliseconds(60000));

                    while (resp.FileBytes != null)
                    {
                        lenBytes = resp.FileBytes.ToByteArray();

                        if (lenBytes == null || lenBytes.Length == 0) break;

                        // This is the same two-byte big-endian length header as in
                        // RetrieveAllTagsName; the payload starts at offset 2.
                        lenPacket = lenBytes[0] << 8;
                        lenPacket = lenPacket | lenBytes[1];

                        memoryStream.Write(lenBytes, 2, lenPacket);

                        resp = m_TagsServer.ReadTagsNameByManager(new(), deadline: DateTime.UtcNow.AddMilliseconds(60000));
                    }

                    memoryStream.Seek(0, SeekOrigin.Begin);

                    var names = ProtoBuf.Serializer.Deserialize<String[]>(memoryStream);

                    return names;
                }
                catch (Exception ex)
                {
                    Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, ex, "TagsClientEngine.RetrieveTagsNamesByManager - Internal");
                }
                finally
                {
                    // Closes the manager-scoped session after any outcome of the reads.
                    m_TagsServer.FinalizeRetrieveTagsNameByManager(
                        new(),
                        deadline: DateTime.UtcNow.AddMilliseconds(60000));

                    memoryStream?.Close();
                    memoryStream?.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, ex, "TagsClientEngine.RetrieveTagsNamesByManager");
            }
            finally
            {
                mutex?.ReleaseMutex();
            }

            return emptyDynamicTagsNames;
        }
    }
}
