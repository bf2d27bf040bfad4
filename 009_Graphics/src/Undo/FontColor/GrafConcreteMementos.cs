/*
 * Undo and redo steps for single properties of graphic objects: font colour, grid colour, refresh
 * time, lock state, background fill and title. Each memento stores a position in the state list,
 * an optional child name and the value to apply. Restore finds the target object in the list,
 * descending into a GGrouping by child name when one was given. It snapshots the property's
 * current value into a new memento of the same kind, then writes the stored value while the
 * property's InUndoRedo flag is raised. The returned memento reverses the change, so calling
 * Restore on it and then on its result toggles between the two values.
 */
using Graphics.Objects;
using System.Collections.Generic;
using Memento;
using Graphics.Objects.Properties;
using Graphics.Objects.ChartObjects;
using System;
using Graphics.Mementos;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Text.Json;

namespace Undo.FontColor
{
    /// <summary>
    /// A null or empty child name means the list entry at indexInList is itself the target. The
    /// three-argument constructor addresses a named child of a grouping at that index instead.
    /// </summary>
    class FontColorMemento : GraphicsMemento
    {
        int indexInList;
        /// <summary>
        /// Kept as object and passed to SetValue unchanged; both constructors store a GPropBrush
        /// here.
        /// </summary>
        object futureValue;
        object childName;

        public FontColorMemento(int a, GPropBrush b)
        {
            indexInList = a;
            futureValue = b;
        }

        public FontColorMemento(int a, string b, GPropBrush c)
        {
            indexInList = a;
            childName = b;
            futureValue = c;
        }

        public override IMemento<List<object>> Restore(List<object> state)
        {
            // The cast throws if the entry is not an IGraphicObject. A child name given for an
            // entry that is not a grouping is ignored, and the entry itself is used.
            var shape = (IGraphicObject)state[indexInList];
            if (shape is GGrouping && !string.IsNullOrEmpty((string)childName))
            {
                var gmob = (GGrouping)shape;
                shape = gmob.FindChildByName((string)childName);
            }
            GPropBrush past;
            // If FindChildByName yields null, this is-check is false and the fallback brush below
            // is used.
            if (shape is GTrendScottPlot)
            {
                var TrendChart = shape as GTrendScottPlot;
                past = TrendChart.FontColor;
            }
            else
            {
                // Any other shape gets a fresh GPropBrush that is not linked to the shape. The
                // undo memento then records a clone of that new brush, and the write below lands
                // on it.
                past = new GPropBrush();
            }


            // Example: built with (3, "Trend1", red) against a grouping at index 3 whose child
            // Trend1 is blue, Restore sets the child to red and returns (3, "Trend1", clone of
            // blue). Calling Restore on that sets blue again.
            IMemento<List<object>> undo;
            if (string.IsNullOrEmpty((string)childName))
            {
                // The clone is required because SetValue below modifies past. Storing past itself
                // would leave the undo memento holding the new value instead of the old one.
                undo = new FontColorMemento(indexInList, past.Clone() as GPropBrush);
            }
            else
            {
                undo = new FontColorMemento(indexInList, (string)childName, past.Clone() as GPropBrush);
            }

            // The flag is raised only around the write and lowered afterwards, so the property can
            // tell that this change comes from undo or redo.
            past.InUndoRedo = true;
            past.SetValue(futureValue, "");

            past.InUndoRedo = false;
            return undo;
        }
    }
}

namespace Undo.GridColor
{
    class GridColorMemento : GraphicsMemento
    {
        int indexInList;
        object futureValue;
        object name;

        public GridColorMemento(int a, GPropBrush b)
        {
            indexInList = a;
            futureValue = b;
        }

        public GridColorMemento(int a, string b, GPropBrush c)
        {
            indexInList = a;
            name = b;
            futureValue = c;
        }

        public override IMemento<List<object>> Restore(List<object> state)
        {
            var shape = (IGraphicObject)state[indexInList];
            if (shape is GGrouping && !string.IsNullOrEmpty((string)name))
            {
                var gmob = (GGrouping)shape;
                shape = gmob.FindChildByName((string)name);
            }

            // Same lookup and fallback as FontColorMemento, but reading and writing the GridColor
            // brush.
            GPropBrush past;
            if (shape is GTrendScottPlot)
            {
                var TrendChart = shape as GTrendScottPlot;
                past = TrendChart.GridColor;
            }
            else
            {
                past = new GPropBrush();
            }

            IMemento<List<object>> undo;
            if (string.IsNullOrEmpty((string)name))
            {
                undo = new GridColorMemento(indexInList, past.Clone() as GPropBrush);
            }
            else
            {
                undo = new GridColorMemento(indexInList, (string)name, past.Clone() as GPropBrush);
            }

            past.InUndoRedo = true;
            past.SetValue(futureValue, "");
            past.InUndoRedo = false;
            return undo;
        }
    }
}

namespace Undo.RefreshTime
{
    /// <summary>
    /// Unlike the brush mementos, the new value here is a plain int, so the undo snapshot needs no
    /// clone.
    /// </summary>
    class RefreshTimeMemento : GraphicsMemento
    {
        int indexInList;
        int newRefreshTime;
        object name;


        public RefreshTimeMemento(int a, int b)
        {

            indexInList = a;
            newRefreshTime = b;

        }
        /// <summary>
        /// Argument order is index, child name, then value, matching the other mementos in this
        /// file.
        /// </summary>
        public RefreshTimeMemento(int a, string b, int c)
        {

            indexInList = a;
            name = b;
            newRefreshTime = c;

        }


        public override IMemento<List<object>> Restore(List<object> state)
        {

            var shape = (IGraphicObject)state[indexInList];
            if ((shape is GGrouping) && !String.IsNullOrEmpty((string)name))
            {
                var parent = (GGrouping)shape;
                shape = parent.FindChildByName((string)name);
            }
            // This is a hard cast: the target must be a GTrendScottPlot or InvalidCastException is
            // thrown. A null target makes the RefreshTime access throw NullReferenceException.
            var property = ((GTrendScottPlot)shape).RefreshTime;


            IMemento<List<object>> undo;
            if (String.IsNullOrEmpty((string)name))
            {
                // property.Value is read before the assignment below, so the undo memento keeps
                // the old refresh time.
                undo = new RefreshTimeMemento(indexInList, property.Value);
            }
            else
            {
                undo = new RefreshTimeMemento(indexInList, (string)name, property.Value);
            }
            property.InUndoRedo = true;
            ((GTrendScottPlot)shape).RefreshTime.Value = newRefreshTime;
            property.InUndoRedo = false;
            return undo;
        }


    }

}

namespace Undo.IsLocked
{
    class IsLockedMemento : GraphicsMemento
    {
        int indexInList;
        object futureLock;
        object name;

        public IsLockedMemento(int a, GPropBool b)
        {
            indexInList = a;
            futureLock = b;
        }

        public IsLockedMemento(int a, string b, GPropBool c)
        {
            indexInList = a;
            name = b;
            futureLock = c;
        }

        public override IMemento<List<object>> Restore(List<object> state)
        {
            var shape = (IGraphicObject)state[indexInList];
            if (shape is GGrouping && !String.IsNullOrEmpty((string)name))
            {
                var parent = (GGrouping)shape;
                shape = parent.FindChildByName((string)name);
            }
            // The target must itself be a GGrouping, either the list entry or the named child; any
            // other type makes this cast throw.
            var property = ((GGrouping)shape).IsLocked;

            IMemento<List<object>> undo;
            if (String.IsNullOrEmpty((string)name))
            {
                // As with the brushes, the clone freezes the current lock state before SetValue
                // changes property.
                undo = new IsLockedMemento(indexInList, property.Clone() as GPropBool);
            }
            else
            {
                undo = new IsLockedMemento(indexInList, (string)name, property.Clone() as GPropBool);
            }
            property.InUndoRedo = true;
            property.SetValue(futureLock, "");
            property.InUndoRedo = false;
            return undo;
        }
    }

}

namespace Undo.Background
{
    /// <summary>
    /// Swaps the Background brush of a GGrouping, following the same lookup and swap steps as
    /// IsLockedMemento.
    /// </summary>
    class BackgroundMemento : GraphicsMemento    //Color Fill
    {
        int indexInList;
        object futureValue;
        object name;

        public BackgroundMemento(int a, GPropBrush b)
        {
            indexInList = a;
            futureValue = b;
        }

        public BackgroundMemento(int a, string b, GPropBrush c)
        {
            indexInList = a;
            name = b;
            futureValue = c;
        }

        public override IMemento<List<object>> Restore(List<object> state)
        {
            var shape = (IGraphicObject)state[indexInList];
            if (shape is GGrouping && !String.IsNullOrEmpty((string)name))
            {
                var parent = (GGrouping)shape;
                shape = parent.FindChildByName((string)name);
            }
            // Like IsLocked, this requires a GGrouping target; other types make the cast throw.
            var property = ((GGrouping)shape).Background;

            IMemento<List<object>> undo;
            if (String.IsNullOrEmpty((string)name))
            {
                undo = new BackgroundMemento(indexInList, property.Clone() as GPropBrush);
            }
            else
            {
                undo = new BackgroundMemento(indexInList, (string)name, property.Clone() as GPropBrush);
            }
            property.InUndoRedo = true;
            property.SetValue(futureValue, "");
            property.InUndoRedo = false;
            return undo;
        }
    }
}


namespace Undo.Title
{
    class TitleMemento : GraphicsMemento
    {
        int indexInList;
        object futureExpression;
        object name;


        /// <summary>
        /// Both constructors take strings. The (int, string) overload treats its string as the
        /// expression, while (int, string, string) takes the child name first and the expression
        /// second.
        /// </summary>
        public TitleMemento(int a, string b)
        {

            indexInList = a;
            futureExpression = b;

        }

        public TitleMemento(int a, string b, string c)
        {

            indexInList = a;
            name = b;
            futureExpression = c;
        }

        public override IMemento<List<object>> Restore(List<object> state)
        {

            var shape = (IGraphicObject)state[indexInList];
            if (shape is GGrouping && !String.IsNullOrEmpty((string)name))
            {
                var parent = (GGrouping)shape;
                shape = parent.FindChildByName((string)name);
            }
            // Hard cast to GAbstractGraph; other target types throw here.
            var property = ((GAbstractGraph)shape).Title;


            IMemento<List<object>> undo;
            if (String.IsNullOrEmpty((string)name))
            {
                // Strings are immutable, so storing the current Expression reference is enough to
                // keep the old title for undo.
                undo = new TitleMemento(indexInList, property.Expression);
            }
            else
            {
                undo = new TitleMemento(indexInList, (string)name, property.Expression);
            }
            // The new expression is assigned through the shape's Title property while the flag on
            // the property fetched above is raised.
            property.InUndoRedo = true;
            ((GAbstractGraph)shape).Title.Expression = (string)futureExpression;
            property.InUndoRedo = false;
            return undo;
        }




    }
}
