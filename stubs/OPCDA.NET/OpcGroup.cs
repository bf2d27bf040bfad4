// Stand-in for the OPC DA client library's OpcGroup (see OPCDA.NET.csproj): a group of items of one
// server. While active, it reads its items at its update rate and reports the ones that changed
// (all of them on the first reading) through DataChanged; writes go into the server's items and
// complete through WriteCompleted. Both callbacks come only once AdviseIOPCDataCallback was called.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OPC;

namespace OPCDA.NET
{
    public partial class OpcGroup
    {
        private class Item
        {
            public OPCItemDef Definition;
            public bool Sent;
            public object LastValue;
            public short LastQuality;
        }

        private readonly OpcServer server;
        private readonly Dictionary<int, Item> items = new Dictionary<int, Item>();
        private readonly int updateRate;
        private int nextHandle = 1;
        private bool active;
        private bool advised;
        private Timer timer;

        internal OpcGroup(OpcServer server, string name, int updateRate, int clientHandle)
        {
            this.server = server;
            Name = name;
            this.updateRate = Math.Max(updateRate, 10);
            HandleClient = clientHandle;
        }

        public event DataChangeEventHandler DataChanged;

        public event WriteCompleteEventHandler WriteCompleted;

        public string Name { get; }

        public int HandleClient { get; }

        public bool Active
        {
            get { return active; }
            set
            {
                lock (items)
                {
                    if (active == value)
                        return;
                    active = value;
                    timer?.Dispose();
                    timer = null;
                    if (active)
                    {
                        // A group that turns active reports every item again.
                        foreach (Item item in items.Values)
                            item.Sent = false;
                        timer = new Timer(_ => Update(), null, 0, updateRate);
                    }
                }
            }
        }

        public int AdviseIOPCDataCallback()
        {
            advised = true;
            return HRESULTS.S_OK;
        }

        /// <summary>
        /// Adds the items the server knows; the others get OPC_E_UNKNOWNITEMID and the call returns
        /// S_FALSE.
        /// </summary>
        public int AddItems(OPCItemDef[] definitions, out OPCItemResult[] results)
        {
            IDictionary<string, object> space = server.Items;
            results = new OPCItemResult[definitions.Length];
            int hr = HRESULTS.S_OK;
            lock (items)
            {
                for (int i = 0; i < definitions.Length; i++)
                {
                    results[i] = new OPCItemResult();
                    if (space == null)
                        results[i].Error = HRESULTS.CONNECT_E_NOCONNECTION;
                    else if (string.IsNullOrEmpty(definitions[i].ItemID))
                        results[i].Error = HRESULTS.OPC_E_INVALIDITEMID;
                    else if (!space.ContainsKey(definitions[i].ItemID))
                        results[i].Error = HRESULTS.OPC_E_UNKNOWNITEMID;
                    else
                    {
                        results[i].HandleServer = nextHandle++;
                        items.Add(results[i].HandleServer, new Item { Definition = definitions[i] });
                        continue;
                    }
                    hr = HRESULTS.S_FALSE;
                }
            }
            return hr;
        }

        /// <summary>
        /// Writes the values into the server's items. Returns S_FALSE, with the items' errors, when
        /// one was refused (no completion comes then); else the completion follows on another thread.
        /// </summary>
        public int Write(int[] serverHandles, object[] values, int transactionID, out int cancelID, out int[] errors)
        {
            cancelID = transactionID;
            errors = new int[serverHandles.Length];
            IDictionary<string, object> space = server.Items;
            List<OPCWriteResult> results = new List<OPCWriteResult>();
            lock (items)
            {
                for (int i = 0; i < serverHandles.Length; i++)
                {
                    if (space == null)
                        errors[i] = HRESULTS.CONNECT_E_NOCONNECTION;
                    else if (!items.TryGetValue(serverHandles[i], out Item item))
                        errors[i] = HRESULTS.OPC_E_INVALIDHANDLE;
                    else if (!space.ContainsKey(item.Definition.ItemID))
                        errors[i] = HRESULTS.OPC_E_UNKNOWNITEMID;
                    else
                    {
                        space[item.Definition.ItemID] = values[i];
                        results.Add(new OPCWriteResult { HandleClient = item.Definition.HandleClient });
                    }
                }
            }
            if (errors.Any(HRESULTS.Failed))
                return HRESULTS.S_FALSE;
            Task.Run(() =>
            {
                if (advised)
                    Deliver(() => WriteCompleted?.Invoke(this, new WriteCompleteEventArgs { transactionID = transactionID, res = results.ToArray() }));
            });
            return HRESULTS.S_OK;
        }

        internal void Close()
        {
            Active = false;
        }

        /// <summary>
        /// One reading of the items: the states that changed since the last one are reported.
        /// </summary>
        private void Update()
        {
            IDictionary<string, object> space = server.Items;
            List<OPCItemState> states = new List<OPCItemState>();
            lock (items)
            {
                if (!active || !advised)
                    return;
                foreach (Item item in items.Values.Where(i => i.Definition.Active))
                {
                    object value = null;
                    bool found = space != null && space.TryGetValue(item.Definition.ItemID, out value);
                    short quality = found ? OPCItemState.QualityGood : OPCItemState.QualityBad;
                    if (item.Sent && Equals(value, item.LastValue) && quality == item.LastQuality)
                        continue;
                    item.Sent = true;
                    item.LastValue = value;
                    item.LastQuality = quality;
                    states.Add(new OPCItemState
                    {
                        HandleClient = item.Definition.HandleClient,
                        DataValue = value,
                        Quality = quality,
                        TimeStamp = DateTime.UtcNow.ToFileTimeUtc(),
                        Error = found ? HRESULTS.S_OK : HRESULTS.OPC_E_UNKNOWNITEMID
                    });
                }
            }
            if (states.Count > 0)
                Deliver(() => DataChanged?.Invoke(this, new DataChangeEventArgs { sts = states.ToArray() }));
        }

        /// <summary>
        /// Runs a client callback; what it throws goes to the data binding's error handler.
        /// </summary>
        private void Deliver(Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                server.CallbackError?.Invoke(this, e);
            }
        }
    }
}
