namespace Kernel.GraphicSource
{
    /// <summary>
    /// The chart types, in the order of a chart's ChartType options (PropChartConfig.ChartType:
    /// the graph objects set Pie 1, Bar 3 and the scatter graph 4; the report charts draw 0 as
    /// columns, 2 as areas and 5 as lines).
    /// </summary>
    public enum GraphicTypes
    {
        Column = 0,
        Pie = 1,
        Area = 2,
        Bar = 3,
        XY = 4,
        Line = 5,
    }
}
