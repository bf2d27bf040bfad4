/*
 * Holds a numeric range condition as serializable strings: a value and operator before the
 * property and an operator and value after it, plus a TypeAfter string. GetStatus reports OK only
 * once both operators are non-null and both values are non-empty. Equals and Clone work over all
 * five fields. GetBlockLabel renders the condition as "value op property op value".
 */
using Kernel;
using Kernel.Helpers;
using Memento;
using System;
using System.Runtime.Serialization;

namespace RuleBasedSystemEditor.Properties.ConditionExpression
{
    /// <summary>
    /// Serialized data identifies this type by the contract name "NumericBetweenExpression", not by
    /// the class name, so that string must stay stable for saved rules to load.
    /// </summary>
    [DataContract(Name = "NumericBetweenExpression", Namespace = "RuleBasedSystemEditor.Properties.ConditionExpression")]
    public class NumericBetweenConditionExpression : IConditionExpression, IConditionBetween
    {
        [DataMember(Name = "OperatorBefore")]
        private string operatorBeforeCore;
        [DataMember(Name = "ValueBefore")]
        private string valueBeforeCore;
        [DataMember(Name = "OperatorAfter")]
        private string operatorAfterCore;
        /// <summary>
        /// TypeAfter has no matching TypeBefore field in this class. It takes no part in GetStatus
        /// or GetBlockLabel and is only compared and copied.
        /// </summary>
        [DataMember(Name = "TypeAfter")]
        private string typeAfterCore = "DateTime";
        [DataMember(Name = "ValueAfter")]
        private string valueAfterCore;

        public string OperatorBefore { get => operatorBeforeCore; set { if (operatorBeforeCore != value) operatorBeforeCore = value; } }
        public string ValueBefore { get => valueBeforeCore; set { if (valueBeforeCore != value) valueBeforeCore = value; } }
        public string OperatorAfter { get => operatorAfterCore; set { if (operatorAfterCore != value) operatorAfterCore = value; } }
        public string TypeAfter { get => typeAfterCore; set { if (typeAfterCore != value) typeAfterCore = value; } }
        public string ValueAfter { get => valueAfterCore; set { if (valueAfterCore != value) valueAfterCore = value; } }

        public NumericBetweenConditionExpression() : base()
        {
        }

        public int GetStatus()
        {
            // Each nested test must pass to reach OK. As in the date variant, an operator only has
            // to be non-null, so an empty operator passes here.
            if (OperatorBefore != null)
            {
                if (!string.IsNullOrEmpty(ValueBefore))
                {
                    if (OperatorAfter != null)
                    {
                        if (!string.IsNullOrEmpty(ValueAfter))
                        {
                            return (int)RuleElementStatus.ELEMENT_OK;
                        }
                    }
                }
            }

            return (int)RuleElementStatus.ELEMENT_ERROR;
        }

        public bool Validate()
        {
            // Returns true for any field values; GetStatus carries the completeness check.
            return true;
        }

        public bool Equals(IConditionExpression obj)
        {
            if (obj == null) return false;
            NumericBetweenConditionExpression reference = obj as NumericBetweenConditionExpression;
            if (reference == null) return false;

            // Ordinal string comparison, with null equal to null; TypeAfter takes part even though
            // nothing else reads it.
            if (OperatorBefore != reference.OperatorBefore) return false;
            if (ValueBefore != reference.ValueBefore) return false;
            if (OperatorAfter != reference.OperatorAfter) return false;
            if (TypeAfter != reference.TypeAfter) return false;
            if (ValueAfter != reference.ValueAfter) return false;
            return true;
        }

        public IConditionExpression Clone()
        {
            return new NumericBetweenConditionExpression()
            {
                OperatorBefore = OperatorBefore,
                ValueBefore = ValueBefore,
                OperatorAfter = OperatorAfter,
                TypeAfter = TypeAfter,
                ValueAfter = ValueAfter
            };
        }

        public string GetBlockLabel(string property)
        {
            if (string.IsNullOrEmpty(property)) return "";
            if (string.IsNullOrEmpty(OperatorBefore)) return "";
            if (string.IsNullOrEmpty(ValueBefore)) return "";
            if (string.IsNullOrEmpty(OperatorAfter)) return "";
            if (string.IsNullOrEmpty(ValueAfter)) return "";

            // Example: ValueBefore "0", OperatorBefore "<", property "x", OperatorAfter "<=" and
            // ValueAfter "10" give "0 < x <= 10". An empty property or any empty field yields ""
            // instead.
            return string.Format("{0} {1} {2} {3} {4}", ValueBefore, OperatorBefore, property, OperatorAfter, ValueAfter);
        }
    }
}
