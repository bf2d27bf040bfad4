using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;
using GrpcProto.Protos;
using CS = ConfigSuite;
using KERNEL = Kernel.Helpers;
using A = Kernel.Alarm;
using KERNELPROJ = Kernel.ProjectInfo;
using H = Kernel.History;
using WPFHelpers.Dialogs;

namespace GrpcService.Services
{
    public partial class MasterListenerService : MasterListener.MasterListenerBase
    {
        #region Methods

        public static Dictionary<string, long> GetPrioritaryInfo(KERNEL.PrioritaryTypesEnum type)
        {
            Dictionary<string, long> hashList = new Dictionary<string, long>();

            string folder, extExp;

            switch (type)
            {
                case KERNEL.PrioritaryTypesEnum.Alarm:
                    folder = "Alarms";
                    extExp = "ALR";
                    break;

                case KERNEL.PrioritaryTypesEnum.Event:
                    folder = "Alarms";
                    extExp = "EV";
                    break;

                case KERNEL.PrioritaryTypesEnum.History:
                    folder = "History";
                    extExp = "HF";
                    break;

                default:
                    return hashList;
            }

            string alarmsPath = KERNEL.Paths.AppendProjectPath(folder);

            if (Directory.Exists(alarmsPath))
            {
                DirectoryInfo alarmsFolder = new DirectoryInfo(alarmsPath);

                List<FileInfo> alarmsFiles = alarmsFolder.GetFiles("*." + extExp, SearchOption.AllDirectories).ToList();

                foreach (FileInfo af in alarmsFiles)
                {
                    string afName = af.Name;
                    if (afName.Contains("_"))
                    {
                        afName = afName.Split("_")[0];
                    }

                    using (FileStream alarmHistoryStream = new FileStream(af.FullName, FileMode.Open,FileAccess.Read,FileShare.Read))
                    {
                        switch (type)
                        {
                            case KERNEL.PrioritaryTypesEnum.Alarm:
                                using (StreamReader sr = new StreamReader(alarmHistoryStream))
                                {
                                    while (!sr.EndOfStream)
                                    {
                                        string line = sr.ReadLine();
                                        var deserializedAlarmItem = Kernel.Alarm.AlarmEngItem.Deserialize(line);
                                        if (deserializedAlarmItem != null)
                                        {
                                            if (!string.IsNullOrEmpty(deserializedAlarmItem.TagName))
                                            {
                                                if (hashList.ContainsKey(afName))
                                                {
                                                    if (hashList[afName] < deserializedAlarmItem.OrderTime.Ticks)
                                                    {
                                                        hashList[afName] = deserializedAlarmItem.OrderTime.Ticks;
                                                    }
                                                }
                                                else
                                                {
                                                    hashList.Add(afName, deserializedAlarmItem.OrderTime.Ticks);
                                                }
                                            }
                                        }
                                    }
                                }
                                break;

                            case KERNEL.PrioritaryTypesEnum.Event:
                                using (StreamReader sr = new StreamReader(alarmHistoryStream))
                                {
                                    while (!sr.EndOfStream)
                                    {
                                        string line = sr.ReadLine();
                                        var deserializedAlarmItem = Kernel.Alarm.EventEngItem.Deserialize(line);
                                        if (deserializedAlarmItem != null)
                                        {
                                            if (hashList.ContainsKey(afName))
                                            {
                                                if (hashList[afName] < deserializedAlarmItem.OrderTime.Ticks)
                                                {
                                                    hashList[afName] = deserializedAlarmItem.OrderTime.Ticks;
                                                }
                                            }
                                            else
                                            {
                                                hashList.Add(afName, deserializedAlarmItem.OrderTime.Ticks);
                                            }
                                        }
                                    }
                                }
                                break;

                            case KERNEL.PrioritaryTypesEnum.History:
                                var deserializedHistoryItems = ProtoBuf.Serializer
                                .DeserializeItems<Kernel.History.HistoryEngItem>(alarmHistoryStream, ProtoBuf.PrefixStyle.Base128, 0).ToList();

                                if (deserializedHistoryItems != null && deserializedHistoryItems.Count > 0)
                                {
                                    long lastHistHour = deserializedHistoryItems[deserializedHistoryItems.Count - 1].Timestamp;

                                    if (hashList.ContainsKey(afName))
                                    {
                                        if (hashList[afName] < lastHistHour)
                                        {
                                            hashList[afName] = lastHistHour;
                                        }
                                    }
                                    else
                                    {
                                        hashList.Add(afName, lastHistHour);
                                    }
                                }
                                break;
                        }
                    }
                }
            }

            return hashList;
        }

        public override Task<UploadAlarmHistoryFileReply> UploadAlarmHistoryFile(UploadAlarmHistoryFileRequest request, ServerCallContext context)
        {
            bool hasUploded = false;
            try
            {
                string projectPath = KERNEL.Paths.ProjectPath;
                if (!Directory.Exists(projectPath))
                {
                    Directory.CreateDirectory(projectPath);
                }

                string alarmPath = KERNEL.Paths.AlarmsPath;
                if (!Directory.Exists(alarmPath))
                {
                    Directory.CreateDirectory(alarmPath);
                }

                string fullPath = "";

                if (Path.GetExtension(request.FileName).ToUpper().Equals(".ALR") && IsUnderFolder(alarmPath, Path.Combine(alarmPath, request.FileName)))
                {
                    fullPath = Path.Combine(alarmPath, request.FileName+"_redundancy");
                    if (!Directory.Exists(Path.GetDirectoryName(fullPath)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                    }

                    byte[] byteArray = request.FileContent.ToByteArray();

                    FileStream fileStream = new FileStream(fullPath, FileMode.Append);
                    fileStream.Write(byteArray, 0, byteArray.Length);
                    fileStream.Close();
                    fileStream.Dispose();
                    fileStream = null;
                    hasUploded = true;
                }
                else
                {
                    hasUploded = false;
                }
            }
            catch (Exception)
            {
                hasUploded = false;
            }

            KERNEL.RedundancyHelper.HasALRFileToProcess = true;

            return Task.FromResult(new UploadAlarmHistoryFileReply
            {
                HasUploaded = hasUploded
            });
        }

             
#if false // repeat of MasterListenerService.AlarmEventStreams.cs DownloadAlarmFilesStream (the client sends AlarmFilesNames and reads Items)
        public override async Task DownloadAlarmFilesStream(DownloadAlarmFilesRequest request, IServerStreamWriter<DownloadAlarmFilesReply> responseStream,ServerCallContext context)
        {
            string alarmRelPath = System.IO.Path.Combine(KERNEL.Paths.AlarmsFolder, request.FileName);
            string alarmFullPath = Path.Combine(GetLocalServerIp(), alarmRelPath);

            if (IsUnderFolder(Path.Combine(GetLocalServerIp(), KERNEL.Paths.AlarmsFolder), alarmFullPath) && File.Exists(alarmFullPath))
            {
                using (FileStream fileStream = new FileStream(alarmFullPath, FileMode.Open,
                       FileAccess.Read, FileShare.Read, 1024*1024))
                {
                    int bytesRead;
                    byte[] buffer = new byte[1024];
                    while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        var resp = new DownloadAlarmFilesReply
                        {
                            FileContent = ByteString.CopyFrom(buffer, 0, bytesRead),
                            FileName = alarmRelPath
                        };
                        await responseStream.WriteAsync(resp);
                    }
                }
            }
        }
#endif

        public override Task<UploadEventHistoryFileReply> UploadEventHistoryFile(UploadEventHistoryFileRequest request, ServerCallContext context)
        {
            bool hasUploded = false;
            try
            {
                string projectPath = KERNEL.Paths.ProjectPath;
                if (!Directory.Exists(projectPath))
                {
                    Directory.CreateDirectory(projectPath);
                }

                string alarmPath = KERNEL.Paths.AlarmsPath;
                if (!Directory.Exists(alarmPath))
                {
                    Directory.CreateDirectory(alarmPath);
                }

                string fullPath = "";

                if (Path.GetExtension(request.FileName).ToUpper().Equals(".EV") && IsUnderFolder(alarmPath, Path.Combine(alarmPath, request.FileName)))
                {
                    fullPath = Path.Combine(alarmPath, request.FileName+"_redundancy");
                    if (!Directory.Exists(Path.GetDirectoryName(fullPath)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                    }

                    byte[] byteArray = request.FileContent.ToByteArray();

                    FileStream fileStream = new FileStream(fullPath, FileMode.Append);
                    fileStream.Write(byteArray, 0, byteArray.Length);
                    fileStream.Close();
                    fileStream.Dispose();
                    fileStream = null;
                    hasUploded = true;
                }
                else
                {
                    hasUploded = false;
                }
            }
            catch (Exception)
            {
                hasUploded = false;
            }

            KERNEL.RedundancyHelper.HasEVFileToProcess = true;

            return Task.FromResult(new UploadEventHistoryFileReply
            {
                HasUploaded = hasUploded
            });
        }
        
#if false // repeat of MasterListenerService.AlarmEventStreams.cs DownloadEventFilesStream (the client sends EventFilesNames and reads Items)
        public override async Task DownloadEventFilesStream(DownloadEventFilesRequest request, IServerStreamWriter<DownloadEventFilesReply> responseStream,ServerCallContext context)
        {
            string eventRelPath = System.IO.Path.Combine(KERNEL.Paths.AlarmsFolder, request.FileName);
            string eventFullPath = Path.Combine(GetLocalServerIp(), eventRelPath);

            if (File.Exists(eventFullPath))
            {
                using (FileStream fileStream = new FileStream(eventFullPath, FileMode.Open,
                       FileAccess.Read, FileShare.Read, 1024*1024))
                {
                    int bytesRead;
                    byte[] buffer = new byte[1024];
                    while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        var resp = new DownloadEventFilesReply
                        {
                            FileContent = ByteString.CopyFrom(buffer, 0, bytesRead),
                            FileName = eventRelPath,
                        };
                        await responseStream.WriteAsync(resp);
                    }
                }
            }
        }
#endif

        public override Task<GetRunningProjectInfoReply> GetRunningProjectInfo(GetRunningProjectInfoRequest request, ServerCallContext context)
        {
            string runningProjectName = "";

            if (KERNEL.RedundancyHelper.MasterInfo != null)
            {
                runningProjectName = KERNEL.RedundancyHelper.MasterInfo.ProjInfo.ProjectName;
            }

            bool isAppRedundant = (CS.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting != null && CS.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting.IsAppRedundant);

            GetRunningProjectInfoReply reply = new GetRunningProjectInfoReply
            {
                IsAppRedundant = isAppRedundant,
                ProjectName = runningProjectName
            };

            if (isAppRedundant)
            {
                reply.ServerIP1 = CS.ProjectSettings.ProjectSettingsHandler.Server1;
                reply.ServerIP2 = CS.ProjectSettings.ProjectSettingsHandler.Server2;
                reply.Port = CS.ProjectSettings.ProjectSettingsHandler.Port.Value;
                reply.OtherServerStatus = (int)KERNEL.RedundancyHelper.OtherServerStatus;
            }

            return Task.FromResult(reply);
        }

        public override Task<GetRunningProjectNameReply> GetRunningProjectName(GetRunningProjectNameRequest request, ServerCallContext context)
        {
            string runningProjectName = "";

            if (KERNEL.RedundancyHelper.MasterInfo != null)
            {
                runningProjectName = KERNEL.RedundancyHelper.MasterInfo.ProjInfo.ProjectName;
            }

            return Task.FromResult(new GetRunningProjectNameReply
            {
                ProjectName = runningProjectName
            });
        }

        public override Task<SetProjectNameReply> SetProjectName(SetProjectNameRequest request, ServerCallContext context)
        {
            ApplyProjectName(request.ProjectName);

            return Task.FromResult(new SetProjectNameReply());
        }

        private void ApplyProjectName(string projName)
        {
            KERNEL.RedundancyHelper.RedundancyLastProject = projName;
            KERNEL.Paths.Project = Path.Combine(KERNEL.RedundancyHelper.RedundancyProjectsPath, projName + System.IO.Path.DirectorySeparatorChar + projName + ".prj");
        }

        public override Task<GetLastProjectReply> GetLastProject(GetLastProjectRequest request, ServerCallContext context)
        {
            return Task.FromResult(new GetLastProjectReply
            {
                ProjectName = KERNEL.RedundancyHelper.RedundancyLastProject
            });
        }

        public override Task<SetProjectsPathReply> SetProjectsPath(SetProjectsPathRequest request, ServerCallContext context)
        {
            KERNEL.RedundancyHelper.RedundancyProjectsPath = request.ProjectsPath;

            return Task.FromResult(new SetProjectsPathReply());
        }

        public override Task<SaveProjectReply> SaveProject(SaveProjectRequest request, ServerCallContext context)
        {
            ExtractProjectArchive(request.ProjectBytes.ToByteArray());

            return Task.FromResult(new SaveProjectReply());
        }

        public override Task<DownloadRedudancyProjectReply> DownloadRedudancyProject(DownloadRedudancyProjectRequest request, ServerCallContext context)
        {
            KERNEL.RedundancyHelper.RequestRedundancyProject = true;

            return Task.FromResult(new DownloadRedudancyProjectReply());
        }

        public override Task<RequestRedundancyProjectReply> RequestRedundancyProject(RequestRedundancyProjectRequest request, ServerCallContext context)
        {
            KERNEL.RedundancyHelper.NeedToSendRedundancyProject = true;

            return Task.FromResult(new RequestRedundancyProjectReply());
        }

        private static bool IsUnderFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private string GetLocalServerIp()
        {
            string hostname = "";
            hostname = Dns.GetHostName();

            IPHostEntry iphostentry = Dns.GetHostEntry(hostname);
            IPAddress[] ipa = iphostentry.AddressList;

            if (ipa.Length > 0)
            {
                if (ipa.Length >= 2)
                {
                    return ipa[ipa.Length - 1].ToString();
                }
            }
            return "127.0.0.1";
        }

        private void ExtractProjectArchive(byte[] fullByteArray)
        {
            try
            {
                if (memoryBuffer == null)
                {
                    memoryBuffer = new MemoryStream();
                }

                int len = (fullByteArray[0] << 8) | fullByteArray[1]; //Esperando 2 bytes de comprimento

                if (len > 0)
                {
                    memoryBuffer.Write(fullByteArray, 2, len);
                }
                else
                {
                    memoryBuffer.Position = 0;

                    string separator = Path.DirectorySeparatorChar.ToString();
                    string folder = Kernel.Helpers.Paths.ProjectPath;

                    if (Kernel.Helpers.Paths.ProjectPath.EndsWith(separator))
                    {
                        folder = Kernel.Helpers.Paths.ProjectPath.Substring(0,
                            Kernel.Helpers.Paths.ProjectPath.Length - separator.Length);
                    }

                    string fullPath = Path.Combine(folder, "svRedProject.zip");

                    try
                    {
                        if (!Directory.Exists(folder))
                        {
                            Directory.CreateDirectory(folder);
                        }

                        if (File.Exists(fullPath))
                        {
                            File.Delete(fullPath);
                        }

                        FileStream projectFile = new FileStream(fullPath, FileMode.Create, FileAccess.ReadWrite);
                        memoryBuffer.WriteTo(projectFile);
                        projectFile.Close();

                        ZipFile.ExtractToDirectory(fullPath, folder, true);
                    }
                    catch (Exception e)
                    {
                        Kernel.Helpers.RuntimeLogger.Log(CS.ProjectSettings.LogLevel.MessageSeverity.Error,
                       new Kernel.Messages.MessageData(
                           string.Format(CS.Internationalization.StringTable.RedundancyServer_ErrorExtractProject,
                           Kernel.Helpers.Paths.ProjectPath, e.Message), e.Source));
                        return;
                    }
                    finally
                    {
                        if (File.Exists(fullPath))
                        {
                            File.Delete(fullPath);
                        }

                        memoryBuffer.Close();
                        memoryBuffer.Dispose();
                        memoryBuffer = null;
                    }

                    Kernel.ProjectInfo.ProjectInfo projectInfo = new Kernel.ProjectInfo.ProjectInfo();
                    string projInfoPath = Kernel.Helpers.Paths.ProjectPath +
                                    System.IO.Path.DirectorySeparatorChar + "ProjectInfo" +
                                    System.IO.Path.DirectorySeparatorChar + "ProjectInfo.proj";

                    projectInfo.Open(projInfoPath);

                    Kernel.ProjectInfo.ProjectInfo.Info = projectInfo;

                    bool initializedProject = CS.ProjectSettings.ProjectSettingsHandler.initProjectSettings(Kernel.Helpers.Paths.Project);

                    if (!initializedProject)
                    {
                        CustomMessageBox.Show(CS.Internationalization.StringTable.Error_HashDoesntMatch_DlgMsg, CS.Internationalization.StringTable.Error_HashDoesntMatch_DlgTitle, System.Windows.MessageBoxButton.OK);
                    }

                    InvokeProjectSavedHandlers();
                }
            }
            catch (Exception ex)
            {
                Kernel.Helpers.RuntimeLogger.Log(CS.ProjectSettings.LogLevel.MessageSeverity.Error,
                           new Kernel.Messages.MessageData(
                               string.Format(CS.Internationalization.StringTable.RedundancyServer_ErrorSaveProject,
                               Kernel.Helpers.Paths.ProjectPath, ex.Message), ex.Source));
            }
        }
        #endregion
        

        #region IRedundancyTransferFiles impl

        public override Task<SetLoggerPathReply> SetLoggerPath(SetLoggerPathRequest request, ServerCallContext context)
        {
            Kernel.Helpers.Paths.RedundancyLoggerPath = request.LoggerPath;
            return Task.FromResult(new SetLoggerPathReply());
        }

        #endregion

        public override Task<UploadRecipeFileReply> UploadRecipeFile(UploadRecipeFileRequest request, ServerCallContext context)
        {
            bool hasUploded = false;
            try
            {
                string fullPath;
                if (request.IsRelativePath)
                {
                    fullPath = Path.Combine(Kernel.Helpers.Paths.ProjectPath, request.FilePath);
                }
                else
                {
                    fullPath = request.FilePath;
                }

                string directoryPath = Path.GetDirectoryName(fullPath);
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                if (Directory.Exists(directoryPath))
                {
                    if(File.Exists(fullPath))
                    {
                        File.Delete(fullPath);
                    }

                    byte[] byteArray = request.FileContent.ToByteArray();
                    using (var fileStream = new FileStream(fullPath, FileMode.Create))
                    {
                        fileStream.Write(byteArray, 0, byteArray.Length);
                    }
                    hasUploded = true;
                }
                else
                {
                    hasUploded = false;
                }
            }
            catch
            {
                hasUploded = false;
            }

            return Task.FromResult(new UploadRecipeFileReply
            {
                HasUploaded = hasUploded
            });
        }
    }
}
