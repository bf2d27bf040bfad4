/*
 * Applies history setting changes to a running engine. Deadband, history-type and settings updates
 * go straight to historyManager when it exists. Per-document work looks up the HistoryDocument by
 * path and hooks or unhooks its items' runtime tags, frequency-tag timers and trigger events.
 * ActivateHistoryDocument first releases the manager's current copy of a document, then
 * re-registers save triggers and tags, then loads or checks its tables. Reloading logs before and
 * after the base reload and restarts tagRemover.
 */
using System;
using System.Collections.Generic;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using HistoryEditor;
using HistoryEditor.Utils;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;


namespace HistoryEngine
{
    public partial class HistoryEngine : AbstractEngine
    {
        /// <summary>
        /// Each of these three wrappers passes its arguments unchanged to historyManager; when
        /// there is no manager the update is dropped without error.
        /// </summary>
        private void ApplyTagDeadbands(Dictionary<string, double> newDeadbands)
        {
            if (historyManager != null)
            {
                historyManager.UpdateTagsDeadband(newDeadbands);
            }
        }

        private void ApplyHistoryType(List<string> pAffectedDocuments, bool pIsForward, string pHistoryType)
        {
            if (historyManager != null)
            {
                historyManager.UpdateHistoryType(pAffectedDocuments, pIsForward, pHistoryType);
            }
        }

        private void ApplyHistorySettings(List<string> pAffectedDocuments, bool pIsForward, int mode)
        {
            if (historyManager != null)
            {
                historyManager.UpdateHistorySettings(pAffectedDocuments, pIsForward, mode);
            }
        }

        private void ApplyTagHistory(string pDocumentPath, bool pIsForward, int mode, string pTimeFrequency)
        {
            var document = HistoryUtil.GetHistoryDocument(pDocumentPath);
            if (document == null)
            {
                return;
            }

            // Going forward, the document's save expression is loaded against this engine before
            // any item is rewired.
            if (pIsForward)
            {
                document.LoadSaveExpression(this);
            }

            string value = null;
            // A frequency starting with '@' names a tag whose current value becomes the frequency,
            // for example "@Rate" holding "5" gives "5". Otherwise, or if the tag is missing or a
            // dummy, value stays null.
            if (pIsForward && pTimeFrequency != null && pTimeFrequency.StartsWith('@'))
            {
                var tag = TagManager.GetRuntimeTagFromTagName(pTimeFrequency);
                if (tag != null && !TagManager.IsDummyTag(tag) && tag is ITag iTag)
                {
                    value = iTag.Value.ValueString;
                }
            }

            foreach (var historyItem in document.Items)
            {
                if (string.IsNullOrEmpty(historyItem.TagName)) continue;
                var runtimeTag = TagManager.GetRuntimeTagFromTagName(historyItem.TagName);
                if (runtimeTag == null)
                {
                    continue;
                }

                // The status subscription is set for every item with a resolvable tag, whatever
                // the mode.
                SubscribeItemStatus(document, historyItem, runtimeTag, pIsForward);
                // Mode 0 hooks or unhooks the item directly on its tag. Mode 1 going forward
                // copies a resolved frequency into the item. Every other case is handled after the
                // loop.
                if (mode == 0)
                {
                    ApplyItemTag(document, historyItem, runtimeTag, pIsForward);
                    continue;
                }

                if (mode != 1 || !pIsForward)
                {
                    continue;
                }

                if (value == null)
                {
                    continue;
                }
                historyItem.TimeFrequency = value;
            }

            // In mode 1 the frequency-tag events follow pIsForward, and a timer is built only when
            // an '@' frequency resolved. Modes above 1 use trigger events, and negative modes do
            // nothing more.
            if (mode == 1)
            {
                freqTagEvent(document, pIsForward);
                if (value != null)
                {
                    historyManager.timerCreateByTagFrequency(document, this);
                }
                return;
            }

            if (mode > 1)
            {
                SubscribeTriggerEvents(document, pIsForward);
            }
        }

        private void ActivateHistoryDocument(string documentPath, int activeDocuments, string timeFrequency, bool b)
        {
            var document = HistoryUtil.GetHistoryDocument(documentPath);
            if (document == null)
            {
                return;
            }

            if (document.DefaultItem == null)
            {
                return;
            }

            // A default item with HistoryType 0 leaves the document untouched, with nothing
            // released or loaded.
            if (document.DefaultItem.HistoryType == 0)
            {
                return;
            }

            // Release runs before re-registration, so the manager's existing copy is unhooked
            // before the freshly loaded document is hooked.
            ReleaseDocument(document);
            updateSaveTrigger(document);
            if (historyManager == null)
            {
                return;
            }

            historyManager.UpdateActiveHistoryDocuments(document);
            // Single-table documents are loaded and then checked. Any other document is checked as
            // one table per tag.
            if (document.IsSingleTable)
            {
                historyManager.LoadSingleTable(document);
                historyManager.CheckSingleTable(document, true);
                return;
            }
            historyManager.CheckOneTablePerTag(document);
        }

        /// <summary>
        /// Acts on the manager's current copy found by FullName, not on pDocument itself. It does
        /// nothing without Subscriptions or a current copy. A TableType 1 copy has its single table
        /// unloaded first.
        /// </summary>
        private void ReleaseDocument(HistoryDocument pDocument)
        {
            if (Subscriptions == null)
            {
                return;
            }

            var currentDocument = historyManager.GetCurrentDocument(pDocument.FullName);
            if (currentDocument == null)
            {
                return;
            }

            if (historyManager != null && currentDocument.TableType == 1)
            {
                historyManager.UnloadSingleTable(currentDocument);
            }

            foreach (var historyItem in currentDocument.Items)
            {
                if (!string.IsNullOrEmpty(historyItem.TagName))
                {
                    // Undoes the EvaluateSaveTrigger registration that updateSaveTrigger adds for
                    // each named item.
                    historyItem.UnregisterOnCheckDocumentStatus(currentDocument.EvaluateSaveTrigger);
                    var runtimeTag = TagManager.GetRuntimeTagFromTagName(historyItem.TagName);
                    if (runtimeTag != null)
                    {
                        // Passing false unhooks each item from its live tag; items, triggers and
                        // removal all act on currentDocument.
                        ApplyItemTag(currentDocument, historyItem, runtimeTag, false);
                    }
                }
            }

            SubscribeTriggerEvents(currentDocument, false);
            // The document is removed only after its items and triggers have been detached.
            historyManager.RemoveDocumentLis(currentDocument);
        }

        /// <summary>
        /// Forward counterpart of ReleaseDocument. It loads the single table for TableType 1,
        /// enables saving and subscribes the triggers, then registers every named item for status
        /// checks.
        /// </summary>
        private void updateSaveTrigger(HistoryDocument document)
        {
            if (document == null)
            {
                return;
            }

            if (historyManager != null && document.TableType == 1)
            {
                historyManager.LoadSingleTable(document);
            }

            historyManager.LoadSaveIsEnabled(document, this);
            SubscribeTriggerEvents(document, true);

            foreach (var historyItem in document.Items)
            {
                if (string.IsNullOrEmpty(historyItem.TagName))
                {
                    continue;
                }

                historyItem.RegisterOnCheckDocumentStatus(document.EvaluateSaveTrigger);
                // Only TableType 0 items are hooked directly to their runtime tags. Other table
                // types rely on the status registration alone.
                if (document.TableType != 0)
                {
                    continue;
                }
                
                var tag = TagManager.GetRuntimeTagFromTagName(historyItem.TagName);
                if (tag == null)
                {
                    continue;
                }

                ApplyItemTag(document, historyItem, tag, true);
            }
        }

        protected override void Reloading()
        {
            RuntimeLogger.Log(
                MessageSeverity.Info,
                RuntimeSource.Engine,
                string.Format(StringTable.ReloadingEngine, "History")
            );
            base.Reloading();
            // The tag remover is restarted after the base reload finishes, so it runs again before
            // the reloaded message is logged.
            tagRemover.Restart();
            RuntimeLogger.Log(
                MessageSeverity.Info,
                RuntimeSource.Engine,
                string.Format(StringTable.ReloadedEngine, "History")
            );
        }
    }
}
