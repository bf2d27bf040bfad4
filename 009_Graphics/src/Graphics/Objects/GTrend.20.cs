/*
 * When the trend control loads, this code applies queued per-pen settings to the trend object,
 * then applies any configured start, end or duration, then starts the update task. Each pen's
 * settings are name/value strings in penProperties, which is read under a Monitor lock and emptied
 * afterwards. Date settings are deferred to a later dispatcher call, with WaitingTagChanges held
 * true until they are in place. The load handler removes itself, so this runs once per control.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Graphics.Objects
{
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Handles the first Loaded event of suiteTrend; the language refresh runs before any pen
        /// is touched.
        /// </summary>
        private void OnLoadedApplyPenSettings(object sender, RoutedEventArgs e)
        {
            UpdateLanguageChanged();

            if (penProperties != null)
            {
                bool lockTaken = false;
                try
                {
                    // The lockTaken form lets the finally block release the lock only if it was
                    // actually acquired.
                    Monitor.Enter(penProperties, ref lockTaken);
                    // The null and count checks are repeated inside the lock because the
                    // dictionary may have changed before it was taken.
                    if (penProperties != null && penProperties.Count > 0)
                    {
                        // Every pen is initialised before any settings are applied, so a setting
                        // never reaches a pen that has not been prepared.
                        foreach (var pena in penProperties.Keys)
                            InitializePena((Pena)pena);

                        foreach (var item in penProperties)
                        {
                            foreach (var o in item.Value)
                            {
                                var sub = o.Key;

                                switch (sub)
                                {
                                    case "thickness":
                                        // Numeric values go through Parse, so a non-numeric string
                                        // throws out of the handler; the finally block still
                                        // releases the lock.
                                        suiteTrend.trendObject.Thickness(item.Key, double.Parse(o.Value));
                                        break;
                                    case "penColor":
                                        // PenColor returns false when it rejects the value; the
                                        // error is logged with the pen's tag and the loop carries
                                        // on.
                                        if (!suiteTrend.trendObject.PenColor(item.Key, o.Value))
                                            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Widget, string.Format(StringTable.Trend_InvalidParameter, StringTable.Trend_PenColorParameter, item.Key.Tag));
                                        break;
                                    case "lineStyle":
                                        suiteTrend.trendObject.LineStyle(item.Key, Int32.Parse(o.Value));
                                        break;
                                    case "max":
                                        suiteTrend.trendObject.Max(item.Key, double.Parse(o.Value));
                                        break;
                                    case "min":
                                        suiteTrend.trendObject.Min(item.Key, Double.Parse(o.Value));
                                        break;
                                    case "marker":
                                        suiteTrend.trendObject.Marker(item.Key, Int32.Parse(o.Value));
                                        break;
                                    case "interpol":
                                        // Matching is case-insensitive, so "true" or "True" gives
                                        // true, while anything else, such as "yes" or "1", gives
                                        // false.
                                        suiteTrend.trendObject.Interpolated(item.Key, o.Value.ToUpper() == "TRUE" ? true : false);
                                        break;
                                    case "showLegend":
                                        suiteTrend.trendObject.ShowLegend(item.Key, o.Value.ToUpper() == "TRUE" ? true : false);
                                        break;
                                    case "isHide":
                                        suiteTrend.trendObject.HidePen(item.Key, o.Value.ToUpper() == "TRUE" ? true : false);
                                        break;
                                    case "description":
                                        suiteTrend.trendObject.Description(item.Key, o.Value);
                                        break;
                                    // Unknown setting names are ignored.
                                    default:
                                        break;
                                }
                            }

                            // A pen is marked initialised only after all of its settings have been
                            // applied.
                            item.Key.Initialized = true;
                        }

                        // Clearing the queue means the settings are never applied a second time.
                        penProperties.Clear();
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(penProperties);
                    }
                }
            }

            if (initialDate.HasValue || endDate.HasValue || duration.HasValue || initialDateTag != null || endDateTag != null)
            {
                // The flag is raised now because SyncDatesFromTags runs later through BeginInvoke,
                // and that method clears the flag.
                suiteTrend.trendObject.WaitingTagChanges = true;
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(SyncDatesFromTags));
            }

            StartUpdateTask();
            suiteTrend.Loaded -= OnLoadedApplyPenSettings;
        }

        private void OnUpdateRequested()
        {
            SynchronizeTagsLoop();
        }

        /// <summary>
        /// Tag values are applied first, and explicit values second. If both initialDateTag and
        /// initialDate are set, the later UpdateInitialDate call with initialDate decides the
        /// result.
        /// </summary>
        private void SyncDatesFromTags()
        {
            if (initialDateTag != null)
                UpdateInitialDate(initialDateTag.ValueDateTime);
            if (endDateTag != null)
                UpdateEndDate(endDateTag.ValueDateTime);

            if (initialDate != null)
                UpdateInitialDate(initialDate.Value);

            if (endDate != null)
                UpdateEndDate(endDate.Value);

            if (duration != null)
                UpdateDuration(duration.Value);

            // These values are cleared so that a later call applies only the tag values.
            initialDate = null;
            endDate = null;
            duration = null;

            suiteTrend.trendObject.WaitingTagChanges = false;
        }
    }
}
