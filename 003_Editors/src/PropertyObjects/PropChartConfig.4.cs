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
        /// Detaches this chart from every setting, series and category it listens to, so a released
        /// chart no longer reacts to or reports their changes. Each handler removed here must match
        /// one added when listening starts, or the editor keeps receiving updates from a chart it
        /// has let go.
        /// </summary>
        public virtual void UnsetNotificationChanges()
        {
            _series.UnregisterOnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.series_CollectionChanged));
            _series.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.series_PropertyChanging));
            // Series items are detached one by one because unsubscribing from the collection does
            // not reach handlers attached to its elements.
            foreach (Serie element in _series)
            {
                element.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.serie_PropertyChanged));
                element.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.serie_PropertyChanging));
                // The screen tag callback is removed as well, so series no longer call back into
                // this chart for tags.
                element.UnregisterRegisterGetScreenTags(new Serie.GetScreenTagsHandler(this.serie_GetScreenTags));
            }
            _categories.UnregisterOnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.Categories_CollectionChanged));
            _categories.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.CategoriesChanging));
            // Categories are detached item by item for the same reason as series.
            foreach (ChartValue element in _categories)
            {
                element.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.Category_PropertyChanged));
                element.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.PropertyChanged));
            }
            m_bShowLine.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            m_bShowLine.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            m_bHistoricalData.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            m_bHistoricalData.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            _chartType.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            _chartType.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            m_iInitialPointsCount.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            m_iInitialPointsCount.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            m_bShowGridBorder.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            // Changed and changing handlers are removed in separate passes here; both must be
            // removed for each setting, and the order between them does not matter.
            m_bShowVerticalLines.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            m_bShowHorizontalLines.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            rX8wRwbvsC6.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            eVqwRQ4NNf3.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            W3FwRd3Rnby.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            A4swRJRnv81.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            EYcwRujtD8n.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            m_bShowGridBorder.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            m_bShowVerticalLines.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            m_bShowHorizontalLines.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            rX8wRwbvsC6.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            eVqwRQ4NNf3.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            W3FwRd3Rnby.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            A4swRJRnv81.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            EYcwRujtD8n.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            GQCwRH4X0ac.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            GQCwRH4X0ac.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            klWwRjo7B9o.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            klWwRjo7B9o.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
        }

        /// <summary>
        /// Maps the setting that raised the event to the property name reported to the editor.
        /// Settings are matched by reference, so each sender must be the same instance held in its
        /// field.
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
            else if (sender == GQCwRH4X0ac)
            {
                SetChanged("ShowMarkers");
            }
            else if (sender == W3FwRd3Rnby)
            {
                SetChanged("AxisColor");
            }
            else if (sender == rX8wRwbvsC6)
            {
                SetChanged("BackgroundColor");
            }
            else if (sender == eVqwRQ4NNf3)
            {
                SetChanged("PlotAreaColor");
            }
            else if (sender == A4swRJRnv81)
            {
                SetChanged("TitleColor");
            }
            else if (sender == EYcwRujtD8n)
            {
                SetChanged("LegendColor");
            }
            else if (sender == klWwRjo7B9o)
            {
                SetChanged("HistoricalDataDates");
            }
            else if (sender == ChartType)
            {
                UpdateColorVisibility();
                UpdateShowLineVisibility();

                // The flag is cleared while the selected series is reset and set again afterwards,
                // so the reset happens with the flag off; the flag must be restored even though
                // the selection is now null.
                V0ZwRpkltDu = false;
                SelectedSerie = null;
                V0ZwRpkltDu = true;

                SetChanged("ChartType");
                // The axis name is reported along with the chart type, so the editor refreshes it
                // after a type change.
                SetChanged("AxisName");
            }
            else if (e.PropertyName != "SelectedSerie"
                && e.PropertyName != "PieVisibility"
                && e.PropertyName != "SeriesIndex"
                && e.PropertyName != "SelectedIndex"
                && e.PropertyName != "ShowLineVisibility")
            {
                SetChanged(e.PropertyName);
            }
        }
        #endregion
    }
}
