/*
 * Undo step that removes the item at position itemCol from a tunneling item collection and returns
 * an InsertItemMemento holding a clone of it. Applying one memento and then the returned one moves
 * the collection back and forth between the two states.
 */
using InsertItemMementos;
using Memento;
using System.Collections;
using TunnelingEditor;
using TunnelingEditor.Mementos;
using WPFHelpers.Collections;

namespace RemoveAtMementos
{
    internal class RemoveAtMemento : TunnelingMemento
    {
        private int tunIndex;
        private int itemRow;
        private int itemCol;

        public RemoveAtMemento(int tunIndex, int itemRow, int itemCol)
        {
            this.tunIndex = tunIndex;
            this.itemRow = itemRow;
            this.itemCol = itemCol;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var tunItems = (PHIObservableCollectionWpf<TunItem>)target[tunIndex + 1];
            // The clone is taken before RemoveAt, while the item is still in the collection.
            InsertItemMemento memento = new InsertItemMemento(tunIndex, itemRow, itemCol, tunItems[itemCol].Clone() as TunItem);
            tunItems.RemoveAt(itemCol);
            return memento;
        }
    }
}
