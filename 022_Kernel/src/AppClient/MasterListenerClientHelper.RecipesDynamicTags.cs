using Google.Protobuf;
using Grpc.Core;
using GrpcProto.Protos;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static System.Net.Mime.MediaTypeNames;

namespace Kernel.AppClient
{
    public partial class MasterListenerClientHelper
    {
        #region Operation
        public bool UploadRecipeFile(string projectName, string filePath, byte[] fileContent)
        {
            bool isRelative = false;
            string fileDir;
            try
            {
                // A null content means nothing to upload and reports failure without contacting
                // the server.
                if (fileContent == null)
                {
                    return false;
                }
                else
                {
                    fileDir = filePath;
                    // Paths under the project root are sent relative to it, with IsRelativePath
                    // set, so the server can resolve them against its own project location.
                    if (fileDir.StartsWith(Paths.ProjectPath))
                    {
                        fileDir = filePath.Replace(Paths.ProjectPath, "");
                        isRelative = true;
                    }

                }

                UploadRecipeFileReply reply = Client.UploadRecipeFile(new UploadRecipeFileRequest()
                {
                    ProjectName = projectName,
                    FilePath = fileDir,
                    IsRelativePath = isRelative,
                    FileContent = ByteString.CopyFrom(fileContent)
                });
                return reply.HasUploaded;

            }
            catch
            {
                // On any failure the cached _masterClient is cleared before reporting false.
                _masterClient = null;
                return false;
            }

        }
        /// <summary>
        /// async void: callers cannot await completion or observe errors, and every exception,
        /// including stream and file failures, is swallowed by the empty catch.
        /// </summary>
        // Left out (#if false): this copy downloads alarm files into a viewer's resource folder and reports to its status
        // bar; the runtime's recipe synchronisation takes the recipe files through BringRecipeFilesAsync (MasterListenerClientHelper.BringRecipeFiles.cs).
#if false
        public async void DownloadRecipeFiles(List<string> paths)
        {

            try
            {
                // Uses the alarm download call with a fixed project name; the reply stream may
                // carry several batches, each processed in turn.
                var call = Client.DownloadAlarmFiles(new DownloadAlarmFilesRequest
                {
                    ProjectName = "?",
                    FilePaths = { paths }
                });

                while (await call.ResponseStream.MoveNext())
                {
                    DownloadAlarmFilesReply item = call.ResponseStream.Current;
                    //dic存储报警文件修改时间 Key:FilePath Value:LastWrite
                    Dictionary<string, long> dic = item.FileSignatures.ToDictionary(a => a.FilePath,
                                                                                    a => a.LastWrite);

                    // Target folder is rebuilt per reply; it is created when missing so the writes
                    // below have a parent.
                    string dir = Paths.ResourceDir + @"Alarm\ServerRelated\";
                    if (Directory.Exists(dir))
                    {
                        //读本地文件报警修改时间
                        DirectoryInfo di = new DirectoryInfo(dir);
                        foreach (FileInfo fi in di.GetFiles())
                        {
                            // Local files keyed by name are compared with the server's last-write
                            // ticks; a mismatch deletes the copy and appends its name to paths,
                            // while files the server does not list are removed outright.
                            if (dic.TryGetValue(fi.Name, out long value))
                            {
                                //判断是否更新文件
                                if (fi.LastWriteTime.Ticks != value)
                                {
                                    //删除本地不一致文件
                                    File.Delete(fi.FullName);
                                    //添加不一致文件到请求队列
                                    paths.Add(fi.Name);
                                }
                            }
                            else
                            {
                                FileHelper.DeleteFileOrDirectory(fi.FullName);
                            }
                        }
                    }
                    else Directory.CreateDirectory(dir);



                    foreach (var file in item.Files)
                    {
                        string fileDir = dir + file.FilePath;
                        string folderDir = dir + file.FolderPath;
                        // Stops writing as soon as the station is in local mode, leaving any
                        // remaining files of this reply unwritten.
                        if (ConnectionStatus.Local == true)
                        {
                            return;
                        }
                        // Sets the status text only when it differs from the untranslated message,
                        // so a translated text is reassigned on every file.
                        if (statusBar.InfoText != "Alarm files are activated, \n please Check them") statusBar.InfoText = LanguageMediator.Translate("Alarm files are activated," + "\n" + " please Check them");

                        // Server-supplied paths are joined onto the local alarm folder, so any
                        // entry whose file or folder resolves outside it is skipped rather than
                        // written.
                        if (!IsWithinAlarmFolder(dir, fileDir) || !IsWithinAlarmFolder(dir, folderDir))
                        {
                            continue;
                        }

                        if (!Directory.Exists(folderDir))
                        {
                            Directory.CreateDirectory(folderDir);
                        }
                        string strDirectoryName = Path.GetDirectoryName(fileDir);
                        if (!Directory.Exists(strDirectoryName))
                        {
                            Directory.CreateDirectory(strDirectoryName);
                        }
                        // Create truncates any existing file, so no old trailing bytes remain.
                        using (FileStream fs = new FileStream(fileDir, FileMode.Create, FileAccess.Write))
                        {
                            byte[]? buffers = file.FileContent.ToByteArray();
                            await fs.WriteAsync(buffers.AsMemory());
                            await fs.FlushAsync();
                            fs.Flush();
                        }



                    }


                }
            }
            catch
            { }

        }

        /// <summary>
        /// Treats a path as inside baseDir only if, after full normalisation, it equals the base or
        /// starts with the base plus a separator; this rejects "..\" escapes and sibling folders
        /// whose names merely begin with the base name, e.g. "ServerRelatedX".
        /// </summary>
#endif
        private static bool IsWithinAlarmFolder(string baseDir, string path)
        {
            string fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Equals(fullPath, fullBase, StringComparison.OrdinalIgnoreCase)
                || fullPath.StartsWith(fullBase + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region----------------增加点,清除点,重置冗余点位站位,获取冗余点位数量等------------------
        /// <summary>
        /// Add, clear and remove are fire-and-forget: failures are silently ignored, so callers get
        /// no confirmation the redundant server applied the change.
        /// </summary>
        public void AddDynamicTag(string vectorName, Dictionary<string, object> properties)
        {
            try
            {
                var addProperties = ProtobufConverter.ConvertToMapField(properties);
                Client.AddDynamicTagToRedundant(new AddDynamicTagToRedundantRequest
                {
                    VectorName = vectorName,
                    Properties = { addProperties }
                });
            }
            catch
            {
            }
        }
        public void ClearDynamicTag(string vectorName)
        {
            try
            {
                Client.ClearDynamicTagToRedundant(new ClearDynamicTagToRedundantRequest { VectorName = vectorName });
            }
            catch
            {
            }
        }
        public void RemoveDynamicTag(string vectorName, int index)
        {
            try
            {
                Client.RemoveDynamicTagToRedundant(new RemoveDynamicTagToRedundantRequest { VectorName = vectorName ,Index=index});
            }
            catch
            {
            }
        }
        
        public RedundancyLicenseInfo GetRedundancyLicenseInfo()
        {
            RedundancyLicenseInfo redundancyLicense= null;
            try
            {
                // Deadline is ten seconds from now in UTC; expiry raises an RpcException, which
                // ends in the catch below.
                GetRedundancyLicenseInfoReply res = Client.GetRedundancyLicenseInfo(new GetRedundancyLicenseInfoRequest(),null,DateTime.UtcNow.AddMilliseconds(10000));

                redundancyLicense = new RedundancyLicenseInfo
                {
                    NumberOfTags = res.NumberOfTags,
                    NumberOfClients = res.NumberOfClients,
                    LicenseType = res.LicenseType,
                    LicenseVersion=res.LicenseVersion
                };
                return redundancyLicense;
            }
            catch
            {
                _masterClient = null;
                redundancyLicense = null;
            }
            // Returns null whenever the call or mapping failed.
            return redundancyLicense;
        }
     

        #endregion
    }
}
