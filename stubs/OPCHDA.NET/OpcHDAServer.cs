// Stand-in for the OPC HDA client library's OpcHDAServer (see OPCHDA.NET.csproj): a connection to one
// history server of this machine. The servers are the histories handed to Register under a ProgID
// (item ID to its values by time); any other name, or a server on another host, can't be reached and
// Connect returns the error of an unregistered class. Reads give the stored values or aggregates over
// them; inserts store values. The asynchronous calls complete on another thread through CallbackHandler.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OPC;
using OPCHDA;

namespace OPCHDA.NET
{
    public class OpcHDAServer
    {
        private class History
        {
            public IDictionary<string, SortedList<DateTime, object>> Items;
            public readonly ConcurrentDictionary<string, ConcurrentDictionary<DateTime, int>> Qualities =
                new ConcurrentDictionary<string, ConcurrentDictionary<DateTime, int>>();
        }

        private class Handle
        {
            public string ItemID;
            public int Client;
        }

        private static readonly ConcurrentDictionary<string, History> servers =
            new ConcurrentDictionary<string, History>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The aggregates this server computes.</summary>
        private static readonly OPCHDA_AGGREGATE[] aggregates =
        {
            OPCHDA_AGGREGATE.OPCHDA_INTERPOLATIVE, OPCHDA_AGGREGATE.OPCHDA_AVERAGE, OPCHDA_AGGREGATE.OPCHDA_COUNT,
            OPCHDA_AGGREGATE.OPCHDA_MINIMUM, OPCHDA_AGGREGATE.OPCHDA_MAXIMUM, OPCHDA_AGGREGATE.OPCHDA_START,
            OPCHDA_AGGREGATE.OPCHDA_END, OPCHDA_AGGREGATE.OPCHDA_DELTA, OPCHDA_AGGREGATE.OPCHDA_RANGE
        };

        private readonly Dictionary<int, Handle> handles = new Dictionary<int, Handle>();
        private int nextHandle = 1;
        private int nextCancelID = 1;
        private string serverName;

        /// <summary>
        /// Makes a history (item ID to its values by time) reachable as the server progId of this
        /// machine. Reads take its values, inserts go into it.
        /// </summary>
        public static void Register(string progId, IDictionary<string, SortedList<DateTime, object>> items)
        {
            servers[progId] = new History { Items = items };
        }

        public static void Unregister(string progId)
        {
            servers.TryRemove(progId, out _);
        }

        internal static string[] ProgIds => servers.Keys.ToArray();

        /// <summary>
        /// True for a host name that is this machine.
        /// </summary>
        internal static bool IsLocalHost(string host)
        {
            return string.IsNullOrEmpty(host) || host == "." || host == "127.0.0.1"
                || string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
                || string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
        }

        public HDACallbackHandler CallbackHandler { get; } = new HDACallbackHandler();

        /// <summary>
        /// The history of the server connected to while it is still there, else null.
        /// </summary>
        private History Server
        {
            get
            {
                if (serverName == null)
                    return null;
                servers.TryGetValue(serverName, out History history);
                return history;
            }
        }

        public int Connect(string remotePC, string serverName)
        {
            if (!IsLocalHost(remotePC))
                return HRESULTS.RPC_S_SERVER_UNAVAILABLE;
            if (serverName == null || !servers.ContainsKey(serverName))
                return HRESULTS.REGDB_E_CLASSNOTREG;
            this.serverName = serverName;
            lock (handles)
                handles.Clear();
            return HRESULTS.S_OK;
        }

        public void Disconnect()
        {
            serverName = null;
            lock (handles)
                handles.Clear();
        }

        public bool isConnected()
        {
            return Server != null;
        }

        /// <summary>
        /// The texts here are fixed English wording, where an OPC HDA server supplies them in its
        /// set locale.
        /// </summary>
        public string GetErrorString(int hr)
        {
            switch (hr)
            {
                case HRESULTS.S_OK:
                    return "The operation completed successfully.";
                case HRESULTS.S_FALSE:
                    return "The operation succeeded for some items only.";
                case HRESULTS.E_FAIL:
                    return "Unspecified error";
                case HRESULTS.REGDB_E_CLASSNOTREG:
                    return "Class not registered";
                case HRESULTS.RPC_S_SERVER_UNAVAILABLE:
                    return "The RPC server is unavailable.";
                case HRESULTS.CONNECT_E_NOCONNECTION:
                    return "The server is not connected.";
                case HRESULTS.OPC_E_INVALIDHANDLE:
                    return "The value of the handle is invalid.";
                case HRESULTS.OPC_E_UNKNOWNITEMID:
                    return "The item ID is not defined in the server address space.";
                case HRESULTS.OPC_E_INVALIDAGGREGATE:
                    return "The aggregate requested is not valid.";
                default:
                    return string.Format("Error 0x{0:X8}", hr);
            }
        }

        /// <summary>
        /// Gives each item ID the server knows a server handle, tied to the client handle at its
        /// position; the others get OPC_E_UNKNOWNITEMID (handle 0) and the call returns S_FALSE.
        /// </summary>
        public int GetItemHandles(string[] itemIDs, int[] clientHandles, ref int[] serverHandles, ref int[] errors)
        {
            History history = Server;
            if (history == null)
                return HRESULTS.CONNECT_E_NOCONNECTION;
            serverHandles = new int[itemIDs.Length];
            errors = new int[itemIDs.Length];
            lock (handles)
            {
                for (int i = 0; i < itemIDs.Length; i++)
                {
                    if (itemIDs[i] == null || !history.Items.ContainsKey(itemIDs[i]))
                    {
                        errors[i] = HRESULTS.OPC_E_UNKNOWNITEMID;
                        continue;
                    }
                    serverHandles[i] = nextHandle++;
                    handles.Add(serverHandles[i], new Handle { ItemID = itemIDs[i], Client = clientHandles[i] });
                }
            }
            return errors.Any(HRESULTS.Failed) ? HRESULTS.S_FALSE : HRESULTS.S_OK;
        }

        /// <summary>
        /// The stored values of each item from start to end (in reverse order when start is the later),
        /// at most numValues of them (0: all); with bounds, also the last value before the range and
        /// the first after it. A null bound leaves that end open.
        /// </summary>
        public int ReadRaw(OPCHDAtime start, OPCHDAtime end, int numValues, bool bounds, int[] serverHandles, ref OPCHDAitem[] values, ref int[] errors)
        {
            return Read(serverHandles, ref values, ref errors, (history, item, handle, i) => Raw(history, item, handle, start, end, numValues, bounds));
        }

        /// <summary>
        /// The read is done before this call returns, and only OnReadComplete is deferred to a pool
        /// thread, which may run before this method has returned. An OPC HDA server reads after the
        /// call returns, and the cancel ID lets Cancel stop it; here nothing uses the cancel ID.
        /// </summary>
        public int ReadRaw(int transactionID, OPCHDAtime start, OPCHDAtime end, int numValues, bool bounds, int[] serverHandles, ref int cancelID, ref int[] errors)
        {
            OPCHDAitem[] values = null;
            return Complete(transactionID, ref cancelID, ref errors,
                (ref int[] errs) => ReadRaw(start, end, numValues, bounds, serverHandles, ref values, ref errs), () => values);
        }

        /// <summary>
        /// One value of each item's aggregate (aggregates, by position) for each interval of
        /// resampleInterval from start to end (one interval if it is zero), stamped with the interval's
        /// start. An interval without values gives a null value of quality OPCHDA_NODATA.
        /// </summary>
        public int ReadProcessed(OPCHDAtime start, OPCHDAtime end, TimeSpan resampleInterval, int[] serverHandles, int[] aggregateIDs, ref OPCHDAitem[] values, ref int[] errors)
        {
            return Read(serverHandles, ref values, ref errors,
                (history, item, handle, i) => Processed(history, item, handle, start, end, resampleInterval, aggregateIDs[i]));
        }

        public int ReadProcessed(int transactionID, OPCHDAtime start, OPCHDAtime end, TimeSpan resampleInterval, int[] serverHandles, int[] aggregateIDs, ref int cancelID, ref int[] errors)
        {
            OPCHDAitem[] values = null;
            return Complete(transactionID, ref cancelID, ref errors,
                (ref int[] errs) => ReadProcessed(start, end, resampleInterval, serverHandles, aggregateIDs, ref values, ref errs), () => values);
        }

        /// <summary>
        /// Stores each value at its timestamp with its quality, replacing one already there.
        /// </summary>
        public int InsertReplace(int[] serverHandles, DateTime[] timeStamps, object[] dataValues, int[] qualities, ref int[] errors)
        {
            History history = Server;
            if (history == null)
                return HRESULTS.CONNECT_E_NOCONNECTION;
            errors = new int[serverHandles.Length];
            for (int i = 0; i < serverHandles.Length; i++)
            {
                Handle handle = Find(serverHandles[i]);
                if (handle == null || !history.Items.TryGetValue(handle.ItemID, out SortedList<DateTime, object> item))
                {
                    errors[i] = HRESULTS.OPC_E_INVALIDHANDLE;
                    continue;
                }
                lock (item)
                    item[timeStamps[i]] = dataValues[i];
                history.Qualities.GetOrAdd(handle.ItemID, _ => new ConcurrentDictionary<DateTime, int>())[timeStamps[i]] = qualities[i];
            }
            return errors.Any(HRESULTS.Failed) ? HRESULTS.S_FALSE : HRESULTS.S_OK;
        }

        /// <summary>
        /// As with the asynchronous reads, the values are stored before this returns, and only
        /// OnUpdateComplete is deferred to a pool thread.
        /// </summary>
        public int InsertReplace(int transactionID, int[] serverHandles, DateTime[] timeStamps, object[] dataValues, int[] qualities, ref int cancelID, ref int[] errors)
        {
            cancelID = Interlocked.Increment(ref nextCancelID);
            int hr = InsertReplace(serverHandles, timeStamps, dataValues, qualities, ref errors);
            if (HRESULTS.Failed(hr))
                return hr;
            int[] clients = serverHandles.Select(h => Find(h)?.Client ?? 0).ToArray();
            int[] results = errors;
            Task.Run(() => CallbackHandler.OnUpdateComplete(this,
                new UpdateCompleteEventArgs { TransactionID = transactionID, Result = hr, ClientHandles = clients, Errors = results }));
            return hr;
        }

        /// <summary>
        /// The IDs, names and descriptions of the aggregates the server computes.
        /// </summary>
        public int GetAggregates(ref int[] aggregateIDs, ref string[] names, ref string[] descriptions)
        {
            if (Server == null)
                return HRESULTS.CONNECT_E_NOCONNECTION;
            aggregateIDs = aggregates.Select(a => (int)a).ToArray();
            names = aggregates.Select(a => a.ToString().Substring("OPCHDA_".Length)).ToArray();
            descriptions = aggregates.Select(a => "The " + a.ToString().Substring("OPCHDA_".Length).ToLowerInvariant() + " of the interval's values").ToArray();
            return HRESULTS.S_OK;
        }

        /// <summary>
        /// A browser over the server's item IDs; the server keeps no item attributes.
        /// </summary>
        public int CreateBrowse(object[] filters, ref OPCHDABrowser browser, ref int[] attributeIDs)
        {
            // filters is ignored and every item ID of the history goes into the browser, whereas
            // OPC HDA narrows the browse by those attribute filters.
            History history = Server;
            if (history == null)
                return HRESULTS.CONNECT_E_NOCONNECTION;
            browser = new OPCHDABrowser(history.Items.Keys.ToArray());
            attributeIDs = new int[0];
            return HRESULTS.S_OK;
        }

        private delegate int Call(ref int[] errors);

        private Handle Find(int serverHandle)
        {
            lock (handles)
            {
                handles.TryGetValue(serverHandle, out Handle handle);
                return handle;
            }
        }

        private int Read(int[] serverHandles, ref OPCHDAitem[] values, ref int[] errors, Func<History, SortedList<DateTime, object>, Handle, int, OPCHDAitem> read)
        {
            History history = Server;
            if (history == null)
                return HRESULTS.CONNECT_E_NOCONNECTION;
            values = new OPCHDAitem[serverHandles.Length];
            errors = new int[serverHandles.Length];
            for (int i = 0; i < serverHandles.Length; i++)
            {
                Handle handle = Find(serverHandles[i]);
                if (handle == null || !history.Items.TryGetValue(handle.ItemID, out SortedList<DateTime, object> item))
                {
                    errors[i] = HRESULTS.OPC_E_INVALIDHANDLE;
                    values[i] = new OPCHDAitem { DataValues = new object[0], Qualities = new int[0], TimeStamps = new DateTime[0] };
                    continue;
                }
                lock (item)
                    values[i] = read(history, item, handle, i);
                if (values[i] == null)
                {
                    errors[i] = HRESULTS.OPC_E_INVALIDAGGREGATE;
                    values[i] = new OPCHDAitem { Client = handle.Client, DataValues = new object[0], Qualities = new int[0], TimeStamps = new DateTime[0] };
                }
            }
            return errors.Any(HRESULTS.Failed) ? HRESULTS.S_FALSE : HRESULTS.S_OK;
        }

        /// <summary>
        /// Runs the read as the synchronous call does, then hands the items read without an error to
        /// ReadComplete on another thread.
        /// </summary>
        private int Complete(int transactionID, ref int cancelID, ref int[] errors, Call call, Func<OPCHDAitem[]> values)
        {
            cancelID = Interlocked.Increment(ref nextCancelID);
            int hr = call(ref errors);
            if (HRESULTS.Failed(hr))
                return hr;
            int[] results = errors;
            OPCHDAitem[] read = values().Where((item, i) => results[i] == HRESULTS.S_OK).ToArray();
            if (read.Length > 0)
                Task.Run(() => CallbackHandler.OnReadComplete(this, new ReadCompleteEventArgs { TransactionID = transactionID, Result = hr, Values = read }));
            return hr;
        }

        private static int Quality(History history, string itemID, DateTime time)
        {
            if (history.Qualities.TryGetValue(itemID, out ConcurrentDictionary<DateTime, int> qualities) && qualities.TryGetValue(time, out int quality))
                return quality;
            return OPCHDA_QUALITY.GOOD;
        }

        private static OPCHDAitem Raw(History history, SortedList<DateTime, object> item, Handle handle, OPCHDAtime start, OPCHDAtime end, int numValues, bool bounds)
        {
            DateTime from = start?.Time ?? DateTime.MinValue;
            DateTime to = end?.Time ?? DateTime.MaxValue;
            bool reverse = from > to;
            DateTime low = reverse ? to : from, high = reverse ? from : to;
            List<DateTime> times = item.Keys.Where(t => t >= low && t <= high).ToList();
            if (bounds)
            {
                DateTime before = item.Keys.LastOrDefault(t => t < low);
                if (item.Keys.Any(t => t < low))
                    times.Insert(0, before);
                DateTime after = item.Keys.FirstOrDefault(t => t > high);
                if (item.Keys.Any(t => t > high))
                    times.Add(after);
            }
            if (reverse)
                times.Reverse();
            if (numValues > 0)
                times = times.Take(numValues).ToList();
            return new OPCHDAitem
            {
                Client = handle.Client,
                Aggregate = (int)OPCHDA_AGGREGATE.OPCHDA_NOAGGREGATE,
                DataValues = times.Select(t => item[t]).ToArray(),
                Qualities = times.Select(t => Quality(history, handle.ItemID, t) | OPCHDA_QUALITY.OPCHDA_RAW).ToArray(),
                TimeStamps = times.ToArray()
            };
        }

        private static OPCHDAitem Processed(History history, SortedList<DateTime, object> item, Handle handle, OPCHDAtime start, OPCHDAtime end, TimeSpan interval, int aggregate)
        {
            // Only the nine aggregates of the list are computed here. Any other ID, including ones
            // OPC HDA defines such as the time-weighted average, gives null, which Read turns into
            // OPC_E_INVALIDAGGREGATE with an empty item.
            if (!aggregates.Contains((OPCHDA_AGGREGATE)aggregate))
                return null;
            DateTime from = start?.Time ?? item.Keys.FirstOrDefault();
            DateTime to = end?.Time ?? DateTime.Now;
            if (from > to)
                (from, to) = (to, from);
            List<object> values = new List<object>();
            List<int> qualities = new List<int>();
            List<DateTime> stamps = new List<DateTime>();
            DateTime at = from;
            do
            {
                DateTime next = interval > TimeSpan.Zero && at + interval < to ? at + interval : to;
                object value = Aggregate(item, (OPCHDA_AGGREGATE)aggregate, at, next, out int quality);
                values.Add(value);
                qualities.Add(quality);
                stamps.Add(at);
                at = next;
            }
            while (at < to);
            return new OPCHDAitem { Client = handle.Client, Aggregate = aggregate, DataValues = values.ToArray(), Qualities = qualities.ToArray(), TimeStamps = stamps.ToArray() };
        }

        /// <summary>
        /// The aggregate of the values stamped from start up to (not including) end.
        /// </summary>
        private static object Aggregate(SortedList<DateTime, object> item, OPCHDA_AGGREGATE aggregate, DateTime start, DateTime end, out int quality)
        {
            quality = OPCHDA_QUALITY.GOOD | OPCHDA_QUALITY.OPCHDA_CALCULATED;
            if (aggregate == OPCHDA_AGGREGATE.OPCHDA_INTERPOLATIVE)
                return Interpolate(item, start, ref quality);
            List<KeyValuePair<DateTime, object>> inside = item.Where(p => p.Key >= start && p.Key < end).ToList();
            if (aggregate == OPCHDA_AGGREGATE.OPCHDA_COUNT)
                return inside.Count;
            if (inside.Count == 0)
            {
                quality = OPCHDA_QUALITY.BAD | OPCHDA_QUALITY.OPCHDA_NODATA;
                return null;
            }
            List<double> numbers = inside.Select(p => Convert.ToDouble(p.Value)).ToList();
            switch (aggregate)
            {
                case OPCHDA_AGGREGATE.OPCHDA_AVERAGE:
                    return numbers.Average();
                case OPCHDA_AGGREGATE.OPCHDA_MINIMUM:
                    return numbers.Min();
                case OPCHDA_AGGREGATE.OPCHDA_MAXIMUM:
                    return numbers.Max();
                case OPCHDA_AGGREGATE.OPCHDA_START:
                    return inside[0].Value;
                case OPCHDA_AGGREGATE.OPCHDA_END:
                    return inside[inside.Count - 1].Value;
                case OPCHDA_AGGREGATE.OPCHDA_DELTA:
                    return numbers[numbers.Count - 1] - numbers[0];
                default:
                    return numbers.Max() - numbers.Min();
            }
        }

        /// <summary>
        /// The value at time, on the line between the values stamped around it; the value itself
        /// where one is stamped at time or there is none after it.
        /// </summary>
        private static object Interpolate(SortedList<DateTime, object> item, DateTime time, ref int quality)
        {
            if (item.TryGetValue(time, out object value))
                return value;
            KeyValuePair<DateTime, object> before = item.LastOrDefault(p => p.Key < time);
            KeyValuePair<DateTime, object> after = item.FirstOrDefault(p => p.Key > time);
            if (before.Key == default(DateTime))
            {
                quality = OPCHDA_QUALITY.BAD | OPCHDA_QUALITY.OPCHDA_NODATA;
                return null;
            }
            quality = OPCHDA_QUALITY.GOOD | OPCHDA_QUALITY.OPCHDA_INTERPOLATED;
            if (after.Key == default(DateTime))
                return before.Value;
            double a = Convert.ToDouble(before.Value), b = Convert.ToDouble(after.Value);
            return a + (b - a) * (time - before.Key).Ticks / (after.Key - before.Key).Ticks;
        }
    }
}
