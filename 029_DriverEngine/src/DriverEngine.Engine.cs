using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using DriverEditor;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Messages;
using Kernel.Tag;

namespace DriverEngine
{
    /// <summary>
    /// The runtime's driver engine ("Driver"), written from what its pieces call: it loads the project's
    /// driver documents (002), takes the tags bound to them, loads for each channel the driver assembly
    /// "TordaLin" + the document's DriverType from the install folder, creates its DorvaRex.Runtime, one
    /// DorvaRex.Configuration a document (its properties by name) and one DorvaRex.DriverItem a tag (its
    /// item's fields by the driver configuration's item names), connects, reads on the document's refresh
    /// time and trigger and writes the tags that change. Run it Threaded.
    /// </summary>
    public partial class DriverEngine : AbstractEngine
    {
        private readonly Dictionary<string, DriverDocument> documents = new Dictionary<string, DriverDocument>();
        private Dictionary<string, Dictionary<string, ITagEvent>> subscriptionEvents;
        private readonly List<ITypeString> pendingTags = new List<ITypeString>();
        private readonly Dictionary<object, Queue> F33NHVYERES = new Dictionary<object, Queue>();
        private readonly Dictionary<string, Timer> refreshTimers = new Dictionary<string, Timer>();
        private readonly Dictionary<string, Timer> driverTimers = new Dictionary<string, Timer>();
        private Dictionary<string, List<DriverDocument>> documentsByName;

        // The tags of each driver item, in the order of its Values.
        private Dictionary<object, List<ITag>> tagsByItem = new Dictionary<object, List<ITag>>();
        private Dictionary<object, List<TagManager>> itemTagManagers = new Dictionary<object, List<TagManager>>();
        private Dictionary<DriverDocument, List<TagManager>> documentTagManagers;
        private Dictionary<object, string> objectNames;
        private Dictionary<object, DateTime> lastWriteTimes = new Dictionary<object, DateTime>();
        private Dictionary<object, DateTime> lastReadTimes = new Dictionary<object, DateTime>();
        // Each tag's scale (the item's first value past the driver's fields) and offset (the next).
        private Dictionary<ITag, double> previousTagValues;
        private Dictionary<ITag, double> tagOffsets;
        private List<string> blockedKeys;
        private Dictionary<string, DriverStatus> driverStatuses;
        private Dictionary<string, DriverStructure> driverStructures;
        // The driver item property that holds a structure's type, by driver type.
        private Dictionary<string, string> readPropertyMap;
        private EngineInfo engineInfo;
        private bool isFilterActive;
        private bool setTagsOnReadAsync;
        private bool isClosing;

        public DriverEngine()
        {
            engineInfo = new EngineInfo(this);
            _alreadyWrittenTags = tagsByItem;
        }

        public override string EngineName => "Driver";

        protected override string WatchedDirectory => new DriverEditor.DriverEditor().DocDirectory;

        // The read finish names the tags of an item under this name; the values are set on the pool when the
        // project asks for it (ProjectSettingsHandler.SetTagsOnReadAsync).
        private Dictionary<object, List<ITag>> itemTags => tagsByItem;

        private bool asyncReads => setTagsOnReadAsync;

        protected override void Starting()
        {
            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.DriverEngine, string.Format(StringTable.StartingEngine, EngineName));

            SyncTagsAndDocuments();
            _alreadyWrittenTags = tagsByItem;

            // The tags bound to the documents are waiting: each gets its driver item, as a tag added later does.
            List<ITypeString> waiting;
            lock (pendingTags)
                waiting = new List<ITypeString>(pendingTags);
            OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<IList<ITypeString>> { waiting }));

            foreach (DriverDocument document in documents.Values.ToList())
                DocumentPipeReadLine(document, false);

            base.Starting();

            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.DriverEngine, string.Format(StringTable.StartedEngine, EngineName));
        }

        protected override void Stopping()
        {
            isClosing = false;
            lock (documents)
            {
                foreach (DriverDocument document in documents.Values)
                {
                    StopRefresh(document);
                    if (subscriptionEvents != null)
                        document.Subscribe(this, false, subscriptionEvents);
                }
                documents.Clear();
            }
            ShutdownDrivers();
            lock (pendingTags)
                pendingTags.Clear();
            base.Stopping();

            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.DriverEngine, string.Format(StringTable.StoppedEngine, EngineName));
        }

        /// <summary>
        /// The documents subscribe their triggers and changed tags with TagEvent events (DriverDocument.SubscribeTag).
        /// </summary>
        public override IEvent CreateEvent(EngEventType type, TagEventType tagEventType = TagEventType.Asynchronous)
        {
            if (type == EngEventType.TagEvent)
                return new SimpleTagEvent(this, tagEventType);
            return base.CreateEvent(type, tagEventType);
        }

        /// <summary>
        /// A trigger ("Read"/"Write", DriverDocument.Subscribe) reads or writes the whole document; a changed tag
        /// ("TagChanged") writes the driver item that holds it; the enable expression's change (the document's
        /// logic units) connects an enabled document.
        /// </summary>
        public override void OnEvent(IEvent ev)
        {
            object[] info = ev.Info as object[];
            DriverDocument document = info != null && info.Length > 0 ? info[0] as DriverDocument : null;
            if (document == null || !IsRunning)
                return;

            ITagEvent tagEvent = ev as ITagEvent;
            if (tagEvent == null || tagEvent.Aux == null)
            {
                document.EnableChanged();
                if (document.IsEnable)
                    ConnectDriver(document, false, false);
                return;
            }

            switch (tagEvent.Aux)
            {
                case "Read":
                    Read(document, false, false);
                    break;
                case "Write":
                    Write(document, DocumentItems(document), null);
                    break;
                case "TagChanged":
                    // The change this engine made when it read the value is not written back.
                    ITag tag = tagEvent.Tag as ITag;
                    if (tag == null || (tag.Value.EngineInfo != null && tag.Value.EngineInfo.Engine == this))
                        return;
                    ITagComm changed = info.Length > 1 && info[1] is TagManager manager ? manager : tag;
                    object item = FindOwnerKey(changed, document);
                    if (item != null)
                        Write(document, new List<object> { item }, changed is TagManager ? tag.Name.ValueString : null);
                    break;
            }
        }

        private List<object> DocumentItems(DriverDocument document)
        {
            if (externDlls != null && externDlls.TryGetValue(document.GetDriverKey(), out DriverExternDll dll)
                && dll.DriverItemsDic != null && dll.DriverItemsDic.TryGetValue(document, out List<object> items))
                return new List<object>(items);
            return new List<object>();
        }

        private void Write(DriverDocument document, List<object> items, string singleTagName)
        {
            if (items.Count == 0)
                return;
            WriteJob job = new WriteJob { engine = this, document = document, values = items, target = singleTagName };
            Thread thread = new Thread(job.Run) { Name = EngineName, IsBackground = true };
            // The write takes its place in the items' queues as it is asked for, so a read that finishes
            // before the write thread runs leaves their tags alone (Driver_ReadFinishEvent).
            foreach (object item in items)
                EnqueueThread(thread.ManagedThreadId, item);
            thread.Start();
        }

        /// <summary>
        /// Makes the document's driver items ready (their driver, its configuration for the document) and connects.
        /// </summary>
        private void DocumentPipeReadLine(DriverDocument document, bool tryReconnect)
        {
            if (document == null || externDlls == null || !externDlls.TryGetValue(document.GetDriverKey(), out DriverExternDll dll))
                return;
            if (!dll.ConfigurationInstance.ContainsKey(document.Name))
                dll.ConfigurationInstance[document.Name] = CreateConfiguration(document, dll.Assembly);
            ConnectDriver(document, tryReconnect, false);
        }

        /// <summary>
        /// One driver a channel (GetDriverKey): its runtime is created and its finish and log events bound the
        /// first time a tag of the channel is registered; each document has its configuration; the tag's item
        /// is added to the document's items.
        /// </summary>
        private void RegisterDriverItem(DriverDocument document, ITypeString tag, DriverExternDll dll, Assembly driverAssembly, List<string> itemsOrder)
        {
            string key = document.GetDriverKey();
            if (!externDlls.ContainsKey(key))
            {
                dll.Assembly = driverAssembly;
                dll.RuntimeInstance = driverAssembly.CreateInstance("DorvaRex.Runtime");
                if (dll.RuntimeInstance == null)
                    return;
                BindDriverEvent(dll.RuntimeInstance, "ReadFinishEvent", nameof(Driver_ReadFinishEvent));
                BindDriverEvent(dll.RuntimeInstance, "WriteFinishEvent", nameof(Driver_WriteFinishEvent));
                BindDriverEvent(dll.RuntimeInstance, "SendLogEvent", nameof(Driver_SendLogEvent));
                externDlls.Add(key, dll);
            }
            if (!dll.ConfigurationInstance.ContainsKey(document.Name))
                dll.ConfigurationInstance[document.Name] = CreateConfiguration(document, driverAssembly);
            addItemToDriverList(document, tag, dll, driverAssembly, itemsOrder);
        }

        /// <summary>
        /// The document's configuration made again from its properties (LoadProperties).
        /// </summary>
        internal void ReloadConfiguration(DriverDocument document)
        {
            if (externDlls != null && externDlls.TryGetValue(document.GetDriverKey(), out DriverExternDll dll) && dll.Assembly != null)
                dll.ConfigurationInstance[document.Name] = CreateConfiguration(document, dll.Assembly);
        }

        private void BindDriverEvent(object runtime, string eventName, string handlerName)
        {
            EventInfo info = runtime.GetType().GetEvent(eventName);
            if (info == null)
                return;
            info.AddEventHandler(runtime, Delegate.CreateDelegate(info.EventHandlerType, this, GetType().GetMethod(handlerName)));
        }

        /// <summary>
        /// The driver's DorvaRex.Configuration with the document's properties set by name (a property the
        /// configuration lacks, or a value its type does not take, is left at the driver's default).
        /// </summary>
        private static object CreateConfiguration(DriverDocument document, Assembly driverAssembly)
        {
            object configuration = driverAssembly.CreateInstance("DorvaRex.Configuration");
            if (configuration == null)
                return null;
            foreach (var property in document.PropsDocument)
            {
                if (string.IsNullOrEmpty(property.Name))
                    continue;
                PropertyInfo pi = configuration.GetType().GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (pi == null || !pi.CanWrite)
                    continue;
                try
                {
                    pi.SetValue(configuration, TypeDescriptor.GetConverter(pi.PropertyType).ConvertFromString(property.Value));
                }
                catch (Exception ex)
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.DriverEngine, document.Name + " - " + property.Name + ": " + ex.Message);
                }
            }
            return configuration;
        }

        /// <summary>
        /// Reads the document's items through the driver's Read(configuration, items); the driver finishes each
        /// item with ReadFinishEvent (Driver_ReadFinishEvent).
        /// </summary>
        private void ReadDriver(DriverDocument document)
        {
            if (!document.IsEnable || !externDlls.TryGetValue(document.GetDriverKey(), out DriverExternDll dll) || dll.RuntimeInstance == null)
                return;
            List<object> items = DocumentItems(document);
            if (items.Count == 0 || !dll.ConfigurationInstance.TryGetValue(document.Name, out object configuration))
                return;
            MethodInfo read = dll.ReadMethod;
            if (read == null)
            {
                read = dll.RuntimeInstance.GetType().GetMethod("Read");
                dll.ReadMethod = read;
            }
            if (read == null)
                return;
            IList list = (IList)Activator.CreateInstance(read.GetParameters()[1].ParameterType);
            foreach (object item in items)
                list.Add(item);
            read.Invoke(dll.RuntimeInstance, new object[] { configuration, list });
        }

        /// <summary>
        /// The driver's state (1 connecting, 0 connected, -1 lost, 2 disconnecting) on its status tags; when it
        /// is lost its items' tags turn bad.
        /// </summary>
        private void SetDriverStatus(string driverKey, int status, int error, object info)
        {
            if (driverStatuses != null && driverStatuses.TryGetValue(driverKey, out DriverStatus driverStatus))
            {
                foreach (ITag tag in driverStatus.Status)
                    tag?.SetValueWithEngineInfo(status, engineInfo);
            }
            if (status != -1 || externDlls == null || !externDlls.TryGetValue(driverKey, out DriverExternDll dll) || dll.DriverItemsDic == null)
                return;
            foreach (List<object> items in dll.DriverItemsDic.Values)
                foreach (object item in items)
                    if (tagsByItem.TryGetValue(item, out List<ITag> tags))
                        foreach (ITag tag in tags)
                            SetTagQualityToBadConfig(tag, error);
        }

        private void UpdateDriverStatus(string driverKey, int status, int error, object info) => SetDriverStatus(driverKey, status, error, info);

        /// <summary>
        /// A read or write of the tag finished: good quality on success (0), bad otherwise.
        /// </summary>
        private void UpdateTagState(ITypeString tag, int result, bool isRead)
        {
            if (tag is ITag itag)
            {
                if (result == 0)
                    itag.Quality.Value = 192;
                else
                    SetTagQualityToBadConfig(itag, result);
            }
            else if (tag is TagManager manager)
            {
                foreach (ITag member in manager.FlatTags)
                    if (member != null)
                        UpdateTagState(member, result, isRead);
            }
        }


        private void tagCommResultFinish(ITagComm tag, int result, bool isRead) => UpdateTagState(tag as ITypeString, result, isRead);

        private static void SetTagQualityToBadConfig(ITag tag, int error)
        {
            if (tag != null && tag.Quality != null)
                tag.Quality.Value = 0;
        }

        private static void SetToDisconectedValue(ITag tag, int error) => SetTagQualityToBadConfig(tag, error);

        /// <summary>
        /// The open document of the same channel, from the engine's documents before the reload, whose status a
        /// reloaded document takes over.
        /// </summary>
        private DriverDocument GetDocumentWithOldChannel(DriverDocument document)
        {
            if (documentsByName == null)
                return null;
            string channel = document.GetChannelName(false);
            if (!documentsByName.TryGetValue(channel, out List<DriverDocument> previous))
                return null;
            return previous.FirstOrDefault(d => d != document);
        }

        private static void ApplyPreviousStatus(string status, DriverDocument document)
        {
            if (status != null)
                document.Status = status;
        }

        private void RefreshDocumentState(DriverDocument document, bool tryReconnect)
        {
            TryAddDocument(document.GetChannelName(false), document);
        }

        private void CloseDriverRuntime(string driverKey, DriverExternDll dll)
        {
            if (driverTimers.TryGetValue(driverKey, out Timer timer))
            {
                timer.Dispose();
                driverTimers.Remove(driverKey);
            }
            DisconnectDriver(driverKey, dll);
        }

        /// <summary>
        /// The type of the member a dotted name reaches inside a structure ("Motor.Speed" in Pump gives Speed's
        /// type), or null.
        /// </summary>
        private string GetStructureName(DriverStructure structure, string[] members)
        {
            string type = null;
            foreach (string member in members)
            {
                string name = member;
                int bracket = name.IndexOf('[');
                if (bracket >= 0)
                    name = name.Substring(0, bracket);
                DriverStructureItem item = structure?.Items.FirstOrDefault(i => string.Equals(i.Member, name, StringComparison.OrdinalIgnoreCase));
                if (item == null)
                    return null;
                type = item.PlcType;
                driverStructures.TryGetValue(type ?? "", out structure);
            }
            return type;
        }

        private sealed class DelegateCache
        {
            public static readonly DelegateCache Instance = new DelegateCache();

            // A document of the group that is enabled.
            internal bool MatchesDocument(DriverDocument document) => document.IsEnable;
        }
    }
}
