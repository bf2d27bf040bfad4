/*
 * After a delay, writes 1 once to the tag named by preparedPensTag, then clears the name.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Threading;
using WPFHelpers;
using ScottPlot;
using System;
using Kernel.Graphics.Objects;
using Kernel.Tag;
using DynamicExpresso;
using ScottPlot.Plottables;
using System.Threading.Tasks;

namespace Graphics.Objects.Trend;

public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged
{
    private async Task Timer_Tick()
    {
        WPFHelper.DoEvents();
        // Waits bucketsNumber milliseconds; this call sits outside the try, so its exceptions
        // reach the caller.
        await Task.Delay(bucketsNumber);

        try
        {
            if (!string.IsNullOrEmpty(preparedPensTag))
            {
                ITagProperty? tagPropTOFZUsRemoved = ViewerTagManager.GetTagProperty(preparedPensTag, 0, false);
                if (tagPropTOFZUsRemoved is not null)
                    tagPropTOFZUsRemoved.Value = 1;
                // Cleared even when no property is returned, so later ticks skip the write.
                preparedPensTag = "";
            }
        }
        catch { }
    }
}
