/*
 * Rebuilds the engine's document table and queue of pending tags from the stored driver documents
 * and the tag manager's tags. Nothing happens while a filter is active. Otherwise the document
 * table is emptied, every tag served by the driver server is queued, and each loaded document is
 * built, subscribed, registered and given a status carried over from an earlier document on the
 * same channel. Documents whose tags changed then have their command tags subscribed, and
 * isClosing is set once the loop is done.
 */
using ConfigSuite.ProjectSettings;
using DriverEditor;
using Editors;
using Kernel.Engine;
using Kernel.Tag;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using ConfigSuite.Internationalization;

namespace DriverEngine
{
    public partial class DriverEngine : AbstractEngine
    {
        private void SyncTagsAndDocuments()
        {
            // Returning here leaves the caches, documents and pending tags exactly as they were.
            if (isFilterActive)
                return;

            setTagsOnReadAsync = ProjectSettingsHandler.SetTagsOnReadAsync;

            InitializeCaches();

            // The event map is created only once and then reused, because every document's
            // Subscribe call below fills the same dictionary.
            if (subscriptionEvents == null)
            {
                subscriptionEvents = new Dictionary<string, Dictionary<string, ITagEvent>>();
            }

            // The documents are cleared under their own lock before reloading, so readers never
            // see a mix of old and new entries.
            lock (documents)
            {
                //Remove all the existing documents
                documents.Clear();
            }

            IList<IDocument> allDriverDocuments = new DriverEditor.DriverEditor().LoadAllDocuments();

            IList<ITag> tags = TagManager.RetrieveAllTags(true);
            IList<DynamicVector> dynamicTags = TagManager.RetrieveAllDynamicsTags();

            //Retrieve tagmanagers
            IList<TagManager> listTagManupulatorToRead = TagManager.RetrieveAllTagManagersBeforeSerializing();

            // Only tags served by the driver server are queued as pending; plain, dynamic and
            // tag-manager tags are filtered the same way.
            lock (pendingTags)
            {
                // pendingTags is not cleared here, so each call adds to whatever is already
                // queued.
                foreach (ITag tag in tags)
                {
                    if (tag.CommUri.Server == ServerType.Driver.ToString())
                    {
                        pendingTags.Add(tag);
                    }
                }

                foreach (DynamicVector tag in dynamicTags)
                {
                    if (tag.CommUri.Server == ServerType.Driver.ToString())
                    {
                        pendingTags.Add(tag);
                    }
                }

                foreach (TagManager tagManager in listTagManupulatorToRead)
                {
                    if (tagManager.CommUri.Server == ServerType.Driver.ToString())
                    {
                        pendingTags.Add(tagManager);
                    }
                }
            }

            lock (documents)
            {
                Dictionary<string, DriverDocument> sharedOpenDocumentsInUse = new Dictionary<string, DriverDocument>();

                foreach (DriverDocument driverDocument in allDriverDocuments)
                {
                    // These document types are only logged as old versions and skipped; they are
                    // never built, subscribed or added to documents.
                    if (driverDocument.Type == DriverTypes.PublisherSubscriber
                        || driverDocument.Type == DriverTypes.Client
                        || driverDocument.Type == DriverTypes.Manipulator
                        || driverDocument.Type == DriverTypes.ClientAndPublisherSubscriber)
                    {
                        string oldVersionMessage = string.Format(StringTable.Driver_OldVersion,
                            driverDocument.FullNameDocument);

                        RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.DriverEngine, oldVersionMessage);

                        continue;
                    }

                    string shortFileName = Paths.GetParcialPath(driverDocument.FullName);

                    if (!string.IsNullOrEmpty(shortFileName))
                    {
                        // Tabs in the partial path become slashes, and this short name is passed
                        // to SubscribeTagChanges further down.
                        shortFileName = shortFileName.Replace("\t", "/");
                    }

                    //if the execution of the document have fail, the status wil tell us that
                    driverDocument.BuildDll(true);

                    driverDocument.Subscribe(this, true, subscriptionEvents);

                    // Removing an existing key first keeps Add from throwing when two documents
                    // share a full name; the later document replaces the earlier one.
                    if (documents.ContainsKey(driverDocument.FullName))
                    {
                        documents.Remove(driverDocument.FullName);
                    }

                    documents.Add(driverDocument.FullName, driverDocument);

                    driverDocument.EnableChanged();

                    string sharedStatus = null;
                    string channelName = driverDocument.GetChannelName(false);

                    // The status is carried over once per channel. For two documents on channel A
                    // with an earlier document in state X, the first gets X and the second gets an
                    // empty string. If no earlier document is found, the status stays null and the
                    // channel is not recorded, so the next document on that channel searches
                    // again.
                    if (sharedOpenDocumentsInUse.TryGetValue(channelName, out DriverDocument previousDriverDocument))
                    {
                        sharedStatus = "";
                    }
                    else
                    {
                        previousDriverDocument = GetDocumentWithOldChannel(driverDocument);

                        if (previousDriverDocument != null)
                        {
                            sharedOpenDocumentsInUse.Add(channelName, previousDriverDocument);
                            sharedStatus = previousDriverDocument.Status;
                        }
                    }

                    // The status is applied before the refresh, so RefreshDocumentState works from
                    // the carried-over value.
                    ApplyPreviousStatus(sharedStatus, driverDocument);
                    RefreshDocumentState(driverDocument, false);
                    ScheduleRefresh(driverDocument);

                    // Only documents with changed tags that also have an entry in
                    // DocumentTypeStrings go on to tag subscription.
                    if (!driverDocument.IsTagChanged)
                        continue;

                    if (!DocumentTypeStrings.TryGetValue(driverDocument, out List<ITypeString> commandTags))
                        continue;

                    foreach (ITypeString commandTag in commandTags)
                    {
                        // A tag-manager command tag already listed for this document in
                        // documentTagManagers is skipped.
                        if (commandTag is TagManager
                            && documentTagManagers != null
                            && documentTagManagers.TryGetValue(driverDocument, out List<TagManager> tagManagers)
                            && tagManagers.Contains<ITypeString>(commandTag))
                        {
                            continue;
                        }

                        SubscribeTagChanges(driverDocument, commandTag, shortFileName, true, -1);
                    }
                }
            }

            // This flag is set after the loop finishes, whatever any single document did.
            isClosing = true;
        }
    }
}
