using Memento;
using System.Collections;
using TunnelingEditor;
using TunnelingEditor.Mementos;
using WPFHelpers.Collections;

namespace ChangeItemMementos
{
    /// <summary>
    /// Undo step of an item's edit (TunView.RecordItemChange, before the change): a copy of the
    /// item as it was, put back into the item at the same place of the view's collection.
    /// </summary>
    internal class ChangeItemMemento : TunnelingMemento
    {
        private int tunIndex;
        private int itemRow;
        private int itemCol;
        private TunItem item;

        public ChangeItemMemento(int tunIndex, int itemRow, int itemCol, TunItem item)
        {
            this.tunIndex = tunIndex;
            this.itemRow = itemRow;
            this.itemCol = itemCol;
            this.item = item.Clone() as TunItem;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            // Collection n is stored at index n + 1 of the target list, as in the other steps.
            var tunItems = (PHIObservableCollectionWpf<TunItem>)target[tunIndex + 1];
            TunItem current = tunItems[itemCol];
            ChangeItemMemento memento = new ChangeItemMemento(tunIndex, itemRow, itemCol, current);
            // The values go into the item itself, which the document's full list holds too.
            current.InUndoRedo = true;
            current.TagLeft = item.TagLeft;
            current.Direction = item.Direction;
            current.TagRight = item.TagRight;
            current.InUndoRedo = false;
            current.ForceValidation = true;
            return memento;
        }
    }
}
