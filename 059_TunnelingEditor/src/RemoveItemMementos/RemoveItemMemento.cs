/*
 * Undo step that removes the item found at position itemRow and returns an InsertItemMemento that
 * reinserts a clone of it. The returned memento uses the index reported by IndexOf as its insert
 * position.
 */
using InsertItemMementos;
using Memento;
using System.Collections;
using TunnelingEditor;
using TunnelingEditor.Mementos;
using WPFHelpers.Collections;

namespace RemoveItemMementos
{
    internal class RemoveItemMemento : TunnelingMemento
    {
        private int tunIndex;
        private int itemRow;

        public RemoveItemMemento(int tunIndex, int itemRow)
        {
            this.tunIndex = tunIndex;
            this.itemRow = itemRow;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var tunItems = (PHIObservableCollectionWpf<TunItem>)target[tunIndex + 1];
            var item = tunItems[itemRow];
            // IndexOf gives itemRow unless an earlier element compares equal to this item.
            int itemIndex = tunItems.IndexOf(item);
            InsertItemMemento memento = new InsertItemMemento(tunIndex, itemRow, itemIndex, item.Clone() as TunItem);
            // Remove deletes the first element equal to item, matching the index found above.
            tunItems.Remove(item);
            return memento;
        }
    }
}
