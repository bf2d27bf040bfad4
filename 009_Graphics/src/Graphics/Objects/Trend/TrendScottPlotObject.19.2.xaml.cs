/*
 * Turns a pen's SPC statistics into chart lines and stored tag values, and signals a prepared pens
 * tag after a delay. ManageSpcTags reads a positional array from GetSPCValues, draws one named
 * line per enabled statistic through DrawSpcLine, and copies the values it has onto the Pena.
 * MonitorTagHistorySync waits Interval, writes 1 to the tag named by PreparedPensTag, then clears
 * that name.
 */
using ConfigSuite;
using DynamicExpresso;
using Kernel;
using Kernel.Tag;
using ScottPlot;
using SYROZA.SymbolFactory;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Threading;
using WPFHelpers;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// Interaction logic for TrendScottPlotObject.xaml
    /// </summary>
    public partial class TrendScottPlotObject : System.Windows.Controls.UserControl, INotifyPropertyChanged, IDisposable
    {
        public void ManageSpcTags(Pena tag)
        {
            //check the SPC tags
            if (!tag.HasSpc)
                return;

            // Array positions are 0 min, 1 max, 2 average, 3 deviation, 4 positive band, 5
            // negative band and 6 count.
            var results = GetSPCValues(tag, true);
            double? max = null;
            double? min = null;
            double? average = null;
            double? deviation = null;
            double? standardNeg = null;
            double? standardPos = null;
            double? count = null;

            // A slot is read only if the array is long enough, so a 3-element result fills min,
            // max and average and leaves the rest null.
            if (results.Length > 0)
                min = results[0];
            if (results.Length > 1)
                max = results[1];
            if (results.Length > 2)
                average = results[2];
            if (results.Length > 3)
                deviation = results[3];
            if (results.Length > 4)
                standardPos = results[4];
            if (results.Length > 5)
                standardNeg = results[5];
            if (results.Length > 6)
                count = results[6];

            if (tag.SPC_Min)
            {
                // The line is drawn even when the value is null, but the stored tag value changes
                // only when a value exists, so an earlier one is kept.
                DrawSpcLine($"{tag.Tag}_Min", tag, min);
                if (min.HasValue)
                {
                    tag.SpcMinValue = min.Value;
                }
            }

            if (tag.SPC_Max)
            {
                DrawSpcLine($"{tag.Tag}_Max", tag, max);
                if (max.HasValue)
                {
                    tag.SpcMaxValue = max.Value;
                }
            }

            if (tag.SPC_Average)
            {
                DrawSpcLine($"{tag.Tag}_Average", tag, average);
                if (average.HasValue)
                {
                    tag.SpcAvgValue = average.Value;
                }
            }

            // The deviation itself gets no line; only the positive and negative band values are
            // drawn.
            if (tag.SPC_StandardDeviation)
            {
                DrawSpcLine($"{tag.Tag}_StandardDeviationPositive", tag, standardPos);
                DrawSpcLine($"{tag.Tag}_StandardDeviationNegative", tag, standardNeg);

                if (deviation.HasValue)
                {
                    tag.SpcDevValue = deviation.Value;
                }
                if (standardPos.HasValue)
                {
                    tag.SpcDevPosValue = standardPos.Value;
                }
                if (standardNeg.HasValue)
                {
                    tag.SpcDevNegValue = standardNeg.Value;
                }
            }

            // Count is stored even when no SPC line flag is set.
            if (count.HasValue)
                tag.SpcCount = count.Value;
        }

        private async Task MonitorTagHistorySync()
        {
            // Pending UI messages are processed before the wait starts.
            WPFHelper.DoEvents();
            await Task.Delay(Interval);
            // Exceptions are swallowed, so if the lookup or write throws, the name is not cleared.
            try
            {
                if (!string.IsNullOrEmpty(PreparedPensTag))
                {
                    var tag = ViewerTagManager.GetTagProperty(PreparedPensTag, 0, false);
                    if (tag != null)
                        tag.Value = 1;
                    // Clearing the name makes later calls skip the write until a new name is set.
                    PreparedPensTag = "";
                }
            }
            catch
            {
            }
        }
    }
}
