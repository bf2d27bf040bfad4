/*
 * Brings one document's OPC UA subscription in line with its enabled state. When the document is
 * enabled, the method either reuses the channel's existing client wrapper or builds a new wrapper
 * from the document's connection and subscription settings and stores it under the channel name.
 * In the reuse case it registers the document if needed and adds its tags as monitored items. When
 * the document is disabled, it disconnects and drops the wrapper if that wrapper serves at most
 * one document; otherwise it removes only this document's items. The engine's pendingNames list
 * marks channels that are being set up, so concurrent runs for the same channel back off, and each
 * enabled path clears its mark in a finally block.
 */
using Kernel.Engine;
using Kernel.Helpers.Drivers;
using Kernel.Tag;
using LibUA;
using OPCUAClientEditor;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OPCUAClientEngine
{
    public partial class OPCUAClientEngine : AbstractEngine
    {
        private sealed partial class DocumentContext
        {
            internal void RunSubscriptionSync()
            {
                // With no document there is nothing to sync, so the method returns before touching
                // any shared engine state.
                if (Document == null)
                {
                    return;
                }

                Document.EnableChanged();
                var channel = Document.GetChannelName(false);
                // Runs that get the same string instance for the channel name are serialized by
                // this lock.
                lock (channel)
                {
                    if (Document.EvaluateEnable())
                    {
                        // The pending list is created on first use here rather than up front.
                        if (Engine.pendingNames == null)
                        {
                            Engine.pendingNames = new List<string>();
                        }

                        // Polls up to five times, one second apart, for another run to clear this
                        // channel's pending mark; if the mark is still there afterwards, the
                        // locked check below returns without doing anything.
                        int attempts = 0;
                        while (Engine.pendingNames.Contains(channel) && attempts < 5)
                        {
                            Thread.Sleep(1000);
                            attempts++;
                        }

                        // The check and the add happen under one lock, so two runs cannot both
                        // claim the channel.
                        lock (Engine.pendingNames)
                        {
                            if (Engine.pendingNames.Contains(channel))
                            {
                                return;
                            }
                            Engine.pendingNames.Add(channel);
                        }

                        if (Engine.clientWrappers.ContainsKey(channel))
                        {
                            SVClientUaWrapper myConnection = Engine.clientWrappers[channel];
                            try
                            {
                                // Passing true marks the document as active in the status tags;
                                // the disabled branch passes false.
                                Engine.UpdateStatusTags(myConnection, Document, true);

                                List<OPCUAItem> items = null;
                                // The first time a document is seen on an existing connection, it
                                // is registered and a subscription named after its full name is
                                // added; the second lookup returns if registration still produced
                                // no item list.
                                if (!Engine.itemsByDocName.TryGetValue(Document.FullNameDocument, out items))
                                {
                                    Engine.RegisterDocument(Document);
                                    myConnection.AddSubscription(Document.FullNameDocument);
                                }

                                if (!Engine.itemsByDocName.TryGetValue(Document.FullNameDocument, out items))
                                {
                                    return;
                                }

                                // Iterating a copy keeps enumeration valid even if the engine's
                                // list changes while items subscribe.
                                var copy = new List<OPCUAItem>(items);
                                Dictionary<ITag, string> myItems = new Dictionary<ITag, string>();
                                // Items are keyed by tag, so when two items share a tag the later
                                // item's name wins; for example, items A and B on tag T leave T
                                // mapped to B's name.
                                foreach (var item in copy)
                                {
                                    item.Subscribe(Engine, Document, true);
                                    if (myItems.ContainsKey(item.Tag))
                                    {
                                        myItems[item.Tag] = item.ItemName;
                                    }
                                    else
                                    {
                                        myItems.Add(item.Tag, item.ItemName);
                                    }
                                }

                                myConnection.AddSubscription(Document.FullNameDocument);
                                myConnection.AddTagsMonitored(myItems.Keys.ToList());
                                myConnection.AddMonitoredItems(myItems, Document.FullNameDocument);
                            }
                            catch
                            {
                            }
                            finally
                            {
                                // Reports 0 when the client is connected and -1 otherwise, and
                                // this runs even when subscribing threw; releasing the pending
                                // mark lets waiting runs for this channel continue.
                                Engine.UpdateDriverStatus(channel, null, myConnection.IsConnected() ? 0 : -1, 0);
                                lock (Engine.pendingNames)
                                {
                                    Engine.pendingNames.Remove(channel);
                                }
                            }
                        }
                        else
                        {
                            var doc = Document;
                            try
                            {
                                DriverStatus driverStatus;
                                // When the channel has no recorded status, driverStatus keeps its
                                // default value and that value is passed to the new wrapper.
                                Engine.driverStatuses.TryGetValue(channel, out driverStatus);

                                var product = new SVClientUaWrapper(doc.Target, doc.Port, doc.ServerName, 120, doc.IsAnonymous,
                                    doc.Username, doc.Password, doc.SecurityMode, doc.SecurityPolicy, true,
                                    doc.FullNameDocument, Engine, driverStatus, doc.ArrayBrowseMode);

                                // Enable is checked again after the wrapper is built; if the
                                // document was disabled in the meantime, it gets status -2 and the
                                // wrapper is never stored, while the finally block still clears
                                // the pending mark.
                                if (!doc.EvaluateEnable())
                                {
                                    Engine.UpdateDocumentStatus(doc, -2, 0);
                                    return;
                                }

                                product.UpdateSubscriptionSettings(doc.SubscriptionProperties.PublishingInterval,
                                    doc.SubscriptionProperties.MaxNotificationPerPublish,
                                    doc.SubscriptionProperties.Priority,
                                    doc.SubscriptionProperties.SamplingInterval,
                                    doc.SubscriptionProperties.QueueSize,
                                    doc.SubscriptionProperties.DiscardOldest);

                                // Replaces any wrapper stored under the channel since the earlier
                                // ContainsKey check, so exactly one wrapper remains per channel
                                // name.
                                lock (Engine.clientWrappers)
                                {
                                    if (Engine.clientWrappers.ContainsKey(channel))
                                    {
                                        Engine.clientWrappers.Remove(channel);
                                    }
                                    Engine.clientWrappers.Add(channel, product);
                                }

                                // Registration and item subscription happen only after the wrapper
                                // is stored, so they find it under the channel.
                                Engine.RegisterDocument(doc);
                                Engine.SubscribeClientItems(product);
                            }
                            catch
                            {
                            }
                            finally
                            {
                                lock (Engine.pendingNames)
                                {
                                    Engine.pendingNames.Remove(channel);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A disabled document with no client for its channel only has its driver
                        // status set to -2.
                        if (!Engine.clientWrappers.ContainsKey(channel))
                        {
                            Engine.UpdateDriverStatus(channel, null, -2, 0);
                            return;
                        }

                        lock (Engine.clientWrappers)
                        {
                            var client = Engine.clientWrappers[channel];
                            // When this client serves at most one document, the connection is
                            // closed and removed instead of unsubscribing item by item.
                            if (client.GetNumberOfDocuments() <= 1)
                            {
                                client.Disconnect();
                                Engine.clientWrappers.Remove(channel);
                                Engine.UpdateDriverStatus(channel, null, -2, 0);
                                return;
                            }

                            List<OPCUAItem> items;
                            if (!Engine.itemsByDocName.TryGetValue(Document.FullNameDocument, out items))
                            {
                                return;
                            }

                            // When HasMatchingDocument reports false for this client, the
                            // channel's driver status drops to -2, but the client is kept.
                            if (!Engine.HasMatchingDocument(client))
                            {
                                Engine.UpdateDriverStatus(channel, null, -2, 0);
                            }

                            Engine.UpdateStatusTags(client, Document, false);

                            // Each item is unsubscribed inside its own try block, so one failing
                            // item does not stop the rest; a copy is iterated for the same reason
                            // as above.
                            foreach (var item in new List<OPCUAItem>(items))
                            {
                                try
                                {
                                    item.Subscribe(Engine, Document, false);
                                    item.UnsubscribeChild();
                                    client.DeleteMonitoredItems(item.Tag);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
