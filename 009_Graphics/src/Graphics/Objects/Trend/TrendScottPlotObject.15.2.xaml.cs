using Kernel;
using ScottPlot;
using ScottPlot.AxisPanels;
using ScottPlot.Plottables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;


namespace Graphics.Objects.Trend
{
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged, IDisposable
    {
        // Метод для обновления свойств pen
        public void UpdatePens()
        {
            if (pens != null)
            {
                foreach (var pen in pens)
                {
                    ApplyTraceStyle(pen);

                    string colorName = pen.PenColor.ToString();
                    int colorIndex = pen.PenColors.IndexOf(colorName);

                    // The colour's string is missing from the list, so try its known name,
                    // stripping the leading "#" for the lookup.
                    if (colorIndex < 0)
                    {
                        if (colorName.StartsWith("#"))
                            colorName = colorName.Substring(1);

                        if (colorNamesByArgb.TryGetValue(colorName, out string namedColor))
                        {
                            // Stays -1 if the known name is not in this pen's list.
                            colorIndex = pen.PenColors.IndexOf(namedColor);
                        }
                        else
                        {
                            // Unknown colours are appended as "#"-prefixed hex so the selection
                            // can point at them.
                            pen.PenColors.Add("#" + colorName);
                            colorIndex = pen.PenColors.Count - 1;
                        }
                    }

                    pen.PenColorValue = colorIndex;
                }
                Refresh();
            }
        }

        /// <summary>
        /// Pushes one pen's settings onto its SignalXY; returns without change when the pen, its
        /// source or the signal is null.
        /// </summary>
        private void ApplyTraceStyle(Pena pena)
        {
            IYAxis yAxis;
            LeftAxis leftAxis;
            SignalXY signal;

            if (pena == null) return;
            if (pena.ScottPlotSource == null) return;

            signal = pena.ScottPlotSource.SignalXY;
            if (signal == null) return;

            var penColor = pena.PenColor.Color;
            signal.Color = new ScottPlot.Color(penColor.R, penColor.G, penColor.B, penColor.A);

            signal.LinePattern = ToLinePattern(pena.IndexLineStyle);

            try
            {
                signal.LineWidth = Convert.ToSingle(pena.Thickness);
            }
            catch
            {
                signal.LineWidth = 1f;
            }

            // Markers scale with the line so they stay visible: a width of 2 gives markers of size
            // 6.
            signal.MarkerSize = signal.LineWidth + 4f;

            // Marker type 1 is a filled circle, 2 a filled triangle, and any other value shows no
            // marker.
            signal.MarkerShape = pena.IndexMarkerType == 1 ? MarkerShape.FilledCircle :
                                 pena.IndexMarkerType == 2 ? MarkerShape.FilledTriangleUp : MarkerShape.None;

            // A null legend text keeps the series out of the legend; the tag stands in when the
            // description is empty.
            signal.LegendText = pena.ShowInLegend ? (string.IsNullOrEmpty(pena.Description) ? pena.Tag : pena.Description) : null;

            if (IsScaleEnabled && pena.ScottPlotSource != null)
            {
                // A pen without its own axis styles the plot's shared left axis, so the last such
                // pen sets its colour and label.
                yAxis = pena.ScottPlotSource.YAxis ?? Trend.Plot.Axes.Left;
                leftAxis = yAxis as LeftAxis;

                if (leftAxis != null)
                {
                    // изменение цвета тиков
                    leftAxis.Color(new ScottPlot.Color(penColor.R, penColor.G, penColor.B, penColor.A));
                    leftAxis.LabelText = string.IsNullOrEmpty(pena.Description) ? pena.Tag : pena.Description;
                }
            }

            signal.ConnectStyle = pena.IsInterpol ? ConnectStyle.Straight : ConnectStyle.StepHorizontal;

            // While paused the plot is not redrawn by updates, so the new style must be rendered
            // here.
            if (isPaused)
                Refresh();
        }

#if false // repeat of TrendScottPlotObject.20.xaml.cs
        /// <summary>
        /// Builds a colour list only for a pen that has none: cursor colours first, then other
        /// pens' colours that have no known name.
        /// </summary>
        public void UpdatePenColors(Pena p)
        {
            if (p == null)
                return;

            if (p.PenColors != null && p.PenColors.Count > 0)
                return;

            List<string> hexColors = new List<string>();
            foreach (var cursorColor in CursorColors)
                hexColors.Add(cursorColor.Name);

            foreach (Pena pena in pens)
            {
                string penColor = pena.PenColor.ToString();
                if (penColor.StartsWith("#"))
                    penColor = penColor.Substring(1);

                if (!hexColors.Contains(pena.PenColor.ToString()) && !colorNamesByArgb.ContainsKey(penColor))
                    hexColors.Add(pena.PenColor.ToString());
            }
            p.PenColors = hexColors;

            string color = p.PenColor.ToString();

            if (color.StartsWith("#"))
                color = color.Substring(1);

            if (colorNamesByArgb.TryGetValue(color, out string colorName))
            {
                // A named colour is matched by its name, because named colours never enter the
                // list as hex.
                p.PenColorValue = hexColors.IndexOf(colorName);
            }
            else
            {
                p.PenColorValue = hexColors.IndexOf(p.PenColor.ToString());
            }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChangedHandler += value; }
            remove { propertyChangedHandler -= value; }
        }

        private void RaisePropertyChanged(string propertyName) => propertyChangedHandler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
#endif
    }
}
