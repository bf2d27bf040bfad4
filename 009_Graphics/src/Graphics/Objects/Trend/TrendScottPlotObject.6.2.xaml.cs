using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.History;
using Kernel.Tag;
using ScottPlot;
using ScottPlot.AxisRules;
using ScottPlot.Plottables;
using ScottPlot.WPF;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Color = System.Windows.Media.Color;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using SYROZA.SymbolFactory.API;
using System.ComponentModel;
using Kernel.Messages;



namespace Graphics.Objects.Trend
{
    /// <summary>
    /// This Control that manage #Trend Object on the runtime Phase
    /// </summary>
    public partial class TrendScottPlotObject : UserControl,
                        INotifyPropertyChanged,
                        IDisposable
    {

        /// <summary>
        /// Add a pen to the trendObject PGM
        /// </summary>
        public void AddPen(Pena p, HistoryItem[] vetAll)
        {
            if (p == null)
            {
                return;
            }

            if (RuntimeConfiguration.Program.IsRuntime && !p.IsSpc)
            {
                string notFoundTagError = "";
                if (ViewerTagManager.GetTagProperty(p.Tag) == null)
                {
                    if (p.Tag.StartsWith('#')) return;
                    notFoundTagError = string.Format(StringTable.Trend_Pen_DoesNotExist, p.Tag);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Internal, notFoundTagError);
                    return;
                }
            }

            p.RegisterOnPropertyChanged(OnPenPropertyChanged);

            p.InitScottPlotSource();

            // A null history array gives an empty array, so the pen starts with no points.
            var items = vetAll?.Where(it => it.TagName == p.Tag).ToArray() ?? new HistoryItem[0];

            p.CheckScottPlotValuesLength(items.Length);

            // Only the first pen added (pens is empty) gets the flag passed as true.
            // MaxRenderIndex starts at 0 so the signal draws nothing until points are added.
            var signal = CreateSignalXY(p.ScottPlotSource.xValues, p.ScottPlotSource.yValues, p, pens.Count == 0);
            signal.MaxRenderIndex = 0;
            p.ScottPlotSource.SignalXY = signal;

            double[] xVal = new double[items.Length];
            double[] yVal = new double[items.Length];
            int count = 0;

            // Unparsable values are skipped, and the arrays are trimmed to the parsed points.
            for (int i = 0; i < items.Length; i++)
            {
                try
                {
                    var item = items[i];
                    double yvalue = 0;
                    if (double.TryParse(item.Value, out yvalue))
                    {
                        xVal[count] = item.Timestamp.ToOADate();
                        yVal[count] = yvalue;
                        count++;
                    }

                }
                catch
                {

                }


            }

            Array.Resize(ref xVal, count);
            Array.Resize(ref yVal, count);

            // SPC pens return here after their points are added. They stay out of pens, colour
            // updates and limit refresh.
            p.AddRealPoints(xVal, yVal);

            if (p.IsSpc)
            {
                return;
            }

            pens.Add(p);

            // Colours are updated before the limits are redrawn, and the redraw reads the colour
            // of each limit pen.
            UpdatePenColors(p);

            RefreshSpcValue(p);
        }
        /// <summary>
        /// Remove Pen form Trend by Tag Name
        /// </summary>
        public void RemovePen(string tagName)
        {
            if (!string.IsNullOrEmpty(tagName))
            {
                if (pens != null)
                {
                    var p = pens.FirstOrDefault((pp) => pp.Tag == tagName);

                    if (p != null)
                    {

                        this.RemovePen(p);
                        // RemovePen(Pena) already removes the SPC pens when HasSpc is set; this
                        // call runs for every match either way.
                        RemovePenSpcs(p);

                    }
                    else
                    {
                        // Falls back to the plot label of the signal, which can differ from the
                        // tag.
                        p = pens.FirstOrDefault((pp) => (pp.ScottPlotSource != null) && (pp.ScottPlotSource.SignalXY != null) && (pp.ScottPlotSource.SignalXY.Label == tagName));
                        if (p != null)
                        {

                            this.RemovePen(p);
                            RemovePenSpcs(p);

                        }
                    }

                    this.Trend?.Refresh();
                }
            }
        }
        /// <summary>
        /// Remove All Pens to the Trend
        /// </summary>
        public void RemoveAllPens()
        {
            if (pens != null)
            {
                // Trend is also the lock for pens in RemovePen(Pena). ToList copies the list
                // because RemovePen changes pens while it runs.
                lock (this.Trend)
                {
                    foreach (var p in pens.ToList())
                    {
                        RemovePen(p);
                    }
                    this.Trend.Refresh();
                }
            }
        }
        /// <summary>
        /// Remove a Pen form the Trend
        /// </summary>

        public void RemovePen(Pena toRemove)
        {
            if (toRemove == null)
            {
                return;
            }

            if (!toRemove.IsSpc)
            {
                lock (this.Trend)
                {
                    pens.Remove(toRemove);
                }
            }

            if (toRemove.ScottPlotSource != null)
            {
                this.Trend.Plot.Remove(toRemove.ScottPlotSource.SignalXY);

                if (!toRemove.IsSpc)
                {
                    if (toRemove.HasSpc)
                    {
                        RemovePenSpcs(toRemove);
                    }

                    if (IsScaleEnabled)
                    {
                        // A pen with its own Y axis takes that axis with it. A pen without one is
                        // on the left axis, so the first remaining pen leaves its own axis and
                        // takes over the left axis with its colour and label. When no pens remain,
                        // the left axis goes back to an empty black style.
                        if (toRemove.ScottPlotSource.YAxis != null)
                        {
                            this.Trend.Plot.Axes.Remove(toRemove.ScottPlotSource.YAxis);
                        }
                        else if (pens.Count > 0)
                        {
                            Pena p = pens[0];
                            if (p.ScottPlotSource != null && p.ScottPlotSource.YAxis != null)
                            {
                                this.Trend.Plot.Axes.Remove(p.ScottPlotSource.YAxis);
                                p.ScottPlotSource.YAxis = null;

                                var c = new ScottPlot.Color(p.PenColor.Color.R, p.PenColor.Color.G, p.PenColor.Color.B, p.PenColor.Color.A);

                                // The label is the description, or the tag when there is no
                                // description.
                                SetLeftAxisStyle(string.IsNullOrEmpty(p.Description) ? p.Tag : p.Description, c);
                            }
                        }
                        else
                        {
                            SetLeftAxisStyle("", ScottPlot.Colors.Black);
                        }
                    }
                }
            }

            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                toRemove.Subscribe(engine, false);
            }
        }

        /// <summary>
        /// Looks up by tag, then by signal label; an empty name or no match does nothing.
        /// </summary>
        public void HidePen(string tagName, bool isHide)
        {
            if (pens == null) return;
            if (string.IsNullOrEmpty(tagName)) return;

            var pena = pens.FirstOrDefault((p) => p.Tag == tagName);

            if (pena == null)
            {
                pena = pens.FirstOrDefault((p) => (p.ScottPlotSource != null) && (p.ScottPlotSource.SignalXY != null) && (p.ScottPlotSource.SignalXY.Label == tagName));
            }

            if (pena == null) return;

            HidePen(pena, isHide);

        }


#if false // another version of ScheduleSpcRefresh (TrendScottPlotObject.9): it draws control limits (UCL, LCL) through a pen editor (Pena.Editor, SourcePen, TrySetUclLcl) that no part declares
        /// <summary>
        /// Redraws the UCL and LCL lines of a pen's SPC pens on the dispatcher. Pens without an
        /// entry in DicPenasSpc are skipped. Exceptions from TrySetUclLcl are swallowed, so a
        /// failing limit leaves the previous line in place.
        /// </summary>
        private void RefreshSpcValue(Pena a)
        {
            if (DicPenasSpc == null) return;

            if (!DicPenasSpc.ContainsKey(a)) return;

            Dispatcher.BeginInvoke(new Action(() =>
            {
                var dicPens = DicPenasSpc[a];
                foreach (var p in dicPens)
                {
                    if (p.Tag == "UCL")
                    {
                        try
                        {
                            if (p.Editor != null && p.Editor is SourcePen s)
                            {
                                double? s1;
                                double? s2;
                                s.ParentPen.TrySetUclLcl(out s1, out s2);

                                Dispatcher.BeginInvoke((System.Windows.Forms.MethodInvoker)delegate ()
                                {
                                    // Draws at Scale minus (s1 - s2). For example, Scale 100, s1
                                    // 20 and s2 5 draw at 85. If either limit is null the result
                                    // is null, and DrawSpcLine draws nothing.
                                    DrawSpcLine(p.Tag, a, (s.ParentPen.Scale.Value - (s1 - s2)));
                                });
                                continue;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        continue;
                    }
                    if (p.Tag == "LCL")
                    {
                        try
                        {
                            double? s1;
                            double? s2;
                            if (p.Editor != null && p.Editor is SourcePen s)
                            {
                                s.ParentPen.TrySetUclLcl(out s1, out s2);
                                Dispatcher.BeginInvoke((System.Windows.Forms.MethodInvoker)delegate ()
                                    {
                                        DrawSpcLine(p.Tag, a, s2);
                                    }
                                );
                                continue;
                            }

                        }
                        catch (Exception)
                        {
                        }

                        continue;
                    }
                }
            }));
        }
#endif

        /// <summary>
        /// Replaces the SPC pen's points with one horizontal line at value. The line spans only the
        /// bottom axis range at the time of the call, so it does not follow later panning. A null
        /// value draws nothing.
        /// </summary>
        private void DrawSpcLine(string spcTag, Pena parent, double? value)
        {
            if (value.HasValue)
            {
                Pena spcPen = GetSpcPen(parent, spcTag);
                if (spcPen != null && spcPen.ScottPlotSource != null)
                {
                    var signal = spcPen.ScottPlotSource.SignalXY;
                    if (signal != null)
                    {
                        double min = this.Trend.Plot.Axes.Bottom.Min;
                        double max = this.Trend.Plot.Axes.Bottom.Max;
                        double[] xVal = new double[] { min, max };
                        double[] yVal = new double[] { value.Value, value.Value };

                        var penColor = spcPen.PenColor.Color;
                        // The colour is set only when it differs from the pen colour, so an
                        // unchanged colour is never reassigned.
                        if (signal.Color.R != penColor.R || signal.Color.G != penColor.G || signal.Color.B != penColor.B || signal.Color.A != penColor.A)
                        {
                            signal.Color = new ScottPlot.Color(penColor.R, penColor.G, penColor.B, penColor.A);
                        }

                        spcPen.ResetScottPlotSource();
                        spcPen.AddRealPoints(xVal, yVal);
                    }
                }
            }
        }


    }
}
