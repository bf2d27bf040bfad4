/*
 * Applies stored per-pen settings and pending date ranges to the trend once its control has
 * loaded, then starts the background worker. OnLoaded first initializes every pen keyed in
 * penSettings, then replays each recognized string setting onto trendObject, marks the pen
 * initialized and empties the dictionary. If a start, end, duration or date tag is pending, it
 * raises WaitingTagChanges and queues UpdateDatesFromTags on the dispatcher. That method applies
 * one start or end source plus any duration, clears the pending values and lowers the flag again.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;

namespace Graphics.Objects
{
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region [ Loaded ]

        /// <summary>
        /// Unsubscribes itself at the end, so each subscription to Loaded runs this setup a single
        /// time.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateLanguageChanged();

            if (penSettings != null)
            {
                // The dictionary is locked through a local reference, and the field is checked
                // again once the lock is held.
                Dictionary<IPena, Dictionary<string, string>> _penSettings = penSettings;
                lock (_penSettings)
                {
                    if (penSettings != null)
                    {
                        if (penSettings.Count > 0)
                        {
                            // All pens are initialized in a first pass, before any setting is
                            // applied in the second.
                            foreach (IPena pena in penSettings.Keys)
                            {
                                InitializePena((Pena)pena);
                            }

                            foreach (KeyValuePair<IPena, Dictionary<string, string>> entry in penSettings)
                            {
                                foreach (KeyValuePair<string, string> tipo in entry.Value)
                                {
                                    // Keys not listed here are ignored. Numeric values use
                                    // int.Parse or double.Parse with the current culture and throw
                                    // on malformed text. Boolean values compare
                                    // case-insensitively, so "True" or "true" gives true and any
                                    // other text gives false.
                                    switch (tipo.Key)
                                    {
                                        case "max":
                                            suiteTrendObject.trendObject.Max(entry.Key, double.Parse(tipo.Value));
                                            break;
                                        case "min":
                                            suiteTrendObject.trendObject.Min(entry.Key, double.Parse(tipo.Value));
                                            break;
                                        case "isHide":
                                            suiteTrendObject.trendObject.HidePen(entry.Key, tipo.Value.ToUpper() == "TRUE");
                                            break;
                                        case "marker":
                                            suiteTrendObject.trendObject.Marker(entry.Key, int.Parse(tipo.Value));
                                            break;
                                        case "interpol":
                                            suiteTrendObject.trendObject.Interpolated(entry.Key, tipo.Value.ToUpper() == "TRUE");
                                            break;
                                        case "penColor":
                                            // PenColor reports a rejected color by returning
                                            // false; the pen stays loaded and only a warning
                                            // naming its tag is logged.
                                            if (!suiteTrendObject.trendObject.PenColor(entry.Key, tipo.Value))
                                            {
                                                RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.Trend,
                                                    string.Format(StringTable.Trend_InvalidParameter, StringTable.Trend_PenColorParameter, entry.Key.Tag));
                                            }
                                            break;
                                        case "lineStyle":
                                            suiteTrendObject.trendObject.LineStyle(entry.Key, int.Parse(tipo.Value));
                                            break;
                                        case "thickness":
                                            suiteTrendObject.trendObject.Thickness(entry.Key, double.Parse(tipo.Value));
                                            break;
                                        case "showLegend":
                                            suiteTrendObject.trendObject.ShowLegend(entry.Key, tipo.Value.ToUpper() == "TRUE");
                                            break;
                                        case "description":
                                            suiteTrendObject.trendObject.Description(entry.Key, tipo.Value);
                                            break;
                                    }
                                }
                                // Set only after every setting for this pen has been applied.
                                entry.Key.Initialized = true;
                            }
                            // Emptied so that a later load finds nothing to replay.
                            penSettings.Clear();
                        }
                    }
                }
            }

            if (initialDate.HasValue || endDate.HasValue || duration.HasValue || initialDateTag != null || endDateTag != null)
            {
                // Raised before the deferred update is queued and lowered at the end of
                // UpdateDatesFromTags.
                suiteTrendObject.trendObject.WaitingTagChanges = true;
                // Queued on the current thread's dispatcher, so the dates are applied after this
                // handler returns rather than inline.
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(UpdateDatesFromTags), Array.Empty<object>());
            }

            StartWorker();
            suiteTrendObject.Loaded -= OnLoaded;
        }

        #endregion [ Loaded ]

        #region [ UpdateMethods ]

        /// <summary>
        /// Delegates to RunTagSync.
        /// </summary>
        private void RefreshTrend()
        {
            RunTagSync();
        }

        private void UpdateDatesFromTags()
        {
            // Only the first available start or end source is used, in the order initialDate,
            // endDate, initialDateTag, endDateTag. For example, with both initialDate and
            // endDateTag set, only initialDate is applied. Duration is applied independently
            // afterwards.
            if (initialDate.HasValue)
            {
                UpdateInitialDate(initialDate.Value);
            }
            else if (endDate.HasValue)
            {
                UpdateEndDate(endDate.Value);
            }
            else if (initialDateTag != null)
            {
                UpdateInitialDate(initialDateTag.ValueDateTime);
            }
            else if (endDateTag != null)
            {
                UpdateEndDate(endDateTag.ValueDateTime);
            }

            if (duration.HasValue)
            {
                UpdateDuration(duration.Value);
            }

            // The explicit values are cleared so they are applied once; the date tags are kept.
            initialDate = null;
            endDate = null;
            duration = null;

            suiteTrendObject.trendObject.WaitingTagChanges = false;
        }

        #endregion [ UpdateMethods ]

        /// <summary>
        /// Holds a tag to match pens against, for use as a predicate.
        /// </summary>
        private sealed class DescriptionPenaFilter
        {
            public string PenTag;

            internal bool MatchesTag(IPena p)
            {
                // Comparison ignores case through ToUpper, so a PenTag of "tank1" matches a pen
                // tagged "TANK1".
                return p.Tag.ToUpper().Equals(PenTag.ToUpper());
            }
        }
    }
}
