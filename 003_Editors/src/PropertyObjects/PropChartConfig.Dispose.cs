/*
 * Releases a chart configuration's owned objects when it is disposed. It disposes the chart type
 * first. For the series and category collections, it detaches this container's handlers from each
 * collection and from every item, disposes the items and drops the collections. Each single
 * setting property is detached from the shared change handlers and disposed. The tag bookkeeping
 * collections are emptied, the historical date object is disposed, and then base cleanup runs
 * once, guarded by the _disposed flag.
 */
using System;
using System.ComponentModel;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using WPFHelpers;
using WPFHelpers.Collections;

namespace Editors.PropertyObjects
{
    public partial class PropChartConfig : AbstractPropertyContainer, IComparable, ICloneable, IDisposable, IDataErrorInfo, IScreenTagProperty
    {
        /// <summary>
        /// Standard dispose pattern: disposing is true when called from Dispose(), so owned managed
        /// objects are released. When it is false, only base.Dispose(false) runs and the flag is
        /// set. A second call with either argument skips everything, because _disposed is already
        /// true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!_disposed)
            {
                if (disposing)
                {
                    // The chart type is disposed and its field nulled before any series or
                    // category is touched.
                    if (_chartType != null)
                    {
                        _chartType.Dispose();
                        _chartType = null;
                    }

                    if (_series != null)
                    {
                        // The collection-level handlers are detached first, so nulling the slots
                        // and clearing the list below no longer reaches series_CollectionChanged
                        // or series_PropertyChanging.
                        _series.UnregisterOnCollectionChanged(this.series_CollectionChanged);
                        _series.UnregisterOnPropertyChanging(this.series_PropertyChanging);
                        for (int i = 0; i < _series.Count; i++)
                        {
                            // Each series is detached from every per-item handler, including the
                            // screen-tag lookup, before it is disposed. Its slot is then nulled so
                            // the list holds no disposed object. With three series, three items
                            // are disposed and the list is then emptied.
                            _series[i].UnregisterOnPropertyChanged(this.serie_PropertyChanged);
                            _series[i].UnregisterOnPropertyChanging(this.serie_PropertyChanging);
                            _series[i].UnregisterRegisterGetScreenTags(this.serie_GetScreenTags);
                            _series[i].Dispose();
                            _series[i] = null;
                        }
                        _series.Clear();
                        _series = null;
                    }

                    if (_categories != null)
                    {
                        // Categories get the same treatment as series: collection handlers go
                        // first, then each item's handlers, then its disposal and slot reset.
                        _categories.UnregisterOnCollectionChanged(this.Categories_CollectionChanged);
                        _categories.UnregisterOnPropertyChanging(this.CategoriesChanging);
                        for (int i = 0; i < _categories.Count; i++)
                        {
                            _categories[i].UnregisterOnPropertyChanged(this.Category_PropertyChanged);
                            _categories[i].UnregisterOnPropertyChanging(this.PropertyChanged);
                            _categories[i].Dispose();
                            _categories[i] = null;
                        }
                        _categories.Clear();
                        _categories = null;
                    }

                    // Each setting property below is detached from the shared
                    // ProcessPropertyChanging and ProcessPropertyChanged handlers before it is
                    // disposed. The field is then set to null, so a null field marks a property
                    // that is already released.
                    if (m_bShowLine != null)
                    {
                        m_bShowLine.UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        m_bShowLine.UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        m_bShowLine.Dispose();
                        m_bShowLine = null;
                    }

                    if (m_bHistoricalData != null)
                    {
                        m_bHistoricalData.UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        m_bHistoricalData.UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        m_bHistoricalData.Dispose();
                        m_bHistoricalData = null;
                    }

                    if (_chartType != null)
                    {
                        _chartType.UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        _chartType.UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        _chartType.Dispose();
                        _chartType = null;
                    }

                    if (m_iInitialPointsCount != null)
                    {
                        m_iInitialPointsCount.UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        m_iInitialPointsCount.UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        m_iInitialPointsCount.Dispose();
                        m_iInitialPointsCount = null;
                    }

                    if (m_bShowGridBorder != null)
                    {
                        m_bShowGridBorder.UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        m_bShowGridBorder.UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        m_bShowGridBorder.Dispose();
                        m_bShowGridBorder = null;
                    }

                    if (m_bShowVerticalLines != null)
                    {
                        m_bShowVerticalLines.UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        m_bShowVerticalLines.UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        m_bShowVerticalLines.Dispose();
                        m_bShowVerticalLines = null;
                    }

                    if (m_bShowHorizontalLines != null)
                    {
                        m_bShowHorizontalLines.UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        m_bShowHorizontalLines.UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        m_bShowHorizontalLines.Dispose();
                        m_bShowHorizontalLines = null;
                    }

                    // The two tag collections are only emptied and dropped; no entry in them is
                    // disposed here.
                    if (m_dTagsToSubscribe != null)
                    {
                        m_dTagsToSubscribe.Clear();
                        m_dTagsToSubscribe = null;
                    }

                    if (m_dSubscribedTags != null)
                    {
                        m_dSubscribedTags.Clear();
                        m_dSubscribedTags = null;
                    }

                    // The historical date object is disposed directly; this method removes no
                    // handler from it.
                    if (_historicalDataDates != null)
                    {
                        _historicalDataDates.Dispose();
                        _historicalDataDates = null;
                    }
                }

                // Tell the parent to free its resources.
                base.Dispose(disposing);
            }
            // The flag is set outside the check, so it is also set on the Dispose(false) path.
            // Later calls then skip both the owned cleanup and base.Dispose.
            _disposed = true;
        }
    }
}
