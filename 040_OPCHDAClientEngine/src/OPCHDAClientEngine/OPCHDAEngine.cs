/*
 * Runs an engine that links project tags to OPC HDA servers. On start it loads every OPC HDA
 * document, opens one HdaClientBridge per server and remote-PC pair, and subscribes to each
 * document's trigger tag. A trigger change arrives in OnEvent, which collects the engine tags
 * bound to that document, numbers them and, depending on the document's Action, either reads
 * history into them or inserts their current values into the server. Reads pack the document and
 * item index into one transaction id, and asynchronous results come back through
 * DataChangedHandler, which finds the pending item by that id and writes the values into the tag
 * or vector. _Documents, _DocumentsIndex and _ServerslUsed are shared by all these paths and are
 * filled by Starting and Reloading.
 */
using ConfigSuite.Internationalization;
using Editors;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using OPCHDAClientEditor;
using Opc.Hda.Bridge;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Threading;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace OPCHDAClientEngine
{
    public class OPCHDAEngine : AbstractEngine
    {
        #region Private Variables

        /// <summary>
        /// Id given to trigger events created in SubscribeTrigger; OnEvent uses it to tell them
        /// apart from document events.
        /// </summary>
        private const int TriggerEventId = 1;
        /// <summary>
        /// Id of events whose Info carries an OPCHDADocument; OnEvent answers them by calling
        /// EnableChanged on that document.
        /// </summary>
        private const int DocumentEventId = 2;

        /// <summary>
        /// Quality written by UpdateValues when the server was reached but returned no usable
        /// value.
        /// </summary>
        private const int QualityBad = 0;
        /// <summary>
        /// Quality written by UpdateValues when no connection to the server could be made.
        /// </summary>
        private const int QualityNotConnected = 8;

        /// <summary>
        /// Trigger events keyed by document Path, kept so that unsubscribing can hand the same
        /// event object back to the trigger tag.
        /// </summary>
        private Dictionary<string, ITagEvent> _rootIncomingEvents;

        //Dictionary<OPCHdaServerId,HdaClientBridge>
        private Dictionary<string, HdaClientBridge> _ServerslUsed;

        //Dictionary<OPCDocumentName,OPCHDADocument>
        private Dictionary<string, OPCHDADocument> _Documents;

        //Dictionary<OPCDocumentFullName,OPCHDADocumentIndex>
        private Dictionary<string, int> _DocumentsIndex;

        //Dictionary<OPCHDADocumentIndex,Dictionary<OPCHDAItemIndex,OPCHDAItemValue>>
        private Dictionary<int, Dictionary<int, ITypeString>> _ItemsRead;

        //Dictionary<OPCHDADocumentIndex,Dictionary<OPCHDAItemIndex,OPCHDAItemValue>>
        private Dictionary<int, Dictionary<int, ITypeString>> _ItemsWritten;

        /// <summary>
        /// Set by DataChangedHandler once _ItemsRead is empty and cleared at the start of every
        /// OnEvent; while true, Read and DataChangedHandler do nothing.
        /// </summary>
        private bool _readsCompleted;
        /// <summary>
        /// Created lazily by the ListenerRule property and then reused, so registration,
        /// unregistration and tag retrieval all use one instance.
        /// </summary>
        private IListenerRule _listenerRule;

        #endregion Private Variables

        #region OnUpdateMTVDynamic

        /// <summary>
        /// Backing delegate for UpdateMTVDynamicEvent; it is static, so every engine instance
        /// shares the same set of handlers.
        /// </summary>
        private static UpdateMTVDynamicHandler _updateMTVDynamicEvent;
        public static event UpdateMTVDynamicHandler UpdateMTVDynamicEvent
        {
            // Adds without a lock: the handler is combined into a snapshot of the delegate, and
            // CompareExchange stores the result only if no other thread has replaced the field
            // since the snapshot was taken; otherwise the loop retries with the newer value.
            add
            {
                UpdateMTVDynamicHandler newEvent, oldEvent = _updateMTVDynamicEvent;
                do
                {
                    newEvent = oldEvent;
                    UpdateMTVDynamicHandler updated = (UpdateMTVDynamicHandler)Delegate.Combine(newEvent, value);
                    oldEvent = Interlocked.CompareExchange(ref _updateMTVDynamicEvent, updated, newEvent);
                } while (oldEvent != newEvent);
            }
            // Removes in the same compare-and-retry way as add, so a concurrent add or remove is
            // never lost.
            remove
            {
                UpdateMTVDynamicHandler newEvent, oldEvent = _updateMTVDynamicEvent;
                do
                {
                    newEvent = oldEvent;
                    UpdateMTVDynamicHandler updated = (UpdateMTVDynamicHandler)Delegate.Remove(newEvent, value);
                    oldEvent = Interlocked.CompareExchange(ref _updateMTVDynamicEvent, updated, newEvent);
                } while (oldEvent != newEvent);
            }
        }

        /// <summary>
        /// Raised by UpdateValues after a dynamic vector has grown, passing the tag name so
        /// listeners can refresh their view of its size.
        /// </summary>
        public void OnUpdateMTVDynamic(string tagName)
        {
            if (_updateMTVDynamicEvent != null)
                _updateMTVDynamicEvent(tagName);
        }

        /// <summary>
        /// Registers a handler so that repeated registration of the same method does not stack up;
        /// when other handlers exist, entries with the same method are removed first. The field is
        /// updated directly here, not through the compare-exchange accessors.
        /// </summary>
        public static void RegisterOnUpdateMTVDynamic(UpdateMTVDynamicHandler handler)
        {
            if (_updateMTVDynamicEvent == null)
            {
                _updateMTVDynamicEvent += handler;
                return;
            }

            UnregisterOnUpdateMTVDynamic(handler);
            _updateMTVDynamicEvent += handler;
        }

        /// <summary>
        /// Walks the invocation list and, for each entry whose Method equals the handler's Method,
        /// subtracts the given handler once; entries with a different method are left alone.
        /// </summary>
        public static void UnregisterOnUpdateMTVDynamic(UpdateMTVDynamicHandler handler)
        {
            if (_updateMTVDynamicEvent != null)
            {
                Delegate[] list = _updateMTVDynamicEvent.GetInvocationList();
                for (int i = 0; i < list.Length; i++)
                {
                    if (list[i].Method == handler.Method)
                    {
                        _updateMTVDynamicEvent -= handler;
                    }
                }
            }
        }

        #endregion OnUpdateMTVDynamic

        /// <summary>
        /// Creates empty containers so that the collections exist before Starting fills them.
        /// </summary>
        public OPCHDAEngine()
        {
            _rootIncomingEvents = new Dictionary<string, ITagEvent>();
            _ServerslUsed = new Dictionary<string, HdaClientBridge>();
            _Documents = new Dictionary<string, OPCHDADocument>();
            _DocumentsIndex = new Dictionary<string, int>();
            _ItemsRead = new Dictionary<int, Dictionary<int, ITypeString>>();
            _ItemsWritten = new Dictionary<int, Dictionary<int, ITypeString>>();
        }

        #region Private Methods

        /// <summary>
        /// Creates the server and document structures
        /// </summary>
        private void BuildDocumentStructs()
        {
            _ServerslUsed = new Dictionary<string, HdaClientBridge>();
            _Documents = new Dictionary<string, OPCHDADocument>();
            _DocumentsIndex = new Dictionary<string, int>();
        }

        /// <summary>
        /// Connects to all servers present in this project
        /// </summary>
        private void ConnectServers()
        {
            BuildDocumentStructs();

            lock (_ServerslUsed)
            {
                _ServerslUsed.Clear();
            }

            lock (_Documents)
            {
                _Documents.Clear();
            }

            _DocumentsIndex.Clear();

            IList<IDocument> documents = new OPCHDAEditor().LoadAllDocuments();

            int i = 0;
            // The cast inside foreach means every loaded document must be an OPCHDADocument, or
            // the loop throws InvalidCastException.
            foreach (OPCHDADocument d in documents)
            {
                d.BuildDll(true);
                d.Subscribe(this, true);

                string OPCServerProgID = d.contract.OPCHDASerialization.Server;

                if (d.contract.OPCHDASerialization.RemotePC.Length > 0)
                    OPCServerProgID += ":" + d.contract.OPCHDASerialization.RemotePC;

                // Only the first document naming a given server key creates and connects a bridge;
                // later documents reuse it.
                if (!_ServerslUsed.ContainsKey(OPCServerProgID))
                {
                    lock (_ServerslUsed)
                    {
                        HdaClientBridge server = new HdaClientBridge(d.GetServer(), d.GetRemotePC());
                        _ServerslUsed.Add(OPCServerProgID, server);
                        BuildDocumentStructsServer(server);
                    }
                }

                // The compiled group name is the key used by _DocumentsIndex, _Documents, Read and
                // InsertReplace, so all of them must build it the same way; a second document with
                // the same name makes Add throw.
                string docFullName = Paths.ReturnCompiledGroupName(d.FullName, d.Editor.DocDirectory);

                _DocumentsIndex.Add(docFullName, i);

                lock (_Documents)
                {
                    _Documents.Add(docFullName, d);
                }

                i++;
            }
        }

        /// <summary>
        /// Connects the server and registers the data change handler
        /// </summary>
        private void BuildDocumentStructsServer(HdaClientBridge server)
        {
            if (server == null)
                return;

            MethodInfo method = this.GetType().GetMethod("DataChangedHandler");
            server.ConnectAndRegister(method, this);
        }

        /// <summary>
        /// Puts item at items[docIndex][itemIndex], creating the inner map on first use and
        /// replacing any item already at that index, so calling it again for the same slot
        /// overwrites rather than throws.
        /// </summary>
        private static void StoreItem(Dictionary<int, Dictionary<int, ITypeString>> items, int docIndex, int itemIndex, ITypeString item)
        {
            if (!items.ContainsKey(docIndex))
                items.Add(docIndex, new Dictionary<int, ITypeString>());

            if (items[docIndex].ContainsKey(itemIndex))
                items[docIndex].Remove(itemIndex);

            items[docIndex].Add(itemIndex, item);
        }

        #endregion Private Methods

        #region Protected Methods

        /// <summary>
        /// Directory that the base engine watches for this driver's documents.
        /// </summary>
        protected override string WatchedDirectory { get { return "Driver\\OPC HDA Client"; } }

        /// <summary>
        /// The order matters: ConnectServers fills _Documents, and SubscribeTriggers walks
        /// _Documents, so triggers can only be subscribed after the servers and documents are
        /// loaded.
        /// </summary>
        protected override void Starting()
        {
            RuntimeLogger.Log(MessageSeverity.Info, RuntimeSource.OpcHDAClientEngine, string.Format(StringTable.StartingEngine, "OPC HDA Client"));

            TagManager.RegisterCollectionChanged(ListenerRule, new NotifyCollectionChangedEventHandler(CollectionChanged));

            ConnectServers();
            SubscribeTriggers(true);

            base.Starting();
            RuntimeLogger.Log(MessageSeverity.Info, RuntimeSource.OpcHDAClientEngine, string.Format(StringTable.StartedEngine, "OPC HDA Client"));
        }

        /// <summary>
        /// Syncs _Documents with the documents now on disk without touching documents that are
        /// still present. Removed documents are unsubscribed from both the engine and their
        /// trigger, new ones are built, subscribed and given a bridge if their server key is new,
        /// and then every entry in _DocumentsIndex is renumbered from 0.
        /// </summary>
        protected override void Reloading()
        {
            RuntimeLogger.Log(MessageSeverity.Info, RuntimeSource.OpcHDAClientEngine, string.Format(StringTable.ReloadingEngine, "OPC HDA Client"));

            lock (_Documents)
            {
                IList<IDocument> documents = new OPCHDAEditor().LoadAllDocuments();
                IList<string> docsToErase = new List<string>();

                // Removals are only collected here, because removing from _Documents while
                // enumerating its Values would throw.
                foreach (OPCHDADocument document in _Documents.Values)
                {
                    if (documents.FirstOrDefault(d => d.FullName == document.FullName) == null)
                    {
                        string docFullName = Paths.ReturnCompiledGroupName(document.FullName, document.Editor.DocDirectory);
                        document.Subscribe(this, false);
                        SubscribeTrigger(document, false);
                        docsToErase.Add(docFullName);
                    }
                }

                foreach (OPCHDADocument d in documents)
                {
                    string docFullName = Paths.ReturnCompiledGroupName(d.FullName, d.Editor.DocDirectory);

                    if (_Documents.ContainsKey(docFullName))
                        continue;

                    d.BuildDll(true);
                    d.Subscribe(this, true);

                    string OPCServerProgID = d.contract.OPCHDASerialization.Server;

                    if (d.contract.OPCHDASerialization.RemotePC.Length > 0)
                        OPCServerProgID += ":" + d.contract.OPCHDASerialization.RemotePC;

                    if (!_ServerslUsed.ContainsKey(OPCServerProgID))
                    {
                        lock (_ServerslUsed)
                        {
                            HdaClientBridge server = new HdaClientBridge(d.GetServer(), d.GetRemotePC());
                            _ServerslUsed.Add(OPCServerProgID, server);
                            BuildDocumentStructsServer(server);
                        }
                    }

                    // A placeholder index; the renumbering loop below sets the real value.
                    _DocumentsIndex.Add(docFullName, 0);
                    _Documents.Add(docFullName, d);
                }

                foreach (string item in docsToErase)
                {
                    _DocumentsIndex.Remove(item);
                    _Documents.Remove(item);
                }

                // Gives the documents consecutive indexes 0, 1, 2… in the dictionary's key order.
                // With three documents left after a removal, they get 0, 1 and 2, so the index
                // stays dense and fits the 16-bit part of a transaction id.
                int index = 0;
                for (int i = 0; i < _DocumentsIndex.Keys.Count; i++)
                {
                    string key = _DocumentsIndex.Keys.ElementAt(i);
                    _DocumentsIndex[key] = index;
                    index++;
                }
            }

            base.Reloading();
            RuntimeLogger.Log(MessageSeverity.Info, RuntimeSource.OpcHDAClientEngine, string.Format(StringTable.ReloadedEngine, "OPC HDA Client"));
        }

        /// <summary>
        /// Unregisters from tag-list changes, disconnects and releases every bridge, then
        /// unsubscribes triggers and closes every document. _ServerslUsed is set to null
        /// afterwards, so no path that uses it may run until Starting rebuilds it.
        /// </summary>
        protected override void Stopping()
        {
            RuntimeLogger.Log(MessageSeverity.Info, RuntimeSource.OpcHDAClientEngine, string.Format(StringTable.StoppingEngine, "OPC HDA Client"));

            TagManager.UnregisterCollectionChanged(ListenerRule, new NotifyCollectionChangedEventHandler(CollectionChanged));

            lock (_ServerslUsed)
            {
                foreach (HdaClientBridge s in _ServerslUsed.Values)
                {
                    s.UnregisterAndDisconnect();
                    s.ReleaseResources();
                }
                _ServerslUsed.Clear();
            }

            _ServerslUsed = null;

            lock (_Documents)
            {
                // Triggers are unsubscribed while the documents are still open and in _Documents,
                // because SubscribeTriggers walks that collection.
                SubscribeTriggers(false);

                foreach (OPCHDADocument d in _Documents.Values)
                {
                    d.Subscribe(this, false);
                    d.ClearExpression();
                    d.Close();
                }
                _Documents.Clear();
            }

            base.Stopping();
            RuntimeLogger.Log(MessageSeverity.Info, RuntimeSource.OpcHDAClientEngine, string.Format(StringTable.StoppedEngine, "OPC HDA Client"));
        }

        #endregion Protected Methods

        public override void ProcessTasks()
        {
            base.ProcessTasks();
        }

        /// <summary>
        /// Handles trigger events and document events. A trigger event first checks that it belongs
        /// to this engine and to the document's own trigger tag, then gathers the engine tags bound
        /// to that document under consecutive item indexes, and reads them when the Action is
        /// "Read" or inserts them otherwise. Each call resets _readsCompleted so that a new round
        /// of reads can run.
        /// </summary>
        public override void OnEvent(IEvent ev)
        {
            _readsCompleted = false;

            int eventId = ev.Id;

            if (eventId == TriggerEventId)
            {
                // Info is the two-element array { engine, document } built by SubscribeTrigger.
                object[] info = ev.Info as object[];
                OPCHDAEngine engine = info[0] as OPCHDAEngine;
                OPCHDADocument document = info[1] as OPCHDADocument;

                // Documents whose Expression is false ignore the trigger.
                if (document != null && !document.Expression)
                    return;

                var properties = document.contract.OPCHDASerialization;
                bool isRead = properties.Action == "Read";

                if (engine == null || engine != this)
                    return;

                // Events raised by this engine itself are ignored, so writes the engine makes to
                // tags do not re-trigger it.
                if (ev.From != null && ev.From.Engine == this)
                    return;

                ITag triggerTag = (ev as ITagEvent).Tag as ITag;
                // The trigger name and the tag's AtomicName are compared case-insensitively by
                // upper-casing both.
                if (properties.Trigger.ToUpper() != triggerTag.AtomicName.ToUpper())
                    return;

                IList<ITypeString> tags = TagManager.RetrieveEngineTags(ListenerRule);
                string docName = Paths.ReturnCompiledGroupName(document.FullName, document.Editor.DocDirectory);
                int docIndex = _DocumentsIndex[docName];
                // Counts only the tags that match this document, so the items stored for one
                // document get indexes 0, 1, 2… in the order TagManager returns them.
                int itemIndex = 0;

                if (tags != null)
                {
                    for (int i = 0; i < tags.Count; i++)
                    {
                        ITypeString item = tags[i];

                        if (item is ITag tag)
                        {
                            // commTagName is element 9 of the tag's Comm string split on '-', and
                            // tagName is the part of the full name after the last '/' (or the
                            // whole name if there is none).
                            string commTagName = StringLine.GetElement(tag.Comm.ValueString, 9, '-');
                            string tagName = tag.Name.ValueString.Remove(0, tag.Name.ValueString.LastIndexOf('/') + 1);
                            string group = tag.CommUri.Group;

                            // Only the last path segment of the group is compared with the
                            // document name; for example "Folder\\Sub/Doc1" becomes "Doc1".
                            if (group.Contains("\\") || group.Contains("/"))
                            {
                                string[] parts = group.Split(new char[] { '\\', '/' });
                                group = parts[parts.Length - 1];
                            }

                            // A tag is kept when it belongs to the OPC HDA server type, its group
                            // equals the document's FullNameDocument, and commTagName equals
                            // either its AtomicName or its short name, ignoring case.
                            if (tag.CommUri.Server == ServerType.OPC_HDA.ToString()
                                && group == document.FullNameDocument
                                && (commTagName.Equals(tag.AtomicName, StringComparison.CurrentCultureIgnoreCase)
                                    || commTagName.Equals(tagName, StringComparison.CurrentCultureIgnoreCase)))
                            {
                                StoreItem(isRead ? _ItemsRead : _ItemsWritten, docIndex, itemIndex, tag);
                                itemIndex++;
                            }
                        }
                        else if (item is DynamicVector vector)
                        {
                            string group = vector.CommUri.Group;

                            if (group.Contains("\\") || group.Contains("/"))
                            {
                                string[] parts = group.Split(new char[] { '\\', '/' });
                                group = parts[parts.Length - 1];
                            }

                            // Dynamic vectors are matched on server type and group only, with no
                            // name check.
                            if (vector.CommUri.Server == ServerType.OPC_HDA.ToString()
                                && group == document.FullNameDocument)
                            {
                                StoreItem(isRead ? _ItemsRead : _ItemsWritten, docIndex, itemIndex, vector);
                                itemIndex++;
                            }
                        }
                    }
                }

                // Reads leave the items in _ItemsRead; a synchronous read or an async error fires
                // no removal, while DataChangedHandler removes each item as its result arrives.
                if (isRead)
                {
                    Dictionary<int, ITypeString> itemsToRead;
                    if (_ItemsRead.TryGetValue(docIndex, out itemsToRead))
                    {
                        foreach (KeyValuePair<int, ITypeString> item in itemsToRead)
                        {
                            Read(docName, item.Key, item.Value);
                        }
                    }
                }
                else
                {
                    Dictionary<int, ITypeString> itemsToWrite;
                    if (_ItemsWritten.TryGetValue(docIndex, out itemsToWrite))
                    {
                        // Writes drain the document's map one item at a time and then drop the
                        // document entry, so every trigger writes the tags gathered for it only
                        // once.
                        while (itemsToWrite.Count > 0)
                        {
                            KeyValuePair<int, ITypeString> item = itemsToWrite.ElementAt(0);
                            InsertReplace(docName, item.Key, item.Value);
                            itemsToWrite.Remove(item.Key);
                        }

                        _ItemsWritten.Remove(docIndex);
                    }
                }
            }
            else if (eventId == DocumentEventId)
            {
                // For document events Info is the document itself; any other payload is logged as
                // an invalid event.
                OPCHDADocument document = ev.Info as OPCHDADocument;

                if (document == null)
                {
                    RuntimeLogger.LogInvalidEvent(MessageSeverity.Warning, RuntimeSource.OpcHDAClientEngine, ev);
                    return;
                }

                document.EnableChanged();
            }
        }

        #region TimeExecution

        /// <summary>
        /// Subscribes or unsubscribes this engine to changes of the document's trigger tag. The
        /// trigger name is normalised to exactly one leading '@' for the enumerator, which finds
        /// the owning TagManager; if there is none, nothing is done. On subscribe a fresh
        /// asynchronous event carrying { this, document } replaces any event stored for the
        /// document's Path; on unsubscribe the stored event is taken out and handed back to the
        /// tag.
        /// </summary>
        private void SubscribeTrigger(OPCHDADocument document, bool subscribe)
        {
            if (_rootIncomingEvents == null)
                _rootIncomingEvents = new Dictionary<string, ITagEvent>();

            var properties = document.contract.OPCHDASerialization;

            string trigger = properties.Trigger;
            if (trigger.StartsWith("@"))
                trigger = trigger.Substring(1);

            // The enumerator must be disposed on every return, which each branch below does.
            GeneralTagEnumerator tagEnumerator = new GeneralTagEnumerator("@" + trigger, null);

            if (!tagEnumerator.MoveNext())
            {
                tagEnumerator.Dispose();
                return;
            }

            TagManager manager = TagManager.GetManagerFromTagName(tagEnumerator.Current.MainTag);
            if (manager == null)
            {
                tagEnumerator.Dispose();
                return;
            }

            ITag triggerTag = manager.GetTag(properties.Trigger, false);

            if (subscribe)
            {
                ITagEvent triggerEvent = CreateEvent(EngEventType.Simple, TagEventType.Asynchronous) as ITagEvent;
                triggerEvent.Id = TriggerEventId;
                triggerEvent.Tag = triggerTag;
                triggerEvent.Info = new object[] { this, document };

                _rootIncomingEvents[document.Path] = triggerEvent;
                triggerTag.Value.Subscribe(_rootIncomingEvents[document.Path], subscribe, false);
            }
            else if (_rootIncomingEvents != null)
            {
                ITagEvent triggerEvent = null;

                if (_rootIncomingEvents.ContainsKey(document.Path))
                {
                    triggerEvent = _rootIncomingEvents[document.Path];
                    _rootIncomingEvents.Remove(document.Path);
                }

                triggerTag.Value.Subscribe(triggerEvent, subscribe, false);
            }

            tagEnumerator.Dispose();
        }

        /// <summary>
        /// Applies SubscribeTrigger to every document in _Documents.
        /// </summary>
        private void SubscribeTriggers(bool subscribe)
        {
            foreach (OPCHDADocument document in _Documents.Values)
            {
                SubscribeTrigger(document, subscribe);
            }
        }

        #endregion TimeExecution

        #region Read

        /// <summary>
        /// Reads history for one item and writes it into the bound tag or vector. The start and end
        /// times come from a tag, the current time, or the configured value; Raw reads ask for a
        /// count of values, other item types ask for an aggregate resampled over the interval. An
        /// asynchronous read returns once the request is sent and leaves the result to
        /// DataChangedHandler; a synchronous read, or no connection, ends in UpdateValues here.
        /// </summary>
        private void Read(string docName, int itemIndex, ITypeString _tag)
        {
            if (_readsCompleted)
                return;

            if (!(_tag is ITag) && !(_tag is DynamicVector))
                return;

            OPCHDADocument document = _Documents[docName];
            IHdaURI hdaURI;

            if (_tag is ITag iTag)
            {
                hdaURI = new HdaURI(iTag.Comm.ValueString);
            }
            else
            {
                hdaURI = new HdaURI(((DynamicVector)_tag).Comm);
            }

            string initialTag = hdaURI.InitialTag;
            int index = -1;

            // An index suffix on the last name part selects the starting vector element. For
            // "Tank.Levels[3]", Split gives { "Tank.Levels", "3", "" }, position is 1, index
            // becomes 3, and initialTag becomes "Tank.Levels". A bracket that comes before the
            // last '.' is left alone.
            if (initialTag.Contains("[") && initialTag.LastIndexOf('[') > initialTag.LastIndexOf('.'))
            {
                int position = initialTag.Split('[', ']').Length - 2;
                if (position >= 0)
                    int.TryParse(initialTag.Split('[', ']')[position], out index);

                initialTag = initialTag.Remove(initialTag.LastIndexOf('['));
            }

            string itemHda = StringLine.GetElement(hdaURI.ItemHda, 0, '-');
            string prefix = "@";

            DateTime StartTime = DateTime.Now;

            // IndexStartDate 1 takes the start time from the DateTime value of the named tag, 2
            // uses the current time, and any other value keeps the configured StartTime; StartTime
            // stays at now if the tag or its manager is not found.
            if (hdaURI.IndexStartDate == 1)
            {
                string StartTimeIndexTag = hdaURI.StartDateTagName;
                if (StartTimeIndexTag.StartsWith(prefix))
                    StartTimeIndexTag = StartTimeIndexTag.Substring(1);

                GeneralTagEnumerator gtEnum = new GeneralTagEnumerator("@" + StartTimeIndexTag, null);
                if (gtEnum.MoveNext())
                {
                    TagManager vm = TagManager.GetManagerFromTagName(gtEnum.Current.MainTag);
                    if (vm != null)
                        StartTime = vm.GetTag(StartTimeIndexTag, false).Value.ValueDateTime;
                }
                gtEnum.Dispose();
            }
            else
            {
                if (hdaURI.IndexStartDate == 2)
                    hdaURI.StartTime = DateTime.Now;

                StartTime = hdaURI.StartTime;
            }

            DateTime endTime = DateTime.Now;

            if (hdaURI.IndexEndDate == 1)
            {
                string endTimeIndexTag = hdaURI.EndDateTagName;
                if (endTimeIndexTag.StartsWith(prefix))
                    endTimeIndexTag = endTimeIndexTag.Substring(1);

                GeneralTagEnumerator gtEnum = new GeneralTagEnumerator("@" + endTimeIndexTag, null);
                if (gtEnum.MoveNext())
                {
                    TagManager vm = TagManager.GetManagerFromTagName(gtEnum.Current.MainTag);
                    if (vm != null)
                        endTime = vm.GetTag(endTimeIndexTag, false).Value.ValueDateTime;
                }
                gtEnum.Dispose();
            }
            else
            {
                // With a fixed end time that lies before the start, the end is moved to now.
                if (hdaURI.IndexEndDate == 2)
                    hdaURI.EndTime = DateTime.Now;
                else if (hdaURI.EndTime < hdaURI.StartTime)
                    hdaURI.EndTime = DateTime.Now;

                endTime = hdaURI.EndTime;
            }

            // Processed reads need a start before the end, so the times are swapped; Raw reads
            // keep their order.
            if (StartTime > endTime && hdaURI.ItemType != "Raw")
            {
                DateTime swap = endTime;
                endTime = StartTime;
                StartTime = swap;
            }

            string itemType = hdaURI.ItemType;
            int numberOfValues = 0;
            TimeSpan resampleSpan = default(TimeSpan);

            if (itemType == "Raw")
            {
                numberOfValues = Convert.ToInt32(hdaURI.NumberOfValues);
            }
            else
            {
                // The resample interval is the time range divided by NumberOfValues, rounded to
                // whole seconds. For a one-hour range and 60 values, the span is 60 seconds, so
                // the server is asked for one aggregate per minute.
                TimeSpan interval = endTime - StartTime;
                TimeSpan span = TimeSpan.FromTicks(interval.Ticks / hdaURI.NumberOfValues);

                var resampleInSeconds = span.TotalSeconds;

                resampleSpan = new TimeSpan(0, 0, 0, Convert.ToInt32(resampleInSeconds));

                RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.OpcHDAClientEngine, string.Format(StringTable.HDA_ResampleMessage,
                    resampleInSeconds.ToString()));
            }

            bool bounds = hdaURI.Bounds;
            // The Sync setting is compared case-insensitively with the name of eSync.SYNCHRONOUS.
            bool synchronous = hdaURI.Sync.ToUpper() == eSync.SYNCHRONOUS.ToString().ToUpper();

            string[] itemIds = new string[] { itemHda };
            int docIdx = _DocumentsIndex[docName];
            // The client handle, also used as the transaction id, packs the document index into
            // the high 16 bits and the item index into the low 16: document 2, item 5 gives
            // 131077, which DataChangedHandler splits back into 2 and 5. Item indexes must stay
            // below 65536 for this to round-trip.
            int[] handlerServer = new int[] { (docIdx << 16) + itemIndex };
            int[] serverHandles = null;
            int[] errors = null;

            try
            {
                string Server = document.contract.OPCHDASerialization.Server;

                if (document.contract.OPCHDASerialization.RemotePC.Length > 0)
                    Server += ":" + document.contract.OPCHDASerialization.RemotePC;

                // A document whose server key has no bridge is skipped without writing anything
                // into the tag.
                if (!_ServerslUsed.ContainsKey(Server))
                    return;

                HdaClientBridge server = _ServerslUsed[Server];
                bool connected = server.HasActiveConnection();

                // A lost connection is retried once by reconnecting and registering the handler
                // again.
                if (!connected)
                {
                    BuildDocumentStructsServer(server);
                    connected = server.HasActiveConnection();
                }

                int result = 0;

                if (connected)
                {
                    result = server.GetItemHandles2(itemIds, handlerServer, out serverHandles, out errors);
                    if (result != 0)
                    {
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.OpcHDAClientEngine, StringTable.OPCHDAEngine_GetItemHandles_Error + result.ToString());
                        return;
                    }
                }

                object[] values = null;

                // An asynchronous read returns here; its values arrive later through
                // DataChangedHandler with handlerServer[0] as the transaction id.
                if (connected && !synchronous)
                {
                    int cancelId;

                    if (itemType == "Raw")
                    {
                        result = server.ReadRawByHandles(handlerServer[0], StartTime, endTime, numberOfValues, bounds, serverHandles, out cancelId, out errors);
                    }
                    else
                    {
                        int[] aggregates = new int[] { server.GetAggregateIndex(itemType) };
                        result = server.ReadProcessedByHandles(handlerServer[0], StartTime, endTime, resampleSpan, serverHandles, aggregates, out cancelId, out errors);
                    }

                    if (result != 0)
                    {
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.OpcHDAClientEngine, StringTable.OPCHDAEngine_Read_Error + result.ToString());
                        return;
                    }

                    // When the server rejects the item, DataChangedHandler is called at once with
                    // no values, so the item is removed from the pending reads and its tag gets
                    // bad quality.
                    if (errors != null && errors.Length != 0 && errors[0] != 0)
                    {
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.OpcHDAClientEngine, StringTable.OPCHDAEngine_Read_Error + result.ToString());
                        DataChangedHandler(handlerServer[0], null);
                    }

                    return;
                }

                if (connected)
                {
                    if (itemType == "Raw")
                    {
                        result = server.ReadRawValues(StartTime, endTime, numberOfValues, bounds, serverHandles, out values, out errors);
                    }
                    else
                    {
                        int[] aggregates = new int[] { server.GetAggregateIndex(itemType) };
                        result = server.ReadProcessedValues(StartTime, endTime, resampleSpan, serverHandles, aggregates, out values, out errors);
                    }

                    if (result != 0)
                    {
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.OpcHDAClientEngine, StringTable.OPCHDAEngine_Read_Error + result.ToString());
                    }
                    else if (errors != null && errors.Length != 0 && errors[0] != 0)
                    {
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.OpcHDAClientEngine, StringTable.OPCHDAEngine_Read_Error + result.ToString());
                    }
                }

                // Reached after a synchronous read and also when no connection was made; in the
                // latter case values is null and UpdateValues marks the tag not connected.
                UpdateValues(initialTag, connected, values, itemType, numberOfValues, index);
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.OpcHDAClientEngine, StringTable.OpcHDA_Error_Read + ex.Message);
            }
        }

        #endregion Read

        #region DataChanged

        /// <summary>
        /// We receive updated values
        /// Assigns the value to each tag
        /// </summary>
        public void DataChangedHandler(int transactionID, object[] hdaValues)
        {
            if (!_readsCompleted)
            {
                int docIndex = transactionID >> 16;
                int itemIndex = transactionID & 0xFFFF;
                int index = -1;

                ITypeString item = _ItemsRead[docIndex][itemIndex];
                _ItemsRead[docIndex].Remove(itemIndex);

                if (_ItemsRead[docIndex].Count == 0)
                    _ItemsRead.Remove(docIndex);

                if (item is ITag || item is DynamicVector)
                {
                    string comm;
                    if (item is ITag tag)
                        comm = tag.Comm.ValueString;
                    else
                        comm = ((DynamicVector)item).Comm;

                    IHdaURI hdaURI = new HdaURI(comm);
                    string initialTag = hdaURI.InitialTag;
                    string itemType = hdaURI.ItemType;
                    int numberOfValues = hdaURI.NumberOfValues;

                    // Same index parsing as in Read, so the values land at the same vector
                    // position that a synchronous read would use.
                    if (initialTag.Contains("[") && initialTag.LastIndexOf('[') > initialTag.LastIndexOf('.'))
                    {
                        int position = initialTag.Split('[', ']').Length - 2;
                        if (position >= 0)
                            int.TryParse(initialTag.Split('[', ']')[position], out index);

                        initialTag = initialTag.Remove(initialTag.LastIndexOf('['));
                    }

                    UpdateValues(initialTag, true, hdaValues, itemType, numberOfValues, index);
                }
            }

            if (_ItemsRead.Count == 0)
                _readsCompleted = true;
        }

        /// <summary>
        /// Writes read values into the tag named tagName. A plain tag takes the first value; if
        /// there is none it gets QualityBad when connected or QualityNotConnected when not. A
        /// vector is written element by element from the start index, with a dynamic vector first
        /// grown to numberOfValues elements. The name is normalised to one leading '@' only to find
        /// the TagManager.
        /// </summary>
        private void UpdateValues(string tagName, bool connected, object[] values, string itemType, int numberOfValues, int index)
        {
            string name = tagName;
            if (name.StartsWith('@'))
                name = name.Substring(1);

            GeneralTagEnumerator tagEnumerator = new GeneralTagEnumerator("@" + name, null);
            TagManager manager = null;

            if (tagEnumerator.MoveNext())
                manager = TagManager.GetManagerFromTagName(tagEnumerator.Current.MainTag);

            if (manager == null)
            {
                tagEnumerator.Dispose();
                return;
            }

            object tagObject = manager.GetTagByFullName(tagName);

            ITag tag = tagObject as ITag;
            if (tag != null)
            {
                if (SetValue(tag, values, 0))
                    return;

                if (connected)
                {
                    tag.Quality.Value = QualityBad;
                    RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.OpcHDAClientEngine, StringTable.OPCHDAEngine_ReadValueNull);
                    return;
                }

                tag.Quality.Value = QualityNotConnected;
                return;
            }

            if (!(tagObject is AbstractVector))
                return;

            AbstractVector vector = tagObject as AbstractVector;
            bool resized = false;

            DynamicVector dynamicVector = vector as DynamicVector;
            if (dynamicVector != null)
            {
                bool owned;
                // A named mutex is system-wide, so every holder of a vector with this AtomicName
                // is excluded while it grows; if it is already owned, the call waits for it.
                dynamicVector.mutex = new Mutex(true, vector.AtomicName, out owned);
                if (!owned)
                    owned = dynamicVector.mutex.WaitOne();

                // Elements are added until Size1 reaches numberOfValues; a vector that is already
                // large enough is not shrunk and resized stays false.
                for (int size = dynamicVector.Size1.ValueInt; size < numberOfValues; size++)
                {
                    resized = true;
                    dynamicVector.Add(false, true);
                }

                dynamicVector.mutex.ReleaseMutex();
            }

            // The cursor is set one before startIndex so that the first MoveNext lands on it. With
            // index 3, element 3 takes value 0, element 4 takes value 1, and so on; an index of -1
            // or 0 starts at element 0.
            int startIndex = index > 0 ? index : 0;
            vector.SetIndex(startIndex - 1);

            int position = startIndex;
            while (vector.MoveNext())
            {
                ITag element = vector.Current as ITag;
                if (element != null)
                {
                    int valueIndex = position - startIndex;

                    // Elements beyond the returned values also fail SetValue and get a quality
                    // instead of a value.
                    if (!SetValue(element, values, valueIndex))
                    {
                        if (!connected)
                        {
                            element.Quality.Value = QualityNotConnected;
                        }
                        else
                        {
                            element.Quality.Value = QualityBad;
                            RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.OpcHDAClientEngine, StringTable.OPCHDAEngine_ReadValueNull);
                        }
                    }
                }

                position++;
            }

            // Listeners are told only when the dynamic vector actually grew.
            if (vector is DynamicVector && resized)
                OnUpdateMTVDynamic(tagName);
        }

        /// <summary>
        /// Looks up the value at values[0][0][index], each level cast to object[], and writes it to
        /// ValueComm. Returns false, leaving the tag unchanged, when any level is null, empty or
        /// too short, or the value itself is null; callers use that to set the quality instead.
        /// </summary>
        private bool SetValue(ITag tag, object[] values, int index)
        {
            if (values == null || values.Length == 0)
                return false;

            object[] items = values[0] as object[];
            if (items == null || items.Length == 0)
                return false;

            object[] itemValues = items[0] as object[];
            if (itemValues == null || itemValues.Length <= index || itemValues[index] == null)
                return false;

            tag.Value.ValueComm = itemValues[index];
            return true;
        }

        #endregion DataChanged

        #region Write

        /// <summary>
        /// Writes one sample to the server: the current timestamp, value and quality of the tag
        /// named in the item's InitialTag, under the item id from ItemHda. The write is
        /// asynchronous or synchronous by the Sync setting; failures are logged, and a missing
        /// connection or failed handle lookup disconnects the bridge.
        /// </summary>
        private void InsertReplace(string docName, int itemIndex, ITypeString _tag)
        {
            if (!(_tag is ITag) && !(_tag is DynamicVector))
                return;

            OPCHDADocument document = _Documents[docName];

            string comm;
            if (_tag is ITag iTag)
                comm = iTag.Comm.ValueString;
            else
                comm = ((DynamicVector)_tag).Comm;

            IHdaURI hdaURI = new HdaURI(comm);

            string initialTag = hdaURI.InitialTag;
            string itemHda = StringLine.GetElement(hdaURI.ItemHda, 0, '-');
            // Unlike Read, Sync is compared with the literal "SYNCHRONOUS" after upper-casing.
            bool synchronous = hdaURI.Sync.ToUpper() == "SYNCHRONOUS";

            string[] itemIds = new string[] { itemHda };
            int docIndex = _DocumentsIndex[docName];
            // Packed the same way as in Read: document index in the high 16 bits, item index in
            // the low 16.
            int[] handlerSyn = new int[] { (docIndex << 16) + itemIndex };
            int[] serverHandles = null;
            int[] errors = null;

            string tagName = initialTag;
            if (tagName.StartsWith("@"))
                tagName = tagName.Substring(1);

            GeneralTagEnumerator gtEnum = new GeneralTagEnumerator("@" + tagName, null);

            if (!gtEnum.MoveNext())
            {
                gtEnum.Dispose();
                return;
            }

            TagManager vm = TagManager.GetManagerFromTagName(gtEnum.Current.MainTag);
            if (vm == null)
                return;

            // The source tag is looked up with InitialTag as written, leading '@' included; only
            // the enumerator uses the stripped name.
            ITag sourceTag = vm.GetTag(initialTag, false);
            if (sourceTag == null)
                return;

            DateTime[] timeStamps = new DateTime[] { sourceTag.Timestamp.ValueDateTime };
            object[] values = new object[] { sourceTag.Value.Value };
            int[] qualities = new int[] { sourceTag.Quality.ValueInt };

            try
            {
                string OPCServerProgID = document.contract.OPCHDASerialization.Server;

                if (document.contract.OPCHDASerialization.RemotePC.Length > 0)
                    OPCServerProgID += ":" + document.contract.OPCHDASerialization.RemotePC;

                if (!_ServerslUsed.ContainsKey(OPCServerProgID))
                    return;

                HdaClientBridge server = _ServerslUsed[OPCServerProgID];
                bool connected = server.HasActiveConnection();

                if (!connected)
                {
                    BuildDocumentStructsServer(server);
                    connected = server.HasActiveConnection();
                }

                int result = 0;

                if (connected)
                    result = server.GetItemHandles2(itemIds, handlerSyn, out serverHandles, out errors);

                // On failure the bridge is disconnected; the next Read or InsertReplace finds no
                // active connection and reconnects through BuildDocumentStructsServer.
                if (!connected || result != 0)
                {
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.OpcHDAClientEngine, StringTable.OPCHDAEngine_GetItemHandles_Error + result.ToString());
                    server.UnregisterAndDisconnect();
                    return;
                }

                // The asynchronous write only reports whether the request was accepted, by the
                // call result or the first item error.
                if (!synchronous)
                {
                    int cancelId;
                    result = server.InsertReplaceByHandles(handlerSyn[0], serverHandles, timeStamps, values, qualities, out cancelId, out errors);

                    if (result != 0)
                    {
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.OpcHDAClientEngine, StringTable.OPCHDAEngine_Read_Error + result.ToString());
                    }
                    else if (errors != null && errors.Length != 0 && errors[0] != 0)
                    {
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.OpcHDAClientEngine, StringTable.OPCHDAEngine_Read_Error + errors[0].ToString());
                    }

                    return;
                }

                result = server.InsertReplaceValues(serverHandles, timeStamps, values, qualities, out errors);

                if (result != 0)
                {
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.OpcHDAClientEngine, StringTable.OPCHDAEngine_Read_Error + result.ToString());
                }
            }
            catch (Exception)
            {
                RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.OpcHDAClientEngine, StringTable.OpcHDA_Error_InsertReplace);
            }

            gtEnum.Dispose();
        }

        #endregion Write

        /// <summary>
        /// Marks the tag list as changed whenever TagManager reports a change to the collection
        /// this engine listens to.
        /// </summary>
        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _tagListChanged = true;
        }

        public override string EngineName
        {
            get
            {
                return "OPC HDA Client";
            }
        }

        public override bool ListensTagManagerChanges
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Tag changes do not cause a reload of this engine; Reloading runs only when the base
        /// engine decides to.
        /// </summary>
        protected override bool EnableReloadOnTagChange { get { return false; } }

        /// <summary>
        /// Limits the engine to tags whose communication server type is OPC HDA; OnEvent uses it to
        /// fetch candidate tags, and Starting and Stopping use it to register and unregister for
        /// collection changes.
        /// </summary>
        public override IListenerRule ListenerRule
        {
            get
            {
                if (_listenerRule == null)
                    _listenerRule = new CommListenerRule(EngineName, ServerType.OPC_HDA.ToString());

                return _listenerRule;
            }
        }
    }
}
