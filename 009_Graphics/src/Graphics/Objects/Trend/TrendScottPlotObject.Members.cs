/*
 * Binds the names that TrendScottPlotObject's partial pieces use to one set of fields and methods,
 * so every piece reads and writes the same state. Each alias is a ref-returning property, so
 * assigning through it writes the field it names: duration = x changes Duration2. The private
 * helper methods forward unchanged to the method that does the work, and several pairs land on the
 * same target. The nested classes carry the values a deferred call needs, so their fields must be
 * set before their method runs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ConfigSuite.ProjectSettings;
using ScottPlot;
using WPFHelpers.Converters;
using Color = ScottPlot.Color;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// The members TrendScottPlotObject's pieces use and none declares. TrendScottPlotObject.xaml.cs
    /// and the pieces of its version name the fields of TrendScottPlotObject.25.xaml.cs otherwise
    /// (isMultiScale for IsScaleEnabled, refreshTimer for WheelTimer, ...); those names, and the
    /// scrambled ones, are bound here to the fields of TrendScottPlotObject.25.xaml.cs. Methods the
    /// versions call under other names hand on to the one written; the small state holders the
    /// pieces create (DateRangeHolder, ClickState, ...) hand on to the methods of
    /// TrendScottPlotObject.18.2.xaml.cs that do their work.
    /// </summary>
    public partial class TrendScottPlotObject
    {
        /// <summary>
        /// This is a ref alias, not a copy. Reading it gives the field's current value, and
        /// assigning through it changes the field, so code using either name sees the same state.
        /// For example, isPanning = true sets isDragActive to true.
        /// </summary>
        private ref ExponentialToDoubleConverter exponentialConverter => ref exponentConverter;
        private ref Dictionary<int, string> axisLabels => ref LegendLabels;
        private ref bool isMultiScale => ref IsScaleEnabled;
        private ref System.Windows.Point lastMousePosition => ref LastMousePosition;
        private ref DateTime pendingStartDate => ref ViewStart;
        private ref DateTime endTime => ref ViewEnd;
        private ref string preparedPensTag => ref PreparedPensTag;
        private ref Color SelectedColor => ref cursorColor;
        private ref DispatcherTimer refreshTimer => ref WheelTimer;
        private ref int numberOfDecimals => ref decimalPlaces;
        private ref bool isPanning => ref isDragActive;
        private ref bool isCursorPlaced => ref isNearCursor;
        private ref Dictionary<string, string> colorAliases => ref colorNamesByArgb;
        private ref TimeSpan duration => ref Duration2;
        private ref string durationText => ref dateFormat;
        private ref DateTime currentEndDate => ref endDate;

        /// <summary>
        /// The values a pen's history is read in: the plot's width in pixels times the project's
        /// trend points multiplier (none before the plot is laid out).
        /// </summary>
        public double GetBucketsNumber()
        {
            // Returns 0 while Trend is null or has no measured width yet. Example: an ActualWidth
            // of 800 and a multiplier of 1.5 give 1200. The product is returned as a double
            // without rounding.
            if (Trend == null || Trend.ActualWidth <= 0)
                return 0;
            return Trend.ActualWidth * ProjectSettingsHandler.TrendPointsMultipliersDouble;
        }

        /// <summary>
        /// LoadHistoryAsync and RefreshHistoryAsync both return the same MonitorTagHistorySync
        /// task, so loading and refreshing do identical work.
        /// </summary>
        private Task LoadHistoryAsync()
        {
            return MonitorTagHistorySync();
        }

        private Task RefreshHistoryAsync()
        {
            return MonitorTagHistorySync();
        }

        /// <summary>
        /// ShowTooltip and FillTooltip both pass the mouse point to UpdateHoverLabel.
        /// </summary>
        private void ShowTooltip(System.Windows.Point mousePoint)
        {
            UpdateHoverLabel(mousePoint);
        }

        private void FillTooltip(System.Windows.Point mousePoint)
        {
            UpdateHoverLabel(mousePoint);
        }

        private void RestoreAxisLimits()
        {
            ApplyAxisLimits();
        }

        private bool IsPointInDataRect(System.Windows.Point point)
        {
            return IsInsideDataArea(point);
        }

        /// <summary>
        /// ApplyLegendPosition and UpdateLegendPosition both call SetLegendAlignment with the same
        /// number.
        /// </summary>
        private void ApplyLegendPosition(int legendPosition)
        {
            SetLegendAlignment(legendPosition);
        }

        private void UpdateLegendPosition(int legendPosition)
        {
            SetLegendAlignment(legendPosition);
        }

        private void ApplyControlVisibility(bool playButton, bool pauseButton, bool addPenButton, bool scaleButton, bool autoScaleButton, bool dataGridButton,
            bool zoomInButton, bool zoomOutButon, bool cursorsButton, bool tooltipButton, bool yLockButton, bool fitToNowButton, bool exportButton)
        {
            // The thirteen flags are passed on by position, so their order must match
            // UpdateControlVisibility's parameters exactly.
            UpdateControlVisibility(playButton, pauseButton, addPenButton, scaleButton, autoScaleButton, dataGridButton, zoomInButton, zoomOutButon,
                cursorsButton, tooltipButton, yLockButton, fitToNowButton, exportButton);
        }

        private void ApplyColumnVisibility(bool showPenArea, bool showTag, bool showDescription, bool showSample, bool showLineStyle, bool showThickness,
            bool showPenColor, bool showInterpolated, bool showMin, bool showCursorValue, bool showMax, bool showReset, bool showMarker, bool showShowLegend,
            bool showHide, bool showSPC, bool showRemove, bool showTagValue)
        {
            // The eighteen column flags are likewise passed on by position, in
            // UpdateGridColumnVisibility's order.
            UpdateGridColumnVisibility(showPenArea, showTag, showDescription, showSample, showLineStyle, showThickness, showPenColor, showInterpolated, showMin,
                showCursorValue, showMax, showReset, showMarker, showShowLegend, showHide, showSPC, showRemove, showTagValue);
        }

        private void PlotSourceInit(Pena pen)
        {
            // PlotSourceInit and RefreshSpcValue both only schedule an SPC refresh for the pen.
            ScheduleSpcRefresh(pen);
        }

        private void RefreshSpcValue(Pena pen)
        {
            ScheduleSpcRefresh(pen);
        }

        /// <summary>
        /// Shows (isChecked) or takes away the pen's statistic line of the type.
        /// </summary>
        public void SetUnsetSpcPen(Pena pen, bool isChecked, string type)
        {
            // The argument order changes here: updateShowingValues takes the type before the flag.
            updateShowingValues(pen, type, isChecked);
        }

        private sealed partial class CursorLabelUpdater
        {
            public TrendScottPlotObject Owner;
            public Pena Pen;
        }

        private sealed class CursorUpdate
        {
            public TrendScottPlotObject Plot;
            public Pena Pen;

            internal void UpdateCursorValueString()
            {
                // Plot and Pen must be set before this runs; with Plot null the call throws
                // NullReferenceException.
                Plot.updateCursor(Pen);
            }
        }

        private sealed class ClickState
        {
            public object SourceVisual;
            public TrendScottPlotObject Owner;

            internal void OpenPenDialog()
            {
                // Hands the stored visual to openContextMenu on the owning trend.
                Owner.openContextMenu(SourceVisual);
            }
        }

        private sealed class FocusContext
        {
            public TextBox Editor;

            internal void SelectText()
            {
                // Calls the outer class's static SelectAllText on the stored Editor.
                SelectAllText(Editor);
            }
        }

        private sealed class DateRangeHolder
        {
            /// <summary>
            /// One holder is shared through the Dates field of RangeApplyState and
            /// EndDatePickerBinder, so both read the same trend and dates.
            /// </summary>
            public TrendScottPlotObject Trend3;
            public DateTime StartDate2;
            public DateTime EndDate2;
        }

        private sealed class RangeApplyState
        {
            public DateRangeHolder Dates;
            public bool StartFocused;

            internal void UpdateStartDate()
            {
                // The lost-focus result is stored first, and only then is the picker loaded with
                // StartDate2; this order is kept in every run.
                StartFocused = Dates.Trend3.OnStartTextBoxLostFocus();
                Dates.Trend3.OnStartDatePickerLoaded(Dates.StartDate2);
            }
        }

        private sealed class EndDatePickerBinder
        {
            public DateRangeHolder Dates;
            public bool EndFocused;

            internal void BindEndDatePicker()
            {
                // Mirrors UpdateStartDate for the end side: lost-focus result first, then the
                // picker loaded with EndDate2.
                EndFocused = Dates.Trend3.OnEndTextBoxLostFocus();
                Dates.Trend3.OnEndDatePickerLoaded(Dates.EndDate2);
            }
        }

        private sealed class StartDateTextBoxLocator
        {
            public TrendScottPlotObject Trend4;
            public bool StartFocused;

            internal void LocateStartTextBox()
            {
                // Unlike RangeApplyState, this runs only the lost-focus step and loads no picker.
                StartFocused = Trend4.OnStartTextBoxLostFocus();
            }
        }

        private sealed class DateUpdateState
        {
            public TrendScottPlotObject Trend5;
            public bool EndFocused;

            internal void LocateEndTextBox()
            {
                EndFocused = Trend5.OnEndTextBoxLostFocus();
            }
        }

        /// <summary>
        /// The cursor colour whose name a saved configuration gives.
        /// </summary>
        private sealed class CursorColorLookup
        {
            public string Name;

            internal bool MatchesName(PropertyInfo color)
            {
                // The comparison is exact, case-sensitive and ordinal. Used as a predicate, it
                // finds the colour property whose Name equals the saved name; a null Name matches
                // none.
                return color.Name == Name;
            }
        }

        /// <summary>
        /// Orders the colours by name.
        /// </summary>
        private sealed class PropertyInfoComparer : IComparer<PropertyInfo>
        {
            public int Compare(PropertyInfo a, PropertyInfo b)
            {
                // A null PropertyInfo compares as a null name, which string.Compare orders before
                // every non-null name. CurrentCulture makes the order depend on the thread's
                // culture.
                return string.Compare(a?.Name, b?.Name, StringComparison.CurrentCulture);
            }
        }
    }
}
