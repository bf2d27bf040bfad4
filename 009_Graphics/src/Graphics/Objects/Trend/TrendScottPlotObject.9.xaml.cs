using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using System.Windows;
using System.ComponentModel;
using System.Windows.Markup;
using ScottPlot;
using System.Windows.Threading;
using WPFHelpers;

namespace Graphics.Objects.Trend
{
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged
    {
        private void ScheduleSpcRefresh(Pena sender)
        {
            if (DicPenasSpc == null) return;
            if (DicPenasSpc.ContainsKey(sender) == false) return;

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var SPC_MIN = GetSpcPen(sender, "Min");
                if (SPC_MIN != null)
                {
                    var xholder = SPC_MIN.ScottPlotSource.xValues;
                    var yholder = SPC_MIN.ScottPlotSource.yValues;
                }
            }));
        }


#if false // repeat of TrendScottPlotObject.6.2.xaml.cs, TrendScottPlotObject.7.2.xaml.cs
        private void DrawSpcLine(string LinePenName, Pena sender, double? value)
        {
            if (value == null) return;



            Pena SPC_Line = GetSpcPen(sender, LinePenName);
            if (SPC_Line == null) return;
            if (SPC_Line.ScottPlotSource == null) return;
            var stmp = SPC_Line.ScottPlotSource.SignalXY;
            if (stmp == null) return;

            double xmin = Trend.Plot.Axes.Bottom.Min;
            double xmax = Trend.Plot.Axes.Bottom.Max;
            double[] xholder = { xmin, xmax };
            double[] yholder = { value.Value, value.Value };


            if (stmp.Color.R != SPC_Line.PenColor.Color.R || stmp.Color.G != SPC_Line.PenColor.Color.G || stmp.Color.B != SPC_Line.PenColor.Color.B || stmp.Color.A != SPC_Line.PenColor.Color.A)
                stmp.Color = new ScottPlot.Color(SPC_Line.PenColor.Color.R, SPC_Line.PenColor.Color.G, SPC_Line.PenColor.Color.B, SPC_Line.PenColor.Color.A);

            // Reset first so the pen holds only the two endpoints of the horizontal line.
            SPC_Line.ResetScottPlotSource();

            SPC_Line.AddRealPoints(xholder, yholder);
        }


        public double?[] GetSPCValues(Pena pena, bool onlyDisplayedData)
        {
            double? ymin = null;
            double? ymax = null;
            double? average = null;
            double? std = null;
            double? std_pos = null;
            double? std_neg = null;
            double count = 0;

            // Result order is min, max, average, std, upper band, lower band, count.
            if (pena.ScottPlotSource == null)
                return new double?[] { ymin, ymax, average, std, std_pos, std_neg, count };

            // Seeded with extremes so the first counted sample replaces both.
            ymin = double.MaxValue;
            ymax = double.MinValue;
            double sum = 0;
            double squaresum = 0;

            var xmintmp = Trend.Plot.Axes.Bottom.Min;
            var xmaxtmp = Trend.Plot.Axes.Bottom.Max;

            // Non-finite axis limits skip the scan, which leaves every statistic null.
            if (double.IsFinite(xmintmp) && double.IsFinite(xmaxtmp))
            {
                DateTime xmintmp2, xmaxtmp2;
                // FromOADate throws outside its valid range; the current time is used instead.
                try { xmintmp2 = DateTime.FromOADate(xmintmp); } catch { xmintmp2 = DateTime.Now; }
                try { xmaxtmp2 = DateTime.FromOADate(xmaxtmp); } catch { xmaxtmp2 = DateTime.Now; }

                double tmptrendy;
                DateTime tmptrendx;
                for (int a = 0; a < pena.ScottPlotSource.xValues.Length; a++)
                {
                    var xtmp = pena.ScottPlotSource.xValues[a];
                    // A zero x value marks the end of the filled samples, so the scan stops at the
                    // first one.
                    if (xtmp == 0) break;

                    tmptrendy = pena.ScottPlotSource.yValues[a];

                    try { tmptrendx = DateTime.FromOADate(xtmp); } catch { continue; }

                    if (onlyDisplayedData)
                    {
                        if (tmptrendx < xmintmp2) continue;
                        // Assumes x values ascend, so the first sample past the visible end ends
                        // the scan.
                        if (tmptrendx > xmaxtmp2) break;
                    }

                    // values for SPC calculations
                    if (tmptrendy > ymax) ymax = tmptrendy;
                    if (tmptrendy < ymin) ymin = tmptrendy;
                    squaresum += tmptrendy * tmptrendy;
                    sum += tmptrendy;
                    count += 1;
                }
            }

            if (count > 0)
            {
                average = sum / count;

                // Population deviation from mean of squares minus squared mean; clamping at 0
                // stops rounding from feeding a negative to Sqrt. Values 1,2,3: 14/3 - 4 = 0.667,
                // std ≈ 0.816.
                std = Math.Sqrt(Math.Max(0, squaresum / count - average.Value * average.Value));

                double sigma = pena.Spc_StandardDeviationSigma;
                // With sigma 2, mean 10 and std 1.5 the bands are 13 and 7.
                std_pos = average + sigma * std;
                std_neg = average - sigma * std;
            }
            else
            {
                // With no samples counted, drop the seed extremes so callers get nulls.
                ymin = null;
                ymax = null;
            }

            return new double?[] { ymin, ymax, average, std, std_pos, std_neg, count };
        }



        public void InitializeSpcPens(Pena pena)
        {
            if (!pena.HasSpc) return;

            // These names must match the names passed to GetSpcPen.
            if (pena.SPC_Min) AddSpcPen(pena, "Min", SpcThickness, SpcLineIndex);
            if (pena.SPC_Max) AddSpcPen(pena, "Max", SpcThickness, SpcLineIndex);
            if (pena.SPC_Average) AddSpcPen(pena, "Average", SpcThickness, SpcLineIndex);

            if (pena.SPC_StandardDeviation)
            {
                AddSpcPen(pena, "StandardDeviationPositive", SpcThickness, SpcLineIndex);
                AddSpcPen(pena, "StandardDeviationNegative", SpcThickness, SpcLineIndex);
            }
        }
#endif
    }
}
