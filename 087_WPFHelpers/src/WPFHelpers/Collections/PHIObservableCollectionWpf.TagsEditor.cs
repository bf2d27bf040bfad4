namespace WPFHelpers.Collections
{
    public partial class PHIObservableCollectionWpf<T>
    {
        /// <summary>
        /// Drops every handler of the CollectionChanged event (the tags editor's tree nodes let go
        /// of their children's listeners when they are disposed).
        /// </summary>
        public void ClearOnCollectionChanged()
        {
            _collectionChanged = null;
        }
    }
}
