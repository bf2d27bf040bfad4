/*
 * Makes a data grid's header or cell height undoable. Restore finds the grid by name in the
 * collection at the stored index of the list it is given, writes the stored height back, and
 * returns a new memento holding the height it replaced, so each restore yields its own inverse.
 */
using Editors;
using Editors.PropertyObjects;
using Memento;
using Kernel;
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using ConfigSuite;
using ConfigSuite.Internationalization;
using System.Windows.Controls.DataVisualization.Charting;
using ReportEditor.Objects;
using WPFHelpers;
using WPFHelpers.Collections;

namespace ReportEditor.GridHeightUndo {
    class GridHeightMemento : Commands.MementoBase {
        private bool isHeaderHeight;
        private int dataGridIndex;
        private double value;
        private string valueString;

        public GridHeightMemento(bool isHeaderHeight, int dataGridIndex, String valueString, double value
            ) {
            this.isHeaderHeight = isHeaderHeight;
            this.dataGridIndex = dataGridIndex;
            this.value = value;
            this.valueString = valueString;
        }

        public override Memento.IMemento<ArrayList> Restore(ArrayList a)
        {
            // The grid is matched by name against valueString; if no grid matches, dg stays null
            // and no height is written.
            RDataGrid dg = (a[dataGridIndex] as PHIObservableCollectionWpf<RDataGrid>).FirstOrDefault(_ => {return _.Name.Equals(valueString);});
            // Stays 0 when the grid is missing or its height has no value, so the returned memento
            // would later set 0.
            double tempOldValue = 0;
            if (dg != null) {
              PropEditDouble prop = isHeaderHeight ? dg.HeaderHeight : dg.CellHeight;
              if (prop.Value.HasValue) {
                tempOldValue = prop.Value.Value;         // Remember old value
              }
            }
            GridHeightMemento redo = new GridHeightMemento(isHeaderHeight, dataGridIndex, valueString, tempOldValue);
            // InUndoRedo is raised only around the write and lowered afterwards.
            if (dg != null) {
                (isHeaderHeight ? dg.HeaderHeight : dg.CellHeight).InUndoRedo = true;
                (isHeaderHeight ? dg.HeaderHeight : dg.CellHeight).Value = value;          // Restore value
                (isHeaderHeight ? dg.HeaderHeight : dg.CellHeight).InUndoRedo = false;
            }
            return redo;
        }
    }
}
