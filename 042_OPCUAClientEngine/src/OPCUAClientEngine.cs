/*
 * Keeps the OPC UA client engine's per-run tag and document collections in step with the tag
 * manager. Starting builds empty collections, subscribes to tag collection changes and starts a
 * background task. Each add notification queues the new tags and, where no document is known for a
 * tag's address, loads one from the driver folder. Handler work runs under syncRoot, with extra
 * locks on each list or dictionary it writes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ConfigSuite.ProjectSettings;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Messages;
using Kernel.Tag;
using LibUA;
using OPCUAClientEditor;

namespace OPCUAClientEngine
{
    public partial class OPCUAClientEngine : AbstractEngine
    {
        private IListenerRule listenerRule = null;
        private List<ITag> activeTags;
        /// <summary>
        /// Tags queued by add notifications; writers lock on the list instance itself.
        /// </summary>
        private List<ITag> addedTags;
        private Dictionary<string, OPCUAServer> servers;
        /// <summary>
        /// Documents keyed by the upper-cased compiled group name, so two tags of one group share
        /// one entry.
        /// </summary>
        private Dictionary<string, OPCUADocument> documents;

        private Dictionary<string, SVClientUaWrapper> clientWrappers;
        private List<Thread> threads = null;
        private List<ITag> tags = null;
        private List<string> pendingNames = null;

        private Dictionary<string, DriverStatus> driverStatuses;

        private Dictionary<ITag, ITagEvent> tagEvents;
        private CancellationTokenSource cancellationSource = null;

        private object syncRoot;
        private Dictionary<string, List<OPCUAItem>> itemsByDocName;
        private Dictionary<string, Dictionary<int, List<OPCUAItem>>> itemsByDocAndSlot;
        private static OPCUAClientEngine Instance;

        /// <summary>
        /// Creates only the collections that are still null and keeps any existing contents,
        /// whereas Starting always replaces them.
        /// </summary>
        private void InitializeCollections()
        {
            if (this.activeTags == null)
            {
                this.activeTags = new List<ITag>();
            }
            if (this.addedTags == null)
            {
                this.addedTags = new List<ITag>();
            }
            if (this.servers == null)
            {
                this.servers = new Dictionary<string, OPCUAServer>();
            }
            if (this.documents == null)
            {
                this.documents = new Dictionary<string, OPCUADocument>();
            }
            if (this.clientWrappers == null)
            {
                this.clientWrappers = new Dictionary<string, SVClientUaWrapper>();
            }
            if (this.tags == null)
            {
                this.tags = new List<ITag>();
            }
            if (this.driverStatuses == null)
            {
                this.driverStatuses = new Dictionary<string, DriverStatus>();
            }
        }

        protected override void Starting()
        {
            RuntimeLogger.Log(LogLevel.MessageSeverity.Information, RuntimeSource.Engine, string.Format(ConfigSuite.Internationalization.StringTable.StartingEngine,
                "OPC UA Client"));
            // The collections are rebuilt before the handler is registered, because the handler
            // writes to addedTags and documents as soon as the first notification arrives.
            this.activeTags = new List<ITag>();
            this.addedTags = new List<ITag>();
            this.servers = new Dictionary<string, OPCUAServer>();
            this.documents = new Dictionary<string, OPCUADocument>();
            this.clientWrappers = new Dictionary<string, SVClientUaWrapper>();
            this.tags = new List<ITag>();
            this.driverStatuses = new Dictionary<string, DriverStatus>();
            TagManager.RegisterCollectionChanged(this.ListenerRule, new NotifyCollectionChangedEventHandler(this.OnTagCollectionChanged));
            // The token is created before Task.Run; passing it only stops the task from starting
            // if cancellation comes first, and does not interrupt ReleaseResources once it is
            // running.
            this.cancellationSource = new CancellationTokenSource();
            Task.Run(new Action(this.ReleaseResources), this.cancellationSource.Token);
            // The base start runs last, after the handler and the background task exist.
            base.Starting();
        }

        private void OnTagCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The flag is set for every kind of change, including those that return early below.
            lock (this.syncRoot)
            {
                this._tagListChanged = true;

                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    List<ITag> removedTags = this.activeTags;
                    lock (removedTags)
                    {
                        // The batch arrives as one element: removing three tags gives OldItems a
                        // single entry that holds a list of three.
                        for (int i = 0; i < ((IList<ITypeString>)e.OldItems[0]).Count; i++)
                        {
                            ITypeString item = ((IList<ITypeString>)e.OldItems[0])[i];
                            this.activeTags.Add((ITag)item);
                        }
                    }
                }

                // Any action other than Add ends here, with only the flag set and, for Remove, the
                // list above filled.
                if (e.Action != NotifyCollectionChangedAction.Add)
                {
                    return;
                }

                List<ITag> subscribedTags = this.addedTags;
                lock (subscribedTags)
                {
                    for (int i = 0; i < ((IList<ITypeString>)e.NewItems[0]).Count; i++)
                    {
                        // Items that are not tags are skipped rather than raising a cast error.
                        ITag tag = ((IList<ITypeString>)e.NewItems[0])[i] as ITag;
                        if (tag == null)
                        {
                            continue;
                        }

                        // Loading is tried only when FindDocument has nothing for the tag's
                        // address; the file is the tag's group name plus the editor's extension
                        // inside the driver path.
                        if (this.documents != null && this.FindDocument(tag.CommUri) == null)
                        {
                            OPCUAEditor OPCUAEditor1 = new OPCUAEditor();
                            string path = Path.Combine(Kernel.Helpers.Paths.DriverPath, tag.CommUri.Group + "." + OPCUAEditor1.Extention);
                            if (File.Exists(path))
                            {
                                OPCUADocument doc = OPCUAEditor1.CreateDocument(path) as OPCUADocument;
                                if (doc != null)
                                {
                                    // The ContainsKey check under the dictionary lock keeps a
                                    // second tag of the same group from adding a duplicate key.
                                    string fileName = Kernel.Helpers.Paths.ReturnCompiledGroupName(doc.FullName, doc.Editor.DocDirectory);
                                    Dictionary<string, OPCUADocument> routing = this.documents;
                                    lock (routing)
                                    {
                                        if (!this.documents.ContainsKey(fileName.ToUpper()))
                                        {
                                            this.documents.Add(fileName.ToUpper(), doc);
                                        }
                                    }
                                }
                            }
                        }

                        // The tag is queued whether or not a document was found or loaded.
                        this.addedTags.Add(tag);
                    }
                }
            }
        }
    }
}
