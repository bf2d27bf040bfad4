/*
 * Carries the same tag state as the non-server type plus a viewer identifier, serialized through
 * data contracts, and adds deep copying alongside disposal. Clone builds a new instance whose
 * TagsData is a fresh array filled with each item's own clone, so the copy shares no array with
 * the original. Dispose disposes and clears every item under a lock shared by all instances, then
 * resets the viewer id and drops the array. A second call does nothing.
 */
using System;
using System.Runtime.Serialization;

namespace ServiceCommonTypes.Tags
{
    [DataContract(Name = "StateInfoWithTypeServer", Namespace="ServiceCommonTypes.Tags")]
    public class StateInfoWithTypeServer : IDisposable, ICloneable
    {
        private bool _needsReload;
        [DataMember(Name="NeedsReload")]
        public bool NeedsReload
        {
            get { return _needsReload; }
            set { _needsReload = value; }
        }

        private ChangedItemWithTypeServer[] _tagsData;
        [DataMember(Name = "TagsData")]
        public ChangedItemWithTypeServer[] TagsData 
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


        private Guid _viewerId;
        [DataMember(Name = "ViewerId")]
        public Guid ViewerId 
        { 
            get { return _viewerId; }
            set { _viewerId = value; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Deep copy clone
        /// </summary>
        /// <returns>Another instance of the input class with the same internal values as the original. Type Object is used because ICloneable interface returns Type Object
        /// Must cast type Object as type StateInfoWithTypeServer</returns>
        public Object Clone()
        {
            StateInfoWithTypeServer tagListServer = new StateInfoWithTypeServer();

            tagListServer.NeedsReload = this.NeedsReload;

            // A new array of the same length keeps the copy independent. With three items, the
            // clone gets its own three-slot array, and each slot is filled by that item's Clone.
            // Each element must be non-null because Clone is called on it directly. The as cast
            // leaves a slot null if an item's Clone returns some other type.
            tagListServer.TagsData = new ChangedItemWithTypeServer[this.TagsData.Length];
            for (int i = 0; i < this.TagsData.Length; i++)
            {
                ChangedItemWithTypeServer changedItem = this.TagsData[i];
                tagListServer.TagsData[i] = changedItem.Clone() as ChangedItemWithTypeServer;
            }

            tagListServer.Action = this.Action;
            // Guid is a value type, so the assignment copies the value and needs no cloning.
            tagListServer.ViewerId = this.ViewerId;

            return tagListServer;
        }

        private bool _disposed = false;
        private static object disposeLock;
        public void Dispose(bool disposing)
        {
            try
            {
                // Same static lock as in the non-server type: disposals of any instances wait on
                // each other, and _disposed makes repeated calls return without work.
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
                                        _tagsData[i] = null;
                                    }
                                }
                            }
                        }
                        // The reset happens whether or not disposing is true, so a disposed
                        // instance reports Guid.Empty as its viewer.
                        _viewerId = Guid.Empty;
                        _tagsData = null;
                        _disposed = true;
                    }
                }
            }
            catch
            {
                /* swallow all exceptions */
            }
            finally { }

        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public StateInfoWithTypeServer()
            : base()
        {
            _needsReload = false;
            _tagsData = new ChangedItemWithTypeServer[0];
            _action = 0;
            _viewerId = Guid.Empty;
        }

        static StateInfoWithTypeServer()
        {
            disposeLock = new object();
        } //  static StateInfoWithTypeServer() 

    }  // end class StateInfoWithTypeServer
} // end namespace ServiceCommonTypes.Tags
