/*
 * Packs the project folder into an in-memory zip and streams it to the other redundancy server in
 * length-prefixed chunks, logging the start, any failure and the end. Entries under Backups or
 * web, and names ending in HF, are left out. When the other server reports Linux, backslashes in
 * entry names and source paths become forward slashes.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.AppClient;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Loader;

namespace Kernel.Helpers
{
    /// <summary>
    /// Projeler ile ilgili fonksiyonları kapsamaktadır
    /// </summary>
    public abstract class ProjectHelper
    {
        static ProjectHelper()
        {
        }

        #region Protected Section

        #region Redundancy

        /// <summary>
        /// Projeyi yedek sunucuya gönderir
        /// </summary>
        public static void SendRedundancyProject()
        {
            // The first two bytes of each chunk hold the payload length, so each chunk carries at
            // most 4093 bytes of archive data.
            var buffer = new byte[4095];

            // This client is used both to ask the other server's OS and to upload every chunk.
            var masterListenServerClient = new MasterListenerClientHelper(MasterListenerClientHelper.GetOtherServerIP());

            RuntimeLogger.Log(LogLevel.MessageSeverity.INFORMATION, RuntimeSource.RedundancyIHM, StringTable.Redundancy_StartSendProject);

            String ErrorMessage = "";
            try
            {
                bool result = false;
                bool isLinux = false;

                var projectFiles = Directory.GetFiles(Paths.ProjectPath, "*", SearchOption.AllDirectories);
                // Entry names are relative to the project path and index-aligned with
                // projectFiles; the loop relies on both arrays matching position by position.
                var projectFilesNames = BackupHelper.GetEntryNames(projectFiles, Paths.ProjectPath, true);

                isLinux = masterListenServerClient.IsRedundancyServerLinux();
                using (MemoryStream stream = new MemoryStream())
                {
                    // leaveOpen is true so the memory stream can still be read after disposing the
                    // archive, which writes the zip's central directory.
                    using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                    {
                        try
                        {
                            int x = 0;
                            while (x < projectFiles.Length)
                            {
                                // The three checks below are case-insensitive and skip a file by
                                // advancing x without adding an entry.
                                if (projectFilesNames[x].StartsWith(@"Backups" + Path.DirectorySeparatorChar, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    x++;
                                    continue;
                                }

                                if ((projectFilesNames[x].StartsWith(@"web" + Path.DirectorySeparatorChar,
                                    StringComparison.InvariantCultureIgnoreCase)))
                                {
                                    x++;
                                    continue;
                                }

                                if (projectFilesNames[x].ToUpper().EndsWith("HF".ToUpper()))
                                {
                                    x++;
                                    continue;
                                }

                                if (isLinux)
                                {
                                    // Rewriting both arrays keeps each entry name and its source
                                    // path consistent for a Linux receiver.
                                    projectFilesNames[x] = projectFilesNames[x].Replace("\\", "/");
                                    projectFiles[x] = projectFiles[x].Replace("\\", "/");
                                }

                                zip.CreateEntryFromFile(projectFiles[x], projectFilesNames[x], CompressionLevel.Fastest);
                                x++;
                            }

                        }
                        finally
                        {
                            zip.Dispose();
                        }
                    }

                    // Rewinds the stream so reading starts at the beginning of the finished
                    // archive.
                    stream.Position = 0;
                    result = false;
                    bool finished = false;
                    int numBytesRead;
                    while (!finished)
                    {
                        // The length goes big-endian into bytes 0 and 1: reading 4093 bytes gives
                        // 0x0F, 0xFD. The whole 4095-byte buffer is sent every time. Once the
                        // stream is exhausted, a chunk with length 0 is sent and the loop stops;
                        // it also stops as soon as SaveProject returns false.
                        numBytesRead = stream.Read(buffer, 2, buffer.Length - 2);
                        buffer[0] = (byte)((numBytesRead & 0xff00) >> 8);
                        buffer[1] = (byte)(numBytesRead & 0x00ff);
                        result = masterListenServerClient.SaveProject(buffer);
                        if (numBytesRead == 0 || !result)
                        {
                            finished = true;
                        }
                    }

                    // A failed upload returns here, so the finish message is not logged.
                    if (!result)
                    {
                        ErrorMessage =
                            string.Format(StringTable.Redundancy_ErrorSendProject, StringTable.RedudancyServer_Lost_Communication);
                        RuntimeLogger.Log(LogLevel.MessageSeverity.WARNING, RuntimeSource.RedundancyIHM, ErrorMessage);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is logged as a warning, then execution still reaches the finish log
                // below.
                RuntimeLogger.Log(LogLevel.MessageSeverity.WARNING, RuntimeSource.RedundancyIHM, String.Format(StringTable.Redundancy_ErrorSendProject, ex.Message));
            }
            RuntimeLogger.Log(LogLevel.MessageSeverity.INFORMATION, RuntimeSource.RedundancyIHM, StringTable.Redundancy_FinishSendProject);
        }
        #endregion Redundancy

        #endregion Protected Section
    }
}
