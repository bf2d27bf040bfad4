/*
 * Handles property-change notifications from the trend object's settings and applies each change
 * to the plot control held in plotObject. HandleTrendPropertyChanged first drops events that
 * arrive before a component exists, after disposal, or that only report common-property equality.
 * It then dispatches on the sender, covering the trend definitions, the size, the four colour
 * brushes and their expressions, the decimal and refresh settings, and the shown-buttons settings.
 * Most branches update plotObject and then call SetChanged with a name for the changed setting.
 * StartDate and EndDate changes flow the other way, copying the plot's dates into tags, and
 * anything unmatched goes to base.ProcessPropertyChanged.
 */
using ConfigSuite.AttributeHelper;
using Editors.PropertyObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel;
using Kernel.Logger;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static Graphics.Helper.EquationDefinitions;
using System.Runtime.Versioning;

namespace Graphics.Objects
{
    /// <summary>
    /// A <see cref="GTrendScottPlot"/> is an object to display a Trend (BarChart) in the graphical editor and runtime.
    /// </summary>
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region Methods

        /// <summary>
        /// Branch order matters: StartDate and EndDate are matched by property name for any sender
        /// other than trendDefinitions, so they are tested before the sender-specific branches.
        /// </summary>
        private void HandleTrendPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Without a component there is nothing to update, so the event is ignored.
            if (_component == null)
            {
                return;
            }
            if (disposed)
            {
                return;
            }
            // IsCommonPropertyEqual carries no setting of its own, so it never reaches any
            // handler, including the base one.
            if (e.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }
            if (sender == trendDefinitions)
            {
                // Selection, group-box visibility and column-config changes on the definitions are
                // ignored, so none of them reloads the plot or calls SetChanged.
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
                // At runtime, changes to the definitions are not applied to the plot here.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    return;
                }
                // The three flags are copied onto the plot first, so the LoadInfos call below can
                // read them back from plotObject.
                plotObject.ShowToolbar = TrendDefinitions.ShowToolbar;
                plotObject.ShowTimestampArea = TrendDefinitions.ShowTimestampArea;
                plotObject.ShowPenArea = TrendDefinitions.ShowPenArea;
                plotObject.LoadInfos(TrendDefinitions.ShowMultipleScales, plotObject.ShowToolbar, plotObject.ShowTimestampArea, plotObject.ShowPenArea);
                // SetChanged runs for every accepted definitions change, before the
                // change-specific plot update below.
                SetChanged("TrendDefinitions");
                // Only a change to ShowMultipleScales switches the scale layout and refreshes; a
                // change to InitialPens rebuilds the pens, and any other definitions change falls
                // through to UpdatePreview.
                if (e.PropertyName == "ShowMultipleScales")
                {
                    if (TrendDefinitions.ShowMultipleScales)
                    {
                        plotObject.ShowMultipleScales();
                    }
                    else
                    {
                        plotObject.ShowSingleScale();
                    }
                    plotObject.Refresh();
                }
                else if (e.PropertyName == "InitialPens")
                {
                    plotObject.UpdatePens();
                }
                else
                {
                    UpdatePreview();
                }
            }
            else if (e.PropertyName == "StartDate")
            {
                // Without a start-date tag the plot's new start date is not propagated and
                // lastRefreshTime stays unchanged.
                if (null != initialDateTag)
                {
                    // The tag is written only when its date differs from the plot's, so an equal
                    // value causes no redundant tag write.
                    if (initialDateTag.ValueDateTime != plotObject.StartDate)
                    {
                        initialDateTag.Value = plotObject.StartDate;
                    }
                    lastRefreshTime = DateTime.Now;
                }
            }
            else if (e.PropertyName == "EndDate")
            {
                // Same pattern as StartDate: the plot's end date is copied to endDateTag2 only
                // when it differs, and lastEndDateChange records when the change was seen.
                if (null != endDateTag2)
                {
                    if (endDateTag2.ValueDateTime != plotObject.EndDate)
                    {
                        endDateTag2.Value = plotObject.EndDate;
                    }
                    lastEndDateChange = DateTime.Now;
                }
            }
            else if (sender == Size)
            {
                // The plot takes the object's new width and height before the base class handles
                // the size change.
                plotObject.Width = Size._Width;
                plotObject.Height = Size._Height;
                base.ProcessPropertyChanged(sender, e);
            }
            else if (sender == backgroundBrush)
            {
                // UpdateBrushes always receives all four colours; the background is passed as any
                // Brush, while the other three are cast with as, so a brush that is not a
                // SolidColorBrush arrives as null.
                plotObject.UpdateBrushes(backgroundBrush.SelectedBrush, plotAreaBrush.SelectedBrush as SolidColorBrush, gridColorBrush.SelectedBrush as SolidColorBrush, fontColorBrush.SelectedBrush as SolidColorBrush);
                SetChanged("Background");
            }
            else if (sender == backgroundBrush.Expression)
            {
                // The expression result is applied only for a dynamic brush; for a static one only
                // the SetChanged call below runs.
                if (backgroundBrush.IsDynamic)
                {
                    // The converted brush replaces only the background argument, while the other
                    // three come from their SelectedBrush values.
                    Brush brush = backgroundBrush.ConvertToBrush(true);
                    if (brush != null && plotObject != null)
                    {
                        plotObject.UpdateBrushes(brush, plotAreaBrush.SelectedBrush as SolidColorBrush, gridColorBrush.SelectedBrush as SolidColorBrush, fontColorBrush.SelectedBrush as SolidColorBrush);
                        // DynamicChanged is set only when the conversion produced a brush and a
                        // plot exists.
                        backgroundBrush.DynamicChanged = true;
                    }
                }
                SetChanged("Background.Expression");
            }
            else if (sender == plotAreaBrush)
            {
                // The plot-area, grid and font branches follow the same pattern as the background:
                // the static branch resends all four SelectedBrush values, and the expression
                // branch substitutes its converted brush in its own position.
                plotObject.UpdateBrushes(backgroundBrush.SelectedBrush, plotAreaBrush.SelectedBrush as SolidColorBrush, gridColorBrush.SelectedBrush as SolidColorBrush, fontColorBrush.SelectedBrush as SolidColorBrush);
                SetChanged("PlotAreaBrush");
            }
            else if (sender == plotAreaBrush.Expression)
            {
                if (plotAreaBrush.IsDynamic)
                {
                    Brush brush = plotAreaBrush.ConvertToBrush(true);
                    if (brush != null && plotObject != null)
                    {
                        plotObject.UpdateBrushes(backgroundBrush.SelectedBrush, brush as SolidColorBrush, gridColorBrush.SelectedBrush as SolidColorBrush, fontColorBrush.SelectedBrush as SolidColorBrush);
                        plotAreaBrush.DynamicChanged = true;
                    }
                }
                SetChanged("PlotAreaBrush.Expression");
            }
            else if (sender == gridColorBrush)
            {
                plotObject.UpdateBrushes(backgroundBrush.SelectedBrush, plotAreaBrush.SelectedBrush as SolidColorBrush, gridColorBrush.SelectedBrush as SolidColorBrush, fontColorBrush.SelectedBrush as SolidColorBrush);
                SetChanged("GridColor");
            }
            else if (sender == gridColorBrush.Expression)
            {
                if (gridColorBrush.IsDynamic)
                {
                    Brush brush = gridColorBrush.ConvertToBrush(true);
                    if (brush != null && plotObject != null)
                    {
                        plotObject.UpdateBrushes(backgroundBrush.SelectedBrush, plotAreaBrush.SelectedBrush as SolidColorBrush, brush as SolidColorBrush, fontColorBrush.SelectedBrush as SolidColorBrush);
                        gridColorBrush.DynamicChanged = true;
                    }
                }
                SetChanged("GridColor.Expression");
            }
            else if (sender == fontColorBrush)
            {
                plotObject.UpdateBrushes(backgroundBrush.SelectedBrush, plotAreaBrush.SelectedBrush as SolidColorBrush, gridColorBrush.SelectedBrush as SolidColorBrush, fontColorBrush.SelectedBrush as SolidColorBrush);
                SetChanged("FontColor");
            }
            else if (sender == fontColorBrush.Expression)
            {
                if (fontColorBrush.IsDynamic)
                {
                    Brush brush = fontColorBrush.ConvertToBrush(true);
                    if (brush != null && plotObject != null)
                    {
                        plotObject.UpdateBrushes(backgroundBrush.SelectedBrush, plotAreaBrush.SelectedBrush as SolidColorBrush, gridColorBrush.SelectedBrush as SolidColorBrush, brush as SolidColorBrush);
                        fontColorBrush.DynamicChanged = true;
                    }
                }
                SetChanged("FontColor.Expression");
            }
            else if (sender == DecimalPlaces)
            {
                // Decimal places and refresh time are only marked as changed; nothing on the plot
                // is updated here.
                SetChanged("NumberOfDecimals");
            }
            else if (sender == refreshTime)
            {
                SetChanged("RefreshTime");
            }
            else if (sender == TrendShownSettings2)
            {
                // Pushes the pen-area flag from TrendDefinitions together with each button and
                // column visibility flag from TrendShownSettings to the plot in a single call.
                plotObject.CustomizeTrend(TrendDefinitions.ShowPenArea, TrendShownSettings.ShowPlay.Value, TrendShownSettings.ShowPause.Value, TrendShownSettings.ShowAddPen.Value, TrendShownSettings.ShowSingleMultiScale.Value, TrendShownSettings.ShowAdjustScale.Value, TrendShownSettings.ShowPensDatagrid.Value, TrendShownSettings.ShowZoomPositive.Value, TrendShownSettings.ShowZoomNegative.Value, TrendShownSettings.ShowCursorColor.Value, TrendShownSettings.ShowTag.Value, TrendShownSettings.ShowDescription.Value, TrendShownSettings.ShowSample.Value, TrendShownSettings.ShowLineStyle.Value, TrendShownSettings.ShowThickness.Value, TrendShownSettings.ShowPenColor.Value, TrendShownSettings.ShowInterpolated.Value, TrendShownSettings.ShowMin.Value, TrendShownSettings.ShowCursorValue.Value, TrendShownSettings.ShowMax.Value, TrendShownSettings.ShowReset.Value, TrendShownSettings.ShowMarker.Value, TrendShownSettings.ShowShowLegend.Value, TrendShownSettings.ShowHide.Value, TrendShownSettings.ShowSPC.Value, TrendShownSettings.ShowRemove.Value, TrendShownSettings.ShowTagValue.Value, TrendShownSettings.ShowTooltipButton.Value, TrendShownSettings.ShowLockYAxis.Value, TrendShownSettings.ShowFitToNow.Value, TrendShownSettings.ShowExportToCsv.Value);
                SetChanged("TrendShownSettings");
            }
            else
            {
                // Any sender not matched above, including the base object's own properties, is
                // handled by the base class.
                base.ProcessPropertyChanged(sender, e);
            }
        }

        #endregion Methods
    }
}
