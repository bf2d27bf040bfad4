namespace ConfigSuite.TrendOptions
{
    /// <summary>
    /// Where the trend draws its legend (GTrendDefinitions.LegendPosition): the corner the web trend
    /// names (nw, ne, sw, se; GTrendDefinitions.ConvertTrendPositionHtml). A screen saved before the
    /// setting existed reads 3.
    /// </summary>
    public enum TrendLegendPosition
    {
        TOPLEFT = 0,
        TOPRIGHT = 1,
        BOTTOMLEFT = 2,
        BOTTOMRIGHT = 3,
    }

    /// <summary>
    /// Where the mouse wheel zooms the trend's time axis from (GTrendDefinitions.ZoomMouseWheelType,
    /// TrendScottPlotObject's wheel handler): the pointer, the cursor line, or the window's end.
    /// Unset reads 0.
    /// </summary>
    public enum TrendZoomMouseWheelType
    {
        XY_AXIS = 0,
        CURSOR = 1,
        END = 2,
    }
}
