/*
 * Routes editor menu commands and undo/redo for a rule-based system document to the document and
 * its facts, rules and assertions views. MenuCommand picks an action from the command string:
 * saving flushes view data and raises documentChanged, export and import go to FactsView or
 * RulesView depending on the document type, and "New" commands add items to the matching
 * configuration. Undo and Redo inspect the top memento before applying it to decide which parts of
 * RulesView to refresh afterwards. The remaining methods forward to RulesView, mostly only while
 * its configuration is in Basic mode.
 */
using System;
using System.Collections;
using Memento;

#pragma warning disable 1591

namespace RuleBasedSystemEditor
{
    public partial class RBSView
    {
        /// <summary>
        /// Command strings that match no case fall through the switch and have no effect.
        /// </summary>
        public void MenuCommand(string cmd)
        {
            switch (cmd)
            {
                case "Redo":
                    Redo();
                    break;

                case "Undo":
                    Undo();
                    break;

                case "Save":
                case "SaveAll":
                    {
                        // UpdateData is called before Document.Save, so whatever it writes into
                        // the document is part of what gets saved.
                        UpdateData();
                        Document.Save();
                        if (documentChanged != null)
                            documentChanged(this, new EventArgs());
                        // Only Save and SaveAll clear the undo history, so edits made before the
                        // save can no longer be undone; SaveAs keeps the history.
                        undoHistory.Clear();
                    }
                    break;

                case "SaveAs":
                    {
                        UpdateData();
                        Document.SaveAs();
                        if (documentChanged != null)
                            documentChanged(this, new EventArgs());
                    }
                    break;

                case "Export":
                    {
                        // Advanced rule sets export through the facts view and plain rule sets
                        // through the rules view; any other document type exports nothing.
                        if (document.Type == Kernel.DataType.RuleSetAdvanced)
                        {
                            if (FactsView != null)
                                FactsView.Export();
                        }
                        else if (document.Type == Kernel.DataType.RuleSet)
                        {
                            if (RulesView != null)
                                RulesView.Export();
                        }
                    }
                    break;

                case "Import":
                    {
                        // Import runs only when the document has no unsaved changes; otherwise an
                        // error box is shown and nothing is imported.
                        if (!document.IsDirty)
                        {
                            if (document.Type == Kernel.DataType.RuleSetAdvanced)
                            {
                                if (FactsView != null)
                                    FactsView.Import();
                            }
                            else if (document.Type == Kernel.DataType.RuleSet)
                            {
                                if (RulesView != null)
                                    RulesView.Import();
                            }
                        }
                        else
                        {
                            WPFHelpers.Dialogs.CustomMessageBox.Show(
                                ConfigSuite.Internationalization.StringTable.Error,
                                ConfigSuite.Internationalization.StringTable.Rbs_Import_IsDirty,
                                System.Windows.MessageBoxButton.OK,
                                System.Windows.MessageBoxImage.Error);
                        }
                        break;
                    }

                case "NewFact":
                    {
                        if (document.FactsConfig != null)
                        {
                            // The flag tells AddNewFact whether the document's folder equals the
                            // rule-based system path.
                            document.FactsConfig.AddNewFact(document.Folder == Kernel.Helpers.Paths.RuleBasedSystemPath);
                        }
                    }
                    break;

                case "NewAction":
                    {
                        // This break leaves the switch, so no action is created when there is no
                        // rules configuration.
                        if (document.RulesConfig == null)
                            break;

                        // For example, with a backslash separator, a full name "a\b" becomes the
                        // section name "a_b", while the section id is the document path unchanged.
                        var sectionName = document.FullNameDocument.Replace(System.IO.Path.DirectorySeparatorChar.ToString(), "_");
                        var sectionId = document.Path;

                        // A section is requested only for plain RuleSet data, and then only if the
                        // rule set is advanced or RbsHelper does not classify its path as a basic
                        // rule.
                        var withSection = document.RuleSetDataType == Kernel.DataType.RuleSet
                                          && (document.IsAdvancedRuleSet || !Helpers.RbsHelper.IsBasicRule(document.Path));

                        Properties.Action action = document.RulesConfig.AddNewAction(sectionName, sectionId, withSection);
                        // AddNewAction can return null, in which case the rules view is left
                        // untouched.
                        if (action != null)
                            RulesView.AddNewAction(action);
                    }
                    break;

                case "NewAssertion":
                    {
                        if (document.AssertionsConfig != null)
                            document.AssertionsConfig.AddNewAssertion();
                    }
                    break;
            }
        }

        public void OnSelected()
        {
            if (propertyRequested != null)
            {
                // The document's property object is passed as the sender of propertyRequested,
                // with null event arguments.
                propertyRequested(getPropertyForDoc(), null);
            }
        }

        /// <summary>
        /// The event argument is ignored; this overload behaves exactly like the parameterless one.
        /// </summary>
        public void OnSelected(Editors.BoolEventArgs e)
        {
            if (propertyRequested != null)
            {
                propertyRequested(getPropertyForDoc(), null);
            }
        }

        public void Undo()
        {
            if (undoHistory.CanUndo)
            {
                // The memento is peeked before Undo is applied, because afterwards PeekUndo would
                // return a different entry than the one being undone.
                IMemento<ArrayList> peekUndoMemento = undoHistory.PeekUndo();
                bool ruleModeNeedRefresh = ContainsItemOfType<Mementos.RbsRuleModeViewMemento>(peekUndoMemento);
                bool ruleModeCanbeRefresh = ContainsItemOfType<Mementos.IRbsRuleRefreshViewMemento>(peekUndoMemento);
                bool actionModeCanbeRefresh =
                    ContainsItemOfType<Mementos.IRbsActionRefreshViewMemento>(peekUndoMemento);

                undoHistory.Undo();

                // IsDirty is forced to true and then passed to the history through ClearIsDirty;
                // Redo only sets the flag.
                document.IsDirty = true;
                undoHistory.ClearIsDirty(document);

                // A mode memento takes priority: the view switches mode based on whether it is
                // currently Basic, and no rule or action refresh runs.
                if (ruleModeNeedRefresh)
                {
                    RulesView.SwitchMode(RulesView.RulesConfiguration.ModeView == Kernel.RuleView.Basic);
                }
                else if (RulesView.RulesConfiguration != null && RulesView.RulesConfiguration.ModeView == Kernel.RuleView.Basic)
                {
                    // In Basic mode a single LoadBlocks call covers both rule and action changes.
                    if (ruleModeCanbeRefresh || actionModeCanbeRefresh)
                        RulesView.LoadBlocks();
                }
                else
                {
                    // Outside Basic mode, rules and actions are restored separately, and only for
                    // the kinds the undone memento contained.
                    if (ruleModeCanbeRefresh)
                        RulesView.RestoreRules();
                    if (actionModeCanbeRefresh)
                        RulesView.RestoreActions();
                }

                // The rule status is refreshed after every undo, whichever branch ran.
                UpdateRuleStatus();
            }
        }

        public void Redo()
        {
            if (undoHistory.CanRedo)
            {
                IMemento<ArrayList> peekRedoMemento = undoHistory.PeekRedo();
                bool ruleModeNeedRefresh = ContainsItemOfType<Mementos.RbsRuleModeViewMemento>(peekRedoMemento);
                bool ruleModeCanbeRefresh = ContainsItemOfType<Mementos.IRbsRuleRefreshViewMemento>(peekRedoMemento);
                bool actionModeCanbeRefresh =
                    ContainsItemOfType<Mementos.IRbsActionRefreshViewMemento>(peekRedoMemento);

                undoHistory.Redo();

                document.IsDirty = true;

                if (ruleModeNeedRefresh)
                {
                    RulesView.SwitchMode(RulesView.RulesConfiguration.ModeView == Kernel.RuleView.Basic);
                    // Unlike Undo, a redo that switches mode returns here, so UpdateRuleStatus is
                    // skipped.
                    return;
                }

                if (RulesView.RulesConfiguration != null && RulesView.RulesConfiguration.ModeView == Kernel.RuleView.Basic)
                {
                    if (ruleModeCanbeRefresh || actionModeCanbeRefresh)
                        RulesView.LoadBlocks();
                }
                else
                {
                    if (ruleModeCanbeRefresh)
                        RulesView.RestoreRules();
                    if (actionModeCanbeRefresh)
                        RulesView.RestoreActions();
                }

                UpdateRuleStatus();
            }
        }

        /// <summary>
        /// ReloadView is an unconditional form of the refresh done after undo and redo: it reloads
        /// all blocks in Basic mode, and otherwise restores both rules and actions.
        /// </summary>
        public void ReloadView()
        {
            if (RulesView.RulesConfiguration != null && RulesView.RulesConfiguration.ModeView == Kernel.RuleView.Basic)
            {
                RulesView.LoadBlocks();
            }
            else
            {
                RulesView.RestoreRules();
                RulesView.RestoreActions();
            }
        }

        public void LoadBlocks()
        {
            // Outside Basic mode, or with no rules configuration, this call has no effect.
            if (RulesView.RulesConfiguration != null && RulesView.RulesConfiguration.ModeView == Kernel.RuleView.Basic)
            {
                RulesView.LoadBlocks();
            }
        }

        public void AddFlowchartRule(string name)
        {
            // Flowchart rules are added only in Basic mode; in any other mode the name is ignored.
            if (RulesView.RulesConfiguration != null && RulesView.RulesConfiguration.ModeView == Kernel.RuleView.Basic)
            {
                RulesView.AddFlowchartRule(name);
            }
        }

        public void DeleteFlowchartRule(string name)
        {
            // As with adding, a deletion is forwarded only in Basic mode and is otherwise dropped
            // silently.
            if (RulesView.RulesConfiguration != null && RulesView.RulesConfiguration.ModeView == Kernel.RuleView.Basic)
            {
                RulesView.DeleteFlowchartRule(name);
            }
        }
    }
}
