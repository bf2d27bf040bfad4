/*
 * Wraps an OPC DA client connection. Connect builds an OpcDataBind and keeps its server; groups
 * are then created by name, filled with items, and switched active to start data-change callbacks.
 * Data changes and write completions come back through group events and are forwarded to
 * DataChangedEvent and FinishWriteEvent, keyed by the client handle that AddItems handed out.
 * Write throttles on a shared pending-write counter and, for sync writes, waits on and later
 * releases a named system semaphore. Browse either moves a server-side browse position and tracks
 * the dotted path locally, or uses the newer browse call with continuation points.
 */
using OPCDA;
using OPCDA.NET;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;


namespace WelriTo
{
    public partial class Runtime
    {
        private OpcDataBind dataBind;
        private OpcServer server;
        /// <summary>
        /// One OpcGroup per name, since AddGroup replaces any existing entry with the same name.
        /// </summary>
        private Dictionary<string, OpcGroup> groups;
        /// <summary>
        /// Every item definition added through AddItems, across all groups. Its count supplies the
        /// next client handle, so handles run 0, 1, 2 and so on until Disconnect drops the list.
        /// </summary>
        private List<OPCItemDef> itemDefs;
        private bool useV2Browse;
        /// <summary>
        /// Writes sent whose completion has not yet been handled. Write waits while this reaches
        /// 10, and OnWriteCompleted counts it down.
        /// </summary>
        private int pendingWrites;
        /// <summary>
        /// Name pattern for the per-group named semaphore that sync writes create, filled in with
        /// the group name.
        /// </summary>
        private static string GroupTagChangedFormat = "OPCDAGroupTagChanged_{0}";
        private bool syncWrite;
        private int syncWritesPending;
        /// <summary>
        /// Dotted path of the current server-side browse position in V2 browse mode. ClearBrowseV2
        /// resets it to empty.
        /// </summary>
        private string browsePath;
        public event DataChangedHandler DataChangedEvent;
        public event FinishWriteHandler FinishWriteEvent;
        /// <summary>
        /// Returns an empty string on success and error text otherwise, including a thrown
        /// exception's message. When the server connect fails, dataBind and itemDefs have already
        /// been replaced, but server and groups keep their earlier values.
        /// </summary>
        public string Connect(string serverName, bool forceV2 = false)
        {
            string result;
            try
            {
                dataBind = new OpcDataBind(null, serverName);
                useV2Browse = forceV2;
                itemDefs = new List<OPCItemDef>();
                if (dataBind.OpcSrv == null)
                {
                    return "Unspecified error";
                }
                // The server itself turns a non-zero HRESULT into readable text.
                int hr = dataBind.OpcSrv.Connect(serverName);
                if (hr != 0)
                {
                    return dataBind.OpcSrv.GetErrorString(hr, 0);
                }
                server = dataBind.OpcSrv;
                groups = new Dictionary<string, OpcGroup>();
                result = "";
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }
            return result;
        }
        /// <summary>
        /// Returns true only when a connection object existed and teardown ran to the end. Any
        /// exception is swallowed and reported as false.
        /// </summary>
        public bool Disconnect()
        {
            try
            {
				if (dataBind == null)
				{
					return false;
				}
				// Disconnect is called only while the server still answers; Dispose runs either
				// way.
				if (dataBind.CheckServer())
				{
					dataBind.Disconnect();
				}
				dataBind.Dispose();
                dataBind = null;
				itemDefs.Clear();
				itemDefs = null;
				server = null;
				if (groups != null)
				{
					groups.Clear();
					groups = null;
				}

				return true;
            }
            catch
            {
            }
			return false;
        }
        public bool IsConnected()
        {
            try
            {
                if (dataBind != null)
                {
                    return dataBind.CheckServer();
                }
            }
            catch
            {
            }
			return false;
		}
        /// <summary>
        /// The group is created and then set inactive regardless of setActive, so no data-change
        /// callbacks arrive until Subscribe or UpdateGroupActive turns it on. Returns false only
        /// when no server is connected.
        /// </summary>
        public bool AddGroup(string groupName, bool setActive, int requestedUpdateRate, int ClientHandle)
        {
			if (groups == null)
            {
                groups = new Dictionary<string, OpcGroup>();
            }
            if (server != null)
            {
                server.ErrorsAsExecptions = true;
                // A name already in use is removed on the server first, so re-adding a group
                // starts with an empty group and freshly attached handlers.
                if (groups.ContainsKey(groupName))
                {
                    RemoveGroup(groupName);
                }
                if (groups.ContainsKey(groupName))
                {
					return true;
				}
				OpcGroup item = server.AddGroup(groupName, setActive, requestedUpdateRate, ClientHandle);
				item.Active = false;
				item.DataChanged += OnDataChanged;
				item.AdviseIOPCDataCallback();
				groups.Add(groupName, item);
				return true;
            }
			return false;
        }
        /// <summary>
        /// The local entry is dropped before the server call, so the name is free even if server
        /// removal throws.
        /// </summary>
        public bool RemoveGroup(string groupName)
        {
            if (server != null)
            {
                if (groups == null || !groups.ContainsKey(groupName))
                {
                    return false;
                }
                OpcGroup opcGroup = groups[groupName];
				groups.Remove(groupName);
                server.RemoveGroup(opcGroup, true);
				return true;
            }
            return false;
		}
        /// <summary>
        /// The callback error handler is a single setting on the data binding. Deactivating any
        /// group clears it for all groups, and it is set even when the group name is unknown.
        /// </summary>
        public bool Subscribe(bool activate, string groupName)
        {
            if (dataBind != null)
            {
                dataBind.UserCallbackErrorHandler = activate ? new DataBindCallbackErrorEventHandler(OnCallbackError) : null;
                if (groups != null && groups.ContainsKey(groupName))
                {
                    groups[groupName].Active = activate;
                }
            }
            return false;
        }
        /// <summary>
        /// Adds one item and returns [server handle, client handle, per-item error]. Returns null
        /// when there is no connection, the group is unknown, the add fails, or there are no
        /// results. With two items already added in any group, the new item gets client handle 2,
        /// which later events report.
        /// </summary>
        public int[] AddItems(string groupName, string id, bool active)
        {
            if (dataBind == null || groups == null || !groups.ContainsKey(groupName))
            {
                return null;
            }
            OpcGroup opcGroup = groups[groupName];
            OPCItemDef[] definitions = new OPCItemDef[1]
            {
                new OPCItemDef(id, active, itemDefs.Count, VarEnum.VT_EMPTY)
            };
            // Recorded before the server call, so a failed add still uses up its client handle.
            itemDefs.Add(definitions[0]);
            OPCItemResult[] results;
            if (OPC.HRESULTS.Failed(opcGroup.AddItems(definitions, out results)))
            {
                return null;
            }
			if (results.Length == 0)
			{
				return null;
			}
			return new int[3]
			{
				results[0].HandleServer,
				definitions[0].HandleClient,
				results[0].Error
			};
		}
        /// <summary>
        /// Returns silently without sending anything when there is no connection, no groups, an
        /// empty or unknown group name, or the server does not answer.
        /// </summary>
        public void Write(string groupName, int handleServer, object value, int handleClient, bool sync)
        {
            OpcGroup group;

			// This is a single shared field. Sync writes still pending are counted separately, so
			// OnWriteCompleted releases the named semaphore once for each of them.
			syncWrite = sync;
            if (dataBind == null)
            {
				return;
			}
            if (groups == null)
            {
				return;
			}
			if (string.IsNullOrEmpty(groupName))
			{
                return;
			}
			if (!groups.TryGetValue(groupName, out group))
			{
				return;
			}
			if (!IsConnected())
			{
				return;
			}
			// Sleeps in 100 ms steps until fewer than 10 writes are pending. The count drops only
			// in OnWriteCompleted or on a failed write, so this blocks the caller until completion
			// callbacks catch up.
			while (pendingWrites >= 10)
			{
				Thread.Sleep(100);
			}

			group.AdviseIOPCDataCallback();
			// The handler is removed before it is attached, so it is attached at most once per
			// group, however many writes are in flight.
			group.WriteCompleted -= OnWriteCompleted;
			group.WriteCompleted += OnWriteCompleted;
			// Counted before the server call. A throw or any non-zero return undoes it below,
			// because no completion is expected for that write.
			pendingWrites++;
			if (syncWrite)
			{
				// Waits on the named "WaitSuiteRuntimeStarted" semaphore if it exists; a missing
				// one is ignored. ReleaseSyncWrite gives it back. The per-group semaphore is
				// created with count 0 and maximum 1, and no reference to it is kept here.
				syncWritesPending++;
				try
				{
					Semaphore.OpenExisting("WaitSuiteRuntimeStarted").WaitOne();
				}
				catch
				{
				}
				new Semaphore(0, 1, string.Format(GroupTagChangedFormat, groupName));
			}

			int cancelId;
			int[] errors;
			int hr;
			try
			{
				hr = group.Write(new int[] { handleServer }, new object[] { value }, 1, out cancelId, out errors);
			}
			catch
			{
				pendingWrites--;
				if (sync)
					ReleaseSyncWrite();
				throw;
			}
			string message = "OK";
			// A failed per-item error is reported right away through FinishWriteEvent with the
			// server's text, separately from the completion callback.
			if (errors != null && errors.Length != 0 && OPC.HRESULTS.Failed(errors[0]))
			{
				message = server.GetErrorString(errors[0], 0);
				FinishWriteEvent?.Invoke(handleClient, errors[0], message);
			}
			// Only a non-zero HRESULT undoes the counts. When hr is zero, they stay until
			// OnWriteCompleted.
			if (hr != 0)
			{
				pendingWrites--;
				if (sync)
					ReleaseSyncWrite();
			}
		}
        /// <summary>
        /// Keeps releases matched to waits. With two sync writes pending, the first two calls
        /// release and any further call does nothing.
        /// </summary>
        private void ReleaseSyncWrite()
        {
            // Releases once for each sync write that is still pending.
            if (syncWritesPending > 0)
            {
                syncWritesPending--;
                try
                {
                    Semaphore.OpenExisting("WaitSuiteRuntimeStarted").Release();
                }
				catch
				{
				}
			}
        }
        /// <summary>
        /// Each completion releases at most one sync wait, then reports every item result through
        /// FinishWriteEvent. A non-zero error gets the server's error text; success gets an empty
        /// message.
        /// </summary>
        private void OnWriteCompleted(object sender, WriteCompleteEventArgs e)
        {
            ReleaseSyncWrite();
            OpcGroup opcGroup = sender as OpcGroup;
            if (opcGroup != null && pendingWrites <= 1)
            {
                // Detaches from the group that raised the callback once no other write is
                // pending, so the next Write has to attach again.
                opcGroup.WriteCompleted -= new WriteCompleteEventHandler(OnWriteCompleted);
            }
            for (int i = 0; i < e.res.Count(); i++)
            {
                int handleClient = e.res[i].HandleClient;
                try
                {
					int error = e.res[i].Error;
					if (error != 0)
                    {
                        string message = server.GetErrorString(error, 0);
                        FinishWriteEvent?.Invoke(handleClient, error, message);
                    }
                    else
                    {
                        FinishWriteEvent?.Invoke(handleClient, error, string.Empty);
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                }
            }

            // Decrements once per callback, however many results it carries, matching the single
            // increment in Write.
            pendingWrites--;
        }
        /// <summary>
        /// Raises one DataChangedEvent for each item state in the callback, keyed by the client
        /// handle from AddItems.
        /// </summary>
        private void OnDataChanged(object sender, DataChangeEventArgs e)
        {
            OPCItemState[] sts = e.sts;
            foreach (OPCItemState itemState in sts)
            {
                DataChangedEvent?.Invoke(itemState.HandleClient, itemState.DataValue, itemState.Quality, itemState.TimeStamp, itemState.Error);
            }
        }
        private void OnCallbackError(object sender, Exception exception)
        {
        }
        /// <summary>
        /// Same group switch as Subscribe, without touching the callback error handler.
        /// </summary>
        public void UpdateGroupActive(string groupName, bool active)
        {
			if (dataBind != null && groups != null)
			{
				if (groups.ContainsKey(groupName))
				{
					groups[groupName].Active = active;
				}

			}
		}
        /// <summary>
        /// An empty host name browses the local machine. Any exception yields an empty array.
        /// </summary>
        public string[] GetServers(string hostName)
        {
            string[] servers = null;
            try
            {
                OPC.OpcServerBrowser opcServerBrowser;
                if (hostName != "")
                {
					opcServerBrowser = new OPC.OpcServerBrowser(hostName);
                }
                else
                {
					opcServerBrowser = new OPC.OpcServerBrowser();
                }
                opcServerBrowser.GetServerList(out servers);
            }
            catch
            {
                servers = new string[0];
            }
            return servers;
        }

        /// <summary>
        /// Moves the server's browse position back to the root and clears the tracked path, so the
        /// next V2 Browse starts from the top. Errors are ignored.
        /// </summary>
        public void ClearBrowseV2()
        {

			try
			{
				if (dataBind != null)
				{
                    dataBind.OpcSrv.ChangeBrowsePosition(OPCBROWSEDIRECTION.OPC_BROWSE_TO, "");
					browsePath = "";
				}
			}
			catch
			{
			}
		}
        /// <summary>
        /// Returns the children of itemId as SvBrowseItem objects, or null when disconnected, when
        /// nothing is returned, or on any error.
        /// </summary>
        public object[] Browse(string itemId)
        {
			try
			{
				if (dataBind == null)
				{
					return null;
				}
				string continuationPoint = "";
				bool moreElements = false;
				BrowseElement[] elements = null;
				try
				{
					if (useV2Browse)
					{
						// A non-empty id moves one level down from the current position and
						// extends browsePath. Browsing "Area1" then "Line2" from the root leaves
						// "Area1.Line2". An empty id lists the current position again.
						if (!string.IsNullOrEmpty(itemId))
						{
							dataBind.OpcSrv.ChangeBrowsePosition(OPCBROWSEDIRECTION.OPC_BROWSE_DOWN, itemId);
							browsePath = browsePath + (string.IsNullOrEmpty(browsePath) ? "" : ".") + itemId;
						}
						string[] branches;
						string[] leaves;
						// Branches are listed before leaves, both using the readable and writeable
						// access flags.
						dataBind.OpcSrv.BrowseOPCItemIDs(OPCBROWSETYPE.OPC_BRANCH, "", null, OPCACCESSRIGHTS.OPC_READABLE | OPCACCESSRIGHTS.OPC_WRITEABLE, out branches);
						dataBind.OpcSrv.BrowseOPCItemIDs(OPCBROWSETYPE.OPC_LEAF, "", null, OPCACCESSRIGHTS.OPC_READABLE | OPCACCESSRIGHTS.OPC_WRITEABLE, out leaves);
						List<BrowseElement> browseElements = new List<BrowseElement>();
						browseElements.AddRange(ToBrowseElements(branches, true));
						browseElements.AddRange(ToBrowseElements(leaves, false));
						elements = browseElements.ToArray();
					}
					else
					{
						elements = dataBind.OpcSrv.Browse(itemId, ref continuationPoint, 500, browseFilter.all, string.Empty, string.Empty, true, true, new int[0], out moreElements);
					}
				}
				catch
				{
					// A failure in either mode falls back to the newer browse call, after setting
					// DeclareV2 on the server object.
					dataBind.OpcSrv.DeclareV2 = true;
					elements = dataBind.OpcSrv.Browse(itemId, ref continuationPoint, 500, browseFilter.all, string.Empty, string.Empty, true, true, new int[0], out moreElements);
				}
				if (elements == null)
				{
					return null;
				}
				List<BrowseElement> allElements = new List<BrowseElement>();
				allElements.AddRange(elements);
				// Follows continuation points until the server reports no more. V2 mode sets
				// neither, so it stops after one listing.
				while (moreElements || !string.IsNullOrEmpty(continuationPoint))
				{
					elements = dataBind.OpcSrv.Browse(itemId, ref continuationPoint, 500, browseFilter.all, string.Empty, string.Empty, true, true, new int[0], out moreElements);
					if (elements == null)
					{
						break;
					}
					allElements.AddRange(elements);
				}
				SvBrowseItem[] items = new SvBrowseItem[allElements.Count];
				int index = 0;
				foreach (BrowseElement element in allElements)
				{
					items[index] = new SvBrowseItem
					{
						Name = element.Name,
						ItemID = element.ItemID,
						HasChildren = element.HasChildren,
						IsItem = element.IsItem
					};
					index++;
				}
				return items;
			}
			catch
			{
			}
			return null;
        }
		/// <summary>
		/// Branches keep their bare name as ItemID, because Browse passes it to the relative
		/// OPC_BROWSE_DOWN. Leaves get the full dotted id: leaf "Temp" under "Area1.Line2" becomes
		/// "Area1.Line2.Temp".
		/// </summary>
		private List<BrowseElement> ToBrowseElements(string[] names, bool hasChildren)
		{
			List<BrowseElement> list = new List<BrowseElement>();
			foreach (string val in names)
			{
				BrowseElement item = new BrowseElement
				{
					HasChildren = hasChildren,
					IsItem = !hasChildren,
					Name = val,
					ItemID = (hasChildren ? "" : browsePath + (string.IsNullOrEmpty(browsePath) ? "" : ".")) + val
				};

				list.Add(item);
			}
			return list;
		}

		/// <summary>
		/// browsePath starts empty so the first descent adds no leading dot.
		/// </summary>
		public Runtime()
        {
            browsePath = "";
        }
    }
}
