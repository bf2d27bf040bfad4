/*
 * Wraps one OPC HDA server connection and hands its results back as plain object arrays. Connect
 * creates the server object and subscribes to its read and update callbacks, and Disconnect
 * unsubscribes and drops it. The item, read and insert methods return null unless a connected
 * server exists, so Connect must come first. Synchronous calls return the result code with
 * converted items and per-item errors, while asynchronous calls return a cancel ID and deliver
 * read data later through DataChangedEvent. Browse fills a TreeView from the server's item space,
 * and DisposeBrowse releases it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OPCHDA;
using OPCHDA.NET;
using System.Windows.Forms;
using OPC;

namespace SvOpcHDA
{
    public partial class Runtime
    {
        /// <summary>
        /// Raised from oServer_ReadComplete with the transaction ID and one five-element array per
        /// returned item, in the layout built by ConvertItemToObject.
        /// </summary>
        public event DataChangedHandler DataChangedEvent;
        /// <summary>
        /// Null until Connect and reset to null by Disconnect; every other method checks it before
        /// use.
        /// </summary>
        private OpcHDAServer oSvr = null;


        /// <summary>
        /// Holds the tree built by the most recent Browse, so it can be disposed before the next
        /// Browse or by DisposeBrowse.
        /// </summary>
        private ShowHDABrowseTree m_browser = null;









        public Runtime()
        {
        }


        /// <summary>
        /// Returns an empty string on success, otherwise the server's error text for the failed
        /// HRESULT or the exception message. After a failed connect oSvr stays assigned but
        /// unconnected, so IsConnected reports false and the data methods return null.
        /// </summary>
        public string Connect(string remotePC, string serverName)
        {
            string _errorMsg = "";
            try
            {
                oSvr = new OpcHDAServer();
                int intResult = oSvr.Connect(remotePC, serverName);
                if (!HRESULTS.Failed(intResult))
                {
                    _errorMsg = "";
                    // Handlers are attached only after a successful connect, which is the state
                    // Disconnect expects when it detaches them.
                    oSvr.CallbackHandler.ReadComplete += new ReadCompleteEventHandler(oServer_ReadComplete);
                    oSvr.CallbackHandler.UpdateComplete += new UpdateCompleteEventHandler(oServer_UpdateComplete);
                    return _errorMsg;
                }
                else
                {
                    _errorMsg = oSvr.GetErrorString(intResult);
                }
            }
            catch (Exception ex)
            {
                _errorMsg = ex.Message;
            }
            return _errorMsg;
        }

        /// <summary>
        /// Converts each item of the completed asynchronous read and raises DataChangedEvent once
        /// for the whole transaction, only when something is subscribed.
        /// </summary>
        void oServer_ReadComplete(object sender, ReadCompleteEventArgs e)
        {


            object[] vserr = new object[e.Values.Length];

            OPCHDAitem[] os = e.Values;
            for (int ii = 0; ii < os.Length; ii++)
            {
                object[] rows = ConvertItemToObject(os[ii]);
                vserr[ii] = rows;
            }
            if (DataChangedEvent != null)
                DataChangedEvent(e.TransactionID, vserr);
            return;
        }
        void oServer_UpdateComplete(object sender, UpdateCompleteEventArgs e)
        {

        }

        /// <summary>
        /// Element order is DataValues, Qualities, TimeStamps, Aggregate, Client; callers index
        /// these by position. An argument that is not an OPCHDAitem throws InvalidCastException.
        /// </summary>
        static object[] ConvertItemToObject(object o)
        {
            return new object[] { ((OPCHDAitem)o).DataValues, ((OPCHDAitem)o).Qualities, ((OPCHDAitem)o).TimeStamps, ((OPCHDAitem)o).Aggregate, ((OPCHDAitem)o).Client };

        }
        public bool Disconnect()
        {
            try
            {
                if (oSvr != null)
                {
                    // Removing a newly created delegate works because delegate equality compares
                    // target and method, not instance.
                    oSvr.CallbackHandler.ReadComplete -= new ReadCompleteEventHandler(oServer_ReadComplete);
                    oSvr.CallbackHandler.UpdateComplete -= new UpdateCompleteEventHandler(oServer_UpdateComplete);
                    // The server is disconnected only if still connected, but oSvr is cleared
                    // either way; an exception before that leaves oSvr unchanged and returns
                    // false.
                    if (oSvr.isConnected())
                    {
                        oSvr.Disconnect();
                    }
                    oSvr = null;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        public bool IsConnected()
        {
            if (oSvr == null)
                return false;
            return oSvr.isConnected();
        }

        /// <summary>
        /// Returns the result code, the server handles that the read and insert methods take, and
        /// per-item errors.
        /// </summary>
        public object[] GetItemHandles(string[] itemID, int[] client)
        {
            int[] serverHandles = null;
            int[] errors = null;
            if (oSvr != null && oSvr.isConnected())
            {
                int result = oSvr.GetItemHandles(itemID, client, ref serverHandles, ref errors);
                return new object[] { result, serverHandles, errors };
            }
            else
                return null;

        }
        /// <summary>
        /// Both time bounds are always sent. If the server returns no values the method returns
        /// null, so the result code is not passed back in that case.
        /// </summary>
        public object[] ReadRaw(DateTime startTime, DateTime endTime, int numValues, bool bounds, int[] serverHandles)
        {
            int[] vserr = null;
            OPCHDAtime start = null, end = null;
            int result;
            OPCHDAitem[] values = null;

            if (oSvr != null && oSvr.isConnected())
            {
                start = new OPCHDAtime();
                start.Time = startTime;
                end = new OPCHDAtime();
                end.Time = endTime;
                result = oSvr.ReadRaw(start, end, numValues, bounds, serverHandles, ref values, ref vserr);
                // A null values array means there are no items to convert.
                if (values == null)
                    return null;
                object[] vsresult = new object[values.Length];
                OPCHDAitem[] os = values;
                for (int ii = 0; ii < os.Length; ii++)
                {
                    object[] rows = ConvertItemToObject(os[ii]);
                    vsresult[ii] = rows;
                }
                return new object[] { result, vsresult, vserr };
            }
            else
                return null;
        }
        /// <summary>
        /// The asynchronous call returns only the result code, the cancel ID and errors; the data
        /// arrives later through oServer_ReadComplete under the same transaction ID.
        /// </summary>
        public object[] ReadRawAsync(int transactionID, DateTime startTime, DateTime endTime, int numValues, bool bounds, int[] server)
        {
            int[] errors = null;
            int cancelID = 0;
            OPCHDAtime start = null, end = null;
            int result;


            if (oSvr != null && oSvr.isConnected())
            {


                // Unlike ReadRaw, DateTime.MinValue here means leave that bound null rather than
                // send a time.
                if (startTime != DateTime.MinValue)
                {
                    start = new OPCHDAtime();
                    start.Time = startTime;
                }
                if (endTime != DateTime.MinValue)
                {
                    end = new OPCHDAtime();
                    end.Time = endTime;
                }

                result = oSvr.ReadRaw(transactionID, start, end, numValues, bounds, server, ref cancelID, ref errors);
                return new object[] { result, cancelID, errors };
            }
            else
                return null;
        }
        /// <summary>
        /// Same return shape as ReadRaw, with the resample interval and aggregate IDs passed
        /// through to the server unchanged.
        /// </summary>
        public object[] ReadProcessed(DateTime startTime, DateTime endTime, TimeSpan resampleInterval, int[] server, int[] aggregates)
        {
            OPCHDAtime start = null, end = null;
            int result;
            OPCHDAitem[] values = null;

            int[] errors = null;
            if (oSvr != null && oSvr.isConnected())
            {
                start = new OPCHDAtime();
                start.Time = startTime;
                end = new OPCHDAtime();
                end.Time = endTime;
                result = oSvr.ReadProcessed(start, end, resampleInterval, server, aggregates, ref values, ref errors);
                if (values == null)
                    return null;
                object[] vsresult = new object[values.Length];
                OPCHDAitem[] os = values;
                for (int ii = 0; ii < os.Length; ii++)
                {
                    object[] rows = ConvertItemToObject(os[ii]);
                    vsresult[ii] = rows;
                }

                return new object[] { result, vsresult, errors };
            }
            else
                return null;
        }
        /// <summary>
        /// Both bounds are always built here, so DateTime.MinValue is sent as a real time.
        /// </summary>
        public object[] ReadProcessedAsync(int transactionID, DateTime startTime, DateTime endTime, TimeSpan resampleInterval, int[] server, int[] aggregates)
        {
            int[] errors = null;
            int cancelID = 0;
            OPCHDAtime start = null, end = null;
            int result;

            if (oSvr != null && oSvr.isConnected())
            {
                start = new OPCHDAtime();
                start.Time = startTime;
                end = new OPCHDAtime();
                end.Time = endTime;
                result = oSvr.ReadProcessed(transactionID, start, end, resampleInterval, server, aggregates, ref cancelID, ref errors);
                return new object[] { result, cancelID, errors };
            }
            else
                return null;
        }
        /// <summary>
        /// Returns the result code and per-item errors from the server's insert-or-replace call.
        /// </summary>
        public object[] InsertReplace(int[] server, DateTime[] timeStamps, object[] dataValues, int[] qualities)
        {
            int result;
            int[] errors = null;
            if (oSvr != null && oSvr.isConnected())
            {
                result = oSvr.InsertReplace(server, timeStamps, dataValues, qualities, ref errors);
                return new object[] { result, errors };
            }
            else
                return null;
        }
        /// <summary>
        /// Returns the result code, the cancel ID of the pending request, and per-item errors.
        /// </summary>
        public object[] InsertReplaceAsync(int transactionID, int[] server, DateTime[] timeStamps, object[] dataValues, int[] qualities)
        {
            int result, cancelID = 0;
            int[] errors = null;
            if (oSvr != null && oSvr.isConnected())
            {
                result = oSvr.InsertReplace(transactionID, server, timeStamps, dataValues, qualities, ref cancelID, ref errors);
                return new object[] { result, cancelID, errors };
            }
            else
                return null;
        }
        /// <summary>
        /// An empty host name uses the browser's parameterless constructor; null is not equal to ""
        /// and goes to the host-name constructor. Any exception yields an empty array, so callers
        /// cannot tell failure from no servers.
        /// </summary>
        public string[] GetServers(string hostName)
        {

            string[] serverArray = null;
            OpcHDAServerBrowser server;
            try
            {
                if (hostName != "")
                    server = new OpcHDAServerBrowser(hostName);
                else
                    server = new OpcHDAServerBrowser();
                server.GetServerList(ref serverArray);
                return serverArray;
            }
            catch
            {
                serverArray = new string[0];
                return serverArray;
            }

        }







        /// <summary>
        /// Returns false without a server object or when the server reports no aggregate IDs.
        /// Otherwise a named aggregate must appear in the server's list, and no aggregate counts as
        /// supported.
        /// </summary>
        public bool CheckItemTypeImplemented(object itemValue)
        {
            Dictionary<string, OPCHDA_AGGREGATE> aggIndices = new Dictionary<string, OPCHDA_AGGREGATE>();
            int val = 0;

            if (oSvr != null)
            {

                int[] attrIDs = null;
                string[] names = null;
                string[] descriptions = null;

                string[] aggStrings = Enum.GetNames(typeof(OPCHDA_AGGREGATE));
                int i = 0;
                // The pairing by i relies on Enum.GetNames and Enum.GetValues returning members in
                // the same order.
                foreach (int agg in Enum.GetValues(typeof(OPCHDA_AGGREGATE)))
                {
                    aggIndices.Add(aggStrings[i], (OPCHDA_AGGREGATE)agg);
                    i++;
                }

                if (itemValue != null)
                {
                    if (!string.IsNullOrEmpty(itemValue.ToString()))
                    {
                        // The editor's item types name the aggregates as GetAggregatesIndex reads
                        // them ("Average"); Raw and unknown names give -1.
                        val = GetAggregatesIndex(itemValue.ToString());
                    }
                }

                // The server's list is fetched before val is tested, so even Raw or an empty item
                // type returns false when the server reports no aggregates.
                oSvr.GetAggregates(ref attrIDs, ref names, ref descriptions);

                if (attrIDs == null)
                    return false;

                // A val of zero or less means no aggregate was named (null or empty itemValue, Raw),
                // and that case reports true without consulting the server's list.
                if (val > 0)
                {
                    // The comparison uses the enum's integer value, so it assumes the server's
                    // attribute IDs share that numbering.
                    if (attrIDs.Contains(val))
                        return true;
                    else
                        return false;
                }
                else
                    return true;

            }
            else
                return false;
        }
        /// <summary>
        /// Builds the enum name by prefixing and upper-casing: "Average" becomes "OPCHDA_AVERAGE"
        /// and parses to that member's value; null, empty or unmatched names such as "Raw" return
        /// -1.
        /// </summary>
        public int GetAggregatesIndex(string name)
        {
            OPCHDA_AGGREGATE val;
            if (!string.IsNullOrEmpty(name))
            {
                if (Enum.TryParse("OPCHDA_" + name.ToUpper(), out val))
                    return (int)val;
            }
            return -1;
        }

        /// <summary>
        /// Requests a browser with no attribute filter. A null oSvr throws NullReferenceException,
        /// which the catch turns into null. Returns the filled TreeView only when both browser
        /// creation and Show succeed.
        /// </summary>
        public object Browse(TreeView tv)
        {
            int[] attributeIDs = null;

            OPCHDABrowser browser = null;
            try
            {
                if (HRESULTS.Succeeded(oSvr.CreateBrowse(null, ref browser, ref attributeIDs)))
                {
                    // Any previous tree is disposed before the new one replaces it, so only one
                    // browse tree is held at a time.
                    if (m_browser != null)
                    {
                        m_browser.Dispose();
                        m_browser = null;
                    }
                    m_browser = new ShowHDABrowseTree(browser, tv);
                    if (HRESULTS.Succeeded(m_browser.Show()))
                    {
                        return tv;
                    }
                }
            }
            catch
            {
                return null;
            }


            return null;
        }
        /// <summary>
        /// Safe to call repeatedly, since m_browser is cleared after disposal and a null field is
        /// skipped.
        /// </summary>
        public void DisposeBrowse()
        {
            if (m_browser != null)
                m_browser.Dispose();
            m_browser = null;
        }




    }



}
