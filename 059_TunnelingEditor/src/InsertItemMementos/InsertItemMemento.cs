/*
 * Undo step that puts a saved item back into a tunneling item collection and returns a
 * RemoveAtMemento that removes it again at the same position. The item is stored as a clone taken
 * at construction, so the memento keeps its own copy rather than the caller's instance.
 */
using Memento;
using RemoveAtMementos;
using System.Collections;
using TunnelingEditor;
using TunnelingEditor.Mementos;
using WPFHelpers.Collections;

namespace InsertItemMementos
{
    internal class InsertItemMemento : TunnelingMemento
    {
        private int tunIndex;
        private int itemRow;
        private int itemCol;
        private TunItem item;

        public InsertItemMemento(int tunIndex, int itemRow, int itemCol, TunItem item)
        {
            this.tunIndex = tunIndex;
            this.itemRow = itemRow;
            this.itemCol = itemCol;
            this.item = item.Clone() as TunItem;
            // The stored copy is flagged for forced validation before it is ever reinserted.
            this.item.ForceValidation = true;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var tunItems = (PHIObservableCollectionWpf<TunItem>)target[tunIndex + 1];
            RemoveAtMemento memento = new RemoveAtMemento(tunIndex, itemRow, itemCol);
            // Insertion uses itemCol as the position; itemRow is only carried over to the reverse
            // memento.
            tunItems.Insert(itemCol, item);
            // Hides the warning on the inserted item when it has no text.
            if (string.IsNullOrEmpty(item.Warning)) item.WarningVisibility = System.Windows.Visibility.Collapsed;
            return memento;
        }
    }
}
