/*
 * Keeps the trend control in step with its editable settings objects by reacting to their change
 * and changing notifications. OnSettingsPropertyChanged identifies the sender and copies the new
 * values onto suiteTrend, its trendObject or containerGrid, then records the change with
 * SetChanged. For InitialDate and EndDate it writes the trend's dates back into the bound tags,
 * but at most once in any 700 ms window. ProcessPropertyChanging uses the same sender checks to
 * announce changes before they happen through SetChanging, and passes anything it does not
 * recognise to the base class.
 */
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace Graphics.Objects
{
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Checks run in order and each branch returns or stops, so a notification is handled by
        /// exactly one branch; senders matched by none go to base.ProcessPropertyChanged.
        /// </summary>
        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Without a component there is nothing to update, so every notification is ignored.
            if (_component == null)
            {
                return;
            }

            if (e.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }

            if (sender == trendDefinitions)
            {
                // These selection and visibility properties are not layout settings, so they
                // neither touch the trend nor mark the object changed; ProcessPropertyChanging
                // skips the same four names.
                if (e.PropertyName == "SelectedItem"
                    || e.PropertyName == "SelectedIndex"
                    || e.PropertyName == "GroupBoxVisibility"
                    || e.PropertyName == "AllowColumnConfig")
                {
                    return;
                }

                // All layout values are copied on every qualifying change, whichever single
                // property actually changed.
                suiteTrend.trendObject.ToolbarGridPosition = TrendDefinitions.ToolbarGridIndex;
                suiteTrend.trendObject.ShowToolbar = TrendDefinitions.ShowToolbar;
                suiteTrend.trendObject.TrendGridPosition = TrendDefinitions.TrendGridIndex;
                suiteTrend.trendObject.TimestampAreaGridPosition = TrendDefinitions.TimestampAreaGridIndex;
                suiteTrend.trendObject.ShowTimestampArea = TrendDefinitions.ShowTimestampArea;
                suiteTrend.trendObject.PenAreaGridPosition = TrendDefinitions.PenAreaGridIndex;
                suiteTrend.trendObject.ShowPenArea = TrendDefinitions.ShowPenArea;
                suiteTrend.trendObject.ShowMultipleScales = TrendDefinitions.ShowMultipleScales;

                SetChanged("TrendDefinitions");

                // Changes to additional pens mark the object changed but do not rebuild the
                // preview.
                if (e.PropertyName != "LimitAdditionalPens" && e.PropertyName != "AdditionalPens")
                {
                    this.UpdatePreview();
                }
                return;
            }

            if (e.PropertyName == "InitialDate")
            {
                if (initialDateTag == null)
                {
                    return;
                }

                // The tag is written only when it differs from the trend and more than 700 ms have
                // passed since the endTime field was last set. For example, a change 300 ms after
                // a write is not copied to the tag. When the values already match, only the
                // timestamp is refreshed, which also delays the next write.
                if (initialDateTag.ValueDateTime != suiteTrend.trendObject.InitialDate)
                {
                    if (endTime < DateTime.Now.AddMilliseconds(-700))
                    {
                        initialDateTag.Value = suiteTrend.trendObject.InitialDate;
                        endTime = DateTime.Now;
                    }
                }
                else
                {
                    endTime = DateTime.Now;
                }
                return;
            }

            if (e.PropertyName == "EndDate")
            {
                if (endDateTag == null)
                {
                    return;
                }

                // Uses the same 700 ms rule as InitialDate, timed with lastEndDateUpdate.
                if (endDateTag.ValueDateTime == suiteTrend.trendObject.EndDate)
                {
                    lastEndDateUpdate = DateTime.Now;
                }
                else if (lastEndDateUpdate < DateTime.Now.AddMilliseconds(-700))
                {
                    endDateTag.Value = suiteTrend.trendObject.EndDate;
                    lastEndDateUpdate = DateTime.Now;
                }
                return;
            }

            // Both the trend and its container grid take the new size, and base processing still
            // runs for Size.
            if (sender == Size)
            {
                suiteTrend.Width = Size._Width;
                suiteTrend.Height = Size._Height;
                containerGrid.Width = Size._Width;
                containerGrid.Height = Size._Height;
                base.ProcessPropertyChanged(sender, e);
            }
            else if (sender == backgroundBrush)
            {
                suiteTrend.Background = backgroundBrush.SelectedBrush;
                // Applies the brush's animated background, if it has one, to the same element that
                // received the brush.
                backgroundBrush.CreateGifBackground(suiteTrend);
                SetChanged("Background");
            }
            else if (sender == backgroundBrush.Expression)
            {
                // A non-dynamic expression leaves the background unchanged, but the change is
                // still recorded.
                if (backgroundBrush.IsDynamic)
                {
                    // A null conversion result keeps the current background and leaves
                    // DynamicChanged unset.
                    Brush b = backgroundBrush.ConvertToBrush(true);
                    if (b != null && suiteTrend != null)
                    {
                        suiteTrend.Background = b;
                        backgroundBrush.DynamicChanged = true;
                    }
                }
                SetChanged("Background.Expression");
            }
            else if (sender == plotAreaBrush)
            {
                suiteTrend.trendObject.Plotter.CentralGrid.Background = plotAreaBrush.SelectedBrush;
                plotAreaBrush.CreateGifBackground(suiteTrend.trendObject.Plotter.CentralGrid);
                SetChanged("PlotAreaBrush");
            }
            else if (sender == plotAreaBrush.Expression)
            {
                if (plotAreaBrush.IsDynamic)
                {
                    Brush b = plotAreaBrush.ConvertToBrush(true);
                    // Every level of the path to CentralGrid is checked, because any of them may
                    // not exist yet.
                    if (b != null
                        && suiteTrend != null
                        && suiteTrend.trendObject != null
                        && suiteTrend.trendObject.Plotter != null)
                    {
                        suiteTrend.trendObject.Plotter.CentralGrid.Background = b;
                        plotAreaBrush.DynamicChanged = true;
                    }
                }
                SetChanged("PlotAreaBrush.Expression");
            }
            else if (sender == numberOfDecimals)
            {
                SetChanged("NumberOfDecimals");
            }
            else if (sender == trendShownSettings)
            {
                // The arguments are positional, so their order must match the parameter order of
                // CustomizeTrend. Pen-area visibility comes from TrendDefinitions, not
                // TrendShownSettings.
                suiteTrend.trendObject.CustomizeTrend(this.TrendDefinitions.ShowPenArea,
                    TrendShownSettings.ShowPlay.Value, TrendShownSettings.ShowPause.Value, TrendShownSettings.ShowAddPen.Value,
                    TrendShownSettings.ShowSingleMultiScale.Value, TrendShownSettings.ShowAdjustScale.Value,
                    TrendShownSettings.ShowPensDatagrid.Value, TrendShownSettings.ShowZoomPositive.Value,
                    TrendShownSettings.ShowZoomNegative.Value, TrendShownSettings.ShowCursorColor.Value,
                    TrendShownSettings.ShowTag.Value, TrendShownSettings.ShowDescription.Value,
                    TrendShownSettings.ShowSample.Value, TrendShownSettings.ShowLineStyle.Value,
                    TrendShownSettings.ShowThickness.Value, TrendShownSettings.ShowPenColor.Value,
                    TrendShownSettings.ShowInterpolated.Value, TrendShownSettings.ShowMin.Value,
                    TrendShownSettings.ShowCursorValue.Value, TrendShownSettings.ShowMax.Value,
                    TrendShownSettings.ShowReset.Value, TrendShownSettings.ShowMarker.Value, TrendShownSettings.ShowShowLegend.Value,
                    TrendShownSettings.ShowHide.Value, TrendShownSettings.ShowSPC.Value,
                    TrendShownSettings.ShowRemove.Value, TrendShownSettings.ShowTagValue.Value);
                SetChanged("TrendShownSettings");
            }
            else
            {
                base.ProcessPropertyChanged(sender, e);
            }
        }

        /// <summary>
        /// Announces an upcoming change under a key chosen from the sender, using the same sender
        /// checks as OnSettingsPropertyChanged.
        /// </summary>
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == trendDefinitions)
            {
                if (e.PropertyName == "SelectedItem"
                    || e.PropertyName == "SelectedIndex"
                    || e.PropertyName == "GroupBoxVisibility"
                    || e.PropertyName == "AllowColumnConfig")
                {
                    return;
                }
                else
                {
                    base.SetChanging("TrendDefinitions");
                }
            }
            else if (obj == trendShownSettings)
            {
                base.SetChanging("TrendShownSettings");
            }
            else if (obj == backgroundBrush || obj == backgroundBrush.Expression)
            {
                base.SetChanging("TRBackground");
            }
            else if (obj == plotAreaBrush || obj == plotAreaBrush.Expression)
            {
                base.SetChanging("TRPlotAreaBrush");
            }
            else if (obj == numberOfDecimals)
            {
                // For numberOfDecimals this calls SetChanged, not SetChanging.
                SetChanged("INumberOfDecimals");
            }
            else
            {
                base.ProcessPropertyChanging(obj, e);
            }
        }
    }
}
