using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DynamicExpresso;
using Kernel.History;
using ScottPlot;
using ScottPlot.AxisRules;
using ScottPlot.WPF;
using WPFHelpers;
using Color = ScottPlot.Color;
using xy = System.ValueTuple<System.DateTime, double>;
using ConfigSuite.ProjectSettings;

namespace Graphics.Objects.Trend;

/// <summary>
/// Interaction logic for TrendScottPlotObject.xaml
/// </summary>
public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged, IDisposable
{
    #region EventHandlers

    /// <summary>
    /// When the tick is generated on the X-Axis
    /// the tick labels are formatted with the date and time formats of the current project settings.
    /// </summary>
    private void FormatTickLabels(object sender, RenderPack a)
    {
        // Without project settings the ticks keep their default labels.
        if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting == null)
            return;

        var ticks = Trend.Plot.Axes.Bottom.TickGenerator.Ticks;
        // The try sits inside the loop, so a tick that fails to format keeps its default label and
        // the rest are still formatted.
        for (var i = 0;
             i < ticks.Length;
             i++)
            try
            {
                // Tick positions are OLE Automation dates, counted in days, so a fractional part
                // of .5 is noon of that day.
                var dt = DateTime.FromOADate(ticks[i].Position);
                // The date and time formats are joined by a newline, so each tick label shows the
                // date above the time. A format that .NET rejects throws here.
                var timeStamp = dt.ToString($"{ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting.DateFormat}\n" +
                                            $"{ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting.TimeFormat}");
                // The position is kept, so only the label text changes.
                ticks[i] = new Tick(ticks[i].Position, timeStamp);
            }
            catch
            {
                // ignored
            }
    }

    private void OnPlotControlAttached(IPlotControl? sender)
    {
        RefreshXLimits();
    }

    private void OnPlotControlDetached(IPlotControl? sender)
    {
        ResetPenScales();
    }

    private void ShowSaveImageDialog(IPlotControl? sender)
    {
        if (Trend.Menu is not WpfPlotMenu menu)
            return;
        menu.OpenSaveImageDialog(sender);
    }

    private void RefreshAfterPlotLoad(IPlotControl? sender)
    {
        CopyScreenshotToClipboard(sender);
    }

    private void ConfigureWpfPlot(IPlotControl? sender)
    {
        UpdateCursorFromMouse(sender as WpfPlot);
    }

    private void OnCursorRemoveRequested(IPlotControl? sender)
    {
        RemoveCursor();
    }

    private void UpdateEndForThirtySeconds(IPlotControl? sender)
    {
        var span = TimeSpan.FromSeconds(30);
        // The shown range always ends at the current time.
        UpdateDurationEnd(span, DateTime.Now);
    }

    private void UpdateEndForThirtyMinutes(IPlotControl? sender)
    {
        var span = TimeSpan.FromMinutes(30);
        UpdateDurationEnd(span, DateTime.Now);
    }

    private void UpdateEndForOneHour(IPlotControl? sender)
    {
        var span = TimeSpan.FromHours(1);
        UpdateDurationEnd(span, DateTime.Now);
    }

    private void UpdateEndForOneDay(IPlotControl? sender)
    {
        var span = TimeSpan.FromDays(1);
        UpdateDurationEnd(span, DateTime.Now);
    }

    private void UpdateEndForOneWeek(IPlotControl? sender)
    {
        var span = TimeSpan.FromDays(7);
        UpdateDurationEnd(span, DateTime.Now);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Check if the value of the specified property matches the selected color.
    /// </summary>
    private bool PropertyMatchesColor(PropertyInfo a)
    {
        // The property must return a non-null value, or this throws. Colors are matched by their
        // string forms.
        return a.GetValue(this, null)!.ToString()!.Equals(SelectedColor.ToString());
    }

    #endregion

#if false // repeat of TrendScottPlotObject.17.2.xaml.cs
    /// <summary>
    /// Focuses the text box of the start DataTimePicker.
    /// </summary>
    private void FocusStartDateTextBox()
    {
        // The text box is looked up only until it is found once and is then cached.
        if (startDateTextBox == null)
            startDateTextBox = WPFHelper.FindVisualChild<TextBox>(oStartDataTimePicker);
        if (startDateTextBox != null)
            startDateTextBox.Focus();
    }

    /// <summary>
    /// Focuses the text box of the end DataTimePicker.
    /// </summary>
    private void FocusEndDateTextBox()
    {
        if (endDateTextBox == null)
            endDateTextBox = WPFHelper.FindVisualChild<TextBox>(oEndDataTimePicker);
        if (endDateTextBox != null)
            endDateTextBox.Focus();
    }
#endif

    /// <summary>
    /// Compares PropertyInfo by names.
    /// </summary>
    private class CursorColorComparer : IComparer<PropertyInfo>
    {
        public int Compare(PropertyInfo? a, PropertyInfo? b)
        {
            // Nulls sort before any property.
            if (a == null && b == null)
                return 0;
            if (a == null)
                return -1;
            if (b == null)
                return 1;
            if (a == b)
                return 0;
            // string.CompareTo is culture-sensitive, so the name order follows the current
            // culture.
            return a.Name.CompareTo(b.Name);
        }
    }
}
