/*
 * Sets up and tears down the engine's state. The constructor creates every tag, server, document,
 * client-wrapper, thread and status collection empty, plus the lock object. Dispose cancels
 * pending work and stops the shared reconnect timer. It then detaches and disconnects each client
 * wrapper, unsubscribes from each server and closes each document, and finally clears and nulls
 * the remaining lists.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Kernel.Engine;
using System.Xml.Serialization;
using LibUA;
using LibUA.Core;
using OPCUAClientEditor;
using Editors;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Tag;

namespace OPCUAClientEngine
{
    public partial class OPCUAClientEngine : AbstractEngine
    {
        /// <summary>
        /// Every collection starts empty rather than null, and syncRoot is created once here as a
        /// shared lock object.
        /// </summary>
        public OPCUAClientEngine() : base()
        {
            this.activeTags = new List<ITag>();
            this.addedTags = new List<ITag>();

            this.servers = new Dictionary<string, OPCUAServer>();
            this.documents = new Dictionary<string, OPCUADocument>();
            this.clientWrappers = new Dictionary<string, SVClientUaWrapper>();

            this.threads = new List<Thread>();
            this.tags = new List<ITag>();
            this.pendingNames = new List<string>();

            this.driverStatuses = new Dictionary<string, DriverStatus>();

            this.syncRoot = new object();

            this.itemsByDocName = new Dictionary<string, List<OPCUAItem>>();
            this.itemsByDocAndSlot = new Dictionary<string, Dictionary<int, List<OPCUAItem>>>();
        }

        private void ReleaseResources()
        {
            EngineThread();
        }

        public void Dispose()
        {
            // Nulling the source after Cancel means a second Dispose skips this step instead of
            // cancelling again.
            if (cancellationSource != null)
            {
                cancellationSource.Cancel();
                cancellationSource = null;
            }

            // Called on the type rather than an instance, so it stops one timer held at class
            // level, not per client.
            LibUA.SVClientUaWrapper.DisposeTryReconnectTimer();

            if (clientWrappers != null)
            {
                foreach (SVClientUaWrapper client in clientWrappers.Values)
                {
                    // The wrapper's engine reference is cleared before it disconnects, so the
                    // wrapper no longer points back at this engine.
                    client.SetEngine(null);
                    client.Disconnect();
                }
                clientWrappers.Clear();
                clientWrappers = null;
            }

            if(servers != null)
            {
                // Locking the dictionary itself makes this block wait for any other code that
                // locks servers.
                lock(servers)
                {
                    foreach (OPCUAServer oPCUAServer in servers.Values)
                    {
                        // Passing false removes this engine's subscription from the server.
                        oPCUAServer.Subscribe(this, false);
                    }

                    servers.Clear();
                }
                // Each collection is nulled after clearing, and every block is null-checked, so
                // repeated Dispose calls do nothing here.
                servers = null;
            }

            if (documents != null)
            {
                lock(documents)
                {
                    foreach(var item in documents.Values)
                    {
                        item.Close();
                    }

                    documents.Clear();
                }
                documents = null;
            }

            if (pendingNames != null)
            {
                pendingNames.Clear();
                pendingNames = null;
            }

            if (tagEvents != null)
            {
                tagEvents.Clear();
                tagEvents = null;
            }

            if (activeTags != null)
            {
                activeTags.Clear();
                activeTags = null;
            }

            if (addedTags != null)
            {
                addedTags.Clear();
                addedTags = null;
            }

            listenerRule = null;
        }
    }
}
