using Microsoft.Research.DynamicDataDisplay.Navigation;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// The menu of GTrend's plot area (GTrend gives it to the plotter); SuiteTrendObject.LoadContextMenu
    /// fills it.
    /// </summary>
    public class SuiteDefaultContextMenu : DefaultContextMenu
    {
    }
}
