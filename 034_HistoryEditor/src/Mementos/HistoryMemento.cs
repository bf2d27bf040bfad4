using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using Memento;

namespace HistoryEditor.Mementos
{
    /// <summary>
    /// One undo step of the history view. The target is the view's list of edited objects
    /// (HistoryView.gridItemList: the enable control, the trigger picker, the items grid, the table
    /// type, table name and store quality controls, the document's default item); a step names its
    /// object by its position in that list.
    /// </summary>
    public abstract class HistoryMemento : IMemento<ArrayList>
    {
        public abstract IMemento<ArrayList> Restore(ArrayList target);

        /// <summary>
        /// The items shown by the grid at that position.
        /// </summary>
        protected static IList<HistoryItem> GridItems(ArrayList target, int gridIndex)
        {
            return (IList<HistoryItem>)((DataGrid)target[gridIndex]).ItemsSource;
        }
    }

    /// <summary>
    /// One value of an object of the list, read and written through get and set: Restore puts the
    /// kept value back and returns the step that puts back the value it replaced. The controls are
    /// bound to the document, so a value put back in a control reaches the document.
    /// </summary>
    public class HistoryValueMemento<TValue> : HistoryMemento
    {
        private readonly TValue value;
        private readonly Func<ArrayList, TValue> get;
        private readonly Action<ArrayList, TValue> set;

        public HistoryValueMemento(TValue value, Func<ArrayList, TValue> get, Action<ArrayList, TValue> set)
        {
            this.value = value;
            this.get = get;
            this.set = set;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var reverse = new HistoryValueMemento<TValue>(get(target), get, set);
            set(target, value);
            return reverse;
        }
    }

    /// <summary>
    /// A setting of the document's default item at that position.
    /// </summary>
    public class DefaultItemMemento<TValue> : HistoryValueMemento<TValue>
    {
        public DefaultItemMemento(int index, TValue value, Func<HistoryItem, TValue> get, Action<HistoryItem, TValue> set)
            : base(value, target => get((HistoryItem)target[index]), (target, v) => set((HistoryItem)target[index], v))
        {
        }
    }

    /// <summary>
    /// A value of one row of the items grid at that position.
    /// </summary>
    public class GridRowMemento<TValue> : HistoryValueMemento<TValue>
    {
        public GridRowMemento(int gridIndex, int row, TValue value, Func<HistoryItem, TValue> get, Action<HistoryItem, TValue> set)
            : base(value, target => get(GridItems(target, gridIndex)[row]), (target, v) => set(GridItems(target, gridIndex)[row], v))
        {
        }
    }

    public class TagNameChange : GridRowMemento<string>
    {
        public TagNameChange(int gridIndex, int row, string tagName)
            : base(gridIndex, row, tagName, item => item.TagName, (item, v) => item.TagName = v)
        {
        }
    }

    public class TagChangeDeadBandChange : GridRowMemento<double>
    {
        public TagChangeDeadBandChange(int gridIndex, int row, double deadBand)
            : base(gridIndex, row, deadBand, item => item.TagChangeDeadBand, (item, v) => item.TagChangeDeadBand = v)
        {
        }
    }

    /// <summary>
    /// The enable expression, put back in the enable control at that position.
    /// </summary>
    public class EnableChange : HistoryValueMemento<string>
    {
        public EnableChange(int index, string enable)
            : base(enable, target => ((Editors.Controls.BoolControl)target[index]).BCExpression, (target, v) => ((Editors.Controls.BoolControl)target[index]).BCExpression = v)
        {
        }
    }

    public class NeverDeleteChange : DefaultItemMemento<bool>
    {
        public NeverDeleteChange(int index, bool value)
            : base(index, value, item => item.NeverDeleteHistory, (item, v) => item.NeverDeleteHistory = v)
        {
        }
    }

    public class SaveToDiskChange : DefaultItemMemento<bool>
    {
        public SaveToDiskChange(int index, bool value)
            : base(index, value, item => item.SaveToDisk, (item, v) => item.SaveToDisk = v)
        {
        }
    }

    public class DaysToKeepChange : DefaultItemMemento<int>
    {
        public DaysToKeepChange(int index, int value)
            : base(index, value, item => item.DaysToKeep, (item, v) => item.DaysToKeep = v)
        {
        }
    }

    public class TimeFrequencyChange : DefaultItemMemento<string>
    {
        public TimeFrequencyChange(int index, string value)
            : base(index, value, item => item.TimeFrequency, (item, v) => item.TimeFrequency = v)
        {
        }
    }

    public class IsOnTagChangedChange : DefaultItemMemento<bool>
    {
        public IsOnTagChangedChange(int index, bool value)
            : base(index, value, item => item.IsOnTagChanged, (item, v) => item.IsOnTagChanged = v)
        {
        }
    }

    public class IsTimeFrequencyChange : DefaultItemMemento<bool>
    {
        public IsTimeFrequencyChange(int index, bool value)
            : base(index, value, item => item.IsTimeFrequency, (item, v) => item.IsTimeFrequency = v)
        {
        }
    }

    public class IsTriggerChange : DefaultItemMemento<bool>
    {
        public IsTriggerChange(int index, bool value)
            : base(index, value, item => item.IsTrigger, (item, v) => item.IsTrigger = v)
        {
        }
    }
}
