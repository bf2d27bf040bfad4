/*
 * Wraps an ordered list of assertion conditionals, which is serialized, and a list of assertion
 * values, which is not, behind lazily created accessors. Status is valid as soon as one
 * conditional exists. Equality walks both lists pairwise in order, and the block label joins the
 * conditionals' values with spaces. Clone copies only the conditionals, so a clone starts with an
 * empty value list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ConfigSuite;
using Kernel.Helpers;

namespace RuleBasedSystemEditor.Properties.ConditionExpression
{
    [DataContract(Name = "AssertionConditionalExpression", Namespace = "RuleBasedSystemEditor.Properties.ConditionExpression")]
    public class AssertionConditionalExpression : IConditionExpression
    {

        [DataMember (Name = "AssertionConditionals")]
		private List<AssertionConditional> _assertionConditionals;

        /// <summary>
        /// This list has no DataMember attribute, so its values are lost on serialization and on
        /// Clone.
        /// </summary>
        private List<AssertionValue> _assertionValues;

        public List<AssertionConditional> AssertionConditionals
        {
            get
            {
                // The list is created on first access because a fresh or deserialized instance may
                // hold null here. Callers therefore always get a live list they can add to.
                if (_assertionConditionals == null)
                {
                    _assertionConditionals = new List<AssertionConditional>();
                }
                return _assertionConditionals;
            }
        }

        public List<AssertionValue> AssertionValues
        {
            get
            {
                if (_assertionValues == null)
                {
                    _assertionValues = new List<AssertionValue>();
                }
                return _assertionValues;
            }
        }

        public int GetStatus()
        {
            if (AssertionConditionals.Count > 0)
            {
                return (int)ExpressionStatus.VALID_EXPRESSION;
            }

            return (int)ExpressionStatus.INVALID_EXPRESSION;
        }

        public bool Validate()
        {
            return true;
        }

        public bool Equals(IConditionExpression obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Try to cast the object to compare to to the same class
            AssertionConditionalExpression conditionExpression = obj as AssertionConditionalExpression;
            if (conditionExpression == null)
            {
                return false;
            }

            // Order matters here, so lists holding the same items in a different order are not
            // equal.
            if (AssertionConditionals.Count != conditionExpression.AssertionConditionals.Count)
            {
                return false;
            }

            for (int i = 0; i < AssertionConditionals.Count; i++)
            {
                AssertionConditional assertion = AssertionConditionals[i];
                AssertionConditional assertionTo = conditionExpression.AssertionConditionals[i];

                if (!assertion.Equals(assertionTo))
                {
                    return false;
                }
            }

            if (AssertionValues.Count != conditionExpression.AssertionValues.Count)
            {
                return false;
            }

            for (int i = 0; i < AssertionValues.Count; i++)
            {
                AssertionValue valueThis = AssertionValues[i];
                AssertionValue valueOther = conditionExpression.AssertionValues[i];
                if (!valueThis.Equals(valueOther))
                {
                    return false;
                }
            }

            return true;
        }

        public IConditionExpression Clone()
        {
            AssertionConditionalExpression expression = new AssertionConditionalExpression();
            // Each conditional is cloned on its own, so edits to the copy's items do not reach the
            // original's items.
            foreach (AssertionConditional assertion in AssertionConditionals)
            {
				expression.AssertionConditionals.Add(assertion.Clone());
            }
            return expression;
        }

        public string GetBlockLabel()
        {
            const string condLabel = "Assertion";

            if (AssertionConditionals.Count == 0)
                return condLabel;

            // Values are joined with single spaces, e.g. "x", "y", "z" gives "x y z". While the
            // result is still empty no separator is added, so an empty or null first value is
            // skipped without leaving a leading space. If every value is empty, the label is an
            // empty string rather than "Assertion".
            string result = "";

            foreach (AssertionConditional assertion in AssertionConditionals)
            {
                result = string.Concat(result, string.IsNullOrEmpty(result) ? "" : " ", assertion.Value);
            }
            return result;             
        }
    }
}
