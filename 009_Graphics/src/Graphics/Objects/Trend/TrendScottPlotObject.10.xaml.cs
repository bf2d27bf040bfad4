/*
 * Manages the SPC pens derived from trend pens and the Y-axis layout of the trend chart. Each SPC
 * pen is created from a source pen, recorded in DicPenasSpc under that source pen, and added to
 * the chart under a lock on Trend; removing a source pen's SPC pens walks the same list. Scale
 * switching iterates the pens list. Single-scale mode hands each pen to ApplyPenAxis. Multi-scale
 * mode gives the first pen the plot's built-in left axis, gives each later pen a new left axis,
 * and moves each SPC pen onto its source pen's axis. The scale button always shows the icon and
 * tooltip of the mode it would switch to.
 */
using ConfigSuite.Internationalization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Graphics.Objects.Trend
{
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged
    {
        private void AddSpcPen(Pena pen, string name, double range, int colorIndex) {
            Pena spcPen = null;

            // The SPC pen is recorded in the map before it is added to the chart.
            spcPen = pen.CreateSpcPen(name, range, colorIndex);
            UpdateDicPenasSpc(pen, spcPen);

            // Holds the Trend lock while the pen is added and the traces are refreshed, so other
            // code that locks on Trend cannot interleave with these steps.
            Monitor.Enter(this.Trend);
            AddPen(spcPen, null);
            UpdateTraces();
            Monitor.Exit(this.Trend);

            // In multi-scale mode the new signal shares its source pen's Y axis, or uses the
            // plot's left axis when the source pen has none.
            if (isMultiScale && spcPen.ScottPlotSource != null && spcPen.ScottPlotSource.SignalXY != null && pen.ScottPlotSource != null)
            {
                spcPen.ScottPlotSource.SignalXY.Axes.YAxis = pen.ScottPlotSource.YAxis == null ? Trend.Plot.Axes.Left : pen.ScottPlotSource.YAxis;
            }
        }

        public void RemovePenSpcs(Pena pen)
        {
            // A pen with no map entry yields an empty list, so nothing is removed and the map is
            // left unchanged.
            foreach (Pena spcPen in GetSpcsFromPen(pen))
            {
                RemovePen(spcPen);
            }
            RemovePenFromDicPenasSpc(pen);
        }

        public void RemovePenFromDicPenasSpc(Pena pen)
        {
            if (DicPenasSpc.ContainsKey(pen))
            {
                DicPenasSpc.Remove(pen);
            }
        }

        /// <summary>
        /// Creates the list the first time a source pen is seen. Duplicates are not checked, so
        /// adding the same SPC pen twice stores it twice.
        /// </summary>
        public void UpdateDicPenasSpc(Pena pen, Pena spcPen)
        {
            List<Pena> pens;
            if (!DicPenasSpc.ContainsKey(pen))
            {
                pens = new List<Pena>();
                DicPenasSpc.Add(pen, pens);
            }
            else
            {
                pens = DicPenasSpc[pen];
            }
            pens.Add(spcPen);
            DicPenasSpc[pen] = pens;
        }

        /// <summary>
        /// Removes spcPen from the source pen's list. If the source pen had no entry, an empty one
        /// is created first.
        /// </summary>
        private void RelinkSpcPen(Pena pen, Pena spcPen)
        {
            if (!DicPenasSpc.ContainsKey(pen))
            {
                DicPenasSpc.Add(pen, new List<Pena>());
            }

            List<Pena> pens = DicPenasSpc[pen];
            pens.Remove(spcPen);
            DicPenasSpc[pen] = pens;
        }

        /// <summary>
        /// Returns the stored list itself rather than a copy, so changes made by a caller also
        /// change the map. Unknown pens get a fresh empty list.
        /// </summary>
        public List<Pena> GetSpcsFromPen(Pena pen)
        {
            if (DicPenasSpc.ContainsKey(pen))
            {
                return DicPenasSpc[pen];
            }
            return new List<Pena>();
        }

        /// <summary>
        /// Compares Tag case-sensitively and ordinally, skips pens whose Tag is null or empty, and
        /// returns the first match or null.
        /// </summary>
        public Pena GetSpcPen(Pena pen, string name)
        {
            foreach (Pena spcPen in GetSpcsFromPen(pen))
            {
                if (!string.IsNullOrEmpty(spcPen.Tag))
                {
                    if (spcPen.Tag.Equals(name))
                    {
                        return spcPen;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Indicates if we need to plot spc signals on one or more scales
        /// </summary>
        public bool IsMultipleScales
        {
            get { return isMultiScale; }
            // Only assigns the flag. Existing axes are rearranged only by ShowSingleScale or
            // ShowMultipleScales, and AddSpcPen reads the flag for pens added later.
            set
            {
                isMultiScale = value;
            }
        }

        /// <summary>
        /// Show all the signals on a single scale
        /// </summary>
        public void ShowSingleScale()
        {
            if (pens != null)
            {
                for (int i = 0; i < pens.Count; i++)
                {
                    Pena pen = pens[i];
                    ApplyPenAxis(pen, i == 0);
                }
            }
            UpdateBtnScale(false);
        }

        /// <summary>
        /// Show all the signals, each one on a separated scale
        /// </summary>
        public void ShowMultipleScales()
        {
            if (pens != null)
            {
                for (int i = 0; i < pens.Count; i++)
                {
                    Pena pen = pens[i];
                    // A pen without a signal is skipped by the callee but still uses up its index.
                    // If pen 0 has no signal, no pen is placed on the built-in left axis.
                    IsMultipleScale(pen.ScottPlotSource?.SignalXY, pen, i == 0);
                }
            }
            UpdateBtnScale(true);
        }

        public void UpdateBtnScale(bool showMultipleScales)
        {
            // In multi-scale mode the button offers single scale, and in single-scale mode it
            // offers multiple scales.
            if (showMultipleScales)
            {
                imgScales.Source = new BitmapImage(new Uri("/Graphics;component/Icons/SingleScale.png", UriKind.RelativeOrAbsolute));
                btnScale.ToolTip = StringTable.Trend_Menu_SingleScale;
            }
            else
            {
                imgScales.Source = new BitmapImage(new Uri("/Graphics;component/Icons/MultiScales.png", UriKind.RelativeOrAbsolute));
                btnScale.ToolTip = StringTable.Trend_Menu_MultipleScales;
            }
        }

        /// <summary>
        /// Adds the Y axis for the given pen
        /// </summary>
        /// <param name="pen">The pen to manage</param>
        private void IsMultipleScale(ScottPlot.Plottables.SignalXY signal, Pena pen, bool first)
        {
            if (signal == null)
            {
                return;
            }
            if (pen == null)
            {
                return;
            }

            ScottPlot.AxisPanels.LeftAxis leftAxis = null;
            // Copies the WPF colour channels into a ScottPlot colour.
            var axsisColor = new ScottPlot.Color(pen.PenColor.Color.R, pen.PenColor.Color.G, pen.PenColor.Color.B, pen.PenColor.Color.A);

            // The first pen restyles the built-in left axis. Every later pen gets a newly added
            // axis on every call.
            if (first)
            {
                StyleLeftAxis(string.IsNullOrEmpty(pen.Description) ? pen.Tag : pen.Description, axsisColor);
            }
            else
            {
                leftAxis = Trend.Plot.Axes.AddLeftAxis();
                leftAxis.LabelText = string.IsNullOrEmpty(pen.Description) ? pen.Tag : pen.Description;
                leftAxis.Color(axsisColor);

                // The source must exist so the new axis can be stored, and AddSpcPen reuses that
                // stored axis for SPC pens added later.
                if (pen.ScottPlotSource == null)
                {
                    pen.InitScottPlotSource();
                }

                pen.ScottPlotSource.YAxis = leftAxis;
            }

            signal.Axes.XAxis = Trend.Plot.Axes.Bottom;
            signal.Axes.YAxis = first ? Trend.Plot.Axes.Left : leftAxis;

            // SPC pens follow their source pen's axis, so the two always share one scale.
            if (pen.HasSpc)
            {
                foreach (Pena spcPen in GetSpcsFromPen(pen))
                {
                    if (spcPen.ScottPlotSource != null)
                    {
                        if (spcPen.ScottPlotSource.SignalXY != null)
                        {
                            spcPen.ScottPlotSource.SignalXY.Axes.YAxis = signal.Axes.YAxis;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies one colour to the label, the tick labels, the major and minor ticks, and the
        /// frame line of the built-in left axis.
        /// </summary>
        private void StyleLeftAxis(string text, ScottPlot.Color foreColor)
        {
            Trend.Plot.Axes.Left.Label.Text = text;
            Trend.Plot.Axes.Left.TickLabelStyle.ForeColor = foreColor;
            Trend.Plot.Axes.Left.MajorTickStyle.Color = foreColor;
            Trend.Plot.Axes.Left.MinorTickStyle.Color = foreColor;
            Trend.Plot.Axes.Left.FrameLineStyle.Color = foreColor;
            Trend.Plot.Axes.Left.Label.ForeColor = foreColor;
        }
    }
}
