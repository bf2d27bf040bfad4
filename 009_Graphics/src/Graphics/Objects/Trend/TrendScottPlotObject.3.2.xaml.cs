/*
 * Lets callers redraw the control by forwarding Refresh to its Trend member.
 */
namespace Graphics.Objects.Trend;

using ConfigSuite;
using ConfigSuite.Internationalization;
using ScottPlot;
using ScottPlot.Plottables;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for TrendScottPlotObject.xaml
/// </summary>
public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged, IDisposable
{
    #region Methods

    public void Refresh()
    {
        // With the null-conditional call, nothing happens and no exception is thrown while Trend
        // is null.
        this.Trend?.Refresh();
    }

    #endregion Methods
}
