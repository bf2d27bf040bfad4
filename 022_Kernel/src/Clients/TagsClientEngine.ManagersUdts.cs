/*
 * Fetches two string lists, managers and UDTs, from a remote client, each under its own named
 * mutex. Both methods follow the same order: an Init call, repeated Read calls that return
 * length-prefixed chunks gathered into a memory stream, protobuf deserialization of a string
 * array, then a Finalize call once Init has succeeded. Any exception is logged and the method
 * returns an empty array. When IsEnabledLoop() is true, they return the empty array at once
 * without calling the client.
 */
using System;
using System.IO;
using System.Threading;
using GrpcProto.Protos;
using Kernel.Engine;
using Kernel.Helpers;
using Logger = Kernel.Helpers.Logger;

namespace Kernel.Clients
{
    public partial class TagsClientEngine : AbstractEngine
    {
        public string[] GetManagers()
        {
            if (IsEnabledLoop())
                return EmptyStrArr;

            Mutex mutex = null;
            try
            {
                // With initiallyOwned set to true, a newly created mutex is already owned by this
                // thread. When the name already exists, createdNew is false and WaitOne blocks
                // with no timeout until the other holder releases it, so fetches under this name
                // run one at a time.
                mutex = new Mutex(true, _globalMutexGetName, out bool createdNew);
                if (!createdNew)
                    mutex.WaitOne();

                // If Init reports it has not initialized, the method returns empty. The outer
                // finally still releases the mutex, but FinalizeGetManagers is not called on this
                // path. Each client call gets a 60-second deadline.
                if (!_client.InitGetManagers(
                    new InitGetManagersRequest(),
                    null,
                    DateTime.UtcNow.AddMilliseconds(60000),
                    default).HasInitialized
                )
                    return EmptyStrArr;

                Stream stream = null;
                try
                {
                    try
                    {
                        stream = new MemoryStream();
                        byte[] buffer = null;
                        var reply = _client.ReadAllManagers(new ReadAllManagersRequest(), null, DateTime.UtcNow.AddMilliseconds(60000), default);
                        // When the first reply has no bytes, the stream is set to null. The loop
                        // and deserialization are then skipped, and the method falls through to
                        // return the empty array.
                        if (reply.FileBytes != null)
                            buffer = reply.FileBytes.ToByteArray();
                        else
                            stream = null;

                        // Reading stops at the first reply whose bytes are null or empty.
                        while (buffer != null && buffer.Length != 0)
                        {
                            // The first two bytes give the payload length, high byte first. For
                            // example, 0x01 then 0x2C gives 256 | 44 = 300, so the 300 bytes from
                            // offset 2 are appended. A length larger than the rest of the buffer
                            // makes Write throw, and the inner catch logs that.
                            int length = (buffer[0] << 8);
                            length = length | buffer[1];
                            stream.Write(buffer, 2, length);

                            reply = _client.ReadAllManagers(new ReadAllManagersRequest(), null, DateTime.UtcNow.AddMilliseconds(60000), default);
                            if (reply.FileBytes != null)
                                buffer = reply.FileBytes.ToByteArray();
                            else
                                buffer = null;
                        }

                        if (stream != null)
                        {
                            stream.Seek(0, SeekOrigin.Begin);
                            // The stream is rewound so deserialization reads the whole gathered
                            // payload. The return still runs both finally blocks, so Finalize and
                            // the mutex release happen before the caller gets the array.
                            string[] ret = ProtoBuf.Serializer.Deserialize<string[]>(stream);
                            return ret;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, e, "TagsClientEngine.GetManagers - Internal");
                    }
                }
                finally
                {
                    // This runs after any outcome of the reading block. If it throws, even while a
                    // result is being returned, the outer catch logs the exception and the method
                    // returns the empty array instead.
                    _client.FinalizeGetManagers(
                        new FinalizeGetManagersRequest(),
                        null,
                        DateTime.UtcNow.AddMilliseconds(60000),
                        default
                    );

                    if (stream != null)
                    {
                        stream.Close();
                        stream.Dispose();
                        stream = null;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, e, "TagsClientEngine.GetManagers");
            }
            finally
            {
                if (mutex != null)
                {
                    // The mutex stays null if the constructor threw, so release is attempted only
                    // after the mutex was obtained.
                    mutex.ReleaseMutex();
                    mutex = null;
                }
            }

            return EmptyStrArr;
        }

        /// <summary>
        /// This follows the same steps as GetManagers, using a separate mutex name and the UDT
        /// calls. Its stream is local to the inner try, so the finally only calls FinalizeGetUDTs
        /// and does not close the stream.
        /// </summary>
        public string[] GetUDTs()
        {
            if (IsEnabledLoop())
                return EmptyStrArr;

            Mutex mutex = null;
            try
            {
                mutex = new Mutex(true, _globalMutexGetUDTsName, out bool createdNew);
                if (!createdNew)
                    mutex.WaitOne();

                if (!_client.InitGetUDTs(
                    new InitGetUDTsRequest(),
                    null,
                    DateTime.UtcNow.AddMilliseconds(60000),
                    default).HasInitialized
                )
                    return EmptyStrArr;

                try
                {
                    try
                    {
                        Stream stream = new MemoryStream();
                        byte[] buffer = null;
                        var reply = _client.ReadAllUDTs(new ReadAllUDTsRequest(), null, DateTime.UtcNow.AddMilliseconds(60000), default);
                        if (reply.FileBytes != null)
                            buffer = reply.FileBytes.ToByteArray();
                        else
                            stream = null;

                        while (buffer != null && buffer.Length != 0)
                        {
                            int length = (buffer[0] << 8);
                            length = length | buffer[1];
                            stream.Write(buffer, 2, length);

                            reply = _client.ReadAllUDTs(new ReadAllUDTsRequest(), null, DateTime.UtcNow.AddMilliseconds(60000), default);
                            if (reply.FileBytes != null)
                                buffer = reply.FileBytes.ToByteArray();
                            else
                                buffer = null;
                        }

                        if (stream != null)
                        {
                            stream.Seek(0, SeekOrigin.Begin);
                            string[] ret = ProtoBuf.Serializer.Deserialize<string[]>(stream);
                            return ret;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, e, "TagsClientEngine.GetUDTs - Internal");
                    }
                }
                finally
                {
                    _client.FinalizeGetUDTs(
                        new FinalizeGetUDTsRequest(),
                        null,
                        DateTime.UtcNow.AddMilliseconds(60000),
                        default
                    );
                }
            }
            catch (Exception e)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, e, "TagsClientEngine.GetUDTs");
            }
            finally
            {
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                    mutex = null;
                }
            }

            return EmptyStrArr;
        }
    }
}
