/*
 * Connects to a PLC through the AGL4 library, keeps the symbol table of its tags, and turns that
 * table into a list of driver items. Connect walks the connection state from NotInit through
 * DevOpened and InitAdapter to Connected, then loads symbols into a per-PLC ".agl" file and
 * reopens them from that file. Disconnect walks the same states back down and frees the symbol
 * handle, under the same lock as Connect. GetPLCTags needs a successful Connect first: it has
 * WriteNodesRecursive dump the symbol tree to a ".nodes" text file, then parses that file back
 * into DriverItem objects. IsConnected reads the state and, after a disconnect, waits while a
 * connect or disconnect is still flagged as running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;


namespace DorvaRex
{
    public partial class Runtime
    {
        //--------------------- Constants

        private const int TiaDeviceType = 21;

        /// <summary>
        /// SetDevType return code that GetFreeDeviceNumber takes to mean the number is taken, so it
        /// tries the next one.
        /// </summary>
        private const int DeviceNumberInUse = -1048570;

        /// <summary>
        /// Upper bound of the device number probe; the probe stops here even if this number is
        /// taken as well.
        /// </summary>
        private const int MaxDeviceNumber = 1024;

        /// <summary>
        /// Compared with a node's system scope in WriteNodeInfo; only on a match is a
        /// "tag-system-type:" line written for the node.
        /// </summary>
        private const int TagReferenceScope = 1108;

        /// <summary>
        /// Hierarchy value for which WriteNodesRecursive descends into the children of a node.
        /// </summary>
        private const Accon.AGLink.AGL4.HierarchyType StructureHierarchy = (Accon.AGLink.AGL4.HierarchyType)1;

        /// <summary>
        /// Hierarchy value for which WriteNodeInfo writes the array bounds, expands the node and
        /// writes its element type and count.
        /// </summary>
        private const Accon.AGLink.AGL4.HierarchyType ArrayHierarchy = (Accon.AGLink.AGL4.HierarchyType)2;

        /// <summary>
        /// Segment value for a named node; its escaped name is appended to the path, with a leading
        /// dot below the first level.
        /// </summary>
        private const Accon.AGLink.AGL4.SegmentType NameSegment = (Accon.AGLink.AGL4.SegmentType)1;

        /// <summary>
        /// Segment value for an array element node; the formatted indices are appended to the path
        /// with no dot.
        /// </summary>
        private const Accon.AGLink.AGL4.SegmentType IndexSegment = (Accon.AGLink.AGL4.SegmentType)2;

        //--------------------- Private members

        // Set after a disconnect, cleared after a connect attempt
        private Boolean isStopped;

        /// <summary>
        /// Device, connection and symbol state shared by Connect, Disconnect and the tag export;
        /// changed only inside Connect and Disconnect.
        /// </summary>
        private DriverConnection connection;

        /// <summary>
        /// Set after the first successful load from the symbols file and never cleared by
        /// Disconnect, so later Connect calls do not download symbols again, even when a download
        /// is forced.
        /// </summary>
        private Boolean symbolsLoaded;

        /// <summary>
        /// Set by Connect and cleared in its finally block and by Disconnect; IsConnected polls it
        /// every five seconds while isStopped is set.
        /// </summary>
        private Boolean isConnecting;

        /// <summary>
        /// True only while Disconnect runs; IsConnected waits on it the same way as on
        /// isConnecting.
        /// </summary>
        private Boolean isDisconnecting;

        /// <summary>
        /// Held by both Connect and Disconnect. A C# lock is reentrant on the same thread, so the
        /// Disconnect calls made from inside Connect do not block.
        /// </summary>
        private object disconnectLock;

        /// <summary>
        /// Path of the ".nodes" text file, set by Connect and written and then read back by
        /// GetPLCTags.
        /// </summary>
        private string DocPath;

        private string DocFileName;

        /// <summary>
        /// Opened by GetPLCTags and used by every Write* helper during one tree walk; the helpers
        /// expect it to be open.
        /// </summary>
        private StreamWriter nodesWriter;

        /// <summary>
        /// Last configuration given to Connect; GetPLCTags uses its IP in the error message it
        /// logs.
        /// </summary>
        private Configuration configuration;

        private object secondaryLock;

        /// <summary>
        /// Mutable struct held in a field, so its members are changed in place through the field.
        /// </summary>
        private struct DriverConnection
        {
            /// <summary>
            /// Symbol table handle; IntPtr.Zero when none is held. Connect frees the handle of a
            /// download before reopening from file, and Disconnect frees the current one.
            /// </summary>
            public IntPtr SymbolHandle;
            public ConnectionState State;
            public Int32 DeviceNumber;
            public Int32 ConnectionType;
            /// <summary>
            /// Set by PLCConnect; -1 until a connection is made. Read and disconnect calls use it,
            /// while device calls use DeviceNumber.
            /// </summary>
            public Int32 ConnectionNumber;
            /// <summary>
            /// In milliseconds, from the configured seconds.
            /// </summary>
            public Int32 Timeout;
        }

        //--------------------- Public types

        public event ReadFinishHandler ReadFinishEvent;

        /// <summary>
        /// Raised by CheckError for a failed write, with the item's Status set and its Values
        /// cleared.
        /// </summary>
        public event WriteFinishHandler WriteFinishEvent;

        /// <summary>
        /// Every status and error message of this class goes out through this event; nothing is
        /// raised if no handler is attached.
        /// </summary>
        public event SendLogHandler SendLogEvent;


        //--------------------- Private methods

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        [System.Security.SecurityCritical]
        public int Connect(Configuration config)
        {
            // Returns 0 on success or when already connected, 6 when a driver call fails (after a
            // Disconnect in most cases), and 5 on an unexpected exception.
            int result = 0;

            try
            {
                lock (disconnectLock)
                {
                    int lnodesFail;

                    // Save config
                    configuration = config;

                    // An already connected runtime only has its configuration replaced; no driver
                    // call is made.
                    if (connection.State == ConnectionState.Connected)
                    {
                        return 0;
                    }

                    // These resets run before the state checks below, so a connect from any state
                    // first sets device number and connection type back to zero.
                    isConnecting = true;
                    connection.DeviceNumber = 0;
                    connection.ConnectionType = 0;
                    connection.ConnectionNumber = -1;

                    // The configured timeout is in seconds; zero or a negative value gives 30. For
                    // example 10 becomes 10000 ms, the value passed to every call that takes a
                    // timeout.
                    int timeout = config.Timeout;
                    if (timeout <= 0)
                        timeout = 30;
                    connection.Timeout = timeout * 1000;

                    Accon.AGLink.AGL4.Activate("LICENSE-KEY-PLACEHOLDER");
                    SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - v1.2b2");

                    // Each state block below runs only if the state matches and then moves it one
                    // step on, so a call that starts in DevOpened or InitAdapter picks up from
                    // there.
                    if (connection.State == ConnectionState.NotInit)
                    {
                        SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - NotInit");

                        string status = "";
                        // The number comes back from the SetDevType probe, and SetDevType is then
                        // called again on that number; an error from it is logged but does not
                        // stop the connect.
                        connection.DeviceNumber = GetFreeDeviceNumber(ref status);

                        lnodesFail = Accon.AGLink.AGL4.SetDevType(connection.DeviceNumber, TiaDeviceType);
                        if (lnodesFail != 0)
                        {
                            string error;
                            Accon.AGLink.AGL4.GetErrorMsg(lnodesFail, out error);
                            SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA: " + lnodesFail.ToString("x") + " - " + error);
                        }

                        SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - DevNr: " + connection.DeviceNumber.ToString());

                        var parameters = new Accon.AGLink.AGL4.S7tcpipTia();
                        // ConnectionType was reset to zero above, so this takes the first entry of
                        // Conn, before the switch gives ConnectionType its real value.
                        Accon.AGLink.AGL4.S7tcpipTia1 connParameters = parameters.Conn[connection.ConnectionType];

                        // "ES" maps to 2, "Other" to 3 and "DL" to 4; "HMI" and any other value
                        // map to 1. The number also becomes PlcNr, the PLCConnect argument and
                        // part of the symbol file names.
                        switch (config.ConnType)
                        {
                            case "ES":
                                connection.ConnectionType = 2;
                                connParameters.ConnTypeEx = (Accon.AGLink.AGL4.ConnTypeEx)1;
                                break;
                            case "Other":
                                connection.ConnectionType = 3;
                                connParameters.ConnTypeEx = (Accon.AGLink.AGL4.ConnTypeEx)2;
                                break;
                            case "DL":
                                connection.ConnectionType = 4;
                                connParameters.ConnTypeEx = (Accon.AGLink.AGL4.ConnTypeEx)3;
                                break;
                            case "HMI":
                            default:
                                connection.ConnectionType = 1;
                                connParameters.ConnTypeEx = 0;
                                break;
                        }

                        connParameters.Address = config.IP;
                        connParameters.PlcNr = (ushort)connection.ConnectionType;
                        connParameters.TimeOut = connection.Timeout;
                        connParameters.PLCClassEx = (Accon.AGLink.AGL4.PLC_ClassEx)40;

                        // The only failure in the NotInit block that ends the connect; it returns
                        // 6 with no Disconnect, and the state stays NotInit.
                        lnodesFail = Accon.AGLink.AGL4.SetParas<object>(connection.DeviceNumber, TiaDeviceType, parameters);
                        if (lnodesFail != 0)
                        {
                            string error;
                            Accon.AGLink.AGL4.GetErrorMsg(lnodesFail, out error);
                            SendLogEvent?.Invoke(LogType.ERROR, "Driver Siemens-TIA: " + error);
                            return 6;
                        }

                        SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - OpenDevice");
                        // A failure here is only logged; the state still moves to DevOpened.
                        lnodesFail = Accon.AGLink.AGL4.OpenDevice(connection.DeviceNumber);
                        if (lnodesFail != 0)
                        {
                            string error;
                            Accon.AGLink.AGL4.GetErrorMsg(lnodesFail, out error);
                            SendLogEvent?.Invoke(LogType.INFO, "Error Driver Siemens-TIA: " + error);
                        }

                        connection.State = ConnectionState.DevOpened;
                    }

                    if (connection.State == ConnectionState.DevOpened)
                    {
                        SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - DevOpened");
                        // As with OpenDevice, a DialUp failure is logged and the state still moves
                        // to InitAdapter.
                        lnodesFail = Accon.AGLink.AGL4.DialUp(connection.DeviceNumber, connection.Timeout);
                        if (lnodesFail != 0)
                        {
                            string error;
                            Accon.AGLink.AGL4.GetErrorMsg(lnodesFail, out error);
                            SendLogEvent?.Invoke(LogType.INFO, "Error Driver Siemens-TIA: " + error);
                        }

                        connection.State = ConnectionState.InitAdapter;
                    }

                    if (connection.State == ConnectionState.InitAdapter)
                    {
                        SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - InitAdapter");
                        // On success the driver fills ConnectionNumber, which the MLFB read, the
                        // symbol download and PLCDisconnect use.
                        lnodesFail = Accon.AGLink.AGL4.PLCConnect(connection.DeviceNumber, connection.ConnectionType, out connection.ConnectionNumber, connection.Timeout);
                        if (lnodesFail != 0)
                        {
                            string error;
                            Accon.AGLink.AGL4.GetErrorMsg(lnodesFail, out error);
                            SendLogEvent?.Invoke(LogType.INFO, "Error Driver Siemens-TIA: " + error);
                            // Disconnect brings State back to NotInit and the connect attempt ends here.
                            Disconnect();
                            return 6;
                        }

                        connection.State = ConnectionState.Connected;
                    }

                    SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - ReadMLFBNr ConnNr: " + connection.ConnectionNumber.ToString());

                    string mlfbNR = "";
                    // The MLFB number is read only when symbols come from the PLC or no project
                    // path is set; a failed read or an empty result ends the connect with 6.
                    if (config.GetSymbols == "PLC" || config.TiaProjectPath == "")
                    {
                        lnodesFail = Accon.AGLink.AGL4.ReadMLFBNr(connection.ConnectionNumber, out mlfbNR, connection.Timeout);
                        if (lnodesFail != 0)
                        {
                            string textR;
                            Accon.AGLink.AGL4.GetErrorMsg(lnodesFail, out textR);
                            SendLogEvent?.Invoke(LogType.ERROR, "Error - Driver Siemens-TIA: " + textR);
                            Disconnect();
                            return 6;
                        }

                        SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - MLFBNr: " + mlfbNR);

                        if (mlfbNR == "")
                        {
                            SendLogEvent?.Invoke(LogType.ERROR, "Error - Driver Siemens-TIA - MLFBNr is empty ");
                            SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - Disconnecting");
                            Disconnect();
                            return 6;
                        }
                    }

                    // Points are cached in a symbols file per PLC
                    string symbolsFileName = "TiaPoints" + config.IP + "_" + connection.ConnectionType + ".agl";
                    this.DocPath = "TiaPoints" + config.IP + "_" + connection.ConnectionType + ".nodes";
                    this.DocFileName = config.TiaProjectPath;

                    string symbolName = "";

                    // Symbols are downloaded only when this runtime has not yet loaded them and
                    // either a download is forced or no symbols file exists yet; otherwise the
                    // existing file is used.
                    if (!symbolsLoaded && (config.ForceDonwloadPoints || !File.Exists(symbolsFileName)))
                    {
                        // The project is read only when a path is set and GetSymbols is "TIA
                        // Project"; every other case downloads the symbols from the connected PLC.
                        if (config.TiaProjectPath != "" && config.GetSymbols == "TIA Project")
                        {
                            SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - Symbolic_LoadTIAProjectSymbols");
                            lnodesFail = Accon.AGLink.AGL4.Symbolic_LoadTIAProjectSymbols(config.TiaProjectPath, ref connection.SymbolHandle);
                        }
                        else
                        {
                            SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - Symbolic_LoadAGLinkSymbolsFromPLC");
                            lnodesFail = Accon.AGLink.AGL4.Symbolic_LoadAGLinkSymbolsFromPLC(connection.ConnectionNumber, ref connection.SymbolHandle);
                        }

                        if (lnodesFail != 0)
                        {
                            string textR;
                            Accon.AGLink.AGL4.GetErrorMsg(lnodesFail, out textR);
                            SendLogEvent?.Invoke(LogType.ERROR, "Error - Driver Siemens-TIA: " + textR);
                            Disconnect();
                            return 6;
                        }

                        if (config.TiaProjectPath != "")
                        {
                            SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - Symbolic_LoadTIAProjectSymbols OK");
                        }
                        else
                        {
                            SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - Symbolic_LoadAGLinkSymbolsFromPLC OK");
                        }

                        // Saving to the file is required, because the handle used afterwards is
                        // always reopened from this file, not taken from the download.
                        lnodesFail = Accon.AGLink.AGL4.Symbolic_SaveAGLinkSymbolsToFile(connection.SymbolHandle, symbolsFileName);
                        if (lnodesFail != 0)
                        {
                            string textR;
                            Accon.AGLink.AGL4.GetErrorMsg(lnodesFail, out textR);
                            SendLogEvent?.Invoke(LogType.ERROR, "Error - Driver Siemens-TIA: " + textR);
                            Disconnect();
                            return 6;
                        }

                        SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - Symbolic_SaveAGLinkSymbolsToFile OK");

                        Accon.AGLink.AGL4.Symbolic_GetName(connection.SymbolHandle, ref symbolName);
                        // The download handle is freed and zeroed so that the load from file below
                        // can fill connection.SymbolHandle again.
                        Accon.AGLink.AGL4.Symbolic_FreeHandle(connection.SymbolHandle);
                        SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - Symbolic_GetName 1:" + symbolName);
                        connection.SymbolHandle = IntPtr.Zero;
                    }

                    // Runs on every successful connect, with or without a download; the handle it
                    // fills is the one the tag export walks and Disconnect frees.
                    lnodesFail = Accon.AGLink.AGL4.Symbolic_LoadAGLinkSymbolsFromFile(symbolsFileName, ref connection.SymbolHandle);
                    if (lnodesFail != 0)
                    {
                        string textR;
                        Accon.AGLink.AGL4.GetErrorMsg(lnodesFail, out textR);
                        SendLogEvent?.Invoke(LogType.ERROR, "Error - Driver Siemens-TIA: " + textR);
                        Disconnect();
                        return 6;
                    }

                    Accon.AGLink.AGL4.Symbolic_GetName(connection.SymbolHandle, ref symbolName);
                    SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - Symbolic_GetName 2:" + symbolName);
                    SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - Symbolic_LoadAGLinkSymbolsFromFile OK");

                    symbolsLoaded = true;
                    result = 0;
                }
            }
            catch (Exception ex)
            {
                SendLogEvent?.Invoke(LogType.ERROR, "Error - Driver Siemens-TIA - Unexpected exception on connect: " + ex.Message);
                // Exceptions from the driver calls and from the logging handlers end up here.
                result = 5;
            }
            finally
            {
                // Runs on every return, including the early ones, so isStopped ends false even
                // when a nested Disconnect set it to true.
                isConnecting = false;
                isStopped = false;
            }

            return result;
        }

        /// <summary>
        /// Probes device numbers upward from 0 with SetDevType until a call does not report the
        /// number as in use. If 0 and 1 are taken and 2 is free, it returns 2 and sets status to
        /// "". If every number up to the bound is taken, it returns the bound and status keeps the
        /// last error message.
        /// </summary>
        private Int32 GetFreeDeviceNumber(ref String status)
        {
            Int32 DevNr = 0;

            Int32 Fail = Accon.AGLink.AGL4.SetDevType(DevNr, TiaDeviceType);

            while (Fail == DeviceNumberInUse && DevNr < MaxDeviceNumber)
            {
                DevNr++;

                Fail = Accon.AGLink.AGL4.SetDevType(DevNr, TiaDeviceType);

                Accon.AGLink.AGL4.GetErrorMsg(Fail, out status);
            }

            if (Fail == 0)
                status = "";

            return DevNr;
        }

        /// <summary>
        /// Blocks the caller only after a disconnect; it sleeps five seconds at a time while a
        /// connect is flagged and then while a disconnect is flagged, then reports whether the
        /// state is Connected. It takes no lock.
        /// </summary>
        public bool IsConnected()
        {
            if (isStopped)
            {
                while (isConnecting)
                {
                    // Wait until connecting has finished
                    Thread.Sleep(5000);
                    SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - Is Connecting... ");
                }

                while (isDisconnecting)
                {
                    // Wait until disconnecting has finished
                    Thread.Sleep(5000);
                    SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - Is Disconnecting...");
                }
            }

            return connection.State == ConnectionState.Connected;
        }

        /// <summary>
        /// Walks the state down from wherever it is: Connected to InitAdapter with PLCDisconnect,
        /// then to DevOpened with ExitAdapter, then to NotInit with CloseDevice. Each step's error
        /// is logged and the state still moves on, so one call always ends in NotInit. It returns
        /// the code of the last step run, 0 when starting from NotInit, or 4 on an exception.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        [System.Security.SecurityCritical]
        public int Disconnect()
        {
            Int32 result = 0;

            try
            {
                lock (disconnectLock)
                {
                    Int32 Fail = 0;

                    isConnecting = false;
                    isDisconnecting = true;

                    if (connection.State == ConnectionState.Connected)
                    {
                        Fail = Accon.AGLink.AGL4.PLCDisconnect(connection.ConnectionNumber, connection.Timeout);
                        if (Fail != 0)
                        {
                            string textR;
                            Accon.AGLink.AGL4.GetErrorMsg(Fail, out textR);
                            SendLogEvent?.Invoke(LogType.INFO, "Error Driver Siemens-TIA: " + textR);
                        }

                        connection.State = ConnectionState.InitAdapter;
                    }

                    if (connection.State == ConnectionState.InitAdapter)
                    {
                        Fail = Accon.AGLink.AGL4.ExitAdapter(connection.DeviceNumber, connection.Timeout);
                        if (Fail != 0)
                        {
                            string textR;
                            Accon.AGLink.AGL4.GetErrorMsg(Fail, out textR);
                            SendLogEvent?.Invoke(LogType.INFO, "Error Driver Siemens-TIA: " + textR);
                        }

                        connection.State = ConnectionState.DevOpened;
                    }

                    if (connection.State == ConnectionState.DevOpened)
                    {
                        Fail = Accon.AGLink.AGL4.CloseDevice(connection.DeviceNumber);
                        if (Fail != 0)
                        {
                            string textR;
                            Accon.AGLink.AGL4.GetErrorMsg(Fail, out textR);
                            SendLogEvent?.Invoke(LogType.INFO, "Error Driver Siemens-TIA: " + textR);
                        }

                        connection.State = ConnectionState.NotInit;
                    }

                    // Fail holds only the result of the last driver call made, so an earlier
                    // failure followed by a successful step still logs success here.
                    if (Fail == 0)
                    {
                        SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - Disconnected Successfully");
                    }
                    else
                    {
                        SendLogEvent?.Invoke(LogType.ERROR, "Driver Siemens-TIA - Disconnected NOT Successfully");
                    }

                    // Freed on every disconnect, including from NotInit; symbolsLoaded stays set,
                    // so the next Connect reopens the symbols from the saved file.
                    Accon.AGLink.AGL4.Symbolic_FreeHandle(connection.SymbolHandle);
                    connection.SymbolHandle = IntPtr.Zero;

                    SendLogEvent?.Invoke(LogType.INFO, "Driver Siemens-TIA - ConnectionState: " + connection.State.ToString());

                    result = Fail;
                }
            }
            catch (Exception ex)
            {
                SendLogEvent?.Invoke(LogType.ERROR, "Driver Siemens-TIA - Unexpected exception on disconnecting: " + ex.Message);
                result = 4;
            }
            finally
            {
                isDisconnecting = false;
                // Set even when Disconnect fails, which makes IsConnected wait on the connect and
                // disconnect flags again.
                isStopped = true;
            }

            return result;
        }

        /// <summary>
        /// Looks the code up in Errors.TableOfErrors and returns null for a code that is not in it.
        /// </summary>
        public String GetErrorInfo(int error)
        {
            if (Errors.TableOfErrors.ContainsKey(error))
            {
                return Errors.TableOfErrors[error];
            }

            return null;
        }

        /// <summary>
        /// Marks the item as failed by storing the error code as its Status and clearing its
        /// Values, logs the driver message with the code in hex (255 shows as "ff") and the item
        /// address, then raises the read or write finish event. A null item does nothing.
        /// </summary>
        private void CheckError(DriverItem item, int error, bool isRead)
        {
            string status;

            if (item != null)
            {
                item.Status = error;

                item.Values = null;

                Accon.AGLink.AGL4.GetErrorMsg(error, out status);

                if (isRead)
                {
                    SendLogEvent?.Invoke(LogType.ERROR, "Error on read - Driver Siemens-TIA: " + status + " : " + error.ToString("x") + " : " + item.Address);
                    ReadFinishEvent?.Invoke(item);
                }
                else
                {
                    // Write error
                    SendLogEvent?.Invoke(LogType.ERROR, "Error on write - Driver Siemens-TIA: " + status + " : " + error.ToString("x") + " : " + item.Address);

                    WriteFinishEvent?.Invoke(item);
                }
            }

        }

        /// <summary>
        /// Expects a prior successful Connect, which sets DocPath and the symbol handle. It writes
        /// the symbol tree to the nodes file and parses it back: STRUCTURE nodes are skipped, an
        /// ITEM gives one item and an ARRAY gives one item per element. On any exception the error
        /// is logged and the items collected so far are returned.
        /// </summary>
        public List<DriverItem> GetPLCTags()
        {
            var result = new List<DriverItem>();

            try
            {
                // The writer must be closed before the file is reopened for reading below, so all
                // buffered lines are on disk.
                nodesWriter = new StreamWriter(DocPath);
                string empty = "";
                WriteNodesRecursive(connection.SymbolHandle, connection.SymbolHandle, 0, empty);

                // Close File
                nodesWriter.Close();

                // Open File
                using var file = new StreamReader(DocPath);
                string line;

                while ((line = file.ReadLine()) != null)
                {
                    if (line.Contains("node path:"))
                    {
                        // "node path: " is 11 characters, so this leaves only the path. The next
                        // line is always the hierarchy line, as WriteNodeInfo writes it right
                        // after the path.
                        string address = line.Substring(11);
                        line = file.ReadLine();
                        if (!line.Contains("hierarchy-type: STRUCTURE"))
                        {
                            string valueTypeString;

                            // Drops everything before ".Blocks.", keeping "Blocks." itself; for
                            // example "P.Blocks.DB1.X" becomes "Blocks.DB1.X".
                            if (address.Contains(".Blocks."))
                            {
                                var indexOfBlocks = address.IndexOf(".Blocks.");

                                address = address.Substring(indexOfBlocks + 1);
                            }

                            //this is to remove  Tags
                            var isconstan = false;
                            // Paths under ".Tags." are trimmed the same way and read as items
                            // whose type comes from the "tag-system-type:" line, which
                            // WriteNodeInfo writes after the system-type line.
                            if (address.Contains(".Tags."))
                            {
                                var indexOfTags = address.IndexOf(".Tags.");

                                address = address.Substring(indexOfTags + 1);
                                isconstan = true;
                            }

                            if (line.Contains("hierarchy-type: ITEM"))
                            {
                                if (isconstan)
                                {
                                    // Skips the "system-type:" line; the next line is read from
                                    // offset 17, the length of "tag-system-type: ".
                                    line = file.ReadLine();
                                    line = file.ReadLine(); // tag-system-type:
                                    valueTypeString = line.Substring(17);
                                }
                                else
                                {
                                    line = file.ReadLine(); // system-type:
                                    // Offset 13 is the length of "system-type: ", so what remains
                                    // is the printed type name passed to ConvertTiaType.
                                    valueTypeString = line.Substring(13);
                                }
                                var item = new DriverItem { Address = address, SVType = ConvertTiaType(valueTypeString) };
                                result.Add(item);
                            }
                            else if (line.Contains("hierarchy-type: ARRAY"))
                            {
                                line = file.ReadLine();
                                // Skips past the "array-bounds: " prefix and the two opening braces
                                // of "{{0..9}}". The start index is the number before the first '.'.
                                string str_array = line.Substring(16);
                                // Assumes the bounds text has a '.' after the first number;
                                // without one, IndexOf returns -1 and Substring throws, which ends
                                // the parse in the catch block.
                                int startIndex = Convert.ToInt32(str_array.Substring(0, str_array.IndexOf('.')));
                                // Skips the "system-type:" line between the bounds and the
                                // "array-type:" line, whose name starts at offset 12.
                                line = file.ReadLine();
                                line = file.ReadLine(); // array-type:
                                valueTypeString = line.Substring(12);
                                line = file.ReadLine(); // array-element-count:
                                // Offset 21 is the length of "array-element-count: ".
                                int endIndex = Convert.ToInt32(line.Substring(21));
                                // Builds count addresses starting at the lower bound; a start of 1
                                // and a count of 3 give "X[1]", "X[2]" and "X[3]".
                                for (int i = startIndex; i < endIndex + startIndex; i++)
                                {
                                    var item = new DriverItem { Address = address + '[' + i.ToString() + ']', SVType = ConvertTiaType(valueTypeString) };
                                    result.Add(item);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                SendLogEvent?.Invoke(LogType.INFO, string.Format("It wasn't possible to get PLC tags from document '{0}' because '{1}'", configuration.IP, exception.Message));
            }

            return result.ToList();
        }

        /// <summary>
        /// Maps the printed system type names to the four value kinds Boolean, Integer, Float and
        /// DateTime; every other name, including a number printed for an unknown value, becomes
        /// "String".
        /// </summary>
        private string ConvertTiaType(string tiaType)
        {
            switch (tiaType)
            {
                case "S7_Bool":
                    return "Boolean";

                case "S7_Int":
                case "S7_Byte":
                case "S7_Word":
                case "S7_UInt":
                case "S7_DInt":
                case "S7_LInt":
                case "S7_USInt":
                case "S7_UDInt":
                case "S7_ULInt":
                case "S7_DWord":
                    return "Integer";

                case "S7_Real":
                case "S7_LReal":
                    return "Float";

                case "S7_Date":
                case "S7_Date_And_Time":
                    return "DateTime";

                default:
                    return "String";
            }
        }

        /// <summary>
        /// Writes the block of a node and then, only for a structure, the blocks of its children in
        /// order, depth first. Arrays are not walked here; GetPLCTags builds their element
        /// addresses from bounds and count. A child that cannot be read is skipped, and a failed
        /// child count stops the descent at that node.
        /// </summary>
        private void WriteNodesRecursive(IntPtr root, IntPtr node, int level, string parentPath)
        {
            string path;
            Accon.AGLink.AGL4.HierarchyType hierarchyType;
            int numChildren;
            int childIndex;
            IntPtr child;

            path = "";
            // Stays at this sentinel when WriteNodeInfo returns early for a ".UDTs" path, so that
            // subtree is not walked either.
            hierarchyType = unchecked((Accon.AGLink.AGL4.HierarchyType)(-1));

            this.WriteNodeInfo(root, node, level, parentPath, ref path, ref hierarchyType);
            if (hierarchyType != StructureHierarchy)
            {
                return;
            }

            numChildren = 0;
            if (Accon.AGLink.AGL4.Symbolic_GetChildCount(node, ref numChildren) != 0)
            {
                return;
            }

            for (childIndex = 0; childIndex < numChildren; childIndex++)
            {
                child = IntPtr.Zero;
                if (Accon.AGLink.AGL4.Symbolic_GetChild(node, childIndex, ref child) == 0)
                {
                    this.WriteNodesRecursive(root, child, level + 1, path);
                }
            }
        }

        /// <summary>
        /// Writes one block of the nodes file: "node path:", "hierarchy-type:", then for arrays
        /// "array-bounds:", then "system-type:", then "tag-system-type:" when the scope matches,
        /// then for arrays "array-type:" and "array-element-count:", then a blank line. GetPLCTags
        /// reads these lines by position and fixed offset, so their order and prefixes must not
        /// change.
        /// </summary>
        private void WriteNodeInfo(IntPtr root, IntPtr node, int level, string parentPath, ref string path, ref Accon.AGLink.AGL4.HierarchyType hierarchyType)
        {
            Accon.AGLink.AGL4.SegmentType segmentType;
            int num;
            Accon.AGLink.AGL4.SystemTypeState systemTypeState;
            Accon.AGLink.AGL4.TypeState typeState;
            Accon.AGLink.AGL4.SystemType systemType;
            Accon.AGLink.AGL4.SystemType systemScope;
            string segment;
            uint linearIndex;

            segmentType = unchecked((Accon.AGLink.AGL4.SegmentType)(-1));
            num = Accon.AGLink.AGL4.Symbolic_GetSegmentType(node, ref segmentType);

            segment = "";
            if (segmentType == NameSegment)
            {
                // At level 1 the name starts the path with no dot, and deeper names add one; for
                // example children "DB1" then "X" give "DB1" and then "DB1.X".
                if (level > 1)
                {
                    segment += ".";
                }
                segment += this.GetEscapedName(node);
            }
            else if (segmentType == IndexSegment)
            {
                linearIndex = 0u;
                num = Accon.AGLink.AGL4.Symbolic_GetLinearIndex(node, ref linearIndex);
                segment += SymbolFormatting.SymbolValueFormatter.FormatArrayIndices(node);
            }

            // The root at level 0 keeps the empty path it was given, so its block has an empty
            // "node path:" line.
            if (level > 0)
            {
                path = parentPath + segment;
            }

            // Nodes whose path contains ".UDTs" write nothing and leave hierarchyType unset, so
            // neither they nor their children appear in the file.
            if (path.Contains(".UDTs"))
            {
                return;
            }
            nodesWriter.WriteLine("node path: {0}", path);

            systemScope = unchecked((Accon.AGLink.AGL4.SystemType)(-1));
            systemTypeState = unchecked((Accon.AGLink.AGL4.SystemTypeState)(-1));
            typeState = unchecked((Accon.AGLink.AGL4.TypeState)(-1));
            this.ReadScopeAndHierarchy(node, ref systemScope, ref systemTypeState, ref typeState, ref hierarchyType);

            if (hierarchyType == ArrayHierarchy)
            {
                string bounds = SymbolFormatting.SymbolValueFormatter.FormatArrayBounds(node);
                nodesWriter.WriteLine("array-bounds: {0}", bounds);
            }

            systemType = unchecked((Accon.AGLink.AGL4.SystemType)(-1));
            num = Accon.AGLink.AGL4.Symbolic_GetSystemType(node, ref systemType);
            nodesWriter.WriteLine("system-type: {0}", systemType);

            if ((int)systemScope == TagReferenceScope)
            {
                this.WriteTagSystemType(node);
            }

            if (hierarchyType == ArrayHierarchy)
            {
                num = Accon.AGLink.AGL4.Symbolic_Expand(node, 0);
                this.WriteArrayInfo(node);
            }

            this.GetPermissionType(num, node);
            nodesWriter.Write("\r\n");
        }

        private void ReadValueType(IntPtr node)
        {
            Accon.AGLink.AGL4.ValueType valueType;

            valueType = unchecked((Accon.AGLink.AGL4.ValueType)(-1));
            Accon.AGLink.AGL4.Symbolic_GetValueType(node, ref valueType);
        }

        private Accon.AGLink.AGL4.PermissionType GetPermissionType(int fail, IntPtr node)
        {
            Accon.AGLink.AGL4.PermissionType result = unchecked((Accon.AGLink.AGL4.PermissionType)(-1));
            fail = Accon.AGLink.AGL4.Symbolic_GetPermissionType(node, ref result);

            return result;
        }

        private void WriteStringSize(IntPtr node)
        {
            Int32 maxStringSize;

            maxStringSize = 0;

            Accon.AGLink.AGL4.Symbolic_GetMaxStringSize(node, ref maxStringSize);

            nodesWriter.WriteLine("string-size: {0}", maxStringSize);
        }

        /// <summary>
        /// Resolves the node's type node and writes that type's system type, which GetPLCTags reads
        /// for paths under ".Tags.".
        /// </summary>
        private void WriteTagSystemType(IntPtr node)
        {
            // Get Type of Tag
            IntPtr typeNode = IntPtr.Zero;
            Accon.AGLink.AGL4.Symbolic_GetType(node, ref typeNode);

            Accon.AGLink.AGL4.SystemType systemType = unchecked((Accon.AGLink.AGL4.SystemType)(-1));
            Accon.AGLink.AGL4.Symbolic_GetSystemType(typeNode, ref systemType);
            nodesWriter.WriteLine("tag-system-type: {0}", systemType);
        }

        /// <summary>
        /// Reads the node's name and returns it as escaped by the library, for use as a path
        /// segment.
        /// </summary>
        private string GetEscapedName(IntPtr node)
        {
            string name;

            string escapedName;

            Int32 num;

            name = "";

            Accon.AGLink.AGL4.Symbolic_GetName(node, ref name);

            escapedName = "";

            num = 0;

            Accon.AGLink.AGL4.Symbolic_EscapeString(name, ref escapedName, 513, ref num);

            return escapedName;
        }

        /// <summary>
        /// Writes the system type of the array's type node, then the element count that GetPLCTags
        /// uses as the number of element addresses it builds.
        /// </summary>
        private void WriteArrayInfo(IntPtr node)
        {
            //Get number of elements for an array
            Accon.AGLink.AGL4.SystemType arrayType;

            Int32 size;

            IntPtr typeNode;

            typeNode = IntPtr.Zero;

            Accon.AGLink.AGL4.Symbolic_GetType(node, ref typeNode);

            arrayType = unchecked((Accon.AGLink.AGL4.SystemType)(-1));
            Accon.AGLink.AGL4.Symbolic_GetSystemType(typeNode, ref arrayType);
            nodesWriter.WriteLine("array-type: {0}", arrayType);

            size = 0;

            Accon.AGLink.AGL4.Symbolic_GetArrayElementCount(node, ref size);
            nodesWriter.WriteLine("array-element-count: {0}", size);
        }

        /// <summary>
        /// Fills the scope that decides on the tag system type line and writes the hierarchy line
        /// that must directly follow the node path line.
        /// </summary>
        private void ReadScopeAndHierarchy(IntPtr node, ref Accon.AGLink.AGL4.SystemType systemScope, ref Accon.AGLink.AGL4.SystemTypeState systemTypeState, ref Accon.AGLink.AGL4.TypeState typeState, ref Accon.AGLink.AGL4.HierarchyType hierarchyType)
        {
            Accon.AGLink.AGL4.Symbolic_GetSystemScope(node, ref systemScope);
            Accon.AGLink.AGL4.Symbolic_GetHierarchyType(node, ref hierarchyType);
            nodesWriter.WriteLine("hierarchy-type: {0}", hierarchyType);
        }

        //--constructor

        public Runtime()
        {
            // Starts as stopped, so IsConnected checks the connect and disconnect flags until the
            // first connect attempt finishes.
            isStopped = true;

            disconnectLock = new object();
            secondaryLock = new object();
        }
    }
}
