/*
 * Keeps a standby server in step with this runtime. Dynamic tag changes and project settings are
 * forwarded through Client only while the other server reports StandBy. GetAlarmProps turns one
 * alarm of a tag into string key/value pairs. History (*.HF), alarm (*.ALR) and event (*.EV) files
 * are synchronised in either direction. When sending, each file is checked against a per-file
 * timestamp map, cut down to newer items in a temporary "_red" copy where the map has an entry,
 * and uploaded in 16384-byte chunks; when receiving, a callback is registered, a download is
 * requested, and the callback hands received items to the history or alarm engine. File walks take
 * the named mutexes "MUTEX_KEYFILE" or "MUTEX_RECIPE", so they run one at a time with other
 * holders of the same name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel;
using Kernel.AppClient;
using Kernel.Messages;
using Kernel.Helpers;
using Kernel.Tag;
using ProtoBuf;
using HistoryEngine;
using AlarmsEngine;
using Kernel.History;
using Kernel.ProjectInfo;
using Kernel.Alarm;
using Kernel.Security;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace SharedRunTimeLibrary
{
    public partial class RunTimeManager
    {
        #region Dynamic Tag

        /// <summary>
        /// Collects the state, start, return and acknowledge properties of one alarm of a tag into
        /// a dictionary keyed by the upper-cased type plus a suffix. A null or empty type, a tag
        /// that is neither numeric nor boolean, or a type that matches no case gives an empty
        /// dictionary. For example, a numeric tag with type "hi" gives keys "HI.STATE",
        /// "HI.STARTTIME", "HI.RETURNTIME" and "HI.ACKTIME", each holding Convert.ToString of the
        /// matching property.
        /// </summary>
        private Dictionary<string, string> GetAlarmProps(ITag itag, string type)
        {
            Dictionary<string, string> returnValues = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(type))
            {
                // Each stays null unless a case below picks an alarm, and only non-null ones
                // become entries, so the dictionary can hold fewer than four keys.
                ITagProperty alarmState = null, startTime = null, returnTime = null, ackTime = null;

                if (itag is ITagNumeric tagNumeric)
                {
                    // Numeric types are matched after upper-casing, so "lolo" and "LoLo" both
                    // reach the LoLo limit alarm.
                    switch (type.ToUpper())
                    {
                        case "LOLO":
                            alarmState = tagNumeric.LimitAlarmLoLo.AlarmState;
                            startTime = tagNumeric.LimitAlarmLoLo.StartTime;
                            returnTime = tagNumeric.LimitAlarmLoLo.ReturnTime;
                            ackTime = tagNumeric.LimitAlarmLoLo.AckTime;
                            break;
                        case "LO":
                            alarmState = tagNumeric.LimitAlarmLo.AlarmState;
                            startTime = tagNumeric.LimitAlarmLo.StartTime;
                            returnTime = tagNumeric.LimitAlarmLo.ReturnTime;
                            ackTime = tagNumeric.LimitAlarmLo.AckTime;
                            break;
                        case "HI":
                            alarmState = tagNumeric.LimitAlarmHi.AlarmState;
                            startTime = tagNumeric.LimitAlarmHi.StartTime;
                            returnTime = tagNumeric.LimitAlarmHi.ReturnTime;
                            ackTime = tagNumeric.LimitAlarmHi.AckTime;
                            break;
                        case "HIHI":
                            alarmState = tagNumeric.LimitAlarmHiHi.AlarmState;
                            startTime = tagNumeric.LimitAlarmHiHi.StartTime;
                            returnTime = tagNumeric.LimitAlarmHiHi.ReturnTime;
                            ackTime = tagNumeric.LimitAlarmHiHi.AckTime;
                            break;
                        case "DEVIATION":
                            alarmState = tagNumeric.DeviationAlarm.AlarmState;
                            startTime = tagNumeric.DeviationAlarm.StartTime;
                            returnTime = tagNumeric.DeviationAlarm.ReturnTime;
                            ackTime = tagNumeric.DeviationAlarm.AckTime;
                            break;
                        case "FREEZE":
                            alarmState = tagNumeric.FreezeAlarm.AlarmState;
                            startTime = tagNumeric.FreezeAlarm.StartTime;
                            returnTime = tagNumeric.FreezeAlarm.ReturnTime;
                            ackTime = tagNumeric.FreezeAlarm.AckTime;
                            break;
                        case "WATCHDOG":
                            alarmState = tagNumeric.WatchDogAlarm.AlarmState;
                            startTime = tagNumeric.WatchDogAlarm.StartTime;
                            returnTime = tagNumeric.WatchDogAlarm.ReturnTime;
                            ackTime = tagNumeric.WatchDogAlarm.AckTime;
                            break;
                    }
                }
                else if (itag is ITagBool tagBool)
                {
                    // Boolean types are matched exactly as given: only "TRUE" and "FALSE" select
                    // an alarm, so "true" matches no case and the result stays empty.
                    switch (type)
                    {
                        case "TRUE":
                            alarmState = tagBool.BooleanAlarm.AlarmState;
                            startTime = tagBool.BooleanAlarm.StartTime;
                            returnTime = tagBool.BooleanAlarm.ReturnTime;
                            ackTime = tagBool.BooleanAlarm.AckTime;
                            break;
                        case "FALSE":
                            alarmState = tagBool.BooleanAlarmFalse.AlarmState;
                            startTime = tagBool.BooleanAlarmFalse.StartTime;
                            returnTime = tagBool.BooleanAlarmFalse.ReturnTime;
                            ackTime = tagBool.BooleanAlarmFalse.AckTime;
                            break;
                    }
                }

                // Keys always use the upper-cased type, so they come out in upper case whichever
                // branch ran; the four suffixes differ, so Add never meets a duplicate key.
                if (alarmState != null)
                    returnValues.Add(type.ToUpper() + ".STATE", Convert.ToString(alarmState));

                if (startTime != null)
                    returnValues.Add(type.ToUpper() + ".STARTTIME", Convert.ToString(startTime));

                if (returnTime != null)
                    returnValues.Add(type.ToUpper() + ".RETURNTIME", Convert.ToString(returnTime));

                if (ackTime != null)
                    returnValues.Add(type.ToUpper() + ".ACKTIME", Convert.ToString(ackTime));
            }
            return returnValues;
        }

        /// <summary>
        /// Forwards a dynamic tag addition to the other server only when it reports StandBy; in any
        /// other status the call does nothing and that change is not passed on.
        /// </summary>
        private void AddDynamicTagRedundant(string tagName, Dictionary<string, object> properties)
        {
            if (RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.StandBy)
            {
                Client.AddDynamicTag(tagName, properties);
            }
        }

        /// <summary>
        /// Same StandBy gate as AddDynamicTagRedundant, forwarding a clear of the named dynamic
        /// tag.
        /// </summary>
        private void ClearDynamicTagRedundant(string tagName)
        {
            if (RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.StandBy)
            {
                Client.ClearDynamicTag(tagName);
            }
        }

        /// <summary>
        /// Same StandBy gate, forwarding removal of the entry at index from the named dynamic tag.
        /// </summary>
        private void RemoveDynamicTagRedundant(string tagName, int index)
        {
            if (RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.StandBy)
            {
                Client.RemoveDynamicTag(tagName, index);
            }
        }

        #endregion 

        #region Project Settings Methods

        /// <summary>
        /// Pushes the project settings through Client only while the other server is StandBy;
        /// otherwise nothing is sent.
        /// </summary>
        private void ProjectSetting_SendToRedundant()
        {
            if (RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.StandBy)
            {
                Client.SendProjectSettings();
            }
        }

        #endregion 

        #region Historical Data Methods

        private void LoadRedundancyHistory()
        {

        }

        private void UnloadRedundancyHistory()
        {

        }

        /// <summary>
        /// Reports whether any *.HF file exists anywhere below the project's History folder,
        /// subfolders included; a missing folder gives false.
        /// </summary>
        private bool ContainsHistoryFiles(ProjectInfo _proj)
        {
            string path;
            path = Paths.AppendProjectPath("History");
            if (Directory.Exists(path))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(path);
                return dirInfo.GetFiles("*.HF", SearchOption.AllDirectories).ToList().Count > 0;
            }
            return false;
        }
        /// <summary>
        /// Synchronises history files in one of two directions. With sendToRedundant, every *.HF
        /// file under the History folder is uploaded through Client, cut down to newer items when
        /// dic holds a timestamp for it. Otherwise the other side is asked for the files listed in
        /// dic, and the items it returns are written by ProcessDownloadHistoryRedundancy. The whole
        /// run holds the named mutex "MUTEX_KEYFILE", which the alarm and event synchronisers also
        /// take.
        /// </summary>
        private void SyncronizeHistoryFiles(ProjectInfo _proj, Dictionary<string, long> dic, bool sendToRedundant)
        {

            Mutex mtx;
            bool createdNew = false;
            // Asking for initial ownership means a newly created mutex is already held by this
            // thread. When the name already existed, ownership is not granted, and the WaitOne
            // below blocks until the current holder releases it.
            mtx = new Mutex(true, "MUTEX_KEYFILE", out createdNew);

            if (!createdNew)
            {
                mtx.WaitOne();
            }

            // The finally block releases the mutex even if a branch throws, so other waiters on
            // "MUTEX_KEYFILE" are not left blocked.
            try
            {
            if (sendToRedundant)
            {
                RuntimeLogger.Log(MessageSeverity.INFO, RuntimeSource.TRENDING, StringTable.Redundancy_HistorySynchro_M_R);
                if (Directory.Exists(Paths.AppendProjectPath("History")))
                {
                    try
                    {
                        DirectoryInfo dirInfo = new DirectoryInfo(Paths.AppendProjectPath("History"));
                        foreach (var fileInfo in dirInfo.GetFiles("*.HF", SearchOption.AllDirectories).ToList())
                        {
                            // Opened before the try so the finally below can close it; when the
                            // file is cut down, this variable is switched to a stream on the
                            // temporary copy.
                            FileStream fs = fileInfo.Open(FileMode.Open, FileAccess.Read);
                            string file = fileInfo.Name;
                            // The lookup key is the part of the file name before the first
                            // underscore, or the whole name with its extension when there is none:
                            // "Trend_01.HF" looks up "Trend", while "Trend.HF" looks up
                            // "Trend.HF".
                            if (file.Contains("_"))
                            {
                                file = file.Split("_")[0];
                            }
                            // Newer items go to a sibling file named like the original with "_red"
                            // appended; the finally deletes it once the upload is done.
                            string tempFile = fileInfo.FullName + "_red";
                            try
                            {
                                // With a null dic, or no timestamp for this key, the whole file is
                                // sent unchanged from its start.
                                if (dic != null && dic.TryGetValue(file, out long timestamp))
                                {
                                    List<HistoryEngItem> itemsToSend = new List<HistoryEngItem>();
                                    // Items are read as a sequence of Base128 length-prefixed
                                    // protobuf messages, the same layout SerializeWithLengthPrefix
                                    // writes below, so the temporary copy keeps the format of the
                                    // original.
                                    foreach (HistoryEngItem item in Serializer.DeserializeItems<HistoryEngItem>(fs, PrefixStyle.Base128, 0).ToList())
                                    {
                                        // Only items strictly newer than the stored value are
                                        // kept; an item whose Timestamp equals it is dropped.
                                        if (item.Timestamp > timestamp)
                                        {
                                            itemsToSend.Add(item);
                                        }
                                    }

                                    // When nothing is newer, the file is not uploaded at all; the
                                    // finally still runs, closing the stream and removing any
                                    // temporary file.
                                    if (itemsToSend.Count == 0) continue;

                                    using (FileStream fileData = new FileStream(tempFile, FileMode.Append, FileAccess.Write))
                                    {
                                        foreach (HistoryEngItem t in itemsToSend)
                                        {
                                            Serializer.SerializeWithLengthPrefix(fileData, t, PrefixStyle.Base128);
                                        }
                                    }

                                    // The original stream has been read to its end, so it is
                                    // closed and the upload reads from the start of the trimmed
                                    // copy instead.
                                    fs.Close();
                                    fs.Dispose();
                                    fs = new FileStream(tempFile, FileMode.Open, FileAccess.Read);
                                }

                                //Send to Redundant
                                string fileName = Path.GetFileName(fileInfo.FullName);
                                // The file goes out as full 16384-byte chunks followed by one
                                // remainder chunk. A 40000-byte file gives divResult 2 and
                                // restResult 7232, so there are three uploads of 16384, 16384 and
                                // 7232 bytes. A length that is an exact multiple, or zero, still
                                // ends with a zero-length upload.
                                long divResult = fs.Length / 16384L;
                                long restResult = fs.Length % 16384L;
                                int i = 0;
                                for (i = 0; i < divResult; i++)
                                {
                                    byte[] buffer = new byte[16384];
                                    fs.Read(buffer, 0, 16384);
                                    Client.UploadHistoryFile(_proj.ProjectName, fileName, buffer);
                                }
                                byte[] bufferrest = new byte[restResult];
                                fs.Read(bufferrest, 0, (int)restResult);
                                Client.UploadHistoryFile(_proj.ProjectName, fileName, bufferrest);
                            }
                            catch { }
                            finally
                            {
                                // Runs after a successful upload, a skipped file or a swallowed
                                // exception alike, so each file's stream is closed and its
                                // temporary copy removed before the next file is opened.
                                if (fs != null)
                                {
                                    fs.Close();
                                    fs.Dispose();
                                    fs = null;
                                }
                                if (File.Exists(tempFile))
                                {
                                    File.Delete(tempFile);
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
            else
            {
                // Receiving direction: nothing is requested when dic is empty. Otherwise the
                // handler is registered before the download request, so items that Client delivers
                // through it are written to the local history engine.
                RuntimeLogger.Log(MessageSeverity.INFO, RuntimeSource.TRENDING, StringTable.Redundancy_HistorySynchro_R_M);
                if (dic.Count > 0)
                {
                    
                    Client.RegisterOnProcessHistItemRedundancyEvent(ProcessDownloadHistoryRedundancy);
                    Client.DownloadHistoryFiles(dic);
                    
                }
            }

            }
            finally
            {
            if (mtx != null)
            {
                mtx.ReleaseMutex();
                mtx = null;
            }
            }

            // Logged after the mutex is released, in both directions, whether or not any file was
            // sent or requested.
            RuntimeLogger.Log(MessageSeverity.INFO, RuntimeSource.TRENDING, StringTable.Redundancy_HistorySynchronized);
        }
        /// <summary>
        /// Callback for downloaded history: the received items, grouped by key, are merged into the
        /// history engine as discrepant items, and WriteFiles is called with null only after that
        /// merge.
        /// </summary>
        private void ProcessDownloadHistoryRedundancy(Dictionary<string, Kernel.History.HistoryItem[]> historyItems)
        {
            _historyEngine.Manager.WriteDiscrepantItems(historyItems);
            _historyEngine.Manager.WriteFiles(null);
        }

        #endregion 

        #region Alarm Events Methods
        /// <summary>
        /// Same check as ContainsHistoryFiles but for *.ALR files below Paths.AlarmsPath,
        /// subfolders included; a missing folder gives false.
        /// </summary>
        private bool ContainsAlarmsHistoryFiles()
        {
            string path;
            path = Kernel.Helpers.Paths.AlarmsPath;
            if (Directory.Exists(path))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(path);
                return dirInfo.GetFiles("*.ALR", SearchOption.AllDirectories).ToList().Count > 0;
            }
            return false;
        }
        /// <summary>
        /// Alarm counterpart of SyncronizeHistoryFiles. Sending reads each *.ALR file as one
        /// serialized AlarmEngItem per line, keeps the items whose OrderTime.Ticks is above the
        /// stored value, and uploads through UploadAlarmHistoryFile. Receiving registers
        /// ProcessDownloadAlarmRedundancy and requests the files in dic. Here the mutex is taken
        /// only in the sending direction, and only when the alarms folder exists.
        /// </summary>
        private void SyncronizeAlarmHistoryFiles(ProjectInfo _proj, Dictionary<string, long> dic, bool sendToRedudant)
        {
            if (sendToRedudant)
            {
                RuntimeLogger.Log(MessageSeverity.INFO, RuntimeSource.ALARMS, StringTable.Redundancy_AlarmHistorySynchro_M_R);
                if (Directory.Exists(Paths.AlarmsPath))
                {
                    Mutex mtx;
                    bool createdNew = false;
                    // Same "MUTEX_KEYFILE" name as the history and event synchronisers, so their
                    // file walks are serialised with this one across the machine.
                    mtx = new Mutex(true, "MUTEX_KEYFILE", out createdNew);

                    if (!createdNew)
                    {
                        mtx.WaitOne();
                    }

                    try
                    {
                        DirectoryInfo dirInfo = new DirectoryInfo(Paths.AlarmsPath);
                        foreach (var fileInfo in dirInfo.GetFiles("*.ALR", SearchOption.AllDirectories).ToList())
                        {
                            FileStream fs = null;
                            try
                            {
                            // Opening inside the try lets the catch close the stream when anything
                            // below fails for this file; the loop then moves on to the next file.
                            fs = fileInfo.Open(FileMode.Open, FileAccess.Read);
                            string file = fileInfo.Name;
                            if (file.Contains("_"))
                            {
                                // Same key rule as the history files: the text before the first
                                // underscore, or the full name when there is none.
                                file = file.Split("_")[0];
                            }
                            string tempFile = fileInfo.FullName + "_red";
                            if (dic != null && dic.TryGetValue(file, out long timestamp))
                            {
                                List<AlarmEngItem> items = new List<AlarmEngItem>();
                                // Disposing the StreamReader also disposes fs, so the original
                                // stream is already closed when the trimmed copy takes its place
                                // below.
                                using (StreamReader sr = new StreamReader(fs))
                                {
                                    while (!sr.EndOfStream)
                                    {
                                        AlarmEngItem item = AlarmEngItem.Deserialize(sr.ReadLine());
                                        // Lines that do not deserialize to an item, or that give
                                        // an item with no tag name, are left out of the trimmed
                                        // copy.
                                        if (item != null && !string.IsNullOrEmpty(item.TagName))
                                        {
                                            // Values in dic are compared as tick counts here: an
                                            // alarm ordered at exactly the stored tick is dropped,
                                            // and one ordered a tick later is kept.
                                            if (item.OrderTime.Ticks > timestamp)
                                            {
                                                items.Add(item);
                                            }
                                        }
                                    }
                                }

                                // With no newer alarms the file is not uploaded; the reader has
                                // already closed the stream and no temporary file was written.
                                if (items.Count == 0) continue;

                                // StreamWriter given a path overwrites any existing file of that
                                // name and writes one serialized item per line, the layout the
                                // reading loop above expects.
                                using (StreamWriter sw = new StreamWriter(tempFile))
                                {
                                    foreach (AlarmEngItem t in items)
                                    {
                                        sw.WriteLine(t.Serialize());
                                    }
                                }

                                // Closing again after the reader disposed the stream does no harm;
                                // fs then points at the trimmed copy, so the chunked upload sends
                                // only the newer lines.
                                fs.Close();
                                fs.Dispose();
                                fs = new FileStream(tempFile, FileMode.Open, FileAccess.Read);
                            }

                            //Send to Redundant
                            string fileName = Path.GetFileName(fileInfo.FullName);
                            // Same chunking as the history upload: full 16384-byte pieces, then
                            // the remainder, which is a zero-length upload when the length divides
                            // evenly.
                            long divResult = fs.Length / 16384L;
                            long restResult = fs.Length % 16384L;
                            int i = 0;
                            for (i = 0; i < divResult; i++)
                            {
                                byte[] buffer = new byte[16384];
                                fs.Read(buffer, 0, 16384);
                                Client.UploadAlarmHistoryFile(_proj.ProjectName, fileName, buffer);
                            }
                            byte[] bufferrest = new byte[restResult];
                            fs.Read(bufferrest, 0, (int)restResult);
                            Client.UploadAlarmHistoryFile(_proj.ProjectName, fileName, bufferrest);
                            fs.Close();
                            fs.Dispose();
                            fs = null;
                            if (File.Exists(tempFile))
                            {
                                File.Delete(tempFile);
                            }
                            }
                            catch
                            {
                                fs?.Close();
                            }
                        }
                    }
                    catch { }
                    finally
                    {
                        // Released in finally, so a failure while listing or walking the folder
                        // still frees the name for the other synchronisers.
                        mtx.ReleaseMutex();
                        mtx = null;
                    }
                }
            }
            else
            {
                // Receiving direction: the handler is attached before the download request, and an
                // empty dic requests nothing.
                RuntimeLogger.Log(MessageSeverity.INFO, RuntimeSource.TRENDING, StringTable.Redundancy_AlarmHistorySynchro_R_M);
                if (dic.Count > 0)
                {                  
                    Client.RegisterOnProcessAlarmItemRedundancyEvent(ProcessDownloadAlarmRedundancy);
                    Client.DownloadAlarmFiles(dic);
                }
            }

            RuntimeLogger.Log(MessageSeverity.INFO, RuntimeSource.TRENDING, StringTable.Redundancy_AlarmHistorySynchronized);
        }
        /// <summary>
        /// Callback for downloaded alarms: passes the received items, grouped by key, to the alarm
        /// manager's WriteDiscrepantItems.
        /// </summary>
        private void ProcessDownloadAlarmRedundancy(Dictionary<string, Kernel.Alarm.AlarmEngItem[]> alarmsItems)
        {
            _alarmEngine.AlarmManager.WriteDiscrepantItems(alarmsItems);
        }

        /// <summary>
        /// Checks for *.EV files in the same alarms folder as the *.ALR check, subfolders included;
        /// a missing folder gives false.
        /// </summary>
        private bool ContainsEventsHistoryFiles()
        {
            string path;
            path = Kernel.Helpers.Paths.AlarmsPath;
            if (Directory.Exists(path))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(path);
                return dirInfo.GetFiles("*.EV", SearchOption.AllDirectories).ToList().Count > 0;
            }
            return false;
        }
        /// <summary>
        /// Event counterpart of the alarm synchroniser, reading *.EV files line by line as
        /// EventEngItem and uploading through UploadEventHistoryFile. The mutex is taken in the
        /// sending direction even when the folder is missing. It is released near the end only if
        /// it was taken, so when receiving, mtx stays null.
        /// </summary>
        private void SyncronizeEventsHistoryFiles(ProjectInfo _proj, Dictionary<string, long> dic, bool sendToRedudant)
        {
            // Starts as null so the release check near the end can tell whether this call took the
            // mutex.
            Mutex mtx = null;
            if (sendToRedudant)
            {
                RuntimeLogger.Log(MessageSeverity.INFO, RuntimeSource.ALARMS, StringTable.Redundancy_EventHistorySynchro_M_R);
                bool createdNew = false;
                mtx = new Mutex(true, "MUTEX_KEYFILE", out createdNew);

                if (!createdNew)
                {
                    mtx.WaitOne();
                }

                if (Directory.Exists(Paths.AlarmsPath))
                {
                    try
                    {
                        DirectoryInfo dirInfo = new DirectoryInfo(Paths.AlarmsPath);
                        foreach (var fileInfo in dirInfo.GetFiles("*.EV", SearchOption.AllDirectories).ToList())
                        {
                            FileStream fs = null;
                            try
                            {
                            fs = fileInfo.Open(FileMode.Open, FileAccess.Read);
                            string file = fileInfo.Name;
                            if (file.Contains("_"))
                            {
                                file = file.Split("_")[0];
                            }
                            string tempFile = fileInfo.FullName + "_red";
                            if (dic != null && dic.TryGetValue(file, out long timestamp))
                            {
                                List<EventEngItem> items = new List<EventEngItem>();
                                using (StreamReader sr = new StreamReader(fs))
                                {
                                    while (!sr.EndOfStream)
                                    {
                                        EventEngItem item = EventEngItem.Deserialize(sr.ReadLine());
                                        // Unlike the alarm filter, any item that deserializes is
                                        // kept whatever its tag name, and is then filtered by
                                        // OrderTime ticks.
                                        if (item != null)
                                        {
                                            if (item.OrderTime.Ticks > timestamp)
                                            {
                                                items.Add(item);
                                            }
                                        }
                                    }
                                }

                                // Files with nothing newer than the stored tick value are not
                                // uploaded; the reader has already closed the stream.
                                if (items.Count == 0) continue;

                                using (StreamWriter sw = new StreamWriter(tempFile))
                                {
                                    foreach (EventEngItem t in items)
                                    {
                                        sw.WriteLine(t.Serialize());
                                    }
                                }

                                fs.Close();
                                fs.Dispose();
                                fs = new FileStream(tempFile, FileMode.Open, FileAccess.Read);
                            }

                            //Send to Redundant
                            string fileName = Path.GetFileName(fileInfo.FullName);
                            // Same 16384-byte chunking as the alarm and history uploads, ending
                            // with a remainder chunk that may be empty.
                            long divResult = fs.Length / 16384L;
                            long restResult = fs.Length % 16384L;
                            int i = 0;
                            for (i = 0; i < divResult; i++)
                            {
                                byte[] buffer = new byte[16384];
                                fs.Read(buffer, 0, 16384);
                                Client.UploadEventHistoryFile(_proj.ProjectName, fileName, buffer);
                            }
                            byte[] bufferrest = new byte[restResult];
                            fs.Read(bufferrest, 0, (int)restResult);
                            Client.UploadEventHistoryFile(_proj.ProjectName, fileName, bufferrest);
                            fs.Close();
                            fs.Dispose();
                            fs = null;
                            if (File.Exists(tempFile))
                            {
                                File.Delete(tempFile);
                            }
                            }
                            catch
                            {
                                fs?.Close();
                            }
                        }
                    }
                    catch { }
                }
            }
            else
            {
                RuntimeLogger.Log(MessageSeverity.INFO, RuntimeSource.TRENDING, StringTable.Redundancy_EventHistorySynchro_R_M);
                // Receiving direction: the event handler is registered before the download is
                // requested, and an empty dic requests nothing.
                if (dic.Count > 0)
                {                   
                    Client.RegisterOnProcessEventItemRedundancyEvent(ProcessDownloadEventRedundancy);
                    Client.DownloadEventFiles(dic);
                }
            }

            // Reached in both directions; the release is skipped when receiving because no mutex
            // was taken.
            if (mtx != null)
            {
                mtx.ReleaseMutex();
                mtx = null;
            }

            RuntimeLogger.Log(MessageSeverity.INFO, RuntimeSource.TRENDING, StringTable.Redundancy_EventHistorySynchronized);
        }
        /// <summary>
        /// Callback for downloaded events, handing the received list to the events manager's
        /// WriteDiscrepantItems.
        /// </summary>
        private void ProcessDownloadEventRedundancy(List<EventEngItem> eventItems)
        {
            _alarmEngine.EventsManager.WriteDiscrepantItems(eventItems);
        }
        #endregion

        #region Recipe Files methods

        /// <summary>
        /// Synchronises recipe files named by full path. Sending uploads each existing file whole,
        /// with no timestamp filtering, in 16384-byte chunks through UploadRecipeFile. Receiving
        /// hands the list of paths to Client's BringRecipeFilesAsync. It takes its own named mutex
        /// "MUTEX_RECIPE", separate from the one the history and alarm synchronisers use, and
        /// disposes it when done.
        /// </summary>
        private void SyncronizeRecipeFiles(ProjectInfo _proj, List<string> paths, bool sendToRedundant)
        {
            // A null or empty list returns before any logging or locking.
            if (paths == null || paths.Count == 0) return;
            RuntimeLogger.Log(MessageSeverity.INFO, RuntimeSource.TRENDING, StringTable.Redundancy_HistorySynchro_M_R);
            Mutex mtx;
            bool createdNew = false;
            mtx = new Mutex(true, "MUTEX_RECIPE", out createdNew);

            if (!createdNew)
            {
                mtx.WaitOne();
            }

            try
            {
            if (sendToRedundant) {
                RuntimeLogger.Log(MessageSeverity.INFO, RuntimeSource.RECIPES, StringTable.Redundancy_RecipeSynchro_M_R);
                             
                foreach (var filePath in paths)
                {                   
                    // Paths that do not exist are passed over without any message.
                    if (File.Exists(filePath))
                    {
                        // The using block closes each file even when the inner catch swallows an
                        // upload failure.
                        using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                        {
                            try
                            {
                                long divResult = fs.Length / 16384L;
                                long restResult = fs.Length % 16384L;
                                int i = 0;
                                for (i = 0; i < divResult; i++)
                                {
                                    byte[] buffer = new byte[16384];
                                    fs.Read(buffer, 0, 16384);
                                    // The full path, not just the file name, is passed as the
                                    // name, unlike the history and alarm uploads.
                                    Client.UploadRecipeFile(_proj.ProjectName, filePath, buffer);
                                }
                                byte[] bufferrest = new byte[restResult];
                                fs.Read(bufferrest, 0, (int)restResult);
                                Client.UploadRecipeFile(_proj.ProjectName, filePath, bufferrest);
                            }
                            catch { }
                        }
                    }

                }
            } else {
                RuntimeLogger.Log(MessageSeverity.INFO, RuntimeSource.RECIPES, StringTable.Redundancy_RecipeSynchro_R_M);
                // No local file is read in this direction; the listed paths are passed to Client
                // as given.
                Client.BringRecipeFilesAsync(paths);
            }

            RuntimeLogger.Log(MessageSeverity.INFO, RuntimeSource.TRENDING, StringTable.Redundancy_HistorySynchronized);
            }
            finally
            {
            // Unlike the other synchronisers, this one also disposes the mutex after releasing it.
            if (mtx != null)
            {
                mtx.ReleaseMutex();
                mtx.Dispose();
                mtx = null;
            }
            }

            RuntimeLogger.Log(MessageSeverity.INFO, RuntimeSource.RECIPES, StringTable.Redundancy_RecipeSynchronized);
        }

        #endregion

    }
}
