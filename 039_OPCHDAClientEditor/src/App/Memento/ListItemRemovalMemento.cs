/*
 * Undo step that removes one item from a list box's virtualizing collection and returns an
 * insertion memento that can put it back.
 */
using OPCHDAClientEditor.Controls;
using WPFHelpers.DataVirtualization;
using System.Collections;
using Memento;

namespace App.Memento
{
    internal class ListItemRemovalMemento : OPCHDAClientEditor.Mementos.OPCHDAMemento
    {
        private int listIndex;

        private int itemIndex;

        public ListItemRemovalMemento(int listIndex, int itemIndex)
        {
            this.listIndex = listIndex;
            this.itemIndex = itemIndex;
        }

        /// <summary>
        /// The ListBox at listIndex must have a VirtualizingCollection of OPCHDAItemWrapper as its
        /// ItemsSource; otherwise a cast yields null and the following access throws.
        /// </summary>
        public override IMemento <ArrayList> Restore(ArrayList lists)
        {
            VirtualizingCollection<OPCHDAItemWrapper> collection = (lists[listIndex] as System.Windows.Controls.ListBox).ItemsSource as VirtualizingCollection<OPCHDAItemWrapper>;
            _ = collection[itemIndex];

            // The inverse is built before RemoveAt so it captures the item still at itemIndex.
            InsertItemUndo.InsertItemMemento inverse = new InsertItemUndo.InsertItemMemento(listIndex, itemIndex, collection[itemIndex]);
            collection.RemoveAt(itemIndex);

            return inverse;
        }
    }
}
