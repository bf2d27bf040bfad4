/*
 * Stores one serialized string, Type, and bases the status, equality and copy of the condition on
 * it alone. On load, serialization writes the private field directly, so the property setter does
 * not run.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Kernel.Helpers;
using System;

namespace RuleBasedSystemEditor.Properties.ConditionExpression
{
    [DataContract(Namespace = "RuleBasedSystemEditor.Properties.ConditionExpression", Name ="TagAlarmedCondition")]
    public class TagAlarmedConditionExpression : IConditionExpression
    {        
        #region Public Properties         

        /// <summary>
        /// The data member is the field, not the property, and is serialized under the name Type.
        /// </summary>
        [DataMember(Name = "Type")]
        private string type = "";
        public string Type { 
            get => type;           
            set
            {
                if (type != value)
                {
                    type = value;
                }
            }
        }

        #endregion

        #region Public Methods
        
        /// <summary>
        /// Returns 4 when Type is null or empty, for example after assigning null, and 5 for any
        /// other string, including whitespace such as " ".
        /// </summary>
        public int GetStatus()
        {
            if (type == null)
                return 4;

            if (string.IsNullOrEmpty(type))
                return 4;
            else
                return 5;
        }

        public bool Validate()
        {            
            // Every value of Type, null included, passes.
            return true;
        }
        #endregion

        #region IConditionExpression implementation

        public bool Equals(IConditionExpression obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The as cast makes any other IConditionExpression type unequal, even with the same
            // Type text; the string comparison is ordinal and case-sensitive.
            TagAlarmedConditionExpression exp = obj as TagAlarmedConditionExpression;
            if (exp == null)
            {
                return false;
            }

            if (Type != exp.Type)
                return false;
            return true;
        }

        public IConditionExpression Clone()
        {
            // The copy shares only the immutable string, so later changing either instance's Type
            // leaves the other unchanged.
            return new TagAlarmedConditionExpression()
            {
                Type = this.type
            };
        }
        #endregion
    }
}
