/*
 * Reads a file from a file service as gzip data split into length-prefixed chunks, joins the
 * chunks, decompresses them and becomes a MemoryStream over the result, positioned at zero.
 * Streams flagged as images also store their bytes in a static, case-insensitive cache keyed by
 * file name. VerifyImagesCache serves read-only streams from that cache, and ClearImagesCache
 * drops it. A method given no client creates its own and closes it when done.
 */
using Kernel.Clients;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Kernel.AppClient
{
    public class RStream : MemoryStream
    {
        /// <summary>
        /// Shared by all instances. ClearImagesCache sets it to null, and VerifyImagesCache
        /// recreates it empty.
        /// </summary>
        static Dictionary<string, byte[]> images;
        static RStream()
        {
            images = new Dictionary<string, byte[]>(StringComparer.InvariantCultureIgnoreCase);
        }

        public static void VerifyImagesCache(string file, out Stream imageStream)
        {
            // A cleared cache is recreated empty, so this call reports a miss.
            if (images == null)
            {
                images = new Dictionary<string, byte[]>(StringComparer.InvariantCultureIgnoreCase);
                imageStream = null;
                return;
            }
            byte[] bytes;
            if (images.TryGetValue(file, out bytes))
            {
                // Wraps the cached array without copying it; passing false makes the stream
                // read-only, so callers cannot change the cached image.
                imageStream = new MemoryStream(bytes, false);
                return;
            }
            imageStream = null;
        }

        public RStream(string file, FileServiceClients client = null, bool isImageStream = false)
        {
            bool isClientTemp = false;
            if (client == null)
            {
                client = new FileServiceClients();
                isClientTemp = true;
            }
            try
            {
                if (!client.OpenFile(file))
                {
                    if (isClientTemp)
                        CloseClient(client);
                    throw new IOException("Fail to open file");
                }
                using (var ms = new MemoryStream())
                {
                    var bytes = client.Read(file);
                    while (bytes != null && bytes.Length > 0)
                    {
                        // Each chunk starts with a two-byte big-endian payload length. For
                        // example, header bytes 0x01 and 0x2C give 256 + 44 = 300 bytes, copied
                        // from offset 2. A null or empty read ends the loop.
                        var length = (bytes[0] << 8) | bytes[1];
                        ms.Write(bytes, 2, length);
                        bytes = client.Read(file);
                    }
                    client.CloseFile(file);
                    // Rewinds so the decompressor reads the joined data from its start.
                    ms.Position = 0;

                    bytes = new byte[16384];
                    using (var gz = new GZipStream(ms, CompressionMode.Decompress))
                    {
                        // Copies the decompressed output into this stream in 16 KB blocks until
                        // Read returns 0.
                        var temp = gz.Read(bytes, 0, 16384);

                        if (temp > 0)
                            Write(bytes, 0, temp);
                        while (temp > 0)
                        {
                            temp = gz.Read(bytes, 0, 16384);
                            if (temp > 0)
                                Write(bytes, 0, temp);
                        }
                        gz.Close();
                    }
                    ms.Close();
                    // Rewinds so callers read from the beginning; ToArray copies the whole content
                    // whatever the position.
                    Position = 0;
                    if (isImageStream && !images.ContainsKey(file))
                        images.Add(file, ToArray());
                }
            }
            catch (Exception ex)
            {
                // Not thrown: ViewerTagManager.Init reads the project through an RStream and goes
                // on when the runtime cannot serve it.
                Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex, "RStream");
            }
            finally
            {
                // Only a client created here is closed; a caller's client stays open.
                if (isClientTemp)
                {
                    CloseClient(client);
                    client = null;
                }
            }

        }

        public static void ClearImagesCache()
        {
            if (images != null)
            {
                images.Clear();
                images = null;
            }
        }
        public static bool FileExists(string file, FileServiceClients client = null)
        {
            bool isClientTemp = false;
            if (client == null)
            {
                client = new FileServiceClients();
                isClientTemp = true;
            }
            // Any exception from the service is swallowed and reported as the file not existing.
            try
            {
                return client.FileExists(file);
            }
            catch { }
            finally
            {
                if (isClientTemp)
                {
                    CloseClient(client);
                    client = null;
                }
            }

            return false;
        }

        private static void CloseClient(FileServiceClients client)
        {
            client.Close();
        }
    }
}
