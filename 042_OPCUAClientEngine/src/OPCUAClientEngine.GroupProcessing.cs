/*
 * Sets up one OPC UA client for each group of documents that share a project path, so that all of
 * them use a single connection and a single driver status entry. ProcessGroup gathers the status
 * tags, builds the client from the first document's settings, puts it in the engine's client
 * table, and then adds subscriptions and subscribes items. ClientItemTask holds what a deferred
 * write needs, so that a parameterless Run can pass it to WriteItem.
 */
using System.Collections.Generic;
using System.Linq;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Tag;
using LibUA;
using OPCUAClientEditor;

namespace OPCUAClientEngine
{
    public partial class OPCUAClientEngine : AbstractEngine
    {
        private sealed partial class DocumentGroupContext
        {
            internal void ProcessGroup()
            {
                List<OPCUADocument> docList;
                OPCUADocument doc;
                DriverStatus status;
                DriverStatus currentStatus;
                ITag tagstatusRead, tagstatusWrite;
                try
                {
                    // The key is the project path, and it indexes both driverStatuses and
                    // clientWrappers.
                    string prjPath = DocumentGroup.Key;
                    docList = DocumentGroup.Value;
                    doc = DocumentGroup.Value.First();

                    // Creating and storing the entry here means the lookup inside the loop below
                    // finds it for every document.
                    if (!Engine.driverStatuses.TryGetValue(prjPath, out status))
                    {
                        status = new DriverStatus();
                        Engine.driverStatuses.Add(prjPath, status);
                    }

                    foreach (OPCUADocument opcDoc in DocumentGroup.Value)
                    {
                        if (!Engine.driverStatuses.TryGetValue(prjPath, out currentStatus))
                        {
                            continue;
                        }

                        foreach (ITag tag in currentStatus.Status)
                        {
                            status.AddStatusTag(tag, 0, opcDoc);
                        }

                        // The tags from the read and write dictionaries are registered against the
                        // matching document with codes 1 and 2.
                        if (currentStatus.StatusReadDic != null && currentStatus.StatusReadDic.TryGetValue(opcDoc, out tagstatusRead))
                        {
                            status.AddStatusTag(tagstatusRead, 1, opcDoc);
                        }

                        if (currentStatus.StatusWriteDic != null && currentStatus.StatusWriteDic.TryGetValue(opcDoc, out tagstatusWrite))
                        {
                            status.AddStatusTag(tagstatusWrite, 2, opcDoc);
                        }
                    }

                    // Only the first document supplies the connection and subscription settings,
                    // and the other documents in the group reuse this client.
                    SVClientUaWrapper cl = new SVClientUaWrapper(doc.Target, doc.Port,
                        doc.ServerName, 600, doc.IsAnonymous, doc.Username,
                        doc.Password, doc.SecurityMode, doc.SecurityPolicy,
                        true, doc.FullNameDocument, Engine, status,
                        doc.ArrayBrowseMode);
                    cl.UpdateSubscriptionSettings(doc.SubscriptionProperties.PublishingInterval,
                        doc.SubscriptionProperties.MaxNotificationPerPublish,
                        doc.SubscriptionProperties.Priority, doc.SubscriptionProperties.SamplingInterval,
                        doc.SubscriptionProperties.QueueSize, doc.SubscriptionProperties.DiscardOldest);

                    // Only the first document's Action is checked, and its full name is the one
                    // passed to the constructor above.
                    if (doc.Action == Kernel.Helpers.Actions.Delete)
                    {
                        cl.DocsReadOnly.Add(doc.FullNameDocument);
                    }

                    // Removing before Add replaces any earlier client for the same path, because
                    // Dictionary.Add would throw on a duplicate key.
                    if (Engine.clientWrappers != null)
                    {
                        lock (Engine.clientWrappers)
                        {
                            if (Engine.clientWrappers.ContainsKey(prjPath))
                            {
                                Engine.clientWrappers.Remove(prjPath);
                            }

                            Engine.clientWrappers.Add(prjPath, cl);
                        }
                    }

                    // The first document is skipped because the client was already built with its
                    // full name, so each of the remaining documents gets its own subscription.
                    foreach (OPCUADocument document in docList.Skip(1))
                    {
                        cl.AddSubscription(document.FullNameDocument);
                    }

                    Engine.SubscribeClientItems(cl);

                    // Unlike the loop above, this loop includes the first document, so the items
                    // of every document are subscribed.
                    foreach (OPCUADocument document in docList)
                    {
                        Engine.SubscribeItems(cl, document);
                    }
                }
                catch (System.Exception ex)
                {
                    // Any failure is logged with the group key and ends processing of this group,
                    // and a client that was registered before the failure stays in clientWrappers.
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Engine, "OPC UA document group " + DocumentGroup.Key + " -- ", ex);
                    return;
                }
            }
        }

        /// <summary>
        /// Carries the engine, client, item and text value, so that a single call can perform the
        /// write later.
        /// </summary>
        private sealed class ClientItemTask
        {
            public OPCUAClientEngine Engine;
            public OPCUAItem Item;
            public SVClientUaWrapper Client;
            public string Value;

            internal void Run()
            {
                Engine.WriteItem(Client, Item, Value);
            }
        }

        private sealed partial class DocumentContext
        {
            public OPCUADocument Document;
            public OPCUAClientEngine Engine;
        }
    }
}
