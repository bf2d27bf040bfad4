/*
 * Adds one pen (a single plotted tag series) to the trend chart. The detailed AddPen overload
 * resolves the tag name, builds a Pena from its display settings and picks an initial vertical
 * range. It then hands the pen to the single-argument overload, which loads the data for the
 * visible time window and passes it on under a lock on the chart. Afterwards the caller rescales,
 * subscribes the pen to the engine and builds its SPC pens, in that order.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Kernel;
using Kernel.AppClient;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.History;
using Kernel.Tag;
using ScottPlot;
using ScottPlot.Plottables;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// Lógica de interacción para TrendScottPlotObject.xaml
    /// </summary>
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged
    {
        public void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma, int numberOfDecimals, IDocumentLogic compiledObject)
        {
            if (string.IsNullOrEmpty(tagName))
                return;

            // Adds nothing if the name is empty or a pen with this Tag already exists.
            if (pens.FirstOrDefault(f => f.Tag == tagName) != null)
                return;

            string tagOrColor;

            // A leading '#' makes the name indirect: for "#Sel", the screen tag "Sel" is read and
            // its value becomes the pen's tag. The raw "#Sel" is kept if there is no compiled
            // object or the value is null.
            if (!tagName.StartsWith('#'))
            {
                tagOrColor = tagName;
            }
            else
            {
                if (compiledObject != null)
                {
                    object o = compiledObject.getScreenTagValue(tagName.Substring(1));

                    if (o != null)
                        tagOrColor = o.ToString();
                    else
                        tagOrColor = tagName;
                }
                else
                {
                    tagOrColor = tagName;
                }
            }

            Pena pen = new Pena(null);
            pen.OriginalTag = tagName;
            pen.Tag = tagOrColor;
            pen.CompiledObject = compiledObject;
            pen.NumberOfDecimals = numberOfDecimals;

            // A description of "?????" is treated as having none.
            if (description == "?????")
            {
                description = string.Empty;
            }

            pen.Description = description;
            pen.OriginalTag = pen.Tag;
            pen.IndexLineStyle = lineStyle;
            pen.Thickness = thickness;
            pen.IsInterpol = interpol;
            pen.IndexMarkerType = marker;
            pen.ShowInLegend = showLegend;
            pen.SPC_Min = showSpcMin;
            pen.SPC_Max = showSpcMax;
            pen.SPC_Average = showSpcAvg;
            pen.SPC_StandardDeviation = showSpcDev;
            // The caller's sigma is 1-based and the stored index is 0-based, so a sigma of 3
            // becomes index 2.
            pen.Spc_StandardDeviationSigmaIndex = spcDevSigma - 1;
            try
            {
                System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();
                // BrushConverter accepts color names or hex strings. An unparsable string throws,
                // and the catch falls back to Black and logs a warning naming the tag.
                pen.PenColor = bc.ConvertFromString(penColor) as System.Windows.Media.SolidColorBrush;
            }
            catch (Exception)
            {
                System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();
                pen.PenColor = bc.ConvertFromString("Black") as System.Windows.Media.SolidColorBrush;
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Warning, Kernel.Messages.RuntimeSource.Graphics_Trend, string.Format(StringTable.Trend_InvalidParameterCreate, StringTable.Trend_PenColorParameter, tagName));
            }

            // The range is only filled in when the pen lacks a Min or Max.
            if (!pen.Min.HasValue || !pen.Max.HasValue)
            {
                string tagType = ViewerTagManager.GetTagType(pen.Tag);
                if (tagType == "Integer" || tagType == "Float")
                {
                    // Properties 9 and 10 of the tag are parsed as the initial minimum and
                    // maximum. A value that fails to parse leaves that bound as it was.
                    if (double.TryParse(ViewerTagManager.GetTagProperty(pen.Tag, 9, false).Value.ToString(), out double min))
                        pen.InitialMin = min;
                    if (double.TryParse(ViewerTagManager.GetTagProperty(pen.Tag, 10, false).Value.ToString(), out double max))
                        pen.InitialMax = max;

                    pen.Min = pen.InitialMin;
                    pen.Max = pen.InitialMax;
                }
                else if (tagType == "Boolean")
                {
                    // Padding the Boolean range by 0.2 keeps the 0 and 1 levels off the plot
                    // edges.
                    pen.InitialMin = -0.2;
                    pen.InitialMax = 1.2;

                    pen.Min = pen.InitialMin;
                    pen.Max = pen.InitialMax;
                }
            }

            // The data is loaded first, so the scale update, the engine subscription and the SPC
            // pens all work on a populated pen.
            AddPen(pen);

            UpdateScaleAddedPen(pen);

            pen.Subscribe(engine, true);

            InitializeSpcPens(pen);

            // A paused chart is redrawn only here, so a pen added while paused still appears.
            if (isPaused)
                Refresh();
        }

        /// <summary>
        /// Loads the pen's data for the window that ends at the bottom axis maximum and spans
        /// GetVisibleDuration, then stores it with the pen.
        /// </summary>
        public void AddPen(Pena p)
        {
            if (p == null)
                return;
            TimeSpan interval = GetVisibleDuration();

            double timestamp = this.Trend.Plot.Axes.Bottom.Max;
            DateTime now;

            try
            {
                // The axis holds OLE Automation dates. A value out of range makes FromOADate
                // throw, and the current time is used instead.
                now = DateTime.FromOADate(timestamp);
            }
            catch
            {
                now = DateTime.Now;
            }

            HistoryItem[] data = null;

            if (RuntimeConfiguration.Program.IsRuntime)
            {
                // At runtime, real history is read for the window and the history client is closed
                // right after.
                data = HistoryClientHelper.getTagHistory(p.Tag, now - interval, now, 1, GetBucketsNumber());

                HistoryClientHelper.Close();
            }
            else
            {
                // Outside runtime, three random values from -100 to 100 are placed at the window's
                // start, middle and end. For an axis from 10:00 to 10:10, the middle is 10:05.
                var values = ScottPlot.Generate.RandomSample(3, -100, 100);

                try
                {
                    DateTime start = DateTime.FromOADate(this.Trend.Plot.Axes.Bottom.Min);
                    DateTime end = DateTime.FromOADate(this.Trend.Plot.Axes.Bottom.Max);
                    DateTime middle = start.Add((end - start) / 2);

                    data = new HistoryItem[]
                    {
                        new HistoryItem()
                        {
                            Timestamp = start,
                            Value = values[0].ToString(),
                            Quality = 192,
                            TagName = p.Tag,
                        },
                        new HistoryItem()
                        {
                            Timestamp = middle,
                            Value = values[1].ToString(),
                            Quality = 192,
                            TagName = p.Tag,
                        },
                        new HistoryItem()
                        {
                            Timestamp = end,
                            Value = values[2].ToString(),
                            Quality = 192,
                            TagName = p.Tag,
                        },
                    };
                }
                catch { }
            }

            // Locking on the chart control keeps other code that locks the same object out while
            // the pen and its data are stored. The finally releases the lock even if that step
            // throws.
            System.Threading.Monitor.Enter(this.Trend);
            try
            {
                AddPen(p, data);
            }
            finally
            {
                System.Threading.Monitor.Exit(this.Trend);
            }
        }
    }
}
