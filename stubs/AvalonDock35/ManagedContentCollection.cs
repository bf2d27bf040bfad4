// Stands in for AvalonDock 1.x (AvalonDock35): the read-only list of the contents a DockingManager
// holds (DockableContents, Documents); the manager changes it.
using System.Collections.ObjectModel;

namespace AvalonDock
{
    public class ManagedContentCollection<T> : ReadOnlyObservableCollection<T> where T : ManagedContent
    {
        private readonly ObservableCollection<T> items;

        public ManagedContentCollection()
            : this(new ObservableCollection<T>())
        {
        }

        private ManagedContentCollection(ObservableCollection<T> items)
            : base(items)
        {
            this.items = items;
        }

        /// <summary>
        /// Brings the content to the end of the list, adding it if it is not there.
        /// </summary>
        public void Move(T content)
        {
            int index = items.IndexOf(content);
            if (index < 0)
                items.Add(content);
            else if (index != items.Count - 1)
                items.Move(index, items.Count - 1);
        }

        /// <summary>
        /// Tells the list's watchers that the content changed, adding it if it is not there.
        /// </summary>
        public void Update(T content)
        {
            int index = items.IndexOf(content);
            if (index < 0)
                items.Add(content);
            else
                items[index] = content;
        }

        internal void Add(T content)
        {
            if (!items.Contains(content))
                items.Add(content);
        }

        internal bool Remove(T content)
        {
            return items.Remove(content);
        }
    }
}
