namespace RemoveItemAtUndo
{
    using System.Collections;
    using System.Windows.Controls;

    using global::InsertItemUndo;

    using global::OPCHDAClientEditor.Controls;
    using global::OPCHDAClientEditor.Mementos;

    using Memento;

    using WPFHelpers.DataVirtualization;

    /// <summary>
    /// Define the memento for remove an item at a given position on virtual list.
    /// </summary>
    internal class RemoveItemAtMemento : OPCHDAMemento
    {
        /// <summary>
        /// Position of the list in the target arraylist.
        /// </summary>
        private int element;

        /// <summary>
        /// Position of the item to remove.
        /// </summary>
        private int pos;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveItemAtMemento"/> class.
        /// </summary>
        /// <param name="element">Element affected.</param>
        /// <param name="pos">The position.</param>
        public RemoveItemAtMemento(int element, int pos)
        {
            this.element = element;
            this.pos = pos;
        }

        /// <inheritdoc />
        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var items = (target[this.element] as ListBox).ItemsSource as VirtualizingCollection<OPCHDAItemWrapper>;
            // The item is read before it is removed, so the returned insert memento can put the
            // same object back at the same position.
            InsertItemMemento insertItemMemento = new InsertItemMemento(this.element, this.pos, items[this.pos]);
            // The position must be below the current count, or both the read above and this
            // removal fail.
            items.RemoveAt(this.pos);
            return insertItemMemento;
        }
    }
}
