/*
 * Exposes a chart graph object to scripts as simple string, bool and method members, translating
 * script-friendly values such as alignment names and color names into the graph's configuration
 * and back. Each setter or update method raises the graph's UpdatingProperties flag, changes the
 * configuration, calls the graph's own refresh routine for the affected part, and then clears the
 * flag. Getters read straight from the graph's configuration and do not touch the flag.
 */
using Graphics.Objects.ChartObjects;
using System;
using System.ComponentModel;
using System.Drawing;
using WpfColor = System.Windows.Media.Color;
using WpfBrush = System.Windows.Media.Brush;
using WpfSolidColorBrush=System.Windows.Media.SolidColorBrush;
using WpfBrushConverter = System.Windows.Media.BrushConverter;
using SDColor = System.Drawing.Color;
using SDColorConverter = System.Drawing.ColorConverter;
using ChartObject = System.Windows.Controls.DataVisualization.Charting.Chart;
using ConfigSuite.Internationalization;
using Kernel.Messages;
using Kernel.Helpers;
using ConfigSuite.ProjectSettings;
using Graphics.Editors.ChartEditor;
using Graphics.Utils.Structures;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace Graphics.Objects.ScriptObjects
{
    public class ScriptChart : ScriptAbstracGObject, IChart
    {
        /// Internal settings
        readonly GAbstractGraph Graph;

        /// Constructor
        public ScriptChart(GAbstractGraph gObject) : base(gObject)
        {
            // Kept as the concrete graph type so members can reach its title, config, format and
            // refresh methods.
            Graph = gObject;
        }

        #region Properties

        /// Chart title
        public string Title
        {
            // Returns the stored expression text, not whatever text the rendered chart currently
            // shows.
            get { return Graph.Title.Expression; }
            set {
                Graph.UpdatingProperties = true;

                Graph.Title.Expression = value;
                // The live chart control's title is written directly only when the title is a
                // language entry and the component really is a Chart; otherwise only the
                // expression is stored.
                if (Graph.Title.IsLanguage && Graph.Component is ChartObject)
                    ((ChartObject)Graph.Component).Title = value;

                Graph.UpdatingProperties = false;
            }
        }

        /// Chart title alignment
        public string TitleHorizontalAlignment
        {
            get
            {
                // Index 0 is Center, 1 is Left and 2 is Right; any other index also reads back as
                // "Center".
                switch (Graph.TitleHorizontalAlignment.SelectedIndex)
                {
                    case 1: return "Left";
                    case 2: return "Right";
                    default: return "Center";
                }
            }
            set
            {
                // A null value is ignored silently, with no log entry and the flag left untouched.
                if (value == null)
                    return;

                Graph.UpdatingProperties = true;

                // Matching is case-insensitive, so "left", "Left" and "LEFT" all select index 1.
                string titleHorizontalAlignment = value.ToUpper();
                switch (titleHorizontalAlignment)
                {
                    case "LEFT": Graph.TitleHorizontalAlignment.SelectedIndex = 1; break;
                    case "RIGHT": Graph.TitleHorizontalAlignment.SelectedIndex = 2; break;
                    case "CENTER": Graph.TitleHorizontalAlignment.SelectedIndex = 0; break;
                    // An unrecognised name logs an error naming the graph and its document and
                    // leaves the index unchanged, but the title style is still refreshed below.
                    default:
                        var message = new MessageData(
                            string.Format(StringTable.TitleHorizontalAlignment_InvalidValue, Graph.Name.Text),
                                Graph.ParentDocument.Name);
                        Logger.Log(MessageSeverity.Error, message);
                        break;
                }

                Graph.updateTitleStyle();
                Graph.UpdatingProperties = false;
            }
        }

        /// Background color
        public string BackgroundColor
        {
            get
            {
                try
                {
                    WpfBrushConverter converter = new WpfBrushConverter();
                    // The brush is turned into a string by the WPF converter and then parsed as a
                    // System.Drawing color.
                    string name = converter.ConvertToString(Graph.Config.BackgroundColor.SelectedBrush);

                    SDColor color = (SDColor)new SDColorConverter().ConvertFromString(name);
                    // Only a named color yields its name; an unnamed color or any exception during
                    // conversion falls through to the empty string.
                    if (color.IsNamedColor)
                        return color.Name;
                }
                catch (Exception) { }

                return "";
            }
            set
            {
                try
                {
                    Graph.UpdatingProperties = true;

                    // The existing brush is cast to a solid brush and its Color is overwritten in
                    // place rather than being replaced; the value is parsed by the WPF
                    // BrushConverter, so forms like "Red" or "#FF0000" are accepted.
                    WpfBrushConverter converter = new WpfBrushConverter();
                    ((WpfSolidColorBrush)Graph.Config.BackgroundColor.SelectedBrush).Color = (converter.ConvertFromString(value) as WpfSolidColorBrush).Color;

                    // If conversion or the cast throws, this line is skipped and the catch
                    // below swallows the exception and resets UpdatingProperties.
                    Graph.UpdatingProperties = false;
                }
                catch (Exception) { Graph.UpdatingProperties = false; }
            }
        }

        /// Plot area color
        public string PlotAreaColor
        {
            get
            {
                try
                {
                    WpfBrushConverter converter = new WpfBrushConverter();
                    string name = converter.ConvertToString(Graph.Config.PlotAreaColor.SelectedBrush);

                    SDColor color = (SDColor)new SDColorConverter().ConvertFromString(name);
                    if (color.IsNamedColor)
                        return color.Name;
                }
                catch (Exception) { }

                return "";
            }
            set
            {
                try
                {
                    Graph.UpdatingProperties = true;

                    // A frozen brush cannot be modified, so it is swapped for an unfrozen solid
                    // brush of the same color before the in-place color change below.
                    if (Graph.Config.PlotAreaColor.SelectedBrush.IsFrozen)
                        Graph.Config.PlotAreaColor.SelectedBrush = new WpfSolidColorBrush(((WpfSolidColorBrush)Graph.Config.PlotAreaColor.SelectedBrush).Color);

                    WpfBrushConverter converter = new WpfBrushConverter();
                    ((WpfSolidColorBrush)Graph.Config.PlotAreaColor.SelectedBrush).Color = ((WpfSolidColorBrush)converter.ConvertFromString(value)).Color;

                    // The plot area style is rebuilt from the updated brush so the chart picks up
                    // the new color.
                    Graph.createPlotAreaStyle(Graph.Config.PlotAreaColor.SelectedBrush);

                    // As with BackgroundColor, an exception thrown above is swallowed by the catch,
                    // which resets UpdatingProperties.
                    Graph.UpdatingProperties = false;
                }
                catch (Exception) { Graph.UpdatingProperties = false; }
            }
        }

        /// Show grids visibility
        public bool ShowGridBorder {
            get { return Graph.Config.ShowGridBorder.Value; }
            set {
                Graph.UpdatingProperties = true;
                // The value is stored first and then read back from config to drive the grid
                // border refresh.
                Graph.Config.ShowGridBorder.Value = value;
                Graph.updateGridBorder(Graph.Config.ShowGridBorder.Value);
                Graph.UpdatingProperties = false;
            }
        }
        
        /// <summary>
        /// This method allows the user to set the Title Font Format.
        /// </summary>
        /// <param name="family">Font Family name.</param>
        /// <param name="size">Font Size.</param>
        /// <param name="isBold">Bold Flag</param>
        /// <param name="isItalic">Italic Flag</param>
        public void UpdateTitleFormat(string family, int size, bool isBold, bool isItalic)
        {
            // All four font fields are set before either refresh runs, so the preview and the
            // title style both see the complete new format.
            Graph.UpdatingProperties = true;
            Graph.TitleFormat.Family = family;
            Graph.TitleFormat.Size = size;
            Graph.TitleFormat.Bold = isBold;
            Graph.TitleFormat.Italic = isItalic;
            Graph.UpdatePreview();
            Graph.updateTitleStyle();
            Graph.UpdatingProperties = false;
        }

        /// <summary>
        /// This method allows the user to set the Legend Font Format.
        /// </summary>
        /// <param name="family">Font Family name.</param>
        /// <param name="size">Font Size.</param>
        /// <param name="isBold">Bold Flag</param>
        /// <param name="isItalic">Italic Flag</param>
        public void UpdateLegendFormat(string family, int size, bool isBold, bool isItalic)
        {
            // Same sequence as UpdateTitleFormat, but applied to the legend format and finished
            // with a legend refresh.
            Graph.UpdatingProperties = true;
            Graph.LegendFormat.Family = family;
            Graph.LegendFormat.Size = size;
            Graph.LegendFormat.Bold = isBold;
            Graph.LegendFormat.Italic = isItalic;
            Graph.UpdatePreview();
            Graph.updateLegend();
            Graph.UpdatingProperties = false;
        }

        /// <summary>
        /// This method allows the user to set the Legend Size.
        /// </summary>
        /// <param name="width">width.</param>
        /// <param name="height">height.</param>
        public void UpdateLegendSize(double width, double height)
        {
            // Width and height are written before the refresh calls, so the legend is redrawn once
            // with both new dimensions.
            Graph.UpdatingProperties = true;
            Graph.LegendSize.Width.Value = width;
            Graph.LegendSize.Height.Value = height;
            Graph.UpdatePreview();
            Graph.updateLegend();
            Graph.UpdatingProperties = false;
        }
        #endregion
    }
}
