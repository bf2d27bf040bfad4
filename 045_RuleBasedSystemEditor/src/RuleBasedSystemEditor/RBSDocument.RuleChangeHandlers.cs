/*
 * Keeps the document subscribed to change events on the rules, actions and rule expressions it
 * holds, and reports each change upward through SetChanging and SetChanged with a short tag
 * string. Subscriptions are chained: adding a Rule hooks its Expressions collection, and that
 * collection's handler then hooks each added expression and its ConnectorsTo collection. Removing
 * an item detaches the same delegates that adding it attached. The Changing handlers turn the
 * incoming property name into a Remove or Add tag for that kind of item.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using Editors;
using Kernel.Tag;
using RuleBasedSystemEditor.Properties;
using WPFHelpers;


namespace RuleBasedSystemEditor
{
    public partial class RBSDocument : AbstractDocument, IReferencedObject
    {
        private string GetPath()
        {
            return Path;
        }

        private bool CheckAdvancedRuleSet()
        {
            // Any Type other than 1 yields false, whatever isAdvancedRuleSet holds; the flag is
            // consulted only when Type is 1.
            if (Type != 1) return false;
            return isAdvancedRuleSet;
        }

        private void OnExpressionsCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove change subscriptions; every other action falls through to the
            // SetChanged call without touching any handler.
            if (e.Action == NotifyCollectionChangedAction.Remove)
                foreach (RuleExpression ruleExpression in e.OldItems.OfType<RuleExpression>())
                {
                    // Expression connectors are hooked with OnRuleExpressionChanging, while action
                    // connectors use OnActionChanging, so detaching must name the same delegate
                    // that was attached or the handler stays registered.
                    ruleExpression.ConnectorsTo.UnregisterOnPropertyChanging(OnRuleExpressionChanging);
                    ruleExpression.ConnectorsTo.UnregisterOnCollectionChanged(OnConnectorsCollectionChanged);
                    ruleExpression.UnregisterOnPropertyChanging(OnActionPropertyChanging);
                    ruleExpression.UnregisterOnPropertyChanged(OnActionPropertyChanged);
                }

            // Each new expression gets four handlers, and the Remove branch above detaches exactly
            // these four.
            if (e.Action == NotifyCollectionChangedAction.Add)
                foreach (RuleExpression ruleExpression in e.NewItems.OfType<RuleExpression>())
                {
                    ruleExpression.RegisterOnPropertyChanged(OnActionPropertyChanged);
                    ruleExpression.RegisterOnPropertyChanging(OnActionPropertyChanging);
                    ruleExpression.ConnectorsTo.RegisterOnPropertyChanging(OnRuleExpressionChanging);
                    ruleExpression.ConnectorsTo.RegisterOnCollectionChanged(OnConnectorsCollectionChanged);
                }

            // Runs for every collection action, so the document is marked changed even when no
            // subscription was altered.
            SetChanged("RulesExpressions");
        }

        private void OnExpressionsChanging(object sender,
            PropertyChangingEventArgs e)
        {
            // Both "Remove" and "RemoveAt" report a remove, and any other property name reports an
            // add. For example, a notification named "Insert" is reported as
            // "RulesExpression_Add".
            if (e.PropertyName == "Remove")
            {
                SetChanging("RulesExpression_Remove");
            }
            else if (e.PropertyName == "RemoveAt")
            {
                SetChanging("RulesExpression_Remove");
            }
            else
            {
                SetChanging("RulesExpression_Add");
            }
        }

        private void OnRulesCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
                foreach (object item in e.OldItems)
                {
                    // Rules and Actions share this collection, so each item is tested by type. An
                    // item that is neither is skipped, but the change is still reported at the
                    // end.
                    if (item is Rule rule)
                    {
                        rule.UnregisterOnPropertyChanged(OnActionPropertyChanged);
                        rule.UnregisterOnPropertyChanging(OnActionPropertyChanging);
                        rule.Expressions.UnregisterOnPropertyChanging(OnExpressionsChanging);
                        rule.Expressions.UnregisterOnCollectionChanged(OnExpressionsCollectionChanged);
                    }
                    else if (item is RuleBasedSystemEditor.Properties.Action action)
                    {
                        action.UnregisterOnPropertyChanged(OnActionPropertyChanged);
                        action.UnregisterOnPropertyChanging(OnActionPropertyChanging);
                        action.ConnectorsTo.UnregisterOnPropertyChanging(OnActionChanging);
                        action.ConnectorsTo.UnregisterOnCollectionChanged(OnConnectorsCollectionChanged);
                    }
                }

            if (e.Action == NotifyCollectionChangedAction.Add)
                foreach (object item in e.NewItems)
                {
                    if (item is Rule rule)
                    {
                        rule.RegisterOnPropertyChanged(OnActionPropertyChanged);
                        rule.RegisterOnPropertyChanging(OnActionPropertyChanging);
                        // Hooking the rule's Expressions collection makes later expression
                        // additions reach OnExpressionsCollectionChanged, which in turn hooks each
                        // expression's own events.
                        rule.Expressions.RegisterOnPropertyChanging(OnExpressionsChanging);
                        rule.Expressions.RegisterOnCollectionChanged(OnExpressionsCollectionChanged);
                    }
                    else if (item is RuleBasedSystemEditor.Properties.Action action)
                    {
                        action.RegisterOnPropertyChanged(OnActionPropertyChanged);
                        action.RegisterOnPropertyChanging(OnActionPropertyChanging);
                        // Action connectors report their pending changes under the "Action" tag
                        // rather than a connector-specific one.
                        action.ConnectorsTo.RegisterOnPropertyChanging(OnActionChanging);
                        action.ConnectorsTo.RegisterOnCollectionChanged(OnConnectorsCollectionChanged);
                    }
                }

            SetChanged("Rules");
        }

        private void OnRulesChanging(object sender,
            PropertyChangingEventArgs e)
        {
            // Follows the same mapping as OnExpressionsChanging: "Remove" and "RemoveAt" give
            // "Rules_Remove", and every other name gives "Rules_Add".
            if (e.PropertyName == "Remove")
            {
                SetChanging("Rules_Remove");
            }
            else if (e.PropertyName == "RemoveAt")
            {
                SetChanging("Rules_Remove");
            }
            else
            {
                SetChanging("Rules_Add");
            }
        }

        private void OnActionChanging(object sender, PropertyChangingEventArgs e)
        {
            SetChanging("Action");
        }

        private void OnRuleExpressionChanging(object sender, PropertyChangingEventArgs e)
        {
            SetChanging("RuleExpression");
        }

        /// <summary>
        /// These single-tag handlers ignore the property name and always report the same fixed tag.
        /// </summary>
        private void OnLogicalOperatorChanging(object sender, PropertyChangingEventArgs e)
        {
            SetChanging("LogicalOperator");
        }

        private void OnFlowchartRulesChanging2(object sender, PropertyChangingEventArgs e)
        {
            SetChanging("FlowchartRules");
        }

        private void OnGoalsChanging2(object sender, PropertyChangingEventArgs e)
        {
            SetChanging("Goals");
        }

        private void OnConnectorsCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            // Connector changes from both actions and rule expressions arrive here and are
            // reported under one shared "Connectors" tag.
            SetChanged("Connectors");
        }

        private void OnLogicalOperatorChildChanging(object sender,
            PropertyChangingEventArgs e)
        {
            // Uses the same mapping as the other Changing handlers, so any property name other
            // than "Remove" or "RemoveAt" is reported as "LogicalOperator_Add".
            if (e.PropertyName == "Remove")
            {
                SetChanging("LogicalOperator_Remove");
            }
            else if (e.PropertyName == "RemoveAt")
            {
                SetChanging("LogicalOperator_Remove");
            }
            else
            {
                SetChanging("LogicalOperator_Add");
            }
        }
    }
}
