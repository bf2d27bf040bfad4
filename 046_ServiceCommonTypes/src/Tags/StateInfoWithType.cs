/*
 * Holds a serializable snapshot of tag state (a reload flag, an action code and an array of
 * changed items) and disposes those items when it is released. Only the three DataMember
 * properties go through data contract serialization; the dispose flag and the lock stay local.
 * Disposal runs under one lock shared by every instance, so concurrent Dispose calls on any
 * instances run one at a time.
 */
using System;
using System.Runtime.Serialization;

namespace ServiceCommonTypes.Tags
{
    [DataContract(Name = "StateInfoWithType", Namespace="ServiceCommonTypes.Tags")]
    public class StateInfoWithType: IDisposable
    {
        private bool _needsReload;
        [DataMember(Name="NeedsReload")]
        public bool NeedsReload
        {
            get { return _needsReload; }
            set { _needsReload = value; }
        }

        private ChangedItemWithType[] _tagsData;
        [DataMember(Name = "TagsData")]
        public ChangedItemWithType[] TagsData
        {
            get { return _tagsData; }
            set { _tagsData = value; }
        }

        private int _action;
        [DataMember(Name = "Action")]
        public int Action 
        {
            get { return _action; }
            set { _action = value; } 
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _disposed = false;
        private static object disposeLock;

        public void Dispose(bool disposing)
        {
            try
            {
                // The lock is static, so it serializes disposal across all instances, not only
                // calls on this one; with the _disposed check, a second Dispose does nothing.
                lock (disposeLock)
                {
                    if (_disposed == false)
                    {
                        if (disposing == true)
                        {
                            if (_tagsData != null)
                            {
                                for (int i = 0; i < _tagsData.Length; i++)
                                {
                                    if (_tagsData[i] != null)
                                    {
                                        _tagsData[i].Dispose();
                                        // The getter hands out this same array, so clearing the
                                        // slot means any other holder of it sees null instead of
                                        // an already disposed item.
                                        _tagsData[i] = null;
                                    }

                                }
                            }
                        }
                        // This runs even when disposing is false, so the array reference is
                        // dropped without disposing its elements.
                        _tagsData = null;
                        _disposed = true;
                    }
                }
            }
            catch { /* swallow all exceptions */ }
            finally { }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public StateInfoWithType()
            : base()
        {
            _needsReload = false;
            // An empty array rather than null lets callers loop over TagsData on a fresh instance
            // without a null check.
            _tagsData = new ChangedItemWithType[0];
            _action = 0;
        }

        static StateInfoWithType()
        {
            disposeLock = new object();
        } //  static StateInfoWithType() 

    }  // end class StateInfoWithType

} // end namespace ServiceCommonTypes.Tags
