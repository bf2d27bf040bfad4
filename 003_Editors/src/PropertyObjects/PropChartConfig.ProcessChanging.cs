/*
 * Keeps a chart configuration's pending-change notifications in step with its sub-objects. The
 * RemovingChangingCategory setter pushes a new value down to every item in Series and then reports
 * the change once through SetChanged. ProcessPropertyChanging handles change-pending events from
 * the container's parts. It identifies the source either by reference to one of the container's
 * own property objects or by the event's PropertyName. It forwards a matching name to SetChanging
 * unless InUndoRedo is set.
 */
using System.ComponentModel;
using Editors;
using Kernel.Helpers;

namespace Editors.PropertyObjects
{
    public partial class PropChartConfig : AbstractPropertyContainer, IScreenTagProperty
    {
        #region Properties

        /// <summary>
        /// Flag that this setter copies to each series in Series whenever it takes a new value.
        /// </summary>
        public bool RemovingChangingCategory
        {
            get { return _removingChangingCategory; }
            set
            {
                // Assigning the current value again does nothing: no series is touched and no
                // change is reported.
                if (_removingChangingCategory != value)
                {
                    _removingChangingCategory = value;
                    // Series are updated before SetChanged runs, so by the time the change is
                    // reported every series already holds the new value.
                    foreach (var item in Series)
                    {
                        item.RemovingChangingCategory = _removingChangingCategory;
                    }
                    SetChanged("RemovingChangingCategory");
                }
            }
        }

        #endregion Properties

        #region Events handlers

        /// <summary>
        /// Branches are tested in order and at most one runs. The first five match the sender by
        /// reference, the next group matches only PropertyName, and the axis and colour objects are
        /// matched by reference after all name tests. Some branches return and some fall through,
        /// but nothing follows the chain, so both end the method the same way.
        /// </summary>
        public virtual void ProcessPropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            if (sender == m_bShowLine)
            {
                // Every branch carries the same InUndoRedo guard: while it is true, a recognised
                // event is consumed without any SetChanging call.
                if (!InUndoRedo)
                    SetChanging("ShowLine");
                return;
            }
            else if (sender == m_bHistoricalData)
            {
                if (!InUndoRedo)
                    SetChanging("HistoricalData");
                return;
            }
            else if (sender == showMarkers)
            {
                if (!InUndoRedo)
                    SetChanging("ShowMarkers");
                return;
            }
            else if (sender == _chartType)
            {
                if (!InUndoRedo)
                    SetChanging("ChartType");
                return;
            }
            else if (sender == axisColor)
            {
                if (!InUndoRedo)
                    SetChanging("AxisColor");
                return;
            }
            else if (e.PropertyName == "AutoValueAxis")
            {
                // From here on the sender is not checked, so any source raising a changing event
                // with this PropertyName is reported under the same name.
                if (!InUndoRedo)
                    SetChanging("AutoValueAxis");
                return;
            }
            else if (e.PropertyName == "MinAxisX")
            {
                if (!InUndoRedo)
                    SetChanging("MinAxisX");
            }
            else if (e.PropertyName == "MaxAxisX")
            {
                if (!InUndoRedo)
                    SetChanging("MaxAxisX");
            }
            else if (e.PropertyName == "IntervalAxisX")
            {
                if (!InUndoRedo)
                    SetChanging("IntervalAxisX");
            }
            else if (e.PropertyName == "MinAxisY")
            {
                if (!InUndoRedo)
                    SetChanging("MinAxisY");
            }
            else if (e.PropertyName == "MaxAxisY")
            {
                if (!InUndoRedo)
                    SetChanging("MaxAxisY");
            }
            else if (e.PropertyName == "IntervalAxisY")
            {
                if (!InUndoRedo)
                    SetChanging("IntervalAxisY");
            }
            else if (e.PropertyName == "ShowCategoriesAsInt")
            {
                if (!InUndoRedo)
                    SetChanging("ShowCategoriesAsInt");
            }
            else if (e.PropertyName == "RoundValues")
            {
                if (!InUndoRedo)
                    SetChanging("RoundValues");
            }
            else if (e.PropertyName == "DecimalCount")
            {
                if (!InUndoRedo)
                    SetChanging("DecimalCount");
                return;
            }
            #region Axis
            else if (sender == m_bShowGridBorder)
            {
                // Reached only when no earlier reference or name test matched; for example, an
                // event from m_bShowGridBorder whose PropertyName is "DecimalCount" would already
                // have been reported as DecimalCount.
                if (!InUndoRedo)
                    SetChanging("ShowGridBorder");
            }
            else if (sender == m_bShowVerticalLines)
            {
                if (!InUndoRedo)
                    SetChanging("ShowVerticalLines");
            }
            else if (sender == m_bShowHorizontalLines)
            {
                if (!InUndoRedo)
                    SetChanging("ShowHorizontalLines");
            }
            else if (sender == backgroundColor)
            {
                if (!InUndoRedo)
                    SetChanging("BackgroundColor");
            }
            else if (sender == plotAreaColor)
            {
                if (!InUndoRedo)
                    SetChanging("PlotAreaColor");
            }
            else if (sender == titleColor)
            {
                if (!InUndoRedo)
                    SetChanging("TitleColor");
            }
            else if (sender == legendColor)
            {
                if (!InUndoRedo)
                    SetChanging("LegendColor");
            }
            else if (sender == _historicalDataDates)
            {
                // An event that matches none of the branches is ignored, and SetChanging is not
                // called for it.
                if (!InUndoRedo)
                    SetChanging("HistoricalDataDates");
            }
            #endregion Axis
        }
        #endregion Events handlers
    }
}
