/*
 * Drives a Modbus TCP master through NModbus. Connect builds the TcpClient and master and stores
 * the configuration that later requests use. Read and Write group items by their Io area and run
 * under one lock. A read goes through a Memory that sorts the items and splits the area into
 * requests; their results are copied into one buffer and then into each item. A write sends one
 * request per item. Every item ends in FinishItem, so callers learn each result through an event,
 * while the methods return only the last failing code.
 */
using NModbus;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

namespace DorvaRex
{
    /// <summary>
    /// Modbus TCP driver: the engine connects it with a Configuration and hands it DriverItems to
    /// read or write; each item is finished through ReadFinishEvent or WriteFinishEvent with its
    /// Status (0 = ok, else a code of Errors). Reads of one memory area are packed into requests by
    /// Memory.
    /// </summary>
    public partial class Runtime
    {
        private TcpClient client = null;
        private IModbusMaster master = null;
        /// <summary>
        /// Set only by a successful Connect and cleared by closeConnection; ReadArea and WriteItem
        /// take SlaveId and ByteSwap from here, not from the configuration passed to Read or Write.
        /// </summary>
        private Configuration config = null;
        /// <summary>
        /// Held for a whole Read or Write so that requests from different calls never interleave on
        /// the one connection.
        /// </summary>
        private readonly object syncObj = new object();

        public event ReadFinishHandler ReadFinishEvent;

        public event WriteFinishHandler WriteFinishEvent;

        public event SendLogHandler SendLogEvent;

        /// <summary>
        /// Opens the TCP connection to config.Ip:config.Port; 0 on success, 1 on any failure.
        /// </summary>
        public int Connect(Configuration config)
        {
            try
            {
                SendLog(LogType.LOG_DETAILED, "Modbus Driver - Connecting");
                // Drops any earlier connection first, so calling Connect twice leaves no second
                // socket open.
                closeConnection();
                // This TcpClient constructor connects at once, so an unreachable host throws here
                // and Connect returns 1.
                client = new TcpClient(config.Ip, config.Port);
                // A Timeout of zero or less falls back to 10000, used for both the read and write
                // timeout of the transport.
                int timeout = config.Timeout > 0 ? config.Timeout : 10000;
                master = new ModbusFactory().CreateMaster(client);
                master.Transport.ReadTimeout = timeout;
                master.Transport.WriteTimeout = timeout;
                master.Transport.Retries = config.Retries;
                // Stored last, so a failed connect leaves config null.
                this.config = config;
            }
            catch (Exception ex)
            {
                SendLog(LogType.LOG_CRITICAL, "Modbus Driver - Unexpected exception on connect: " + ex.Message);
                closeConnection();
                return 1;
            }
            return 0;
        }

        public bool IsConnected()
        {
            try
            {
                // Connected reflects the socket's state at its last operation; a disposed client
                // throwing here counts as not connected.
                return client != null && master != null && client.Connected;
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
        }

        public int Disconnect()
        {
            try
            {
                SendLog(LogType.LOG_DETAILED, "Modbus Driver - Disconnecting...");
                closeConnection();
            }
            catch (Exception ex)
            {
                SendLog(LogType.LOG_CRITICAL, "Modbus Driver - Unexpected exception on disconnect: " + ex.Message);
                return 11;
            }
            return 0;
        }

        private void closeConnection()
        {
            // The master is disposed before the client it was built on, and both fields are nulled
            // so a second call does nothing.
            if (master != null)
            {
                master.Dispose();
                master = null;
            }
            if (client != null)
            {
                client.Dispose();
                client = null;
            }
            config = null;
        }

        /// <summary>
        /// The text of a status or return code, null for an unknown code.
        /// </summary>
        public String GetErrorInfo(int error)
        {
            if (Errors.TableOfErrors.TryGetValue(error, out string text))
                return text;
            return null;
        }

        /// <summary>
        /// Reads the items, one Memory per memory area; returns 0, or the last failure code.
        /// </summary>
        public int Read(Configuration config, List<DriverItem> items)
        {
            // A null or empty list finishes no items and raises no events.
            if (items == null || items.Count == 0)
                return 0;

            if (!IsConnected())
            {
                // Every item still gets a read event, with status 2, so no caller is left waiting.
                foreach (DriverItem item in items)
                    FinishItem(item, 2, true);
                return 2;
            }

            // A later area's failure code overwrites an earlier one, and a success never resets
            // it.
            int result = 0;
            lock (syncObj)
            {
                // Items with a null Io are grouped under the empty name, which ReadArea rejects
                // with 8; names are lowercased, so area matching ignores case.
                foreach (var area in items.GroupBy(i => i.Io ?? ""))
                {
                    int res = ReadArea(area.Key.ToLower(), area.ToList());
                    if (res != 0)
                        result = res;
                }
            }
            return result;
        }

        private int ReadArea(string io, List<DriverItem> items)
        {
            // Only these four area names are readable; any other finishes its items with 8 and
            // sends nothing.
            bool registers = io == "holdingregister" || io == "inputregister";
            bool bits = io == "coilstatus" || io == "inputstatus";
            if (!registers && !bits)
            {
                foreach (DriverItem item in items)
                    FinishItem(item, 8, true);
                return 8;
            }

            // A positive BlockSize sets the Memory's request size; otherwise Memory's own default
            // applies.
            Memory memory = this.config.BlockSize > 0 ? new Memory(this.config.BlockSize) : new Memory();
            foreach (DriverItem item in items)
                memory.AddRead(item);
            memory.Sort();

            int result = 0;
            try
            {
                // start is the 1-based address where the shared buffer begins. With start 5, a
                // chunk at offset 4 lands at index 0 and one at offset 9 at index 5. Math.Min cuts
                // a chunk that would run past the buffer's end.
                ushort start = memory.GetBufferStart();
                // When Memory accepted no items, no request is sent, but rejected items are still
                // finished below.
                if (memory.ItemsReadCount() > 0)
                {
                    if (registers)
                    {
                        ushort[] buffer = new ushort[memory.GetBufferLength()];
                        while (memory.ReadNext())
                        {
                            ushort offset = (ushort)memory.GetReadBufferStart();
                            ushort count = (ushort)memory.GetReadBufferLength();
                            ushort[] data = io == "holdingregister"
                                ? master.ReadHoldingRegisters(config.SlaveId, offset, count)
                                : master.ReadInputRegisters(config.SlaveId, offset, count);
                            // offset is 0-based and start 1-based: the chunk lands at its place
                            // in the buffer that begins at start.
                            Array.Copy(data, 0, buffer, offset + 1 - start, Math.Min(data.Length, buffer.Length - (offset + 1 - start)));
                        }
                        // Decoding the registers into each item's values, honouring ByteSwap, is
                        // left to Memory.
                        memory.SetItemsValue(buffer, config.ByteSwap);
                    }
                    else
                    {
                        bool[] buffer = new bool[memory.GetBufferLength()];
                        while (memory.ReadNext())
                        {
                            ushort offset = (ushort)memory.GetReadBufferStart();
                            ushort count = (ushort)memory.GetReadBufferLength();
                            bool[] data = io == "coilstatus"
                                ? master.ReadCoils(config.SlaveId, offset, count)
                                : master.ReadInputs(config.SlaveId, offset, count);
                            Array.Copy(data, 0, buffer, offset + 1 - start, Math.Min(data.Length, buffer.Length - (offset + 1 - start)));
                        }
                        foreach (DriverItem item in memory.GetItemsRead())
                        {
                            bool[] values = new bool[item.Length];
                            // Each item's bits are cut from the buffer at its start address minus
                            // start; for example, start address 12 with start 10 copies from index
                            // 2.
                            Array.Copy(buffer, memory.GetItemStartAddress(item) - start, values, 0, item.Length);
                            item.Values = Converters.ConvertArrayToListObject(values);
                            item.Status = 0;
                        }
                    }
                }

                // The values set above are passed back in, since FinishItem would otherwise clear
                // them.
                foreach (DriverItem item in memory.GetItemsRead())
                    FinishItem(item, 0, true, item.Values);
            }
            catch (TimeoutException ex)
            {
                SendLog(LogType.LOG_CRITICAL, "Modbus Driver - Timeout on read: " + ex.Message);
                foreach (DriverItem item in memory.GetItemsRead())
                    FinishItem(item, 10, true);
                result = 10;
            }
            catch (Exception ex)
            {
                SendLog(LogType.LOG_CRITICAL, "Modbus Driver - Unexpected exception on read: " + ex.Message);
                foreach (DriverItem item in memory.GetItemsRead())
                    FinishItem(item, 5, true);
                result = 5;
            }

            // Items that Memory rejected are finished with the Status it gave them, whether or not
            // the reads succeeded, and their codes never change the returned result.
            foreach (DriverItem item in memory.GetErrorReadItems())
                FinishItem(item, item.Status, true);
            return result;
        }

        /// <summary>
        /// Writes each item with a valid address (holding registers and coils); returns 0, or the
        /// last failure code.
        /// </summary>
        public int Write(Configuration config, List<DriverItem> items)
        {
            if (items == null || items.Count == 0)
                return 0;

            if (!IsConnected())
            {
                // Each item still gets a write event with status 2.
                foreach (DriverItem item in items)
                    FinishItem(item, 2, false);
                return 2;
            }

            int result = 0;
            lock (syncObj)
            {
                foreach (var area in items.GroupBy(i => i.Io ?? ""))
                {
                    // Here Memory only separates writable items from rejected ones; no block size
                    // applies, because each item is its own request.
                    Memory memory = new Memory();
                    int emptyItems = 0;
                    foreach (DriverItem item in area)
                        memory.AddWrite(item, ref emptyItems);

                    // Items are written one by one, each with its own request and event, so one
                    // failing item does not stop the rest.
                    foreach (DriverItem item in memory.GetItemsWrite())
                    {
                        int res = WriteItem(area.Key.ToLower(), item);
                        if (res != 0)
                            result = res;
                        FinishItem(item, res, false, item.Values);
                    }

                    // A rejected item always overwrites result with its own Status.
                    foreach (DriverItem item in memory.GetErrorWriteItems())
                    {
                        result = item.Status;
                        FinishItem(item, item.Status, false, item.Values);
                    }
                }
            }
            return result;
        }

        private int WriteItem(string io, DriverItem item)
        {
            try
            {
                // Addresses are 1-based text, so "1" becomes offset 0; text that is not a number
                // in ushort range throws and the item gets 7.
                ushort offset = (ushort)(ushort.Parse(item.Address) - 1);
                if (io == "holdingregister")
                {
                    // Values are packed into registers by Length, Type and ByteSwap; an empty
                    // result gives 9 without any request.
                    ushort[] data = Converters.ConvertValuesToUshortArray(item.Values, item.Length, item.Type, config.ByteSwap);
                    if (data == null || data.Length == 0)
                        return 9;
                    master.WriteMultipleRegisters(config.SlaveId, offset, data);
                }
                else if (io == "coilstatus")
                {
                    bool[] data = Converters.ConvertValuesToBoolArray(item.Values);
                    if (data.Length == 0)
                        return 9;
                    master.WriteMultipleCoils(config.SlaveId, offset, data);
                }
                else
                {
                    // Input registers and inputs cannot be written, so any other area gets 8.
                    return 8;
                }
                return 0;
            }
            catch (TimeoutException ex)
            {
                SendLog(LogType.LOG_CRITICAL, "Modbus Driver - Timeout on write: " + ex.Message);
                return 10;
            }
            catch (Exception ex)
            {
                SendLog(LogType.LOG_CRITICAL, "Modbus Driver - Unexpected exception on write: " + ex.Message);
                return 7;
            }
        }

        /// <summary>
        /// Sets the status (values only kept when given) and raises the read or write event.
        /// </summary>
        private void FinishItem(DriverItem item, int status, bool read, List<object> values = null)
        {
            item.Status = status;
            // Values are overwritten even when none are given, so failed items arrive with null
            // Values.
            item.Values = values;
            if (read)
            {
                // Copying the delegate first stops an unsubscribe on another thread, between the
                // check and the call, from causing a NullReferenceException.
                ReadFinishHandler readFinish = ReadFinishEvent;
                if (readFinish != null)
                    readFinish(item);
            }
            else
            {
                WriteFinishHandler writeFinish = WriteFinishEvent;
                if (writeFinish != null)
                    writeFinish(item);
            }
        }

        private void SendLog(int logType, string message)
        {
            SendLogHandler sendLog = SendLogEvent;
            if (sendLog != null)
                sendLog(logType, message);
        }
    }
}
