/*
 * Saves the tag trigger of one list box row's EventsWrapper and swaps it back in on Restore.
 * Restore returns a memento holding the replaced value, so applying that memento reverses the
 * change.
 */
using System.Collections;
using System.Windows.Controls;

using EventsEditor.Mementos;
using EventsEditor.Controls;

using WPFHelpers.DataVirtualization;
using Memento;

namespace EventTagMementos {
    internal class EventTagMemento : EventsMemento
    {

        public EventTagMemento(int listBoxIndex, int itemIndex, string tagTrigger) {
            this.tagTrigger = "";
            this.listBoxIndex = listBoxIndex;
            this.itemIndex = itemIndex;
            this.tagTrigger = tagTrigger;
        }

        public override IMemento<ArrayList> Restore(ArrayList controls) {
            // Wrapper is cast directly to EventTagWrapper, so a row holding another wrapper kind
            // makes Restore throw InvalidCastException.
            EventsWrapper wrapper = ((controls[listBoxIndex] as ListBox).ItemsSource as VirtualizingCollection<EventsWrapper>)[itemIndex].Data;

            //New Memento using values from current EventsWrapper        
            EventTagMemento memento = new EventTagMemento(this.listBoxIndex, this.itemIndex, ((EventTagWrapper)wrapper.Wrapper).TagTrigger);
            ((EventTagWrapper)wrapper.Wrapper).TagTrigger = tagTrigger;
            
            return memento;
        }

        private int listBoxIndex;
        private int itemIndex;
        private string tagTrigger;
    }

}
