/*
 * Represents a changed item as a key, a string value and an integer type code, with value equality
 * and copying. Equals and GetHashCode both read all three fields, so equal items hash alike. Clone
 * yields an independent copy because strings are immutable.
 */
using System;
using System.Runtime.Serialization;

namespace ServiceCommonTypes.Tags
{
    [DataContract(Name = "ChangedItemWithType", Namespace = "ServiceCommonTypes.Tags")]
    public class ChangedItemWithType : IDisposable, ICloneable
    {
        [DataMember(Name = "Key")]
        public string Key;
        [DataMember(Name = "Value")]
        public string Value;
        [DataMember(Name = "Type")]
        public int Type;

        private bool _disposed;

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// On the disposing path, Key and Value become null, so a later Equals call on this
        /// instance ends in the catch and returns false.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    Value = null;
                    Key = null;
                }
                _disposed = true;

            }
        }

        public object Clone()
        {
            return new ChangedItemWithType
            {
                Value = this.Value,
                Key = this.Key,
                Type = this.Type
            };
        }

        public override bool Equals(object obj)
        {
            try
            {
                // The as-cast turns both null and other types into null, so they return false
                // without throwing.
                ChangedItemWithType _chi = obj as ChangedItemWithType;
                if (_chi == null)
                    return false;

                // A null Key or Value on this instance throws here and the catch below turns it
                // into false. A null on the other item only compares unequal, for example
                // "a".Equals(null) is false.
                return ((this.Key.Equals(_chi.Key)) && (this.Value.Equals(_chi.Value)) && this.Type.Equals(_chi.Type));
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Hash over Key, Value and Type, so two items that Equals calls equal land in the same
        /// hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + (Key != null ? Key.GetHashCode() : 0);
                hash = hash * 31 + (Value != null ? Value.GetHashCode() : 0);
                hash = hash * 31 + Type.GetHashCode();
                return hash;
            }
        }

        #endregion
    }
}
