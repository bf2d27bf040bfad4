/*
 * Holds the display and data-wiring properties of one trend pen: legend visibility, dash style,
 * point marker, read-only initial settings, and the viewport and windowed data source it plots
 * into. ShowInLegend, IndexLineStyle and IndexMarkerType share one setter pattern: return if the
 * value is unchanged, call SetChanging only outside undo/redo, assign, then call SetChanged.
 * IsHide overrides both ShowInLegend and MarkerType. Viewport and Source return whatever
 * InitializeSource last stored.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;

namespace Graphics.Objects.Trend {
    /// <summary>
    /// Handles one instance of a line in the trend
    /// </summary>
    public partial class Pena : IPena, System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.INotifyPropertyChanging, ICloneable, IComparable, IDisposable, Kernel.Tag.IEventHandler {

        #region Members

        /// <summary>
        /// The getter returns false whenever IsHide is true, but the setter still stores the value,
        /// so it takes effect again once IsHide turns false.
        /// </summary>
        public bool ShowInLegend {
            get {
                if (IsHide)
                    return false;
                return showInLegend;
            }
            set {
                if (showInLegend == value) return;

                if (!InUndoRedo) {
                    SetChanging("ShowInLegend");
                }
                showInLegend = value;
                SetChanged("ShowInLegend");
            }
        }

        /// <summary>
        /// These read-only snapshots are hidden from property grids by Browsable(false).
        /// InitialDescription reads the category field and InitialColor reads displayLabel.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string InitialDescription { get { return category; } }

        [System.ComponentModel.Browsable(false)]
        public int InitialLineStyle { get { return initialLineStyle; } }
        [System.ComponentModel.Browsable(false)]
        public double InitialThickness { get { return initialThickness; } }
        [System.ComponentModel.Browsable(false)]
        public string InitialColor { get { return displayLabel; } }
        [System.ComponentModel.Browsable(false)]
        public bool InitialInterpolate { get { return initialInterpolate; } }
        [System.ComponentModel.Browsable(false)]
        public int InitialMarker { get { return initialMarker; } }
        [System.ComponentModel.Browsable(false)]
        public bool InitialShowLegend { get { return initialShowLegend; } }
        [System.ComponentModel.Browsable(false)]
        public bool InitialSpcMin { get { return initialSpcMin; } }
        [System.ComponentModel.Browsable(false)]
        public bool InitialSpcMax { get { return initialSpcMax; } }
        [System.ComponentModel.Browsable(false)]
        public bool InitialSpcAvg { get { return initialSpcAvg; } }
        [System.ComponentModel.Browsable(false)]
        public bool InitialSpcDev { get { return initialSpcDev; } }
        [System.ComponentModel.Browsable(false)]
        public int InitialSpcDevSigma { get { return initialSpcDevSigma; } }

        public bool IsValidTag {
            // Whitespace-only tag text still counts as valid, because only null and empty are
            // rejected.
            get { return string.IsNullOrEmpty(tagText) == false; }
        }

        public bool IsEnabledField {
            get {
                return enabledFlag;
            }
            set {
                // Only SetChanged is raised here, with no SetChanging call before it.
                if (enabledFlag != value) {
                    enabledFlag = value;
                    SetChanged("IsEnabledField");
                }
            }
        }

        // Enables edit of the plotted tag
        public bool IsTagEditEnabled {
            get { return autoScale; }
            // This setter raises no notification. UpdateIsEnabled raises
            // SetChanged("IsTagEditEnabled") separately.
            set {
                if (autoScale != value) {
                    autoScale = value;
                }
            }
        }

        /// <summary>
        /// The value is stored in channelIndex and raises no change notification.
        /// </summary>
        public int NumberOfDecimals {
            get { return channelIndex; }
            set {
                if (channelIndex == value) return;
                channelIndex = value;
            }
        }

        public ScaleRestriction Scale { get { return scaleRestriction; } }
        public Viewport2D Viewport { get { return viewport; } }
        public ObservableTimeWindowedDatePointDataSource Source { get { return dataSource; } }

        /// <summary>
        /// This returns the list itself, which is null until ResetPointsToAdd first runs.
        /// </summary>
        public List<ITimedDataPoint> PointsToAdd { get { return dataPoints; } }
        /// <summary>
        /// An existing list is cleared in place, so callers holding it through PointsToAdd see it
        /// empty; a new list is created only when none exists.
        /// </summary>
        public void ResetPointsToAdd() {
            if (dataPoints != null)
                dataPoints.Clear();
            else
                dataPoints = new List<ITimedDataPoint>();
        }

        public bool CanHandleMouseAction {
            get {
                // With no data source yet, mouse actions are allowed.
                if (dataSource != null)
                    return dataSource.CanHandleMouseAction;
                else
                    return true;
            }
        }

        public string Sample {
            get {
                // These are WPF path-markup strings for a preview glyph: sloped segments when
                // interpolating, stair steps otherwise.
                if (IsInterpol)
                    return "m 0,15 L 5,5 L 10,10 L 15,0";
                else
                    return "M 0,15 L 5,15 5,5 15,5 15,15 20,15";
            }
        }

        public List<string> LineStyleSource {
            get {
                // The list order fixes the index mapping: 0 solid, 1 dash, 2 dash-dot, 3
                // dash-dot-dot, 4 dot.
                if (labels == null) {
                    labels = new List<string>() { "___", "- -", "_.", "_..", "...", };
                }
                return labels;
            }
        }

        [AttributeDescription("Description_PenaLineStyle")]
        public DashStyle LineStyle {
            get {
                // IndexLineStyle maps -1 to 0. For example, index 2 gives "_." and therefore
                // DashDot. An index outside 0–4 makes the list indexer throw
                // ArgumentOutOfRangeException.
                string lineStyle = LineStyleSource[IndexLineStyle];

                if (lineStyle == "___") {
                    return DashStyles.Solid;
                } else if (lineStyle == "- -") {
                    return DashStyles.Dash;
                } else if (lineStyle == "_.") {
                    return DashStyles.DashDot;
                } else if (lineStyle == "_..") {
                    return DashStyles.DashDotDot;
                } else if (lineStyle == "...") {
                    return DashStyles.Dot;
                } else
                    return DashStyles.Solid;
            }
        }

        public int IndexLineStyle {
            get {
                // Only the getter maps -1 to 0. The setter compares against the raw field, so
                // setting 0 while the field is -1 still raises notifications.
                if (indexLineStyle == -1) {
                    return 0;
                }
                return indexLineStyle;
            }
            set {
                if (indexLineStyle == value) return;

                if (!InUndoRedo) {
                    SetChanging("IndexLineStyle");
                }
                indexLineStyle = value;
                SetChanged("IndexLineStyle");
            }
        }

        public List<string> MarkerSource {
            get {
                // The localized names map index 0 to none, 1 to circle and 2 to triangle.
                if (legendItems == null) {
                    legendItems = new List<string>() {
                    StringTable.TrendPenaDlg_MarkerNone,
                    StringTable.TrendPenaDlg_MarkerCircle,
                    StringTable.TrendPenaDlg_MarkerTriangle,
                };
                }
                return legendItems;
            }
        }

        public PointMarker MarkerType {
            get {
                if (IsHide)
                    return new CirclePointMarker { Size = 0, Fill = Brushes.Transparent };

                if (legendItems == null) {
                    legendItems = new List<string>() {
                        StringTable.TrendPenaDlg_MarkerNone,
                        StringTable.TrendPenaDlg_MarkerCircle,
                        StringTable.TrendPenaDlg_MarkerTriangle,
                    };
                }

                // Each read builds a new marker sized 2*Thickness+1; for example, Thickness 2
                // gives size 5. Any index other than 1 or 2 yields the invisible zero-size marker.
                switch (IndexMarkerType) {
                    case 1: return new CirclePointMarker { Size = 2 * Thickness + 1, Fill = PenColor };
                    case 2: return new TrianglePointMarker { Size = 2 * Thickness + 1, Fill = PenColor };
                    default: return new CirclePointMarker { Size = 0, Fill = Brushes.Transparent };
                }
            }
        }

        public int IndexMarkerType {
            get {
                return indexLineMarker;
            }
            set {
                if (indexLineMarker == value)
                    return;

                if (!InUndoRedo) {
                    SetChanging("IndexMarkerType");
                }
                indexLineMarker = value;
                SetChanged("IndexMarkerType");
            }
        }

        public event DataSourceChangedDelegate DataSourceChanged {
            // Subscriptions are forwarded to the dataSourceChanged field that OnDataSourceChanged
            // invokes.
            add { dataSourceChanged += value; }
            remove { dataSourceChanged -= value; }
        }

        public void OnDataSourceChanged(DataSourceChangedArgs args) {
            // Nothing happens when no handler has subscribed.
            if (dataSourceChanged != null)
                dataSourceChanged(args);
        }

        public void InitializeSource(ChartPlotter plotter, TimeSpan initialDuration, DateTime initialDate) {
            // The viewport is taken from the plotter, and any earlier data source is replaced by a
            // new time-windowed one built from initialDuration and initialDate.
            viewport = plotter.Viewport;
            dataSource = new ObservableTimeWindowedDatePointDataSource(initialDuration, initialDate);
            // The mappings pass each point's X and Y through unchanged to plot coordinates, Y
            // values and X values.
            dataSource.SetXYMapping(p => new System.Windows.Point(p.X, p.Y));
            dataSource.SetYMapping(p => p.Y);
            dataSource.SetXMapping(p => p.X);
        }

        public void UpdateIsEnabled() {
            // This raises the notification that the IsTagEditEnabled setter omits, so bound
            // controls re-read it.
            SetChanged("IsTagEditEnabled");
        }

        #endregion
    }
}
