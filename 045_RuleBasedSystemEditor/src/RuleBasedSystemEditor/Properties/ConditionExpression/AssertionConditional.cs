/*
 * Holds one assertion as a value string plus a type tag, and both are serialized by the data
 * contract. Equality and cloning compare or copy exactly those two strings, and Dispose(true)
 * clears them once.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace RuleBasedSystemEditor.Properties.ConditionExpression
{
    [DataContract(Name = "AssertionConditional", Namespace = "RuleBasedSystemEditor.Properties.ConditionExpression")]
    public class AssertionConditional
    {
        [DataMember(Name="Value")]
		private string _value;

        [DataMember (Name="Type")]
		private string _type;

        /// <summary>
        /// This field has no DataMember attribute, so it is not serialized. It only stops Dispose
        /// from clearing the fields a second time.
        /// </summary>
        private bool _disposed;

        public AssertionConditional()
        {
            // New instances default to "Text". The data contract serializer does not run this
            // constructor, so a deserialized instance takes its type from the data instead.
            _type = "Text";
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

        public bool Equals(AssertionConditional obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Both fields use ordinal string comparison, so two null values count as equal.
            if (Value == obj.Value && Type == obj.Type)
            {
                return true;
            }

            return false;
        }

        public AssertionConditional Clone()
        {
            AssertionConditional result = new AssertionConditional();
            result.Value = _value;
            result.Type = _type;
            return result;
        }

        #region IDisposable Members

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!_disposed)
                {
                    _value = null;
                    _type = null;
                    _disposed = true;
                }
            }
        }
        #endregion
    }
}
