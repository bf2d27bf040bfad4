/*
 * Carries a state payload as a data contract: a reload flag, an array of ChangedItem entries and
 * an integer action code, each exposed through a property over a private field. Dispose(true)
 * disposes each non-null ChangedItem, nulls its slot, and then drops the array. It does this under
 * a lock and sets a flag so later calls return early.
 */
using System;
using System.Runtime.Serialization;

namespace ServiceCommonTypes.Tags
{
    [DataContract(Name = "StateInfo", Namespace = "ServiceCommonTypes.Tags")]
    public class StateInfo : IDisposable
    {
        private bool _needsReload;
        private ChangedItem[] _tagsData;
        private int _action;

        [DataMember(Name = "NeedsReload")]
        public bool NeedsReload
        {
            get
            {
                return _needsReload;
            }
            set
            {
                _needsReload = value;
            }
        }

        [DataMember(Name = "TagsData")]
        public ChangedItem[] TagsData
        {
            get
            {
                return _tagsData;
            }
            set
            {
                _tagsData = value;
            }
        }

        [DataMember(Name = "Action")]
        public int Action
        {
            get
            {
                return _action;
            }
            set
            {
                _action = value;
            }
        }

        /// <summary>
        /// Used to lock the dispose functionality
        /// </summary>
        private static object disposeLock = new object();

        /// <summary>
        /// Flag: Has Dispose already been called? 
        /// </summary>
        private bool _disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            // disposeLock is static, so one lock serializes Dispose across every StateInfo
            // instance. The flag check inside the lock keeps two threads from disposing the same
            // items twice.
            lock (disposeLock)
            {
                if (_disposed)
                    return;

                if (disposing)
                {
                    if (_tagsData != null)
                    {
                        for (int i = 0; i < _tagsData.Length; i++)
                        {
                            if (_tagsData[i] != null)
                            {
                                _tagsData[i].Dispose();
                                _tagsData[i] = null;
                            }
                        }
                    }
                    // This runs whether or not the array was null.
                    _tagsData = null;
                }

                // The flag is set even when disposing is false, after which Dispose(true) no
                // longer releases the items.
                _disposed = true;
            }
        }
    }
}
