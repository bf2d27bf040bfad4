/*
 * Repairs a chart configuration after deserialization and wires up its change notifications.
 * OnDeserialized replaces any null collection or property object with a default, so stored data
 * that lacks newer members still loads into a complete object, and it rebuilds the series'
 * category values when they are missing. SetNotificationChanges then subscribes this object to the
 * series collection, to each series and to every chart property object. It dereferences those
 * objects directly, so it relies on them being non-null, as OnDeserialized leaves most of them.
 * InUndoRedo pushes its flag down to the nested categories and series.
 */
using System;
using Kernel.Helpers;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using WPFHelpers.Collections;
using ConfigSuite.RuntimeConfiguration;

namespace Editors.PropertyObjects
{
    public partial class PropChartConfig : AbstractPropertyContainer, IComparable, ICloneable, IDisposable, IDataErrorInfo, IScreenTagProperty
    {
        /// <summary>
        /// Getting reads only this object's field. Setting also copies the value to each current
        /// category and each series, so nested items see the same undo/redo state.
        /// </summary>
        public override bool InUndoRedo
        {
            get { return m_bInUndoRedo; }
            set
            {
                m_bInUndoRedo = value;
                foreach (var item in Categories)
                    item.InUndoRedo = m_bInUndoRedo;
                foreach (var item in Series)
                    item.InUndoRedo = m_bInUndoRedo;
            }
        }

        /// <summary>
        /// Base implementation always returns false. Derived chart types can override it because it
        /// is virtual.
        /// </summary>
        public virtual bool IsCategoryInteger()
        {
            return false;
        }

        /// <summary>
        /// Runs after the serializer has filled in the fields. Any member still null at this point
        /// gets a default value here, so later code such as SetNotificationChanges can use it
        /// without null checks.
        /// </summary>
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            if (Categories == null)
                Categories = new PHIObservableCollectionWpf<ChartValue>();
            if (Series == null)
                Series = new PHIObservableCollectionWpf<Serie>();
            // Only the first series is tested, so if it already has category values, no series is
            // rebuilt. For example, with 3 categories, 2 series and a first series holding 0
            // category values, UpdateSerie runs for both series. If either collection is empty,
            // nothing is rebuilt.
            if (Categories.Count > 0 && Series.Count > 0 && Series[0].CategoryValues.Count == 0)
            {
                foreach (var item in Series)
                    UpdateSerie(item);
            }
            // Boolean display options that were not stored default to false.
            if (m_bShowLine == null)
                m_bShowLine = new PropBool { Value = false };
            if (m_bHistoricalData == null)
                m_bHistoricalData = new PropBool { Value = false };
            // When no initial point count was stored, it defaults to -1.
            if (m_iInitialPointsCount == null)
                m_iInitialPointsCount = new PropEditInt { Value = -1 };
            if (showMarkers == null)
                showMarkers = new PropBool { Value = false };
            if (m_bShowGridBorder == null)
                m_bShowGridBorder = new PropBool { Value = false };
            if (m_bShowVerticalLines == null)
                m_bShowVerticalLines = new PropBool { Value = false };
            if (m_bShowHorizontalLines == null)
                m_bShowHorizontalLines = new PropBool { Value = false };
            // Axis, title and legend brushes default to black. Background and plot-area brushes
            // default to transparent.
            if (axisColor == null)
            {
                axisColor = new PropBrush();
                axisColor.SelectedBrush = System.Windows.Media.Brushes.Black;
            }
            if (backgroundColor == null)
            {
                backgroundColor = new PropBrush();
                backgroundColor.SelectedBrush = System.Windows.Media.Brushes.Transparent;
            }
            if (plotAreaColor == null)
            {
                plotAreaColor = new PropBrush();
                plotAreaColor.SelectedBrush = System.Windows.Media.Brushes.Transparent;
            }
            if (titleColor == null)
            {
                titleColor = new PropBrush();
                titleColor.SelectedBrush = System.Windows.Media.Brushes.Black;
            }
            if (legendColor == null)
            {
                legendColor = new PropBrush();
                legendColor.SelectedBrush = System.Windows.Media.Brushes.Black;
            }
            // When no historical range was stored, it defaults to the hour before load time up to
            // load time. Both combo indexes start at 0 and both tag names are empty.
            if (_historicalDataDates == null)
                _historicalDataDates = new PropEditDateTime
                {
                    StartDate = DateTime.Now.AddHours(-1),
                    EndDate = DateTime.Now,
                    IndexCBStart = 0,
                    IndexCBEnd = 0,
                    TagNameStartDate = string.Empty,
                    TagNameEndDate = string.Empty
                };
        }

        /// <summary>
        /// Handlers attach only to series present when this runs. The loop does not reach series
        /// added afterwards.
        /// </summary>
        public virtual void SetNotificationChanges()
        {
            _series.RegisterOnCollectionChanged(this.series_CollectionChanged);
            _series.RegisterOnPropertyChanging(this.series_PropertyChanging);
            foreach (var item in _series)
            {
                item.RegisterOnPropertyChanged(serie_PropertyChanged);
                item.RegisterOnPropertyChanging(serie_PropertyChanging);
                item.RegisterGetScreenTags(serie_GetScreenTags);
            }

            // Property-changing handlers are attached only when the object is not already
            // subscribed and the program is not in runtime mode. The property-changed handlers
            // below are attached in every case, so calling this twice registers them again.
            if (!(IsSubscribed || Program.IsRuntime))
            {
                m_bShowLine.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
                m_bHistoricalData.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
                showMarkers.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
                _chartType.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
                m_iInitialPointsCount.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
                m_bShowGridBorder.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
                m_bShowVerticalLines.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
                m_bShowHorizontalLines.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
                backgroundColor.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
                plotAreaColor.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
                axisColor.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
                titleColor.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
                legendColor.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
                _historicalDataDates.RegisterOnPropertyChanging(this.ProcessPropertyChanging);
            }
            // The same fourteen property objects are wired here, each to ProcessPropertyChanged. A
            // property added to the chart needs a line in both groups to be tracked.
            m_bShowLine.RegisterOnPropertyChanged(ProcessPropertyChanged);
            m_bHistoricalData.RegisterOnPropertyChanged(this.ProcessPropertyChanged);
            showMarkers.RegisterOnPropertyChanged(this.ProcessPropertyChanged);
            _chartType.RegisterOnPropertyChanged(this.ProcessPropertyChanged);
            m_iInitialPointsCount.RegisterOnPropertyChanged(this.ProcessPropertyChanged);
            m_bShowGridBorder.RegisterOnPropertyChanged(this.ProcessPropertyChanged);
            m_bShowVerticalLines.RegisterOnPropertyChanged(this.ProcessPropertyChanged);
            m_bShowHorizontalLines.RegisterOnPropertyChanged(this.ProcessPropertyChanged);
            backgroundColor.RegisterOnPropertyChanged(this.ProcessPropertyChanged);
            plotAreaColor.RegisterOnPropertyChanged(this.ProcessPropertyChanged);
            axisColor.RegisterOnPropertyChanged(this.ProcessPropertyChanged);
            titleColor.RegisterOnPropertyChanged(this.ProcessPropertyChanged);
            legendColor.RegisterOnPropertyChanged(this.ProcessPropertyChanged);
            _historicalDataDates.RegisterOnPropertyChanged(this.ProcessPropertyChanged);
        }
    }
}
