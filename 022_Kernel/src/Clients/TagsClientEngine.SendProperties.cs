/*
 * Sends tag property changes to the tags server as SetTags gRPC requests, each with a 60-second
 * deadline. SendPendingProperties takes a snapshot of m_PendingItems under its lock, clears it,
 * and passes the snapshot through FillTagKeys, SendSubscribeProperties and ProcessChangedItems.
 * SubscribeTags turns queued m_Events into ChangedItem records keyed by upper-case tag id. It
 * splits them into size-limited batches with SlpitConvert and sends them through
 * SendParrallelProperties. Most failures are logged rather than rethrown.
 */
using ConfigSuite.ProjectSettings.LogLevel;
using GrpcProto.Protos;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using ServiceCommonTypes.Helpers;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Logger = Kernel.Helpers.Logger;

namespace Kernel.Clients
{
    public partial class TagsClientEngine : AbstractEngine
    {
        /// <summary>
        /// Thread entry point for SendParrallelProperties: state is an object[] whose first element
        /// is one batch. Each thread catches and logs its own exception, so one failed batch does
        /// not stop the others.
        /// </summary>
        private void DoSendProperties(object state)
        {
            try
            {
                var pendings = (List<ChangedItem>)((object[])state)[0];
                // When IsTagsServerNull is true the batch is dropped without any log entry.
                if (!IsTagsServerNull)
                {
                    m_TagsServer.SetTags(new SetTagsRequest() { Items = { ProtobufConverter.CovertToChangedItemsProto(pendings.ToArray()) } }, null, DateTime.UtcNow.AddMilliseconds(60000));
                }
            }
            catch (Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "TagsClientEngine.DoSendProperties");
            }
        }

        /// <summary>
        /// Atomic increment of the shared m_PacketId, so concurrent callers never receive the same
        /// value.
        /// </summary>
        private static long GetNextTaskId()
        {
            return Interlocked.Increment(ref m_PacketId);
        }

        /// <summary>
        /// Greedy batching in one ordered pass: items are added until the next item would bring the
        /// summed GetObjectSize to 1,500,000 or more. Sizes 900000, 700000, 200000 give batches
        /// [900000] and [700000, 200000]. An empty pends produces no batches.
        /// </summary>
        private void SlpitConvert(List<ChangedItem> pends, List<List<ChangedItem>> list)
        {
            int loop = 0;
            while (loop < pends.Count)
            {
                int size = 0;
                int count = 0;

                List<ChangedItem> SubList = new List<ChangedItem>();

                for (; size < 1500000 && (loop) < pends.Count; loop++)
                {
                    var c = pends[loop];
                    count = ServiceHelpers.GetObjectSize(c);

                    // The SubList.Count check lets an oversized item fill a batch on its own, so
                    // the outer loop always advances. Breaking before loop++ makes the rejected
                    // item start the next batch.
                    if ((size + count) >= 1500000 && SubList.Count > 0)
                        break;

                    size += count;

                    SubList.Add(c);

                    c = null;
                }

                list.Add(SubList);
            }
        }
        /// <summary>
        /// Several batches get one thread each; all threads start together, and Join makes this
        /// method return only after every send ends. A single batch is sent on the calling thread,
        /// where exceptions reach the caller instead of being logged per thread.
        /// </summary>
        private void SendParrallelProperties(List<List<ChangedItem>> pendings)
        {
            if (pendings.Count > 1)
            {
                using (ThreadingManager td = new ThreadingManager(new ParameterizedThreadStart(DoSendProperties), "SendProperties Thread"))
                {
                    foreach (var p in pendings)
                    {
                        td.CreateThread(ApartmentState.MTA, ThreadPriority.Highest, new object[] { p });
                    }
                    td.Start();
                    td.Join();
                }
            }
            else
            {
                foreach (var p in pendings)
                {
                    if (IsTagsServerNull)
                        continue;

                    m_TagsServer.SetTags(new SetTagsRequest() { Items = { ProtobufConverter.CovertToChangedItemsProto(p.ToArray()) } }, null, DateTime.UtcNow.AddMilliseconds(60000));
                }
            }
        }

        public void SendPendingProperties()
        {
            try
            {
                List<object> strs;
                // Clearing inside the lock lets producers keep adding items while this snapshot is
                // processed.
                lock (m_PendingItems)
                {
                    if (m_PendingItems.Count == 0)
                        return;

                    // With no server the method returns before Clear, so the pending items stay
                    // queued for a later call.
                    if (IsTagsServerNull)
                        return;

                    strs = m_PendingItems.ToList();
                    m_PendingItems.Clear();

                    if (m_ReceivedPackets == null)
                        m_ReceivedPackets = new Dictionary<long, List<ChangedItem>>();
                }
                var pendings = new List<ChangedItem>();

                List<KeyValuePair<string[], byte[]>> cPendings = new List<KeyValuePair<string[], byte[]>>();

                // FillTagKeys fills cPendings from the snapshot, and SendSubscribeProperties
                // returns the changed items handed to ProcessChangedItems.
                FillTagKeys(strs, cPendings);
                pendings = SendSubscribeProperties(cPendings);
                strs.Clear();
                strs = null;

                ProcessChangedItems(pendings);

                // Forces a full generation-2 collection only after large rounds of more than 1000
                // items.
                if (pendings.Count > 1000)
                {
                    GC.Collect(2);
                }

            }
            catch (Exception ex)
            {
                // The flag keeps a failure from starting a second RestartServers while one is
                // already running.
                if (!_restartingServers)
                {
                    _restartingServers = true;
                    RestartServers();
                    _restartingServers = false;
                }
                Logger.Log(MessageSeverity.Error, ex, "TagsClientEngine.SendPendingProperties");
                Logger.LogDumpFile(ex, "SendPendingProperties");
            }
        }

        /// <summary>
        /// Converts every queued event into a ChangedItem while holding the lock, then clears the
        /// queue. Sending and cleanup happen after the lock is released.
        /// </summary>
        private void SubscribeTags()
        {
            try
            {
                if (m_Events.Count < 1)
                    return;

                if (IsTagsServerNull)
                    return;

                List<List<ChangedItem>> changed = null;
                List<ChangedItem> c = null;
                // pends aliases m_Events, so the lock is taken on the event list itself.
                List<IEvent> pends = m_Events;

                lock (pends)
                {
                    c = new List<ChangedItem>();
                    int cLoop;
                    for (cLoop = 0; cLoop < m_Events.Count; cLoop++)
                    {
                        var ev = m_Events[cLoop];

                        ChangedItem item = new ChangedItem();
                        ITagProperty tp = null;
                        string id = "";

                        if (ev.Info is ITagProperty)
                        {
                            tp = (ITagProperty)ev.Info;

                            if (tp.Tag is ITag)
                            {
                                // The id is the second '/'-separated part of the name in upper
                                // case: "a/b/c" becomes "B".
                                id = ((ITag)tp.Tag).Name.ValueString.Split('/')[1].ToUpper();
                            }
                            else if (tp.Tag is DynamicVector)
                            {
                                id = TagManager.GetVectorFullName((DynamicVector)tp.Tag).ToUpper();
                            }
                            else
                            {
                                // Other tag types are still sent, with an empty key but with their
                                // property index.
                                id = "";
                            }

                            item.PropertyIndex = tp.Index;
                        }
                        else if (ev.Info is TagKey key)
                        {
                            id = key.ToString().ToUpper();

                            // Viewer tags are left out of the batch entirely.
                            if (ViewerTagManager.IsViewerTag(id))
                                continue;

                            tp = ViewerTagManager.GetTagProperty(key.ToString().ToUpper(), false);
                            item.PropertyIndex = key.PropertyIndex;
                        }

                        item.Key = id;

                        // Value is set only when a property was resolved; otherwise the item keeps
                        // its default value.
                        if (tp != null)
                            item.Value = tp.Value;

                        c.Add(item);
                        item = null;
                    }

                    m_Events.Clear();
                }

                // Batches are built and sent outside the lock, so new events can be queued during
                // slow network calls.
                changed = new List<List<ChangedItem>>();
                SlpitConvert(c, changed);
                SendParrallelProperties(changed);

                // Items are disposed and nulled only after every send has finished.
                if (c != null)
                {
                    for (int i = 0; i < c.Count; i++)
                    {
                        if (c[i] == null)
                            continue;

                        c[i].Dispose();
                        c[i] = null;
                    }
                    c.Clear();
                    c = null;
                }

                // Each batch list is emptied and released as well.
                if (changed != null)
                {
                    for (int i = 0; i < changed.Count; i++)
                    {
                        if (changed[i] == null)
                            continue;

                        for (int j = 0; j < changed[i].Count; j++)
                        {
                            if (changed[i][j] == null)
                                continue;

                            changed[i][j].Dispose();
                            changed[i][j] = null;
                        }
                        changed[i].Clear();
                        changed[i] = null;
                    }
                    changed.Clear();
                    changed = null;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged under the name SendPropertyChanges and are not rethrown.
                Logger.Log(MessageSeverity.Error, ex, "TagsClientEngine.SendPropertyChanges");
            }
        }
    }
}
