/*
 * Bundles the result of one data check: the tag names removed, the items changed, and whether a
 * full reload is needed. Disposing it also disposes each changed item.
 */
using System;
using System.Runtime.Serialization;

namespace ServiceCommonTypes.Tags
{
    [DataContract(Name = "CheckDataWebItem", Namespace = "ServiceCommonTypes.Tags")]
    public class CheckDataWebItem : IDisposable
    {
        [DataMember(Name = "RemovedTags")]
        public string[] RemovedTags;
        [DataMember(Name = "ChangedItems")]
        public ChangedItemWithType[] ChangedItems;
        [DataMember(Name = "NeedsReload")]
        public bool NeedsReload;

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
                    // Reads the array into a local once and skips null slots, so a partly filled
                    // array still disposes without error. RemovedTags holds only strings and is
                    // simply dropped.
                    var _ci = ChangedItems;
                    if (_ci != null)
                    {
                        for (int i = 0; i < _ci.Length; i++)
                        {
                            if (_ci[i] != null)
                                _ci[i].Dispose();
                        }
                    }

                    RemovedTags = null;
                    ChangedItems = null;
                }

                _disposed = true;
            }
        }

        #endregion
    }
}
