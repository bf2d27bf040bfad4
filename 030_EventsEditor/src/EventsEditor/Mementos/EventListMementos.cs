using System.Collections;
using System.Windows.Controls;
using EventsEditor.Controls;
using Memento;
using WPFHelpers.DataVirtualization;

namespace EventsEditor.Mementos
{
    /// <summary>
    /// Undo step of rows removed from the view: Restore puts the row back at its index, selects it,
    /// and returns the step that removes it again.
    /// </summary>
    internal class RemovalMemento : EventsMemento
    {
        private readonly int listIndex;
        private readonly int index;
        private readonly EventsWrapper wrapper;

        public RemovalMemento(int listIndex, int index, EventsWrapper wrapper)
        {
            this.listIndex = listIndex;
            this.index = index;
            this.wrapper = wrapper;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            ListBox list = (ListBox)target[listIndex];
            ((VirtualizingCollection<EventsWrapper>)list.ItemsSource).ItemsProvider.InsertElement(index, wrapper);
            list.SelectedIndex = index;
            return new SelectionMemento(listIndex, index);
        }
    }

    /// <summary>
    /// Undo step of a row added to the view (InsertEvent selects the new row): Restore removes the
    /// row at index, or the selected row when no index is given, and returns the step that puts
    /// it back.
    /// </summary>
    internal class SelectionMemento : EventsMemento
    {
        private readonly int listIndex;
        private readonly int index;

        public SelectionMemento(int listIndex, int index = -1)
        {
            this.listIndex = listIndex;
            this.index = index;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            ListBox list = (ListBox)target[listIndex];
            VirtualizingCollection<EventsWrapper> rows = (VirtualizingCollection<EventsWrapper>)list.ItemsSource;
            int row = index < 0 ? list.SelectedIndex : index;
            EventsWrapper wrapper = rows[row].Data;
            rows.ItemsProvider.RemoveElement(row, wrapper);
            return new RemovalMemento(listIndex, row, wrapper);
        }
    }
}

namespace TriggerUndo
{
    /// <summary>
    /// Undo step of triggers imported at the end of the view, from firstIndex on: Restore removes
    /// them and returns the steps that put them back.
    /// </summary>
    internal class TriggerMemento : EventsEditor.Mementos.EventsMemento
    {
        private readonly int listIndex;
        private readonly int firstIndex;

        public TriggerMemento(int listIndex, int firstIndex)
        {
            this.listIndex = listIndex;
            this.firstIndex = firstIndex;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            VirtualizingCollection<EventsWrapper> rows = (VirtualizingCollection<EventsWrapper>)((ListBox)target[listIndex]).ItemsSource;
            CompoundMemento<ArrayList> inverse = new CompoundMemento<ArrayList>();
            for (int row = rows.Count - 1; row >= firstIndex; row--)
            {
                inverse.Add(new EventsEditor.Mementos.SelectionMemento(listIndex, row).Restore(target));
            }
            return inverse;
        }
    }
}

namespace EventsEditor
{
    /// <summary>
    /// Undo step of the occurrences (first, second, third, fourth, last) of a monthly "on" calendar
    /// event.
    /// </summary>
    internal class MonthlyOnMemento : Mementos.EventsMemento
    {
        private readonly int listIndex;
        private readonly int itemIndex;
        private readonly int first, second, third, fourth, last;

        public MonthlyOnMemento(int listIndex, int itemIndex, int first, int second, int third, int fourth, int last)
        {
            this.listIndex = listIndex;
            this.itemIndex = itemIndex;
            this.first = first; this.second = second; this.third = third; this.fourth = fourth; this.last = last;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            EventsWrapper row = ((VirtualizingCollection<EventsWrapper>)((ListBox)target[listIndex]).ItemsSource)[itemIndex].Data;
            CalendarMonthlyOn on = (CalendarMonthlyOn)((CalendarMonthly)((EventCalendarWrapper)row.Wrapper).TypeWrapper).MthlyTypeWrapper;
            MonthlyOnMemento memento = new MonthlyOnMemento(listIndex, itemIndex, on.cbFirst, on.cbSecond, on.cbThird, on.cbFourth, on.cbLast);
            on.cbFirst = first; on.cbSecond = second; on.cbThird = third; on.cbFourth = fourth; on.cbLast = last;
            return memento;
        }
    }
}

namespace MementoHost
{
    /// <summary>
    /// Undo step of the week days (Sunday to Saturday) of a monthly "on" calendar event.
    /// </summary>
    internal class MonthlyDaysMemento : EventsEditor.Mementos.EventsMemento
    {
        private readonly int listIndex;
        private readonly int itemIndex;
        private readonly int sunday, monday, tuesday, wednesday, thursday, friday, saturday;

        public MonthlyDaysMemento(int listIndex, int itemIndex, int sunday, int monday, int tuesday, int wednesday, int thursday, int friday, int saturday)
        {
            this.listIndex = listIndex;
            this.itemIndex = itemIndex;
            this.sunday = sunday; this.monday = monday; this.tuesday = tuesday; this.wednesday = wednesday;
            this.thursday = thursday; this.friday = friday; this.saturday = saturday;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            EventsWrapper row = ((VirtualizingCollection<EventsWrapper>)((ListBox)target[listIndex]).ItemsSource)[itemIndex].Data;
            CalendarMonthlyOn on = (CalendarMonthlyOn)((CalendarMonthly)((EventCalendarWrapper)row.Wrapper).TypeWrapper).MthlyTypeWrapper;
            MonthlyDaysMemento memento = new MonthlyDaysMemento(listIndex, itemIndex, on.cbSunday, on.cbMonday, on.cbTuesday, on.cbWednesday, on.cbThursday, on.cbFriday, on.cbSaturday);
            on.cbSunday = sunday; on.cbMonday = monday; on.cbTuesday = tuesday; on.cbWednesday = wednesday;
            on.cbThursday = thursday; on.cbFriday = friday; on.cbSaturday = saturday;
            return memento;
        }
    }
}
