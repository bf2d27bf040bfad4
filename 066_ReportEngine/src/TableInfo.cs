using System.Windows;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Wordprocessing;
using Itenso.Rtf;
using Itenso.Rtf.Support;


namespace ReportEngine
{
    /// <summary>
    /// Plain holder for one table's layout and text; it checks nothing, so the counts, widths and
    /// cell array can disagree unless the caller keeps them in step.
    /// </summary>
    public class TableInfo
    {
        private double[] columnWidth; // Array of column widths
        private int columnsCount; // Number of columns in the table
        private int rowsCount; // Number of rows in the table
        /// <summary>
        /// Indexed as [row, column]; its bounds are not tied to RowsCount or ColumnsCount.
        /// </summary>
        private string[,] cellContent; // Content of the cells
        private bool gridVisible; // Shows/hides the table grid lines
        /// <summary>
        /// Left at its default until set.
        /// </summary>
        private FigureHorizontalAnchor alignment; // Table alignment

        // Class properties
        public double[] ColumnWidth
        {
            // Returns the stored array itself, so changes made through it change this table.
            get { return columnWidth; }
            set { columnWidth = value; }
        }
        public int ColumnsCount
        {
            get { return columnsCount; }
            set { columnsCount = value; }
        }
        public int RowsCount
        {
            get { return rowsCount; }
            set { rowsCount = value; }
        }
        public string[,] CellContent
        {
            get { return cellContent; }
            set { cellContent = value; }
        }
        public bool GridVisible
        {
            get { return gridVisible; }
            set { gridVisible = value; }
        }
        public FigureHorizontalAnchor Alignment
        {
            get { return alignment; }
            set { alignment = value; }
        }
    }
}
