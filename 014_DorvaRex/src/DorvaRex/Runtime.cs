/*
 * Drives a Mitsubishi PLC over the MC protocol. Connect builds a TCP or UDP protocol object for
 * the configured frame type and opens it, and Read and Write then walk a list of DriverItem
 * entries, one PLC exchange per item. Each item's Io text selects the device, its Type the value
 * type, and its Address a start address with an optional ".bit" suffix. Results go back through
 * the item's Status and Values and are announced with ReadFinishEvent or WriteFinishEvent, and
 * failures are reported through FinishItem. The connection object lives in PLCData.PLC and the
 * settings in Config; Disconnect and a Connect that throws clear both, after which Read and Write
 * return 2 until Connect succeeds again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Text;
using MelsecProtocol;
using MelsecProtocol.Mitsubishi;
using PlcValueConversion;

namespace DorvaRex {
    public partial class Runtime {
        /// <summary>
        /// Serializes every PLC exchange made by READITEM and WRITEITEM between threads using this
        /// instance, so a bit write's read-modify-write of a word cannot interleave with another
        /// read or write taken under the same lock.
        /// </summary>
        private object SyncObj = new object(); //used for lock the param "dataToStream"
        /// <summary>
        /// Settings from the last Connect that passed validation, cleared by
        /// RemoveAllPLCDataObjects. Read and Write stop with status 2 while it is null, and use it
        /// to reconnect when IsConnected is false.
        /// </summary>
        private Configuration Config;
        /// <summary>
        /// Read only in the catch blocks of READITEM and WRITEITEM: when false, an exception other
        /// than a timeout ends the item with no status and no callback. Connect and Disconnect both
        /// set it true; only a Disconnect that throws sets it false.
        /// </summary>
        private bool WantConnected = false;
        /// <summary>
        /// Set once Open returns and cleared by Disconnect; IsConnected reports it only while a PLC
        /// object exists.
        /// </summary>
        private bool Connected = false;

        /// <summary>
        /// Backing delegates for the three events. The accessors below swap them atomically, and
        /// the rest of the class invokes these fields directly.
        /// </summary>
        private ReadFinishHandler? ReadFinishEvent_;
        private WriteFinishHandler? WriteFinishEvent_;
        private SendLogHandler? SendLogEvent_;
        /// <summary>
        /// Adds a handler without a lock: the current delegate is combined with the new one and
        /// published with Interlocked.CompareExchange, and the loop retries when another thread
        /// replaced the field in between. Delegates are immutable, so a thread holding the old
        /// value still sees a complete list.
        /// </summary>
        public event ReadFinishHandler? ReadFinishEvent {
                        add {
                            ReadFinishHandler? eventInstance, newEvent, currentEvent;
                            do
                            {
                                eventInstance = ReadFinishEvent_;
                                currentEvent = eventInstance;
                                newEvent = currentEvent + value;
                            }
                            while (Interlocked.CompareExchange(ref ReadFinishEvent_, newEvent, currentEvent) != eventInstance);
                        }

                        // Removal uses the same compare-and-retry loop. Removing a handler that is
                        // not subscribed leaves the delegate unchanged, and removing the last one
                        // sets the field to null.
                        remove {
                            ReadFinishHandler? eventInstance, removedEvent, currentEvent;
                            do
                            {
                                eventInstance = ReadFinishEvent_;
                                currentEvent = eventInstance;
                                removedEvent = currentEvent - value;
                            }
                            while (Interlocked.CompareExchange(ref ReadFinishEvent_, removedEvent, currentEvent) != eventInstance);
                        }
        }
        /// <summary>
        /// Same lock-free add and remove pattern as ReadFinishEvent, for the write completion
        /// delegate.
        /// </summary>
        public event WriteFinishHandler? WriteFinishEvent {
                        add {
                            WriteFinishHandler? eventInstance, newEvent, currentEvent;
                            do
                            {
                                eventInstance = WriteFinishEvent_;
                                currentEvent = eventInstance;
                                newEvent = currentEvent + value;
                            }
                            while (Interlocked.CompareExchange(ref WriteFinishEvent_, newEvent, currentEvent) != eventInstance);
                        }

                        remove {
                            WriteFinishHandler? eventInstance, removedEvent, currentEvent;
                            do
                            {
                                eventInstance = WriteFinishEvent_;
                                currentEvent = eventInstance;
                                removedEvent = currentEvent - value;
                            }
                            while (Interlocked.CompareExchange(ref WriteFinishEvent_, removedEvent, currentEvent) != eventInstance);
                        }
        }

        /// <summary>
        /// Same pattern again for the log delegate, which receives a level constant from Const and
        /// a message string.
        /// </summary>
        public event SendLogHandler? SendLogEvent {
                        add {
                            SendLogHandler? eventInstance, newEvent, currentEvent;
                            do
                            {
                                eventInstance = SendLogEvent_;
                                currentEvent = eventInstance;
                                newEvent = currentEvent + value;
                            }
                            while (Interlocked.CompareExchange(ref SendLogEvent_, newEvent, currentEvent) != eventInstance);
                        }

                        remove {
                            SendLogHandler? eventInstance, removedEvent, currentEvent;
                            do
                            {
                                eventInstance = SendLogEvent_;
                                currentEvent = eventInstance;
                                removedEvent = currentEvent - value;
                            }
                            while (Interlocked.CompareExchange(ref SendLogEvent_, removedEvent, currentEvent) != eventInstance);
                        }
        }

        /// <summary>
        /// Returns Const.RES_OK on success and 1 when the settings fail validation, in which case
        /// nothing changes. It returns 10 when creating or opening the connection throws; then any
        /// existing PLC object is closed and Config is cleared.
        /// </summary>
        public int Connect(Configuration config) {
            // Every log call checks SendLogEvent_ for null first, so logging costs nothing when no
            // one has subscribed.
            if(SendLogEvent_ != null) SendLogEvent_(Const.INFO, $"Driver Mitsubish-Melsec - v1.1b");
            int ret = Const.RES_OK;
			try {
                if(SendLogEvent_ != null) SendLogEvent_(Const.INFO, $"Driver Mitsubish-Melsec CONNECT() - connect start");
                if(config != null && config.Port >= 1 && config.Port <= 65535 && config.Ip.Split('.').Length == 4){ //IP
                    Config = config;
                    if(SendLogEvent_ != null) SendLogEvent_(Const.INFO, $"Driver Mitsubish-Melsec CONNECT() - connecting at {config.Ip}:{config.Port}");

                    //TCP/IP
                    if(Config.Type == "TCP/IP"){
                        // Type and Frame are compared as exact, case-sensitive strings, and each
                        // frame string picks the matching McFrame for the new McProtocolTcp
                        // object.
                        if(Config.Frame == "MC1E"){
                            PLCData.PLC = new McProtocolTcp(Config.Ip, Config.Port, McFrame.MC1E);
                        }
                        if(Config.Frame == "MC3E"){
                            PLCData.PLC = new McProtocolTcp(Config.Ip, Config.Port, McFrame.MC3E);
                        }
                        if(Config.Frame == "MC4E"){
                            PLCData.PLC = new McProtocolTcp(Config.Ip, Config.Port, McFrame.MC4E);
                        }

                        if(SendLogEvent_ != null) SendLogEvent_(Const.INFO, $"Driver Mitsubish-Melsec CONNECT() - PLCData.PLC TCP sucess");
                    } else if(Config.Type == "UDP"){ //UDP
                        // The UDP branch mirrors the TCP one, building McProtocolUdp instead.
                        if (Config.Frame == "MC1E"){
                            PLCData.PLC = new McProtocolUdp(Config.Ip, Config.Port, McFrame.MC1E);
                        }
                        if (Config.Frame == "MC3E"){
                            PLCData.PLC = new McProtocolUdp(Config.Ip, Config.Port, McFrame.MC3E);
                        }
                        if (Config.Frame == "MC4E"){
                            PLCData.PLC = new McProtocolUdp(Config.Ip, Config.Port, McFrame.MC4E);
                        }

                        if(SendLogEvent_ != null) SendLogEvent_(Const.INFO, $"Driver Mitsubish-Melsec CONNECT() - PLCData.PLC UDP sucess");
                    }

                    // The flags below are set only after Open returns, so an exception from Open
                    // skips them and goes straight to the catch.
                    PLCData.PLC.Open();
                    Connected = true;
                    WantConnected = true;

                 if(SendLogEvent_ != null) SendLogEvent_(Const.INFO, $"Driver Mitsubish-Melsec CONNECT() - Connected!");
                } else {
                     if(SendLogEvent_ != null) SendLogEvent_(Const.ERROR, $"Driver Mitsubish-Melsec CONNECT() - Params error");
                     ret = 1;
                };
               

            } catch(Exception e){
                if(SendLogEvent_ != null) SendLogEvent_(Const.ERROR, $"Driver Mitsubish-Melsec CONNECT() - exception on connect: {e.Message}");
                // Dropping the PLC object makes IsConnected report false, and later Read and Write
                // calls stop at their null check.
                RemoveAllPLCDataObjects();
                ret = 10;
            }
            return ret;
        }

        /// <summary>
        /// True only when a PLC object exists and Connected is still set from the last successful
        /// Connect.
        /// </summary>
        public bool IsConnected() {
           return PLCData.PLC != null ? Connected : false; 
        }

        /// <summary>
        /// Returns Const.RES_OK, or 11 if closing throws. Config is cleared along with the PLC
        /// object, so a later Read or Write returns 2 until Connect is called again instead of
        /// reconnecting by itself.
        /// </summary>
        public int Disconnect() {
            int ret = Const.RES_OK;
            try {
                if(SendLogEvent_ != null) SendLogEvent_(Const.INFO, $"Driver Mitsubish-Melsec Disconnect() - Disconnecting");
                  WantConnected = true;
                  Connected = false;
                  RemoveAllPLCDataObjects();


               if(SendLogEvent_ != null) SendLogEvent_(Const.INFO, $"Driver Mitsubish-Melsec Disconnect() - Disconnected");
            } catch (Exception e) {
                if(SendLogEvent_ != null) SendLogEvent_(Const.ERROR, $"Driver Mitsubish-Melsec Disconnect() - Exception on disconnect" + e.Message);
                WantConnected = false;
                ret = 11;
            }

            return ret;
        }

        /// <summary>
        /// Closes and drops the PLC object when one exists, then forgets the settings. Disconnect
        /// and the failure path of Connect both use it.
        /// </summary>
        private void RemoveAllPLCDataObjects(){
          
            if(PLCData.PLC != null)
            {
                PLCData.PLC.Close();
                PLCData.PLC = null;
            }
            Config = null;            
        }


        /// <summary>
        /// Reads every item and reports each one through ReadFinishEvent; the return value only
        /// describes the batch. Checks run in order: an empty or null list returns RES_OK with no
        /// callbacks, a missing PLC object or Config marks every item 2, and a failed reconnect
        /// marks every item 10.
        /// </summary>
        public int Read(Configuration config, List<DriverItem> items) {
            SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec READ() - start");

            if (items == null || items.Count < 1) {
                SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec READ() - Empty/null list");
                return Const.RES_OK;
            }
            if (PLCData.PLC == null || Config == null)
            {
                SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec READ() - null master/config");
                items.ForEach((DriverItem i) =>
                {
                    FinishItem(i, 2, true);
                });
                return 2;
            }

            // When the connection is flagged down, one reconnect is tried with the stored
            // settings. A Connect that throws also clears Config, so the next call stops at the
            // status 2 check above.
            if (!IsConnected() && Connect(Config) != Const.RES_OK ) {
                SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec READ() - error connection");
                items.ForEach((DriverItem i) => {
                    FinishItem(i, 10, true);
                });    
                return 10;
            }

            items.ForEach((DriverItem i) => {
                // FinishItem ignores null items, so a null entry is only logged and raises no
                // callback.
                if (i == null) {
                    SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec READ() - null item");
                    FinishItem(i, 13, true);
                    return;
                }
                SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec READ() => READITEM - ANTES - item:{i.Io}{i.Address}");
                // Items are read one after another. A failure inside READITEM is reported on that
                // item, and the loop goes on with the next one.
                READITEM(i);
                SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec READ() => READITEM - DEPOIS - item:{i.Io}{i.Address}");
            });

            SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec READ() - end");
            return Const.RES_OK;            
        }

        /// <summary>
        /// Reads one item from the PLC and fills i.Values. Io names the device and Type the value
        /// type; an unknown device or type ends the item with status 3 before anything is sent.
        /// </summary>
        private void READITEM(DriverItem i) {
            try {
                if(SendLogEvent_ != null) SendLogEvent_(Const.INFO, $"Driver Mitsubish-Melsec READITEM() - Start read {i.Io}{i.Address}");

                // iniBit[0] is the start address and, when present, iniBit[1] is a bit number:
                // "100" splits into one part and "100.3" into two.
                string[] iniBit = i.Address.Split('.');
                int length = i.Length;
                PlcDeviceType device = PlcValueConverter.ParseDeviceType(i.Io);
                VarType type = PlcValueConverter.ParseVarType(i.Type);

                if (device == PlcDeviceType.Max || type == VarType.UNKNOWN) {
                    SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec READITEM() - Type error");
                    FinishItem(i, 3, true);
                    return;
                }

                object? value = null;
                // The whole exchange with the PLC runs under SyncObj, so it cannot overlap a
                // write's read-modify-write on another thread.
                lock (SyncObj) {
                    switch (type) {
                        case VarType.BIT:
                            {
                                // For word devices a bit address is split into the 16-bit word
                                // that holds it and the bit inside that word. An address of 35
                                // gives modAdd 35 % 16 = 3 and iniAdd 32, so one word is read from
                                // 32 and bit 3 is taken from it.
                                int iniAdd = Convert.ToInt32(iniBit[0]);
                                int modAdd = iniAdd % 16;
                                int byteNumber = 0;
                                int wordNumber = 1;
                                iniAdd -= modAdd;

                                // X and Y addresses are read as decimal text whose last digit is a
                                // bit number 0..7, so a last digit of 8 or 9 is rejected with
                                // status 4. X125 gives modAdd 5 and byte 120 / 10 = 12. Then 12 /
                                // 2 + 1 = 7 words are read starting at X0, which covers bytes
                                // 0..13, and bit 5 of byte 12 is used.
                                if (device == PlcDeviceType.X || device == PlcDeviceType.Y) {
                                    iniAdd = Convert.ToInt32(iniBit[0]);
                                    modAdd = Math.Abs(iniAdd) % 10;
                                    if (modAdd < 0 || modAdd > 7) {
                                        SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec - READITEM() - Address out of the range");
                                        FinishItem(i, 4, true);
                                        return;
                                    }
                                    SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec - Address in the range");
                                    iniAdd -= modAdd;
                                    byteNumber = iniAdd / 10;
                                    wordNumber = byteNumber / 2 + 1;
                                    iniAdd = 0;
                                    SendLogEvent_?.Invoke(Const.INFO, $"byteNumber: {byteNumber}");
                                    SendLogEvent_?.Invoke(Const.INFO, $"wordNumber: {wordNumber}");
                                }

                                SendLogEvent_?.Invoke(Const.INFO, $"devtype: {device}");
                                SendLogEvent_?.Invoke(Const.INFO, $"modAdd: {modAdd}");
                                SendLogEvent_?.Invoke(Const.INFO, $"iniAdd: {iniAdd}");

                                // At least one word is
                                // always requested.
                                PLCData<bool> bitData = new PLCData<bool>(device, iniAdd, wordNumber == 0 ? 1 : wordNumber);
                                bitData.ReadData();

                                SendLogEvent_?.Invoke(Const.INFO, $" =============   Bytes received   ================= ");
                                for (int pos = 0; pos < bitData.bytes.Count(); pos++) {
                                    SendLogEvent_?.Invoke(Const.INFO, $"position[{pos}]: {bitData.bytes[pos]} --- ");
                                }

                                bool bitValue;
                                // X and Y take the bit from the computed byte. Other devices take
                                // it from the first 16 bits of the reply, so a word value of 8
                                // gives true for bit 3.
                                if (device == PlcDeviceType.X || device == PlcDeviceType.Y)
                                    bitValue = (bitData.bytes[byteNumber] >> modAdd & 1) != 0;
                                else
                                    bitValue = (BitConverter.ToInt16(bitData.bytes, 0) >> modAdd & 1) != 0;

                                value = bitValue;
                                break;
                            }

                        case VarType.INT:
                            {
                                // Numeric types request i.Length elements starting at the address,
                                // but the number of values returned comes from the length of the
                                // reply.
                                PLCData<int> intData = new PLCData<int>(device, Convert.ToInt32(iniBit[0]), i.Length);
                                intData.ReadData();
                                // The reply is walked in four-byte steps, so a 10-byte reply would
                                // give 2 values and the trailing 2 bytes would be ignored.
                                value = Enumerable.Range(0, intData.bytes.Length / 4).Select(n => BitConverter.ToInt32(intData.bytes, n * 4)).ToArray();
                                break;
                            }

                        case VarType.DWORD:
                            {
                                PLCData<uint> uintData = new PLCData<uint>(device, Convert.ToInt32(iniBit[0]), i.Length);
                                uintData.ReadData();
                                value = Enumerable.Range(0, uintData.bytes.Length / 4).Select(n => BitConverter.ToUInt32(uintData.bytes, n * 4)).ToArray();
                                break;
                            }

                        // SHORT and WORD decode two bytes per value, signed and unsigned
                        // respectively.
                        case VarType.SHORT:
                            {
                                PLCData<short> shortData = new PLCData<short>(device, Convert.ToInt32(iniBit[0]), i.Length);
                                shortData.ReadData();
                                value = Enumerable.Range(0, shortData.bytes.Length / 2).Select(n => BitConverter.ToInt16(shortData.bytes, n * 2)).ToArray();
                                break;
                            }

                        case VarType.WORD:
                            {
                                PLCData<ushort> ushortData = new PLCData<ushort>(device, Convert.ToInt32(iniBit[0]), i.Length);
                                ushortData.ReadData();
                                value = Enumerable.Range(0, ushortData.bytes.Length / 2).Select(n => BitConverter.ToUInt16(ushortData.bytes, n * 2)).ToArray();
                                break;
                            }

                        case VarType.FLOAT:
                            {
                                PLCData<float> floatData = new PLCData<float>(device, Convert.ToInt32(iniBit[0]), i.Length);
                                floatData.ReadData();
                                value = Enumerable.Range(0, floatData.bytes.Length / 4).Select(n => BitConverter.ToSingle(floatData.bytes, n * 4)).ToArray();
                                break;
                            }

                        case VarType.ASCII:
                            {
                                // Strings are requested in whole words of two characters, rounding
                                // up. A length of 5 asks for 3 words (6 bytes), and only the first
                                // 5 bytes are decoded as UTF-8.
                                int wordCount = i.Length / 2 + i.Length % 2;
                                PLCData<char> strData = new PLCData<char>(device, Convert.ToInt32(iniBit[0]), wordCount);
                                strData.ReadData();

                                for (int pos = 0; pos < strData.bytes.Count(); pos++) {
                                    SendLogEvent_?.Invoke(Const.INFO, $"position[{pos}]: {Encoding.UTF8.GetString(strData.bytes, pos, 1)} --- ");
                                }

                                List<object> strList = new List<object>();
                                value = Encoding.UTF8.GetString(strData.bytes, 0, i.Length);
                                strList.Add(value);
                                SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec - String : {strList[0]}");

                                // The string result is published here and the method returns
                                // early, skipping the word-list and bit steps below. Leaving the
                                // lock block this way also releases the lock.
                                i.Values = strList;
                                i.Status = 0;
                                ReadFinishEvent_?.Invoke(i);
                                return;
                            }
                    }
                }

                // A type with no case in the switch leaves value null and ends the item with
                // status 3.
                if (value == null) {
                    SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec READITEM() - Read was null");
                    FinishItem(i, 3, true);
                    return;
                }

                if(SendLogEvent_ != null) SendLogEvent_(Const.INFO, $"Driver Mitsubish-Melsec - values: {value} length:{length}");

                // Without a bit suffix every value goes back as a word list. With one, the bit is
                // taken from the first word only, so "100.3" read as WORD yields bit 3 of the word
                // at 100. A BIT type with a suffix is rejected with status 3.
                if (iniBit.Length != 2) {
                    SendLogEvent_?.Invoke(Const.INFO, $"Address Lenght = 1. Address : {i.Address}");
                    i.Values = PlcValueConverter.ToWordList(value);
                } else {
                    if (type == VarType.BIT) {
                        FinishItem(i, 3, true);
                        return;
                    }
                    int bitPosition = int.Parse(iniBit[1]);
                    SendLogEvent_?.Invoke(Const.INFO, $"Address Lenght > 1. Address : {i.Address} bit position:{bitPosition}");
                    var listInt = PlcValueConverter.ToWordList(value);
                    SendLogEvent_?.Invoke(Const.INFO, $"Address Lenght > 1. Address : {i.Address} lstLenght:{listInt.Count}");
                    i.Values = PlcValueConverter.ExtractBit(listInt[0], bitPosition);
                }

                // On success the status is 0 and the listener receives the item with Values
                // filled; otherwise FinishItem sets status 7 and clears Values.
                if (i.Values[0] != null && i.Values != null) {
                    SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec READITEM() - calling read finish");
                    i.Status = 0;
                    ReadFinishEvent_?.Invoke(i);
                    if(SendLogEvent_ != null) SendLogEvent_(Const.INFO, $"Driver Mitsubish-Melsec READITEM() - Sucess read {i.Io}{i.Address}");
                } else {
                    SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec READITEM() - Read with error return null");
                    FinishItem(i, 7, true);
                }
            } catch (Exception e) {
                // Timeouts are always reported as 23. Other exceptions, such as an address that is
                // not a number, become 13 only while WantConnected is true; otherwise the item
                // gets no callback at all.
                if (e is TimeoutException) {
                    SendLogEvent_?.Invoke(Const.ERROR, $"Driver Mitsubish-Melsec READITEM() - MeslsecProtocol - Timeout Exception exception on read:");
                    FinishItem(i, 23, true);
                } else if (WantConnected) {
                    SendLogEvent_?.Invoke(Const.ERROR, $"Driver Mitsubish-Melsec READITEM() - MeslsecProtocol - Exception on read: {e.Message}");
                    FinishItem(i, 13, true);
                }
            }
        }

        /// <summary>
        /// Mirrors Read for writes, reporting through WriteFinishEvent. An empty list returns
        /// RES_OK with no callbacks, a missing PLC object or Config marks items 2, a failed
        /// reconnect marks them 10, and null entries (status 15) raise no callback.
        /// </summary>
        public int Write(Configuration config, List<DriverItem> items) {
            SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec WRITE() - start");
             
            if (items == null || items.Count < 1) {
                SendLogEvent_?.Invoke(Const.ERROR, $"Driver Mitsubish-Melsec Empty/null write list");                
                return Const.RES_OK;
            }
            if (PLCData.PLC == null || Config == null)
            {
                SendLogEvent_?.Invoke(Const.ERROR, $"Driver Mitsubish-Melsec null master/config");
                items.ForEach((DriverItem i) => {
                    FinishItem(i, 2, false);
                });

                return 2;
            }

            if (!IsConnected() && Connect(Config) != Const.RES_OK ) {
                SendLogEvent_?.Invoke(Const.ERROR, $"Driver Mitsubish-Melsec Error conn");
                    items.ForEach((DriverItem i) => {
                    FinishItem(i, 10, false);
                    });
                        
                return 10;
            }

            items.ForEach((DriverItem i) => {
                if (i == null) {
                    SendLogEvent_?.Invoke(Const.ERROR, $"Driver Mitsubish-Melsec item NULL");
                    FinishItem(i, 15, false);
                    return;
                }
                SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec WRITE() => WRITEITEM() - item not null START");
                WRITEITEM(i);
                SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec WRITE() => WRITEITEM() - item not null END");
            });

            SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec WRITE() - end");
            return Const.RES_OK;
        }

        /// <summary>
        /// Writes one item. An address with a bit suffix changes just that bit of one word,
        /// whatever the item's Type. Otherwise the entries of i.Values are written as the parsed
        /// type, starting at the address.
        /// </summary>
        private void WRITEITEM(DriverItem i) {
            try {
                if(SendLogEvent_ != null) SendLogEvent_(Const.INFO, $"Driver Mitsubish-Melsec Start write {i.Io}{i.Address}");

                string[] iniBit = i.Address.Split('.');
                //General txt
                string devTxt = i.Io;
                int length = i.Length;

                VarType type = PlcValueConverter.ParseVarType(i.Type);
                PlcDeviceType device = PlcValueConverter.ParseDeviceType(devTxt);

                SendLogEvent_?.Invoke(Const.INFO, $"devtype: {device}");

                if (iniBit.Length == 2) {
                    // The bit number is parsed once before the lock, so a malformed suffix throws
                    // before any PLC exchange and ends in the catch.
                    int.Parse(iniBit[1]);
                    // Read-modify-write under the lock: the current word is read, one bit is set
                    // or cleared, and the word is written back, so the other 15 bits keep the
                    // values just read.
                    lock (SyncObj) {
                        PLCData<bool> wordData = new PLCData<bool>(device, int.Parse(iniBit[0]), 1);
                        wordData.ReadData();

                        if (wordData.bytes.Count() == 0) {
                            SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec WRITEITEM() - Read was null");
                            FinishItem(i, 3, false);
                            return;
                        }

                        SendLogEvent_?.Invoke(Const.INFO, $" =============   Bytes received   ================= ");
                        for (int pos = 0; pos < wordData.bytes.Count(); pos++) {
                            SendLogEvent_?.Invoke(Const.INFO, $"position[{pos}]: {wordData.bytes[pos]} --- ");
                        }

                        // The new bit value comes from the first entry of Values through
                        // Convert.ToBoolean.
                        bool bitValue = Convert.ToBoolean(i.Values[0]);
                        int stTemp = BitConverter.ToUInt16(wordData.bytes, 0);

                        SendLogEvent_?.Invoke(Const.INFO, $"aux before: {stTemp}");
                        SendLogEvent_?.Invoke(Const.INFO, $"byte0 before: {wordData.bytes[0]}");
                        SendLogEvent_?.Invoke(Const.INFO, $"byte1 before: {wordData.bytes[1]}");

                        // Example: a word of 5 (binary 0101) with bit 1 set becomes 7; clearing
                        // bit 0 instead gives 4.
                        if (bitValue)
                            stTemp = stTemp | 1 << int.Parse(iniBit[1]);
                        else
                            stTemp = stTemp & ~(1 << int.Parse(iniBit[1]));

                        SendLogEvent_?.Invoke(Const.INFO, $"aux after: {stTemp}");
                        // BitConverter.GetBytes on an int yields four bytes; only the first two
                        // are copied back over the word.
                        Array.Copy(BitConverter.GetBytes(stTemp), 0, wordData.bytes, 0, 2);

                        SendLogEvent_?.Invoke(Const.INFO, $"byte0 before: {wordData.bytes[0]}");
                        SendLogEvent_?.Invoke(Const.INFO, $"byte1 before: {wordData.bytes[1]}");

                        wordData.WriteData();
                    }
                } else {
                    SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec start convert");
                    // The converted result is only checked for null and logged, and the switch
                    // below writes from i.Values directly. A null result ends the item with status
                    // 5 before any PLC exchange.
                    object toWriteTemp = PlcValueConverter.ConvertToValue(i.Values, type);

                    SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec end convert");


                    if (toWriteTemp == null) {
                        SendLogEvent_?.Invoke(Const.ERROR, $"Driver Mitsubish-Melsec convert error return null");
                        FinishItem(i, 5, false);
                        return;
                    }

                    SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec deviceName:{devTxt} Type:{type} length:{length} toWrite:{toWriteTemp}");

                    lock (SyncObj) {
                        switch (type) {
                            // Bit writes use the same address arithmetic as READITEM, then read
                            // the enclosing words, change one bit and write back the whole block
                            // that was read.
                            case VarType.BIT: {
                                    int iniAdd = Convert.ToInt32(iniBit[0]);
                                    int modAdd = iniAdd % 16;
                                    int byteNumber = 0;
                                    int wordNumber = 1;
                                    iniAdd -= modAdd;

                                    if (device == PlcDeviceType.X || device == PlcDeviceType.Y) {
                                        iniAdd = Convert.ToInt32(iniBit[0]);
                                        modAdd = Math.Abs(iniAdd) % 10;
                                        if (modAdd < 0 || modAdd > 7) {
                                            SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec - READITEM() - Address out of the range");
                                            FinishItem(i, 4, false);
                                            return;
                                        }
                                        SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec - Address in the range");
                                        iniAdd -= modAdd;
                                        byteNumber = iniAdd / 10;
                                        wordNumber = byteNumber / 2 + 1;
                                        iniAdd = 0;
                                        SendLogEvent_?.Invoke(Const.INFO, $"byteNumber: {byteNumber}");
                                        SendLogEvent_?.Invoke(Const.INFO, $"wordNumber: {wordNumber}");
                                    }

                                    SendLogEvent_?.Invoke(Const.INFO, $"devtype: {device}");
                                    SendLogEvent_?.Invoke(Const.INFO, $"modAdd: {modAdd}");
                                    SendLogEvent_?.Invoke(Const.INFO, $"iniAdd: {iniAdd}");

                                    PLCData<bool> bitData = new PLCData<bool>(device, iniAdd, wordNumber == 0 ? 1 : wordNumber);
                                    bitData.ReadData();

                                    SendLogEvent_?.Invoke(Const.INFO, $" =============   Bytes received   ================= ");
                                    for (int pos = 0; pos < bitData.bytes.Count(); pos++) {
                                        SendLogEvent_?.Invoke(Const.INFO, $"position[{pos}]: {bitData.bytes[pos]} --- ");
                                    }

                                    bool bitValue = Convert.ToBoolean(i.Values[0]);

                                    // For X and Y the block starts at address 0, so every byte
                                    // read from X0 up to the target is written back along with the
                                    // changed one.
                                    if (device == PlcDeviceType.X || device == PlcDeviceType.Y) {
                                        int aux = bitData.bytes[byteNumber];
                                        if (bitValue)
                                            aux = aux | 1 << modAdd;
                                        else
                                            aux = aux & ~(1 << modAdd);
                                        bitData.bytes[byteNumber] = (byte)aux;
                                    } else {
                                        // Other devices change bit modAdd of the first word, the
                                        // same way as the bit-suffix path above.
                                        int stTemp = BitConverter.ToUInt16(bitData.bytes, 0);

                                        SendLogEvent_?.Invoke(Const.INFO, $"aux before: {stTemp}");
                                        SendLogEvent_?.Invoke(Const.INFO, $"byte0 before: {bitData.bytes[0]}");
                                        SendLogEvent_?.Invoke(Const.INFO, $"byte1 before: {bitData.bytes[1]}");

                                        if (bitValue)
                                            stTemp = stTemp | 1 << modAdd;
                                        else
                                            stTemp = stTemp & ~(1 << modAdd);

                                        SendLogEvent_?.Invoke(Const.INFO, $"aux after: {stTemp}");
                                        Array.Copy(BitConverter.GetBytes(stTemp), 0, bitData.bytes, 0, 2);

                                        SendLogEvent_?.Invoke(Const.INFO, $"byte0 before: {bitData.bytes[0]}");
                                        SendLogEvent_?.Invoke(Const.INFO, $"byte1 before: {bitData.bytes[1]}");
                                    }

                                    bitData.WriteData();
                                    break;
                                }
                            // Numeric writes fill i.Length elements from i.Values through the
                            // PLCData indexer, converting each entry to the target type before one
                            // write of the whole block.
                            case VarType.INT: {
                                    PLCData<int> intData = new PLCData<int>(device, Convert.ToInt32(iniBit[0]), i.Length);
                                    for (int num = 0; num < i.Length; num++) {
                                        intData[num] = Convert.ToInt32(i.Values[num]);
                                    }
                                    intData.WriteData();
                                    break;
                                }
                            case VarType.DWORD: {
                                    PLCData<uint> uintData = new PLCData<uint>(device, Convert.ToInt32(iniBit[0]), i.Length);
                                    for (int num = 0; num < i.Length; num++) {
                                        uintData[num] = Convert.ToUInt32(i.Values[num]);
                                    }
                                    uintData.WriteData();
                                    break;
                                }
                            case VarType.SHORT: {
                                    PLCData<short> shortData = new PLCData<short>(device, Convert.ToInt32(iniBit[0]), i.Length);
                                    for (int num = 0; num < i.Length; num++) {
                                        shortData[num] = Convert.ToInt16(i.Values[num]);
                                        short st = Convert.ToInt16(i.Values[num]);
                                        SendLogEvent_?.Invoke(Const.INFO, $"short: {st}");
                                    }
                                    shortData.WriteData();
                                    break;
                                }
                            case VarType.WORD: {
                                    PLCData<ushort> ushortData = new PLCData<ushort>(device, Convert.ToInt32(iniBit[0]), i.Length);
                                    for (int num = 0; num < i.Length; num++) {
                                        ushortData[num] = Convert.ToUInt16(i.Values[num]);
                                    }
                                    ushortData.WriteData();
                                    break;
                                }
                            case VarType.FLOAT: {
                                    PLCData<float> floatData = new PLCData<float>(device, Convert.ToInt32(iniBit[0]), i.Length);
                                    for (int num = 0; num < i.Length; num++) {
                                        floatData[num] = Convert.ToSingle(i.Values[num]);
                                    }
                                    floatData.WriteData();
                                    break;
                                }
                            case VarType.ASCII: {
                                    // Strings occupy whole words, so a length of 5 reserves 3
                                    // words. Text of even length is written directly, cut to at
                                    // most i.Length characters, with no prior read.
                                    int wordCount = i.Length / 2 + i.Length % 2;
                                    PLCData<char> strData = new PLCData<char>(device, Convert.ToInt32(iniBit[0]), wordCount);
                                    // Only the first entry of Values is written, turned into text
                                    // with ToString.
                                    string text = i.Values[0].ToString();

                                    if (text.Length % 2 != 1) {
                                        strData.bytes = Encoding.UTF8.GetBytes(text.Substring(0, Math.Min(text.Length, i.Length)));
                                    } else {
                                        strData.ReadData();
                                        for (int pos = 0; pos < strData.bytes.Count(); pos++) {
                                            SendLogEvent_?.Invoke(Const.INFO, $"position[{pos}]: {strData.bytes[pos]} --- ");
                                        }

                                        if (text.Length > i.Length && i.Length % 2 == 0) {
                                            strData.bytes = Encoding.UTF8.GetBytes(text.Substring(0, i.Length));
                                        } else if (text.Length >= i.Length) {
                                            strData.bytes = Encoding.UTF8.GetBytes(text.Substring(0, i.Length) + " ");
                                        } else {
                                            strData.bytes = Encoding.UTF8.GetBytes(text.Substring(0, text.Length) + " ");
                                        }
                                    }

                                    for (int pos = 0; pos < strData.bytes.Count(); pos++) {
                                        SendLogEvent_?.Invoke(Const.INFO, $"position[{pos}]: {strData.bytes[pos]} --- ");
                                    }
                                    strData.WriteData();
                                    break;
                                }
                            // A type with no case writes nothing, yet the item is still reported
                            // below as a successful write.
                            default: {
                                    break;
                                }
                        }
                    }
                }

                // Success keeps the caller's Values on the item and sets status 0 before
                // WriteFinishEvent fires.
                SendLogEvent_?.Invoke(Const.INFO, $"Driver Mitsubish-Melsec Write sucess {i.Io}{i.Address}");
                i.Status = 0;
                WriteFinishEvent_?.Invoke(i);
            } catch (Exception e) {
                // Timeouts report 24. Other exceptions report 14 only while WantConnected is true;
                // otherwise no callback is raised.
                if (e is TimeoutException) {
                    SendLogEvent_?.Invoke(Const.ERROR, $"Driver Mitsubish-Melsec MelsecProtocol - Timeout Exception exception on write:");
                    FinishItem(i, 24, false);
                } else if (WantConnected) {
                    SendLogEvent_?.Invoke(Const.ERROR, $"Driver Mitsubish-Melsec MelsecProtocol - Exception on write: {e.Message}");
                    FinishItem(i, 14, false);
                }
            }
        }

        /// <summary>
        /// Looks up a status code in Errors.TableOfErrors and returns its text, or null for a code
        /// the table does not hold.
        /// </summary>
        public string GetErrorInfo(int error) {
            if (Errors.TableOfErrors.TryGetValue(error, out string value))
                return value;
            return null;
        }

        /// <summary>
        /// Shared failure exit: it sets the status, clears Values so a failed item carries no
        /// values, and raises the read or write event chosen by the flag. A null item is ignored
        /// and raises no callback.
        /// </summary>
        private void FinishItem(DriverItem i, int status, bool read){
            if(i != null){
                i.Status = status;
                i.Values = null;

               if (read){
                       // Copying the delegate to a local first means a handler removed on another
                       // thread between the null check and the call cannot cause a null
                       // invocation.
                       ReadFinishHandler? readFinish = ReadFinishEvent_;
                        if(readFinish != null) {
                            readFinish(i);
                        }
               }else{
                    WriteFinishHandler? writeFinish = WriteFinishEvent_;
                    if(writeFinish != null) {
                        writeFinish(i);
                    }
               }
            }
        }
    }
}
