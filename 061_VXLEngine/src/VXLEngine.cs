/*
 * Connects tag definitions to remote servers through the PhiTCPIP client suite, using document
 * files to group the tags. Starting registers for tag collection changes, initializes the suite
 * with PhiLog as its log sink, then loads every document: one VXLServer per server address, one
 * group per document, and one item per matching tag or group item. After that, every server is
 * subscribed. Tag additions and removals are queued by VXLEngine_CollectionChanged and applied by
 * the next Reloading. ProcessTasks hands each document to its server on every cycle, and OnEvent
 * routes id 0 events to a group. The servers map (address to server) and docByName (upper-cased
 * compiled group name to document) are shared by all of these methods and are emptied by Stopping.
 */
using Kernel.Engine;
using Kernel;
using VXLEditor;
using Editors;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using Kernel.Tag;
using System.Diagnostics;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using Kernel.Tools;
using System.Collections;
using System.Collections.Generic;
using ConfigSuite;
using System.Linq;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;
using StringTable = ConfigSuite.Internationalization.StringTable;

namespace VXLEngine
{
    public class VXLEngine : AbstractEngine
    {
		/// <summary>
		/// Holds the delegate wrapping PhiLog that Starting passes to
		/// PhiTCPIPClientHandler.InitializeSuite.
		/// </summary>
		public PhiTCPIPLogCallback m_pfLogCallback;
		/// <summary>
		/// Keyed by ServerFullAddress. An entry is added only after the server's Connect call
		/// succeeds.
		/// </summary>
		private Dictionary<string, VXLServer> servers;
		/// <summary>
		/// Keyed by the upper-cased compiled group name. FAdd and FChange upper-case their lookup
		/// key too, so lookups ignore case.
		/// </summary>
		private Dictionary<string, VXLDocument> docByName;
		/// <summary>
		/// Tags added since the last reload. VXLEngine_CollectionChanged fills it and Reloading
		/// drains it through FAdd.
		/// </summary>
		private List<ITypeString> tagsN;
		/// <summary>
		/// Tags removed since the last reload. Reloading drains it through FChange before handling
		/// additions.
		/// </summary>
		private List<ITypeString> tagsC;
		/// <summary>
		/// Static, so every engine instance shares this one lock. It is taken only while
		/// LoadAllDocuments handles each document.
		/// </summary>
		private static readonly object _Token = new object();
		private bool _reloadOnTag = false;
		private IListenerRule _rule;
		
		protected override string WatchedDirectory
        {
            // A new editor is built on each read. Its directory is the base from which FAdd,
            // FChange and DocPropertyChanged compile group names.
            get { return new VXL_Editor().DocDirectory; }
        }

		protected override bool EnableReloadOnTagChange
        {
            get { return _reloadOnTag; }
        }

        public override string EngineName
        {
            get { return "VXL"; }
        }

		public VXLEngine() 
		{
			servers    = new Dictionary<string, VXLServer>  ();
			docByName  = new Dictionary<string, VXLDocument>();

			tagsN = new List<ITypeString>();
			tagsC = new List<ITypeString>();
		}
		
		public override bool ListensTagManagerChanges { get { return true; } }

		public override IListenerRule ListenerRule { get { return _rule; } }

		#region Starting and Reloading
		/// <summary>
		/// Registration comes before document loading, so tag changes that arrive while loading
		/// already go into the pending lists.
		/// </summary>
		protected override void Starting()
		{
			RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.STD, string.Format(StringTable.StartingEngine, "VXL"));

			TagManager.RegisterCollectionChanged(ListenerRule, VXLEngine_CollectionChanged);

			int initResult;

			m_pfLogCallback = new PhiTCPIPLogCallback(PhiLog);
			initResult = PhiTCPIPClientHandler.InitializeSuite(m_pfLogCallback);

			// A nonzero code is only logged. Documents are still loaded and servers still connect
			// through the suite.
			if( initResult != 0 )
            {
                RuntimeLogger.Log( LogLevel.MessageSeverity.Error, RuntimeSource.STD, string.Format( StringTable.VXLEngine_InitializeError, initResult ) );
            }

			LoadAllDocuments();

			base.Starting();

			RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.STD, string.Format(StringTable.StartedEngine, "VXL"));
		}

		/// <summary>
		/// Removed tags are handled before added ones. A tag that is in both lists therefore has
		/// its old item removed first and is then added again. Each list is replaced once it has
		/// been processed.
		/// </summary>
		protected override void Reloading()
		{
			RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.STD, string.Format(StringTable.ReloadingEngine, "VXL"));
			int i;
			if (tagsC.Count > 0)
            {
                for (i = 0; i < tagsC.Count; i++)
                {
                    // Queued entries that are not ITag are skipped without logging.
                    ITag c = tagsC[i] as ITag;
                    if (c != null)
                    {
                        FChange(c, c.CommUri);
                    }
                }

                tagsC = new List<ITypeString>();
            }

            if (tagsN.Count > 0)
            {
                for (i = 0; i < tagsN.Count; i++)
                {
                    ITag n = tagsN[i] as ITag;
                    if (n != null)
                    {
                        // reload is true because the servers were already subscribed at load time,
                        // so the new item has to subscribe itself.
                        FAdd(n, n.CommUri,true);
                    }
                }

                tagsN = new List<ITypeString>();
            }

			base.Reloading();

			RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.STD, string.Format(StringTable.ReloadedEngine, "VXL"));
		}
		#endregion

		private void LoadAllDocuments()
        {
			VXL_Editor editor = new VXL_Editor();
			IList<ITypeString> tags;
			VXLServer server;

			// Both maps are emptied, so each load rebuilds every server and group from scratch.
			docByName.Clear();

			servers.Clear();

			// Sorted by ServerFullAddress using LINQ
            IEnumerable<VXLDocument> enumerable = editor.LoadAllDocuments().Cast<VXLDocument>().OrderBy(doc => doc.ServerFullAddress);
            List<VXLDocument> allDocuments = enumerable.ToList();
			// The engine's tags are fetched once and then matched against each document in turn.
			tags = TagManager.RetrieveEngineTags(ListenerRule);
				
			List<VXLDocument>.Enumerator enumerator = allDocuments.GetEnumerator();
			while (enumerator.MoveNext())
			{
				VXLDocument doc = enumerator.Current;
				bool lockWasTaken = false;
				try
				{
					/**Apartamos el codigo concurrente del resto de hilos para asegurarnos que la estructura de datos estará consistente*/
					Monitor.Enter(_Token, ref lockWasTaken);

					if (servers.ContainsKey(doc.ServerFullAddress))
					{
						server = servers[doc.ServerFullAddress];
					}
					else
					{
						server = new VXLServer(doc);

						// continue still runs the finally block, so the lock is released. This
						// document is skipped and no server is recorded for its address.
						if (!server.Connect())
							continue;

						//Agregamos el doc.serverFullAddress a la variable
						servers.Add(doc.ServerFullAddress, server);
					}

					// When a group cannot be added, the server is disconnected and removed from
					// the map only if no earlier loaded document uses it; otherwise only this
					// document is skipped.
					if (!server.AddGroup(doc))
					{
						// Example: documents A and B share address X and A loaded successfully. If
						// B's group fails, X stays because A uses it. If A had failed first, X
						// would be disconnected, and B would create a new server for X.
						if (!docByName.Values.Any(d => d.ServerFullAddress == doc.ServerFullAddress))
						{
							server.Disconnect();
							//Quitamos el doc.serverFullAddress a la variable.
							servers.Remove(doc.ServerFullAddress);
						}
						continue;
					}

					// Add throws if two documents compile to the same upper-cased name.
					string compiledGroupNameDoc = Paths.ReturnCompiledGroupName(doc.FullName, doc.Editor.DocDirectory);
					docByName.Add(compiledGroupNameDoc.ToUpper(), doc);

					for (int i = 0; i < tags.Count; i++)
					{
						ITag tag = tags[i] as ITag;
						// The tag's group is compiled against the same directory and compared
						// ignoring case, matching how the docByName keys are formed.
						string compiledGroupNameVxl = Paths.ReturnCompiledGroupName(tag.CommUri.Group, doc.Editor.DocDirectory);
						
						if(compiledGroupNameDoc.Equals(compiledGroupNameVxl,StringComparison.CurrentCultureIgnoreCase))
						{
							// reload is left false here, because the loop at the end of this
							// method subscribes the whole server instead.
							FAdd(tag, tag.CommUri);
						}
					}

					// A document without group items stays in docByName, but it skips the
					// PropertyChanged hookup below.
					if (doc.GroupItems == null)
						continue;

					IEnumerator<IGroupItem> enumerator2 = doc.GroupItems.GetEnumerator();
					try
					{
						while (enumerator2.MoveNext())
						{
							FAdd(enumerator2.Current.Tag, enumerator2.Current.CommUri);
						}
					}
					finally
					{
						if (enumerator2 != null)
							enumerator2.Dispose();
					}

					// Later changes to the document's Action are passed to its group by
					// DocPropertyChanged.
					doc.PropertyChanged += DocPropertyChanged;
				}
				finally
				{/**Liberamos el codigo concurrente para que el resto de hilos volvean a usar el diccionario de documentos sin problemas de consistencia*/
					if (lockWasTaken)
						Monitor.Exit(_Token);
				}
			}

			// Subscription happens only after every group and item has been added.
			foreach (VXLServer _server in servers.Values)
				_server.Subscribe(this, true);
        }

		/// <summary>
		/// Resolves the tag's group to a document, that document to its server, and then the
		/// server's group. At the first missing link it logs an invalid address with the tag name
		/// and adds nothing.
		/// </summary>
		private void FAdd(ITag i, ICommURI c, bool reload = false)
        {
            string compiledGroupName = Paths.ReturnCompiledGroupName(c.Group, this.WatchedDirectory);

            if (!docByName.ContainsKey(compiledGroupName.ToUpper()))
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.STD, StringTable.VXLEngine_InvalidAddress + i.Name.ValueString);
                return;
            }

            VXLDocument vxlDocument = docByName[compiledGroupName.ToUpper()];

            if (vxlDocument is null) 
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.STD, StringTable.VXLEngine_InvalidAddress + i.Name.ValueString);
                return;
            }

            VXLServer server = servers[vxlDocument.ServerFullAddress];
            if (server is null) 
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.STD, StringTable.VXLEngine_InvalidAddress + i.Name.ValueString);
                return;
            }
            VXLGroup vxlGroup = server.GetGroup(Paths.ReturnCompiledGroupName(vxlDocument.FullName, this.WatchedDirectory));

            if (vxlGroup is null)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.STD, StringTable.VXLEngine_InvalidAddress + i.Name.ValueString);
                return;
            }

            // Adición del nuevo item
            VXLItem vxlItem = new VXLItem(i, c.Item);
            // The new item takes the document's current Action. Later changes reach it only
            // through DocPropertyChanged on the group.
            vxlItem.Action = vxlDocument.Action;
            server.AddItemGroup(vxlGroup, vxlItem);

            if (reload)                        
                vxlItem.Subscribe( this, vxlGroup, true );            
        }

		/// <summary>
		/// Uses the same lookup chain as FAdd, then removes the item named in the URI from its
		/// group and unsubscribes it.
		/// </summary>
		private void FChange(ITag i, ICommURI c)
		{
			string compiledGroupName = Paths.ReturnCompiledGroupName(c.Group, WatchedDirectory);
			if (!docByName.ContainsKey(compiledGroupName.ToUpper()))
			{
				RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.STD, StringTable.VXLEngine_InvalidAddress + i.Name.ValueString);
				return;
			}

			VXLDocument vxlDocument = docByName[compiledGroupName.ToUpper()];

			if (vxlDocument == null)
			{
				RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.STD, StringTable.VXLEngine_InvalidAddress + i.Name.ValueString);
				return;
			}

			VXLServer server = servers[vxlDocument.ServerFullAddress];
			if (server == null)
			{
				RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.STD, StringTable.VXLEngine_InvalidAddress + i.Name.ValueString);
				return;
			}

			VXLGroup vxlGroup = server.GetGroup(Paths.ReturnCompiledGroupName(vxlDocument.FullName, WatchedDirectory));

			if (vxlGroup == null)
			{
				RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.STD, StringTable.VXLEngine_InvalidAddress + i.Name.ValueString);
				return;
			}

			// The item is found by the item part of the tag's URI.
			VXLItem vxlItem = vxlGroup.getItem(c.Item);

			// Eliminación del viejo item
			server.RemoveItemGroup(vxlGroup, vxlItem);
			vxlItem.Subscribe(this, vxlGroup, false);
		}

		/// <summary>
		/// Reacts only to the "Action" property. Other property names and senders that are not
		/// VXLDocument are ignored.
		/// </summary>
		private void DocPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			VXLDocument doc;
			VXLServer server;
			VXLGroup group;
			if (!e.PropertyName.Equals("Action"))
			{
				return;
			}
			doc = sender as VXLDocument;
			if (doc == null)
				return;
			if (servers.ContainsKey(doc.ServerFullAddress))
			{
				server = servers[doc.ServerFullAddress];
				if (server == null)
					return;
				group = server.GetGroup(Paths.ReturnCompiledGroupName(doc.FullName, WatchedDirectory));
				if (group == null)
					return;

				group.DocActionChanged(doc.Action);

			}
		}

		/// <summary>
		/// Servers are unsubscribed while the map still holds them. The suite is uninitialized only
		/// after the engine's maps are emptied.
		/// </summary>
		protected override void Stopping()
        {
            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.STD, string.Format(StringTable.StoppingEngine, "VXL"));

            foreach (VXLServer _server in servers.Values)
				_server.Subscribe(this, false);

            docByName.Clear();
            TagManager.UnregisterCollectionChanged(ListenerRule, VXLEngine_CollectionChanged);

            servers.Clear();

			PhiTCPIPClientHandler.Uninitialize();

			base.Stopping();

			RuntimeLogger.Log( LogLevel.MessageSeverity.Local, RuntimeSource.STD, string.Format( StringTable.StoppedEngine, "VXL" ) );
        }

        /// <summary>
        /// A server is called once for each of its documents, so a server shared by three documents
        /// gets Process three times per cycle. Documents whose address has no server entry are
        /// skipped.
        /// </summary>
        public override void ProcessTasks()
        {
			base.ProcessTasks();

			Dictionary<string, VXLDocument>.ValueCollection.Enumerator enumerator = docByName.Values.GetEnumerator();
			while (enumerator.MoveNext())
			{
				VXLDocument doc = enumerator.Current;
				if (!servers.ContainsKey(doc.ServerFullAddress))
					continue;
				servers[doc.ServerFullAddress].Process(doc);
			}
			enumerator.Dispose();
        }

        /// <summary>
        /// Events whose source belongs to this engine are ignored. Id 0 expects Info to be an
        /// object array holding a group followed by an item. Any other id is ignored.
        /// </summary>
        public override void OnEvent(IEvent ev)
        {
			VXLItem vxlItem;
			VXLGroup vxlGroup;
			object[] objects;

			if( ev.From is not null && object.ReferenceEquals( ev.From.Engine, this ) )
				return;

			switch ( ev.Id )
            {
				case 0:
					objects = ev.Info as object[];
					if ( objects is null )
					{
						RuntimeLogger.LogInvalidEvent( LogLevel.MessageSeverity.Warning, RuntimeSource.STD, ev );
						break;
					}
					else
					{
						vxlGroup = objects[0] as VXLGroup;
						vxlItem  = objects[1] as VXLItem;

						if ( vxlGroup is null || vxlItem is null )
						{
							RuntimeLogger.LogInvalidEvent( LogLevel.MessageSeverity.Warning, RuntimeSource.STD, ev );
							break;
						}

						vxlGroup.TagChanged(vxlItem);
					}

				break;

				default:
				break;
            }
        }

		// Tag manager changed.
		private void VXLEngine_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// NewItems[0] and OldItems[0] each carry a whole list of tags, and only that first
			// entry is read. Actions other than Add and Remove only set the change flag.
			_tagListChanged = true;
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				for (int i = 0; i < ((IList<ITypeString>)e.NewItems[0]).Count; i++)
				{
					ITypeString itemToAdd = ((IList<ITypeString>)e.NewItems[0])[i];
					tagsN.Add(itemToAdd);
				}
				return;
			}
			if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				for (int i = 0; i < ((IList<ITypeString>)e.OldItems[0]).Count; i++)
				{
					ITypeString itemToDelete = ((IList<ITypeString>)e.OldItems[0])[i];
					tagsC.Add(itemToDelete);
				}
				return;
			}
		}

		/// <summary>
		/// Target of the suite's log callback. Each message is logged at Local severity.
		/// </summary>
		public void PhiLog( string sLog )
		{
			RuntimeLogger.Log( LogLevel.MessageSeverity.Local, RuntimeSource.STD, sLog );
		}

    }
}
