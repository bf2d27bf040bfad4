/*
 * Synchronizes history between redundant runtime servers: tag history (*.HF under the project
 * History folder), alarm history (*.ALR) and event history (*.EV under the alarms path). Each
 * Syncronize* method works in one of two directions. When sending, it trims each local file to
 * items newer than that file's tick value in the dictionary and uploads it through Client in
 * 16384-byte chunks. When receiving, it registers a Process* callback and asks Client to download,
 * and the callback writes the received items into the history or alarm engine. The send paths, and
 * the receive path of the tag history method, run under the named system mutex "MUTEX_KEYFILE".
 * Small helpers forward dynamic-tag changes and project settings to Client only when the other
 * server reports Master status, and GetAlarmProps flattens one alarm's state and times into string
 * properties.
 */
namespace RunTime
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Runtime;
    using System.Threading;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using ProtoBuf;
    using Kernel.Helpers;
    using Kernel.Tag;
    using Kernel.ProjectInfo;
    using Kernel.AppClient;
    using Kernel.History;
    using Kernel.Messages;
    using HistoryEngine;
    using DriverEngine;
    using ScriptEngine;
    using AlarmsEngine;
    using RuleBasedSystemEngine;
    using SimulationEngine;
    using ReportEngine;
    using DatabaseEngine;
    using OPCDAClientEngine;
    using OPCUAClientEngine;
    using ConfigSuite.Internationalization;
    using ConfigSuite.ProjectSettings;

    using System.Runtime.Versioning;
    using System.Security.Principal;
    using System.Security.AccessControl;
    using Kernel.Alarm;
    using System.Net.NetworkInformation;

    /// <summary>
    /// Provides managed execution of Runtime.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Retrieves the alarm properties
        /// </summary>
        /// <param name="itag">Tag to get alarm info.</param>
        /// <param name="type">Alarm type.</param>
        /// <returns>Properties.</returns>
        private Dictionary<string, string> GetAlarmProps(ITag itag, string type)
        {
            // Returned empty when type is null or empty, when the tag is neither numeric nor
            // boolean, or when type matches no case.
            var props = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(type))
            {
                ITagProperty state = null;
                ITagProperty start = null;
                ITagProperty ret = null;
                ITagProperty ack = null;

                // A numeric tag is tried first, and its switch upper-cases the name, so "hihi" and
                // "HiHi" both select the HiHi limit alarm.
                var tagInt = itag as ITagNumeric;
                if (tagInt != null)
                {
                    switch (type.ToUpper())
                    {
                        case "LOLO":
                            state = tagInt.LimitAlarmLoLo.AlarmState;
                            start = tagInt.LimitAlarmLoLo.StartTime;
                            ret = tagInt.LimitAlarmLoLo.ReturnTime;
                            ack = tagInt.LimitAlarmLoLo.AckTime;
                            break;
                        case "LO":
                            state = tagInt.LimitAlarmLo.AlarmState;
                            start = tagInt.LimitAlarmLo.StartTime;
                            ret = tagInt.LimitAlarmLo.ReturnTime;
                            ack = tagInt.LimitAlarmLo.AckTime;
                            break;
                        case "HI":
                            state = tagInt.LimitAlarmHi.AlarmState;
                            start = tagInt.LimitAlarmHi.StartTime;
                            ret = tagInt.LimitAlarmHi.ReturnTime;
                            ack = tagInt.LimitAlarmHi.AckTime;
                            break;
                        case "HIHI":
                            state = tagInt.LimitAlarmHiHi.AlarmState;
                            start = tagInt.LimitAlarmHiHi.StartTime;
                            ret = tagInt.LimitAlarmHiHi.ReturnTime;
                            ack = tagInt.LimitAlarmHiHi.AckTime;
                            break;
                        case "DEVIATION":
                            state = tagInt.DeviationAlarm.AlarmState;
                            start = tagInt.DeviationAlarm.StartTime;
                            ret = tagInt.DeviationAlarm.ReturnTime;
                            ack = tagInt.DeviationAlarm.AckTime;
                            break;
                        case "FREEZE":
                            state = tagInt.FreezeAlarm.AlarmState;
                            start = tagInt.FreezeAlarm.StartTime;
                            ret = tagInt.FreezeAlarm.ReturnTime;
                            ack = tagInt.FreezeAlarm.AckTime;
                            break;
                        case "WATCHDOG":
                            state = tagInt.WatchDogAlarm.AlarmState;
                            start = tagInt.WatchDogAlarm.StartTime;
                            ret = tagInt.WatchDogAlarm.ReturnTime;
                            ack = tagInt.WatchDogAlarm.AckTime;
                            break;
                    }
                }

                // The boolean branch runs only when the numeric cast failed. Unlike the numeric
                // switch, type is matched exactly as given, so "true" in lower case leaves every
                // property null and yields no entries.
                var tagBool = itag as ITagBool;
                if (tagInt == null && tagBool != null)
                {
                    switch (type)
                    {
                        case "TRUE":
                            state = tagBool.BooleanAlarm.AlarmState;
                            start = tagBool.BooleanAlarm.StartTime;
                            ret = tagBool.BooleanAlarm.ReturnTime;
                            ack = tagBool.BooleanAlarm.AckTime;
                            break;
                        case "FALSE":
                            state = tagBool.BooleanAlarmFalse.AlarmState;
                            start = tagBool.BooleanAlarmFalse.StartTime;
                            ret = tagBool.BooleanAlarmFalse.ReturnTime;
                            ack = tagBool.BooleanAlarmFalse.AckTime;
                            break;
                    }
                }

                // Each non-null property adds one key built from the upper-cased type and a
                // suffix. For example, type "Hi" gives HI.STATE, HI.STARTTIME, HI.RETURNTIME and
                // HI.ACKTIME, and each value is Convert.ToString of the ITagProperty object
                // itself.
                if (state != null)
                {
                    props.Add(type.ToUpper() + ".STATE", Convert.ToString(state));
                }
                if (start != null)
                {
                    props.Add(type.ToUpper() + ".STARTTIME", Convert.ToString(start));
                }
                if (ret != null)
                {
                    props.Add(type.ToUpper() + ".RETURNTIME", Convert.ToString(ret));
                }
                if (ack != null)
                {
                    props.Add(type.ToUpper() + ".ACKTIME", Convert.ToString(ack));
                }
            }

            return props;
        }

        /// <summary>
        /// Adds dynamic tag 
        /// </summary>
        /// <param name="tagName"></param>
        /// <param name="properties"></param>
        private void AddDynamicTagRedundant(string tagName, Dictionary<string, object> properties)
        {
            // Forwarded to Client only when RedundancyHelper reports the other server as Master;
            // in any other status the call does nothing.
            if (RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.Master)
            {
                Client.AddDynamicTag(tagName, properties);
            }
        }

        /// <summary>
        /// Clear dynamic tag
        /// </summary>
        /// <param name="tagName"></param>
        private void ClearDynamicTagRedundant(string tagName)
        {
            // Same Master-status gate as AddDynamicTagRedundant, so the clear is not forwarded
            // otherwise.
            if (RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.Master)
            {
                Client.ClearDynamicTag(tagName);
            }
        }

        /// <summary>
        /// Remove dynamic tag
        /// </summary>
        /// <param name="tagName"></param>
        /// <param name="index"></param>
        private void RemoveDynamicTagRedundant(string tagName, int index)
        {
            // Same Master-status gate; the index is passed through to Client unchanged.
            if(RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.Master)
            {
                Client.RemoveDynamicTag(tagName, index);
            }
        }

        private void ProjectSetting_SendToRedundant()
        {
            // Project settings are sent only under the same Master-status condition as the
            // dynamic-tag helpers.
            if(RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.Master)
            {
                Client.SendProjectSettings();
            }
        }

        private void LoadRedundancyHistory()
        {
            
        }

        private void UnloadRedundancyHistory()
        {
            
        }

        private bool ContainsHistoryFiles(ProjectInfo _proj)
        {
            // Looks under the project path's History folder and all its subfolders; the result is
            // true only when at least one *.HF file exists there.
            string histDir = Paths.AppendProjectPath("History");

            if (Directory.Exists(histDir))
            {
                DirectoryInfo di = new DirectoryInfo(histDir);
                var files = di.GetFiles("*.HF", SearchOption.AllDirectories).ToList();

                return files.Count() > 0;
            }

            return false;
        }

        /// <summary>
        /// Runs under the named system mutex for its whole body, in both directions. When
        /// sendToRedundant is true, each local *.HF file is uploaded, and it is trimmed first if
        /// dic holds ticks for it. Otherwise dic is handed to Client to download the peer's items.
        /// dic maps a file's base name to a tick value, and only items with a larger Timestamp are
        /// sent.
        /// </summary>
        private void SyncronizeHistoryFiles(ProjectInfo _proj, Dictionary<string, long> dic, bool sendToRedundant)
        {
            Mutex mutex;
            bool bCreatedNew;
            // The mutex is created with initiallyOwned true, but the caller owns it only if this
            // call created it. When bCreatedNew is false, WaitOne blocks until the current holder
            // releases it.
            mutex = new Mutex(true, "MUTEX_KEYFILE", out bCreatedNew);
            if (!bCreatedNew)
                mutex.WaitOne();

            try
            {
            if (sendToRedundant) //envia arquivos de historico para o destino
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Action, RuntimeSource.Redundancy, StringTable.Redundancy_HistorySynchro_M_R);
                //Monta dicionario com histfiles e mandar para backup
                if (Directory.Exists(Paths.AppendProjectPath("History")))
                {
                    try
                    {
                        var hisDir = Paths.AppendProjectPath("History");
                        DirectoryInfo di = new DirectoryInfo(hisDir);
                        var files = di.GetFiles("*.HF", SearchOption.AllDirectories).ToList();

                        foreach (FileInfo fi in files)
                        {
                            // The file is opened before the inner try. If opening fails, the outer
                            // catch ends the whole loop and later files are not sent.
                            FileStream fs = fi.Open(FileMode.Open, FileAccess.Read);
                            var pureName = fi.Name;
                            // The lookup key is the text before the first underscore, so
                            // "Tank_01.HF" gives "Tank". A name without an underscore is looked up
                            // whole, extension included.
                            if (pureName.Contains("_"))
                                pureName = pureName.Split("_")[0];

                            // This is a temporary trimmed copy beside the source, e.g.
                            // "Tank_01.HF_red"; the finally block below deletes it after each
                            // file.
                            var redFileName = $@"{fi.FullName}_red";
                            try
                            {
                                long ticks;

                                // With no dic, or no entry for this name, the whole original file
                                // is sent unchanged.
                                if (dic != null && dic.TryGetValue(pureName, out ticks))
                                {
                                    List<Kernel.History.HistoryEngItem> histList = new List<Kernel.History.HistoryEngItem>();
                                    // Items are read as a sequence of Base128 length-prefixed
                                    // protobuf messages and kept only when Timestamp is strictly
                                    // greater than ticks, so an item stamped exactly at ticks is
                                    // not resent.
                                    foreach (var item in Serializer.DeserializeItems<Kernel.History.HistoryEngItem>(fs, PrefixStyle.Base128, 0).ToList())
                                    {
                                        if (item.Timestamp > ticks)
                                        {
                                            histList.Add(item);
                                        }
                                    }

                                    // When nothing is newer there is nothing to send. The continue
                                    // still runs the finally, which closes fs and removes any _red
                                    // file.
                                    if (histList.Count == 0)
                                        continue;

                                    // The kept items are written in the same Base128
                                    // length-prefixed format as the source file.
                                    using (FileStream f = new FileStream(redFileName, FileMode.Append, FileAccess.Write))
                                    {
                                        foreach (var item in histList)
                                        {
                                            Serializer.SerializeWithLengthPrefix<Kernel.History.HistoryEngItem>(f, item, PrefixStyle.Base128);
                                        }
                                    }

                                    // The source stream is swapped for the trimmed copy, so the
                                    // upload code below reads whichever stream fs now holds.
                                    fs.Close();
                                    fs.Dispose();
                                    fs = new FileStream(redFileName, FileMode.Open, FileAccess.Read);
                                }

                                // The upload keeps the original file name, not the _red name, even
                                // when the trimmed copy is sent.
                                string name = Path.GetFileName(fi.FullName);

                                // Example: a 40000-byte stream gives fileSize 2 and sizeOffSet
                                // 7232, so two 16384-byte chunks are uploaded and then one
                                // 7232-byte chunk. When the length is an exact multiple of 16384,
                                // the last upload is a zero-length array.
                                long fileSize = fs.Length / 16384;                            //Envia serializado
                                long sizeOffSet = fs.Length % 16384;
                                byte[] uploadedFile;
                                int arrLenTemp = 0;
                                for (; arrLenTemp < fileSize; arrLenTemp++)
                                {
                                    //Le stream
                                    uploadedFile = new byte[16384];
                                    fs.Read(uploadedFile, 0, 16384);

                                    // Chunks are uploaded one after another in file order, each
                                    // tagged only with the project and file name.
                                    Client.UploadHistoryFile(_proj.ProjectName, name, uploadedFile);
                                }

                                uploadedFile = new byte[sizeOffSet];
                                fs.Read(uploadedFile, 0, (int)sizeOffSet);

                                // This final call always happens, including when the remainder is
                                // zero bytes.
                                Client.UploadHistoryFile(_proj.ProjectName, name, uploadedFile);
                            }
                            catch
                            {
                                // ignore
                            }
                            finally
                            {
                                // Runs on success, on continue and on failure, so the current
                                // stream is closed and the _red copy is removed before the next
                                // file starts.
                                if (fs != null)
                                {
                                    fs.Close();
                                    fs.Dispose();
                                    fs = null;
                                }

                                if (File.Exists(redFileName))
                                {
                                    File.Delete(redFileName);
                                }
                            }
                        }
                    }
                    catch
                    {
                        //Ignora erro de leitura
                    }
                }
            }
            else //Recebe arquivo de historico do primario
            {
                // Receive direction: nothing is read locally, and the dictionary of names and
                // ticks is sent as the request.
                RuntimeLogger.Log(LogLevel.MessageSeverity.Action, RuntimeSource.Redundancy, StringTable.Redundancy_HistorySynchro_R_M);
                if (dic.Count > 0)
                {
                    // The handler is registered before the download is requested, so items Client
                    // delivers reach ProcessDownloadHistoryRedundancy. An empty dic requests
                    // nothing.
                    Client.RegisterOnProcessHistItemRedundancyEvent(ProcessDownloadHistoryRedundancy);
                    Client.DownloadHistoryFiles(dic);
                }
            }

            }
            finally
            {
            // Released in finally, so the mutex is given up even if the send or the download
            // request throws.
            if(mutex != null)
            {
                mutex.ReleaseMutex();
                mutex = null;
            }
            }
            // Logged after the mutex is released, whichever direction ran.
            RuntimeLogger.Log(LogLevel.MessageSeverity.Action, RuntimeSource.Redundancy, StringTable.Redundancy_HistorySynchronized);
        }

        private void ProcessDownloadHistoryRedundancy(Dictionary<string, HistoryItem[]> historyItems)
        {
            // Received tag history items, keyed by name, are merged into the history manager
            // first; WriteFiles is then called on the same manager with null.
            _historyEngine.Manager.WriteDiscrepantItems(historyItems);
            _historyEngine.Manager.WriteFiles(null);
        }


        private bool ContainsAlarmsHistoryFiles()
        {
            // Alarm history is looked for under Paths.AlarmsPath rather than the project History
            // folder, again including subfolders.
            string alarDir = Paths.AlarmsPath;
            //Alarms History file 
            if (Directory.Exists(alarDir))
            {
                DirectoryInfo di = new DirectoryInfo(alarDir);
                var files = di.GetFiles("*.ALR", SearchOption.AllDirectories).ToList();

                return files.Count() > 0;
            }

            return false;
        }

        /// <summary>
        /// Uses the same send/receive split as SyncronizeHistoryFiles, but alarm files are text
        /// with one serialized AlarmEngItem per line. The mutex is taken only on the send path, and
        /// only once the alarms folder exists.
        /// </summary>
        private void SyncronizeAlarmHistoryFiles(ProjectInfo _proj, Dictionary<string, long> dic, bool sendToRedudant)
        {
            if (sendToRedudant) //envia arquivos de historico para o destino
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Action, RuntimeSource.Alarms, StringTable.Redundancy_AlarmHistorySynchro_M_R);

                DirectoryInfo di;
                List<FileInfo> files;
                if (Directory.Exists(Paths.AlarmsPath))
                {
                    Mutex mutex;
                    bool bCreatedNew;
                    mutex = new Mutex(true, "MUTEX_KEYFILE", out bCreatedNew);
                    if (!bCreatedNew)
                        mutex.WaitOne();

                    try
                    {
                        di = new DirectoryInfo(Paths.AlarmsPath);
                        files = di.GetFiles("*.ALR", SearchOption.AllDirectories).ToList();

                        foreach (FileInfo fi in files)
                        {
                            // Each file has its own try, so a failure on one file closes its
                            // stream and the loop moves on to the next file.
                            FileStream fs = null;
                            try
                            {
                            fs = fi.Open(FileMode.Open, FileAccess.Read);
                            var pureName = fi.Name;
                            if (pureName.Contains("_"))
                                pureName = pureName.Split("_")[0];

                            var redFileName = $@"{fi.FullName}_red";
                            long ticks;

                            // The key and dictionary are used as in the tag history path, but
                            // items are compared by OrderTime.Ticks.
                            if (dic != null && dic.TryGetValue(pureName, out ticks))
                            {
                                List<Kernel.Alarm.AlarmEngItem> alarmList = new List<Kernel.Alarm.AlarmEngItem>();
                                // Disposing the reader also closes fs, so the original stream is
                                // closed before the trimmed copy is considered.
                                using (StreamReader reader = new StreamReader(fs))
                                {
                                    while (!reader.EndOfStream)
                                    {
                                        var line = reader.ReadLine();
                                        AlarmEngItem item;
                                        item = AlarmEngItem.Deserialize(line);
                                        // Lines that fail to deserialize, or whose item has no
                                        // TagName, are dropped rather than sent.
                                        if (item != null && !string.IsNullOrEmpty(item.TagName))
                                        {
                                            if (item.OrderTime.Ticks > ticks)
                                            {
                                                alarmList.Add(item);
                                            }
                                        }
                                    }
                                }

                                // An empty result skips the file; the reader's disposal has
                                // already closed the source stream.
                                if (alarmList.Count == 0)
                                    continue;

                                // A StreamWriter opened on a path overwrites any existing _red
                                // file, and each kept item is written back as one line.
                                using (StreamWriter f = new StreamWriter(redFileName))
                                {
                                    foreach (var item in alarmList)
                                    {
                                        f.WriteLine(item.Serialize());
                                    }
                                }

                                fs.Close();
                                fs.Dispose();
                                fs = new FileStream(redFileName, FileMode.Open, FileAccess.Read);
                            }

                            string name = Path.GetFileName(fi.FullName);

                            // The chunked upload works as in the tag history path: length / 16384
                            // full chunks plus one remainder chunk, sent through
                            // UploadAlarmHistoryFile.
                            long fileSize = fs.Length / 16384;                            //Envia serializado
                            long sizeOffSet = fs.Length % 16384;
                            byte[] uploadedFile;
                            int arrLenTemp = 0;
                            for (; arrLenTemp < fileSize; arrLenTemp++)
                            {
                                //Le stream
                                uploadedFile = new byte[16384];
                                fs.Read(uploadedFile, 0, 16384);

                                Client.UploadAlarmHistoryFile(_proj.ProjectName, name, uploadedFile);
                            }

                            uploadedFile = new byte[sizeOffSet];
                            fs.Read(uploadedFile, 0, (int)sizeOffSet);

                            Client.UploadAlarmHistoryFile(_proj.ProjectName, name, uploadedFile);

                            fs.Close();
                            fs.Dispose();
                            fs = null;

                            // The trimmed copy is removed once all of its chunks have been
                            // uploaded.
                            if (File.Exists(redFileName))
                            {
                                File.Delete(redFileName);
                            }
                            }
                            catch
                            {
                                // On any failure for this file, the stream is closed and the loop
                                // continues with the next file.
                                fs?.Close();
                            }
                        }
                    }
                    catch
                    {
                        //Ignora erro de leitura
                    }
                    finally
                    {
                        // Released in finally, which is reached only on the send path with an
                        // existing alarms folder, the one case where this method takes the mutex.
                        mutex.ReleaseMutex();
                        mutex = null;
                    }
                }
            }
            else //Recebe arquivo de historico do primario
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Action, RuntimeSource.Redundancy, StringTable.Redundancy_AlarmHistorySynchro_R_M);
                if (dic.Count > 0)
                {
                    // The handler is registered before the download, as with tag history, so
                    // delivered alarm items reach ProcessDownloadAlarmRedundancy.
                    Client.RegisterOnProcessAlarmItemRedundancyEvent(ProcessDownloadAlarmRedundancy);
                    Client.DownloadAlarmFiles(dic);
                }
            }

            // Logged in both directions, including when the alarms folder is missing and nothing
            // is sent.
            RuntimeLogger.Log(LogLevel.MessageSeverity.Action, RuntimeSource.Redundancy, StringTable.Redundancy_AlarmHistorySynchronized);
        }

        private void ProcessDownloadAlarmRedundancy(Dictionary<string, AlarmEngItem[]> alarmsItems)
        {
            // Received alarm items, keyed by name, go to the alarm manager's WriteDiscrepantItems.
            // Unlike the tag history callback, no separate file write follows.
            _alarmEngine.AlarmManager.WriteDiscrepantItems(alarmsItems);
        }


        private bool ContainsEventsHistoryFiles()
        {
            // Event history files use the *.EV pattern and are searched in the same alarms folder
            // as the *.ALR files.
            string alarDir = Paths.AlarmsPath;
            if (Directory.Exists(alarDir))
            {
                DirectoryInfo di = new DirectoryInfo(alarDir);
                var files = di.GetFiles("*.EV", SearchOption.AllDirectories).ToList();

                return files.Count() > 0;
            }

            return false;
        }

        /// <summary>
        /// Mirrors the alarm sync for *.EV event files holding EventEngItem lines. Here the mutex
        /// is taken at the start of the send path even if the alarms folder is missing, and it is
        /// released after the if/else rather than in a finally.
        /// </summary>
        private void SyncronizeEventsHistoryFiles(ProjectInfo _proj, Dictionary<string, long> dic, bool sendToRedudant)
        {
            Mutex mutex = null;
            if (sendToRedudant) //envia arquivos de historico para o destino
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Action, RuntimeSource.Alarms, StringTable.Redundancy_EventHistorySynchro_M_R);

                DirectoryInfo di;
                List<FileInfo> files;
                bool bCreatedNew;
                mutex = new Mutex(true, "MUTEX_KEYFILE", out bCreatedNew);
                if (!bCreatedNew)
                    mutex.WaitOne();

                if (Directory.Exists(Paths.AlarmsPath))
                {
                    try
                    {
                        di = new DirectoryInfo(Paths.AlarmsPath);
                        files = di.GetFiles("*.EV", SearchOption.AllDirectories).ToList();

                        foreach (FileInfo fi in files)
                        {
                            FileStream fs = null;
                            try
                            {
                            fs = fi.Open(FileMode.Open, FileAccess.Read);
                            var pureName = fi.Name;
                            if (pureName.Contains("_"))
                                pureName = pureName.Split("_")[0];

                            var redFileName = $@"{fi.FullName}_red";
                            long ticks;

                            // Uses the same base-name key and strict tick comparison on OrderTime
                            // as the alarm path.
                            if (dic != null && dic.TryGetValue(pureName, out ticks))
                            {
                                List<Kernel.Alarm.EventEngItem> evList = new List<Kernel.Alarm.EventEngItem>();
                                using (StreamReader reader = new StreamReader(fs))
                                {
                                    while (!reader.EndOfStream)
                                    {
                                        var line = reader.ReadLine();
                                        EventEngItem item;
                                        item = EventEngItem.Deserialize(line);
                                        // Only null results are dropped; unlike alarms, an event
                                        // item without a tag name is still kept.
                                        if (item != null)
                                        {
                                            if (item.OrderTime.Ticks > ticks)
                                            {
                                                evList.Add(item);
                                            }
                                        }
                                    }
                                }

                                if (evList.Count == 0)
                                    continue;

                                // Kept events are rewritten one serialized item per line into the
                                // _red copy, replacing any existing file of that name.
                                using (StreamWriter f = new StreamWriter(redFileName))
                                {
                                    foreach (var item in evList)
                                    {
                                        f.WriteLine(item.Serialize());
                                    }
                                }

                                fs.Close();
                                fs.Dispose();
                                fs = new FileStream(redFileName, FileMode.Open, FileAccess.Read);
                            }

                            string name = Path.GetFileName(fi.FullName);

                            // Same 16384-byte chunking as the other two paths, uploaded through
                            // UploadEventHistoryFile.
                            long fileSize = fs.Length / 16384;                            //Envia serializado
                            long sizeOffSet = fs.Length % 16384;
                            byte[] uploadedFile;
                            int arrLenTemp = 0;
                            for (; arrLenTemp < fileSize; arrLenTemp++)
                            {
                                //Le stream
                                uploadedFile = new byte[16384];
                                fs.Read(uploadedFile, 0, 16384);

                                Client.UploadEventHistoryFile(_proj.ProjectName, name, uploadedFile);
                            }

                            uploadedFile = new byte[sizeOffSet];
                            fs.Read(uploadedFile, 0, (int)sizeOffSet);

                            Client.UploadEventHistoryFile(_proj.ProjectName, name, uploadedFile);

                            fs.Close();
                            fs.Dispose();
                            fs = null;

                            if (File.Exists(redFileName))
                            {
                                File.Delete(redFileName);
                            }
                            }
                            catch
                            {
                                // On a failure the stream is closed and the next event file is
                                // tried.
                                fs?.Close();
                            }
                        }
                    }
                    catch
                    {
                        //Ignora erro de leitura
                    }
                }
            }
            else //Recebe arquivo de historico do primario
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Action, RuntimeSource.Redundancy, StringTable.Redundancy_EventHistorySynchro_R_M);
                if (dic.Count > 0)
                {
                    // The handler is registered before the download request, so delivered events
                    // reach ProcessDownloadEventRedundancy.
                    Client.RegisterOnProcessEventItemRedundancyEvent(ProcessDownloadEventRedundancy);
                    Client.DownloadEventFiles(dic);
                }
            }
            
            // mutex stays null on the receive path, so only a send call releases it here.
            if (mutex != null)
            {
                mutex.ReleaseMutex();
                mutex = null;
            }
            RuntimeLogger.Log(LogLevel.MessageSeverity.Action, RuntimeSource.Redundancy, StringTable.Redundancy_EventHistorySynchronized);
        }

        private void ProcessDownloadEventRedundancy(List<EventEngItem> eventItems)
        {
            // Events arrive as a flat list rather than a name-keyed dictionary and are handed to
            // the events manager's WriteDiscrepantItems.
            _alarmEngine.EventsManager.WriteDiscrepantItems(eventItems);
        }
    }
}
