/*
 * Undo step that empties one tunneling item collection and returns a SetCollectionMemento holding
 * the prior contents, so the clear can be reversed.
 */
using Memento;
using SetCollectionMementos;
using System.Collections;
using TunnelingEditor;
using TunnelingEditor.Mementos;
using WPFHelpers.Collections;

namespace ClearMementos
{
    internal class ClearMemento : TunnelingMemento
    {
        private int tunIndex;

        public ClearMemento(int tunIndex)
        {
            this.tunIndex = tunIndex;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            // The collection for tunIndex lives at slot tunIndex + 1 of the target; tunIndex 0
            // reads slot 1.
            var tunItems = (PHIObservableCollectionWpf<TunItem>)target[tunIndex + 1];
            // Built before Clear so the snapshot still holds the items.
            SetCollectionMemento memento = new SetCollectionMemento(tunIndex, tunItems);
            tunItems.Clear();
            return memento;
        }
    }
}
