/*
 * Holds a changed item with a key, a property index, an untyped value, a type code, an event hash,
 * a viewer identifier and a flag, for data-contract and binary serialization. Dispose releases the
 * value and clears the identifying fields. Clone copies every field but deep-copies the value only
 * when the value supports cloning.
 */
using System;
using System.Runtime.Serialization;

namespace ServiceCommonTypes.Tags
{
    [DataContract(Name = "ChangedItemWithTypeServer", Namespace = "ServiceCommonTypes.Tags")]
    [Serializable]
    public class ChangedItemWithTypeServer : IDisposable, ICloneable
    {

        [DataMember(Name = "Key")]
        public string Key;

        [DataMember(Name = "PropertyIndex")]
        public byte PropertyIndex;

        [DataMember(Name = "Value")]
        public object Value;

        [DataMember(Name = "Type")]
        public int Type;

        [DataMember(Name = "EventHashCode")]
        public int EventHashCode;

        [DataMember(Name = "ViewerId")]
        public Guid ViewerId;

        /// <summary>
        /// Goes over the wire as IsDynamicTag, not under the field name, so renaming the field
        /// leaves the contract unchanged.
        /// </summary>
        [DataMember(Name = "IsDynamicTag")]
        public bool IsDynamicTagSize;

        private bool _disposed;

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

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

                    ViewerId = Guid.Empty;
                    Key = null;
                }
                _disposed = true;

            }
        }

        public object Clone()
        {
            ChangedItemWithTypeServer _newInst = new ChangedItemWithTypeServer
            {
                Key = this.Key,
                PropertyIndex = this.PropertyIndex,
                Type = this.Type,
                EventHashCode = this.EventHashCode,
                ViewerId = this.ViewerId,
                IsDynamicTagSize = this.IsDynamicTagSize
            };

            // A Value that implements ICloneable is cloned, so the copy does not share it.
            // Anything else, null included, is assigned directly, so a mutable object that is not
            // cloneable ends up in both items. Disposing either item then disposes that shared
            // object if it is IDisposable.
            ICloneable _isclonable = Value as ICloneable;
            if (_isclonable != null)
            {
                _newInst.Value = _isclonable.Clone();
            }
            else
            {
                _newInst.Value = Value;
            }

            return _newInst;
        }

        #endregion
    }
}
