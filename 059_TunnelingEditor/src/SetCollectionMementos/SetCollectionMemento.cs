/*
 * Undo step that replaces a tunneling item collection's contents with a stored snapshot and
 * returns a ClearMemento. ClearMemento and SetCollectionMemento produce each other, so clear and
 * restore alternate.
 */
using ClearMementos;
using Memento;
using System.Collections;
using TunnelingEditor;
using TunnelingEditor.Mementos;
using WPFHelpers.Collections;

namespace SetCollectionMementos
{
    internal class SetCollectionMemento : TunnelingMemento
    {
        private int tunIndex;
        private PHIObservableCollectionWpf<TunItem> Items;

        public SetCollectionMemento(int tunIndex, PHIObservableCollectionWpf<TunItem> items)
        {
            this.tunIndex = tunIndex;
            // The snapshot is cloned at construction, and each item in it is flagged for forced
            // validation.
            Items = items.Clone() as PHIObservableCollectionWpf<TunItem>;
            foreach (var item in Items) item.ForceValidation = true;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var tunItems = (PHIObservableCollectionWpf<TunItem>)target[tunIndex + 1];
            ClearMemento memento = new ClearMemento(tunIndex);
            // Puts the snapshot into the live collection; the returned ClearMemento empties it
            // again.
            tunItems.SetCollection(Items);
            return memento;
        }
    }
}
