using ConfigSuite.Internationalization;
using ConfigSuite.RuntimeConfiguration;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects.Trend;

public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged, IDisposable
{
    private void UpdatePlot()
    {
        // Cleared at 61; this flag is only raised for the span of this method.
        this.isUpdating = true;

        // All pens are reset first, so a pen skipped below for lacking a source keeps Min and Max
        // null instead of stale limits.
        foreach (var pen in this.Pens)
        {
            pen.Scale.Reset();
            pen.Min = null;
            pen.Max = null;
        }

        if (this.IsScaleEnabled)
        {
            // With scaling enabled, each pen autoscales its own Y axis. A pen without an axis
            // falls back to the shared left axis, so several such pens all report the left axis
            // range.
            foreach (var pen in this.Pens)
            {
                if (pen.ScottPlotSource == null) continue;
                var yAxis = pen.ScottPlotSource.YAxis;
                if (yAxis == null)
                {
                    yAxis = (ScottPlot.AxisPanels.LeftAxis)this.Trend.Plot.Axes.Left;
                }
                this.Trend.Plot.Axes.AutoScaleY(yAxis);
                pen.Min = yAxis.Min;
                pen.Max = yAxis.Max;
            }
        }
        else
        {
            // Without scaling, one autoscale covers every series, and all pens report the same
            // left axis Min and Max.
            this.Trend.Plot.Axes.AutoScaleY();

            foreach (var pen in this.Pens)
            {
                pen.Min = this.Trend.Plot.Axes.Left.Min;
                pen.Max = this.Trend.Plot.Axes.Left.Max;
            }
        }

        this.isUpdating = false;

        // An explicit refresh is done only while paused.
        if (this.isPaused)
        {
            this.Trend.Refresh();
        }
    }

#if false // repeat of TrendScottPlotObject.16.xaml.cs
    public void FitToNow_Click(object sender, RoutedEventArgs e)
    {
        this.ScrollTimeWindow();
    }
#endif

    private void TogglePenArea(object sender, RoutedEventArgs e)
    {
        ShowPenArea = !ShowPenArea;
        this.gridPens.Visibility = ShowPenArea ? Visibility.Visible : Visibility.Collapsed;
    }

    private void OnTimeRangeTick(object sender, RoutedEventArgs e)
    {
        // TryEnter does not wait: if the Trend lock is already held, this click is dropped instead
        // of blocking the UI thread.
        if (Monitor.TryEnter(this.Trend))
        {
            try
            {
                // The span passed on is the visible span minus one tick interval, e.g. 10 min
                // minus 5 min gives 5 min. For spans of 1 s or less there is no interval and the
                // span is passed on unchanged.
                TimeSpan stepBackward = this.GetVisibleTimeSpan();

                TimeSpan? ts = this.GetTickInterval();
                if (ts != null)
                {
                    stepBackward = stepBackward.Add(ts.Value.Negate());
                }

                UpdateDuration(stepBackward);
            }
            finally
            {
                Monitor.Exit(this.Trend);
            }
        }
    }

    private void OnAccumulatedTick(object sender, RoutedEventArgs e)
    {
        // Same non-blocking lock as OnTimeRangeTick; a busy Trend drops the click.
        if (Monitor.TryEnter(this.Trend))
        {
            try
            {
                // Visible span plus one tick interval, e.g. 10 min plus 5 min gives 15 min. For
                // spans of 1 s or less it is 1 s more.
                TimeSpan stepForward = this.GetVisibleTimeSpan();

                TimeSpan? ts = this.GetTickInterval();
                if (ts == null)
                {
                    stepForward = stepForward.Add(new TimeSpan(0, 0, 1));//One Second forward as default
                }
                else
                {
                    stepForward = stepForward.Add(ts.Value);
                }

                UpdateDuration(stepForward);
            }
            finally
            {
                Monitor.Exit(this.Trend);
            }
        }
    }

#if false // repeat of TrendScottPlotObject.2.cs
    /// <summary>
    /// Picks a step that suits the visible span, e.g. 20 s gives 5 s, 90 min gives 45 min, 10 days
    /// gives 5 days. Returns null for spans of 1 s or less.
    /// </summary>
    private TimeSpan? GetTickInterval()
    {
        TimeSpan ts = this.GetVisibleTimeSpan();

        if (ts.TotalSeconds <= 1d)
        {
            return null;
        }
        else if (ts.TotalMinutes <= 1d)
        {
            if (ts.TotalSeconds < 10d)
                return new TimeSpan(0, 0, 1);
            else if (ts.TotalSeconds < 30d)
                return new TimeSpan(0, 0, 5);
            else if (ts.TotalSeconds < 45d)
                return new TimeSpan(0, 0, 10);
            else
                return new TimeSpan(0, 0, 30);
        }
        else if (ts.TotalHours < 1d)
        {
            if (ts.TotalMinutes < 6d)
                return new TimeSpan(0, 1, 0);
            else if (ts.TotalMinutes < 15d)
                return new TimeSpan(0, 5, 0);
            else if (ts.TotalMinutes < 30d)
                return new TimeSpan(0, 10, 0);
            else if (ts.TotalMinutes < 45d)
                return new TimeSpan(0, 20, 0);
            else
                return new TimeSpan(0, 30, 0);
        }
        else if (ts.TotalDays <= 1d)
        {
            if (ts.TotalHours < 2d)
                return new TimeSpan(0, 45, 0);
            else if (ts.TotalHours < 4d)
                return new TimeSpan(1, 0, 0);
            else if (ts.TotalHours < 6d)
                return new TimeSpan(2, 0, 0);
            else if (ts.TotalHours < 12d)
                return new TimeSpan(6, 0, 0);
            else if (ts.TotalHours < 18d)
                return new TimeSpan(9, 0, 0);
            else
                return new TimeSpan(12, 0, 0);
        }
        else if (ts.TotalDays < 3d)
        {
            return new TimeSpan(1, 0, 0, 0);
        }
        else if (ts.TotalDays < 5d)
        {
            return new TimeSpan(2, 0, 0, 0);
        }
        else if (ts.TotalDays < 15d)
        {
            return new TimeSpan(5, 0, 0, 0);
        }
        else if (ts.TotalDays < 60d)
        {
            return new TimeSpan(7, 0, 0, 0);
        }
        else
        {
            return new TimeSpan(30, 0, 0, 0);
        }
    }

    public void ExportToCsv_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            var initialDirectory = Paths.ProjectPath;
            if (Program.IsRemoteViewer)
            {
                initialDirectory = Paths.RemoteGraphicsPath;
            }
            // GetFullPath turns a relative project path into an absolute one before the existence
            // check.
            initialDirectory = Path.GetFullPath(initialDirectory);

            if (!Directory.Exists(initialDirectory))
            {
                initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }

            var fileDialog = new SaveFileDialog()
            {
                Filter = $"{StringTable.ImportExport_BrowseFilter}|*.csv",
                InitialDirectory = initialDirectory
            };

            var result = fileDialog.ShowDialog();
            // A cancelled or closed dialog returns false or null; nothing is written then.
            if (result == null || result.Value == false) return;
            // Pens are checked only after the dialog, so with no pens the user still picks a file
            // but nothing is written.
            if (this.Pens == null || this.Pens.Count == 0) return;

            this.ExportToCsv(fileDialog.FileName, this.Pens.ToList());

        }
        catch (Exception exc)
        {
            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Runtime, exc);
        }

    }

    public bool ExportToCsv(string path, List<Pena> tags)
    {
        if (string.IsNullOrEmpty(path) || tags == null) return false;
        var entireData = this.GetEntireData(tags);
        return FileHelper.TrendExportToCsv(path, entireData);
    }

    /// <summary>
    /// Exports the Entire Trend Data
    /// </summary>
    /// <returns>
    /// list where the first row and first column of every row are header columns
    /// </returns>
    public List<List<object>> GetEntireData(List<Pena> pens)
    {
        // A null list yields no rows, not an error.
        if (pens == null)
        {
            return new List<List<object>>();
        }
        var dictionaryList = new List<Dictionary<DateTime, String>>();
        foreach (var pen in pens)
        {
            var dictionary = this.GetPenValuesInRange(pen);
            dictionaryList.Add(dictionary);
        }

        // Must run before BuildCsvRows so every pen has a value for the timestamps it lacked.
        AlignTimestamps(dictionaryList);

        var tags = new List<String>();
        foreach (var pen in pens)
        {
            tags.Add(pen.Tag);
        }

        return BuildCsvRows(dictionaryList, tags);
    }
#endif

    /// <summary>
    /// Returns the values of the pen within the visible time range, keyed by their timestamp
    /// </summary>
    private Dictionary<DateTime, String> GetPenValuesInRange(Pena pen)
    {
        var resultDictionary = new Dictionary<DateTime, String>();
        if (pen == null || pen.ScottPlotSource == null)
        {
            return resultDictionary;
        }

        var minX = this.Trend.Plot.Axes.Bottom.Min;
        var maxX = this.Trend.Plot.Axes.Bottom.Max;
        // The axis limits are OA dates; a NaN or infinite limit would make FromOADate throw.
        if (double.IsFinite(minX) == false || double.IsFinite(maxX) == false) //Double.IsFinite()-> not a NAN or Double.IsPositiveInf or Double.IsNegativeInf
        {
            return resultDictionary;
        }

        var start = DateTime.FromOADate(minX);
        var end = DateTime.FromOADate(maxX);

        for (var i = 0; i < pen.ScottPlotSource.xValues.Length; i++)
        {
            var xValue = pen.ScottPlotSource.xValues[i];
            // A zero X value ends the scan; entries from there on are not read.
            if (xValue == 0) break;
            var yValue = pen.ScottPlotSource.yValues[i];
            var timestamp = DateTime.FromOADate(xValue);
            if (start > timestamp) continue;
            // Samples are taken to be in ascending time order, so the first one past the range
            // ends the loop.
            if (end < timestamp) break;
            {
                // Fractional values use NumberOfDecimals clamped to 0..15, e.g. -2 gives F0 and 20
                // gives F15. Whole values use default formatting.
                if (yValue % 1 != 0)
                {
                    var d = Math.Min(15, Math.Max(0, this.NumberOfDecimals));
                    // TryAdd keeps the first value when two samples share a timestamp.
                    resultDictionary.TryAdd(timestamp, yValue.ToString($"F{d}", CultureInfo.CurrentCulture));
                }
                else
                {
                    resultDictionary.TryAdd(timestamp, yValue.ToString());

                }
            }
        }
        return resultDictionary;
    }

    /// <summary>
    /// All collections should have the same Timestamps so that their values can be added to the same row.
    /// This mean that they all contain the same amount of key values.
    /// </summary>
    private static void AlignTimestamps(List<Dictionary<DateTime, string>> dictionaryList)
    {
        for (var i = 0; i < dictionaryList.Count; i++)
        {
            Dictionary<DateTime, string> sourceDictionary = dictionaryList[i];
            for (var j = 0; j < dictionaryList.Count; j++)
            {
                if (i == j) continue;
                Dictionary<DateTime, string> referenceDictionary = dictionaryList[j];
                // Only the other dictionary is written to, so the one being enumerated is never
                // changed during the loop. A missing timestamp gets that pen's latest earlier
                // value; if it has none, the gap stays.
                foreach (var sourceKeyValuePair in sourceDictionary)
                {
                    if (HasNearbyTimestamp(sourceKeyValuePair.Key, referenceDictionary) == false)
                    {
                        var newValue = FindLatestBefore(sourceKeyValuePair.Key, referenceDictionary);
                        if (newValue != null)
                        {
                            referenceDictionary[sourceKeyValuePair.Key] = newValue;
                        }

                    }
                }
            }
        }
    }

    /// <summary>
    /// Each line has to bring the values to the same row according to their timestamp
    /// </summary>
    /// <param name="dictionaryList">1 dictionary per pen / 1 dictionary per channel of the trend</param>
    private static List<List<object>> BuildCsvRows(List<Dictionary<DateTime, string>> dictionaryList, List<string> tags)
    {
        var resultList = new List<List<Object>>();
        if (dictionaryList == null)
        {
            return resultList;
        }

        // The result is transposed. The first row is "Timestamp" followed by the first pen's
        // timestamps. Every further row is one pen: its tag followed by its value at each header
        // timestamp, or an empty cell where it has none.
        List<object> headerList = null!;
        var headerKeys = new List<DateTime>();
        var index = 0;
        foreach (var dictionary in dictionaryList)
        {
            if (dictionary == null) continue;
            //sort by Timestamp
            var orderedDictionary = dictionary.OrderBy(d => d.Key).ToDictionary(t => t.Key, t => t.Value);

            var lineArray = new List<object>();
            if (index > 0)
            {
                lineArray.Add(tags[index]);
                foreach (var headerKey in headerKeys)
                {
                    var match = orderedDictionary.FirstOrDefault(kv => AreDateTimesEqual(headerKey, kv.Key) == true);
                    lineArray.Add(match.Value ?? string.Empty);
                }
            }
            else
            foreach (var keyValuePair in orderedDictionary)
            {
                // The header is taken only from the first pen, so the columns follow its
                // timestamps.
                if (index == 0)
                {
                    // If the first pen has no values, no header row is produced and its row is
                    // empty, without a tag.
                    if (headerList == null)
                    {
                        headerList = new List<object>() { "Timestamp" };
                    }

                    headerList.Add(keyValuePair.Key);
                    headerKeys.Add(keyValuePair.Key);
                }
                if (lineArray.Count == 0)
                {
                    lineArray.Add(tags[index]);
                }
                lineArray.Add(keyValuePair.Value);
            }

            if (headerList != null)
            {
                resultList.Add(headerList);
                // Reset so the header is added only once, ahead of the first pen's row.
                headerList = null!;
            }


            resultList.Add(lineArray);
            index++;
        }

        return resultList;
    }

    /// <summary>
    /// A linear scan through AreDateTimesEqual rather than a key lookup, so matching follows that
    /// comparison, not exact DateTime equality.
    /// </summary>
    private static bool HasNearbyTimestamp(DateTime timeStamp, Dictionary<DateTime, string> dictionary)
    {
        foreach (var keyValuePair in dictionary)
        {
            if (AreDateTimesEqual(timeStamp, keyValuePair.Key) == true)
            {
                return true;
            }
        }

        return false;
    }
}
