using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using Commands;
using Editors.Controls;
using Editors.PropertyObjects;
using Memento;
using ReportEditor.Objects;
using WPFHelpers.Collections;
using WPFHelpers.Controls;

namespace ReportEditor
{
    // The undo steps the view records (ReportView.PushMementos.cs, ReportView.UndoRedo.cs) and no file declared,
    // written from those calls as the steps beside them are (GridHeightMemento, ChartWidthMemento): each
    // holds the value to put back and the position of its target in the view's list (a control, the
    // text box, or the document's grid or chart list), and Restore returns the step that puts back the
    // value it replaced.

    /// <summary>The report's trigger, in its tag picker.</summary>
    class TriggerMemento : MementoBase
    {
        private readonly int index;
        private readonly string trigger;

        public TriggerMemento(int index, string trigger)
        {
            this.index = index;
            this.trigger = trigger;
        }

        public override IMemento<ArrayList> Restore(ArrayList list)
        {
            TagPicker picker = (TagPicker)list[index];
            TriggerMemento redo = new TriggerMemento(index, picker.TPNameTag);
            picker.TPNameTag = trigger;
            return redo;
        }
    }

    /// <summary>The report's output, in its combo.</summary>
    class OutputMemento : MementoBase
    {
        private readonly int index;
        private readonly int selectedIndex;

        public OutputMemento(int index, int selectedIndex)
        {
            this.index = index;
            this.selectedIndex = selectedIndex;
        }

        public override IMemento<ArrayList> Restore(ArrayList list)
        {
            ComboBox combo = (ComboBox)list[index];
            OutputMemento redo = new OutputMemento(index, combo.SelectedIndex);
            combo.SelectedIndex = selectedIndex;
            return redo;
        }
    }

    /// <summary>The report's file name, in its text box.</summary>
    class FilePathChange : MementoBase
    {
        private readonly int index;
        private readonly string fileName;

        public FilePathChange(int index, string fileName)
        {
            this.index = index;
            this.fileName = fileName;
        }

        public override IMemento<ArrayList> Restore(ArrayList list)
        {
            PhiTextBox box = (PhiTextBox)list[index];
            FilePathChange redo = new FilePathChange(index, box.Valor);
            box.Valor = fileName;
            return redo;
        }
    }

    /// <summary>The report's enable expression, in its bool control.</summary>
    class ControlStateChange : MementoBase
    {
        private readonly int index;
        private readonly string enable;

        public ControlStateChange(int index, string enable)
        {
            this.index = index;
            this.enable = enable;
        }

        public override IMemento<ArrayList> Restore(ArrayList list)
        {
            BoolControl control = (BoolControl)list[index];
            ControlStateChange redo = new ControlStateChange(index, control.BCExpression);
            control.BCExpression = enable;
            return redo;
        }
    }

    /// <summary>
    /// The whole text of the report with its grids: the text box shows the document kept here again and
    /// the grid list gets back the grids it held. The position is the text box's or, for a grid edit, the
    /// grid list's; the text box is then the list's one.
    /// </summary>
    class RichTextMemento : MementoBase
    {
        private readonly int index;
        private readonly FlowDocument document;
        private readonly List<RDataGrid> grids;

        public RichTextMemento(int index, FlowDocument document, PHIObservableCollectionWpf<RDataGrid> dataGrids)
        {
            this.index = index;
            this.document = document;
            grids = dataGrids?.ToList();
        }

        public override IMemento<ArrayList> Restore(ArrayList list)
        {
            RichTextBox box = (index >= 0 ? list[index] as RichTextBox : null) ?? list.OfType<RichTextBox>().First();
            PHIObservableCollectionWpf<RDataGrid> dataGrids = list.OfType<PHIObservableCollectionWpf<RDataGrid>>().FirstOrDefault();
            RichTextMemento redo = new RichTextMemento(index, box.Document, dataGrids);
            box.Document = document;
            if (dataGrids != null && grids != null)
            {
                dataGrids.Clear();
                foreach (RDataGrid grid in grids)
                    dataGrids.Add(grid);
            }
            return redo;
        }
    }

    /// <summary>The header or cell font of a grid found by name.</summary>
    class FontMemento : MementoBase
    {
        private readonly bool isHeader;
        private readonly int index;
        private readonly string name;
        private readonly string family;
        private readonly double size;
        private readonly bool bold;
        private readonly bool italic;
        private readonly bool underline;

        public FontMemento(bool isHeader, int index, string name, string family, double size, bool bold, bool italic, bool underline)
        {
            this.isHeader = isHeader;
            this.index = index;
            this.name = name;
            this.family = family;
            this.size = size;
            this.bold = bold;
            this.italic = italic;
            this.underline = underline;
        }

        public override IMemento<ArrayList> Restore(ArrayList list)
        {
            RDataGrid grid = (list[index] as PHIObservableCollectionWpf<RDataGrid>).FirstOrDefault(g => g.Name == name);
            if (grid == null)
                return new FontMemento(isHeader, index, name, family, size, bold, italic, underline);
            PropEditFont font = isHeader ? grid.HeaderFormat : grid.CellFormat;
            FontMemento redo = new FontMemento(isHeader, index, name, font.Family, font.Size, font.Bold, font.Italic, font.Underline);
            font.InUndoRedo = true;
            font.Family = family;
            font.Size = size;
            font.Bold = bold;
            font.Italic = italic;
            font.Underline = underline;
            font.InUndoRedo = false;
            return redo;
        }
    }

    /// <summary>The header or cell text alignment of a grid found by name.</summary>
    class AlignmentMemento : MementoBase
    {
        private readonly bool isHeader;
        private readonly int index;
        private readonly string name;
        private readonly int selectedIndex;

        public AlignmentMemento(bool isHeader, int index, string name, int selectedIndex)
        {
            this.isHeader = isHeader;
            this.index = index;
            this.name = name;
            this.selectedIndex = selectedIndex;
        }

        public override IMemento<ArrayList> Restore(ArrayList list)
        {
            RDataGrid grid = (list[index] as PHIObservableCollectionWpf<RDataGrid>).FirstOrDefault(g => g.Name == name);
            if (grid == null)
                return new AlignmentMemento(isHeader, index, name, selectedIndex);
            PropCombo alignment = isHeader ? grid.HeaderTextAlignment : grid.CellTextAlignment;
            AlignmentMemento redo = new AlignmentMemento(isHeader, index, name, alignment.SelectedIndex);
            alignment.InUndoRedo = true;
            alignment.SelectedIndex = selectedIndex;
            alignment.InUndoRedo = false;
            return redo;
        }
    }

    /// <summary>The type of a chart found by name.</summary>
    class ChartMemento : MementoBase
    {
        private readonly int index;
        private readonly string name;
        private readonly int chartType;

        public ChartMemento(int index, string name, int chartType)
        {
            this.index = index;
            this.name = name;
            this.chartType = chartType;
        }

        public override IMemento<ArrayList> Restore(ArrayList list)
        {
            RChart chart = (list[index] as PHIObservableCollectionWpf<RChart>).FirstOrDefault(c => c.Name == name);
            if (chart == null)
                return new ChartMemento(index, name, chartType);
            ChartMemento redo = new ChartMemento(index, name, chart.Config.ChartType.SelectedIndex);
            chart.InUndoRedo = true;
            chart.Config.ChartType.SelectedIndex = chartType;
            chart.InUndoRedo = false;
            return redo;
        }
    }
}
