using System;
using System.Collections.Generic;
using System.Linq;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel;

using Microsoft.Research.DynamicDataDisplay;
using Kernel.Tag;
using Graphics.Objects.Trend;
using ConfigSuite.ProjectSettings;
using Graphics.Objects;
using Newtonsoft.Json;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    /// <summary>
    /// GraphicObject: GTrend
    /// </summary>
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region Set Pen Parameters

        public void SetPenaThickness(string tagName, double thickness)
        {
            if (tagName == null)
                return;

            // The match is exact and case-sensitive. Items that are not a Pena never match, and
            // the first pen with the tag wins.
            IPena pena = suiteTrendObject.trendObject.Penas.FirstOrDefault(x => tagName.Equals((x as Pena)?.Tag));
            if (pena == null)
            {
                SetPenSetting(tagName, "thickness", thickness);
                return;
            }

            suiteTrendObject.trendObject.Thickness(pena, thickness);
        }

        public void SetPenaPenColor(string tagName, string penColor)
        {
            if (tagName == null)
                return;

            IPena pena = suiteTrendObject.trendObject.Penas.FirstOrDefault(x => tagName.Equals((x as Pena)?.Tag));

            if (pena == null)
            {
                SetPenSetting(tagName, "penColor", penColor);
                return;
            }

            // PenColor returns false when the colour string is rejected. The pen keeps its old
            // colour and only an error is logged.
            if (!suiteTrendObject.trendObject.PenColor(pena, penColor))
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.UnifyingObject,
                        String.Format(StringTable.Trend_InvalidParameter, StringTable.Trend_PenColorParameter, tagName));
                return;
            }
        }

        public void SetPenaInterpolated(string tagName, bool interpol)
        {
            if (tagName == null)
                return;

            IPena pena = suiteTrendObject.trendObject.Penas.FirstOrDefault(x => tagName.Equals((x as Pena)?.Tag));
            if (pena == null)
            {
                SetPenSetting(tagName, "interpol", interpol);
                return;
            }

            suiteTrendObject.trendObject.Interpolated(pena, interpol);
        }

        public void SetPenaMin(string tagName, double min)
        {
            if (tagName == null)
                return;

            IPena pena = suiteTrendObject.trendObject.Penas.FirstOrDefault(x => tagName.Equals((x as Pena)?.Tag));
            if (pena == null)
            {
                SetPenSetting(tagName, "min", min);
                return;
            }

            suiteTrendObject.trendObject.Min(pena, min);
        }

        public void SetPenaMax(string tagName, double max)
        {
            if (tagName == null)
                return;

            IPena pena = suiteTrendObject.trendObject.Penas.FirstOrDefault(x => tagName.Equals((x as Pena)?.Tag));
            if (pena == null)
            {
                SetPenSetting(tagName, "max", max);
                return;
            }

            suiteTrendObject.trendObject.Max(pena, max);
        }

        public void SetPenaMarker(string tagName, int marker)
        {
            if (tagName == null)
                return;

            IPena pena = suiteTrendObject.trendObject.Penas.FirstOrDefault(x => tagName.Equals((x as Pena)?.Tag));
            if (pena == null)
            {
                SetPenSetting(tagName, "marker", marker);
                return;
            }

            suiteTrendObject.trendObject.Marker(pena, marker);
        }

#if false // repeat of GTrend.4.cs
        public void SetPenaShowLegend(string tagName, bool showLegend)
        {
            if (tagName == null)
                return;

            IPena pena = suiteTrendObject.trendObject.Penas.FirstOrDefault(x => tagName.Equals((x as Pena)?.Tag));
            if (pena == null)
            {
                SetPenSetting(tagName, "showLegend", showLegend);
                return;
            }

            suiteTrendObject.trendObject.ShowLegend(pena, showLegend);
        }
#endif

        /// <summary>
        /// Records an option for a pen that is not on the chart yet. Nothing is stored unless
        /// penSettings exists and already has a key whose Tag equals the tag exactly, so an unknown
        /// tag is dropped silently. Values are kept as strings from ToString(), under keys such as
        /// "thickness" or "penColor".
        /// </summary>
        private void SetPenSetting(string a_tagname, string a_parameterName, object a_value)
        {
            if (penSettings == null)
                return;

            // Access to penSettings is locked, so readers of the pending settings should take the
            // same lock.
            lock (penSettings)
            {
                // Tag matching here is case-sensitive, unlike SetPenSPC. A key that is not a Pena
                // makes the cast give null and throws when Tag is read.
                IPena pena = penSettings.Keys.FirstOrDefault(x => (x as Pena).Tag == a_tagname);
                if (pena == null)
                    return;

                Dictionary<string, string> parameters = penSettings[pena];
                // A new dictionary made for a null entry is never put back into penSettings, so
                // values written into it are lost.
                if (parameters == null)
                    parameters = new Dictionary<string, string>();

                if (parameters.ContainsKey(a_parameterName))
                    parameters[a_parameterName] = a_value.ToString();
                else
                    parameters.Add(a_parameterName, a_value.ToString());
            }
        }
        #endregion

        #region Set Pen SPC Color

#if false // repeat of GTrend.4.cs
        public void SetAllPensSPC(bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            // Copies the pen collection so the loop below works on a snapshot.
            List<IPena> penaList = new List<IPena>(suiteTrendObject.trendObject.Penas);
            ApplySpcToPens(penaList, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
        }

        /// <summary>
        /// Turns statistical lines on or off for every pen whose tag matches, ignoring case. An
        /// empty or null tag does nothing. Unlike the pen option setters, a tag with no pen on the
        /// chart is not remembered.
        /// </summary>
        public void SetPenSPC(string tagName, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            if (string.IsNullOrEmpty(tagName))
                return;

            List<IPena> penaList = new List<IPena>();
            foreach (var pena in suiteTrendObject.trendObject.Penas)
            {
                Pena p = (Pena)pena;
                // Throws if a pen's Tag is null.
                if (!p.Tag.ToUpper().Equals(tagName.ToUpper()))
                    continue;

                penaList.Add(p);
            }

            ApplySpcToPens(penaList, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
        }

        /// <summary>
        /// Stores the flags on each pen first, then adds or removes the matching lines, so the pen
        /// state and the shown lines stay the same. Every pen must be a Pena, or the cast throws.
        /// </summary>
        private void ApplySpcToPens(List<IPena> penaList, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            foreach (var iPena in penaList)
            {
                Pena p = (Pena)iPena;

                p.SPC_Min = showSpcMin;
                p.SPC_Max = showSpcMax;
                p.SPC_Average = showSpcAvg;
                p.SPC_StandardDeviation = showSpcDev;
                // The sigma number counts from 1 but is stored as a zero-based index, so 2 sigma
                // is stored as 1 and 0 is stored as -1.
                p.Spc_StandardDeviationSigmaIndex = spcDevSigma - 1;

                suiteTrendObject.trendObject.SetUnsetSpcPen(p, showSpcMin, "Min");
                suiteTrendObject.trendObject.SetUnsetSpcPen(p, showSpcMax, "Max");
                suiteTrendObject.trendObject.SetUnsetSpcPen(p, showSpcAvg, "Average");
                // One deviation flag controls both the upper and the lower deviation line.
                suiteTrendObject.trendObject.SetUnsetSpcPen(p, showSpcDev, "StandardDeviationPositive");
                suiteTrendObject.trendObject.SetUnsetSpcPen(p, showSpcDev, "StandardDeviationNegative");
            }
        }
#endif

        #endregion SPC
    }
}
