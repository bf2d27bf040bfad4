/*
 * Saves the condition trigger of one list box row's EventsWrapper and swaps it back in on Restore.
 * Restore returns a memento holding the value it replaced, so the change can be reversed.
 */
using System.Collections;
using System.Windows.Controls;

using EventsEditor.Mementos;
using EventsEditor.Controls;

using WPFHelpers.DataVirtualization;
using Memento;

namespace EventConditionMementos {
    internal class EventConditionMemento : EventsMemento
    {

        public EventConditionMemento(int listBoxIndex, int itemIndex, string conditionTrigger) {
            this.conditionTrigger = "";
            this.listBoxIndex = listBoxIndex;
            this.itemIndex = itemIndex;
            this.conditionTrigger = conditionTrigger;
        }

        public override IMemento<ArrayList> Restore(ArrayList controls) {
            // Both the snapshot and the write cast Wrapper straight to EventConditionWrapper, so
            // Restore throws InvalidCastException when the row no longer holds a condition
            // wrapper.
            EventsWrapper wrapper = ((controls[listBoxIndex] as ListBox).ItemsSource as VirtualizingCollection<EventsWrapper>)[itemIndex].Data;

            //New Memento using values from current EventsWrapper        
            EventConditionMemento memento = new EventConditionMemento(this.listBoxIndex, this.itemIndex, ((EventConditionWrapper)wrapper.Wrapper).ConditionTrigger);
            ((EventConditionWrapper)wrapper.Wrapper).ConditionTrigger = conditionTrigger;

            return memento;
        }

        private int listBoxIndex;
        private int itemIndex;
        private string conditionTrigger;
    }

}
