/*
 * Attaches or detaches the document's change handlers across its rule-set, rules, facts and
 * assertions configurations. One boolean selects between two branches, and the detach branch walks
 * the same objects as the attach branch. Each element (rule, expression, logical operator,
 * flowchart rule, goal, action, fact, assertion, connector entry) reports its own property changes
 * to the shared handler pair OnActionPropertyChanging/OnActionPropertyChanged. The containing
 * collections and each ConnectorsTo list get their own changing and collection-changed handlers.
 * Only objects present at call time are walked, so later additions reach the document through the
 * collection-level events.
 */
using RuleBasedSystemEditor.Properties;
using Kernel.Tag;
using Editors;

namespace RuleBasedSystemEditor
{
    public partial class RBSDocument : AbstractDocument, IReferencedObject
    {
        /// <summary>
        /// Passing true attaches every handler below and passing false detaches the same set.
        /// Callers pair the calls so that the document stops hearing from configuration objects it
        /// no longer tracks.
        /// </summary>
        public void SetNotificationChanges(bool subscribed)
        {
            // Each configuration is null-checked on its own, so a missing one is skipped while the
            // others are still wired.
            if (subscribed)
            {
            // The rule-set configuration gets only the shared element handlers and has no child
            // collections walked here.
            if (RuleSetsConfig is not null)
            {
            RuleSetsConfig.RegisterOnPropertyChanging(OnActionPropertyChanging);
            RuleSetsConfig.RegisterOnPropertyChanged(OnActionPropertyChanged);
            }
            // This block walks rules, logical operators, flowchart rules, goals and actions, then
            // hooks each of their containing collections.
            if (RulesConfig is not null)
            {
            // Rules are walked two levels deep, each rule and then each expression inside it,
            // because expressions carry their own connector lists.
            foreach (Rule rule in RulesConfig.Rules)
            {
            foreach (RuleExpression ruleExpression in rule.Expressions)
            {
            ruleExpression.RegisterOnPropertyChanged(OnActionPropertyChanged);
            ruleExpression.RegisterOnPropertyChanging(OnActionPropertyChanging);
            // Connector-list property changes go to a handler chosen per owner type, here
            // OnRuleExpressionChanging. Add/remove events on every connector list share
            // OnConnectorsCollectionChanged.
            ruleExpression.ConnectorsTo.RegisterOnPropertyChanging(OnRuleExpressionChanging);
            ruleExpression.ConnectorsTo.RegisterOnCollectionChanged(OnConnectorsCollectionChanged);
            // Each existing connector entry is hooked to the shared handlers so edits to a single
            // connection are reported.
            foreach (SvConnectorInfo svConnectorInfo in ruleExpression.ConnectorsTo)
            {
            svConnectorInfo.RegisterOnPropertyChanged(OnActionPropertyChanged);
            svConnectorInfo.RegisterOnPropertyChanging(OnActionPropertyChanging);
            }
            }
            // The rule's expression collection is hooked after its items, so both item edits and
            // expressions being added or removed reach the document.
            rule.Expressions.RegisterOnPropertyChanging(OnExpressionsChanging);
            rule.Expressions.RegisterOnCollectionChanged(OnExpressionsCollectionChanged);
            rule.RegisterOnPropertyChanged(OnActionPropertyChanged);
            rule.RegisterOnPropertyChanging(OnActionPropertyChanging);
            }
            // Logical operators follow the same pattern as expressions, with
            // OnLogicalOperatorChanging for their connector lists.
            foreach (LogicalOperator logicalOperator in RulesConfig.LogicalOperators)
            {
            logicalOperator.RegisterOnPropertyChanging(OnActionPropertyChanging);
            logicalOperator.RegisterOnPropertyChanged(OnActionPropertyChanged);
            logicalOperator.ConnectorsTo.RegisterOnPropertyChanging(OnLogicalOperatorChanging);
            logicalOperator.ConnectorsTo.RegisterOnCollectionChanged(OnConnectorsCollectionChanged);
            foreach (SvConnectorInfo svConnectorInfo in logicalOperator.ConnectorsTo)
            {
            svConnectorInfo.RegisterOnPropertyChanged(OnActionPropertyChanged);
            svConnectorInfo.RegisterOnPropertyChanging(OnActionPropertyChanging);
            }
            }
            // Flowchart rules use OnFlowchartRulesChanging2 on their connector lists. It is
            // distinct from OnFlowchartRulesChanging, which watches the top-level FlowchartRules
            // collection.
            foreach (FlowchartRule flowchartRule in RulesConfig.FlowchartRules)
            {
            flowchartRule.RegisterOnPropertyChanging(OnActionPropertyChanging);
            flowchartRule.RegisterOnPropertyChanged(OnActionPropertyChanged);
            flowchartRule.ConnectorsTo.RegisterOnPropertyChanging(OnFlowchartRulesChanging2);
            flowchartRule.ConnectorsTo.RegisterOnCollectionChanged(OnConnectorsCollectionChanged);
            foreach (SvConnectorInfo svConnectorInfo in flowchartRule.ConnectorsTo)
            {
            svConnectorInfo.RegisterOnPropertyChanged(OnActionPropertyChanged);
            svConnectorInfo.RegisterOnPropertyChanging(OnActionPropertyChanging);
            }
            }
            // Goals likewise use OnGoalsChanging2 for connector lists and OnGoalsChanging for the
            // Goals collection itself.
            foreach (Goal goal in RulesConfig.Goals)
            {
            goal.RegisterOnPropertyChanging(OnActionPropertyChanging);
            goal.RegisterOnPropertyChanged(OnActionPropertyChanged);
            goal.ConnectorsTo.RegisterOnPropertyChanging(OnGoalsChanging2);
            goal.ConnectorsTo.RegisterOnCollectionChanged(OnConnectorsCollectionChanged);
            foreach (SvConnectorInfo svConnectorInfo in goal.ConnectorsTo)
            {
            svConnectorInfo.RegisterOnPropertyChanged(OnActionPropertyChanged);
            svConnectorInfo.RegisterOnPropertyChanging(OnActionPropertyChanging);
            }
            }
            // These collection-level hooks report entries being added to or removed from the four
            // lists walked above.
            RulesConfig.FlowchartRules.RegisterOnPropertyChanging(OnFlowchartRulesChanging);
            RulesConfig.FlowchartRules.RegisterOnCollectionChanged(OnFlowchartRulesChanged);
            RulesConfig.Goals.RegisterOnPropertyChanging(OnGoalsChanging);
            RulesConfig.Goals.RegisterOnCollectionChanged(OnGoalsCollectionChanged);
            RulesConfig.LogicalOperators.RegisterOnPropertyChanging(OnLogicalOperatorChildChanging);
            RulesConfig.LogicalOperators.RegisterOnCollectionChanged(OnLogicalOperatorsChanged);
            RulesConfig.Rules.RegisterOnCollectionChanged(OnRulesCollectionChanged);
            RulesConfig.Rules.RegisterOnPropertyChanging(OnRulesChanging);
            RulesConfig.RegisterOnPropertyChanging(OnActionPropertyChanging);
            RulesConfig.RegisterOnPropertyChanged(OnActionPropertyChanged);
            // Besides events, the rules configuration is handed two callbacks, GetPath for the
            // document path and CheckAdvancedRuleSet for the flowchart check, so it can query the
            // document.
            RulesConfig.RegisterGetRuleDocPath(GetPath);
            RulesConfig.RegisterIsFlowchart(CheckAdvancedRuleSet);
            // Actions hook their ConnectorsTo collection but, unlike the other owners, do not walk
            // the connector entries inside it.
            foreach (Action action in RulesConfig.Actions)
            {
            action.RegisterOnPropertyChanged(OnActionPropertyChanged);
            action.RegisterOnPropertyChanging(OnActionPropertyChanging);
            action.ConnectorsTo.RegisterOnPropertyChanging(OnActionChanging);
            action.ConnectorsTo.RegisterOnCollectionChanged(OnConnectorsCollectionChanged);
            }
            // The Actions collection uses AddRemove_CollectionActionChanging for its changing
            // event rather than a handler named after the collection.
            RulesConfig.Actions.RegisterOnCollectionChanged(OnActionsCollectionChanged);
            RulesConfig.Actions.RegisterOnPropertyChanging(AddRemove_CollectionActionChanging);
            }
            // Facts have no connector lists. Each fact gets the shared pair, the Facts collection
            // gets its own handlers, and the facts configuration itself is also hooked.
            if (FactsConfig is not null)
            {
            foreach (Fact fact in FactsConfig.Facts)
            {
            fact.RegisterOnPropertyChanged(OnActionPropertyChanged);
            fact.RegisterOnPropertyChanging(OnActionPropertyChanging);
            }
            FactsConfig.Facts.RegisterOnPropertyChanging(OnFactsChanging);
            FactsConfig.Facts.RegisterOnCollectionChanged(OnFactsCollectionChanged);
            FactsConfig.RegisterOnPropertyChanging(OnActionPropertyChanging);
            FactsConfig.RegisterOnPropertyChanged(OnActionPropertyChanged);
            }
            // Assertions are wired like facts, except that the assertions configuration object
            // itself is not hooked here.
            if (AssertionsConfig is not null)
            {
            foreach (Assertion assertion in AssertionsConfig.Assertions)
            {
            assertion.RegisterOnPropertyChanged(OnActionPropertyChanged);
            assertion.RegisterOnPropertyChanging(OnActionPropertyChanging);
            }
            AssertionsConfig.Assertions.RegisterOnPropertyChanging(OnAssertionsChanging);
            AssertionsConfig.Assertions.RegisterOnCollectionChanged(OnAssertionsCollectionChanged);
            }
            }
            else
            {
            // The detach branch mirrors the attach branch in the same order, calling the matching
            // Unregister method for each Register above.
            if (RuleSetsConfig is not null)
            {
            RuleSetsConfig.UnregisterOnPropertyChanging(OnActionPropertyChanging);
            RuleSetsConfig.UnregisterOnPropertyChanged(OnActionPropertyChanged);
            }
            if (RulesConfig is not null)
            {
            foreach (Rule rule in RulesConfig.Rules)
            {
            // Null entries are skipped throughout this branch, so teardown continues past an empty
            // slot in any collection.
            if (rule is not null)
            {
            foreach (RuleExpression ruleExpression in rule.Expressions)
            {
            // Expressions are null-checked individually, while the rule's Expressions collection
            // is still detached after the loop.
            if (ruleExpression is not null)
            {
            ruleExpression.UnregisterOnPropertyChanged(OnActionPropertyChanged);
            ruleExpression.UnregisterOnPropertyChanging(OnActionPropertyChanging);
            ruleExpression.ConnectorsTo.UnregisterOnPropertyChanging(OnRuleExpressionChanging);
            ruleExpression.ConnectorsTo.UnregisterOnCollectionChanged(OnConnectorsCollectionChanged);
            foreach (SvConnectorInfo svConnectorInfo in ruleExpression.ConnectorsTo)
            {
            svConnectorInfo.UnregisterOnPropertyChanged(OnActionPropertyChanged);
            svConnectorInfo.UnregisterOnPropertyChanging(OnActionPropertyChanging);
            }
            }
            }
            // These collection hooks are detached for every non-null rule, even one with no
            // expressions.
            rule.Expressions.UnregisterOnPropertyChanging(OnExpressionsChanging);
            rule.Expressions.UnregisterOnCollectionChanged(OnExpressionsCollectionChanged);
            rule.UnregisterOnPropertyChanged(OnActionPropertyChanged);
            rule.UnregisterOnPropertyChanging(OnActionPropertyChanging);
            }
            }
            // Each logical operator's connector list and its entries are detached before the
            // LogicalOperators collection hooks further down.
            foreach (LogicalOperator logicalOperator in RulesConfig.LogicalOperators)
            {
            if (logicalOperator is not null)
            {
            logicalOperator.UnregisterOnPropertyChanging(OnActionPropertyChanging);
            logicalOperator.UnregisterOnPropertyChanged(OnActionPropertyChanged);
            logicalOperator.ConnectorsTo.UnregisterOnPropertyChanging(OnLogicalOperatorChanging);
            logicalOperator.ConnectorsTo.UnregisterOnCollectionChanged(OnConnectorsCollectionChanged);
            foreach (SvConnectorInfo svConnectorInfo in logicalOperator.ConnectorsTo)
            {
            svConnectorInfo.UnregisterOnPropertyChanged(OnActionPropertyChanged);
            svConnectorInfo.UnregisterOnPropertyChanging(OnActionPropertyChanging);
            }
            }
            }
            // Flowchart rules release both the OnFlowchartRulesChanging2 hook on their connector
            // lists and the shared handlers on each connector entry.
            foreach (FlowchartRule flowchartRule in RulesConfig.FlowchartRules)
            {
            if (flowchartRule is not null)
            {
            flowchartRule.UnregisterOnPropertyChanging(OnActionPropertyChanging);
            flowchartRule.UnregisterOnPropertyChanged(OnActionPropertyChanged);
            flowchartRule.ConnectorsTo.UnregisterOnPropertyChanging(OnFlowchartRulesChanging2);
            flowchartRule.ConnectorsTo.UnregisterOnCollectionChanged(OnConnectorsCollectionChanged);
            foreach (SvConnectorInfo svConnectorInfo in flowchartRule.ConnectorsTo)
            {
            svConnectorInfo.UnregisterOnPropertyChanged(OnActionPropertyChanged);
            svConnectorInfo.UnregisterOnPropertyChanging(OnActionPropertyChanging);
            }
            }
            }
            // Goals release the OnGoalsChanging2 hook and the entry handlers in the same way.
            foreach (Goal goal in RulesConfig.Goals)
            {
            if (goal is not null)
            {
            goal.UnregisterOnPropertyChanging(OnActionPropertyChanging);
            goal.UnregisterOnPropertyChanged(OnActionPropertyChanged);
            goal.ConnectorsTo.UnregisterOnPropertyChanging(OnGoalsChanging2);
            goal.ConnectorsTo.UnregisterOnCollectionChanged(OnConnectorsCollectionChanged);
            foreach (SvConnectorInfo svConnectorInfo in goal.ConnectorsTo)
            {
            svConnectorInfo.UnregisterOnPropertyChanged(OnActionPropertyChanged);
            svConnectorInfo.UnregisterOnPropertyChanging(OnActionPropertyChanging);
            }
            }
            }
            // The top-level collection hooks are removed after their items, matching the order
            // used when attaching.
            RulesConfig.FlowchartRules.UnregisterOnPropertyChanging(OnFlowchartRulesChanging);
            RulesConfig.FlowchartRules.UnregisterOnCollectionChanged(OnFlowchartRulesChanged);
            RulesConfig.Goals.UnregisterOnPropertyChanging(OnGoalsChanging);
            RulesConfig.Goals.UnregisterOnCollectionChanged(OnGoalsCollectionChanged);
            RulesConfig.LogicalOperators.UnregisterOnPropertyChanging(OnLogicalOperatorChildChanging);
            RulesConfig.LogicalOperators.UnregisterOnCollectionChanged(OnLogicalOperatorsChanged);
            RulesConfig.Rules.UnregisterOnCollectionChanged(OnRulesCollectionChanged);
            RulesConfig.Rules.UnregisterOnPropertyChanging(OnRulesChanging);
            RulesConfig.UnregisterOnPropertyChanging(OnActionPropertyChanging);
            RulesConfig.UnregisterOnPropertyChanged(OnActionPropertyChanged);
            // The document-path callback is withdrawn so the rules configuration no longer reaches
            // back into this document for its path.
            RulesConfig.UnregisterGetRuleDocPath(GetPath);
            RulesConfig.RegisterIsFlowchart(CheckAdvancedRuleSet);
            // Only the action itself and its ConnectorsTo collection are detached, which matches
            // what was attached, since connector entries under actions were never hooked.
            foreach (Action action in RulesConfig.Actions)
            {
            if (action is not null)
            {
            action.UnregisterOnPropertyChanged(OnActionPropertyChanged);
            action.UnregisterOnPropertyChanging(OnActionPropertyChanging);
            action.ConnectorsTo.UnregisterOnPropertyChanging(OnActionChanging);
            action.ConnectorsTo.UnregisterOnCollectionChanged(OnConnectorsCollectionChanged);
            }
            }
            // Detaching both Actions collection hooks ends notifications about actions being added
            // or removed.
            RulesConfig.Actions.UnregisterOnCollectionChanged(OnActionsCollectionChanged);
            RulesConfig.Actions.UnregisterOnPropertyChanging(AddRemove_CollectionActionChanging);
            }
            // Facts are detached item by item and then at the collection and configuration level,
            // as in the attach branch.
            if (FactsConfig is not null)
            {
            foreach (Fact fact in FactsConfig.Facts)
            {
            if (fact is not null)
            {
            fact.UnregisterOnPropertyChanged(OnActionPropertyChanged);
            fact.UnregisterOnPropertyChanging(OnActionPropertyChanging);
            }
            }
            // The Facts collection's changing and collection-changed hooks are released here,
            // after the individual facts.
            FactsConfig.Facts.UnregisterOnPropertyChanging(OnFactsChanging);
            FactsConfig.Facts.UnregisterOnCollectionChanged(OnFactsCollectionChanged);
            FactsConfig.UnregisterOnPropertyChanging(OnActionPropertyChanging);
            FactsConfig.UnregisterOnPropertyChanged(OnActionPropertyChanged);
            }
            // Assertions release their item handlers first and then the two hooks on the
            // Assertions collection.
            if (AssertionsConfig is not null)
            {
            foreach (Assertion assertion in AssertionsConfig.Assertions)
            {
            if (assertion is not null)
            {
            assertion.UnregisterOnPropertyChanged(OnActionPropertyChanged);
            assertion.UnregisterOnPropertyChanging(OnActionPropertyChanging);
            }
            }
            // These are the last hooks released. The assertions configuration object was not
            // hooked, so nothing is detached from it.
            AssertionsConfig.Assertions.UnregisterOnPropertyChanging(OnAssertionsChanging);
            AssertionsConfig.Assertions.UnregisterOnCollectionChanged(OnAssertionsCollectionChanged);
            }
            }
        }

    }
}
