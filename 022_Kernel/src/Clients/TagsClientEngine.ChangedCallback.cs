/*
 * Handles subscription cancellation and incoming server tag notifications for the tags client
 * engine. Unsubscribe and ProcessTagChangedCallback share the m_Subscriptions dictionary.
 * Unsubscribe changes it under a Monitor lock. ProcessTagChangedCallback only reads it, to decide
 * which changed tags get applied to local tag properties through ViewerTagManager. Both methods
 * treat most unexpected exceptions by writing a dump file and calling RestartServers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;

using ConfigSuite;
using GrpcProto.Protos;
using static GrpcProto.Protos.Tags;
using Kernel.Clients;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Security;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using ConfigSuite.ProjectSettings.LogLevel;
using Logger = Kernel.Helpers.Logger;

namespace Kernel.Clients
{
    public partial class TagsClientEngine : AbstractEngine
    {
        /// <summary>
        /// Cancels one property's subscription and drops its local entry; the remote call runs only
        /// when IsTagsServerNull returns false, and its failures are ignored so the local entry is
        /// still removed.
        /// </summary>
        public void Unsubscribe(string propertyName)
        {
            try
            {
                // The lock stays held across the remote call, the Dispose and the Remove, and the
                // finally block releases it on every path, including the restart path.
                Monitor.Enter(m_Subscriptions);
                // The lookup depends on TagKey equality, so a key built from the same property
                // name matches the stored entry.
                var subscription = new TagKey(propertyName);
                if (m_Subscriptions.ContainsKey(subscription))
                {
                    if (!IsTagsServerNull)
                    {
                        try
                        {
                            // A 60000 ms deadline bounds how long the lock on m_Subscriptions is held
                            // if the server does not answer.
                            m_TagsServer.Unsubscribe(new UnsubscribeRequest { PropertyName = propertyName }, 
                                deadline: DateTime.UtcNow.AddMilliseconds(60000));
                        }
                        catch{}
                    }

                    // Dispose runs before Remove, while the entry can still be reached through the
                    // dictionary.
                    m_Subscriptions[subscription].Dispose();
                    m_Subscriptions.Remove(subscription);
                }
            }
            catch
            (Exception e)
            {
                // Only failures from the lookup, Dispose or Remove reach here, because exceptions
                // from the remote call are swallowed above.
                RuntimeLogger.Log(MessageSeverity.Error,RuntimeSource.TagsClientEngine,e);
                // _restartingServers keeps a failure raised during RestartServers from logging and
                // restarting again; if RestartServers throws, the flag stays true and later
                // failures here skip the restart.
                if (!_restartingServers)
                {
                    _restartingServers = true;
                    Logger.LogDumpFile(e, nameof(Unsubscribe));
                    RestartServers();
                    _restartingServers = false;
                }
            }
            finally
            {
                Monitor.Exit(m_Subscriptions);
            }
        }

        /// <summary>
        /// True while m_PendingItems holds at least one queued change, read under its lock.
        /// </summary>
        public bool HasPendingTags
        {
            get
            {
                var response = false;

                try
                {
                    Monitor.Enter(m_PendingItems);
                    response = m_PendingItems.Count > 0;
                }
                finally
                {
                    Monitor.Exit(m_PendingItems);
                }

                return response;
            }
        }


        /// <summary>
        /// Applies one server notification according to stateInfo.Action. When the server handle is
        /// null or stateInfo is null, it returns at once without disposing stateInfo.
        /// </summary>
        private void ProcessTagChangedCallback(StateInfoWithTypeServer stateInfo)
        {
            try
            {
                if (IsTagsServerNull)
                    return;

                if (stateInfo is null)
                    return;

                // Action 0 carries new values. Each item is filtered, then written to its local
                // tag property only if this client holds a subscription for its key.
                if (stateInfo.Action == 0)
                {
                    if (stateInfo.TagsData != null)
                    {
                        ServiceCommonTypes.Tags.TagKey subscription;
                        Tag.ITagProperty tagProperty;
                        object deserializedValue;

                        for (int i = 0; i < stateInfo.TagsData.Length; i++)
                        {
                            var tagData = stateInfo.TagsData[i];
                            // System tags are skipped by a lowercase comparison, so a key "Foo" is
                            // matched against the entry "foo".
                            if (TagManager.LowerViewerSystemTags.Contains(tagData.Key.ToLower()))
                                continue;

                            // Changes stamped with this viewer's own id are skipped, so values
                            // this viewer wrote are not applied to it a second time.
                            if (tagData.ViewerId == ViewerTagManager.Id)
                            {
                                continue;
                            }

                            subscription = new ServiceCommonTypes.Tags.TagKey(tagData);
                            // Member subscriptions of a dynamically sized tag are cleared even
                            // when no subscription for it exists here.
                            if (tagData.IsDynamicTagSize)
                            {
                                ViewerTagManager.ClearTagMembersSubscription(tagData.Key);
                            }
                            // m_Subscriptions is read here without the lock that Unsubscribe takes.
                            if (m_Subscriptions != null && m_Subscriptions.Count > 0)
                            {
                                if (m_Subscriptions.ContainsKey(subscription))
                                {
                                    tagProperty = ViewerTagManager.GetTagProperty
                                        (tagData.Key, tagData.PropertyIndex, false);

                                    if (tagProperty is null)
                                    {
                                        continue;
                                    }

                                    if (tagData.Value is null)
                                        continue;

                                    // IsServerUpdate stays true only while SetValueFromClient runs
                                    // for this item. It is reset after every item, including items
                                    // skipped by the checks above.
                                    PermissionHandler.IsServerUpdate = true;
                                    if (PermissionHandler.ServerUpdateLocker == null)
                                        PermissionHandler.ServerUpdateLocker = new object();

                                    deserializedValue = tagData.Value;

                                    // A Boolean value is passed on as the string "True" or "False"
                                    // rather than as a bool. For example, true becomes "True".
                                    if (tagData.Value.GetType().ToString() == "System.Boolean")
                                        deserializedValue = CultureInfo.CurrentCulture.TextInfo.ToTitleCase
                                            (tagData.Value.ToString());

                                    // EngineInfo points at this engine only for the duration of
                                    // the write and is set back to null afterwards.
                                    tagProperty.EngineInfo = new EngineInfo(this);
                                    tagProperty.SetValueFromClient(deserializedValue, 
                                        tagData.ViewerId.ToString());

                                    tagProperty.EngineInfo = null;
                                }
                            }

                            PermissionHandler.IsServerUpdate = false;
                        }

                        // The reload runs once, after all items are processed, and is bracketed by
                        // Pause and Unpause.
                        if (stateInfo.NeedsReload && !ViewerTagManager.IsRunning)
                        {
                            Pause();

                            Reload();

                            Unpause();
                        }
                    }
                }
                else if (stateInfo.Action == 1)
                {
                    // Action 1 collects the key of every item and clears those tag subscriptions,
                    // but only while the viewer is running and at least one item is present.
                    if (ViewerTagManager.IsRunning && stateInfo.TagsData.Length != 0)
                    {
                        var viewerTagProperties = new string[stateInfo.TagsData.Length];
                        for (int i = 0; i < stateInfo.TagsData.Length; i++)
                            viewerTagProperties[i] = stateInfo.TagsData[i].Key;

                        ViewerTagManager.ClearTagSubscription(viewerTagProperties);
                    }
                }
                else if (stateInfo.Action == 2)
                {
                    // Action 2 works the same way as Action 1 but clears member subscriptions
                    // instead.
                    if (ViewerTagManager.IsRunning && stateInfo.TagsData.Length != 0)
                    {
                        var viewerTagProperties = new string[stateInfo.TagsData.Length];
                        for (int i = 0; i < stateInfo.TagsData.Length; i++)
                            viewerTagProperties[i] = stateInfo.TagsData[i].Key;

                        ViewerTagManager.ClearTagMembersSubscription(viewerTagProperties);
                    }
                }

                // stateInfo is disposed only when processing finishes without an exception.
                stateInfo.Dispose();
            }
            catch (Exception e)
            {
                // Resetting IsServerUpdate here keeps a failed write from leaving later local
                // writes flagged as server updates.
                PermissionHandler.IsServerUpdate = false;
                Console.WriteLine(e.StackTrace);
                Logger.Log(MessageSeverity.Warning, e, $"{nameof(TagsClientEngine)}.{nameof(ProcessTagChangedCallback)}");
                // A NullReferenceException is only logged. Any other exception also writes a dump
                // file and restarts the servers.
                if (e is not NullReferenceException)
                {
                    Logger.LogDumpFile(e, nameof(ProcessTagChangedCallback));
                    RestartServers();
                }
            }
        }
    }
}
