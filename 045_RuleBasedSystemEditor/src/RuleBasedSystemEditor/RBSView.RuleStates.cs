/*
 * Records undo entries for edits to the current document's rule configuration. Each method checks
 * that the document and its RulesConfig are present, then captures either a list position, a
 * selected item or a scalar setting in a memento and passes it to AddUndoEntry. The list-based
 * methods locate the first item whose IsSelected is true. Only the flowchart-rule and goal-index
 * methods still record something when nothing is selected; they then record the list's Count
 * instead of an item position.
 */
using System;
using Editors;
using System.Linq;
using Kernel.Collections;
using WPFHelpers.Controls;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xaml.Schema;
using System.Windows;
using RuleBasedSystemEditor.Mementos;
using FlowchartRuleRemoval;
using GoalInsertionMementos;
using GoalRemovalMementos;

namespace RuleBasedSystemEditor
{
    public partial class RBSView : Grid, IView
    {
        #region Private Methods

        /// <summary>
        /// Records the selected flowchart rule's position, or the end of the list when no rule is
        /// selected. For example, with three rules and none selected, the recorded position is 3.
        /// Only the document's index and this position go into the memento; the rule itself is not
        /// captured.
        /// </summary>
        private void SaveFlowchartRuleState2()
        {
            if (document != null)
            {
                if (document.RulesConfig != null)
                {
                    if (document.RulesConfig.FlowchartRules != null)
                    {
                        int indexOf;

                        var item = document.RulesConfig.FlowchartRules.FirstOrDefault(p => p.IsSelected);

                        if (item != null)
                            indexOf = document.RulesConfig.FlowchartRules.IndexOf(item);
                        else
                            indexOf = document.RulesConfig.FlowchartRules.Count;

                        // IndexOf returns -1 if it finds no matching item, and in that case no
                        // entry is recorded.
                        if (indexOf >= 0)
                        {
                            var memento = new RemoveFlowchartRuleMemento(documentList.IndexOf(document), indexOf);

                            AddUndoEntry(memento);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records only when a goal is selected. The memento holds the goal object itself, not a
        /// clone, together with its position and the document's index.
        /// </summary>
        private void SaveGoalState2()
        {
            if (document != null)
            {
                if (document.RulesConfig != null)
                {
                    if (document.RulesConfig.Goals != null)
                    {
                        var item = document.RulesConfig.Goals.FirstOrDefault(p => p.IsSelected);

                        if (item != null)
                        {
                            var indexOf = document.RulesConfig.Goals.IndexOf(item);

                            var memento = new GoalInsertionMemento(documentList.IndexOf(document), indexOf, item);

                            AddUndoEntry(memento);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as the flowchart-rule method but for goals. It records a
        /// position only, falling back to Goals.Count when nothing is selected, so five goals with
        /// no selection give 5.
        /// </summary>
        private void SaveGoalIndexState()
        {
            if (document != null)
            {
                if (document.RulesConfig != null)
                {
                    if (document.RulesConfig.Goals != null)
                    {
                        int indexOf;

                        var item = document.RulesConfig.Goals.FirstOrDefault(p => p.IsSelected);

                        if (item != null)
                            indexOf = document.RulesConfig.Goals.IndexOf(item);
                        else
                            indexOf = document.RulesConfig.Goals.Count;

                        if (indexOf >= 0)
                        {
                            var memento = new GoalRemovalMemento(documentList.IndexOf(document), indexOf);

                            AddUndoEntry(memento);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records only when an action is selected. The memento holds item.Clone() rather than the
        /// live action, along with the action's position and the document's index.
        /// </summary>
        private void SaveActionState()
        {
            if (document != null)
            {
                if (document.RulesConfig != null)
                {
                    if (document.RulesConfig.Actions != null)
                    {
                        var item = document.RulesConfig.Actions.FirstOrDefault(p => p.IsSelected);

                        if (item != null)
                        {
                            var memento = new RbsActionMemento(documentList.IndexOf(document),
                                                                               document.RulesConfig.Actions.IndexOf(item), item.Clone());

                            AddUndoEntry(memento);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This and the following setting methods need no selection and capture the current value
        /// of one RulesConfig property. The null checks use document, but the list index comes from
        /// documentProperty.
        /// </summary>
        private void SaveIsEnabledState()
        {
            if (document != null)
            {
                if (document.RulesConfig != null)
                {
                    var memento = new RbsIsEnabledMemento(documentList.IndexOf(documentProperty),
                                                                      document.RulesConfig.IsEnabled);

                    AddUndoEntry(memento);
                }
            }
        }

        /// <summary>
        /// Captures RulesConfig.Priority with the same guards and indexing as the enabled-state
        /// method.
        /// </summary>
        private void SavePriorityState()
        {
            if (document != null)
            {
                if (document.RulesConfig != null)
                {
                    var memento = new RbsPriorityMemento(documentList.IndexOf(documentProperty),
                                                                     document.RulesConfig.Priority);

                    AddUndoEntry(memento);
                }
            }
        }

        /// <summary>
        /// Captures the current Description string; the guards do not reject a null description.
        /// </summary>
        private void SaveRuleDescriptionState()
        {
            if (document != null)
            {
                if (document.RulesConfig != null)
                {
                    var memento = new RbsRuleDescriptionMemento(documentList.IndexOf(documentProperty),
                                                                            document.RulesConfig.Description);

                    AddUndoEntry(memento);
                }
            }
        }

        /// <summary>
        /// Captures the current Frequency value with the same guards and indexing.
        /// </summary>
        private void SaveRuleFrequencyState()
        {
            if (document != null)
            {
                if (document.RulesConfig != null)
                {
                    var memento = new RbsRuleFrequencyMemento(documentList.IndexOf(documentProperty),
                                                                          document.RulesConfig.Frequency);

                    AddUndoEntry(memento);
                }
            }
        }

        /// <summary>
        /// Captures the current Trigger value with the same guards and indexing.
        /// </summary>
        private void SaveRuleTriggerState()
        {
            if (document != null)
            {
                if (document.RulesConfig != null)
                {
                    var memento = new RbsRuleTriggerMemento(documentList.IndexOf(documentProperty),
                                                                        document.RulesConfig.Trigger);

                    AddUndoEntry(memento);
                }
            }
        }

        /// <summary>
        /// Captures the current DatabasePrefix value with the same guards and indexing.
        /// </summary>
        private void SaveDatabasePrefixState()
        {
            if (document != null)
            {
                if (document.RulesConfig != null)
                {
                    var memento = new RbsRuleDatabasePrefixMemento(documentList.IndexOf(documentProperty),
                                                                               document.RulesConfig.DatabasePrefix);

                    AddUndoEntry(memento);
                }
            }
        }

        /// <summary>
        /// Finds the first selected expression across all rules, scanning rules in list order. For
        /// example, if rule 0 has no selected expression and the second expression of rule 1 is
        /// selected, ruleIndex ends at 1 and memIndex at 1. The memento stores both indexes and a
        /// clone of the expression.
        /// </summary>
        private void SaveRuleExpressionsState()
        {
            if (document != null)
            {
                if (document.RulesConfig != null)
                {
                    if (document.RulesConfig.Rules != null)
                    {
                        // item is reassigned on each pass, so after the loop it is non-null only
                        // when the loop ended by break.
                        Properties.RuleExpression item = null;

                        var ruleIndex = 0;
                        // -1 is never recorded, because a memento is built only when a selected
                        // expression set memIndex.
                        var memIndex  = -1;

                        foreach (var rule in document.RulesConfig.Rules)
                        {
                            item = rule.Expressions.FirstOrDefault(p => p.IsSelected);

                            if (item != null)
                            {
                                memIndex  = rule.Expressions.IndexOf(item);

                                break;
                            }

                            // ruleIndex advances only past rules without a selection, so at the
                            // break it equals the matching rule's position.
                            ruleIndex++;
                        }

                        // When no expression is selected, ruleIndex ends at the number of rules
                        // and nothing is recorded.
                        if (item != null)
                        {
                            var memento = new RbsRuleExpressionMemento(documentList.IndexOf(document),
                                                                                   ruleIndex,
                                                                                   memIndex,
                                                                                   item.Clone());

                            AddUndoEntry(memento);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
