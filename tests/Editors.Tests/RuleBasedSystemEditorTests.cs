/*
 * These tests cover the rule editor's expression building. RuleExpression and LogicalOperator turn
 * their assertion variables into rows by list index, even when a list starts with null.
 * LambaExpressionHelper.CreateExpression builds a bool expression from a flat list of rows, in
 * which "And (", "Or (" and ")" rows open and close groups. The helper returns null when a between
 * row's lower bound does not parse. RBSDocument.InitFlowchartItems is also called on a document
 * whose fields were never initialised.
 */
using System.Collections.Generic;
using System.Linq;
using RuleBasedSystemEditor.Properties;
using Xunit;

namespace Editors.Tests
{
    /// <summary>
    /// 045 RuleBasedSystemEditor: a rule expression and a logical operator turn their assertion variables
    /// into rows, the i-th values of every variable forming one row under one Guid.
    /// </summary>
    public class RuleBasedSystemEditorTests
    {
        [Fact]
        public void AssertionRowsFollowTheListIndexWhenAListStartsWithNull()
        {
            // List "a" holds null at index 0 and "a1" at index 1, so the only full row is index 1,
            // where "a1" and "b1" must share one Guid.
            RuleExpression expression = new RuleExpression();
            expression.AssertionVariables = new Dictionary<string, List<object>>
            {
                ["a"] = new List<object> { null, "a1" },
                ["b"] = new List<object> { "b0", "b1" },
            };

            // The expressions run with a null argument, as no other input is needed here.
            expression.ExecuteAssertionsExpressions(null);

            // ToDictionary throws on a null or repeated key, so this line also requires that the
            // null entry yields no result with a null Value.
            Dictionary<string, System.Guid> rows = expression.AssertionsResult.ToDictionary(p => p.Value, p => p.Guid);
            Assert.Equal(rows["b1"], rows["a1"]);
            Assert.NotEqual(rows["b0"], rows["a1"]);
        }

        [Fact]
        public void LogicalOperatorGroupsFollowTheListIndexWhenAListStartsWithNull()
        {
            // This repeats the index check for LogicalOperator, which groups its variables the
            // same way.
            LogicalOperator logicalOperator = new LogicalOperator();
            logicalOperator.AssertionVariables = new Dictionary<string, List<object>>
            {
                ["a"] = new List<object> { null, "a1" },
                ["b"] = new List<object> { "b0", "b1" },
            };

            logicalOperator.ExecuteAssertionsExpressions(null);

            Dictionary<string, System.Guid> groups = logicalOperator.AssertionsResult.ToDictionary(p => p.Value, p => p.Guid);
            Assert.Equal(groups["b1"], groups["a1"]);
            Assert.NotEqual(groups["b0"], groups["a1"]);
        }

        [Fact]
        public void AnAndGroupHoldingAnOrGroupJoinsItsParentWithAnd()
        {
            // 1 == 2 And (1 == 1 Or (1 == 2)): false And (true Or false) is false.
            List<RuleExpression> rows = new List<RuleExpression>
            {
                new RuleExpression { Property = "1", Operator = "==", Value = "2" },
                new RuleExpression { NextOperator = "And (" },
                new RuleExpression { Property = "1", Operator = "==", Value = "1" },
                new RuleExpression { NextOperator = "Or (" },
                new RuleExpression { Property = "1", Operator = "==", Value = "2" },
                new RuleExpression { NextOperator = ")" },
                new RuleExpression { NextOperator = ")" },
            };

            // The rows compare literals only, so the parameter, fact, type and aggregate lists can
            // all be empty. Each ")" row closes the group that the nearest open "(" row started.
            System.Linq.Expressions.Expression condition = RuleBasedSystemEditor.Helper.LambaExpressionHelper.CreateExpression(
                new Dictionary<string, System.Linq.Expressions.ParameterExpression>(), new List<RuleBasedSystemEditor.Properties.Fact>(),
                rows, new List<System.Type>(), new List<AggregateFunction>(), true, null);

            // Lambda of Func<bool> only accepts a body typed bool, and the compiled delegate takes
            // no arguments.
            Assert.False(System.Linq.Expressions.Expression.Lambda<System.Func<bool>>(condition).Compile()());
        }

        [Fact]
        public void ABetweenRowWhoseLowerBoundDoesNotParseBuildsNoCondition()
        {
            // On its own, 5 < 10 would be a valid true condition. The lower bound "ten" does not
            // parse as a number, so the whole result is expected to be null rather than an
            // exception.
            RuleExpression between = new RuleExpression { Property = "5", Operator = "<", Value = "10" };
            between.ConditionExpression = new RuleBasedSystemEditor.Properties.ConditionExpression.NumericBetweenConditionExpression { OperatorBefore = "<", ValueBefore = "ten" };

            System.Linq.Expressions.Expression condition = RuleBasedSystemEditor.Helper.LambaExpressionHelper.CreateExpression(
                new Dictionary<string, System.Linq.Expressions.ParameterExpression>(), new List<RuleBasedSystemEditor.Properties.Fact>(),
                new List<RuleExpression> { between }, new List<System.Type>(), new List<AggregateFunction>(), true, null);

            Assert.Null(condition);
        }

        [Fact]
        public void ResettingTheFlowchartItemsOfADocumentWithNoRulesLoadedDoesNotThrow()
        {
            // GetUninitializedObject runs no constructor, so every field keeps its default and no
            // rules are loaded.
            RuleBasedSystemEditor.RBSDocument document = (RuleBasedSystemEditor.RBSDocument)System.Runtime.CompilerServices.RuntimeHelpers
                .GetUninitializedObject(typeof(RuleBasedSystemEditor.RBSDocument));

            // Record.Exception catches whatever the call throws, so the assertion can state that
            // nothing was thrown.
            System.Exception thrown = Record.Exception(() => document.InitFlowchartItems());

            Assert.Null(thrown);
        }
    }
}
