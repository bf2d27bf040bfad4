using Editors;
using Kernel;
using ScottPlot;
using ScottPlot.Plottables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects.Trend
{
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged, IDisposable
    {
        #region SPCs Pen

        /// <summary>
        /// Returns, in order: min, max, average, population standard deviation, upper band, lower
        /// band, sample count. With no plot source all are null except count, which is 0.
        /// </summary>
        public double?[] GetSPCValues(Pena pena, bool onlyDisplayedData)
        {
            double? max = null;
            double? min = null;
            double count = 0;
            double sum = 0;
            double sum2 = 0;
            double? y1 = null;
            double? y2 = null;
            double? Average = null, StandardDeviation = null;
            if (pena.ScottPlotSource != null)
            {
                // These sentinels let the first sample set both extremes. They are reset to null
                // when no sample is counted.
                min = double.MaxValue;
                max = double.MinValue;
                var lowerY = this.Trend.Plot.Axes.Bottom.Min;
                var upperY = this.Trend.Plot.Axes.Bottom.Max;
                // With a non-finite axis range nothing is counted, even when onlyDisplayedData is
                // false, and min and max come back null.
                if (double.IsFinite(lowerY) && double.IsFinite(upperY))
                {
                    DateTime inicio;
                    DateTime fim;
                    try
                    {
                        inicio = DateTime.FromOADate(lowerY);
                    }
                    catch
                    {
                        // If an axis limit cannot be turned into a date, the current time is used
                        // as the window edge instead.
                        inicio = DateTime.Now;
                    }
                    try
                    {
                        fim = DateTime.FromOADate(upperY);
                    }
                    catch
                    {
                        fim = DateTime.Now;
                    }

                    for (int i = 0; i < pena.ScottPlotSource.xValues.Length; i++)
                    {
                        var xValue = pena.ScottPlotSource.xValues[i];
                        // An x of zero marks the end of the filled part of the buffer, so unused
                        // slots after it are never read.
                        if (xValue == 0)
                        {
                            break;
                        }
                        var currentValue = pena.ScottPlotSource.yValues[i];
                        DateTime xTime;
                        try
                        {
                            xTime = DateTime.FromOADate(xValue);
                        }
                        catch
                        {
                            // FromOADate throws for values outside the OLE date range, so such
                            // samples are dropped.
                            continue;
                        }
                        if (onlyDisplayedData)
                        {
                            // Samples are taken in ascending time order. Points before the window
                            // are skipped and the first point after it ends the loop.
                            if (inicio > xTime)
                            {
                                continue;
                            }
                            if (fim < xTime)
                            {
                                break;
                            }
                        }
                        if (currentValue > max)
                        {
                            max = currentValue;
                        }
                        if (currentValue < min)
                        {
                            min = currentValue;
                        }
                        sum2 += currentValue * currentValue;
                        sum += currentValue;
                        count++;
                    }
                }

                // Calcula a média
                if (count > 0)
                {
                    Average = sum / count;
                    // Population variance as E[x²] − mean². Example: samples 2 and 4 give 20/2 −
                    // 3² = 1, so the deviation is 1.
                    double Variance = Math.Max(0, (sum2 / count) - (Average.Value * Average.Value));
                    // Rounding can make the variance slightly negative for near-constant data, so
                    // it is clamped at zero before Sqrt.
                    StandardDeviation = Math.Sqrt(Variance);
                    // Spc_StandardDeviationSigma scales the bands. Example: average 10, deviation
                    // 2, sigma 3 gives bands at 16 and 4.
                    double y = pena.Spc_StandardDeviationSigma;
                    y1 = Average + y * StandardDeviation;
                    y2 = Average - y * StandardDeviation;
                }
                else
                {
                    min = null;
                    max = null;
                }
            }
            return new double?[] { min, max, Average, StandardDeviation, y1, y2, count };
        }

        public void InitializeSpcPens(Pena pena)
        {
            if (pena.HasSpc)
            {
                if (pena.SPC_Min)
                {
                    AddSpcPen(pena, "Min", SpcThickness, SpcLineIndex);
                }
                if (pena.SPC_Max)
                {
                    AddSpcPen(pena, "Max", SpcThickness, SpcLineIndex);
                }
                if (pena.SPC_Average)
                {
                    AddSpcPen(pena, "Average", SpcThickness, SpcLineIndex);
                }
                if (pena.SPC_StandardDeviation)
                {
                    // The deviation option adds two lines, one for the upper band and one for the
                    // lower band.
                    AddSpcPen(pena, "StandardDeviationPositive", SpcThickness, SpcLineIndex);
                    AddSpcPen(pena, "StandardDeviationNegative", SpcThickness, SpcLineIndex);
                }
            }
        }

#if false // repeat of TrendScottPlotObject.10.xaml.cs
        private void AddSpcPen(Pena pen, string tag, double lineThickness, int spcLineIndex)
        {
            Pena spcPen = pen.CreateSpcPen(tag, lineThickness, spcLineIndex);
            // The helper is registered under its source pen before plotting, so RemovePenSpcs can
            // find it later.
            UpdateDicPenasSpc(pen, spcPen);
            // Adding and scrolling run under the lock on Trend. If either throws, the lock is not
            // released.
            System.Threading.Monitor.Enter(Trend);
            AddPen(spcPen, null);
            ScrollTrend();
            System.Threading.Monitor.Exit(Trend);
            if (IsScaleEnabled)
            {
                if (spcPen.ScottPlotSource != null)
                {
                    if (spcPen.ScottPlotSource.SignalXY != null && pen.ScottPlotSource != null)
                    {
                        // The helper is placed on the source pen's Y axis so both scale together.
                        // The left axis is used when the pen has none.
                        spcPen.ScottPlotSource.SignalXY.Axes.YAxis = pen.ScottPlotSource.YAxis == null ? Trend.Plot.Axes.Left : pen.ScottPlotSource.YAxis;
                    }
                }
            }
        }

        public void RemovePenSpcs(Pena pen)
        {
            foreach (Pena spc in GetSpcsFromPen(pen))
                RemovePen(spc);
            // The dictionary entry is removed only after every helper line has been taken off the
            // plot.
            RemovePenFromDicPenasSpc(pen);
        }

        public void RemovePenFromDicPenasSpc(Pena pen)
        {
            if (DicPenasSpc.ContainsKey(pen))
                DicPenasSpc.Remove(pen);
        }

        public void UpdateDicPenasSpc(Pena pen, Pena spcPen)
        {
            if (DicPenasSpc.ContainsKey(pen))
            {
                List<Pena> spcs = DicPenasSpc[pen];
                spcs.Add(spcPen);
                DicPenasSpc[pen] = spcs;
            }
            else
            {
                List<Pena> spcs = new List<Pena>();
                spcs.Add(spcPen);
                DicPenasSpc.Add(pen, spcs);
            }
        }
#endif

        #endregion
    }
}
