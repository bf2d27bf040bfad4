/*
 * Holds one changed value in string form with an integer type code. The Order values fix the
 * serialized member order as Key, PropertyIndex, Value, then Type.
 */
using System;
using System.Runtime.Serialization;

namespace ServiceCommonTypes.Tags
{
    [Serializable]
    [DataContract(Name = "ChangedItemDownload", Namespace = "ServiceCommonTypes.Tags")]
    public class ChangedItemDownload : IDisposable
    {
        [DataMember(Name = "Key", Order = 1)]
        public string Key;

        [DataMember(Name = "PropertyIndex", Order = 2)]
        public byte PropertyIndex;

        [DataMember(Name = "Value", Order = 3)]
        public string Value;

        [DataMember(Name = "Type", Order = 4)]
        public int Type;

        private bool _disposed;

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only sets the _disposed flag, whatever disposing is, so no field is cleared and a
        /// disposed item still holds its data.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;

            }
        }

        #endregion
    }
}
