using ConfigSuite;
using Kernel.Helpers;
using Microsoft.CodeAnalysis;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;

namespace Graphics.Objects.Trend;

public partial class TrendScottPlotObject : UserControl
{
    // Given the visible time window, returns the tick interval where there will be about 15 - 30 vertical lines (hour:minute:second) or 10 - 20 lines (days, months)
    private TimeSpan? GetTickInterval()
    {
        TimeSpan span = GetVisibleDuration();
        // Windows of one second or less get no fixed tick interval.
        if (span.TotalSeconds <= 1) return null;

        // Example: a 40 second window gives 10 second ticks. A 3 hour window gives 1 hour ticks.
        if (span.TotalMinutes <= 1)
        {
            if (span.TotalSeconds < 10) return new TimeSpan(0, 0, 1);
            if (span.TotalSeconds < 30) return new TimeSpan(0, 0, 5);
            if (span.TotalSeconds < 45) return new TimeSpan(0, 0, 10);
            return new TimeSpan(0, 0, 30);
        }

        if (span.TotalHours < 1)
        {
            if (span.TotalMinutes < 6) return new TimeSpan(0, 1, 0);
            if (span.TotalMinutes < 15) return new TimeSpan(0, 5, 0);
            if (span.TotalMinutes < 30) return new TimeSpan(0, 10, 0);
            if (span.TotalMinutes < 45) return new TimeSpan(0, 20, 0);
            return new TimeSpan(0, 30, 0);
        }

        if (span.TotalDays <= 1)
        {
            if (span.TotalHours < 2) return new TimeSpan(0, 45, 0);
            if (span.TotalHours < 4) return new TimeSpan(1, 0, 0);
            if (span.TotalHours < 6) return new TimeSpan(2, 0, 0);
            if (span.TotalHours < 12) return new TimeSpan(6, 0, 0);
            if (span.TotalHours < 18) return new TimeSpan(9, 0, 0);
            return new TimeSpan(12, 0, 0);
        }

        if (span.TotalDays < 3) return new TimeSpan(1, 0, 0, 0);
        if (span.TotalDays < 5) return new TimeSpan(2, 0, 0, 0);
        if (span.TotalDays < 15) return new TimeSpan(5, 0, 0, 0);
        if (span.TotalDays < 60) return new TimeSpan(7, 0, 0, 0);
        return new TimeSpan(30, 0, 0, 0);
    }

    /// <summary>
    /// Exports the individale trends to files with fixed names & amount of entries. Uses scottplot data which may differ from real DB if you export 1 month or over 4k entries
    /// </summary>
    public void ExportToCsv_Click(object? sender, RoutedEventArgs e)
    {
        string path;
        try
        {
            if (RuntimeConfiguration.Program.IsRemoteViewer)
            {
                path = Paths.RemoteGraphicsPath;
            }
            else
            {
                path = Paths.ProjectPath;
            }

            // Resolves a relative project path; if the folder is missing, the dialog opens in
            // Documents instead.
            path = Path.GetFullPath(path);

            if (!Directory.Exists(path))
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }

            var sfd = new SaveFileDialog { Filter = Internationalization.StringTable.ImportExport_BrowseFilter + "|*.csv", InitialDirectory = path };
            var result = sfd.ShowDialog();

            // A cancelled dialog or no pens ends the export without writing a file.
            if (result is not true || Pens is null || Pens.Count == 0)
            {
                return;
            }

            // The spread makes a new list, so the export works on a snapshot of Pens.
            ExportToCsv(sfd.FileName, [.. Pens]);
        }
        catch (Exception ex)
        {
            // Failures are logged as warnings and not rethrown, so a failed export never escapes
            // the click handler.
            RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.WARNING, Kernel.Messages.RuntimeSource.KERNEL, ex);
        }
    }

    /// <summary>
    /// Export the individale trends to file with fixed names & amount of entries. Uses scottplot data which may differ from real DB if you export 1 month or over 4k entries
    /// </summary>
    /// <returns>true of the value is exported to a file</returns>
    public bool ExportToCsv(string path, List<Pena>? tags)
    {
        if (string.IsNullOrEmpty(path) || tags == null)
        {
            return false;
        }

        List<List<object>> allData = GetEntireData(tags);
        return FileHelper.TrendExportToCsv(path, allData);
    }

    /// <summary>
    /// First column is timestamps then each pen data one by one without header. (tags are on top)
    /// </summary>
    public List<List<object>> GetEntireData(List<Pena> pens)
    {
        if (pens is null) { return new List<List<object>>(); }

        List<Dictionary<DateTime, string>> dicData = new List<Dictionary<DateTime, string>>();
        foreach (Pena pen in pens)
        {
            var dic = GetVisiblePoints(pen);
            dicData.Add(dic);
        }

        // Check if dictionaries have approx same keys, if not, update the missing one
        ApproxUpdateDictionaryRecords(dicData);

        // Gather the tags of the pens
        List<string> tags = new List<string>();
        foreach (Pena pen in pens)
        {
            tags.Add(pen.Tag);
        }

        return BuildExportRows(dicData, tags);
    }

    private Dictionary<DateTime, string> GetVisiblePoints(Pena? pen)
    {
        var dic = new Dictionary<DateTime, string>();
        if (pen is null || pen.ScottPlotSource is null) { return dic; }

        double minXVal = Trend.Plot.Axes.Bottom.Min;
        double maxXVal = Trend.Plot.Axes.Bottom.Max;
        // A non-finite axis range yields no points, so it never reaches FromOADate.
        if (!double.IsFinite(minXVal) || !double.IsFinite(maxXVal)) { return dic; }

        DateTime minDate = DateTime.FromOADate(minXVal);
        DateTime maxDate = DateTime.FromOADate(maxXVal);

        for (int i = 0; i < pen.ScottPlotSource.xValues.Length; i++)
        {
            double xVal = pen.ScottPlotSource.xValues[i];
            // A zero x value ends the scan. The buffer is read as filled from the start, so
            // nothing from the first zero onward is exported.
            if (xVal == 0) { break; }

            double value = pen.ScottPlotSource.yValues[i];
            DateTime dateValue = DateTime.FromOADate(xVal);

            // The x values are taken as ascending: points left of the view are skipped, and the
            // first point right of it stops the loop.
            if (minDate > dateValue) { continue; }
            if (maxDate < dateValue) { break; }

            // Fractional values use the decimal setting clamped to 0..15, and whole values use
            // plain ToString. Example: with 3 decimals, 2.5 gives "2.500" and 4.0 gives "4".
            if (value % 1.0 != 0)
            {
                int decimals = Math.Min(15, Math.Max(0, NumberOfDecimals));
                // If two points share a timestamp, only the first one is kept.
                _ = dic.TryAdd(dateValue, value.ToString($"F{decimals}", System.Globalization.CultureInfo.CurrentCulture));
            }
            else
            {
                _ = dic.TryAdd(dateValue, value.ToString());
            }
        }

        return dic;
    }

    /// <summary>
    /// Foreach dictionary looks for an approximate result and writes it in the dictionary
    /// It helps with export trends to csv since all of them will have the same amount of records
    /// </summary>
    private static void ApproxUpdateDictionaryRecords(List<Dictionary<DateTime, string>> dicData)
    {
        // Every timestamp of one pen that another pen lacks is added to that other pen with its
        // latest earlier value. Example: pen A has 10:00:00 and 10:00:05, pen B has 10:00:02. B
        // gets 10:00:05 with its 10:00:02 value, and 10:00:00 with an empty string because it has
        // nothing earlier. A gets 10:00:02 with its 10:00:00 value. Cost grows with pens squared
        // times points squared, since each lookup is a linear scan.
        for (int x = 0; x < dicData.Count; x++)
        {
            var dicX = dicData[x];

            for (int y = 0; y < dicData.Count; y++)
            {
                if (x == y) { continue; }

                var dicY = dicData[y];
                foreach (KeyValuePair<DateTime, string> keyX in dicX)
                {
                    if (!ContainsMatchingTime(keyX.Key, dicY))
                    {
                        var val = GetPreviousValue(keyX.Key, dicY);
                        if (val != null)
                        {
                            dicY[keyX.Key] = val;
                        }
                    }
                }
            }
        }
    }

    private static List<List<object>> BuildExportRows(List<Dictionary<DateTime, string>> rawDicData, List<string> tags)
    {
        var allData = new List<List<object>>();
        if (rawDicData is null) { return allData; }

        List<object>? firstList = null;
        int num = 0;
        foreach (var dic in rawDicData)
        {
            if (dic == null) { continue; }
            var sortedData = from entry in dic orderby entry.Key ascending select entry;
            var singleTagData = new List<object>();

            foreach (KeyValuePair<DateTime, string> kv in sortedData)
            {
                // Only the first non-null dictionary supplies the timestamp column; this relies on
                // the fill having given every pen the same keys.
                if (num == 0)
                {
                    if (firstList == null)
                    {
                        firstList = new List<object> { "Timestamp" };
                    }
                    firstList.Add(kv.Key);
                }

                if (singleTagData.Count == 0)
                {
                    // The tag index counts only non-null dictionaries. An empty dictionary gives a
                    // column with no tag, and an empty first one gives no timestamp column.
                    singleTagData.Add(tags[num]);
                }
                singleTagData.Add(kv.Value);
            }

            // The timestamp column is inserted once, just before the first pen's column. Each
            // inner list is a column, not a row.
            if (firstList != null)
            {
                allData.Add(firstList);
                firstList = null;
            }
            allData.Add(singleTagData);
            num++;
        }
        return allData;
    }

    private static bool ContainsMatchingTime(DateTime keyX, Dictionary<DateTime, string> dicY)
    {
        foreach (KeyValuePair<DateTime, string> keyY in dicY)
        {
            if (AreSameToMillisecond(keyX, keyY.Key))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Times equal to the millisecond count as present, even if their ticks differ, so no fill is
    /// added for them.
    /// </summary>
    private static bool AreSameToMillisecond(DateTime dateTimeX, DateTime dateTimeY)
    {
        if (dateTimeX.Year != dateTimeY.Year) { return false; }
        if (dateTimeX.Month != dateTimeY.Month) { return false; }
        if (dateTimeX.Day != dateTimeY.Day) { return false; }
        if (dateTimeX.Hour != dateTimeY.Hour) { return false; }
        if (dateTimeX.Minute != dateTimeY.Minute) { return false; }
        if (dateTimeX.Second != dateTimeY.Second) { return false; }
        if (dateTimeX.Millisecond != dateTimeY.Millisecond) { return false; }

        return true;
    }

    private static string GetPreviousValue(DateTime key, Dictionary<DateTime, string> dictWithValues)
    {
        if (dictWithValues is null) { return ""; }

        DateTime closestKey = DateTime.MinValue;
        string closestVal = "";

        foreach (KeyValuePair<DateTime, string> itemX in dictWithValues)
        {
            if (itemX.Key < key && itemX.Key > closestKey)
            {
                closestKey = itemX.Key;
                closestVal = itemX.Value;
            }
        }

        return closestVal;
    }

#if false // repeat of TrendScottPlotObject.12.2.xaml.cs, TrendScottPlotObject.xaml.cs
    public bool IsEnabledCursorButton => cursorLine != null;

    public int CursorColorIndex
    {
        get
        {
            // If the colour at the stored index no longer matches SelectedColor, the index is
            // searched again; -1 is checked as index 0. FindIndex can still return -1.
            if (!CursorColors[cursorColorIndex == -1 ? 0 : cursorColorIndex].GetValue(this)!.ToString()!.Equals(SelectedColor.ToString()))
            {
                cursorColorIndex = CursorColors.ToList().FindIndex(PropertyMatchesColor);
            }
            return cursorColorIndex;
        }
        set
        {
            if (cursorColorIndex == value) { return; }

            ScottPlot.Color newColor = (ScottPlot.Color)CursorColors[value].GetValue(this)!;
            // The cursor line is only recoloured and redrawn when the colour really changes, but
            // the index is stored and notified either way.
            if (!SelectedColor.ToString().Equals(newColor.ToString()))
            {
                SelectedColor = newColor;

                if (cursorLine != null)
                {
                    cursorLine.Color = SelectedColor;
                    Trend.Refresh();
                }
            }

            cursorColorIndex = value;
            RaisePropertyChanged(nameof(CursorColorIndex));
        }
    }

    public ScottPlot.Color CursorColor => SelectedColor;

    public List<PropertyInfo> CursorColors
    {
        get
        {
            // The list is built once and cached. It skips the C0..C9 entries and any colour whose
            // value is already listed, so each colour appears once. The alias map keeps the last
            // name seen for an ARGB code.
            if (colorAliases == null)
            {
                colorAliases = [];
                colorProperties = [];
                List<string> ignoreList = ["C0", "C1", "C2", "C3", "C4", "C5", "C6", "C7", "C8", "C9"];
                foreach (PropertyInfo pri in typeof(ScottPlot.Colors).GetProperties().ToList())
                {
                    var color = pri.GetValue(this);
                    if (color is null) { continue; }
                    var dupe = colorProperties.FirstOrDefault(x => color.Equals(x.GetValue(this)));
                    if (dupe is null && pri.Name != "" && !ignoreList.Contains(pri.Name))
                    {
                        ScottPlot.Color col;
                        var c = pri.GetValue(this);
                        if (c is ScottPlot.Color)
                        {
                            col = (ScottPlot.Color)c;
                            string argbCode = col.ARGB.ToString("X");
                            if (colorAliases.ContainsKey(argbCode))
                            {
                                colorAliases[argbCode] = pri.Name;
                            }
                            else
                            {
                                colorAliases.Add(argbCode, pri.Name);
                            }
                        }
                        colorProperties.Add(pri);
                    }
                }

                if (propertyComparer == null)
                {
                    propertyComparer = new CursorColorComparer();
                }
                colorProperties.Sort(propertyComparer);
            }

            return colorProperties;
        }
    }

    public bool ShowTimestampArea
    {
        get => isFitToNow;
        set
        {
            if(isFitToNow == value) { return; }
            isFitToNow = value;
            RaisePropertyChanged(nameof(ShowTimestampArea));
        }
    }

    public DateTime StartDate
    {
        get => startDate;
        set
        {
            if (startDate == value) { return; }

            // While paused, the new date is only held in pendingStartDate; nothing is applied or
            // notified.
            if (isPaused)
            {
                pendingStartDate = value;
                return;
            }

            startDate = value;
            RaisePropertyChanged(nameof(StartDate));
            // EndDate is notified too, since it changes with the start date.
            RaisePropertyChanged(nameof(EndDate));
            UpdateStartDate(startDate);

            // After a spinner button changes the date, focus goes back to the start-date box.
            // BeginInvoke queues this so it runs after the button's own input handling.
            if (Keyboard.FocusedElement is RepeatButton)
            {
                Dispatcher? dispatcher = Dispatcher;
                if (dispatcher != null)
                {
                    dispatcher.BeginInvoke(new Action(FocusStartDateTextBox));
                }
            }
        }
    }
#endif
}
