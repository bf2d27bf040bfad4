/*
 * Styles each pen's ScottPlot SignalXY line and builds the color choices a pen's editor can pick
 * from. ApplyPenStyle copies color, pattern, width, markers, legend text, connect style and, in
 * multi-scale mode, the left axis color and label from a Pena onto its plottable. UpdatePenColors
 * fills a pen's color list from CursorColors plus the other pens' colors once. PropertyChanged
 * uses a lock-free add and remove. Register and Unregister match handlers by method.
 */
using Editors;
using Kernel;
using ScottPlot;
using ScottPlot.AxisPanels;
using ScottPlot.WPF;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Windows.Controls;

namespace Graphics.Objects.Trend
{
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Returns without change when the pen, its ScottPlot source or its SignalXY is missing.
        /// Otherwise it copies every style field from the pen.
        /// </summary>
        private void ApplyPenStyle(Pena pen)
        {
            if (pen == null || pen.ScottPlotSource == null)
            {
                return;
            }

            ScottPlot.Plottables.SignalXY signalXY = pen.ScottPlotSource.SignalXY;

            if (signalXY == null)
            {
                return;
            }

            signalXY.Color = new ScottPlot.Color(pen.PenColor.Color.R, pen.PenColor.Color.G, pen.PenColor.Color.B, pen.PenColor.Color.A);
            signalXY.LinePattern = ToLinePattern(pen.IndexLineStyle);
            try
            {
                // If Thickness cannot be converted to a float, the width falls back to 1.
                signalXY.LineWidth = Convert.ToSingle(pen.Thickness);
            }
            catch
            {
                signalXY.LineWidth = 1;
            }
            // Markers stay 4 pixels larger than the line, so thickness 2 gives marker size 6.
            signalXY.MarkerSize = signalXY.LineWidth + 4;
            // Marker type 1 is a filled circle, 2 a filled diamond, and any other value shows no
            // marker.
            signalXY.MarkerShape = (pen.IndexMarkerType == 1 ? ScottPlot.MarkerShape.FilledCircle : (pen.IndexMarkerType == 2 ? ScottPlot.MarkerShape.FilledDiamond : ScottPlot.MarkerShape.None));
            if (pen.ShowInLegend)
            {
                signalXY.LegendText = (string.IsNullOrEmpty(pen.Description) ? pen.Tag : pen.Description);
            }
            else
            {
                // Clearing the text keeps a pen that opts out from getting a legend label.
                signalXY.LegendText = null;
            }

            if (isMultiScale)
            {
                // A pen without its own Y axis styles the plot's left axis instead. Only a
                // LeftAxis is colored and labeled.
                ScottPlot.IYAxis axis = (pen.ScottPlotSource.YAxis == null ? Trend.Plot.Axes.Left : pen.ScottPlotSource.YAxis);
                if (axis is ScottPlot.AxisPanels.LeftAxis leftAxis)
                {
                    leftAxis.Color(new ScottPlot.Color(pen.PenColor.Color.R, pen.PenColor.Color.G, pen.PenColor.Color.B, pen.PenColor.Color.A));
                    leftAxis.LabelText = (string.IsNullOrEmpty(pen.Description) ? pen.Tag : pen.Description);
                }
            }

            // Interpolated pens draw straight segments. Others hold each value as a horizontal
            // step until the next sample.
            signalXY.ConnectStyle = (pen.IsInterpol ? ScottPlot.ConnectStyle.Straight : ScottPlot.ConnectStyle.StepHorizontal);
            // A redraw is requested here only while the trend is paused.
            if (isPaused)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Does nothing if the pen already has a non-empty color list, so the list is built once
        /// per pen.
        /// </summary>
        public void UpdatePenColors(Pena p)
        {
            if (p == null)
            {
                return;
            }

            if (p.PenColors != null && p.PenColors.Count > 0)
            {
                return;
            }

            List<string> list = new List<string>();
            foreach (PropertyInfo item in CursorColors)
            {
                list.Add(item.Name);
            }

            // Adds each pen's color string unless it is already listed or its hex form without '#'
            // is a key in colorAliases.
            foreach (Pena item2 in pens)
            {
                string inputStr = item2.PenColor.ToString();
                if (inputStr.StartsWith("#"))
                {
                    inputStr = inputStr.Substring(1);
                }

                if (!list.Contains(item2.PenColor.ToString()) && !colorAliases.ContainsKey(inputStr))
                {
                    list.Add(item2.PenColor.ToString());
                }
            }

            p.PenColors = list;

            string text = p.PenColor.ToString();
            if (text.StartsWith("#"))
            {
                text = text.Substring(1);
            }

            // An aliased color selects the index of its alias value. Otherwise the index of the
            // raw string is used. IndexOf gives -1 when neither is in the list.
            if (colorAliases.TryGetValue(text, out var value))
            {
                p.PenColorValue = list.IndexOf(value);
                return;
            }

            p.PenColorValue = list.IndexOf(p.PenColor.ToString());
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler propertyChangedEventHandler2;
                PropertyChangedEventHandler propertyChangedEventHandler = propertyChangedHandler;
                // Retries until no other thread replaced the handler between the read and the
                // CompareExchange, so concurrent subscriptions are not lost.
                do
                {
                    propertyChangedEventHandler2 = propertyChangedEventHandler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
                    propertyChangedEventHandler = Interlocked.CompareExchange(ref propertyChangedHandler, value2, propertyChangedEventHandler2);
                }
                while (propertyChangedEventHandler != propertyChangedEventHandler2);
            }
            remove
            {
                PropertyChangedEventHandler propertyChangedEventHandler2;
                PropertyChangedEventHandler propertyChangedEventHandler = propertyChangedHandler;
                do
                {
                    propertyChangedEventHandler2 = propertyChangedEventHandler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
                    propertyChangedEventHandler = Interlocked.CompareExchange(ref propertyChangedHandler, value2, propertyChangedEventHandler2);
                }
                while (propertyChangedEventHandler != propertyChangedEventHandler2);
            }
        }
        private void RaisePropertyChanged(string propertyName)
        {
            if (propertyChangedHandler != null)
            {
                propertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Removing first keeps one handler method from being subscribed twice.
            UnregisterOnPropertyChanged(handler);
            PropertyChanged += handler;
        }
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (propertyChangedHandler == null)
            {
                return;
            }

            Delegate[] invocationList = propertyChangedHandler.GetInvocationList();
            for (int i = 0; i < invocationList.Length; i++)
            {
                // Matches on Method alone, so handlers with the same method on different targets
                // are all removed.
                if (invocationList[i].Method == handler.Method)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)invocationList[i];
                }
            }
        }
        public void Dispose()
        {
            // Runs the managed cleanup path. SuppressFinalize then stops the finalizer from
            // repeating it.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
