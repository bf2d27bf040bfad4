/*
 * A node in a tree of remote entries: it holds a name, a full path, a file flag, a flag for
 * whether its children still need browsing, and an observable list of child nodes.
 */
namespace Suite.Dialogs
{
    public class RemoteItem
    {
        string fullPath = "";
        string name = "";
        bool needBrowseChild = false;
        bool isFile = false;
        System.Collections.ObjectModel.ObservableCollection<RemoteItem> items ;

        /// <summary>
        /// The constructor always creates an empty child list, so Items is non-null until a caller
        /// assigns null.
        /// </summary>
        public RemoteItem(bool isFile)
        {
            Items = new System.Collections.ObjectModel.ObservableCollection<RemoteItem>();

            IsFile = isFile;
        }

        public string Name
        {
            get { return this.name; }
            set { if (this.name != value) { this.name = value;} }
        }

        public string FullPath
        {
            get { return this.fullPath; }
            set { if (this.fullPath != value) { this.fullPath = value; } }
        }

        public bool NeedBrowseChild
        {
            get { return this.needBrowseChild; }
            set { if (this.needBrowseChild != value) { this.needBrowseChild = value; } }
        }

        public bool IsFile
        {
            get { return this.isFile; }
            set { if (this.isFile != value) { this.isFile = value; } }
        }

        /// <summary>
        /// Setting Items swaps in a whole new collection, and no event reports the swap.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<RemoteItem> Items
        {
            get { return this.items; }
            set { this.items = value; }
        }
   }
}
