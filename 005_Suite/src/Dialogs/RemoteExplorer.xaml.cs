/*
 * A tree node for remote entries, holding a name, full path, file flag, NeedBrowseChild flag and
 * an observable list of child nodes.
 */
#nullable disable
using System.Collections.ObjectModel;

namespace Suite.Dialogs
{
    public class RemoteItem
    {
        public RemoteItem(bool isFile)
        {
            // Items starts empty rather than null, but its public setter can still replace it
            // later.
            Items = new ObservableCollection<RemoteItem>();
            this.IsFile = isFile;
        }

        public string Name { get; set; }

        public string FullPath { get; set; }

        public bool NeedBrowseChild { get; set; }

        public bool IsFile { get; set; }

        public ObservableCollection<RemoteItem> Items { get; set; }
    }
}
