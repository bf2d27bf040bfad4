/*
 * Condition that holds one date as a formatted string together with a type tag, and it defaults to
 * the moment of construction. Status only checks that the string is not empty and does not parse
 * it. Equality and cloning use both strings.
 */
using System;
using System.Runtime.Serialization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;

namespace RuleBasedSystemEditor.Properties.ConditionExpression
{
    [DataContract(Name = "DateOneConditionExpression", Namespace = "RuleBasedSystemEditor.Properties.ConditionExpression")]
    public class DateOneConditionExpression : IConditionExpression
    {
        [DataMember(Name = "Type")]
		private string _type;

        [DataMember(Name = "Value")]
		private string _value;

        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                if (_type != value)
                {
                    _type = value;
                }
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                if (_value != value)
                {
                    _value = value;
                }
            }
        }

        public DateOneConditionExpression()
        {
            // Both defaults apply only when the object is constructed in code. The data contract
            // serializer skips constructors, so deserialized values come from the data.
            _type = "DateTime";
            // The value is formatted with the project's date-time format, so Equals depends on
            // this exact text and not on the moment it represents.
            _value = DateTime.Now.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator);
        }

        public int GetStatus()
        {
            if (!string.IsNullOrEmpty(_value))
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

            DateOneConditionExpression expression = obj as DateOneConditionExpression;
            if (expression == null)
            {
                return false;
            }

            if (Value == expression.Value && Type == expression.Type)
            {
                return true;
            }
            return false;
        }

        public IConditionExpression Clone()
        {
            // The new instance first stamps the current time, which the next two lines overwrite
            // with this instance's strings.
            DateOneConditionExpression conditionExpression = new DateOneConditionExpression();
            conditionExpression.Value = this.Value;
            conditionExpression.Type = this.Type;

            return conditionExpression;
        }
    }
}
