/*
 * Turns an RChart's configuration and a prepared list of data series into a toolkit Chart whose
 * size, border, background, plot-area color, axis, legend and title colors, and grid-line
 * visibility follow that configuration. Update does all the work and can be called from the
 * constructor or again later. It keeps the axis and legend brushes and the two grid-line flags in
 * fields. UpdateLegendColor, UpdateGridLinesVisibility and the Loaded handler read those fields
 * again once the chart has been laid out.
 */
using ReportEditor.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using ConfigSuite;
using Memento;

namespace ReportEditor
{
    /// <summary>
    /// extendt Chart um die Eigenschaften, die mit der Steuerung erstellt wird
    /// </summary>
    public class MyChart : Chart
    {
        /// <summary>
        /// extendt Axes, damt das Feld in der XML-Datei nicht erscheint, da dort der Inhalt gesetzt wird
        /// </summary>
        [XmlIgnore]
        public new string Axes { get { return ""; } set { } }

        /// <summary>
        /// Read-only from outside; both brushes are assigned only in Update and are null until it
        /// has run.
        /// </summary>
        public System.Windows.Media.Brush AxisColor { get { return axisColor; } }
        public System.Windows.Media.Brush LegendColor { get { return legendColor; } }

        private System.Windows.Media.Brush axisColor;
        private System.Windows.Media.Brush legendColor;
    
        #region in Use
        /// <summary>
        /// Null until Update runs; UpdateGridLinesVisibility treats a null vertical flag as hidden
        /// and a null horizontal flag as shown.
        /// </summary>
        private bool? showVerticalLines;        
        private bool? showHorizontalLines;

        public System.Boolean? VerticalLines { get { return showVerticalLines; } }
        public System.Boolean? HorizontalLines { get { return showHorizontalLines; } }
        #endregion

        public MyChart()
        {
        }

        public MyChart(RChart rChart, List<System.Windows.Controls.DataVisualization.Charting.DataPointSeries> lSeries)
        {
            Update(rChart,lSeries);
        }

        public void Update(RChart rChart, List<System.Windows.Controls.DataVisualization.Charting.DataPointSeries> lSeries)
        {
            showVerticalLines = rChart.Config.ShowVerticalLines.Value;
            showHorizontalLines = rChart.Config.ShowHorizontalLines.Value;

            // Snapshot of the current axes, taken before the series are replaced, so they can be
            // restored further down if the chart is left with no axes at all.
            List<Axis> axisses = new List<Axis>();
            foreach (var v in base.ActualAxes)
            {
                axisses.Add((Axis)v);
            }

            base.Name = rChart.Name;
            base.Title = rChart.Title;

            // Begin and end are paired through the same IsInitialized test, so an already
            // initialized chart is updated without an init bracket.
            if (!base.IsInitialized) this.BeginInit();

            // Overrides the Title object assigned just above with its text.
            base.Title = rChart.Title.Text;            
            base.Width = rChart.Size._Width;
            base.Height = rChart.Size._Height;
            base.BorderThickness = rChart.Config.ShowGridBorder.Value ? new Thickness(1) : new Thickness(0);
            base.Background = rChart.Config.BackgroundColor.SelectedBrush;
            base.Foreground = rChart.Config.AxisColor.SelectedBrush;
            Style style = new Style { TargetType = typeof(Control) };
            style.Setters.Add(new Setter(Control.BackgroundProperty, rChart.Config.PlotAreaColor.SelectedBrush));
            base.PlotAreaStyle = style;
            // The series from any earlier Update are removed, so only the ones in lSeries remain.
            if (this.Series.Count > 0) this.Series.Clear();
            Action uiMethod = () =>
            {
                foreach (var item in lSeries)
                {
                    // The Contains check keeps a series instance that appears twice in lSeries
                    // from being added twice.
                    if (!this.Series.Contains(item)) this.Series.Add(item);
                }
            };
            // Runs synchronously on the dispatcher of the calling thread.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(uiMethod);


            // Farbe der Achsen
            axisColor = rChart.Config.AxisColor.SelectedBrush;

            // Farbe der Legende
            legendColor = rChart.Config.LegendColor.SelectedBrush;
            UpdateLegendColor();

            // EventHandler hinzufügen, um Änderungen beim Laden der Seite durchzuführen
            if (!RuntimeConfiguration.Program.IsRuntime && !axisColor.Equals(Brushes.Black))
                this.Loaded += new RoutedEventHandler(MyChart_Loaded);

            // Axes are restored from the snapshot only when the chart has neither actual nor
            // declared axes and the snapshot is not empty.
            if (base.ActualAxes.Count == 0 && base.Axes.Count == 0 && axisses.Count > 0)
            {
                foreach (var item in axisses) base.Axes.Add(item);
            }

            // Setzen der Farben für die Achsen
            foreach (IAxis v in base.ActualAxes)
            {
                ((Control)v).Foreground = axisColor;
            }
            UpdateGridLinesVisibility();

            if (!base.IsInitialized) this.EndInit();

            // A new TextBlock style is built instead of editing the existing one, because a style
            // already in use is sealed; every setter except Foreground is copied and TitleColor is
            // added as the foreground.
            if (base.TitleStyle != null && base.TitleStyle.Setters != null)
            {
                Style titleStyle = new Style(typeof(TextBlock));
                foreach (Setter set in base.TitleStyle.Setters)
                {
                    if (set.Property.Name != "Foreground")
                    {
                        titleStyle.Setters.Add(set);
                    }
                }
                titleStyle.Setters.Add(new Setter(TextBlock.ForegroundProperty, rChart.Config.TitleColor.SelectedBrush));
                base.TitleStyle = titleStyle;
            }
        }

        /// <summary>
        /// Setzen der Eigenschaften des Charts beim Laden
        /// </summary>
        public void MyChart_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateLegendColor();
            foreach (IAxis v in this.ActualAxes)
            {
                ((Control)v).Foreground = axisColor;
            }
            
            // die Gitterlinien müssen noch mal über die rChart-Eigenschaften durchlaufen werden,
            // da der Wert von MyChart selbst schon beim Start gesetzt werden muss (Steuerung lässt die Zeilen schon beim Start anzeigen)
            UpdateGridLinesVisibility();
            // Forces a layout pass so the new colors and grid-line settings show at once.
            this.UpdateLayout();
        }

        /// <summary>
        /// Setzen der Farben in der Legende
        /// </summary>
        public void UpdateLegendColor()
        {
            // für die Eigenschaften der Legende muss das Chart erst geladen werden
            this.UpdateLayout();
            // With no legend brush set, the legend items keep their current foreground.
            if (legendColor == null)
                return;
            foreach (var v in this.LegendItems)
            {
                ((LegendItem)v).Foreground = legendColor;
            }
        }

        /// <summary>
        /// Setzen der Sichtbarkeit für die Gitterlinien
        /// </summary>
        public void UpdateGridLinesVisibility()
        {
            // Only DisplayAxis instances have grid lines; other axis types are skipped.
            foreach (var v in this.ActualAxes)
            {
                Axis axis = (Axis)v;
                if (axis is DisplayAxis)
                {
                    // Vertikale Linien werden nur angezeigt, wenn die Eigenschaft gesetzt ist;
                    // horizontale Linien werden angezeigt, solange sie nicht ausgeschaltet sind
                    if (axis.Orientation == AxisOrientation.X)
                    {
                        Style newVerticalLinesStyle = new Style(typeof(Line));
                        newVerticalLinesStyle.Setters.Add(new Setter(Line.StrokeProperty, Brushes.Gray));
                        System.Windows.Controls.DataVisualization.Charting.DisplayAxis verticalAxis = (System.Windows.Controls.DataVisualization.Charting.DisplayAxis)axis;
                        // GetValueOrDefault() yields false for a null flag, so vertical lines are
                        // shown only when explicitly true.
                        verticalAxis.ShowGridLines = VerticalLines.GetValueOrDefault();
                        // With lines hidden the grid-line style is cleared to null; when shown,
                        // they are drawn in gray.
                        verticalAxis.GridLineStyle = VerticalLines.GetValueOrDefault() ? newVerticalLinesStyle : null;
                    }
                    else if (axis.Orientation == AxisOrientation.Y)
                    {
                        Style newHorizontalLinesStyle = new Style(typeof(Line));
                        newHorizontalLinesStyle.Setters.Add(new Setter(Line.StrokeProperty, Brushes.Gray));
                        System.Windows.Controls.DataVisualization.Charting.DisplayAxis horizontalAxis = (System.Windows.Controls.DataVisualization.Charting.DisplayAxis)axis;
                        // GetValueOrDefault(true) yields true for a null flag, so horizontal lines
                        // disappear only when explicitly false.
                        horizontalAxis.ShowGridLines = HorizontalLines.GetValueOrDefault(true);
                        horizontalAxis.GridLineStyle = HorizontalLines.GetValueOrDefault(true) ? newHorizontalLinesStyle : null;
                    }
                }
            }
        }
    }     
}
