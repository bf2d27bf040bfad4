namespace ConfigSuite.TrendOptions
{
    /// <summary>
    /// Where the trend draws its legend (GTrendDefinitions.LegendPosition, read by TrendScottPlotObject).
    /// A screen saved before the setting existed reads 3, the top left corner new trends start with.
    /// </summary>
    public enum TrendLegendPosition
    {
        BOTTOMRIGHT = 0,
        BOTTOMLEFT = 1,
        TOPRIGHT = 2,
        TOPLEFT = 3,
    }

    /// <summary>
    /// The axes the mouse wheel zooms on the trend (GTrendDefinitions.ZoomMouseWheelType); unset reads 0,
    /// both axes.
    /// </summary>
    public enum TrendZoomMouseWheelType
    {
        XY_AXIS = 0,
        X_AXIS = 1,
        Y_AXIS = 2,
    }
}
