/*
 * Loads history documents at engine start and wires each one's items into the history manager and
 * the runtime tags. RegisterHandlers walks the documents the history editor loads and passes each
 * HistoryDocument to LoadDocument. It starts the manager's file-write timer if the engine is not
 * yet enabled, then registers the engine's query methods with SVHistory and TagController.
 * LoadDocument sets up triggers, table checks or connections, frequency tracking and cleanup, then
 * hands each item to SaveItemForTag, which resolves the item's tag and subscribes or unsubscribes
 * it. The shared historyManager and documents fields carry state between these calls.
 */
using Kernel.Engine;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using ZentaDex.Libs;
using Kernel.Tag;
using HistoryEditor;
using System.Linq;
using Editors;
using WebAppServerApi.Controllers;
using WPFHelpers;
namespace HistoryEngine
{
    public partial class HistoryEngine : AbstractEngine
    {
        /// <summary>
        /// Flattens a tag into leaf tags by recursion: a plain ITag is added to or removed from the
        /// manager depending on active, a vector is enumerated element by element, and a
        /// TagManager's Tags list is walked by index. An exception ends the walk silently, so tags
        /// visited before the failure stay registered.
        /// </summary>
        public void AddOnManager(Kernel.Tag.ITypeString oTag, HistoryItem item, bool active)
        {
            try
            {
                if (oTag is Kernel.Tag.ITag)
                {
                    // The manager is keyed by the extracted leaf name rather than the full name,
                    // so adding and removing must both use this same extraction to match.
                    string cleanedTagName = ExtractLeafName((oTag as Kernel.Tag.ITag).Name.ValueString);
                    if (active)
                        historyManager.AddHistoryItem(cleanedTagName, item);
                    else
                        historyManager.RemoveHistoryItem(cleanedTagName, item);
                }
                else if (oTag is AbstractVector)
                {
                    (oTag as AbstractVector).Reset();
                    // Reset comes first so enumeration starts at the first element even if the
                    // vector was enumerated before.
                    while ((oTag as AbstractVector).MoveNext())
                        AddOnManager((oTag as AbstractVector).Current, item, active);
                }
                else if (oTag is TagManager)
                {
                    int i = 0;
                    while (i < ((oTag as TagManager).Tags as IList<object>).Count)
                    {
                        // An element that is not an ITypeString becomes null, matches none of the
                        // type checks, and is skipped.
                        AddOnManager(((oTag as TagManager).Tags as IList<object>)[i] as Kernel.Tag.ITypeString, item, active);
                        i++;
                    }
                }
            }
            catch { }
        }

        private void RegisterHandlers()
        {
            InitializeCollections();

            IEnumerator<IDocument> loadedDocuments = new HistoryEditor.HistEditor().LoadAllDocuments().GetEnumerator();

            try
            {
                // Entries that are not HistoryDocument are ignored, and isReExecute is false here,
                // so LoadDocument creates no frequency timer during this pass.
                while (loadedDocuments.MoveNext())
                {
                    if (loadedDocuments.Current is HistoryDocument)
                        LoadDocument(loadedDocuments.Current as HistoryDocument, false);
                }
            }
            finally
            {
                // The enumerator is disposed even if enumerating LoadAllDocuments throws.
                if (loadedDocuments != null)
                    loadedDocuments.Dispose();
            }

            // The flag keeps the write timer from being started a second time if RegisterHandlers
            // runs again.
            if (!isEnabled)
            {
                isEnabled = true;

                historyManager.StartWriteFilesTimer();
            }

            SVHistory.RegisterOnLoadHistoryToTag(new LoadHistoryToTagHandler(this.CollectHistoryForRange));

            TagController.RegisterOnGetTagHistoryEvent(new TagController.GetTagHistoryHandler(this.BuildHistoryJson));
            TagController.RegisterOnGetTagsHistoryEvent(new TagController.GetTagsHistoryHandler(this.GroupHistoryByTag));

            GetHistoryHandler handler = new GetHistoryHandler(this.ReadHistoryItems);
            SVHistory.RegisterGetHistory(handler);

            GetHistorisHandler d_GetHistories = new GetHistorisHandler(this.HandleGetTagsHistory);
            SVHistory.RegisterGetHistories(d_GetHistories);
        }

        /// <summary>
        /// A true isReExecute also creates the tag-frequency timer at once. Every exception is
        /// swallowed, so a failing step skips the rest, including item registration.
        /// </summary>
        private void LoadDocument(HistoryDocument item, bool isReExecute)
        {
            if (item == null) return;

            try
            {
                SubscribeTriggerEvents(item, true);

                HistoryManager enabledMgr = historyManager;
                if (enabledMgr != null)
                {
                    enabledMgr.LoadSaveIsEnabled(item, this);
                }

                if (item.DefaultItem != null)
                {
                    // With CheckTablesOnStart, tables are checked against the layout; otherwise
                    // the single-table layout is only loaded and a connection is attempted with
                    // argument 10.
                    if (historyManager != null && item.DefaultItem.HistoryType == 1)
                    {
                        if (item.DefaultItem.CheckTablesOnStart)
                        {
                            if (item.IsSingleTable)
                            {
                                // The save expression is loaded before the single table is loaded
                                // and checked.
                                item.LoadSaveExpression(this);
                                historyManager.LoadSingleTable(item);
                                historyManager.CheckSingleTable(item, true);
                            }
                            else
                            {
                                historyManager.CheckOneTablePerTag(item);
                            }
                        }
                        else
                        {
                            if (item.IsSingleTable)
                                historyManager.LoadSingleTable(item);
                            historyManager.TryConnect(item.DefaultItem.DatabaseConnection, 10);
                        }
                    }

                    if (item.DefaultItem.IsTimeFrequency)
                    {
                        // The field is copied to a local before the null check, and the same
                        // pattern is used for historyManager below.
                        List<HistoryDocument> loaded = documents;
                        if (loaded != null)
                            loaded.Add(item);

                        if (isReExecute)
                        {
                            HistoryManager mgr1 = historyManager;
                            if (mgr1 != null)
                            {
                                mgr1.timerCreateByTagFrequency(item, this);
                            }
                        }
                    }

                    if (item.DefaultItem.IsOnTagChanged)
                    {
                        HistoryManager mgr2 = historyManager;
                        if (mgr2 != null)
                        {
                            mgr2.TryConnect(item.DefaultItem.DatabaseConnection, 1);
                        }
                    }

                    ConfigureCleanup(item);
                }

                // Items are registered even when DefaultItem is null.
                foreach (HistoryItem it in item.Items)
                {
                    SaveItemForTag(item, it, true);
                }
            }
            catch { }
        }

        /// <summary>
        /// Builds the cleanup context from the document. A DaysToKeep of 0 is stored as 1, so 0
        /// gives 1 and 30 gives 30. HistoryType 1 documents work on database tables and others on
        /// proprietary files. NeverDeleteHistory removes each one from cleanup; otherwise each is
        /// added.
        /// </summary>
        private void ConfigureCleanup(HistoryDocument item)
        {
            CleanupContext context = new CleanupContext();
            context.owner = this;
            context.databaseId = item.DefaultItem.DaysToKeep == 0 ? 1 : item.DefaultItem.DaysToKeep;

            if (item.DefaultItem.HistoryType == 1)
            {
                CleanupState state = new CleanupState();
                state.operations = context;
                List<string> tables = historyManager.GetDatabaseTables(item);
                state.databaseManager = historyManager.TryGetDocumentDatabaseManager(item);
                if (item.DefaultItem.NeverDeleteHistory)
                    tables.ForEach(state.operations.RemoveTable);
                else
                    tables.ForEach(state.AddTable);
            }
            else
            {
                List<string> files = historyManager.GetProprietaryFiles(item);
                if (item.DefaultItem.NeverDeleteHistory)
                    files.ForEach(context.RemoveFile);
                else
                    files.ForEach(context.AddFile);
            }
        }

        /// <summary>
        /// Returns early on a null document or item, a blank tag name, or a tag that does not
        /// resolve or is a dummy. The three steps then take the same active flag, so a call with
        /// false undoes a call with true.
        /// </summary>
        private void SaveItemForTag(HistoryDocument document, HistoryItem item, bool active)
        {
            if (document == null || item == null) return;
            if (string.IsNullOrWhiteSpace(item.TagName)) return;

            ITypeString oTag = Kernel.Tag.TagManager.GetRuntimeTagFromTagName(item.TagName);
            if (oTag == null || Kernel.Tag.TagManager.IsDummyTag(oTag)) return;

            SubscribeItemStatus(document, item, oTag, active);
            SyncTimeFrequency(document, item, active);
            ApplyItemTag(document, item, oTag, active);
        }

        private void SubscribeItemStatus(HistoryDocument document, HistoryItem item, ITypeString oTag, bool active)
        {
            if (active)
                item.RegisterOnCheckDocumentStatus(
                    new HistoryItem.CheckDocumentStatusHandler(document.EvaluateSaveTrigger));
            else
                item.UnregisterOnCheckDocumentStatus(
                    new HistoryItem.CheckDocumentStatusHandler(document.EvaluateSaveTrigger));

            // Status subscription happens for every item, but only SaveToDisk items reach the
            // manager.
            if (item.SaveToDisk)
                AddOnManager(oTag, item, active);
        }
    }
}
