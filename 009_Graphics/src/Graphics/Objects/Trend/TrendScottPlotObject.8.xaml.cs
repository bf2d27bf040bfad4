/*
 * Manages the pens drawn on a ScottPlot trend. AddPen builds a pen's SignalXY from the history
 * items matching its tag and annotation, turning each parseable value into an OLE date/value pair,
 * and adds non-SPC pens to the shared pens list. Removal holds the Trend object's monitor while
 * changing pens, detaches the pen's signal, its SPC pens and, in multi-scale mode, a Y axis, and
 * calls Subscribe on the pen at runtime. The string overloads look a pen up by tag, preferring the
 * pen whose SubTag is empty.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using Kernel.History;

namespace Graphics.Objects.Trend
{
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged {

        public void AddPen(Pena p, HistoryItem[] vetAll) {
            if (p == null) {
                return;
            }
            // At runtime a non-SPC pen whose tag has no property in the viewer tag manager is not
            // added at all. Tags starting with '#' are skipped without a log entry.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime
                && !p.IsSpc
                && Kernel.Tag.ViewerTagManager.GetTagProperty(p.Tag, 0, false) == null)
            {
                if (!p.Tag.StartsWith('#'))
                {
                    string error = string.Format(ConfigSuite.Internationalization.StringTable.Trend_Pen_DoesNotExist, p.Tag);
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFORMATION,
                                                     Kernel.Messages.RuntimeSource.Editors,
                                                     error);
                }
                return;
            }
            p.RegisterOnPropertyChanged(OnPenPropertyChanged);
            p.InitScottPlotSource();
            //filtro la lista degli history sul tag della penna
            HistoryItem[] vet = vetAll != null
                ? vetAll.Where(elem => p.Tag == elem.Tag && p.SubTag == elem.Annotation).ToArray()
                : new HistoryItem[0];
            //creo i valori ScottPlot della pena
            p.CheckScottPlotValuesLength(vet.Length);
            // The last argument is true only for the first pen added, while pens is still empty.
            ScottPlot.Plottables.SignalXY signal = CreateSignalXY(p.ScottPlotSource.xValues, p.ScottPlotSource.yValues, p, pens.Count == 0);
            signal.MaxRenderIndex = 0;
            p.ScottPlotSource.SignalXY = signal;
            // xs and ys hold only the history items whose value parses, and are trimmed to
            // that count after the loop.
            double[] xs = new double[vet.Length];
            double[] ys = new double[vet.Length];
            int n = 0;
            for (int i = 0; i < vet.Length; i++)
            {
                HistoryItem item = vet[i];
                double value;
                // Values that do not parse as double are dropped, so n can end below vet.Length.
                // For example, 5 items with one non-numeric value leave arrays of length 4 after
                // the resize.
                if (!double.TryParse(item.Value, out value))
                {
                    continue;
                }
                // An item whose timestamp fails to convert is skipped without advancing n, so the
                // two arrays stay aligned.
                try
                {
                    xs[n] = item.Timestamp.ToOADate();
                    ys[n] = value;
                    n++;
                }
                catch
                {
                }
            }
            Array.Resize(ref xs, n);
            Array.Resize(ref ys, n);
            p.AddRealPoints(xs, ys);
            // SPC pens receive their points but are not kept in pens, given colors or scheduled.
            if (p.IsSpc) return;
            pens.Add(p);
            UpdatePenColors(p);
            ScheduleSpcRefresh(p);
        }

        public void RemovePen(string tagName) {
            if (string.IsNullOrEmpty(tagName)) {
                return;
            }
            if (pens == null) {
                return;
            }
            // The pen with an empty SubTag wins. Otherwise the first pen with that tag is used.
            Pena toRemove = pens.FirstOrDefault(x => x.Tag == tagName && x.SubTag == "");
            if (toRemove == null) {
                toRemove = pens.FirstOrDefault(x => x.Tag == tagName);
            }
            if (toRemove != null) {
                RemovePen(toRemove);
                // This also removes the pen's SPC pens.
                RemovePenSpcs(toRemove);
            }
            Trend?.Refresh();
        }

        public void RemoveAllPens()
        {
            if (pens == null)
            {
                return;
            }
            // The lock is held across the whole loop. The nested Monitor.Enter in RemovePen(Pena)
            // succeeds because Monitor is reentrant on the same thread. The loop runs over a copy
            // because each call removes from pens.
            Monitor.Enter(Trend);
            foreach (var p in pens.ToList())
            {
                RemovePen(p);
            }
            Trend.Refresh();
            Monitor.Exit(Trend);
        }

        public void RemovePen(Pena toRemove)
        {
            if (toRemove == null)
            {
                return;
            }
            // SPC pens are never added to pens, so only regular pens are removed from the list.
            if (!toRemove.IsSpc)
            {
                Monitor.Enter(Trend);
                pens.Remove(toRemove);
                Monitor.Exit(Trend);
            }
            if (toRemove.ScottPlotSource != null)
            {
                Trend.Plot.Remove(toRemove.ScottPlotSource.SignalXY);
                if (!toRemove.IsSpc)
                {
                    if (toRemove.HasSpc)
                    {
                        RemovePenSpcs(toRemove);
                    }
                    // A pen with its own Y axis has that axis removed. Otherwise the first
                    // remaining pen's own axis is removed, and the left axis is restyled with that
                    // pen's description (or its tag) and its color. With no pens left, the left
                    // axis gets an empty label in black.
                    if (isMultiScale)
                    {
                        if (toRemove.ScottPlotSource.YAxis != null)
                        {
                            Trend.Plot.Axes.Remove(toRemove.ScottPlotSource.YAxis);
                        }
                        else if (pens.Count > 0)
                        {
                            Pena firstPen = pens[0];
                            if (firstPen.ScottPlotSource != null && firstPen.ScottPlotSource.YAxis != null)
                            {
                                Trend.Plot.Axes.Remove(firstPen.ScottPlotSource.YAxis);
                                firstPen.ScottPlotSource.YAxis = null;
                                ScottPlot.Color color = new ScottPlot.Color(firstPen.PenColor.Color.R, firstPen.PenColor.Color.G, firstPen.PenColor.Color.B, firstPen.PenColor.Color.A);
                                StyleLeftAxis(string.IsNullOrEmpty(firstPen.Description) ? firstPen.Tag : firstPen.Description, color);
                            }
                        }
                        else
                        {
                            StyleLeftAxis("", ScottPlot.Colors.Black);
                        }
                    }
                }
            }
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                // This runs for SPC and regular pens alike.
                toRemove.Subscribe(engine, false);
            }
        }


/// <summary>
/// Uses the same lookup rule as RemovePen(string). Unknown tags are ignored.
/// </summary>
public void HidePen(string tagName, bool isHide) {
            if (string.IsNullOrEmpty(tagName)) {
                return;
            }
            if (pens != null) {
                Pena p = pens.FirstOrDefault(x => x.Tag == tagName && x.SubTag == "");
                if(p == null)
                {
                    p = pens.FirstOrDefault(x => x.Tag == tagName);
                }
                if (p != null) {
                    HidePen(p, isHide);
                }
            }
        }
    }
}
