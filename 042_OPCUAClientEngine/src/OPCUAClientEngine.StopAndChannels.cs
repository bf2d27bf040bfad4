/*
 * Stops the OPC UA client engine, starts one worker thread per channel, and attaches per-tag
 * change events. Stopping logs, removes the tag-collection listener, disposes, calls the base stop
 * and logs again. LoadAndStartChannels resets the shared servers and documents maps, groups
 * enabled documents by channel name and starts a named thread for each new channel. It then
 * indexes every loaded document under its upper-cased compiled group name. SubscribeTag keeps at
 * most one stored event per tag in tagEvents.
 */
using Kernel;
using System;
using System.Linq;
using Kernel.Engine;
using System.Collections.Generic;
using System.Collections.Specialized;
using ConfigSuite;
using Editors;
using ConfigSuite.Internationalization;
using OPCUAClientEditor;
using System.Threading;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System.Runtime.InteropServices;

namespace OPCUAClientEngine
{
    public partial class OPCUAClientEngine : AbstractEngine
    {
        protected override void Stopping()
        {
            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Info, RuntimeSource.Engine,
                string.Format(StringTable.StoppingEngine, "OPC UA Client"));

            // The listener is removed before Dispose and base.Stopping, so the later teardown
            // steps run with OnTagCollectionChanged no longer registered.
            TagManager.UnregisterCollectionChanged(ListenerRule, new NotifyCollectionChangedEventHandler(OnTagCollectionChanged));
            Dispose();

            base.Stopping();

            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Info, RuntimeSource.Engine,
                string.Format(StringTable.StoppedEngine, "OPC UA Client"));
        }

        private void LoadAndStartChannels()
        {
            lock (servers)
            {
                servers.Clear();
            }

            lock (documents)
            {
                documents.Clear();
            }

            InitializeCollections();

            IList<IDocument> allDocuments = new OPCUAEditor().LoadAllDocuments();

            List<string> startedChannels = new List<string>();

            Dictionary<string, List<OPCUADocument>> copyChannelDocuments = new Dictionary<string, List<OPCUADocument>>();

            foreach (OPCUADocument document in allDocuments)
            {
                RegisterStatusTags(document);
                document.LoadSaveExpression(this, true);
                // Disabled documents still get their status tags registered above, but they are
                // marked with status -2 and are left out of every channel group.
                if (!document.EvaluateEnable())
                {
                    UpdateDocumentStatus(document, -2, 0);
                    continue;
                }

                string channelName = document.GetChannelName(false);
                // Documents that share a channel name end up in one list, so three enabled
                // documents on channel "A" produce one entry with three documents and one thread.
                if (copyChannelDocuments.ContainsKey(channelName))
                {
                    copyChannelDocuments[channelName].Add(document);
                    continue;
                }

                copyChannelDocuments[channelName] = new List<OPCUADocument>() { document };
            }

            foreach (KeyValuePair<string, List<OPCUADocument>> kvp in copyChannelDocuments)
            {
                DocumentGroupContext context = new DocumentGroupContext();
                context.Engine = this;
                context.DocumentGroup = kvp;

                WaitForCancellation();

                // A thread starts only if no client wrapper already exists for the channel, the
                // channel was not started in this call, and its list holds at least one document.
                if (!clientWrappers.ContainsKey(kvp.Key) && !startedChannels.Contains(kvp.Key)
                    && kvp.Value != null && kvp.Value.Count > 0)
                {
                    startedChannels.Add(kvp.Key);
                    threads.Add(new Thread(context.ProcessGroup));

                    threads.Last().Name = kvp.Key;
                    // The STA apartment state is requested only when the process is not on Linux.
                    if (!RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                    {
                        threads.Last().SetApartmentState(ApartmentState.STA);
                    }
                    threads.Last().Start();
                    // Join waits at most 100 ms, which spaces out thread starts; a thread still
                    // running after that keeps running.
                    threads.Last().Join(100);
                }

                // Every loaded document is indexed here, disabled ones included. Because the loop
                // repeats for each group, ContainsKey keeps only the first document for each
                // upper-cased name.
                foreach (OPCUADocument doc in allDocuments)
                {
                    string chName = global::Kernel.Helpers.Paths.ReturnCompiledGroupName(doc.FullName, doc.Editor.DocDirectory);
                    lock (documents)
                    {
                        if (!documents.ContainsKey(chName.ToUpper()))
                        {
                            documents.Add(chName.ToUpper(), doc);
                        }
                    }
                }
            }
        }

        private void SubscribeTag(ITag tag, bool subscribe, string address)
        {
            ITagEvent OPCUAClientTagEvent = null;

            tagEvents ??= new Dictionary<ITag, ITagEvent>();

            if (!subscribe)
            {
                // Unsubscribing detaches the stored event but leaves its entry in tagEvents.
                if (tagEvents.TryGetValue(tag, out OPCUAClientTagEvent))
                {
                    tag.Value.Subscribe(OPCUAClientTagEvent, subscribe, false);
                }
                return;
            }

            if (tag == null)
            {
                return;
            }

            OPCUADocument doc = FindDocument(tag.CommUri);

            if (doc == null)
            {
                return;
            }

            string chName = doc.GetChannelName(false);
            OPCUAClientTagEvent = CreateEvent(Kernel.Engine.EngEventType.Unsolicited, TagEventType.Change) as ITagEvent;
            OPCUAClientTagEvent.Id = 3;
            OPCUAClientTagEvent.Info = new string[] { chName, address };

            tag.Value.Subscribe(OPCUAClientTagEvent, subscribe, false);

            // A tag that was already subscribed has its old event detached and replaced, so only
            // the newest event stays attached.
            if (tagEvents.ContainsKey(tag))
            {
                tag.Value.Subscribe(tagEvents[tag], false, false);
                tagEvents[tag] = OPCUAClientTagEvent;
                return;
            }

            tagEvents.Add(tag, OPCUAClientTagEvent);
        }
    }
}
