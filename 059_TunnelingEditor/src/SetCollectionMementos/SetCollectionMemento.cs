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
        private RENRIVANObservableCollectionWpf<TunItem> Items;

        public SetCollectionMemento(int tunIndex, RENRIVANObservableCollectionWpf<TunItem> items)
        {
            this.tunIndex = tunIndex;
            // A copy is kept so that clearing the live collection does not empty this snapshot.
            Items = items.Clone() as RENRIVANObservableCollectionWpf<TunItem>;
            // Restored items are revalidated because their earlier results may be stale.
            foreach (var item in Items) item.ForceValidation = true;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var tunItems = (RENRIVANObservableCollectionWpf<TunItem>)target[tunIndex + 1];
            ClearMemento memento = new ClearMemento(tunIndex);
            // The live collection keeps its identity and only has its contents replaced, so
            // bindings to it stay valid.
            tunItems.SetCollection(Items);
            return memento;
        }
    }
}
