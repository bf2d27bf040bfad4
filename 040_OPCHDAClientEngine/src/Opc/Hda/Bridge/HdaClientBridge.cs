/*
 * Wraps one OpcHdaDllHelper connection to a single OPC HDA server on a given host and forwards
 * item-handle lookup, raw and processed reads, and insert-replace calls to it. Each forwarded call
 * first checks that the helper exists and is connected, and otherwise returns -1 with null
 * outputs. ConnectAndRegister connects under a lock on the helper, registers a data-change method
 * with its sender, and on its first call starts a timer. The timer then checks the connection
 * every 15 seconds and reconnects with that same method and sender. ReleaseResources disposes the
 * timer and the helper.
 */
using System;
using System.Threading;
using OPCHDAClientEditor;
using ConfigSuite.Internationalization;
using Kernel;
using Kernel.Helpers;
using ConfigSuite.ProjectSettings;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using RuntimeSource = Kernel.Messages.RuntimeSource;

namespace Opc.Hda.Bridge
{
    internal class HdaClientBridge
    {
        /// <summary>
        /// Created by the first ConnectAndRegister and never replaced, so its state array keeps the
        /// first method and sender; later calls with other values do not change what the timer
        /// reconnects with.
        /// </summary>
        private Timer myTimer;
        private String _serverName;
        private String _host;
        /// <summary>
        /// The only helper instance, also used as the lock object in ConnectAndRegister; null after
        /// ReleaseResources.
        /// </summary>
        private OpcHdaDllHelper myOpcHdaClient;

        public HdaClientBridge(String serverName, String host)
        {
            _serverName = serverName;
            _host = host;
            myOpcHdaClient = new OpcHdaDllHelper();
        }

        /// <summary>
        /// Registers method and sender for data-change notifications only when Connect returns a
        /// null or empty error string. On a non-empty error it logs a localized message instead.
        /// Any exception is logged and not rethrown.
        /// </summary>
        public void ConnectAndRegister(System.Reflection.MethodInfo method, Object sender)
        {
            try
            {
                OpcHdaDllHelper OpcHdaClient = myOpcHdaClient;
                bool lockTaken = false;
                try
                {
                    // The ref lockTaken form lets the finally block release the monitor only if it
                    // was really acquired. The lock serializes connects made by callers and by the
                    // timer thread.
                    System.Threading.Monitor.Enter(OpcHdaClient, ref lockTaken);
                    if (myTimer == null)
                    {
                        object[] pars = new Object[2] { method, sender };
                        // Due time 1000 ms and period 15000 ms: the first check runs one second
                        // after creation, then every 15 seconds.
                        myTimer = new System.Threading.Timer(new TimerCallback(TimerCallback), pars, 1000, 15000);
                    }
                    // Connect reports failure as a returned message rather than by throwing.
                    string errMsg = OpcHdaClient.Connect(_host, _serverName);
                    if (string.IsNullOrEmpty(errMsg))
                        OpcHdaClient.RegisterDataChanged(method, sender);
                    else
                    {
                        string logMsg = string.Format(StringTable.OPCHDAEditor_BrowseItemError, errMsg);
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Engine, logMsg);
                    }
                }
                finally
                {
                    if (lockTaken) System.Threading.Monitor.Exit(OpcHdaClient);
                }
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Engine, e);
                return;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. An exception from HasActiveConnection counts as a lost
        /// connection. Disconnect errors are swallowed so that a reconnect is still attempted.
        /// </summary>
        private void TimerCallback(Object state)
        {
            bool CheckStatus = false;

            try
            {
                CheckStatus = !HasActiveConnection();
            }
            catch (Exception)
            {
                CheckStatus = true;
            }

            if (!CheckStatus)
                return;

            try
            {
                UnregisterAndDisconnect();
            }
            catch (Exception)
            {
            }

            try
            {
                // The state is the two-element array built in ConnectAndRegister; the `as` cast
                // gives null if the first element is not a MethodInfo.
                object[] pars = state as object[];
                if (pars != null && pars.Length > 1)
                    ConnectAndRegister(pars[0] as System.Reflection.MethodInfo, pars[1]);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Calls GetItemHandles only while connected; otherwise returns -1 and sets both handle
        /// arrays to null.
        /// </summary>
        public int GetItemHandles2(string[] itemIds, int[] tags, out int[] pFirst, out int[] pSecond)
        {
            OpcHdaDllHelper OpcHdaClient = null;
            OpcHdaClient = myOpcHdaClient;
            if (OpcHdaClient != null && OpcHdaClient.IsConnected())
            {
                pFirst = null;
                pSecond = null;
                return OpcHdaClient.GetItemHandles(itemIds, tags, out pFirst, out pSecond);
            }
            else
            {
                pFirst = null;
                pSecond = null;
                return -1;
            }
        }

        /// <summary>
        /// A return of -1 with null readedData and errors means there was no connected helper.
        /// </summary>
        public int ReadRawValues(DateTime? start, DateTime? end, int numValues, bool bounds,
            int[] items, out object[] readedData, out int[] errors)
        {
            OpcHdaDllHelper OpcHdaClient = null;
            OpcHdaClient = myOpcHdaClient;
            if (OpcHdaClient != null && OpcHdaClient.IsConnected())
                return OpcHdaClient.ReadRaw(start, end, numValues, bounds, items, out readedData, out errors);
            else
            {
                readedData = null;
                errors = null;
                return -1;
            }
        }

        /// <summary>
        /// When not connected, pCount is -1 and ppErrors is null alongside the -1 return.
        /// </summary>
        public int ReadRawByHandles(int itemHandle, DateTime? start, DateTime? end,
            int numValues, bool bounds, int[] pClntHandle, out int pCount, out int[] ppErrors)
        {
            OpcHdaDllHelper OpcHdaClient = null;
            OpcHdaClient = myOpcHdaClient;
            if (OpcHdaClient != null && OpcHdaClient.IsConnected())
                return OpcHdaClient.ReadRaw(itemHandle, start, end, numValues, bounds, pClntHandle,
                    out pCount, out ppErrors);
            else
            {
                pCount = -1;
                ppErrors = null;
                return -1;
            }
        }

        /// <summary>
        /// Same guard as ReadRawValues; the interval and aggregate types pass through unchanged.
        /// </summary>
        public int ReadProcessedValues(DateTime? start, DateTime? end, TimeSpan interval,
            int[] items, int[] aggregateTypes, out object[] readedData, out int[] errors)
        {
            OpcHdaDllHelper OpcHdaClient = null;
            OpcHdaClient = myOpcHdaClient;
            if (OpcHdaClient != null && OpcHdaClient.IsConnected())
                return OpcHdaClient.ReadProcessed(start, end, interval,
                    items, aggregateTypes, out readedData, out errors);
            else
            {
                readedData = null;
                errors = null;
                return -1;
            }
        }

        /// <summary>
        /// Returns -1, pCount -1 and null ppErrors when there is no connection.
        /// </summary>
        public int ReadProcessedByHandles(int itemHandle, DateTime? start, DateTime? end, TimeSpan interval,
            int[] pClntHandle, int[] aggregateTypes, out int pCount, out int[] ppErrors)
        {
            OpcHdaDllHelper OpcHdaClient = null;
            OpcHdaClient = myOpcHdaClient;
            if (OpcHdaClient != null && OpcHdaClient.IsConnected())
                return OpcHdaClient.ReadProcessed(itemHandle, start, end, interval,
                    pClntHandle, aggregateTypes, out pCount, out ppErrors);
            else
            {
                pCount = -1;
                ppErrors = null;
                return -1;
            }
        }

        /// <summary>
        /// Writes only while connected; otherwise errors is null and the result is -1.
        /// </summary>
        public int InsertReplaceValues(int[] pClntHandle, DateTime[] timeStamps, object[] values, int[] statuses, out int[] errors)
        {
            OpcHdaDllHelper OpcHdaClient = null;
            OpcHdaClient = myOpcHdaClient;
            if (OpcHdaClient != null && OpcHdaClient.IsConnected())
            {
                errors = null;
                return OpcHdaClient.InsertReplace(pClntHandle, timeStamps, values, statuses, out errors);
            }
            else
            {
                errors = null;
                return -1;
            }
        }

        /// <summary>
        /// The not-connected result is -1, with pCount also -1.
        /// </summary>
        public int InsertReplaceByHandles(int itemHandle, int[] pClntHandle, DateTime[] timeStamps, object[] values, int[] statuses,
            out int pCount, out int[] ppErrors)
        {
            OpcHdaDllHelper OpcHdaClient = null;
            OpcHdaClient = myOpcHdaClient;
            if (OpcHdaClient != null && OpcHdaClient.IsConnected())
            {
                pCount = -1;
                ppErrors = null;
                return OpcHdaClient.InsertReplace(itemHandle, pClntHandle, timeStamps, values, statuses, out pCount, out ppErrors);
            }
            else
            {
                pCount = -1;
                ppErrors = null;
                return -1;
            }
        }

        /// <summary>
        /// Needs only a helper, not a connection, so it works before connecting; returns -1 after
        /// ReleaseResources.
        /// </summary>
        public int GetAggregateIndex(string aggregate)
        {
            OpcHdaDllHelper OpcHdaClient = null;
            OpcHdaClient = myOpcHdaClient;
            if (OpcHdaClient != null)
                return OpcHdaClient.GetAggregatesIndex(aggregate);
            else
                return -1;
        }

        /// <summary>
        /// Does nothing when not connected. It does not stop the timer, so a later tick sees no
        /// connection and reconnects.
        /// </summary>
        public void UnregisterAndDisconnect()
        {
            OpcHdaDllHelper OpcHdaClient = null;
            OpcHdaClient = myOpcHdaClient;
            if (OpcHdaClient != null && OpcHdaClient.IsConnected())
            {
                // Disconnect runs before UnregisterDataChanged.
                OpcHdaClient.Disconnect();
                OpcHdaClient.UnregisterDataChanged();
            }
        }

        /// <summary>
        /// Connects only when not already connected; while connected, the given method and sender
        /// are not registered.
        /// </summary>
        public void SubscribeDataChange(System.Reflection.MethodInfo method, Object sender)
        {
            OpcHdaDllHelper OpcHdaClient = null;
            OpcHdaClient = myOpcHdaClient;
            if (!OpcHdaClient.IsConnected())
                ConnectAndRegister(method, sender);
        }

        /// <summary>
        /// Returns false once ReleaseResources has cleared the helper.
        /// </summary>
        public bool HasActiveConnection()
        {
            OpcHdaDllHelper OpcHdaClient = null;
            OpcHdaClient = myOpcHdaClient;
            if (OpcHdaClient != null)
                return OpcHdaClient.IsConnected();
            else
                return false;
        }

        /// <summary>
        /// Disposes the timer first so no further periodic reconnects are scheduled, then disposes
        /// the helper. Setting the fields to null sends the guarded methods down their -1 or false
        /// paths.
        /// </summary>
        public void ReleaseResources()
        {
            if (myTimer != null)
                myTimer.Dispose();
            myTimer = null;
            _serverName = null;
            _host = null;

            OpcHdaDllHelper OpcHdaClient = null;
            OpcHdaClient = myOpcHdaClient;
            if (OpcHdaClient != null) OpcHdaClient.Dispose();
            myOpcHdaClient = null;
        }
    }
}
