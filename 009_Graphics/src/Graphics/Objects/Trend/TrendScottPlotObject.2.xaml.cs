/*
 * Holds part of the trend control's logic for saving its settings and pen list to a JSON file,
 * restyling the ScottPlot chart and its WPF labels from WPF brushes, coloring the legend, and
 * passing toolbar, pen-grid and legend options in one call. SaveConfig builds a JsonObject from
 * the control's fields and pens and returns false on any failure rather than throwing.
 * UpdateBrushes and UpdateLegendBrush convert WPF colors to ScottPlot colors channel by channel
 * and redraw once at the end. CustomizeTrend splits its flags between two visibility helpers and
 * then stores the legend and wheel settings.
 */
namespace Graphics.Objects.Trend
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Text.Json.Nodes;
    using System.Windows.Controls;
    using System.Windows.Media;
    using ConfigSuite.Internationalization;
    using Kernel.Helpers;
    using Kernel.Messages;
    using ScottPlot;
    using ScottPlot.AxisPanels;

    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged, IDisposable
    {
        #region METHODS

        #region PUBLIC METHODS
        /// <summary>
        /// Saves the configuration.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>Operation success</returns>
        public bool SaveConfig(string path)
        {
            try
            {
                // The check ignores case, so "Trend.JSON" is accepted while "trend.txt" is logged
                // and rejected.
                string extension = Path.GetExtension(path).ToLower();
                if (!string.IsNullOrEmpty(extension) && extension != ".json")
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Editor, StringTable.Trend_SaveConfig_OnlyJsonExtension);

                    return false;
                }

                // A path with no extension gets one added, so "C:\cfg\trend1" is written as
                // "C:\cfg\trend1.json".
                if (string.IsNullOrEmpty(extension))
                    path += ".json";

                // The target folder is created when it does not exist yet, so a new nested path
                // can be saved in one call.
                string dirToCreate = Path.GetDirectoryName(path);
                if (!Directory.Exists(dirToCreate))
                    Directory.CreateDirectory(dirToCreate);

                var rootObject = new JsonObject();
                rootObject.Add("IsPaused", isPaused);
                rootObject.Add("MultiScale", isMultiScale);
                rootObject.Add("ShowTooltipInfo", ShowTooltipInfo);
                rootObject.Add("IsYAxisUnlocked", IsYAxisUnlocked);
                rootObject.Add("CursorColor", SelectedColor.ToHex());
                rootObject.Add("Duration", duration.ToString());
                // ShowCursor is not read from a flag; it is true only while a cursor line object
                // exists.
                rootObject.Add("ShowCursor", cursorLine != null);
                rootObject.Add("ShowPenArea", ShowPenArea);

                var trendPens = new JsonArray();
                foreach (Pena p in pens)
                {
                    var penObject = new JsonObject();
                    penObject.Add("Tag", p.Tag);
                    penObject.Add("Description", p.Description);
                    penObject.Add("LineStyle", p.IndexLineStyle);
                    penObject.Add("Thickness", p.Thickness);
                    // The first three characters of the color's text form are dropped and "#" is
                    // added back; for a "#AARRGGBB" string such as "#FF1E90FF" this gives
                    // "#1E90FF", so alpha is not saved.
                    penObject.Add("PenColor", "#" + p.PenColor.ToString().Substring(3));
                    penObject.Add("IsInterpol", p.IsInterpol);
                    penObject.Add("Min", p.Min);
                    penObject.Add("Max", p.Max);
                    penObject.Add("Marker", p.IndexMarkerType);
                    penObject.Add("SPC_Min", p.SPC_Min);
                    penObject.Add("SPC_Max", p.SPC_Max);
                    penObject.Add("SPC_Average", p.SPC_Average);
                    penObject.Add("SPC_StandardDeviation", p.SPC_StandardDeviation);
                    penObject.Add("Spc_StandardDeviationSigmaIndex", p.Spc_StandardDeviationSigmaIndex);
                    penObject.Add("IsHide", p.IsHide);
                    penObject.Add("ShowLegend", p.ShowInLegend);

                    trendPens.Add(penObject);
                }

                rootObject.Add("Pens", trendPens);

                // StreamWriter replaces any existing file at the path.
                using (var writer = new StreamWriter(path))
                {
                    writer.Write(rootObject.ToString());
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception above, including I/O and directory errors, ends here, is logged
                // with its message and turns into a false result.
                string msg = string.Format(StringTable.Trend_SaveConfig_Exception, ex.Message);
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Editor, msg);

                return false;
            }
        }

        /// <summary>
        /// Updates the brushes.
        /// </summary>
        /// <param name="brushBackground">The background brush.</param>
        /// <param name="sbcPlotArea">The plot area brush.</param>
        /// <param name="sbcGridColor">The grid color brush.</param>
        /// <param name="scFontColor">The font color brush.</param>
        public void UpdateBrushes(System.Windows.Media.Brush brushBackground, SolidColorBrush sbcPlotArea, SolidColorBrush sbcGridColor, SolidColorBrush scFontColor)
        {
            // A solid brush sets the figure color and clears any earlier background image, so the
            // two never show together.
            if (brushBackground is SolidColorBrush bs)
            {
                Trend.Plot.FigureBackground.Color = new ScottPlot.Color(bs.Color.R, bs.Color.G, bs.Color.B, bs.Color.A);
                Trend.Plot.FigureBackground.Image = null;
            }
            else if (brushBackground is ImageBrush ib && ib.ImageSource != null)
            {
                // Only the file name of the image source is kept; the file is then looked up in
                // the remote or local images folder, depending on whether the program runs as a
                // remote viewer.
                string imgPath = System.IO.Path.GetFileName(ib.ImageSource.ToString());
                string imagePath = ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer ? System.IO.Path.Combine(Paths.RemoteImagesPath, imgPath) : System.IO.Path.Combine(Paths.ImagesPath, imgPath);

                // When the image file is missing nothing changes, so the previous background
                // stays; brush types other than solid and image are also ignored.
                if (System.IO.File.Exists(imagePath))
                {
                    var image = new ScottPlot.Image(imagePath);
                    Trend.Plot.FigureBackground.Image = image;
                    // Alpha is zero here, so the figure color is fully transparent and the image
                    // shows through.
                    Trend.Plot.FigureBackground.Color = new ScottPlot.Color(255, 0, 0, 0);
                }
            }

            if (sbcPlotArea != null)
            {
                Trend.Plot.DataBackground.Color = new ScottPlot.Color(sbcPlotArea.Color.R, sbcPlotArea.Color.G, sbcPlotArea.Color.B, sbcPlotArea.Color.A);
            }

            if (sbcGridColor != null)
            {
                Trend.Plot.Grid.MajorLineColor = new ScottPlot.Color(sbcGridColor.Color.R, sbcGridColor.Color.G, sbcGridColor.Color.B, sbcGridColor.Color.A);
            }

            if (scFontColor != null)
            {
                labelStartDate.Foreground = scFontColor;
                labelDuration.Foreground = scFontColor;
                labelEndDate.Foreground = scFontColor;
                labelCursor.Foreground = scFontColor;

                ScottPlot.Color color = new ScottPlot.Color(scFontColor.Color.R, scFontColor.Color.G, scFontColor.Color.B, scFontColor.Color.A);
                (Trend.Plot.Axes.Bottom as DateTimeXAxis)?.Color(color);

                // In multi-scale mode the left axis is not recolored here.
                if (!isMultiScale && Trend.Plot.Axes.Left is LeftAxis la)
                    la.Color(color);

                // The font color is kept in axisColor as well as applied to the axes.
                axisColor = color;
            }

            // One Refresh redraws the chart after all the color changes above.
            Trend.Refresh();
        }

        public void UpdateLegendBrush(SolidColorBrush background, SolidColorBrush borderColor)
        {
            // Both brushes are read without a null check, so callers must pass non-null values.
            Trend.Plot.Legend.BackgroundColor = new ScottPlot.Color(background.Color.R, background.Color.G, background.Color.B, background.Color.A);
            Trend.Plot.Legend.OutlineColor = new ScottPlot.Color(borderColor.Color.R, borderColor.Color.G, borderColor.Color.B, borderColor.Color.A);
            Trend.Refresh();
        }

        public void CustomizeTrend(bool showPenArea, bool showPlay, bool showPause, bool showAddPen, bool showSingleMultiScale, bool showAdjustScale, bool showPensDatagrid, bool showZoomPositive,
            bool showZoomNegative, bool showCursorColor, bool showTag, bool showDescription, bool showSample, bool showLineStyle, bool showThickness, bool showPenColor, bool showInterpolated,
            bool showMin, bool showCursorValue, bool showMax, bool showReset, bool showMarker, bool showShowLegend, bool showHide, bool showSPC, bool showRemove, bool showTagValue,
            bool showTooltip, bool showLockYAxis, bool showFitToNow, bool showExportToCsv, int legendPosition, bool showCursorValueInLegend, bool showTagValueInLegend, int mouseWheelType)
        {
            // The first group of flags controls buttons and toolbar items; showPenArea is not
            // passed here but to the pen-grid update below.
            UpdateControlVisibility(showPlay, showPause, showAddPen, showSingleMultiScale, showAdjustScale, showPensDatagrid, showZoomPositive, showZoomNegative, showCursorColor, showTooltip, showLockYAxis,
                showFitToNow, showExportToCsv);

            UpdateGridColumnVisibility(showPenArea, showTag, showDescription, showSample, showLineStyle, showThickness, showPenColor, showInterpolated, showMin, showCursorValue, showMax, showReset,
                showMarker, showShowLegend, showHide, showSPC, showRemove, showTagValue);

            UpdateLegendPosition(legendPosition);

            // These two flags are only stored here; the legend is not rebuilt in this method.
            cursorValueInLegend = showCursorValueInLegend;
            tagValueInLegend = showTagValueInLegend;
            lastPenCount = mouseWheelType;
        }
        #endregion PUBLIC METHODS

        #endregion METHODS
    }
}
