/*
 * Keeps one OPC group in step with the runtime tags that an OPC UA document configures. Add
 * registers each item with the server group and records its client handle, server handle and
 * owning tag. Server data-change callbacks go through Group_DataChanged to UpdateTags, which
 * copies values and qualities into the tags. While the document's enable logic is false, the
 * latest states are held, and EnableChanged replays them once logic is enabled again. Writes go
 * out in the other direction, either all items through WriteItems or one tag through TagChanged,
 * and TagChanged is throttled by a shared pending-write counter that Group_WriteCompleted also
 * lowers.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using OPC;
using OPCDA;
using OPCDA.NET;
using OPCUAClientEditor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using IO = System.IO;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace OPCUAClientEngine
{
    public class OPCUAGroup : IDisposable
    {
        /// <summary>
        /// Format for the named semaphore built by TagsUpdateHelper; the placeholder takes the
        /// document path.
        /// </summary>
        static string MUTEX_GROUP_NAME = "OPCUAGroupTagChanged_{0}";
		const int QUALITY_BAD = 0;
		/// <summary>
		/// 192 is the OPC DA code for good quality, and 0 is bad.
		/// </summary>
		const int QUALITY_GOOD = 192;
		OpcGroup group;
		OpcServer server;
		OPCUADocument doc;
		public string Name;
		static LogicalFactory logicalFactory = new LogicalFactory();

		IList<OPCUAItem> items = new List<OPCUAItem>();
		/// <summary>
		/// Maps each client handle given in Add to the tag that receives that item's reads.
		/// </summary>
		public Dictionary<int, ITag> ItemToTag = new Dictionary<int, ITag>();
		/// <summary>
		/// Server handles in the order items were added, so position n belongs to items[n] in the
		/// write methods.
		/// </summary>
		List<int> ServerHandles = new List<int>();
		/// <summary>
		/// Most recent states received while the group's logic was disabled, replayed by
		/// EnableChanged.
		/// </summary>
		OPCItemState[] lastStates;
		/// <summary>
		/// Writes started by TagChanged and not yet finished, capped at ten.
		/// </summary>
		int numThreadRequests = 0;

		public OPCUAGroup(OPCUADocument doc)
		{
			this.doc = doc;

			// Compila Lógica
			var compiler =  logicalFactory.CreateCompiler(true);
			compiler.Units.Add(doc.EnableLogic);

			string path = Paths.ReturnCompiledGroupName(doc.FullName, doc.Editor.DocDirectory);
            Name = path;
			compiler.Name = path;
			compiler.Path = doc.Folder;
            // A prebuilt "SmartView.CustomLogic.<doc name>.dll" in the document folder is loaded
            // as it is; otherwise the logic is compiled, and it is loaded only if compilation
            // succeeds.
            if (IO.File.Exists(IO.Path.Combine(doc.Folder, "SmartView.CustomLogic." + doc.Name) + ".dll"))
			{
				compiler.Load();
			}
			else
			{
				if (compiler.Compile(false))
				{
					compiler.Load();
				}
			}
		}

		public OPCUADocument Doc { get { return doc; } }
		public OpcGroup Group
		{
			get
			{
				return group;
			}
			// Moves the DataChanged handler from the old group to the new one, so only the current
			// group feeds this instance, and advises the data callback on the new group.
			set
			{
				if (group == value)
				{
					return;
				}

				if (group != null)
				{
					group.DataChanged -= Group_DataChanged;
				}
				group = value;

				if (group != null)
				{
					group.DataChanged += Group_DataChanged;
					group.AdviseIOPCDataCallback();
				}
			}
		}

		/// <summary>
		/// Runs the compiled enable logic each time it is read.
		/// </summary>
		public bool IsEnabled { get { return doc.EnableLogic.Execute<bool>(null); } }
		public OpcServer Server { get => server; set => server = value; }
		public IList<OPCUAItem> Items
		{
			get
			{
				return items;
			}
			set
			{
				if (items == value)
				{
					return;
				}
				items = value;
			}
		}

		public void Add(OPCUAItem item, bool updateItems)
		{
			try
			{
				OPCItemDef[] OPCItems = new OPCItemDef[1];
				// The client handle is the item's position: with updateItems it is the index the
				// item is about to take (3 existing items give handle 3), otherwise its current
				// index.
				OPCItems[0] = new OPCItemDef(item.ItemName, true, updateItems ? items.Count : items.IndexOf(item), VarEnum.VT_EMPTY);

				OPCItemResult[] errors;
				int result = 0;

				if (group != null)
				{
					result = group.AddItems(OPCItems, out errors);

					// On a failed HRESULT the method returns before the item is stored, so it is
					// missing from both items and ItemToTag.
					if (HRESULTS.Failed(result))
					{
						return;
					}

					// A result of 1 (S_FALSE) means the call partly succeeded, so the item is kept
					// but its tag quality is marked bad.
					if (result == 1)
					{
						item.Tag.Quality.ValueInt = QUALITY_BAD;
						RuntimeLogger.Log(MessageSeverity.WARN, RuntimeSource.ENGINE, string.Format(StringTable.OPC_Erro_AdicionarItem, item.ItemName, group.Name));
					}

					// A server handle is recorded only when a group exists, which keeps
					// ServerHandles aligned with items only if the group was set before items were
					// added.
					ServerHandles.Add(errors[0].HandleServer);
				}

				if (updateItems)
				{
					items.Add(item);
				}

				// Re-adding the same handle replaces the earlier tag instead of throwing.
				if (ItemToTag.ContainsKey(OPCItems[0].HandleClient))
				{
					ItemToTag.Remove(OPCItems[0].HandleClient);
				}
				ItemToTag.Add(OPCItems[0].HandleClient, item.Tag);
			}
			catch (Exception e)
			{
				RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.ENGINE, "Add Item Exception -- ", e);
			}
		}
		public void Remove(OPCUAItem item)
		{
			items.Remove(item);
		}

		public OPCUAItem GetItem(string itemName)
		{
			return items.FirstOrDefault(i => i.ItemName == itemName);
		}
		/// <summary>
		/// Clears the handle maps but leaves items, so Add must be called again for each item to
		/// rebuild them.
		/// </summary>
		public void ClearItemsInfo()
		{
			ItemToTag.Clear();
			ServerHandles.Clear();
		}

		void Group_DataChanged(object sender, DataChangeEventArgs e)
		{
			// Three cases: not paused and enabled applies the states now; disabled stores them in
			// lastStates; paused but enabled drops them.
			if (doc.Action != Actions.Pause)
			{
				if (IsEnabled)
				{
					UpdateTags(e.sts);
					return;
				}
			}

			if (IsEnabled)
			{
				return;
			}

			lastStates = e.sts;
		}

		/// <summary>
		/// For each returned state, looks up the tag by client handle, skips unknown handles, and
		/// on a read error marks the tag bad and logs.
		/// </summary>
		void UpdateTags(OPCItemState[] states)
		{
			foreach (var ret in states)
			{
				ITag ownerTag = null;

				if (ItemToTag.ContainsKey(ret.HandleClient))
				{
					ownerTag = ItemToTag[ret.HandleClient];

				}
				if (ownerTag == null)
					continue;

				if (!HRESULTS.Succeeded(ret.Error))
				{
					ownerTag.Quality.Value = QUALITY_BAD;
					RuntimeLogger.Log(MessageSeverity.DEBUG, RuntimeSource.OPCUA_READ,
						string.Format(StringTable.OPCGroup_ItemReadError, ownerTag.AtomicName, ret.Error));
					continue;
				}

				// The item is found by the handle's position among the dictionary keys, not by the
				// handle value itself.
				int iTag = ItemToTag.Keys.ToList().IndexOf(ret.HandleClient);

				if (items.Count > iTag)
				{
					OPCUAItem tag = items[iTag];
					// FromItemChanged is set only while the value and quality are assigned,
					// marking the change as coming from the server.
					tag.FromItemChanged = true;
					ownerTag.Value.ValueComm = ret.DataValue;

					// Server quality is copied on every successful read, so a bad quality set by
					// an earlier failed read or add is replaced.
					ownerTag.Quality.Value = ret.Quality;

					tag.FromItemChanged = false;

					RuntimeLogger.Log(MessageSeverity.DEBUG, RuntimeSource.OPCUA_READ,
						string.Format(StringTable.OPCGroup_ItemRead, ownerTag.AtomicName, tag.ItemName, ownerTag.Value.Value, ownerTag.Timestamp.Value, ownerTag.Quality.Value));
				}
			}
		}

		public void WriteItems()
		{
			string s;
			int error = 0;

			if (doc.Action == Actions.Stop)
			{
				return;
			}

			if (items.Count == 0)
			{
				return;
			}

			try
			{
				if (server != null)
				{
					if (group != null)
					{
						// Builds parallel arrays of server handles and current tag values, indexed
						// by item position, for a single write of every item.
						int[] servers = new int[items.Count];
						object[] vals = new object[items.Count];

						// The lock is taken on the items list object itself.
						var lista = items;
						lock (lista)
						{
							foreach (var item in items)
							{
								servers[items.IndexOf(item)] = ServerHandles[items.IndexOf(item)];
								vals[items.IndexOf(item)] = item.Tag.Value.Value;
							}
						}

						SERVERSTATUS statusServer;
						Server.GetStatus(out statusServer);

						// Nothing is written unless the server reports Running.
						if (statusServer.eServerState == OpcServerState.Running)
						{
							group.AdviseIOPCDataCallback();
							// Removing before adding keeps exactly one WriteCompleted handler
							// attached however many times this runs.
							group.WriteCompleted -= Group_WriteCompleted;
							group.WriteCompleted += Group_WriteCompleted;

							error = group.Write(servers, vals, 1, out _, out _);
							s = "OK";

							if (HRESULTS.Failed(error))
							{
								s = server.GetErrorString(error, 0);
								RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.ENGINE,
										string.Format(StringTable.OPCGroup_InitialWriteError, doc.FullName, s));
							}
						}
						else
							return;
					}
					else
						return;
				}
				else
				{
					return;
				}
			}
			catch (Exception e)
			{
				RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.ENGINE, "Write Exception -- " + string.Format(StringTable.OPCGroup_InitialWriteError, doc.FullName, e.Message));
			}
		}

		public void TagChanged(int iItem, object value)
		{
			if (doc.Action == Actions.Stop)
			{
				return;
			}

			// iItem must be a valid index into items and, through it, into ServerHandles.
			if (items.Count <= iItem)
				return;

			if (iItem < 0)
				return;

			OPCUAItem tag = items[iItem];

			string s;

			try
			{
				if (server != null)
				{
					if (group != null)
					{
						int[] servers = new int[1];
						object[] vals = new object[1];

						servers[0] = ServerHandles[iItem];
						vals[0] = value;

						SERVERSTATUS statusServer;
						Server.GetStatus(out statusServer);

						if (statusServer.eServerState == OpcServerState.Running)
						{
							// Writes block here while ten are pending; the count drops once each
							// write call returns.
							while (numThreadRequests >= 10)
							{
								Thread.Sleep(100);
							}

							group.AdviseIOPCDataCallback();

							group.WriteCompleted -= Group_WriteCompleted;
							group.WriteCompleted += Group_WriteCompleted;

							numThreadRequests++;

							// Compared after ToUpper, so any casing of "true" enables synchronous
							// mode.
							if (doc.SyncWrite.ToUpper() == "TRUE")
							{
								try
								{
									// Waits on the runtime-started semaphore when it exists; if
									// opening fails, the exception is swallowed and the write goes
									// ahead without waiting.
									Semaphore sem = Semaphore.OpenExisting("WaitSuiteRuntimeStarted".ToString());
									sem.WaitOne();
								}
								catch { }

								TagsUpdateHelper();
							}

							int result = group.Write(servers, vals, out _);
							s = "OK";

							if (HRESULTS.Failed(result))
							{
								s = server.GetErrorString(result, 0);
								RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.OPCUA_WRITE,
												string.Format(StringTable.OPCGroup_WriteError, tag.Tag.AtomicName, tag.ItemName, s));
							}

							// The pending count is lowered here, since the synchronous write raises
							// no completion callback.
							numThreadRequests--;
							return;
						}
						else
						{
							s = string.Format(StringTable.OPCDA_WriteError_ServerNotAvailable, server.ServerName);
							RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.OPCUA_WRITE,
													string.Format(StringTable.OPCGroup_WriteError, tag.Tag.AtomicName, tag.ItemName, s));
						}
					}
					else
						return;
				}
				else
				{
					return;
				}
			}
			catch (Exception e)
			{
				RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.OPCUA_WRITE, "Write Exception -- " +
					string.Format(StringTable.OPCDAGroup_Exception, tag.Tag.AtomicName, tag.ItemName, group?.Name), e);
			}

			// The success path returns earlier, so this log runs only after a server that was not
			// Running or after an exception.
			RuntimeLogger.Log(MessageSeverity.DEBUG, RuntimeSource.OPCUA_WRITE,
				string.Format(StringTable.OPCGroup_ItemWritten, tag.Tag.AtomicName, tag.ItemName, tag.Tag.Value.ValueString, tag.Tag.Timestamp.ValueString, tag.Tag.Quality.ValueString));
		}

		private void TagsUpdateHelper()
		{
			// Creates a named semaphore with count 0 and maximum 1; backslashes in the path become
			// slashes, so a path of a\b gives "OPCUAGroupTagChanged_a/b".
			new Semaphore(0, 1, string.Format(MUTEX_GROUP_NAME, this.doc.Path.Replace("\\", "/")));
		}

		private void Group_WriteCompleted(object sender, WriteCompleteEventArgs e)
		{
			// In synchronous mode, releases the runtime semaphore that TagChanged waited on.
			if (doc.SyncWrite.ToUpper() == "TRUE")
			{
				try
				{
					Semaphore sem = Semaphore.OpenExisting("WaitSuiteRuntimeStarted".ToString());
					sem.Release();
				}
				catch { }
			}

			// The handler detaches itself, so each later write has to attach it again.
			group.WriteCompleted -= Group_WriteCompleted;

			foreach (var retorno in e.res)
			{
				var handle = retorno.HandleClient;

				// Client handles are item positions; a handle out of range leaves the whole
				// method, so the pending count is not lowered for this callback.
				if (items.Count <= handle)
				{
					return;
				}

				if (handle < 0)
				{
					return;
				}

				try
				{
					OPCUAItem tag = items[handle];

					RuntimeLogger.Log(MessageSeverity.DEBUG, RuntimeSource.OPCUA_WRITE,
						string.Format(StringTable.OPCGroup_ItemWritten, tag.Tag.AtomicName, tag.ItemName, tag.Tag.Value.ValueString, tag.Tag.Timestamp.ValueString, tag.Tag.Quality.ValueString));

					int retCode = retorno.Error;

					if (retCode != 0)
					{
						var s = server.GetErrorString(retCode, 0);
						RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.OPCUA_WRITE,
											string.Format(StringTable.OPCGroup_WriteError, tag.Tag.AtomicName, tag.ItemName, s));
					}
				}
				catch (ArgumentOutOfRangeException) { }
			}

			numThreadRequests--;
		}

		public void EnableChanged()
		{
			var enable = IsEnabled;
			// If enabled but paused, the two values differ and nothing happens; if disabled, both
			// are false and the group is deactivated; if enabled and running, the group is
			// activated.
			var oldEnable = enable && (doc.Action != Actions.Pause);

			if (enable != oldEnable)
			{
				return;
			}

			if (server == null)
			{
				return;
			}

			Subscribe(server.ServerName, enable);

			if (!enable)
			{
				return;
			}
			// Stored states are replayed once and then cleared.
			if (lastStates == null)
			{
				return;
			}
			UpdateTags(lastStates);
			lastStates = null;
		}

		public void Subscribe(IEngine eng, string server, bool activate)
		{
			if (Doc.EnableLogic != null)
			{
				// Registers the enable logic with the engine for this group before the server-side
				// subscription.
				Doc.EnableLogic.Subscribe(eng, this, 2, activate);
			}

			Subscribe(server, activate);
		}

		public void Subscribe(string server, bool activate)
		{
			SERVERSTATUS statusServer;

			// Activation only switches the group on when the server is Running; any failure is
			// logged as a warning.
			if (activate)
			{
				try
				{
					Server.GetStatus(out statusServer);

					if (statusServer.eServerState == OpcServerState.Running)
					{
						if (group != null)
						{
							group.Active = true;
						}
					}
					else
					{
						RuntimeLogger.Log(MessageSeverity.WARN, RuntimeSource.OPC_SERVER, string.Format(StringTable.Server_Unavailable, server));
					}
				}
				catch (Exception)
				{
					RuntimeLogger.Log(MessageSeverity.WARN, RuntimeSource.OPC_SERVER, string.Format(StringTable.Server_Unavailable, server));
				}
				return;
			}

			// On deactivation the status call is outside the try, so a failure here reaches the
			// caller.
			Server.GetStatus(out statusServer);

			if (statusServer.eServerState == OpcServerState.Running)
			{
				try
				{
					if (group != null)
					{
						group.Active = false;
					}

					// Each item is unsubscribed after the group is switched off.
					foreach (var item in items)
					{
						item.Subscribe(null, this, false);
					}
				}
				catch (Exception)
				{
					RuntimeLogger.Log(MessageSeverity.WARN, RuntimeSource.OPC_SERVER, string.Format(StringTable.Server_Unavailable, server));
				}
			}
		}

		/// <summary>
		/// Disposes the document and every item; the group handler is detached only when a server
		/// was set.
		/// </summary>
		public void Dispose()
		{
			if (doc != null)
			{
				doc.Dispose();
				doc = null;
			}

			if (items != null)
			{
				foreach (var item in items)
				{
					item.Dispose();
				}
				items.Clear();
				items = null;
			}

			if (server != null)
			{
				server = null;
				if (group != null)
				{
					group.DataChanged -= Group_DataChanged;
					group = null;
				}
			}
		}
	}
}
