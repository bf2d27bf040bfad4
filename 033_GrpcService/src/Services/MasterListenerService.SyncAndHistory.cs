/*
 * Serves the redundancy side of the master listener, where a caller pushes or pulls project
 * settings, tag values with alarm state, dynamic tag vectors and history files. Tag values travel
 * as maps from tag name to lists of string key/value pairs: SendTagValues builds such a snapshot,
 * and ProcessTagValues applies one, then marks the server as having received tags and runs the
 * standby handlers. History files are uploaded by appending chunks to a _redundancy copy, listed
 * with their sizes, and downloaded in BufferSize chunks through GetAllowedRedundancyFilePath,
 * which limits reads to the redundancy projects folder. Shared state lives in RedundancyHelper
 * (MasterInfo, ServerStatus, HasHFFileToProcess) and in TagManager.
 */
using System.Globalization;
using ConfigSuite.Configuration;
using ConfigSuite.ProjectSettings;
using Google.Protobuf;
using Grpc.Core;
using GrpcProto.Protos;
using Kernel;
using Kernel.Alarm;
using Kernel.Helpers;
using Kernel.Tag;
using GrpcService.HelpersGrpc;

namespace GrpcService.Services;

public partial class MasterListenerService : MasterListener.MasterListenerBase
{
    /// <summary>
    /// Drops the followed master after a communication timeout. MasterInfo is read once into a
    /// local and, if set, cleared while holding a lock on that same object, so the clear waits for
    /// any other code locked on it. Any exception is swallowed, so the caller never sees a failure.
    /// </summary>
    private void WatchDogCommunicationTimeout()
    {
        try
        {
            var info = RedundancyHelper.MasterInfo;
            if (info == null)
            {
                return;
            }

            // Monitor.Enter with a ref flag lets the finally call Exit only when the lock was
            // actually taken.
            var lockWasTaken = false;
            try
            {
                Monitor.Enter(info, ref lockWasTaken);
                RedundancyHelper.MasterInfo = null;
            }
            finally
            {
                if (lockWasTaken)
                {
                    Monitor.Exit(info);
                }
            }
        }
        catch (Exception exception)
        {
        }
    }

    /// <summary>
    /// Resolves a requested path and returns it only if it lies inside the redundancy projects
    /// folder, otherwise throwing PermissionDenied. The root gets exactly one trailing separator,
    /// so with root /data/Red the path /data/Red/p/a.HF passes, /data/Redx/a.HF fails, and
    /// /data/Red/../x fails because GetFullPath collapses it to /data/x.
    /// </summary>
    private static string GetAllowedRedundancyFilePath(string fileFullNameAndPath)
    {
        var root = Path.TrimEndingDirectorySeparator(Path.GetFullPath(RedundancyHelper.RedundancyProjectsPath)) + Path.DirectorySeparatorChar;
        var fullPath = Path.GetFullPath(fileFullNameAndPath);
        // Ordinal comparison is exact and case-sensitive.
        if (!fullPath.StartsWith(root, StringComparison.Ordinal))
        {
            throw new RpcException(new Status(StatusCode.PermissionDenied, "Access to the requested file is not allowed."));
        }

        return fullPath;
    }

    /// <summary>
    /// Replaces the project settings file with the sent bytes (FileMode.Create truncates any
    /// existing file), then reloads settings from that path; the using block closes the file before
    /// the reload reads it.
    /// </summary>
    public override Task<SendProjectSettingsReply> SendProjectSettings(SendProjectSettingsRequest request, ServerCallContext context)
    {
        var bytes = request.File.ToByteArray();
        using (var stream = new FileStream(ProjectSettingsHandler.ProjectSettingsPath, FileMode.Create, FileAccess.Write))
        {
            stream.Write(bytes, 0, bytes.Length);
        }

        ProjectSettingsHandler.initProjectSettings(ProjectSettingsHandler.ProjectSettingsPath);

        return Task.FromResult(new SendProjectSettingsReply());
    }

    /// <summary>
    /// Returns the settings file bytes, or an empty payload when the file does not exist.
    /// </summary>
    public override Task<GetProjectSettingsReply> GetProjectSettings(GetProjectSettingsRequest request, ServerCallContext context)
    {
        var bytes = Array.Empty<byte>();
        if (File.Exists(ProjectSettingsHandler.ProjectSettingsPath))
        {
            bytes = File.ReadAllBytes(ProjectSettingsHandler.ProjectSettingsPath);
        }

        return Task.FromResult(new GetProjectSettingsReply
        {
            File = ByteString.CopyFrom(bytes)
        });
    }

    public override Task<IsRedundancyServerLinuxReply> IsRedundancyServerLinux(IsRedundancyServerLinuxRequest request, ServerCallContext context)
    {
        var ret = CrossPlataformHelper.IsRuntimeLinux(false);
        return Task.FromResult(new IsRedundancyServerLinuxReply
        {
            Ret = ret
        });
    }

    /// <summary>
    /// The redundancy status enum is sent as its integer value.
    /// </summary>
    public override Task<ServerStatusReply> ServerStatus(ServerStatusRequest request, ServerCallContext context)
    {
        return Task.FromResult(new ServerStatusReply
        {
            ServerStatus = (int)RedundancyHelper.ServerStatus
        });
    }

    public override Task<GetServerVersionReply> GetServerVersion(GetServerVersionRequest request, ServerCallContext context)
    {
        return Task.FromResult(new GetServerVersionReply
        {
            Version = ConfigSuite.Configuration.Version.JalleTixVersion
        });
    }

    /// <summary>
    /// Applies one property value sent by the other server. PropIndex is parsed from its string
    /// form into a byte, so a value outside 0 to 255 fails TryParse and leaves index 0.
    /// </summary>
    public override Task<SynchronizeTagValueReply> SynchronizeTagValue(SynchronizeTagValueRequest request, ServerCallContext context)
    {
        string tagName = request.TagName;
        byte propIndex = 0;
        byte.TryParse(request.PropIndex.ToString(), out propIndex);
        string tagValue = request.NewValue;
        var timestamp = request.Timestamp.ToDateTime().ToLocalTime();

        // Only the part after the last slash is looked up: Area/Line/Tank1 becomes Tank1.
        if (tagName.Contains('/'))
        {
            tagName = tagName.Substring(tagName.LastIndexOf('/') + 1);
        }

        if (TagManager.GetRuntimeTagFromTagName(tagName) is ITag tag)
        {
            var prop = tag.GetProperty(propIndex);
            if (prop != null)
            {
                // Double values are rewritten to the local decimal separator, replacing every
                // occurrence: with a comma separator 12.5 becomes 12,5, and with a dot separator
                // 12,5 becomes 12.5.
                if (prop.Type == EnumTagType._Double)
                {
                    //Por algum motivo o localToString no valor double não estava funcionando no redundante, porem passar forçado ajeita
                    if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
                    {
                        if (tagValue.Contains(","))
                        {
                            tagValue = tagValue.Replace(",", ".");
                        }
                    }
                    else if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == "," && tagValue.Contains("."))
                    {
                        tagValue = tagValue.Replace(".", ",");
                    }
                }

                prop.SetValueFromRedundantServer(tagValue);
            }

            // The tag timestamp is updated only when the property is named VALUE in any case, and
            // this check runs even when GetProperty returned null.
            if (tag.GetPropertyName(propIndex).ToUpper() == "VALUE")
            {
                tag.Timestamp.Value = timestamp;
            }
        }

        return Task.FromResult(new SynchronizeTagValueReply());
    }

    /// <summary>
    /// Builds a snapshot of every tag for the other server: for each tag, alarm state fields come
    /// first and then every reflected property that has an index, all as strings. Reply keys are
    /// full tag names, while the manager lookup uses the name after the last slash.
    /// </summary>
    public override Task<SendTagValuesReply> SendTagValues(SendTagValuesRequest request, ServerCallContext context)
    {
        var dicKvpTagValues = new Dictionary<string, ListKvpStringString>();

        var tagsList = TagManager.RetrieveAllTags(true);

        // A tag whose processing throws, including a repeated full name in Dictionary.Add, is left
        // out of the reply.
        foreach (var tag in tagsList)
        {
            try
            {
                var realTagName = (string)tag.Name.Value;
                if (realTagName.Contains('/'))
                {
                    realTagName = realTagName.Substring(realTagName.LastIndexOf('/') + 1);
                }

                //Foi colocado pois na sincronia do redundante ocorria incompatibilidade devido as diferentes quantidades de propriedades de cada tag
                var manager = TagManager.GetManagerFromTagName(realTagName);
                if (manager != null)
                {
                    // Tags of the SystemTags manager, matched without regard to case, are not
                    // sent.
                    if (manager.Name.ToUpper() == "SystemTags".ToUpper())
                    {
                        continue;
                    }
                }

                ListKvpStringString list = new ListKvpStringString();
                ObjectReflector reflector = new(tag);
                var propertiesNames = reflector.GetPropertyNames();

                //Pegando dos alarmes os valores de state, starttime, returntime e acktime
                if (tag is ITagNumeric tagNumeric)
                {
                    // Numeric tags add seven alarm groups (four limits, deviation, freeze,
                    // watchdog), boolean tags add the TRUE and FALSE groups, and any other tag
                    // carries properties only.
                    var dicNumeric = GetAlarmStates(tagNumeric, "LOLO");
                    if (dicNumeric != null)
                    {
                        list.List.AddRange(dicNumeric);
                    }

                    dicNumeric = GetAlarmStates(tagNumeric, "LO");
                    if (dicNumeric != null)
                    {
                        list.List.AddRange(dicNumeric);
                    }

                    dicNumeric = GetAlarmStates(tagNumeric, "HI");
                    if (dicNumeric != null)
                    {
                        list.List.AddRange(dicNumeric);
                    }

                    dicNumeric = GetAlarmStates(tagNumeric, "HIHI");
                    if (dicNumeric != null)
                    {
                        list.List.AddRange(dicNumeric);
                    }

                    dicNumeric = GetAlarmStates(tagNumeric, "DEVIATION");
                    if (dicNumeric != null)
                    {
                        list.List.AddRange(dicNumeric);
                    }

                    dicNumeric = GetAlarmStates(tagNumeric, "FREEZE");
                    if (dicNumeric != null)
                    {
                        list.List.AddRange(dicNumeric);
                    }

                    dicNumeric = GetAlarmStates(tagNumeric, "WATCHDOG");
                    if (dicNumeric != null)
                    {
                        list.List.AddRange(dicNumeric);
                    }
                }
                else if (tag is ITagBool tagBool)
                {
                    var dicNumeric = GetAlarmStates(tagBool, "TRUE");
                    if (dicNumeric != null)
                    {
                        list.List.AddRange(dicNumeric);
                    }

                    dicNumeric = GetAlarmStates(tagBool, "FALSE");
                    if (dicNumeric != null)
                    {
                        list.List.AddRange(dicNumeric);
                    }
                }

                // Names with no index (GetPropertyIndex below 0) or no property object are
                // skipped; values are formatted by Convert.ToString.
                foreach (var propertyName in propertiesNames)
                {
                    var index = tag.GetPropertyIndex(propertyName);
                    if (index >= 0)
                    {
                        var prop = tag.GetProperty(index);
                        if (prop != null)
                        {
                            var value = prop.Value;
                            var kvp = new KvpStringString();
                            kvp.Key = propertyName;
                            kvp.Value = Convert.ToString(value);
                            list.List.Add(kvp);
                        }
                    }
                }

                dicKvpTagValues.Add((string)tag.Name.Value, list);
            }
            catch
            {
            }
        }

        return Task.FromResult(new SendTagValuesReply
        {
            TagValues =
            {
                dicKvpTagValues
            }
        });
    }

    /// <summary>
    /// Returns up to four entries for the named alarm, NAME.STATE, NAME.STARTTIME, NAME.RETURNTIME
    /// and NAME.ACKTIME, each omitted when its property is null. An empty name, an unknown name or
    /// a tag of another kind gives an empty list.
    /// </summary>
    private List<KvpStringString> GetAlarmStates(ITag tag, string alarmName)
    {
        var list = new List<KvpStringString>();

        if (!string.IsNullOrEmpty(alarmName))
        {
            ITagProperty state = null;
            ITagProperty startTime = null;
            ITagProperty returnTime = null;
            ITagProperty ackTime = null;

            if (tag is ITagNumeric tagNumeric)
            {
                // Numeric alarm names match in any case, so hihi works, while the boolean names
                // below must be exactly TRUE or FALSE.
                switch (alarmName.ToUpper())
                {
                    case "LOLO":
                        state = tagNumeric.LimitAlarmLoLo.AlarmState;
                        startTime = tagNumeric.LimitAlarmLoLo.StartTime;
                        returnTime = tagNumeric.LimitAlarmLoLo.ReturnTime;
                        ackTime = tagNumeric.LimitAlarmLoLo.AckTime;
                        break;
                    case "LO":
                        state = tagNumeric.LimitAlarmLo.AlarmState;
                        startTime = tagNumeric.LimitAlarmLo.StartTime;
                        returnTime = tagNumeric.LimitAlarmLo.ReturnTime;
                        ackTime = tagNumeric.LimitAlarmLo.AckTime;
                        break;
                    case "HI":
                        state = tagNumeric.LimitAlarmHi.AlarmState;
                        startTime = tagNumeric.LimitAlarmHi.StartTime;
                        returnTime = tagNumeric.LimitAlarmHi.ReturnTime;
                        ackTime = tagNumeric.LimitAlarmHi.AckTime;
                        break;
                    case "HIHI":
                        state = tagNumeric.LimitAlarmHiHi.AlarmState;
                        startTime = tagNumeric.LimitAlarmHiHi.StartTime;
                        returnTime = tagNumeric.LimitAlarmHiHi.ReturnTime;
                        ackTime = tagNumeric.LimitAlarmHiHi.AckTime;
                        break;
                    case "DEVIATION":
                        state = tagNumeric.DeviationAlarm.AlarmState;
                        startTime = tagNumeric.DeviationAlarm.StartTime;
                        returnTime = tagNumeric.DeviationAlarm.ReturnTime;
                        ackTime = tagNumeric.DeviationAlarm.AckTime;
                        break;
                    case "FREEZE":
                        state = tagNumeric.FreezeAlarm.AlarmState;
                        startTime = tagNumeric.FreezeAlarm.StartTime;
                        returnTime = tagNumeric.FreezeAlarm.ReturnTime;
                        ackTime = tagNumeric.FreezeAlarm.AckTime;
                        break;
                    case "WATCHDOG":
                        state = tagNumeric.WatchDogAlarm.AlarmState;
                        startTime = tagNumeric.WatchDogAlarm.StartTime;
                        returnTime = tagNumeric.WatchDogAlarm.ReturnTime;
                        ackTime = tagNumeric.WatchDogAlarm.AckTime;
                        break;
                }
            }
            else if (tag is ITagBool tagBool)
            {
                switch (alarmName)
                {
                    case "TRUE":
                        state = tagBool.BooleanAlarm.AlarmState;
                        startTime = tagBool.BooleanAlarm.StartTime;
                        returnTime = tagBool.BooleanAlarm.ReturnTime;
                        ackTime = tagBool.BooleanAlarm.AckTime;
                        break;
                    case "FALSE":
                        state = tagBool.BooleanAlarmFalse.AlarmState;
                        startTime = tagBool.BooleanAlarmFalse.StartTime;
                        returnTime = tagBool.BooleanAlarmFalse.ReturnTime;
                        ackTime = tagBool.BooleanAlarmFalse.AckTime;
                        break;
                }
            }


            // Keys are upper-cased, so a call with hi yields HI.STATE.
            if (state != null)
            {
                list.Add(new KvpStringString
                {
                    Key = alarmName.ToUpper() + ".STATE",
                    Value = Convert.ToString(state)
                });
            }

            if (startTime != null)
            {
                list.Add(new KvpStringString
                {
                    Key = alarmName.ToUpper() + ".STARTTIME",
                    Value = Convert.ToString(startTime)
                });
            }

            if (returnTime != null)
            {
                list.Add(new KvpStringString
                {
                    Key = alarmName.ToUpper() + ".RETURNTIME",
                    Value = Convert.ToString(returnTime)
                });
            }

            if (ackTime != null)
            {
                list.Add(new KvpStringString
                {
                    Key = alarmName.ToUpper() + ".ACKTIME",
                    Value = Convert.ToString(ackTime)
                });
            }
        }

        return list;
    }

    /// <summary>
    /// Applies a snapshot shaped like the one SendTagValues builds. All maps are built first, so a
    /// repeated property key makes Dictionary.Add throw before any tag is changed.
    /// </summary>
    public override Task<ProcessTagValuesReply> ProcessTagValues(ProcessTagValuesRequest request, ServerCallContext context)
    {
        var dic = new Dictionary<string, Dictionary<string, string>>();
        foreach (var key in request.TagValues)
        {
            var dicProp = new Dictionary<string, string>();

            foreach (var kvp in key.Value.List)
            {
                dicProp.Add(kvp.Key, kvp.Value);
            }

            dic.Add(key.Key, dicProp);
        }

        foreach (var dicTag in dic)
        {
            // Keeps the text after the last slash; with no slash, LastIndexOf gives -1 and
            // Substring(0) keeps the whole name.
            string tagName = dicTag.Key.Substring(dicTag.Key.LastIndexOf('/') + 1);
            if (TagManager.GetRuntimeTagFromTagName(tagName) is ITag tag)
            {
                foreach (var entry in dicTag.Value)
                {
                    // Each key is turned into an index and then a property, and doubles get the
                    // same separator rewrite as in SynchronizeTagValue.
                    var prop = tag.GetProperty(tag.GetPropertyIndex(entry.Key));
                    string value = entry.Value;
                    if (prop.Type == EnumTagType._Double)
                    {
                        //Por algum motivo o localToString no valor double não estava funcionando no redundante, porem passar forçado ajeita
                        if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
                        {
                            if (value.Contains(","))
                            {
                                value = value.Replace(",", ".");
                            }
                        }
                        else if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == "," && value.Contains("."))
                        {
                            value = value.Replace(".", ",");
                        }
                    }

                    prop.SetValueFromRedundantServer(value);
                }
            }
        }

        // Status and standby handlers are set only after every received tag has been written.
        RedundancyHelper.ServerStatus = RedundancyHelper.StatusOfServer.ReceivedTags;
        InvokeStandByHandlers();

        return Task.FromResult(new ProcessTagValuesReply());
    }

    /// <summary>
    /// Adds to a dynamic vector a tag sent by the other server, after turning its properties into a
    /// string-to-object map.
    /// </summary>
    public override Task<AddDynamicTagToRedundantReply> AddDynamicTagToRedundant(AddDynamicTagToRedundantRequest request, ServerCallContext context)
    {
        var realProperties = ConvertProtobuf.ConvertToDicStringObject(request.Properties);
        TagManager.AddTagToDynamicVector(request.VectorName, realProperties, false, false, true, true, false);

        return Task.FromResult(new AddDynamicTagToRedundantReply());
    }

    public override Task<ClearDynamicTagToRedundantReply> ClearDynamicTagToRedundant(ClearDynamicTagToRedundantRequest request, ServerCallContext context)
    {
        TagManager.ClearDynamicVector(request.VectorName, false, false, true);
        return Task.FromResult(new ClearDynamicTagToRedundantReply());
    }

    public override Task<RemoveDynamicTagToRedundantReply> RemoveDynamicTagToRedundant(RemoveDynamicTagToRedundantRequest request, ServerCallContext context)
    {
        TagManager.RemoveTagFromDynamicVector(request.VectorName, request.Index, false, true, true, false);
        return Task.FromResult(new RemoveDynamicTagToRedundantReply());
    }

    /// <summary>
    /// Accepts a history file chunk. Only names with a .HF extension are written, and each is
    /// appended to History/name_redundancy under the project path, so repeated calls with one name
    /// extend the same file. HasUploaded is false for other names or on any exception.
    /// </summary>
    public override Task<UploadHistoryFileReply> UploadHistoryFile(UploadHistoryFileRequest request, ServerCallContext context)
    {
        var retorno = false;
        try
        {
            var projectPath = Paths.ProjectPath;
            if (!Directory.Exists(projectPath))
            {
                Directory.CreateDirectory(projectPath);
            }

            var projectHistoryPath = Path.Combine(projectPath, Paths.HistoryPath);
            if (!Directory.Exists(projectHistoryPath))
            {
                Directory.CreateDirectory(projectHistoryPath);
            }

            string? filecompletepath = "";
            // file.hf and file.HF both pass; file.zip is refused.
            if (Path.GetExtension(request.FileName).ToUpper().Equals("." + "HF".ToUpper()))
            {
                filecompletepath = Path.GetFullPath(Path.Combine(projectHistoryPath, request.FileName + "_redundancy"));
                // Same containment check as GetAllowedRedundancyFilePath: a name like ../x.HF
                // resolves outside the history folder and throws, and the catch turns that into
                // false.
                if (!filecompletepath.StartsWith(Path.TrimEndingDirectorySeparator(Path.GetFullPath(projectHistoryPath)) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                {
                    throw new UnauthorizedAccessException();
                }
                if (!Directory.Exists(Path.GetDirectoryName(filecompletepath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filecompletepath));
                }

                var bytes = request.FileContent.ToByteArray();

                // FileMode.Append creates the file when absent and writes at its end.
                var fileRef = new System.IO.FileStream(filecompletepath, System.IO.FileMode.Append);
                fileRef.Write(bytes, 0, bytes.Length);
                fileRef.Close();
                fileRef.Dispose();
                fileRef = null;
                retorno = true;
            }
            else
            {
                retorno = false;
            }
        }
        catch (System.Exception ex)
        {
            retorno = false;
        }

        // The flag is raised after every call, whether or not the write succeeded.
        Kernel.Helpers.RedundancyHelper.HasHFFileToProcess = true;
        return Task.FromResult(new UploadHistoryFileReply
        {
            HasUploaded = retorno
        });
    }

    /// <summary>
    /// Lists .HF and .zip files under RedundancyProjectsPath/ProjectName/History, subfolders
    /// included, as a map from full path to size in bytes; a missing project or History folder
    /// gives an empty map.
    /// </summary>
    public override Task<GetHistoryFilesNamesReply> GetHistoryFilesNames(GetHistoryFilesNamesRequest request, ServerCallContext context)
    {
        var dicHFilesNames = new Dictionary<string, long>();
        string dir = Path.Combine(RedundancyHelper.RedundancyProjectsPath, request.ProjectName);
        if (Directory.Exists(dir))
        {
            dir = Path.Combine(dir, "History");
            if (Directory.Exists(dir))
            {
                var dirInfo = new DirectoryInfo(dir);
                var fileInfos = dirInfo.GetFiles("*.HF", SearchOption.AllDirectories).ToList();
                fileInfos.AddRange(dirInfo.GetFiles("*.zip", SearchOption.AllDirectories));
                foreach (var fileInfo in fileInfos)
                {
                    dicHFilesNames.Add(fileInfo.FullName, fileInfo.Length);
                }
            }
        }

        return Task.FromResult(new GetHistoryFilesNamesReply
        {
            HistoryFilesNames =
            {
                dicHFilesNames
            }
        });
    }

    /// <summary>
    /// Sends bytes of one file starting at byte offset Start, read into a buffer of BufferSize
    /// bytes, after the path passes GetAllowedRedundancyFilePath. ActualBytes carries the buffer
    /// size, unlike the running total in DownloadHistoryFilesStream.
    /// </summary>
    public override async Task DownloadParcialHistoryFilesStream(DownloadParcialHistoryFilesRequest request, IServerStreamWriter<DownloadParcialHistoryFilesReply> responseStream, ServerCallContext context)
    {
        var buffer = new byte[request.BufferSize];
        using (var fileStream = new FileStream(GetAllowedRedundancyFilePath(request.FileFullNameAndPath), FileMode.Open))
        {
            // A Start at or past the end makes the first read return 0, so no message is sent.
            fileStream.Seek(request.Start, SeekOrigin.Begin);
            var count = fileStream.Read(buffer, 0, buffer.Length);
            while (count > 0)
            {
                await responseStream.WriteAsync(new DownloadParcialHistoryFilesReply
                {
                    Bytes = ByteString.CopyFrom(buffer, 0, count),
                    ActualBytes = buffer.Length
                });

                if (count <= buffer.Length)
                {
                    break;
                }

                if (fileStream.Position + buffer.Length <= fileStream.Length)
                {
                    count = await fileStream.ReadAsync(buffer);
                }
                else
                {
                    count = await fileStream.ReadAsync(buffer.AsMemory(0, (int)(fileStream.Length - fileStream.Position)));
                }
            }
        }
    }

    /// <summary>
    /// Streams a whole file from its start in BufferSize chunks, with ActualBytes holding the
    /// running total. With 10 bytes and BufferSize 4, messages carry 4, 4 and 2 bytes with totals
    /// 4, 8 and 10, and the short last read ends the loop.
    /// </summary>
    public override async Task DownloadHistoryFilesStream(DownloadHistoryFilesRequest request, IServerStreamWriter<DownloadHistoryFilesReply> responseStream, ServerCallContext context)
    {
        var totalCount = 0;
        // A BufferSize of 0 gives an empty buffer, the first read returns 0 and no message is
        // sent.
        var buffer = new byte[request.BufferSize];
        using (var fileStream = new FileStream(GetAllowedRedundancyFilePath(request.FileFullNameAndPath), FileMode.Open))
        {
            var count = await fileStream.ReadAsync(buffer);
            while (count > 0)
            {
                totalCount += count;
                await responseStream.WriteAsync(new DownloadHistoryFilesReply
                {
                    Bytes = ByteString.CopyFrom(buffer, 0, count),
                    ActualBytes = totalCount
                }) ;

                // A read shorter than the buffer means the end was reached. For an exact multiple,
                // such as 8 bytes with BufferSize 4, the third read is sized to the 0 bytes left,
                // returns 0 and ends the loop.
                if (count < buffer.Length)
                {
                    break;
                }

                // The last read is limited to the bytes left in the file.
                if (fileStream.Position + buffer.Length <= fileStream.Length)
                {
                    count = await fileStream.ReadAsync(buffer);
                }
                else
                {
                    count = await fileStream.ReadAsync(buffer.AsMemory(0, (int)(fileStream.Length - fileStream.Position)));
                }
            }
        }
    }

    /// <summary>
    /// Fills the alarm, event and history lists of one reply with one GetPrioritaryInfo call per
    /// kind.
    /// </summary>
    public override Task<GetProprietaryFilesInfoReply> GetProprietaryFilesInfo(GetProprietaryFilesInfoRequest request, ServerCallContext context)
    {
        var reply = new GetProprietaryFilesInfoReply
        {
            AlarmsItems =
            {
                GetPrioritaryInfo(PrioritaryTypesEnum.Alarms)
            },

            EventsItems =
            {
                GetPrioritaryInfo(PrioritaryTypesEnum.Events)
            },

            HistoryItems =
            {
                GetPrioritaryInfo(PrioritaryTypesEnum.History)
            }
        };

        return Task.FromResult(reply);
    }
}
