using ScottPlot;
using ScottPlot.AxisPanels;
using ScottPlot.Plottables;
using ScottPlot.WPF;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection.PortableExecutable;
using System.Runtime.Versioning;
using System.Windows;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// Interaction logic for TrendScottPlotObject.xaml
    /// </summary>
    public partial class TrendScottPlotObject : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {

        void LinkSpc(Pena axisPen, Pena spcPen)
        {
            if (!DicPenasSpc.ContainsKey(axisPen))
            {
                List<Pena> pens = new List<Pena>();
                DicPenasSpc.Add(axisPen, pens);
                pens = DicPenasSpc[axisPen];
                pens.Remove(spcPen);
                DicPenasSpc[axisPen] = pens;
            }
            else
            {
                List<Pena> pens = DicPenasSpc[axisPen];
                pens.Remove(spcPen);
                DicPenasSpc[axisPen] = pens;
            }
        }

#if false // repeat of TrendScottPlotObject.10.xaml.cs
        /// <summary>
        /// A pen without linked companions gets a new empty list, so callers can iterate without a
        /// null check.
        /// </summary>
        public List<Pena> GetSpcsFromPen(Pena pen)
        {
            if (DicPenasSpc.ContainsKey(pen))
                return DicPenasSpc[pen];
            return new List<Pena>();
        }

        public Pena GetSpcPen(Pena pen, string name)
        {
            // Companions with an empty Tag are skipped. The match is exact and case-sensitive, and
            // null is returned when nothing matches.
            foreach(Pena p in GetSpcsFromPen(pen))
            {
                if (string.IsNullOrEmpty(p.Tag)) continue;
                if (!p.Tag.Equals(name)) continue;
                return p;
            }
            return null;
        }

        public bool IsMultipleScales
        {
            get { return IsScaleEnabled; }
            set { IsScaleEnabled = value; }
        }

        public void ShowSingleScale()
        {
            if (pens != null)
            {
                for (int i = 0; i < pens.Count; i++)
                {
                    Pena axisPen = pens[i];
                    // Passing i == 0 marks the pen whose styling was placed on the built-in left
                    // axis.
                    ResetPenAxis(axisPen, i == 0);
                }
            }
            UpdateBtnScale(false);
        }

        public void ShowMultipleScales()
        {
            if (pens != null)
            {
                for (int i = 0; i < pens.Count; i++)
                {
                    Pena pena = pens[i];
                    // The pen order must match the order used in ShowSingleScale, so that the same
                    // pen is treated as first in both modes.
                    ConfigurePenAxis(pena.ScottPlotSource.SignalXY, pena, i == 0);

                }
            }
            UpdateBtnScale(true);
        }

        /// <summary>
        /// The button shows the mode a click would switch to: while multiple scales are shown it
        /// offers the single scale, and the other way round.
        /// </summary>
        public void UpdateBtnScale(bool showMultipleScales)
        {
            if (showMultipleScales)
            {
                imgScales.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Graphics;component/Icons/SingleScale.png", UriKind.RelativeOrAbsolute));
                btnScale.ToolTip = ConfigSuite.Internationalization.StringTable.Trend_Menu_SingleScale;
            }
            else
            {
                imgScales.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Graphics;component/Icons/MultiScales.png", UriKind.RelativeOrAbsolute));
                btnScale.ToolTip = ConfigSuite.Internationalization.StringTable.Trend_Menu_MultipleScales;
            }
        }
#endif

        void ConfigurePenAxis(SignalXY signalXY, Pena penPen, bool isFirst)
        {
            if (signalXY == null)
                return;
            if (penPen == null)
                return;

            LeftAxis axis = null;
            Color axesColor = new Color(penPen.PenColor.Color.R, penPen.PenColor.Color.G, penPen.PenColor.Color.B, penPen.PenColor.Color.A);
            // The first pen reuses the plot's built-in left axis instead of adding one, so in
            // multi-scale mode there are only pens.Count - 1 extra axes. For example, three pens
            // give the default left axis plus two added ones.
            if (!isFirst)
            {
                axis = Trend.Plot.Axes.AddLeftAxis();
                axis.LabelText = string.IsNullOrEmpty(penPen.Description) ? penPen.Tag : penPen.Description;
                axis.Color(axesColor);
                if (penPen.ScottPlotSource == null)
                    penPen.InitScottPlotSource();
                // The added axis is stored on the pen's source so ResetPenAxis can later remove
                // exactly this axis.
                penPen.ScottPlotSource.YAxis = axis;
            }
            else
                SetLeftAxisStyle(string.IsNullOrEmpty(penPen.Description) ? penPen.Tag : penPen.Description,
                    axesColor);

            // Every signal shares the bottom time axis; only the vertical axis differs between
            // pens.
            signalXY.Axes.XAxis = Trend.Plot.Axes.Bottom;
            if (!isFirst)
                signalXY.Axes.YAxis = axis;
            else
                signalXY.Axes.YAxis = Trend.Plot.Axes.Left;

            if (!penPen.HasSpc) return;

            foreach (Pena pen in GetSpcsFromPen(penPen)) {
                if (pen.ScottPlotSource is null || pen.ScottPlotSource.SignalXY is null)
                    continue;
                // Companion signals take the parent's Y axis after it is chosen, so they stay on
                // the same scale as the parent in both modes.
                pen.ScottPlotSource.SignalXY.Axes.YAxis = signalXY.Axes.YAxis;
            }
        }

        private void SetLeftAxisStyle(string text, ScottPlot.Color color)
        {
            Trend.Plot.Axes.Left.Label.Text = text;
            Trend.Plot.Axes.Left.MajorTickStyle.Color = color;
            Trend.Plot.Axes.Left.MinorTickStyle.Color = color;
            Trend.Plot.Axes.Left.Label.ForeColor = color;
            Trend.Plot.Axes.Left.TickLabelStyle.ForeColor = color;
            Trend.Plot.Axes.Left.FrameLineStyle.Color = color;
        }

        void ResetPenAxis(Pena a, bool isFirst)
        {
            if (a == null) return;

            // The built-in left axis is never removed; it is only cleared of the first pen's label
            // and recolored with axisColor. Every other pen's added axis is removed from the
            // plot.
            if (isFirst)
            {
                Trend.Plot.Axes.Left.Label.Text = "";
                LeftAxis axis = Trend.Plot.Axes.Left as LeftAxis;
                if (axis != null)
                    axis.Color(axisColor);
            }
            else if (a.ScottPlotSource != null && a.ScottPlotSource.YAxis is not null)
            {
                Trend.Plot.Axes.Remove(a.ScottPlotSource.YAxis);
            }

            a.ScottPlotSource.SignalXY.Axes.YAxis = Trend.Plot.Axes.Left;
            if (!a.HasSpc) return;
            foreach (Pena b in GetSpcsFromPen(a))
            {
                if (b.ScottPlotSource == null) continue;
                if (b.ScottPlotSource.SignalXY == null) continue;
                // Companion signals go back to the shared left axis along with their parent.
                b.ScottPlotSource.SignalXY.Axes.YAxis = Trend.Plot.Axes.Left;
            }
        }

        public void Pause()
        {
            // Repeated calls keep the first frozen range, because ViewStart and ViewEnd are only
            // copied on the transition into the paused state.
            if (!isPaused)
            {
                isPaused = true;
                ViewStart = startDate;
                ViewEnd = endDate;
            }
        }
    }
}
