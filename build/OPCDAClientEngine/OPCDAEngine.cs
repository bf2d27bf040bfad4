using System;
using System.Collections.Generic;
using System.Linq;
using ConfigSuite.Internationalization;
using Editors;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Messages;
using Kernel.Tag;
using OPCDAClientEditor;
using OPCDAClientEngine.Tag;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace OPCDAClientEngine
{
    /// <summary>
    /// The runtime's OPC DA client engine ("OPC Client"; the runtime pauses it under that name and
    /// counts it among its communication engines). It loads the project's OPC DA client documents
    /// (038), connects to each document's server through 083's wrapper (one connection a server),
    /// makes a group of each document with the OPC items of its tags, puts the values the server
    /// reports into the tags and writes the tags' changes to the server, as the document's action,
    /// enable expression, update rate and synchronous-write option say. A connection that fails is
    /// logged with the wrapper's error and shown in the document's status tag. It runs threaded
    /// (AbstractEngine.Run(EngType.Threaded)), as its documents' Enable and write events come to it.
    /// </summary>
    public class OPCDAEngine : AbstractEngine
    {
        public const int EnableEventId = 2;

        private const int QualityBad = 0;
        private const int StatusConnected = 0;
        private const int StatusNotConnected = -1;

        private readonly Dictionary<string, OPCDAServer> servers = new Dictionary<string, OPCDAServer>();
        private readonly List<OPCDADocument> documents = new List<OPCDADocument>();
        private readonly List<OPCDAItem> items = new List<OPCDAItem>();
        private readonly Dictionary<OPCDADocument, DriverStatus> statuses = new Dictionary<OPCDADocument, DriverStatus>();
        private IListenerRule listenerRule;

        public override string EngineName => "OPC Client";

        protected override string WatchedDirectory => Paths.DOC_DIRECTORY_OPCDA;

        public override IListenerRule ListenerRule => listenerRule ??= new CommListenerRule(EngineName, ServerType.Opcda.ToString());

        internal static bool Failed(int hr) => hr < 0;

        /// <summary>
        /// The project's OPC DA client documents.
        /// </summary>
        protected virtual IList<IDocument> LoadDocuments()
        {
            return new OPCDAEditor().LoadAllDocuments();
        }

        protected override void Starting()
        {
            IsStartingOPCDA = true;
            RuntimeLogger.Log(MessageSeverity.Info, RuntimeSource.OPC, string.Format(StringTable.StartingEngine, EngineName));
            try
            {
                int index = 0;
                foreach (OPCDADocument document in LoadDocuments().OfType<OPCDADocument>())
                {
                    try
                    {
                        StartDocument(document, index++);
                    }
                    catch (Exception e)
                    {
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.OPC, document.FullNameDocument, e);
                    }
                }
            }
            finally
            {
                IsStartingOPCDA = false;
            }
            base.Starting();
            RuntimeLogger.Log(MessageSeverity.Info, RuntimeSource.OPC, string.Format(StringTable.StartedEngine, EngineName));
        }

        protected override void Stopping()
        {
            RuntimeLogger.Log(MessageSeverity.Info, RuntimeSource.OPC, string.Format(StringTable.StoppingEngine, EngineName));
            lock (items)
            {
                foreach (OPCDAItem item in items)
                    item.Subscribe(this, false);
                items.Clear();
            }
            foreach (OPCDADocument document in documents)
                document.Subscribe(GroupName(document), this, false);
            documents.Clear();
            statuses.Clear();
            foreach (OPCDAServer server in servers.Values)
            {
                try
                {
                    server.Disconnect();
                }
                catch (Exception e)
                {
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.OPC, server.ServerUri, e);
                }
            }
            servers.Clear();
            listenerRule = null;
            base.Stopping();
            RuntimeLogger.Log(MessageSeverity.Info, RuntimeSource.OPC, string.Format(StringTable.StoppedEngine, EngineName));
        }

        /// <summary>
        /// Connects the document's server (once a server), makes the document's group with its tags'
        /// items and turns its reading on as its action and Enable say.
        /// </summary>
        private void StartDocument(OPCDADocument document, int index)
        {
            document.BuildDll(true);
            documents.Add(document);
            RegisterStatusTags(document);
            string group = GroupName(document);

            if (!servers.TryGetValue(document.ServerUri, out OPCDAServer server))
            {
                server = new OPCDAServer(this, document.ServerUri);
                servers.Add(document.ServerUri, server);
                string error = server.Connect(document.ForceV2);
                if (!string.IsNullOrEmpty(error))
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.OPC, string.Format(StringTable.OPCDA_ServerNotRegister, document.ServerUri, error));
            }
            bool connected = server.IsConnected;
            UpdateStatus(document, connected ? StatusConnected : StatusNotConnected, 0);
            if (!connected || !server.AddGroup(group, document.UpdateRate, index))
                return;

            bool writes = document.Action != Actions.Read;
            foreach (ITag tag in TagManager.RetrieveEngineTags(EngineName).OfType<ITag>())
            {
                if (!IsDocumentTag(tag, document))
                    continue;
                OPCDAItem item = new OPCDAItem(tag, document, group);
                if (!server.AddItem(item))
                {
                    tag.Quality.Value = QualityBad;
                    RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.OPC, string.Format(StringTable.OPC_Erro_AdicionarItem, item.ItemName, group));
                    continue;
                }
                lock (items)
                    items.Add(item);
                if (writes)
                    item.Subscribe(this, true);
            }
            server.Subscribe(group, Reads(document));
            document.Subscribe(group, this, true);
        }

        /// <summary>
        /// A tag of the document: an OPC DA address (the server's name is read back from the tag's
        /// text ignoring case, so it may stand as Opcda, OpcDA or OPCDA) whose group ends with the
        /// document's name, as OPCDADocument.getLogicalObjects finds its tags.
        /// </summary>
        private static bool IsDocumentTag(ITag tag, OPCDADocument document)
        {
            ICommURI address = tag.CommUri;
            return string.Equals(address.Server, ServerType.Opcda.ToString(), StringComparison.OrdinalIgnoreCase)
                && address.Group != null && address.Group.EndsWith(document.FullNameDocument);
        }

        /// <summary>
        /// Whether the document's group reads: its action reads and its Enable expression is true.
        /// </summary>
        private static bool Reads(OPCDADocument document)
        {
            return document.Action != Actions.Write && document.EnableLogic.Execute<bool>(null);
        }

        /// <summary>
        /// The document's group on the server: its compiled name, as the other client engines name theirs.
        /// </summary>
        private static string GroupName(OPCDADocument document)
        {
            return Paths.ReturnCompiledGroupName(document.FullName, document.Editor.DocDirectory);
        }

        public override void OnEvent(IEvent ev)
        {
            if (ev.Id == OPCDAItem.WriteEventId && ev.Info is OPCDAItem item)
            {
                // A value the server gave is not written back.
                if (item.FromItemChanged || !Enabled(item.Document))
                    return;
                if (servers.TryGetValue(item.Document.ServerUri, out OPCDAServer server) && server.IsConnected)
                    server.Write(item, item.Tag.Value.Value, string.Equals(item.Document.SyncWrite, "TRUE", StringComparison.OrdinalIgnoreCase));
                else
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.OPCWrite, string.Format(StringTable.OPCGroup_WriteError, item.Tag.AtomicName, item.ItemName,
                        string.Format(StringTable.OPCDA_WriteError_ServerNotAvailable, item.Document.ServerUri)));
            }
            else if (ev.Id == EnableEventId && ev.Info is object[] info && info.Length > 1 && info[1] is OPCDADocument document)
            {
                if (servers.TryGetValue(document.ServerUri, out OPCDAServer server) && server.IsConnected)
                    server.Subscribe(GroupName(document), Reads(document));
            }
            else
            {
                base.OnEvent(ev);
            }
        }

        private static bool Enabled(OPCDADocument document)
        {
            return document.EnableLogic.Execute<bool>(null);
        }

        /// <summary>
        /// A value of the item came from the server: into the tag, with its quality.
        /// </summary>
        internal void ItemRead(OPCDAItem item, object value, short quality, int error)
        {
            UpdateStatus(item.Document, error, 1);
            if (Failed(error))
            {
                item.Tag.Quality.Value = QualityBad;
                RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.OPCRead, string.Format(StringTable.OPCGroup_ItemReadError, item.Tag.AtomicName, error));
                return;
            }
            item.FromItemChanged = true;
            try
            {
                item.Tag.Value.ValueComm = value;
                item.Tag.Quality.Value = (int)quality;
            }
            finally
            {
                item.FromItemChanged = false;
            }
            RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.OPCRead, string.Format(StringTable.OPCGroup_ItemRead, item.Tag.AtomicName, item.ItemName,
                item.Tag.Value.Value, item.Tag.Timestamp.Value, item.Tag.Quality.Value));
        }

        /// <summary>
        /// A write of the item ended: its error, if any, is logged.
        /// </summary>
        internal void ItemWritten(OPCDAItem item, int error, string message)
        {
            UpdateStatus(item.Document, error, 2);
            if (error != 0)
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.OPCWrite, string.Format(StringTable.OPCGroup_WriteError, item.Tag.AtomicName, item.ItemName, message));
            else
                RuntimeLogger.Log(MessageSeverity.Debug, RuntimeSource.OPCWrite, string.Format(StringTable.OPCGroup_ItemWritten, item.Tag.AtomicName, item.ItemName,
                    item.Tag.Value.ValueString, item.Tag.Timestamp.ValueString, item.Tag.Quality.ValueString));
        }

        /// <summary>
        /// The document's status tags: Status the connection (0 connected, -1 not), StatusRead and
        /// StatusWrite the error of the last read and write (0 none).
        /// </summary>
        private void RegisterStatusTags(OPCDADocument document)
        {
            if (string.IsNullOrEmpty(document.Status) && string.IsNullOrEmpty(document.StatusRead) && string.IsNullOrEmpty(document.StatusWrite))
                return;
            DriverStatus status = new DriverStatus();
            status.AddStatusTag(document.Status, document);
            lock (statuses)
                statuses[document] = status;
        }

        private void UpdateStatus(OPCDADocument document, int value, int type)
        {
            DriverStatus status;
            lock (statuses)
                statuses.TryGetValue(document, out status);
            status?.UpdateStatusTag(value, type, document);
        }
    }
}
