namespace RemoveLastItemUndo
{
    using System.Collections;
    using System.Windows.Controls;

    using global::InsertItemUndo;

    using global::OPCHDAClientEditor.Controls;
    using global::OPCHDAClientEditor.Mementos;

    using Memento;

    using WPFHelpers.DataVirtualization;

    /// <summary>
    /// Define the memento for values on current virtual list to holds properties.
    /// </summary>
    internal class RemoveLastItemMemento : OPCHDAMemento
    {
        /// <summary>
        /// Position of the list in the target arraylist.
        /// </summary>
        private int element;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveLastItemMemento"/> class.
        /// </summary>
        /// <param name="element">The element.</param>
        public RemoveLastItemMemento(int element)
        {
            this.element = element;
        }

        /// <inheritdoc />
        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            // The element index must point at a ListBox whose ItemsSource is a virtualizing
            // collection of item wrappers; otherwise the casts yield null and the next line
            // throws.
            VirtualizingCollection<OPCHDAItemWrapper> items = (target[this.element] as ListBox).ItemsSource as VirtualizingCollection<OPCHDAItemWrapper>;
            int posLast = items.Count - 1;
            // The inverse is captured before removal so that undoing this step reinserts the same
            // item at the last position. An empty list gives index minus one and fails here.
            InsertItemMemento insertItemMemento = new InsertItemMemento(this.element, posLast, items[posLast]);
            items.RemoveAt(posLast);

            return insertItemMemento;
        }
    }
}
