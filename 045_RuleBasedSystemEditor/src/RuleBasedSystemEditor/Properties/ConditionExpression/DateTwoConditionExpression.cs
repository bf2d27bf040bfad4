/*
 * Holds a two-sided date condition as serializable strings: a lower bound placed before the
 * property and an upper bound placed after it, each with an operator, a type name defaulting to
 * "DateTime" and a value. GetStatus reports an error until both operators are non-null and both
 * values are non-empty. Equals compares all six fields, and Clone copies them into a new instance.
 * GetBlockLabel renders the condition as text, or "" if any part is missing.
 */
using Kernel;
using Kernel.Helpers;
using System;
using System.Runtime.Serialization;

namespace RuleBasedSystemEditor.Properties.ConditionExpression
{
    /// <summary>
    /// The contract name and namespace, together with each DataMember name below, are what
    /// serialized data is matched against. Changing any of them stops saved rules from filling
    /// these fields, while renaming the C# fields does not.
    /// </summary>
    [DataContract(Name = "DateTwoConditionExpression", Namespace = "RuleBasedSystemEditor.Properties.ConditionExpression")]
    public class DateTwoConditionExpression : IConditionExpression, IConditionBetween
    {
        [DataMember(Name = "OperatorBefore")]
        private string operatorBeforeCore;

        [DataMember(Name = "TypeBefore")]
        private string typeBeforeCore = "DateTime";

        [DataMember(Name = "ValueBefore")]
        private string valueBeforeCore;

        [DataMember(Name = "OperatorAfter")]
        private string operatorAfterCore;

        [DataMember(Name = "TypeAfter")]
        private string typeAfterCore = "DateTime";

        [DataMember(Name = "ValueAfter")]
        private string valueAfterCore;

        public string OperatorBefore { get => operatorBeforeCore; set  { if (operatorBeforeCore != value) operatorBeforeCore = value; } }
        public string TypeBefore { get => typeBeforeCore; set { if (typeBeforeCore != value) typeBeforeCore = value; } }
        public string ValueBefore { get => valueBeforeCore; set { if (valueBeforeCore != value) valueBeforeCore = value; } }
        public string OperatorAfter { get => operatorAfterCore; set  { if (operatorAfterCore != value) operatorAfterCore = value; } }
        public string TypeAfter { get => typeAfterCore; set { if (typeAfterCore != value) typeAfterCore = value; } }
        public string ValueAfter { get => valueAfterCore; set { if (valueAfterCore != value) valueAfterCore = value; } }

        public DateTwoConditionExpression()
        {
        }

        public int GetStatus()
        {
            // Operators are only checked for null, so an empty operator string still counts as OK
            // here even though GetBlockLabel then returns "".
            if (OperatorBefore == null) return (int)RuleElementStatus.ELEMENT_ERROR;
            if (string.IsNullOrEmpty(ValueBefore)) return (int)RuleElementStatus.ELEMENT_ERROR;
            if (OperatorAfter == null) return (int)RuleElementStatus.ELEMENT_ERROR;
            if (string.IsNullOrEmpty(ValueAfter)) return (int)RuleElementStatus.ELEMENT_ERROR;
            return (int)RuleElementStatus.ELEMENT_OK;
        }

        public bool Validate()
        {
            // Returns true whatever the fields hold; completeness is reported by GetStatus
            // instead.
            return true;
        }

        public bool Equals(IConditionExpression obj)
        {
            if (obj == null) return false;
            DateTwoConditionExpression reference = obj as DateTwoConditionExpression;
            if (reference == null) return false;
            // String == compares ordinally and treats two nulls as equal; an object of any other
            // IConditionExpression type is never equal.
            if (TypeBefore != reference.TypeBefore) return false;
            if (ValueBefore != reference.ValueBefore) return false;
            if (OperatorBefore != reference.OperatorBefore) return false;
            if (OperatorAfter != reference.OperatorAfter) return false;
            if (TypeAfter != reference.TypeAfter) return false;
            if (ValueAfter != reference.ValueAfter) return false;
            return true;
        }

        public IConditionExpression Clone()
        {
            // Strings are immutable, so sharing their references leaves the clone independent of
            // this instance.
            return new DateTwoConditionExpression()
            {
                OperatorBefore = OperatorBefore,
                TypeBefore = TypeBefore,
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

            // Example: ValueBefore "a", OperatorBefore "<", property "d", OperatorAfter "<=" and
            // ValueAfter "b" give "a < d <= b".
            return string.Format("{0} {1} {2} {3} {4}", ValueBefore, OperatorBefore, property, OperatorAfter, ValueAfter);
        }
    }
}
