namespace OPCHDAClientEditor
{
    using System.Collections;
    using System.Reflection;
    using System.Windows.Controls;

    using global::OPCHDAClientEditor.Controls;
    using global::OPCHDAClientEditor.Mementos;

    using Memento;

    using WPFHelpers.DataVirtualization;

    /// <summary>
    /// Defines the memento for one property of an item of the list (OPCHDAView.PushOPCHDAListMemento):
    /// the value the property had and the start and end time modes of the item then.
    /// </summary>
    internal class ListBoxMemento : OPCHDAMemento
    {
        private int element;

        private int index;

        private string propertyName;

        private object value;

        private int startTimeIndex;

        private int endTimeIndex;

        private OPCHDAView view;

        /// <param name="element">Position of the list in the target arraylist.</param>
        /// <param name="index">Index of the item in the list.</param>
        public ListBoxMemento(int element, int index, string propertyName, object value, int startTimeIndex, int endTimeIndex, OPCHDAView view)
        {
            this.element = element;
            this.index = index;
            this.propertyName = propertyName;
            this.value = value;
            this.startTimeIndex = startTimeIndex;
            this.endTimeIndex = endTimeIndex;
            this.view = view;
        }

        /// <inheritdoc />
        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var items = (target[this.element] as ListBox).ItemsSource as VirtualizingCollection<OPCHDAItemWrapper>;
            OPCHDAItemWrapper item = items[this.index].Data;
            PropertyInfo property = this.propertyName == null ? null : typeof(OPCHDAItemWrapper).GetProperty(this.propertyName);
            if (property == null)
            {
                return this;
            }

            // The item's present value is the inverse step, taken before the stored one is written.
            var inverse = new ListBoxMemento(this.element, this.index, this.propertyName, property.GetValue(item),
                item.StartTimeIndex, item.EndTimeIndex, this.view);
            property.SetValue(item, this.value);
            // A time typed as text switches its mode to 1: the mode it had comes back with it.
            item.StartTimeIndex = this.startTimeIndex;
            item.EndTimeIndex = this.endTimeIndex;
            return inverse;
        }
    }
}
