/*
 * Registers runtime tags against OPC UA documents, removes them again, and feeds per-channel
 * status tags. SubscribeItem resolves the tag's document through FindDocument and stores an
 * OPCUAItem either in one list per document or in a list per document and ReadInterval,
 * subscribing it when the document has an action. UnsubscribeTag walks both stores and undoes that
 * work. RegisterStatusTags creates the DriverStatus, keyed by channel name, that
 * UpdateDocumentStatus and UpdateDriverStatus later look up under a lock; a channel with no
 * registered DriverStatus receives no updates.
 */
using Kernel;
using Kernel.Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using Editors;
using Kernel.Tag;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using OPCUAClientEditor;
using LibUA;

namespace OPCUAClientEngine
{
    //
    // ENGINE (is which Manage the Hardware Layer)
    //
    public partial class OPCUAClientEngine : AbstractEngine
    {
        //
        // MANAGE TAG
        //
        private bool SubscribeItem(ITag i, ICommURI o)
        {
            // Only URIs whose Server equals the Butano enum name are handled; any other URI
            // returns false, so the tag is reported as not taken.
            if (o.Server != ServerType.Butano.ToString())
                return false;

            OPCUADocument driver = FindDocument(o);

            if (driver == null)
                return false;
            // A document is skipped only when Enable is exactly the string "FALSE".
            if (driver.Enable == "FALSE")
                return false;

            string local_addet = driver.FullNameDocument;

            List<OPCUAItem> list;

            // ReadType 0 keeps one list per document; any other value groups items by
            // ReadInterval, so a document read every 500 stores its items under
            // itemsByDocAndSlot[name][500].
            if (driver.ReadType == 0)
            {
                if (!itemsByDocName.ContainsKey(local_addet))
                {
                    list = new List<OPCUAItem>();
                    itemsByDocName.Add(local_addet, list);
                }
                else
                    list = itemsByDocName[local_addet];
            }
            else
            {
                // The outer and inner dictionaries are created and looked up under the lock on
                // itemsByDocAndSlot.
                lock (itemsByDocAndSlot)
                {
                    Dictionary<int, List<OPCUAItem>> dSync;

                    if (!itemsByDocAndSlot.ContainsKey(local_addet))
                    {
                        //
                        // CREATE DICTS
                        //
                        dSync = new Dictionary<int, List<OPCUAItem>>();
                        list = new List<OPCUAItem>();
                        dSync.Add(driver.ReadInterval, list);
                        itemsByDocAndSlot.Add(local_addet, dSync);
                    }
                    else
                    {
                        //
                        // Check second dictionary
                        dSync = itemsByDocAndSlot[local_addet];

                        if (!dSync.ContainsKey(driver.ReadInterval))
                        {
                            list = new List<OPCUAItem>();
                            dSync.Add(driver.ReadInterval, list);
                        }
                        else
                            list = dSync[driver.ReadInterval];
                    }
                }
            }

            string channel_name = driver.GetChannelName(false);

            // When the channel already has a client that is not connected, the tag's quality is
            // set to 8 before storing; with no client the quality is left as it is.
            if (clientWrappers.ContainsKey(channel_name))
            {
                if (!clientWrappers[channel_name].IsConnected())
                    i.Quality.Value = 8;
            }

            var item = new OPCUAItem(i, o.Item);

            // List.Contains uses OPCUAItem equality; an existing match returns true without
            // subscribing a second time.
            if (list.Contains(item))
                return true;

            // Subscribe runs before the item joins the list, and only when the document has an
            // Action.
            if (driver.Action != Actions.None)
                item.Subscribe(this, driver, true);

            list.Add(item);

            return true;
        }
        private bool UnsubscribeTag(ITag i)
        {
            bool removed = false;

            // Flattens the slot dictionary into (document name, list) pairs so both stores are
            // scanned in one loop.
            var slotLists = itemsByDocAndSlot.SelectMany(d => d.Value.Select(s => new KeyValuePair<string, List<OPCUAItem>>(d.Key, s.Value)));

            foreach (var kp in itemsByDocName.Concat(slotLists))
            {
                // Upper-cased to match the keys of documents, as FindDocument does.
                string group_name = kp.Key.ToUpper();
                List<OPCUAItem> list = kp.Value;

                var itemToRemove = list.FirstOrDefault(item => item.Tag.FullName == i.FullName);

                // Loops because the same tag can appear several times in a list, removing one
                // entry per pass; if the document is no longer in documents the loop stops and the
                // entries stay.
                while (itemToRemove != null)
                {
                    if (!documents.TryGetValue(group_name, out OPCUADocument doc))
                        break;

                    // The item is unsubscribed and its child released before removal, then its
                    // monitoring is dropped from the channel's wrapper when one exists.
                    itemToRemove.Subscribe(this, doc, false);
                    itemToRemove.UnsubscribeChild();

                    list.Remove(itemToRemove);

                    string channel_name = doc.GetChannelName(false);

                    if (clientWrappers.TryGetValue(channel_name, out SVClientUaWrapper wrapper))
                        wrapper.RemoveTagMonitored(itemToRemove.Tag);

                    removed = true;

                    itemToRemove = list.FirstOrDefault(item => item.Tag.FullName == i.FullName);
                }
            }

            // True when at least one entry was removed from either store.
            return removed;
        }

        //
        // Get Document
        //
        private OPCUADocument FindDocument(ICommURI i)
        {
            // The group is resolved against WatchedDirectory; an empty or null result yields null.
            string group_name = Paths.ReturnCompiledGroupName(i.Group, WatchedDirectory);

            if (string.IsNullOrEmpty(group_name))
                return null;

            if (documents.ContainsKey(group_name.ToUpper()))
                return documents[group_name.ToUpper()];

            return null;
        }

        private void UpdateDocumentStatus(OPCUADocument st, int vT, int o)
        {
            //
            // Take the channel name
            //
            if (st == null)
                return;   

            string chan = st.GetChannelName(false);

            //
            // Add
            //
            this.UpdateDriverStatus(chan, st, vT, o);
        }
        private void UpdateDriverStatus(string chan, IDriverAsDeviceDocument doc, int vT, int o)
        {
            if (driverStatuses == null)
                return;

            if (string.IsNullOrEmpty(chan))
                return;

            Dictionary<string, DriverStatus> dStatusTag = driverStatuses;

            // Locks the status dictionary itself; a missing or null entry is ignored.
            lock (dStatusTag)
            {
                if (!driverStatuses.TryGetValue(chan, out DriverStatus ds))
                    return;

                if (ds == null)
                    return;

                //
                // Add
                //
                ds.UpdateStatusTag(vT, o, doc);
            }
        }

        private void RegisterStatusTags(OPCUADocument doc)
        {
            if (doc == null)
                return;

            // Take the channel name
            string chan = doc.GetChannelName(false);

            if (!string.IsNullOrEmpty(doc.Status))
                TagManager.GetRuntimeTagFromTagName(doc.Status);

            if (!string.IsNullOrEmpty(doc.StatusRead))
                TagManager.GetRuntimeTagFromTagName(doc.StatusRead);

            if (!string.IsNullOrEmpty(doc.StatusWrite))
                TagManager.GetRuntimeTagFromTagName(doc.StatusWrite);

            // With no status names set, no DriverStatus is created, so later updates for this
            // channel stop at UpdateDriverStatus.
            if (string.IsNullOrEmpty(doc.Status) && string.IsNullOrEmpty(doc.StatusRead) && string.IsNullOrEmpty(doc.StatusWrite))
                return;

            // One DriverStatus per channel is shared by every document on that channel, each added
            // with its Status name.
            if (!driverStatuses.TryGetValue(chan, out DriverStatus ds))
            {
                ds = new DriverStatus();
                driverStatuses.Add(chan, ds);
            }

            ds.AddStatusTag(doc.Status, doc);
        }
    }
}
