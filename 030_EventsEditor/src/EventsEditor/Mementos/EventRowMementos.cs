/*
 * Holds undo and redo steps for the events editor, each storing one value and where it belongs in
 * the target ArrayList of view controls. Restore works as a swap: it reads the value now shown,
 * builds a memento of the same kind holding it, writes the stored value and returns the new
 * memento. Applying the returned step therefore reverses the one just applied. Positions are fixed
 * when a step is made, so the target's list order and row order must still match when it is
 * restored.
 */
using System.Collections;
using System.Windows.Controls;
using EventsEditor.Controls;
using EventsEditor.Mementos;
using Memento;
using WPFHelpers.DataVirtualization;

namespace EventsEditor.Mementos
{
    /// <summary>
    /// Undo steps of one row's values. Each names the row by the index of TriggersList in the
    /// target and the row's index in its virtualized source, as the other events mementos do;
    /// Restore puts its value back and returns the step holding the value it replaced.
    /// </summary>
    internal abstract class EventRowMemento : EventsMemento
    {
        protected readonly int listIndex;
        protected readonly int itemIndex;

        protected EventRowMemento(int listIndex, int itemIndex)
        {
            this.listIndex = listIndex;
            this.itemIndex = itemIndex;
        }

        protected EventsWrapper Row(ArrayList target)
        {
            // Requires target[listIndex] to be a ListBox whose ItemsSource is a
            // VirtualizingCollection<EventsWrapper>; every change is made on the wrapper's Data,
            // not on the wrapper itself.
            return ((target[listIndex] as ListBox).ItemsSource as VirtualizingCollection<EventsWrapper>)[itemIndex].Data;
        }
    }
}

namespace App.Mementos.Alias
{
    internal class EventAliasMemento : EventRowMemento
    {
        private readonly string alias;

        public EventAliasMemento(int listIndex, int itemIndex, string alias) : base(listIndex, itemIndex)
        {
            this.alias = alias;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            EventsWrapper row = Row(target);
            // Example: if the row shows "Pump1" and this step holds "Pump2", the row now shows
            // "Pump2" and the returned step holds "Pump1".
            EventAliasMemento memento = new EventAliasMemento(listIndex, itemIndex, row.EventAlias);
            row.EventAlias = alias;
            return memento;
        }
    }
}

namespace App.Mementos.DeadBand
{
    /// <summary>The dead band as the view pushed it: its text in the current culture.</summary>
    internal class EventDeadBandMemento : EventRowMemento
    {
        private readonly string deadBand;

        public EventDeadBandMemento(int listIndex, int itemIndex, string deadBand) : base(listIndex, itemIndex)
        {
            this.deadBand = deadBand;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            EventsWrapper row = Row(target);
            // ToString and double.Parse both use the current culture, so the text round-trips: 0.5
            // becomes "0,5" under a comma culture and parses back to 0.5. Text that does not parse
            // throws FormatException before the row changes.
            EventDeadBandMemento memento = new EventDeadBandMemento(listIndex, itemIndex, row.EventDeadBand.ToString());
            row.EventDeadBand = double.Parse(deadBand);
            return memento;
        }
    }
}

namespace App.Mementos.ExpressionTrigger
{
    internal class EventExpressionTriggerMemento : EventRowMemento
    {
        private readonly string expression;

        public EventExpressionTriggerMemento(int listIndex, int itemIndex, string expression) : base(listIndex, itemIndex)
        {
            this.expression = expression;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            // The cast requires the row's action to be an expression action; any other action kind
            // throws InvalidCastException before anything is changed.
            EventExpressionWrapper action = (EventExpressionWrapper)Row(target).ActionWrapper;
            EventExpressionTriggerMemento memento = new EventExpressionTriggerMemento(listIndex, itemIndex, action.EventExpressionTrigger);
            action.EventExpressionTrigger = expression;
            return memento;
        }
    }
}

namespace App.Mementos.ServiceTrigger
{
    internal class EventServiceTriggerMemento : EventRowMemento
    {
        private readonly string service;

        public EventServiceTriggerMemento(int listIndex, int itemIndex, string service) : base(listIndex, itemIndex)
        {
            this.service = service;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            // As for expressions, the row's action must be a service action or the cast throws
            // before any change.
            EventServiceWrapper action = (EventServiceWrapper)Row(target).ActionWrapper;
            EventServiceTriggerMemento memento = new EventServiceTriggerMemento(listIndex, itemIndex, action.EventServiceTrigger);
            action.EventServiceTrigger = service;
            return memento;
        }
    }
}

namespace App.Mementos.Enable
{
    /// <summary>
    /// The document's enable condition: target[controlIndex] is the view's EnableControl, which shows
    /// the view's "eventWrapper" resource.
    /// </summary>
    internal class EventEnableMemento : EventsMemento
    {
        private readonly int controlIndex;
        private readonly string enable;

        public EventEnableMemento(int controlIndex, string enable)
        {
            this.controlIndex = controlIndex;
            this.enable = enable;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            // FindResource searches the control, its ancestors and then the application resources,
            // and throws if "eventWrapper" is not found.
            EventsHeaderWrapper header = (EventsHeaderWrapper)((System.Windows.FrameworkElement)target[controlIndex]).FindResource("eventWrapper");
            EventEnableMemento memento = new EventEnableMemento(controlIndex, header.Enable);
            header.Enable = enable;
            return memento;
        }
    }
}
