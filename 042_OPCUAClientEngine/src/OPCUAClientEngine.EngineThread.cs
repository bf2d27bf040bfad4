/*
 * Starts the OPC UA client engine on its worker thread by loading channels, subscribing every
 * engine tag and then each client connector's write documents. Tags whose item string contains "#"
 * go through SubscribeTag; the rest go through SubscribeItem and are kept in the shared tags list
 * only when that succeeds. Each connector then gets its document subscriptions, slot-grouped
 * forced reads and one keep-alive. Cancellation is checked before each tag and ends startup early
 * through OperationCanceledException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LibUA;

using Kernel.Engine;
using Kernel.Messages;
using Kernel.Helpers;
using Kernel.Tag;
using ConfigSuite.Internationalization;
using System.Threading;

namespace OPCUAClientEngine
{
    public partial class OPCUAClientEngine : AbstractEngine
    {
        /// <summary>
        /// Runs the startup sequence once. IsStartingOPCUA stays true until every tag and connector
        /// has been processed.
        /// </summary>
        private void EngineThread() //Main engine funtion
        {
            try
            {
                IsStartingOPCUA = true;

                // Channels are loaded before any tag is subscribed.
                LoadAndStartChannels();

                /*LOGICAL THREAD FOR MONITORED OPCUArequests*/
                IList<ITypeString> data = TagManager.RetrieveEngineTags(ListenerRule);

                for (int i = 0; i < data.Count; i++)
                {
                    // Throws OperationCanceledException if a stop was requested, which ends the
                    // loop at the tag boundary.
                    WaitForCancellation();

                    ITag tag = data[i] as ITag;

                    if (tag != null)
                    {
                        if (tag.CommUri.Item.Contains("#"))
                        {
                            // Item strings with "#" take a separate path and are not added to the
                            // tags list here.
                            SubscribeTag(tag, true, tag.CommUri.Item);
                        }
                        else if (SubscribeItem(tag, tag.CommUri))
                        {
                            // The tags list is shared, so additions are made under its lock.
                            lock (tags)
                            {
                                tags.Add(tag);
                            }
                        }
                    }
                }
                //FINE THREAD LOGICO

                lock (clientWrappers)
                {
                    // clientWrappers stays locked while every connector is subscribed.
                    foreach (SVClientUaWrapper SVConnector in clientWrappers.Values)
                        SubscribeClientItems(SVConnector);
                }

                // Not reached after a cancellation, so the flag then stays true.
                IsStartingOPCUA = false;
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Debug, RuntimeSource.Unknown, string.Format(StringTable.StartedEngine, "OPC UA Client"));
            }
            catch (OperationCanceledException)
            {
            }

            // Cleared after normal completion or cancellation. Any other exception leaves this
            // method before this line.
            cancellationSource = null;
        }

        /// <summary>
        /// Handles only documents not listed in DocsReadOnly. It subscribes their items and forces
        /// reads grouped by slot.
        /// </summary>
        private void SubscribeClientItems(SVClientUaWrapper connector)
        {
            List<string> documents = connector.GetDocName();
            // Becomes true if any document led to a subscription or a forced read.
            bool tr = false;

            foreach (var doc in documents)
            {
                if (!connector.DocsReadOnly.Contains(doc))//CHECK ONLY WRITE DOCS
                {
                    if (itemsByDocName.ContainsKey(doc))
                    {
                        List<OPCUAItem> DocItemList = itemsByDocName[doc];

                        // One entry per tag. If two items share a tag, the later item's name wins,
                        // so items A then B for tag T give T→B.
                        Dictionary<ITag, string> OpcItemList = new Dictionary<ITag, string>();

                        foreach (OPCUAItem OpcItem in DocItemList)
                        {
                            if (!OpcItemList.ContainsKey(OpcItem.Tag))
                                OpcItemList.Add(OpcItem.Tag, OpcItem.ItemName);
                            else
                                OpcItemList[OpcItem.Tag] = OpcItem.ItemName;
                        }

                        // Tags are registered as monitored before the subscription is made.
                        connector.AddTagsMonitored(OpcItemList.Keys.ToList());
                        connector.Subscribe(OpcItemList, doc);
                        tr = true;
                    }

                    lock (itemsByDocAndSlot)
                    {
                        if (itemsByDocAndSlot.ContainsKey(doc))
                        {
                            Dictionary<int, List<OPCUAItem>> items = itemsByDocAndSlot[doc];
                            Dictionary<int, List<ITag>> GroupTags = new Dictionary<int, List<ITag>>();

                            foreach (KeyValuePair<int, List<OPCUAItem>> j in items)
                            {
                                List<ITag> tmp;

                                // Adds each tag to a slot's list only once, e.g. slot 3 with tags
                                // T, T, U gives [T, U].
                                if (!GroupTags.ContainsKey(j.Key))
                                {
                                    tmp = new List<ITag>();
                                    GroupTags.Add(j.Key, tmp);
                                }
                                else tmp = GroupTags[j.Key];

                                foreach (var k in j.Value)
                                {
                                    if (!tmp.Contains(k.Tag))
                                        tmp.Add(k.Tag);
                                }
                            }

                            connector.ForceRead(GroupTags);
                            tr = true;
                        }
                    }
                }
            }

            // KeepAlive is called at most once per connector, however many documents were handled.
            if (tr)
            {
                connector.KeepAlive();
            }
        }

        /// <summary>
        /// Does nothing when there is no cancellation source.
        /// </summary>
        private void WaitForCancellation()
        {
            CancellationToken token;

            if (cancellationSource != null)
            {
                token = cancellationSource.Token;
            }
            else return;

            if (token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }
        }
    }
}
