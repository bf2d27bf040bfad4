/*
 * Rebuilds the engine's OPC UA subscriptions in one pass while holding syncRoot. Each server first
 * gets Subscribe(this, false) and the open documents are closed. Tags are then reworked: active
 * tags are dropped, the remaining tags are resubscribed, and added tags are merged in. Finally
 * each server gets Subscribe(this, true), the matching groups are reactivated, the client wrappers
 * are disconnected and the channels are loaded again.
 */
using ConfigSuite.Internationalization;
using Editors;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using LibUA;
using OPCUAClientEditor;
using System;
using System.Threading;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace OPCUAClientEngine
{
    /// <summary>
    /// Class OPCUAClientEngine
    /// </summary>
    public partial class OPCUAClientEngine : AbstractEngine
    {
        /// <summary>
        /// Reloading engine operations
        /// </summary>
        protected override void Reloading()
        {
            lock (syncRoot)
            {
                // A reload that arrives while OPC UA startup is still in progress returns at once,
                // without logging or changing anything.
                if (IsStartingOPCUA)
                    return;

                RuntimeLogger.Log(MessageSeverity.Information, RuntimeSource.User, string.Format(StringTable.ReloadingEngine, "OPC UA Client"));

                lock (servers)
                {
                    foreach (var server in servers.Values)
                    {
                        // This call passes false, and the later call passes true, so all the tag
                        // work sits between two calls on each server.
                        server.Subscribe(this, false);
                    }
                }

                lock (documents)
                {
                    foreach (var document in documents.Values)
                    {
                        document.Close();
                    }
                }

                if (cancellationSource == null)
                    cancellationSource = new CancellationTokenSource();

                // Each tag listed in activeTags is unsubscribed and removed from tags, so the
                // resubscribe loop below skips it.
                lock (activeTags)
                {
                    foreach (var tag in activeTags)
                    {
                        lock (tags)
                        {
                            UnsubscribeTag(tag);
                            tags.Remove(tag);
                        }
                    }

                    activeTags.Clear();
                }

                lock (tags)
                {
                    // Null entries are skipped. Each remaining tag is unsubscribed before being
                    // subscribed again with its own CommUri.
                    for (int i = 0; i < tags.Count; i++)
                    {
                        var tag = tags[i];
                        if (tag == null)
                            continue;

                        UnsubscribeTag(tag);
                        SubscribeItem(tag, tag.CommUri);
                    }
                }

                lock (addedTags)
                {
                    if (addedTags.Count > 0)
                    {
                        foreach (var tag in addedTags)
                        {
                            // Only tags whose SubscribeItem returns true are added to tags. Failed
                            // ones are lost when addedTags is cleared.
                            if (SubscribeItem(tag, tag.CommUri))
                            {
                                lock (tags)
                                {
                                    tags.Add(tag);
                                }
                            }
                        }

                        addedTags.Clear();
                    }
                }

                foreach (var server in servers.Values)
                {
                    // If one server throws, the error is logged with its name and the loop moves
                    // on to the next server.
                    try
                    {
                        server.Subscribe(this, true);
                    }
                    catch (Exception)
                    {
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.User, string.Format(StringTable.OPCDA_ServerNotRegister, server.ServerName, "OPC Client"));
                    }
                }

                lock (documents)
                {
                    foreach (var document in documents.Values)
                    {
                        // Documents whose ServerUri has no matching server are skipped, so the
                        // indexer on the next lines cannot miss.
                        if (!servers.ContainsKey(document.ServerUri))
                            continue;

                        var groupName = Paths.ReturnCompiledGroupName(document.FullName, WatchedDirectory);
                        OPCUAGroup group = servers[document.ServerUri].GetGroup(groupName);

                        // The group is activated only when it is found and its inner Group is set.
                        if (group != null)
                        {
                            if (group.Group != null)
                                group.Group.Active = true;
                        }
                    }
                }

                foreach (var wrapper in clientWrappers)
                {
                    wrapper.Value.Disconnect();
                }

                clientWrappers.Clear();
                // The field is left null, and LoadAndStartChannels runs only after every old
                // wrapper has been disconnected.
                clientWrappers = null;

                LoadAndStartChannels();

                RuntimeLogger.Log(MessageSeverity.Information, RuntimeSource.User, string.Format(StringTable.ReloadedEngine, "OPC UA Client"));
            }
        }
    }
}
