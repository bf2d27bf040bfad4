namespace InsertItemUndo
{
    using System.Collections;
    using System.Windows.Controls;

    using global::OPCHDAClientEditor.Controls;
    using global::OPCHDAClientEditor.Mementos;

    using global::RemoveItemAtUndo;

    using Memento;

    using WPFHelpers.DataVirtualization;

    /// <summary>
    /// Define the memento for remove the item on virtual list.
    /// </summary>
    internal class InsertItemMemento : OPCHDAMemento
    {
        /// <summary>
        /// Position of the list in the target arraylist.
        /// </summary>
        private int element;

        /// <summary>
        /// The removed item.
        /// </summary>
        private object item;

        /// <summary>
        /// Original position of the removed item.
        /// </summary>
        private int pos;

        /// <summary>
        /// Initializes a new instance of the <see cref="InsertItemMemento"/> class.
        /// </summary>
        /// <param name="element">Element affected.</param>
        /// <param name="pos">The position.</param>
        /// <param name="item">The item.</param>
        public InsertItemMemento(int element, int pos, object item)
        {
            this.element = element;
            this.pos = pos;
            this.item = item;
        }

        /// <inheritdoc />
        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            // The position must lie between zero and the current count for the insert to succeed.
            var items = (target[this.element] as ListBox).ItemsSource as VirtualizingCollection<OPCHDAItemWrapper>;
            // The stored item is cast to a data wrapper of the item type; any other object arrives
            // as null and null is inserted.
            items.Insert(this.pos, this.item as DataWrapper<OPCHDAItemWrapper>);
            // The returned memento removes the item just inserted, so undo and redo alternate
            // between these two classes.
            return new RemoveItemAtMemento(this.element, this.pos);
        }
    }
}
