using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Kernel.Helpers;
using Kernel.Messages;
using ScottPlot;
using System;
using System.ComponentModel;
using System.IO;
using System.Text.Json.Nodes;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects.Trend {
    /// <summary>
    /// Logica di interazione per TrendScottPlotObject.xaml
    /// </summary>
    public partial class TrendScottPlotObject : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged {
#if false // repeat of TrendScottPlotObject.2.xaml.cs
        /// <summary>
        /// Save Configuration
        /// </summary>
        /// <param name="path"></param>
        public bool SaveConfig(string path) {
            string directory;
            bool result;
            try {
                // Lower-casing makes the check case-insensitive, so ".JSON" is accepted. A path
                // with no extension is rejected and logged.
                string extension = System.IO.Path.GetExtension(path).ToLower();
                if( extension != ".json" ){{
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Graphics, ConfigSuite.Internationalization.StringTable.Trend_SaveConfig_OnlyJsonExtension);
                    return false;
                }}
                directory = System.IO.Path.GetDirectoryName(path);
                // GetDirectoryName is empty for a bare file name. In that case the file goes to
                // the current directory and nothing is created.
                if( !string.IsNullOrEmpty(directory) && !System.IO.Directory.Exists(directory) ){{
                    System.IO.Directory.CreateDirectory(directory);
                }}
                System.Text.Json.Nodes.JsonArray jsonPens = new System.Text.Json.Nodes.JsonArray();
                var enumerator = pens.GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        Pena pen = enumerator.Current;
                        // WPF Color.ToString gives "#AARRGGBB", so Substring(3) drops the hash and
                        // the alpha byte, and the pen colour is saved without alpha. For example,
                        // "#FF1E90FF" is saved as "#1E90FF".
                        System.Text.Json.Nodes.JsonObject jsonPen = new System.Text.Json.Nodes.JsonObject{{"Tag", pen.Tag}, {"Description", pen.Description}, {"LineStyle", pen.IndexLineStyle}, {"Thickness", pen.Thickness}, {"PenColor", "#" + pen.PenColor.ToString().Substring(3)}, {"IsInterpol", pen.IsInterpol}, {"Min", pen.Min}, {"Max", pen.Max}, {"Marker", pen.IndexMarkerType}, {"SPC_Min", pen.SPC_Min}, {"SPC_Max", pen.SPC_Max}, {"SPC_Average", pen.SPC_Average}, {"SPC_StandardDeviation", pen.SPC_StandardDeviation}, {"Spc_StandardDeviationSigmaIndex", pen.Spc_StandardDeviationSigmaIndex}, {"IsHide", pen.IsHide}, {"ShowLegend", pen.ShowInLegend}};
                        jsonPens.Add(jsonPen);
                    }
                } finally {
                    if (enumerator != null) {
                        enumerator.Dispose();
                    }
                }
                // ShowCursor is saved as whether a cursor line currently exists, not from a
                // separate flag. Duration uses the ToString form of Duration2.
                System.Text.Json.Nodes.JsonObject jsonPath = new System.Text.Json.Nodes.JsonObject{{"IsPaused", isPaused}, {"MultiScale", IsScaleEnabled}, {"ShowTooltipInfo", ShowTooltipInfo}, {"IsYAxisUnlocked", isPenAreaVisible}, {"CursorColor", cursorColor.ToHex()}, {"Duration", Duration2.ToString()}, {"ShowCursor", cursorLine != null}, {"ShowPenArea", ShowPenArea}};
                jsonPath.Add("Pens", jsonPens);
                // StreamWriter overwrites an existing file at this path.
                System.IO.StreamWriter SW = new System.IO.StreamWriter(path);
                try {
                    SW.Write(jsonPath.ToString());
                } finally {
                    if (SW != null) {
                        SW.Dispose();
                    }
                }
                result = true;
            }catch( System.Exception exception ) {
                string ex = string.Format(ConfigSuite.Internationalization.StringTable.Trend_SaveConfig_Exception, exception.Message);
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Graphics, ex);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Update Brushes 
        /// </summary>
        /// <param name="brushBackground"></param>
        /// <param name="sbcPlotArea"></param>
        /// <param name="sbcGridColor"></param>
        /// <param name="scFontColor"></param>
        public void UpdateBrushes(System.Windows.Media.Brush brushBackground, System.Windows.Media.SolidColorBrush sbcPlotArea, System.Windows.Media.SolidColorBrush sbcGridColor, System.Windows.Media.SolidColorBrush scFontColor) {
            string fileName;
            string imagePath;
            // A null argument leaves that part of the chart unchanged. Each of the four brushes is
            // applied independently.
            if( brushBackground != null ){{
                if( brushBackground is System.Windows.Media.SolidColorBrush scbBackground ){{
                    Trend.Plot.FigureBackground.Color = new ScottPlot.Color(scbBackground.Color.R, scbBackground.Color.G, scbBackground.Color.B, scbBackground.Color.A);
                    // Clearing the image makes a solid background replace any image set by an
                    // earlier call.
                    Trend.Plot.FigureBackground.Image = null;
                }}
                else {{
                    if( brushBackground is System.Windows.Media.ImageBrush ibBackground ){{
                        if( ibBackground.ImageSource != null ){{
                            // Only the file name of the image source is kept. The file is then
                            // looked up in the local or remote images folder, depending on whether
                            // this is a remote viewer.
                            fileName = System.IO.Path.GetFileName(ibBackground.ImageSource.ToString());
                            if( ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer == false ){{
                                imagePath = System.IO.Path.Combine(Kernel.Helpers.Paths.ImagesPath, fileName);
                            }}
                            else {{
                                imagePath = System.IO.Path.Combine(Kernel.Helpers.Paths.RemoteImagesPath, fileName);
                            }}
                            // If the image file is missing, the background keeps its previous
                            // colour and image.
                            if( System.IO.File.Exists(imagePath) ){{
                                ScottPlot.Image image = new ScottPlot.Image(imagePath);
                                Trend.Plot.FigureBackground.Image = image;
                                // Alpha is zero, so the figure background colour is fully
                                // transparent and only the image shows through.
                                Trend.Plot.FigureBackground.Color = new ScottPlot.Color((byte)(255), (byte)(0), (byte)(0), 0);
                            }}
                        }}
                    }}
                }}
            }}
            if (sbcPlotArea != null) {
                Trend.Plot.DataBackground.Color = new ScottPlot.Color(sbcPlotArea.Color.R, sbcPlotArea.Color.G, sbcPlotArea.Color.B, sbcPlotArea.Color.A);
            }
            if (sbcGridColor != null) {
                Trend.Plot.Grid.MajorLineColor = new ScottPlot.Color(sbcGridColor.Color.R, sbcGridColor.Color.G, sbcGridColor.Color.B, sbcGridColor.Color.A);
            }
            if (scFontColor != null) {
                labelStartDate.Foreground = scFontColor;
                labelDuration.Foreground = scFontColor;
                labelEndDate.Foreground = scFontColor;
                labelCursor.Foreground = scFontColor;
                ScottPlot.Color color = new ScottPlot.Color(scFontColor.Color.R, scFontColor.Color.G, scFontColor.Color.B, scFontColor.Color.A);
                // The colour is applied only when the bottom axis is a DateTimeXAxis. Any other
                // axis type keeps its colour.
                ScottPlot.AxisPanels.DateTimeXAxis ba = Trend.Plot.Axes.Bottom as ScottPlot.AxisPanels.DateTimeXAxis;
                if (ba != null) {
                    ba.Color(color);
                }
                // In multi-scale mode the left axis is not recoloured here. Only the single shared
                // left axis takes the font colour.
                if (!IsScaleEnabled) {
                    ScottPlot.AxisPanels.LeftAxis la = Trend.Plot.Axes.Left as ScottPlot.AxisPanels.LeftAxis;
                    if (la != null) {
                        la.Color(color);
                    }
                }
                // The font colour is stored here as well as being applied to the axes.
                axisColor = color;
            }
            // The plot is refreshed once after all changes are made, so the updates appear
            // together.
            Trend.Refresh();
        }
#endif

        /// <summary>
        /// Customize Trend parameters By Id
        /// </summary>
        public void CustomizeTrend(bool showPenArea, bool showPlay, bool showPause, bool showAddPen, bool showSingleMultiScale, bool showAdjustScale, bool showPensDatagrid, bool showZoomPositive, bool showZoomNegative, bool showCursorColor, bool showTag, bool showDescription, bool showSample, bool showLineStyle, bool showThickness, bool showPenColor, bool showInterpolated, bool showMin, bool showCursorValue, bool showMax, bool showReset, bool showMarker, bool showShowLegend, bool showHide, bool showSPC, bool showRemove, bool showTagValue, bool showTooltip, bool showLockYAxis, bool showFitToNow, bool showExportToCsv) {
            // Toolbar buttons and pen-grid columns are applied separately. showPenArea goes to the
            // column group.
            ApplyControlVisibility(showPlay, showPause, showAddPen, showSingleMultiScale, showAdjustScale, showPensDatagrid, showZoomPositive, showZoomNegative, showCursorColor, showTooltip, showLockYAxis, showFitToNow, showExportToCsv);
            ApplyColumnVisibility(showPenArea, showTag, showDescription, showSample, showLineStyle, showThickness, showPenColor, showInterpolated, showMin, showCursorValue, showMax, showReset, showMarker, showShowLegend, showHide, showSPC, showRemove, showTagValue);
        }
    }
}
