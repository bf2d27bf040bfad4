/*
 * Provides undo and redo for a chart's width. Restore finds the chart by name in the collection
 * stored at a fixed index of the restore list and saves its current width in a fresh memento. It
 * then writes the stored width back to the chart and returns the fresh memento for the opposite
 * direction.
 */
using System.Collections;
using System.Linq;
using Commands;
using Memento;
using ReportEditor.Objects;
using WPFHelpers.Collections;

namespace ChartWidthUndo
{
    class ChartWidthMemento : MementoBase
    {
        int _servicesHandleIndex;
        string _name;
        double _width;

        public ChartWidthMemento(int servicesHandleIndex, string name, double width)
        {
            _servicesHandleIndex = servicesHandleIndex;
            _name = "";
            _name = name;
            _width = width;
        }

        public override IMemento<ArrayList> Restore(ArrayList restoreArray)
        {
            // If no chart has the stored name, the returned memento carries width 0 and no chart
            // is changed.
            RChart oldChart = (restoreArray[_servicesHandleIndex] as PHIObservableCollectionWpf<RChart>).FirstOrDefault(a => a.Name.Equals(_name));

            ChartWidthMemento newOldUndoRedoerstore = new ChartWidthMemento(_servicesHandleIndex, _name, oldChart != null ? oldChart.Size._Width : 0);
            if (oldChart != null)
            {
                // InUndoRedo is true only for the single width write and is reset right after it.
                oldChart.Size.InUndoRedo = true;
                oldChart.Size._Width = _width;
                oldChart.Size.InUndoRedo = false;
            }

            return newOldUndoRedoerstore;
        }
    }
}
