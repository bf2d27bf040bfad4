using System;
using System.ComponentModel;
using System.Windows.Media;

using Microsoft.Research.DynamicDataDisplay;

using Kernel.Tag;
using Graphics.Helper;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;


namespace Graphics.Objects
{
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Routes a change raised by any sub-object of this trend element. The sender is matched by
        /// reference, so each check only fires for the exact instance held in its field. Nothing is
        /// done until _component is set.
        /// </summary>
        private void OnSubPropertyChanged(object a, PropertyChangedEventArgs b)
        {
            if (_component == null)
            {
                return;
            }
            if (b.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }

            // Pure selection and display state of the definitions editor is ignored here. Any
            // other change copies the whole layout onto the live chart and marks the element
            // changed.
            if (a == trendDefinitions)
            {
                if (b.PropertyName == "SelectedItem")
                {
                    return;
                }
                if (b.PropertyName == "SelectedIndex")
                {
                    return;
                }
                if (b.PropertyName == "GroupBoxVisibility")
                {
                    return;
                }
                if (b.PropertyName == "AllowColumnConfig")
                {
                    return;
                }
                if (b.PropertyName == "IsCommonPropertyEqual")
                {
                    return;
                }

                this.suiteTrendObject.trendObject.ToolbarGridPosition = TrendDefinitions.ToolbarGridIndex;
                this.suiteTrendObject.trendObject.ShowToolbar = TrendDefinitions.ShowToolbar;
                this.suiteTrendObject.trendObject.TrendGridPosition = TrendDefinitions.TrendGridIndex;
                this.suiteTrendObject.trendObject.TimestampAreaGridPosition = TrendDefinitions.TimestampAreaGridIndex;
                this.suiteTrendObject.trendObject.ShowTimestampArea = TrendDefinitions.ShowTimestampArea;
                this.suiteTrendObject.trendObject.PenAreaGridPosition = TrendDefinitions.PenAreaGridIndex;
                this.suiteTrendObject.trendObject.ShowPenArea = TrendDefinitions.ShowPenArea;
                this.suiteTrendObject.trendObject.ShowMultipleScales = TrendDefinitions.ShowMultipleScales;
                SetChanged("TrendDefinitions");

                // Pen-limit changes are applied and marked as changed above, but they skip the
                // preview refresh.
                if (b.PropertyName == "LimitAdditionalPens")
                {
                    return;
                }
                if (b.PropertyName == "AdditionalPens")
                {
                    return;
                }
                UpdatePreview();
                return;
            }

            // The date checks are matched by property name alone, from whichever sender reaches
            // this point. That sender is anything other than trendDefinitions, which has already
            // returned.
            if (b.PropertyName == "InitialDate")
            {
                if (initialDateTag == null)
                {
                    return;
                }
                // Writes the chart's start date back to the bound tag at most once per 700 ms. For
                // example, if the last write was at 10:00:00.500, changes before 10:00:01.200 are
                // dropped and the tag keeps its older value.
                if (initialDateTag.ValueDateTime != this.suiteTrendObject.trendObject.InitialDate)
                {
                    if (lastRefreshTime < DateTime.Now.AddMilliseconds(-700))
                    {
                        initialDateTag.Value = this.suiteTrendObject.trendObject.InitialDate;
                        lastRefreshTime = DateTime.Now;
                    }
                }
                else
                {
                    // The tag already matches the chart, so the throttle window is restarted. The
                    // next differing change within 700 ms is then also dropped.
                    lastRefreshTime = DateTime.Now;
                }
                return;
            }
            if (b.PropertyName == "EndDate")
            {
                if (endDateTag == null)
                {
                    return;
                }
                if (endDateTag.ValueDateTime != this.suiteTrendObject.trendObject.EndDate)
                {
                    // Same 700 ms throttle as the start date, but timed by createdAt instead of
                    // lastRefreshTime. The two dates are therefore throttled independently of each
                    // other.
                    if (createdAt < DateTime.Now.AddMilliseconds(-700))
                    {
                        endDateTag.Value = this.suiteTrendObject.trendObject.EndDate;
                        createdAt = DateTime.Now;
                    }
                }
                else
                {
                    createdAt = DateTime.Now;
                }
                return;
            }

            // The chart control and the active grid are resized together. The change is then also
            // passed to the base class so it can run its own size handling.
            if (a == Size)
            {
                suiteTrendObject.Width = Size._Width;
                suiteTrendObject.Height = Size._Height;
                activeGrid.Width = Size._Width;
                activeGrid.Height = Size._Height;
                base.ProcessPropertyChanged(a, b);
                return;
            }

            if (a == backgroundBrush)
            {
                suiteTrendObject.Background = backgroundBrush.SelectedBrush;
                this.backgroundBrush.CreateGifBackground(this.suiteTrendObject);
                SetChanged("Background");
                return;
            }
            // A dynamic background is only applied when the expression yields a brush. Either way
            // the element is marked changed.
            if (a == backgroundBrush.Expression)
            {
                if (backgroundBrush.IsDynamic)
                {
                    Brush brush = backgroundBrush.ConvertToBrush(true);
                    if (brush != null && suiteTrendObject != null)
                    {
                        suiteTrendObject.Background = brush;
                        backgroundBrush.DynamicChanged = true;
                    }
                }
                SetChanged("Background.Expression");
                return;
            }
            if (a == plotAreaBrush)
            {
                this.suiteTrendObject.trendObject.Plotter.CentralGrid.Background = plotAreaBrush.SelectedBrush;
                this.plotAreaBrush.CreateGifBackground(this.suiteTrendObject.trendObject.Plotter.CentralGrid);
                SetChanged("PlotAreaBrush");
                return;
            }
            if (a == plotAreaBrush.Expression)
            {
                if (plotAreaBrush.IsDynamic)
                {
                    Brush brush = plotAreaBrush.ConvertToBrush(true);
                    // The plot area sits several levels deep, so every link is checked before its
                    // background is set.
                    if (brush != null && suiteTrendObject != null && suiteTrendObject.trendObject != null && suiteTrendObject.trendObject.Plotter != null)
                    {
                        this.suiteTrendObject.trendObject.Plotter.CentralGrid.Background = brush;
                        plotAreaBrush.DynamicChanged = true;
                    }
                }
                SetChanged("PlotAreaBrush.Expression");
                return;
            }
            if (a == numberOfDecimals)
            {
                SetChanged("NumberOfDecimals");
                return;
            }
            // Every toolbar and pen-grid visibility flag is pushed at once, whichever single flag
            // changed. ShowPenArea is read from TrendDefinitions, not from the shown settings.
            // Each .Value is read directly.
            if (a == trendShownSettings)
            {
                suiteTrendObject.trendObject.CustomizeTrend(TrendDefinitions.ShowPenArea, TrendShownSettings.ShowPlay.Value, TrendShownSettings.ShowPause.Value, TrendShownSettings.ShowAddPen.Value, TrendShownSettings.ShowSingleMultiScale.Value, TrendShownSettings.ShowAdjustScale.Value, TrendShownSettings.ShowPensDatagrid.Value, TrendShownSettings.ShowZoomPositive.Value, TrendShownSettings.ShowZoomNegative.Value, TrendShownSettings.ShowCursorColor.Value, TrendShownSettings.ShowTag.Value, TrendShownSettings.ShowDescription.Value, TrendShownSettings.ShowSample.Value, TrendShownSettings.ShowLineStyle.Value, TrendShownSettings.ShowThickness.Value, TrendShownSettings.ShowPenColor.Value, TrendShownSettings.ShowInterpolated.Value, TrendShownSettings.ShowMin.Value, TrendShownSettings.ShowCursorValue.Value, TrendShownSettings.ShowMax.Value, TrendShownSettings.ShowReset.Value, TrendShownSettings.ShowMarker.Value, TrendShownSettings.ShowShowLegend.Value, TrendShownSettings.ShowHide.Value, TrendShownSettings.ShowSPC.Value, TrendShownSettings.ShowRemove.Value, TrendShownSettings.ShowTagValue.Value);
                SetChanged("TrendShownSettings");
                return;
            }
            base.ProcessPropertyChanged(a, b);
        }

#if false // repeat of GTrend.8.cs
        /// <summary>
        /// Raised before a sub-object changes so the element can record its prior state. The same
        /// definitions editor-state names ignored in OnSubPropertyChanged are ignored here too.
        /// </summary>
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == trendDefinitions)
            {
                if (e.PropertyName == "SelectedItem")
                {
                    return;
                }
                if (e.PropertyName == "SelectedIndex")
                {
                    return;
                }
                if (e.PropertyName == "GroupBoxVisibility")
                {
                    return;
                }
                if (e.PropertyName == "AllowColumnConfig")
                {
                    return;
                }
                SetChanging("TrendDefinitions");
            }
            else if (obj == trendShownSettings)
            {
                SetChanging("TrendShownSettings");
            }
            else if (obj == backgroundBrush)
            {
                // The brush and its expression share one key, so a change to either is recorded
                // under the same name.
                SetChanging("TRBackground");
            }
            else if (obj == backgroundBrush.Expression)
            {
                SetChanging("TRBackground");
            }
            else if (obj == plotAreaBrush)
            {
                SetChanging("TRPlotAreaBrush");
            }
            else if (obj == plotAreaBrush.Expression)
            {
                SetChanging("TRPlotAreaBrush");
            }
            else if (obj == numberOfDecimals)
            {
                // SetChanged is called here, where the other branches call SetChanging.
                SetChanged("INumberOfDecimals");
            }
            else
            {
                base.ProcessPropertyChanging(obj, e);
            }
        }
#endif
    }
}
