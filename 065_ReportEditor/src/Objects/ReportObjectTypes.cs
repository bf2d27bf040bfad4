using System.Windows.Documents;
using Editors.PropertyObjects;

namespace ReportEditor.Objects
{
    // Types the report objects and the view name and no file declared, written from those callers.

    /// <summary>
    /// The chart types whose names RChart offers in its type combo.
    /// </summary>
    public enum ChartTypes
    {
        Bar,
        StackedBar,
        Pie,
        Column,
        StackedColumn,
        Line
    }

    /// <summary>
    /// The sub-type PropChartConfig.GetSeries takes: 0 the bars, 1 the lines (ShowLine).
    /// </summary>
    public static class eChartType
    {
        public const int BAR = 0;
        public const int LINE = 1;
    }

    /// <summary>
    /// The source of a report grid's rows, as PropDataGridConfig.Type numbers them: 0 the audit table of
    /// the database (the User, Action, Message, Comment, Timestamp columns), 3 a CSV file.
    /// </summary>
    public static class DataGridType
    {
        public const int Database = 0;
        public const int File = 3;
    }

    /// <summary>
    /// PropDataGridConfig.GridLinesVisibility under the names RDataGrid compares it with: the values of
    /// PropDataGridConfig.GridLinesVisibilityType.
    /// </summary>
    public static class GridLineOptions
    {
        public const int All = PropDataGridConfig.GridLinesVisibilityType.All;
        public const int Horizontal = PropDataGridConfig.GridLinesVisibilityType.HorizontalOnly;
        public const int Vertical = PropDataGridConfig.GridLinesVisibilityType.VerticalOnly;
        public const int None = PropDataGridConfig.GridLinesVisibilityType.None;
    }

    /// <summary>
    /// A figure holding a database grid's table inside a span (the view removes it with its table).
    /// </summary>
    public class RDBFigureImage : Figure
    {
    }
}
