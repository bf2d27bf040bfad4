/*
 * Carries one changed value, found by a string key and a one-byte property index, for
 * data-contract and binary serialization. Disposing the item also releases the value it holds.
 */
using System;
using System.Runtime.Serialization;

namespace ServiceCommonTypes.Tags
{
    [Serializable]
    [DataContract(Name = "ChangedItem", Namespace = "ServiceCommonTypes.Tags")]
    public class ChangedItem : IDisposable
    {
        [DataMember(Name = "Key")]
        public string Key;

        [DataMember(Name = "PropertyIndex")]
        public byte PropertyIndex;

        [DataMember(Name = "Value")]
        public object Value;

        [DataMember(Name = "EventHashCode")]
        public int EventHashCode;

        [DataMember(Name = "ViewerId")]
        public Guid ViewerId;

        private bool _disposed;

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed flag makes repeat calls do nothing. Only the disposing path disposes Value
        /// when it implements IDisposable, then clears Value and Key. EventHashCode, ViewerId and
        /// PropertyIndex keep their values.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (Value != null)
                    {
                        if (Value is IDisposable)
                        {
                            ((IDisposable)Value).Dispose();
                        }
                        Value = null;
                    }

                    Key = null;
                }
                _disposed = true;
            }
        }

        #endregion
    }
}
