using System;
using System.Collections.Generic;
using ConfigSuite.AttributeHelper;
namespace Graphics.Objects.Trend
{
    public partial class Pena : Microsoft.Research.DynamicDataDisplay.IPena, System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.INotifyPropertyChanging, System.ICloneable, System.IComparable, System.IDisposable, Kernel.Tag.IEventHandler
    {
        #region init

#if false // repeat of Pena.3.2.cs
        [System.ComponentModel.Browsable(false)]
        public bool InitialShowLegend
        {
            get { return this.isLocked; }
        }
        [System.ComponentModel.Browsable(false)]
        public bool InitialSpcMin
        {
            get { return this.isSelectedForEdit; }
        }
        [System.ComponentModel.Browsable(false)]
        public bool InitialSpcMax
        {
            get { return this.autoScale2; }
        }
        [System.ComponentModel.Browsable(false)]
        public bool InitialSpcAvg
        {
            get { return this.isRecording; }
        }
        [System.ComponentModel.Browsable(false)]
        public bool InitialSpcDev
        {
            get { return this.isRealtime; }
        }
        [System.ComponentModel.Browsable(false)]
        public int InitialSpcDevSigma
        {
            get { return this.historyLength; }
        }
#endif
        #endregion

        #region public properties
#if false // repeat of Pena.3.2.cs
        public bool IsValidTag
        {
            // A null or an empty tag name both count as no tag.
            get { return !string.IsNullOrEmpty(this.tagName); }
        }

        public bool IsEnabledField
        {
            get
            {
                return showMarkers;
            }
            set
            {
                // Notification is raised only on an actual change, so setting the same value again
                // is silent.
                if (showMarkers != value)
                {
                    showMarkers = value;
                    SetChanged("IsEnabledField");
                }
            }
        }
        public bool IsTagEditEnabled
        {
            get
            {
                return autoScale;
            }
            set
            {
                autoScale = value;
            }
        }
        public int NumberOfDecimals
        {
            get { return pointCount; }
            set { pointCount = value; }
        }
#endif
        #endregion

        #region Trend
#if false // repeat of Pena.3.2.cs
        public Microsoft.Research.DynamicDataDisplay.ScaleRestriction Scale
        {
            get { return this.scaleRestriction; }
        }
        public Microsoft.Research.DynamicDataDisplay.Viewport2D Viewport
        {
            get { return this.viewport; }
        }
        public Microsoft.Research.DynamicDataDisplay.DataSources.ObservableTimeWindowedDatePointDataSource Source
        {
            get { return this.dataSource; }
        }

        public List<Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional.ITimedDataPoint> PointsToAdd
        {
            get { return this.dataPoints; }
        }

        public void ResetPointsToAdd()
        {
            // Clearing keeps the same list instance, so a caller already holding PointsToAdd sees
            // it emptied rather than holding a stale list.
            if (this.dataPoints != null)
            {
                dataPoints.Clear();
            }
            else
            {
                this.dataPoints = new List<Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional.ITimedDataPoint>();
            }
        }

        public bool CanHandleMouseAction
        {
            get
            {
                // Without a data source, mouse actions are allowed.
                if (this.dataSource != null)
                {
                    return this.dataSource.CanHandleMouseAction;
                }

                return true;
            }
        }

        public string Sample
        {
            get
            {
                // The interpolated sample draws sloped segments, while the other draws horizontal
                // and vertical steps, previewing how values are joined.
                return this.IsInterpol ? "m 0,15 L 5,5 L 10,10 L 15,0" :
                    "M 0,15 L 5,15 5,5 15,5 15,15 20,15";
            }

        }

        public List<string> LineStyleSource
        {
            get
            {
                if (this.labels == null)
                {
                    // The order of these labels fixes what each IndexLineStyle value means. It
                    // must match the branches in LineStyle.
                    this.labels = new List<string>() { "___", "- -", "_.", "_..", "..." };
                }

                return this.labels;
            }
        }

        [AttributeDescription("Description_PenaLineStyle")]
        public System.Windows.Media.DashStyle LineStyle
        {
            get
            {
                string result = LineStyleSource[this.IndexLineStyle];
                if (result == "__")
                {
                    return System.Windows.Media.DashStyles.Solid;
                }
                else if (result == "- -")
                {
                    return System.Windows.Media.DashStyles.Dash;
                }
                else if (result == "_.")
                {
                    return System.Windows.Media.DashStyles.DashDot;
                }
                else if (result == "_..")
                {
                    return System.Windows.Media.DashStyles.DashDotDot;
                }
                else if (result == "...")
                {
                    return System.Windows.Media.DashStyles.Dot;
                }

                return System.Windows.Media.DashStyles.Solid;
            }
        }

        public int IndexLineStyle
        {
            // A stored -1 reads as 0, so it selects the first LineStyleSource entry. Values other
            // than -1 must lie in 0..4, or the list lookup in LineStyle throws
            // ArgumentOutOfRangeException.
            get { return this.indexLineStyle2 == -1 ? 0 : this.indexLineStyle2; }
            set
            {
                if (indexLineStyle2 != value)
                {
                    // During undo/redo the field is written without SetChanging/SetChanged, so
                    // restoring a value raises no change notification.
                    if (InUndoRedo)
                    {
                        this.indexLineStyle2 = value;
                    }
                    else
                    {
                        this.SetChanging("IndexLineStyle");
                        this.indexLineStyle2 = value;
                        this.SetChanged("IndexLineStyle");
                    }
                }
            }
        }

        public List<string> MarkerSource
        {
            get
            {
                if (this.markerOptions == null)
                {
                    // The order must match the indexLineMarker branches in MarkerType: none,
                    // circle, triangle.
                    this.markerOptions = new List<string>() { ConfigSuite.Internationalization.StringTable.TrendPenaDlg_MarkerNone,
                        ConfigSuite.Internationalization.StringTable.TrendPenaDlg_MarkerCircle,
                        ConfigSuite.Internationalization.StringTable.TrendPenaDlg_MarkerTriangle };
                }

                return this.markerOptions;
            }
        }

        public Microsoft.Research.DynamicDataDisplay.PointMarkers.PointMarker MarkerType
        {
            get
            {
                if (IsHide)
                {
                    return null;
                }

                if (this.markerOptions == null)
                {
                    this.markerOptions = new List<string>() { ConfigSuite.Internationalization.StringTable.TrendPenaDlg_MarkerNone,
                        ConfigSuite.Internationalization.StringTable.TrendPenaDlg_MarkerCircle,
                        ConfigSuite.Internationalization.StringTable.TrendPenaDlg_MarkerTriangle };
                }

                // The index follows the MarkerSource order: 0 is "none", 1 is a circle and 2 is a
                // triangle. Any other value falls through to the invisible circle at the end.
                var index = this.indexLineMarker;

                // "None" still yields a transparent, zero-size marker. Only a hidden pen gets
                // null.
                if (index == 0)
                {
                    var circle0 = new Microsoft.Research.DynamicDataDisplay.PointMarkers.CirclePointMarker();
                    circle0.Fill = System.Windows.Media.Brushes.Transparent;
                    circle0.Size = 0;
                    return circle0;
                }
                else if (index == 2)
                {
                    var trianlge2 = new Microsoft.Research.DynamicDataDisplay.PointMarkers.TrianglePointMarker();
                    trianlge2.Fill = PenColor;
                    // Marker size grows with line thickness. For example, Thickness 3 gives a size
                    // of 7.
                    trianlge2.Size = 2 * Thickness + 1;
                    return trianlge2;
                }
                else if (index == 1)
                {
                    var circle1 = new Microsoft.Research.DynamicDataDisplay.PointMarkers.CirclePointMarker();
                    circle1.Fill = PenColor;
                    circle1.Size = 2 * Thickness + 1;
                    return circle1;
                }

                var circle = new Microsoft.Research.DynamicDataDisplay.PointMarkers.CirclePointMarker();
                circle.Fill = System.Windows.Media.Brushes.Transparent;
                circle.Size = 0;
                return circle;
            }
        }

        public int IndexMarkerType
        {
            get { return this.indexLineMarker; }
            set
            {
                if (indexLineMarker != value)
                {
                    // As with IndexLineStyle, undo/redo writes the field and returns without
                    // raising change notification.
                    if (InUndoRedo)
                    {
                        this.indexLineMarker = value;
                        return;
                    }

                    this.SetChanging("IndexMarkerType");
                    this.indexLineMarker = value;
                    this.SetChanged("IndexMarkerType");
                }
            }
        }

        public event DataSourceChangedDelegate DataSourceChanged;
        public void OnDataSourceChanged(DataSourceChangedArgs args)
        {
            // The delegate is copied first so that a handler removed between the null check and
            // the call cannot cause a null invocation.
            var handle = DataSourceChanged;
            if (handle != null)
            {
                handle(args);
            }
        }
#endif

        #endregion

        #region methods

#if false // repeat of Pena.3.2.cs
        public void InitializeSource(Microsoft.Research.DynamicDataDisplay.ChartPlotter plotter, TimeSpan initialDuration, DateTime initialDate)
        {
            // The plotter must not be null. Calling this again replaces the data source with a
            // new, empty one, and pending points are not moved across.
            this.viewport = plotter.Viewport;
            this.dataSource = new Microsoft.Research.DynamicDataDisplay.DataSources.ObservableTimeWindowedDatePointDataSource(initialDuration, initialDate);
            // X is the point's TimeSpan in seconds and Y is the raw value. For example, a TimeSpan
            // of 1:30 plots at x = 90.
            this.dataSource.SetXYMapping(point => new System.Windows.Point(point.TimeSpan.TotalSeconds, point.Value));
            this.dataSource.SetXMapping(point => point.TimeSpan.TotalSeconds);
            this.dataSource.SetYMapping(point => point.Value);
        }
        public void UpdateIsEnabled()
        {
            if (IsEnabled == false)
            {
                // The IsTagEditEnabled setter raises no notification itself, so SetChanged is
                // called here. When the pen is enabled, nothing changes.
                IsTagEditEnabled = true;
                SetChanged("IsTagEditEnabled");
            }
        }
#endif
        public bool HasChanged(Microsoft.Research.DynamicDataDisplay.IPena pen)
        {
            // Returns true at the first setting that differs, so the order of the checks does not
            // change the result. The pen argument must not be null.
            if (this.SPC_StandardDeviation != pen.SPC_StandardDeviation)
            {
                return true;
            }

            if (this.SPC_Average != pen.SPC_Average)
            {
                return true;
            }

            if (this.SPC_Max != pen.SPC_Max)
            {
                return true;
            }

            if (this.SPC_Min != pen.SPC_Min)
            {
                return true;
            }

            if (this.LineStyle != pen.LineStyle)
            {
                return true;
            }

            if (this.Thickness != pen.Thickness)
            {
                return true;
            }

            if (this.PenColor != pen.PenColor)
            {
                return true;
            }

            if (this.Description != pen.Description)
            {
                return true;
            }

            if (this.Tag != pen.Tag)
            {
                return true;
            }

            if (this.Spc_StandardDeviationSigmaIndex != pen.Spc_StandardDeviationSigmaIndex)
            {
                return true;
            }

            return false;
        }
        public void CopyValues(Microsoft.Research.DynamicDataDisplay.IPena copyFrom)
        {
        }
        #endregion

    }//class Pena

} //namespace Graphics.Objects.Trend
