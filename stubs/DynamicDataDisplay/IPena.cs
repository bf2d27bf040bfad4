// Stands in for DynamicDataDisplay (the vendor's fork): a pen of the trend, as the trend object draws and
// edits it (the program's Pena implements it).
using System;
using System.ComponentModel;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// Tells the pens that share one scale (single scale) that a pen's range changed.
    /// </summary>
    public delegate void updateAllScalesHandler(IPena penChanged, double minScale, double maxScale);

    public interface IPena : INotifyPropertyChanged
    {
        event updateAllScalesHandler updateAllScalesEvent;

        string Tag { get; set; }

        string Description { get; set; }

        bool Initialized { get; set; }

        double? Min { get; set; }

        double? Max { get; set; }

        double? CursorValue { get; set; }

        double Thickness { get; set; }

        SolidColorBrush PenColor { get; set; }

        DashStyle LineStyle { get; }

        int IndexLineStyle { get; set; }

        PointMarker MarkerType { get; }

        int IndexMarkerType { get; set; }

        bool IsInterpol { get; set; }

        bool ShowInLegend { get; set; }

        bool IsHide { get; set; }

        ObservableTimeWindowedDatePointDataSource Source { get; }

        ScaleRestriction Scale { get; }

        bool IsSpc { get; set; }

        bool SPC_Min { get; set; }

        bool SPC_Max { get; set; }

        bool SPC_Average { get; set; }

        bool SPC_StandardDeviation { get; set; }

        int Spc_StandardDeviationSigmaIndex { get; set; }

        double SpcMinValue { get; set; }

        double SpcMaxValue { get; set; }

        double SpcAvgValue { get; set; }

        double SpcDevValue { get; set; }

        double SpcDevPosValue { get; set; }

        double SpcDevNegValue { get; set; }

        double SpcCount { get; set; }

        void ResetMinMaxScale();

        /// <summary>
        /// Makes the pen that draws the given statistic (Min, Max, Average, StandardDeviationPositive,
        /// StandardDeviationNegative) of this pen, its source set up for the window.
        /// </summary>
        IPena CreateSpcPen(string type, double thickness, int indexLineStyle, ChartPlotter plotter, TimeSpan initialDuration, DateTime endDate);
    }
}
