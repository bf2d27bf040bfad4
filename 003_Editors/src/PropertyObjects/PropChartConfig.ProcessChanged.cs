/*
 * Detaches this chart configuration from change notifications, and turns changes in its setting
 * objects into change reports of its own. UnsetNotificationChanges covers the series and category
 * collections, every element they currently hold, and each individual setting object.
 * ProcessPropertyChanged finds the sender by reference and reports a fixed property name for it
 * through SetChanged. A chart type change also refreshes visibility state and clears the selected
 * series. Any other sender is forwarded under its own property name, unless that name is in a
 * short list of excluded names.
 */
using System.ComponentModel;
using System.Windows;
using WPFHelpers.Collections;

using Kernel.Helpers;

namespace Editors.PropertyObjects
{
    public partial class PropChartConfig : AbstractPropertyContainer
    {
        #region IPropertyContainer Members

        /// <summary>
        /// Each removal builds a new delegate to the same handler method; every subscription to
        /// changed and changing events is taken down in turn.
        /// </summary>
        public virtual void UnsetNotificationChanges()
        {
            _series.UnregisterOnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.series_CollectionChanged));
            _series.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.series_PropertyChanging));
            // Only elements in _series at the moment of the call are detached. Each serie also
            // loses its screen-tag callback as well as its two property handlers.
            foreach (Serie element in _series)
            {
                element.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.serie_PropertyChanged));
                element.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.serie_PropertyChanging));
                element.UnregisterRegisterGetScreenTags(new Serie.GetScreenTagsHandler(this.serie_GetScreenTags));
            }
            _categories.UnregisterOnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.Categories_CollectionChanged));
            _categories.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.CategoriesChanging));
            // Categories are handled like series, but each element is detached from
            // Category_PropertyChanged and PropertyChanged rather than the shared setting
            // handlers.
            foreach (ChartValue element in _categories)
            {
                element.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.Category_PropertyChanged));
                element.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.PropertyChanged));
            }
            // The scalar setting objects all share ProcessPropertyChanged and
            // ProcessPropertyChanging, so each one is detached from both.
            m_bShowLine.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            m_bShowLine.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            m_bHistoricalData.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            m_bHistoricalData.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            _chartType.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            _chartType.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            m_iInitialPointsCount.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            m_iInitialPointsCount.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            m_bShowGridBorder.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            m_bShowVerticalLines.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            m_bShowHorizontalLines.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            backgroundColor.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            plotAreaColor.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            axisColor.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            titleColor.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            legendColor.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            m_bShowGridBorder.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            m_bShowVerticalLines.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            m_bShowHorizontalLines.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            backgroundColor.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            plotAreaColor.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            axisColor.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            titleColor.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            legendColor.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            showMarkers.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            showMarkers.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            _historicalDataDates.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            _historicalDataDates.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
        }

        /// <summary>
        /// sender is typed object, so each == below compares references, and the first match wins.
        /// The event's own PropertyName is ignored for a matched sender. For example, when
        /// m_bHistoricalData raises a change, "HistoricalData" is reported, whatever e.PropertyName
        /// holds.
        /// </summary>
        public virtual void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == m_bShowLine)
            {
                SetChanged("ShowLine");
            }
            else if (sender == m_bHistoricalData)
            {
                SetChanged("HistoricalData");
            }
            else if (sender == m_bShowGridBorder)
            {
                SetChanged("ShowGridBorder");
            }
            else if (sender == m_bShowVerticalLines)
            {
                SetChanged("ShowVerticalLines");
            }
            else if (sender == m_bShowHorizontalLines)
            {
                SetChanged("ShowHorizontalLines");
            }
            else if (sender == showMarkers)
            {
                SetChanged("ShowMarkers");
            }
            else if (sender == axisColor)
            {
                SetChanged("AxisColor");
            }
            else if (sender == backgroundColor)
            {
                SetChanged("BackgroundColor");
            }
            else if (sender == plotAreaColor)
            {
                SetChanged("PlotAreaColor");
            }
            else if (sender == titleColor)
            {
                SetChanged("TitleColor");
            }
            else if (sender == legendColor)
            {
                SetChanged("LegendColor");
            }
            else if (sender == _historicalDataDates)
            {
                SetChanged("HistoricalDataDates");
            }
            else if (sender == ChartType)
            {
                // The two visibility updates run before the selection is cleared, so the new chart
                // type is already reflected when SelectedSerie changes.
                UpdateColorVisibility();
                UpdateShowLineVisibility();

                // isGood is false only while SelectedSerie is being set to null, then restored.
                // Any code that reads it during that assignment sees false.
                isGood = false;
                SelectedSerie = null;
                isGood = true;

                // AxisName is reported alongside ChartType, so listeners are told about it after
                // every chart type change.
                SetChanged("ChartType");
                SetChanged("AxisName");
            }
            else if (e.PropertyName != "SelectedSerie"
                && e.PropertyName != "PieVisibility"
                && e.PropertyName != "SeriesIndex"
                && e.PropertyName != "SelectedIndex"
                && e.PropertyName != "ShowLineVisibility")
            {
                // An unmatched sender passes its own property name on, except for the five names
                // tested above. For example, "SelectedIndex" produces no report, while "Title"
                // leads to SetChanged("Title").
                SetChanged(e.PropertyName);
            }
        }
        #endregion
    }
}
