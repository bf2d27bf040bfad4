/*
 * Loads the type SvOpcHDA.Runtime by reflection from SvOpcHDA.dll in the install folder and
 * forwards connection, browsing, raw and processed reads and insert/replace calls to that object.
 * The constructor runs LoadDLL, which creates the instance and caches one MethodInfo per
 * operation. Each public method first calls LoadDLL again if its instance or MethodInfo is
 * missing, then packs its arguments into an Object[] and invokes. Multi-value results are read as
 * an Object[] whose first element is an integer status and whose later elements fill the out
 * parameters. When the runtime is unavailable or a result has the wrong shape, callers get -1,
 * null, false or a localized error string instead of an exception. Call UnregisterDataChanged
 * before Dispose, because Dispose clears the event fields the unregister step needs.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;

using Kernel.Helpers;

using ConfigSuite.Internationalization;

namespace OPCHDAClientEditor
{
    /// <summary>
    /// Holds one runtime instance and its cached reflection handles. Any exception thrown inside an
    /// invoked runtime method is not caught here and reaches the caller wrapped in a
    /// TargetInvocationException.
    /// </summary>
    public class OpcHdaDllHelper : IDisposable
    {
        /// <summary>
        /// Loading is attempted here, but a failure is silent. Every public method retries the load
        /// on demand.
        /// </summary>
        public OpcHdaDllHelper()
        {
            LoadDLL();
        }

        /// <summary>
        /// The loaded runtime object that every cached MethodInfo is invoked on. It stays null when
        /// the file is missing or the load fails, and each operation then returns its default
        /// result.
        /// </summary>
        private Object dllInstance;
        /// <summary>
        /// Each MethodInfo below is looked up once by name on the runtime type and stays null if no
        /// public method of that name exists.
        /// </summary>
        private MethodInfo miConnect;
        private MethodInfo miDisconnect;
        private MethodInfo miIsConnected;
        private MethodInfo miGetItemHandles;
        private MethodInfo miReadRaw;
        private MethodInfo miReadRawAsync;
        private MethodInfo miReadProcessed;
        private MethodInfo miReadProcessedAsync;
        private MethodInfo miInsertReplace;
        private MethodInfo miInsertReplaceAsync;
        private MethodInfo miGetAggregatesIndex;
        private MethodInfo miDisposeBrowse;
        private MethodInfo miGetServers;
        private MethodInfo miBrowse;
        private MethodInfo miCheckItemTypeImplemented;
        /// <summary>
        /// Set only by RegisterDataChanged, not by LoadDLL.
        /// </summary>
        private EventInfo miDataChanged;
        /// <summary>
        /// Holds only the delegate from the latest RegisterDataChanged call, so that exact delegate
        /// can be removed later.
        /// </summary>
        private Delegate miDataChangedDelegate;

        /// <summary>
        /// Fills only the fields that are still null, so a repeat call after a partial success
        /// keeps what was already found. All exceptions are swallowed. If the runtime type has
        /// overloads of one of these names, GetMethod throws AmbiguousMatchException, and that
        /// handle and every handle looked up after it stay null.
        /// </summary>
        private void LoadDLL()
        {
            try
            {
                String dllPath = Path.Combine(Paths.InstallPath, "SvOpcHDA.dll");

                // Without the file nothing is loaded, and every operation falls through to its
                // failure value.
                if (File.Exists(dllPath))
                {
                    Assembly a = Assembly.LoadFile(dllPath);

                    if (a != null)
                    {
                        // Reuses an existing instance, so a retry does not swap out the object
                        // that may already hold an open connection.
                        dllInstance = dllInstance ?? a.CreateInstance("SvOpcHDA.Runtime");

                        if (dllInstance != null)
                        {
                            if (miConnect == null)
                            {
                                miConnect = dllInstance.GetType().GetMethod("Connect");
                            }
                            if (miDisconnect == null)
                            {
                                miDisconnect = dllInstance.GetType().GetMethod("Disconnect");
                            }
                            if (miIsConnected == null)
                            {
                                miIsConnected = dllInstance.GetType().GetMethod("IsConnected");
                            }
                            if (miGetItemHandles == null)
                            {
                                miGetItemHandles = dllInstance.GetType().GetMethod("GetItemHandles");
                            }
                            if (miReadRaw == null)
                            {
                                miReadRaw = dllInstance.GetType().GetMethod("ReadRaw");
                            }
                            if (miReadRawAsync == null)
                            {
                                miReadRawAsync = dllInstance.GetType().GetMethod("ReadRawAsync");
                            }
                            if (miReadProcessed == null)
                            {
                                miReadProcessed = dllInstance.GetType().GetMethod("ReadProcessed");
                            }
                            if (miReadProcessedAsync == null)
                            {
                                miReadProcessedAsync = dllInstance.GetType().GetMethod("ReadProcessedAsync");
                            }
                            if (miInsertReplace == null)
                            {
                                miInsertReplace = dllInstance.GetType().GetMethod("InsertReplace");
                            }
                            if (miInsertReplaceAsync == null)
                            {
                                miInsertReplaceAsync = dllInstance.GetType().GetMethod("InsertReplaceAsync");
                            }
                            if (miGetAggregatesIndex == null)
                            {
                                miGetAggregatesIndex = dllInstance.GetType().GetMethod("GetAggregatesIndex");
                            }
                            if (miDisposeBrowse == null)
                            {
                                miDisposeBrowse = dllInstance.GetType().GetMethod("DisposeBrowse");
                            }
                            if (miGetServers == null)
                            {
                                miGetServers = dllInstance.GetType().GetMethod("GetServers");
                            }
                            if (miBrowse == null)
                            {
                                miBrowse = dllInstance.GetType().GetMethod("Browse");
                            }
                            if (miCheckItemTypeImplemented == null)
                            {
                                miCheckItemTypeImplemented = dllInstance.GetType().GetMethod("CheckItemTypeImplemented");
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Binds methodInfo to firstArgument and attaches it to the runtime's DataChangedEvent. It
        /// does not call LoadDLL, so nothing is registered if the runtime is not loaded yet.
        /// CreateDelegate throws when the method's signature does not match the event's handler
        /// type. Calling this twice leaves the first handler attached, but only the second can be
        /// removed afterwards.
        /// </summary>
        public void RegisterDataChanged(MethodInfo methodInfo, Object firstArgument)
        {
            if (dllInstance != null)
            {
                miDataChanged = dllInstance.GetType().GetEvent("DataChangedEvent");
            }

            if (dllInstance != null && miDataChanged != null)
            {
                miDataChangedDelegate = Delegate.CreateDelegate(
                    miDataChanged.EventHandlerType,
                    firstArgument,
                    methodInfo
                );

                miDataChanged.AddEventHandler(dllInstance, miDataChangedDelegate);
            }
        }

        /// <summary>
        /// Detaches only the delegate stored by the latest registration. It does nothing after
        /// Dispose has cleared miDataChanged.
        /// </summary>
        public void UnregisterDataChanged()
        {
            if (dllInstance != null && miDataChanged != null)
            {
                if (miDataChangedDelegate != null)
                {
                    miDataChanged.RemoveEventHandler(
                        dllInstance,
                        miDataChangedDelegate
                    );
                }
            }
        }

        #region Connection

        /// <summary>
        /// Returns the runtime's result converted with ToString. The localized unspecified-error
        /// text is returned only when the runtime cannot be loaded or the call returns null.
        /// </summary>
        public String Connect(String remotePC, String serverName)
        {
            if (dllInstance == null || miConnect == null)
            {
                LoadDLL();
            }

            if (dllInstance != null && miConnect != null)
            {
                Object[] _params = { remotePC, serverName };

                Object r = miConnect.Invoke(dllInstance, _params);

                if (r != null)
                {
                    return r.ToString();
                }
            }

            return StringTable.OpcDa_Browser_Status_UnspecifiedError;
        }

        /// <summary>
        /// Interprets the boxed result by text. A Boolean true prints as "True", which upper-cases
        /// to "TRUE". Any other value, or null, gives false.
        /// </summary>
        public Boolean Disconnect()
        {
            if (dllInstance == null || miDisconnect == null)
            {
                LoadDLL();
            }

            if (dllInstance != null && miDisconnect != null)
            {
                Object r = miDisconnect.Invoke(dllInstance, null);

                if (r != null)
                {
                    return (r.ToString().ToUpper() == "TRUE");
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same text test as Disconnect, so it reports false both for a disconnected
        /// server and for a runtime that failed to load.
        /// </summary>
        public Boolean IsConnected()
        {
            if (dllInstance == null || miIsConnected == null)
            {
                LoadDLL();
            }

            if (dllInstance != null && miIsConnected != null)
            {
                Object r = miIsConnected.Invoke(dllInstance, null);

                if (r != null)
                {
                    return (r.ToString().ToUpper() == "TRUE");
                }
            }

            return false;
        }

        #endregion

        #region Read Raw Operations

        /// <summary>
        /// Expects the runtime to return an Object[] of exactly three elements: the status, the
        /// server handle array and the error array. For example, {0, new Int32[]{5,6}, new
        /// Int32[]{0,0}} returns 0 with server = {5,6} and errors = {0,0}.
        /// </summary>
        public Int32 GetItemHandles(String[] items, Int32[] clientHandles, out Int32[] server, out Int32[] errors)
        {
            if (dllInstance == null || miGetItemHandles == null)
            {
                LoadDLL();
            }

            if (dllInstance != null && miGetItemHandles != null)
            {
                Object[] _params = { items, clientHandles };

                Object r = miGetItemHandles.Invoke(dllInstance, _params);

                Object[] o = r as Object[];
                // Any other shape, including a non-array result, drops to the failure path below.
                if (o != null && o.Length == 3)
                {
                    r = o[0];
                    server = o[1] as Int32[];
                    errors = o[2] as Int32[];

                    Int32 i;
                    // If the status cannot be parsed as an integer, the out arrays already taken
                    // from o are overwritten with null at the end, and -1 is returned.
                    if (r != null && Int32.TryParse(r.ToString(), out i))
                    {
                        return i;
                    }
                }
            }

            server = null;
            errors = null;

            return -1;
        }

        /// <summary>
        /// Synchronous raw read. A null startTime or endTime is passed to the runtime as a null
        /// argument, and the invoke binds the five arguments by position to ReadRaw.
        /// </summary>
        public Int32 ReadRaw
        (
            DateTime? startTime,
            DateTime? endTime,
            Int32 numValues,
            Boolean bounds,
            Int32[] serverHandles,
            out Object[] itemValues,
            out Int32[] errors
        )
        {
            if (dllInstance == null || miReadRaw == null)
            {
                LoadDLL();
            }

            if (dllInstance != null && miReadRaw != null)
            {
                Object[] _params = { startTime, endTime, numValues, bounds, serverHandles };

                Object r = miReadRaw.Invoke(dllInstance, _params);

                // Follows the same three-element contract as GetItemHandles, with element 1
                // holding the item values as Object[].
                Object[] o = r as Object[];
                if (o != null && o.Length == 3)
                {
                    r = o[0];
                    itemValues = o[1] as Object[];
                    errors = o[2] as Int32[];

                    Int32 i;
                    if (r != null && Int32.TryParse(r.ToString(), out i))
                    {
                        return i;
                    }
                }
            }

            itemValues = null;
            errors = null;

            return -1;
        }

        /// <summary>
        /// Asynchronous overload, told apart from the synchronous one by the leading transactionID.
        /// It calls ReadRawAsync and returns a cancel ID instead of item values.
        /// </summary>
        public Int32 ReadRaw
        (
            Int32 transactionID,
            DateTime? startTime,
            DateTime? endTime,
            Int32 numValues,
            Boolean bounds,
            Int32[] server,
            out Int32 CancelID,
            out Int32[] err
        )
        {
            if (dllInstance == null || miReadRawAsync == null)
            {
                LoadDLL();
            }

            if (dllInstance != null && miReadRawAsync != null)
            {
                Object[] _params = { transactionID, startTime, endTime, numValues, bounds, server };

                Object r = miReadRawAsync.Invoke(dllInstance, _params);

                Object[] o = r as Object[];
                if (o != null && o.Length == 3)
                {
                    r = o[0];

                    // Element 1 is parsed as the cancel ID. A null or non-integer value yields -1.
                    // For example, a boxed 17 gives CancelID = 17.
                    if (o[1] == null || !Int32.TryParse(o[1].ToString(), out CancelID))
                    {
                        CancelID = -1;
                    }

                    err = o[2] as Int32[];

                    Int32 i;
                    if (r != null && Int32.TryParse(r.ToString(), out i))
                    {
                        return i;
                    }
                }
            }

            // Reached whenever no parsable status was returned, and it resets CancelID even if
            // element 1 had been parsed.
            CancelID = -1;
            err = null;

            return -1;
        }

        #endregion

        #region Read Processed Operations

        /// <summary>
        /// Synchronous processed read with one aggregate per server handle, passed positionally
        /// with the resample interval as a TimeSpan.
        /// </summary>
        public Int32 ReadProcessed
        (
             DateTime? startTime,
             DateTime? endTime,
             TimeSpan resampleInterval,
             Int32[] server,
             Int32[] aggregates,
             out Object[] itemValues,
             out Int32[] errors
        )
        {
            if (dllInstance == null || miReadProcessed == null)
            {
                LoadDLL();
            }

            if (dllInstance != null && miReadProcessed != null)
            {
                Object[] _params = { startTime, endTime, resampleInterval, server, aggregates };

                Object r = miReadProcessed.Invoke(dllInstance, _params);

                Object[] o = r as Object[];
                if (o != null && o.Length == 3)
                {
                    r = o[0];
                    itemValues = o[1] as Object[];
                    errors = o[2] as Int32[];

                    Int32 i;
                    if (r != null && Int32.TryParse(r.ToString(), out i))
                    {
                        return i;
                    }
                }
            }

            itemValues = null;
            errors = null;

            return -1;
        }

        /// <summary>
        /// Asynchronous processed read. It unpacks the result like the asynchronous ReadRaw, into
        /// status, cancel ID and errors.
        /// </summary>
        public Int32 ReadProcessed
        (
            Int32 transactionID,
            DateTime? startTime,
            DateTime? endTime,
            TimeSpan resampleInterval,
            Int32[] server,
            Int32[] aggregates,
            out Int32 cancelID,
            out Int32[] errors
         )
        {
            if (dllInstance == null || miReadProcessedAsync == null)
            {
                LoadDLL();
            }

            if (dllInstance != null && miReadProcessedAsync != null)
            {
                Object[] _params = { transactionID, startTime, endTime, resampleInterval, server, aggregates };

                Object r = miReadProcessedAsync.Invoke(dllInstance, _params);

                Object[] o = r as Object[];
                if (o != null && o.Length == 3)
                {
                    r = o[0];

                    // Unlike the synchronous form, it yields a cancel ID and no values, and the ID
                    // is -1 if the runtime returns none or a non-integer.
                    if (o[1] == null || !Int32.TryParse(o[1].ToString(), out cancelID))
                    {
                        cancelID = -1;
                    }

                    errors = o[2] as Int32[];

                    Int32 i;
                    if (r != null && Int32.TryParse(r.ToString(), out i))
                    {
                        return i;
                    }
                }
            }

            cancelID = -1;
            errors = null;

            return -1;
        }

        #endregion

        #region Insert Replace Operations

        /// <summary>
        /// Synchronous insert/replace. Its result contract differs from the reads: exactly two
        /// elements, the status and the error array.
        /// </summary>
        public Int32 InsertReplace(Int32[] server, DateTime[] timeStamps, Object[] dataValues, Int32[] qualities, out Int32[] errors)
        {
            if (dllInstance == null || miInsertReplace == null)
            {
                LoadDLL();
            }

            if (dllInstance != null && miInsertReplace != null)
            {
                Object[] _params = { server, timeStamps, dataValues, qualities };

                Object r = miInsertReplace.Invoke(dllInstance, _params);

                Object[] o = r as Object[];
                // A three-element result here counts as a failure and returns -1.
                if (o != null && o.Length == 2)
                {
                    r = o[0];
                    errors = o[1] as Int32[];

                    Int32 i;
                    if (r != null && Int32.TryParse(r.ToString(), out i))
                    {
                        return i;
                    }
                }
            }

            errors = null;

            return -1;
        }

        /// <summary>
        /// Asynchronous insert/replace. It expects three elements, status, cancel ID and errors,
        /// like the asynchronous reads.
        /// </summary>
        public Int32 InsertReplace
        (
            Int32 transactionID,
            Int32[] server,
            DateTime[] timeStamps,
            Object[] dataValues,
            Int32[] qualities,
            out Int32 cancelID,
            out Int32[] errors)
        {
            if (dllInstance == null || miInsertReplaceAsync == null)
            {
                LoadDLL();
            }

            if (dllInstance != null && miInsertReplaceAsync != null)
            {
                Object[] _params = { transactionID, server, timeStamps, dataValues, qualities };

                Object r = miInsertReplaceAsync.Invoke(dllInstance, _params);

                Object[] o = r as Object[];
                if (o != null && o.Length == 3)
                {
                    r = o[0];

                    // Missing or non-integer cancel IDs become -1, the same as the other
                    // asynchronous calls.
                    if (o[1] == null || !Int32.TryParse(o[1].ToString(), out cancelID))
                    {
                        cancelID = -1;
                    }

                    errors = o[2] as Int32[];

                    Int32 i;
                    if (r != null && Int32.TryParse(r.ToString(), out i))
                    {
                        return i;
                    }
                }
            }

            cancelID = -1;
            errors = null;

            return -1;
        }

        #endregion

        #region Browse Functions

        /// <summary>
        /// Returns the runtime's index for an aggregate name. An unloadable runtime or a
        /// non-integer result also gives -1, so a real -1 from the runtime looks the same as a
        /// failure.
        /// </summary>
        public Int32 GetAggregatesIndex(String name)
        {
            if (dllInstance == null || miGetAggregatesIndex == null)
            {
                LoadDLL();
            }

            if (dllInstance != null && miGetAggregatesIndex != null)
            {
                Object[] p = { name };

                Object r = miGetAggregatesIndex.Invoke(dllInstance, p);

                Int32 i;
                if (r != null && Int32.TryParse(r.ToString(), out i))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Any value returned by the runtime is discarded. If the runtime cannot be loaded, nothing
        /// happens.
        /// </summary>
        public void DisposeBrowse()
        {
            if (dllInstance == null || miDisposeBrowse == null)
            {
                LoadDLL();
            }

            if (dllInstance != null && miDisposeBrowse != null)
            {
                miDisposeBrowse.Invoke(dllInstance, null);
            }
        }

        /// <summary>
        /// Returns null both when the runtime is unavailable and when the result is not a String[].
        /// </summary>
        public String[] GetServers(String hostName)
        {
            if (dllInstance == null || miGetServers == null)
            {
                LoadDLL();
            }

            if (dllInstance != null && miGetServers != null)
            {
                Object[] p = { hostName };

                return miGetServers.Invoke(dllInstance, p) as String[];
            }

            return null;
        }

        /// <summary>
        /// Passes the caller's TreeView to the runtime. It returns whatever TreeView the runtime
        /// gives back, or null if the result has another type or the runtime is unavailable.
        /// </summary>
        public System.Windows.Forms.TreeView Browse(System.Windows.Forms.TreeView tv)
        {
            if (dllInstance == null || miBrowse == null)
            {
                LoadDLL();
            }

            if (dllInstance != null && miBrowse != null)
            {
                Object[] p = { tv };

                return miBrowse.Invoke(dllInstance, p) as System.Windows.Forms.TreeView;
            }

            return null;
        }

        #endregion

        #region Utility Functions

        /// <summary>
        /// Uses the same "TRUE" text test as IsConnected. An unavailable runtime therefore reports
        /// every value type as not implemented.
        /// </summary>
        public bool CheckItemTypeImplemented(object itemValue)
        {
            if (dllInstance == null || miCheckItemTypeImplemented == null)
            {
                LoadDLL();
            }

            if (dllInstance != null && miCheckItemTypeImplemented != null)
            {
                Object[] p = { itemValue };

                Object r = miCheckItemTypeImplemented.Invoke(dllInstance, p);

                if (r != null)
                {
                    return (r.ToString().ToUpper() == "TRUE");
                }
            }

            return false;
        }

        /// <summary>
        /// Only drops references. It neither disconnects nor detaches the event handler. Because
        /// dllInstance becomes null, the next call to any operation runs LoadDLL again and creates
        /// a fresh runtime instance, so the helper stays usable after Dispose.
        /// </summary>
        public void Dispose()
        {
            dllInstance = null;
            miBrowse = null;
            miCheckItemTypeImplemented = null;
            miConnect = null;
            miDataChanged = null;
            miDataChangedDelegate = null;
            miDisconnect = null;
            miDisposeBrowse = null;
            miGetAggregatesIndex = null;
            miGetItemHandles = null;
            miGetServers = null;
            miInsertReplace = null;
            miInsertReplaceAsync = null;
            miIsConnected = null;
            miReadProcessed = null;
            miReadProcessedAsync = null;
            miReadRaw = null;
            miReadRawAsync = null;
        }

        #endregion
    }
}
