/*
 * Saves an event item's action type index and action trigger, and writes them back onto the
 * EventsWrapper at a given list box row. Restore first copies the row's current values into a new
 * memento, then applies the stored ones, and returns that copy, so applying the returned memento
 * reverses the change.
 */
using System.Collections;
using System.Windows.Controls;

using EventsEditor.Mementos;
using EventsEditor.Controls;

using WPFHelpers.DataVirtualization;
using Memento;

namespace EventActionMementos {
    internal class EventActionMemento : EventsMemento
    {

        public EventActionMemento(int listBoxIndex, int itemIndex, int actionTypeIndex, string actionTrigger) {
            this.actionTypeIndex = -1;
            this.actionTrigger = "";
            this.listBoxIndex = listBoxIndex;
            this.itemIndex = itemIndex;
            this.actionTypeIndex = actionTypeIndex;
            this.actionTrigger = actionTrigger;
        }

        public override IMemento<ArrayList> Restore(ArrayList controls) {
            // If the control is not a ListBox, or its items source is of another type, the as
            // casts yield null and a NullReferenceException follows.
            EventsWrapper wrapper = ((controls[listBoxIndex] as ListBox).ItemsSource as VirtualizingCollection<EventsWrapper>)[itemIndex].Data;

            //New Memento using values from current EventsWrapper
            EventActionMemento memento = (wrapper.ActionWrapper is EventExpressionWrapper) ? new EventActionMemento(this.listBoxIndex, this.itemIndex, wrapper.EventActionTypeIndex, ((EventExpressionWrapper)wrapper.ActionWrapper).EventExpressionTrigger) :
                                            ((wrapper.ActionWrapper is EventServiceWrapper) ? new EventActionMemento(this.listBoxIndex, this.itemIndex, wrapper.EventActionTypeIndex, ((EventServiceWrapper)wrapper.ActionWrapper).EventServiceTrigger) :
                                                new EventActionMemento(this.listBoxIndex, this.itemIndex, wrapper.EventActionTypeIndex, ""));

            // The action wrapper's kind is tested after the index is assigned, so the trigger goes
            // to whichever wrapper the item holds at that point. With neither an expression nor a
            // service wrapper, the trigger goes to the text block property, although the snapshot
            // above stores an empty trigger in that case.
            wrapper.EventActionTypeIndex = actionTypeIndex;
            if (wrapper.ActionWrapper is EventExpressionWrapper)
                ((EventExpressionWrapper)wrapper.ActionWrapper).EventExpressionTrigger = actionTrigger;
            else if (wrapper.ActionWrapper is EventServiceWrapper)
                ((EventServiceWrapper)wrapper.ActionWrapper).EventServiceTrigger = actionTrigger;
            else wrapper.EventActionTxtBlck = actionTrigger;

            return memento;
        }

        private int listBoxIndex;
        private int itemIndex;
        private int actionTypeIndex;
        private string actionTrigger;
    }

}
