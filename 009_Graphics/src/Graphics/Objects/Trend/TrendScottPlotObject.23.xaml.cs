/*
 * Holds nested helpers for the trend control. CursorLabelUpdater turns a pen's cursor value into
 * display text and, when enabled, rewrites the pen's legend entry with tag and cursor values. The
 * small matcher classes each hold a tag or pen and compare tags without regard to case, so they
 * can be passed as predicates. PenaContext reads a pen's SPC statistics by position from the
 * owner, draws one line per enabled statistic and caches the values on the pen.
 */
using Editors;
using Kernel.History;
using Microsoft.Win32;
using ScottPlot;
using ScottPlot.Plottables;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFHelpers;
using WPFHelpers.Converters;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// Interaction logic for TrendScottPlotObject.xaml
    /// </summary>
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged
    {
        private sealed partial class CursorLabelUpdater
        {
            internal void UpdateCursorLabels()
            {
                // A null cursor value clears the string instead of leaving stale text.
                double? cursorValue = Pen.CursorValue;
                if (cursorValue != null)
                {
                    if (Pen.IsFloat)
                    {
                        // The converter is created on the first float pen and kept on the owner,
                        // so later updaters reuse the same instance.
                        if (Owner.exponentialConverter == null)
                            Owner.exponentialConverter = new ExponentialToDoubleConverter();
                        // The pen's decimal count is passed as the converter parameter and the
                        // current thread culture is used; a null result becomes an empty string.
                        object value = Owner.exponentialConverter.Convert(Pen.CursorValue, typeof(double), Pen.NumberOfDecimals, System.Threading.Thread.CurrentThread.CurrentCulture);
                        Pen.CursorValueString = value == null ? "" : value.ToString();
                    }
                    else
                        Pen.CursorValueString = cursorValue.ToString();
                }
                else
                    Pen.CursorValueString = "";

                // CursorValueString is already set at this point, so pens hidden from the legend
                // still get their cursor text; the returns below only skip the legend update.
                if (!Pen.ShowInLegend)
                    return;

                if (!Owner.cursorValueInLegend && !Owner.tagValueInLegend)
                    return;

                // Without a SignalXY plottable there is no legend entry to write to.
                if (Pen.ScottPlotSource == null || Pen.ScottPlotSource.SignalXY == null)
                    return;

                string name = "";
                // The description is preferred as the legend name; the tag is used when the
                // description is null or empty.
                if (!string.IsNullOrEmpty(Pen.Description))
                    name = Pen.Description;
                else
                    name = Pen.Tag;
                string titleLegend = name;

                string legendCursor = Owner.cursorValueInLegend ? " C:" + Pen.CursorValueString : "";
                string legendValue = Owner.tagValueInLegend ? " V:" + Pen.TagValue : "";

                // The value part comes before the cursor part. For example, name "Temp", tag value
                // 21.5 and cursor "20.3" with both flags on give "Temp: V:21.5 C:20.3"; with only
                // the cursor flag on they give "Temp: C:20.3".
                Pen.ScottPlotSource.SignalXY.LegendText = titleLegend + ":" + legendValue + legendCursor;
            }
        }

        private sealed class TagHolder
        {
            public string TagToMatch;

            internal bool MatchesTag(Pena p)
            {
                // Both sides are upper-cased, so "tic101" matches "TIC101"; a null Tag or
                // TagToMatch throws.
                return p.Tag.ToUpper() == TagToMatch.ToUpper();
            }
        }

        private sealed class HistoryTagMatcher
        {
            public Pena PenToMatch;

            internal bool MatchesHistoryTag(HistoryItem h)
            {
                // Matches a history record to the pen by comparing the record's tag name with the
                // pen's current tag.
                return h.TagName.ToUpper() == PenToMatch.Tag.ToUpper();
            }
        }

        private sealed class TagLookup
        {
            public string TagToMatch;

            internal bool MatchesTag(Pena p)
            {
                return p.Tag.ToUpper() == TagToMatch.ToUpper();
            }

            internal bool MatchesOriginalTag(Pena p)
            {
                // Compares against OriginalTag rather than the current Tag.
                return p.OriginalTag.ToUpper() == TagToMatch.ToUpper();
            }
        }

        private sealed class HideLookup
        {
            public string TagToMatch;

            internal bool MatchesTag(Pena p)
            {
                return p.Tag.ToUpper() == TagToMatch.ToUpper();
            }

            internal bool MatchesOriginalTag(Pena p)
            {
                return p.OriginalTag.ToUpper() == TagToMatch.ToUpper();
            }
        }

        private sealed class PenaContext
        {
            public Pena Trace;
            public TrendScottPlotObject Owner;

            internal void ApplySpcValues()
            {
                Pena p = Trace;
                // Pens without SPC return before any values are requested.
                if (!p.HasSpc)
                    return;

                // Positions are 0 min, 1 max, 2 average, 3 deviation, 4 positive deviation, 5
                // negative deviation and 6 count; a shorter array leaves the missing entries null.
                double?[] vals = Owner.GetSPCValues(p, true);
                double? min, max, average;
                double? std_dev, std_dev_pos, std_dev_neg;
                double? count;

                if (vals.Length > 0)
                    min = vals[0];
                else
                    min = null;

                if (vals.Length > 1)
                    max = vals[1];
                else
                    max = null;

                if (vals.Length > 2)
                    average = vals[2];
                else
                    average = null;

                if (vals.Length > 3)
                    std_dev = vals[3];
                else
                    std_dev = null;

                if (vals.Length > 4)
                    std_dev_pos = vals[4];
                else
                    std_dev_pos = null;

                if (vals.Length > 5)
                    std_dev_neg = vals[5];
                else
                    std_dev_neg = null;

                if (vals.Length > 6)
                    count = vals[6];
                else
                    count = null;

                if (p.SPC_Min)
                {
                    // DrawSpcLine is called even with a null value, but the cached pen value is
                    // only overwritten when a value exists, so a previous value is kept.
                    Owner.DrawSpcLine(p.Tag + "_Min", p, min);
                    if (min != null)
                        p.SpcMinValue = min.Value;
                }

                if (p.SPC_Max)
                {
                    Owner.DrawSpcLine(p.Tag + "_Max", p, max);
                    if (max != null)
                        p.SpcMaxValue = max.Value;
                }

                if (p.SPC_Average)
                {
                    Owner.DrawSpcLine(p.Tag + "_Average", p, average);
                    if (average != null)
                        p.SpcAvgValue = average.Value;
                }

                // Only the positive and negative deviation lines are drawn; the plain deviation is
                // stored but not drawn.
                if (p.SPC_StandardDeviation)
                {
                    Owner.DrawSpcLine(p.Tag + "_StandardDeviationPositive", p, std_dev_pos);
                    Owner.DrawSpcLine(p.Tag + "_StandardDeviationNegative", p, std_dev_neg);

                    if (std_dev != null)
                        p.SpcDevValue = std_dev.Value;
                    if (std_dev_pos != null)
                        p.SpcDevPosValue = std_dev_pos.Value;
                    if (std_dev_neg != null)
                        p.SpcDevNegValue = std_dev_neg.Value;
                }

                // Count is stored whatever SPC flags are set.
                if (count != null)
                    p.SpcCount = count.Value;
            }
        }
    }
}
