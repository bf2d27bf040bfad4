/*
 * Wraps an S7CommPlus connection so a host can connect to a Siemens PLC, list its symbols, and
 * read or write tags in batches. Connect opens the session and, on its first success, browses the
 * PLC's symbols into m_varInfoList. Each symbol gets a "Blocks." or "Tags.Table." prefix, and that
 * renamed list is what GetPLCTags, Read and Write match addresses against. Connect, Disconnect,
 * the batch read and the whole of Write are serialized on m_lockComm. Per-item results are
 * returned by setting DriverItem.Status and raising ReadFinishEvent or WriteFinishEvent, and
 * progress and errors go out through SendLogEvent. A failed batch read or write disconnects, so
 * the next IsConnected call returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using S7CommPlusDriver;
using S7CommPlusDriver.ClientApi;

namespace DorvaRex
{
    /// <summary>
    /// Holds one PLC session and the symbol table browsed from it; all public operations share
    /// m_connection and the state flags declared at the end of the class.
    /// </summary>
    public class Runtime
    {
        #region Properties

        /// <summary>
        /// Signature for the per-item read callback, raised after an item's Values and Status have
        /// been set.
        /// </summary>
        public delegate void ReadFinishHandler(DriverItem item);
        /// <summary>
        /// Raised once for each item placed in the batch; in the exception path it is raised for
        /// every item passed to Read.
        /// </summary>
        public event ReadFinishHandler ReadFinishEvent;

        /// <summary>
        /// Signature for the per-item write callback, raised after the item's final Status is set.
        /// </summary>
        public delegate void WriteFinishHandler(DriverItem item);
        public event WriteFinishHandler WriteFinishEvent;

        /// <summary>
        /// log_type is 1 for errors and 4 for informational messages everywhere in this class.
        /// </summary>
        public delegate void SendLogHandler(int log_type, string log);
        /// <summary>
        /// Receives every progress and error message; with no subscriber the messages are dropped
        /// because each call uses ?.Invoke.
        /// </summary>
        public event SendLogHandler SendLogEvent;

        #endregion

        #region Public Methods
        /// <summary>
        /// Runtime constructor
        /// </summary>
        public Runtime()
        {
            // Starts as disconnected, so IsConnected checks the connecting and disconnecting flags
            // until the first Connect finishes.
            m_disconnected = true;
            m_lockDisconnect = new object();
            m_lockComm = new object();
            // Created empty here, so GetPLCTags returns an empty list and every Read or Write item
            // fails lookup until a Connect has browsed successfully.
            m_varInfoList = new List<VarInfo>();
            m_syncObject = new object();
        }

        /// <summary>
        /// Returns 0 on success, 6 when the library reports a connect, block-list or browse
        /// failure, and 5 on an exception. On .NET Framework the attribute lets the catch below
        /// also catch corrupted-state exceptions such as access violations.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        [System.Security.SecurityCritical]
        /// <summary>
        /// Connect to Siemens PLC
        /// </summary>
        /// <param name="config">Configuration Connect</param>
        /// <returns></returns>
        public int Connect(Configuration config)
        {
            var retorno = 0;

            try
            {
                // Taken for the whole connect, so a Read batch, Write or Disconnect on another
                // thread waits until the new session is ready or has failed.
                lock (m_lockComm)
                {
                    m_config = config;

                    // IsConnected polls this flag while m_disconnected is still true; the finally
                    // block clears it on every exit path.
                    m_connecting = true;

                    var timeout = config.Timeout;

                    // A zero or negative configured timeout falls back to 5000 before it is passed
                    // to the library's Connect.
                    if (timeout <= 0) timeout = 5000;

                    SendLogEvent?.Invoke(4, "Driver Siemens-TIA-TLS" + " - v1.0-beta1");

                    // From here on, everything written to Console in this process goes into an
                    // in-memory writer instead of standard output.
                    Console.SetOut(new StringWriter());

                    // Any previous session is closed before it is replaced, so reconnecting does
                    // not leave the old one open.
                    if (m_connection != null)
                    {
                        m_connection.Disconnect();
                    }

                    m_connection = new S7CommPlusConnection();

                    // A nonzero return means failure: m_connection is set to null so IsConnected
                    // reports false, and 6 is returned.
                    if (m_connection.Connect(m_config.IP, m_config.Password, m_config.User, timeout) != 0)
                    {
                        SendLogEvent?.Invoke(1, "Driver Siemens-TIA-TLS" + " - Error on Connect");

                        m_connection = null;

                        return retorno = 6;
                    }

                    // The browse runs only once per Runtime. Later reconnects reuse the symbol
                    // list and the names already renamed below, so the prefixes are never applied
                    // twice.
                    if (!m_tagsBrowsed)
                    {
                        S7CommPlusConnection.CpuInfo info = default;

                        // The CPU details are only logged; nothing else in this class reads them.
                        m_connection.GetCpuInfos(ref info);

                        SendLogEvent?.Invoke(4, "Driver Siemens-TIA-TLS - MLFB: " + info.CpuMlfb);
                        SendLogEvent?.Invoke(4, "Driver Siemens-TIA-TLS - CPU Firmware: " + info.CpuFirmware);
                        SendLogEvent?.Invoke(4, "Driver Siemens-TIA-TLS - PlcName: " + info.PlcName);
                        SendLogEvent?.Invoke(4, "Driver Siemens-TIA-TLS - Version Tia: " + info.VersionTia);
                        SendLogEvent?.Invoke(4, "Driver Siemens-TIA-TLS - Project Name: " + info.ProjectName);

                        #region Get Datablocks list

                        // Fills m_datablockList, the library's list of data blocks, which is read
                        // only by the loop further down.
                        if (m_connection.GetListOfDatablocks(out m_datablockList) != 0)
                        {
                            SendLogEvent?.Invoke(1, "Driver Siemens-TIA-TLS" + " - Error getting DB list");

                            m_connection = null;

                            return retorno = 6;
                        }

                        // Replaces the list created in the constructor with the browsed symbols. A
                        // failure here leaves m_tagsBrowsed false, so the next Connect tries the
                        // whole browse again.
                        if (m_connection.Browse(out m_varInfoList) != 0)
                        {
                            SendLogEvent?.Invoke(1, "Driver Siemens-TIA-TLS" + " - Error getting Tags list");

                            m_connection = null;

                            return retorno = 6;
                        }

                        // Renames every symbol so that Read and Write can tell the two address
                        // forms apart. Example: "MArea.Motor" loses its first 6 characters and
                        // becomes "Tags.Table.Motor", while "DB1.Speed" becomes
                        // "Blocks.DB1.Speed". The test uses Contains, not StartsWith.
                        foreach (S7CommPlusDriver.VarInfo v in m_varInfoList)
                        {
                            if (v.Name.Contains("MArea.") || v.Name.Contains("QArea.") || v.Name.Contains("IArea."))
                            {
                                v.Name = "Tags.Table." + v.Name.Substring(6);
                            }
                            else
                            {
                                v.Name = "Blocks." + v.Name;
                            }
                        }

                        // Pairs each data block's name with its relation id, then adds entries
                        // named I, Q, M, T and C with fixed ids after the block entries.
                        List<DatablockInfo> result = new List<DatablockInfo>();

                        DatablockInfo d = new DatablockInfo();

                        foreach (var db in m_datablockList)
                        {
                            d.name = db.db_name;
                            d.id = db.db_block_ti_relid;
                            result.Add(d);
                        }

                        d.name = "I";
                        d.id = 0x90010000;
                        result.Add(d);
                        d.name = "Q";
                        d.id = 0x90020000;
                        result.Add(d);
                        d.name = "M";
                        d.id = 0x90030000;
                        result.Add(d);
                        d.name = "T";
                        d.id = 0x90050000;
                        result.Add(d);
                        d.name = "C";
                        d.id = 0x90060000;
                        result.Add(d);

                        #endregion
                    }

                    // Only reached when the browse succeeded or was already done, because each
                    // failure above returns before this line.
                    m_tagsBrowsed = true;

                    retorno = 0;
                }
            }
            catch (Exception e)
            {
                // The exception message is logged, the session is dropped and 5 is returned.
                SendLogEvent?.Invoke(1, "Driver Siemens-TIA-TLS - Error - Unexpected exception on connect: " + e.Message);

                m_connection = null;

                retorno = 5;
            }
            finally
            {
                // Runs on every path, including the early returns. m_disconnected is cleared even
                // after a failed connect, so IsConnected then relies on m_connection being null.
                m_connecting = false;

                m_disconnected = false;
            }

            return retorno;
        }

        /// <summary>
        /// Get Connect State
        /// </summary>
        /// <returns>Connect State</returns>
        public bool IsConnected()
        {
            // The waits run only while m_disconnected is true, that is, before the first Connect
            // has finished or after a Disconnect.
            if (m_disconnected)
            {
                // Polls every 5 seconds and logs each wait, so a caller can block for as long as
                // the other thread's connect takes.
                while (m_connecting)
                {
                    Thread.Sleep(5000);

                    SendLogEvent?.Invoke(4, "Driver Siemens-TIA-TLS" + " - Is Connecting... ");
                }

                while (m_disconnecting)
                {
                    Thread.Sleep(5000);

                    SendLogEvent?.Invoke(4, "Driver Siemens-TIA-TLS" + " - Is Disconnecting...");
                }
            }

            // The answer depends only on whether a session object exists; m_connection is null
            // after any failed connect, failed batch or Disconnect.
            return m_connection != null;
        }

        /// <summary>
        /// Returns 0 when the close completes and 4 when it throws. The finally block marks the
        /// runtime as disconnected either way.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        [System.Security.SecurityCritical]
        /// <summary>
        /// Disconnect from Siemens PLC
        /// </summary>
        /// <returns>Disconnect result</returns>
        public int Disconnect()
        {
            var res = 0;

            try
            {
                try
                {
                    // This takes m_lockComm, so it waits for a running Read, Write or Connect.
                    // The lock is reentrant, so Write can call Disconnect while already holding
                    // m_lockComm without waiting on itself.
                    lock (m_lockComm)
                    {
                        // Clearing m_connecting here stops a waiting IsConnected loop from waiting
                        // on a connect that is no longer relevant.
                        m_connecting = false;

                        m_disconnecting = true;

                        if (m_connection != null)
                        {
                            m_connection.Disconnect();
                        }

                        // The reference is cleared even when m_connection was already null, so
                        // repeated Disconnect calls are harmless and each logs success.
                        m_connection = null;

                        if (m_connection == null) // Desconectado com sucesso
                        {
                            SendLogEvent?.Invoke(4, "Driver Siemens-TIA-TLS  - Disconnected Successfully");
                        }
                        else
                        {
                            SendLogEvent?.Invoke(4, "Driver Siemens-TIA-TLS  - Disconnected NOT Successfully");
                        }

                        res = 0;
                    }
                }
                catch (Exception e)
                {
                    SendLogEvent?.Invoke(1, "Driver Siemens-TIA-TLS - Unexpected exception on disconnecting: " + e.Message);

                    res = 4;
                }
            }
            finally
            {
                // Runs after the lock is released, including after an exception, so IsConnected
                // never keeps waiting on m_disconnecting.
                m_disconnecting = false;

                m_disconnected = true;
            }

            return res;
        }

        /// <summary>
        /// Get error information
        /// </summary>
        /// <param name="error">Error code</param>
        /// <returns>Error information</returns>
        public string GetErrorInfo(int error)
        {
            // Looks the code up in Errors.TableOfErrors and returns null for a code the table does
            // not contain.
            if (Errors.TableOfErrors.ContainsKey(error))
            {
                return Errors.TableOfErrors[error];
            }

            return null;
        }

        /// <summary>
        /// Always returns 0 once the batch has been attempted, even if it failed; per-item results
        /// are in Status. Returns 2 only on an exception. Status 0 means read and 7 means failed.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        [System.Security.SecurityCritical]
        /// <summary>
        /// Read a list of tags from Siemens PLC
        /// </summary>
        /// <param name="config">Configuration Connect</param>
        /// <param name="items">List of tags to read</param>
        /// <returns>Read result</returns>
        public int Read(Configuration config, List<DriverItem> items)
        {
            // The lock's hash code lets log lines from overlapping Read and Write calls on the
            // same lock be matched up.
            SendLogEvent?.Invoke(4, "Driver Siemens-TIA-TLS" + " - Read init - IDLock: " + m_lockComm.GetHashCode());
            SendLogEvent?.Invoke(4, "Driver Siemens-TIA-TLS" + " - Number of tags: " + items.Count);

            var read_result = 0;

            // list and listP grow together, so index i of each refers to the same tag; the result
            // loop relies on this pairing through count.
            List<DriverItem> list = new List<DriverItem>();
            List<S7CommPlusDriver.ClientApi.PlcTag> listP = new List<S7CommPlusDriver.ClientApi.PlcTag>();

            try
            {
                foreach (DriverItem aob in items)
                {
                    // Quotes are removed from the address before it is compared with the renamed
                    // browse names. Example: "\"Tags.Table.Motor\"" matches the entry
                    // "Tags.Table.Motor".
                    if (m_varInfoList.Any(v => v.Name == aob.Address.Replace("\"", "")))
                    {
                        aob.Status = 0;

                        var tag_address = "";

                        // Turns the address back into the library's symbol form.
                        // "Blocks.DB1.Speed" loses 7 characters and becomes DB1.Speed, and
                        // "Tags.Table.Motor" loses 11 characters and is re-quoted as "Motor". The
                        // substring uses aob.Address as given, quotes included.
                        if (aob.Address.Contains("Blocks."))
                        {
                            tag_address = aob.Address.Substring(7);
                        }
                        else
                        {
                            tag_address = "\"" + aob.Address.Substring(11) + "\"";
                        }

                        // Symbol resolution runs before m_lockComm is taken; only the batch read
                        // below is serialized with the other operations.
                        var plcTag = m_connection.getPlcTagBySymbol(tag_address);
                        if (plcTag != null)
                        {
                            listP.Add(plcTag);
                            list.Add(aob);
                        }
                        else
                        {
                            // Items that fail here or at the symbol check get status 7 but are
                            // left out of list, so on the normal path they raise no
                            // ReadFinishEvent.
                            SendLogEvent?.Invoke(1, "Driver Siemens-TIA-TLS - READ - Tag NULL: " + aob.Address);
                            aob.Status = 7;
                        }
                    }
                    else
                    {
                        SendLogEvent?.Invoke(1, "Driver Siemens-TIA-TLS - READ - Symbol not found: " + aob.Address);
                        aob.Status = 7;
                    }
                }

                // One ReadTags call reads the whole batch, so a single nonzero result fails every
                // item in it.
                lock (m_lockComm)
                {
                    read_result = S7CommPlusDriver.ClientApi.PlcTags.ReadTags(m_connection, listP);
                }

                var count = 0;

                foreach (var aob in list)
                {
                    if (read_result == 0)
                    {
                        List<object> values = new List<object>();
                        // The value is the tag's string form with its first four characters
                        // dropped, and it is stored as a single-element list.
                        values.Add(listP[count].ToString().Substring(4));
                        aob.Values = values;
                        aob.Status = 0;
                    }
                    else
                    {
                        // When the batch fails, every batched item gets null Values and status 7.
                        aob.Values = null;
                        aob.Status = 7;
                    }

                    ReadFinishEvent?.Invoke(aob);

                    count += 1;
                }

                // After a failed batch, the error is logged with the library's last error and the
                // session is closed, so the host must call Connect again.
                if (read_result != 0)
                {
                    SendLogEvent?.Invoke(1, "Driver Siemens-TIA-TLS - Read error: " + read_result.ToString("X8") + " - m_last_Error: " + m_connection.m_LastError.ToString() + " - IDLock: " + m_lockComm.GetHashCode());

                    Disconnect();
                }

                SendLogEvent?.Invoke(4, "Driver Siemens-TIA-TLS" + " - Read finish - IDLock: " + m_lockComm.GetHashCode());

                return 0;
            }
            catch (Exception e)
            {
                // read_result is still 0 here unless ReadTags itself returned before the exception
                // was thrown.
                SendLogEvent?.Invoke(1, "Driver Siemens-TIA-TLS" + " - Unexpected exception on read: " + e.Message + " - res: " + read_result + " - IDLock: " + m_lockComm.GetHashCode());

                // Every input item is marked failed and reported, including items that were
                // already reported before the exception.
                foreach (var aob in items)
                {
                    aob.Status = 7;
                    ReadFinishEvent?.Invoke(aob);
                }

                // Disconnects only when the batch call had already reported an error.
                if (read_result != 0)
                    Disconnect();

                return 2;
            }
        }

        /// <summary>
        /// Returns 3 when there is no session or when an exception occurs, and 0 otherwise, even if
        /// the batch failed. Status 0 means written and 9 means failed.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        [System.Security.SecurityCritical]
        /// <summary>
        /// Write a list of tags at Siemens PLC
        /// </summary>
        /// <param name="config">Configuration Connect</param>
        /// <param name="items">List of tags to write</param>
        /// <returns>Write result</returns>
        public int Write(Configuration config, List<DriverItem> items)
        {
            SendLogEvent?.Invoke(4, "Driver Siemens-TIA-TLS" + " - Write init - IDLock: " + m_lockComm.GetHashCode());

            // Returns before any item is touched, so no WriteFinishEvent is raised for a missing
            // session.
            if (m_connection == null)
            {
                return 3;
            }

            List<DriverItem> finish_list = new List<DriverItem>();
            List<S7CommPlusDriver.ClientApi.PlcTag> write_list = new List<S7CommPlusDriver.ClientApi.PlcTag>();

            try
            {
                // Unlike Read, the symbol resolution, tag building and WriteTags all run under the
                // lock, so no Read batch, Connect or Disconnect can run in between.
                lock (m_lockComm)
                {
                    foreach (DriverItem aob in items)
                    {
                        // Uses the same quote-stripped match as Read, but keeps the matched entry
                        // because its Softdatatype decides which typed tag to build.
                        S7CommPlusDriver.VarInfo varEntry = m_varInfoList.FirstOrDefault(v => v.Name == aob.Address.Replace("\"", ""));

                        if (varEntry != null)
                        {
                            aob.Status = 0;

                            var tag_address = "";

                            if (aob.Address.Contains("Blocks."))
                            {
                                tag_address = aob.Address.Substring(7);
                            }
                            else
                            {
                                tag_address = "\"" + aob.Address.Substring(11) + "\"";
                            }

                            var plcTag = m_connection.getPlcTagBySymbol(tag_address);

                            // The tag's access string becomes the ItemAddress of a new typed tag,
                            // and the resolved tag object is used only for that.
                            string tag_name = plcTag?.Address.GetAccessString();
                            if (plcTag != null)
                            {
                                // Each case builds a typed tag from Values[0], passing the case's
                                // own code as the type argument. A bad value throws: for example
                                // 300 passed through Convert.ToByte overflows, and a non-bool
                                // boxed value in case 1 fails the cast. The throw lands in the
                                // catch below before any item has been reported.
                                switch (varEntry.Softdatatype)
                                {
                                    case 1:

                                        PlcTagBool plcTagBool = new PlcTagBool(tag_address, new ItemAddress(tag_name), 1u);
                                        plcTagBool.Value = (bool)aob.Values[0];
                                        write_list.Add(plcTagBool);

                                        break;

                                    case 2:

                                        PlcTagByte plcTagByte = new PlcTagByte(tag_address, new ItemAddress(tag_name), 2u);
                                        plcTagByte.Value = Convert.ToByte(aob.Values[0]);
                                        write_list.Add(plcTagByte);

                                        break;

                                    case 52:

                                        PlcTagUSInt plcTagUSInt = new PlcTagUSInt(tag_address, new ItemAddress(tag_name), 52u);
                                        plcTagUSInt.Value = Convert.ToByte(aob.Values[0]);
                                        write_list.Add(plcTagUSInt);

                                        break;

                                    case 55:

                                        PlcTagSInt plcTagSInt = new PlcTagSInt(tag_address, new ItemAddress(tag_name), 55u);
                                        plcTagSInt.Value = Convert.ToSByte(aob.Values[0]);
                                        write_list.Add(plcTagSInt);

                                        break;

                                    case 5:

                                        PlcTagInt plcTagInt = new PlcTagInt(tag_address, new ItemAddress(tag_name), 5u);
                                        plcTagInt.Value = Convert.ToInt16(aob.Values[0]);
                                        write_list.Add(plcTagInt);

                                        break;

                                    case 4:

                                        PlcTagWord plcTagWord = new PlcTagWord(tag_address, new ItemAddress(tag_name), 4u);
                                        plcTagWord.Value = Convert.ToUInt16(aob.Values[0]);
                                        write_list.Add(plcTagWord);

                                        break;

                                    case 53:

                                        PlcTagUInt plcTagUInt = new PlcTagUInt(tag_address, new ItemAddress(tag_name), 53u);
                                        plcTagUInt.Value = Convert.ToUInt16(aob.Values[0]);
                                        write_list.Add(plcTagUInt);

                                        break;

                                    case 7:

                                        PlcTagDInt plcTagDInt = new PlcTagDInt(tag_address, new ItemAddress(tag_name), 7u);
                                        plcTagDInt.Value = Convert.ToInt32(aob.Values[0]);
                                        write_list.Add(plcTagDInt);

                                        break;

                                    case 6:

                                        PlcTagDWord plcTagDWord = new PlcTagDWord(tag_address, new ItemAddress(tag_name), 6u);
                                        plcTagDWord.Value = Convert.ToUInt32(aob.Values[0]);
                                        write_list.Add(plcTagDWord);

                                        break;

                                    case 54:

                                        PlcTagUDInt plcTagUDint = new PlcTagUDInt(tag_address, new ItemAddress(tag_name), 54u);
                                        plcTagUDint.Value = Convert.ToUInt32(aob.Values[0]);
                                        write_list.Add(plcTagUDint);

                                        break;

                                    case 8:

                                        PlcTagReal plcTagReal = new PlcTagReal(tag_address, new ItemAddress(tag_name), 8u);
                                        plcTagReal.Value = Convert.ToSingle(aob.Values[0]);
                                        write_list.Add(plcTagReal);

                                        break;

                                    case 48:

                                        PlcTagLReal plcTagLReal = new PlcTagLReal(tag_address, new ItemAddress(tag_name), 48u);
                                        plcTagLReal.Value = Convert.ToDouble(aob.Values[0]);
                                        write_list.Add(plcTagLReal);

                                        break;

                                    case 19:

                                        // The string tag takes an extra constructor argument of
                                        // 254, and Values[0] is written using its ToString form.
                                        PlcTagString plcTagString = new PlcTagString(tag_address, new ItemAddress(tag_name), 19u, 254);
                                        plcTagString.Value = aob.Values[0].ToString();
                                        write_list.Add(plcTagString);

                                        break;

                                    // Codes with no case here, including the date and time codes
                                    // that GetSVType lists, are not written and get status 9.
                                    default:

                                        aob.Status = 9;

                                        SendLogEvent?.Invoke(1, "Driver Siemens-TIA-TLS - Write - Tag Type not found: " + aob.Address + " - Type: " + varEntry.Softdatatype);

                                        break;
                                }
                            }
                            else
                            {
                                // Symbols that are in the browse list but that the library cannot
                                // resolve are skipped with status 9.
                                aob.Status = 9;

                                SendLogEvent?.Invoke(1, "Driver Siemens-TIA-TLS - Write - Tag NULL: " + aob.Address);
                            }
                        }
                        else
                        {
                            aob.Status = 9;

                            SendLogEvent?.Invoke(1, "Driver Siemens-TIA-TLS - Write - Symbol not found: " + aob.Address);
                        }
                    }

                    var write_result = 0; // OK

                    // Only the tags that were built are sent. With nothing to send, the result
                    // decides the final status of every item.
                    write_result = S7CommPlusDriver.ClientApi.PlcTags.WriteTags(m_connection, write_list);

                    // Every item gets its final status from the batch result, except that items
                    // skipped above keep status 9. Each item is reported once.
                    foreach (var aob in items)
                    {
                        if (write_result != 0)
                            aob.Status = 9;
                        else if (aob.Status != 9)
                            aob.Status = 0;

                        WriteFinishEvent?.Invoke(aob);
                    }

                    if (write_result != 0)
                    {
                        SendLogEvent?.Invoke(1, "Driver Siemens-TIA-TLS - Write error: " + write_result.ToString("X8") + " - m_last_Error: " + m_connection.m_LastError.ToString() + " - IDLock: " + m_lockComm.GetHashCode());

                        // This is called while m_lockComm is still held. Disconnect takes
                        // m_lockComm again on the same thread, which is reentrant, so this does
                        // not deadlock.
                        Disconnect();
                    }

                    SendLogEvent?.Invoke(4, "Driver Siemens-TIA-TLS" + " - Write finish - IDLock: " + m_lockComm.GetHashCode());

                    return 0;
                }
            }
            catch (Exception e)
            {
                // An exception before the reporting loop fails every item, and each one is
                // reported once, here.
                SendLogEvent?.Invoke(1, "Driver Siemens-TIA-TLS" + " - Unexpected exception on write: " + e.Message + " - IDLock: " + m_lockComm.GetHashCode());

                foreach (var aob in items)
                {
                    aob.Status = 9;
                    WriteFinishEvent?.Invoke(aob);
                }

                // Unlike a failed batch, an exception does not disconnect.
                return 3;
            }
        }

        /// <summary>
        /// Get List of PLC tags
        /// </summary>
        /// <returns>List of PLC tags</returns>
        public List<DriverItem> GetPLCTags()
        {
            // Builds a new item for each browsed symbol, using the prefixed name as the address
            // that Read and Write accept.
            List<DriverItem> list = new List<DriverItem>();
            foreach (S7CommPlusDriver.VarInfo v in m_varInfoList)
            {
                DriverItem item = new DriverItem();
                item.Address = v.Name;
                // The type name comes from the symbol's soft data type code, mapped by GetSVType.
                item.SVType = this.GetSVType(v.Softdatatype);

                list.Add(item);
            }

            return list.ToList();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Maps a soft data type code to the host's type name. Example: 53 returns "Integer" and 48
        /// returns "Float". Any code not listed, like 3, 19, 61 and 62, returns "String".
        /// </summary>
        private string GetSVType(uint softdatatype)
        {
            switch (softdatatype)
            {
                case 1:
                case 40:
                    return "Boolean";

                case 2:
                case 4:
                case 5:
                case 6:
                case 7:
                case 28:
                case 29:
                case 49:
                case 50:
                case 51:
                case 52:
                case 53:
                case 54:
                case 55:
                    return "Integer";

                case 8:
                case 48:
                    return "Float";

                case 9:
                case 10:
                case 11:
                case 12:
                case 14:
                    return "DateTime";

                case 3:
                case 19:
                case 61:
                case 62:
                    return "String";

                default:
                    return "String";
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// True after Disconnect and from construction until the first Connect finishes; it decides
        /// whether IsConnected waits.
        /// </summary>
        private bool m_disconnected;
        /// <summary>
        /// Set after the first successful browse and never cleared, so the symbol list lives as
        /// long as the Runtime.
        /// </summary>
        private bool m_tagsBrowsed;
        /// <summary>
        /// Set and cleared by Connect and cleared by Disconnect; IsConnected polls it.
        /// </summary>
        private bool m_connecting;
        private bool m_disconnecting;
        private object m_lockDisconnect;
        /// <summary>
        /// Serializes Connect, Disconnect, Write and the batch part of Read. A monitor is
        /// reentrant, so the Disconnect call inside Write can take it again on the same thread.
        /// </summary>
        private object m_lockComm;
        private Configuration m_config;
        /// <summary>
        /// Null whenever there is no usable session; IsConnected reports this field.
        /// </summary>
        private S7CommPlusDriver.S7CommPlusConnection m_connection;
        /// <summary>
        /// Holds the renamed browse entries that every Read and Write item is matched against.
        /// </summary>
        private List<S7CommPlusDriver.VarInfo> m_varInfoList;
        private List<S7CommPlusDriver.S7CommPlusConnection.DatablockInfo> m_datablockList;
        private object m_syncObject;
        #endregion
    }
}
