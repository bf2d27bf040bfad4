using System;
using Graphics.Api;
using Hmi.Runtime.ScriptInterfaces;

namespace Graphics.Objects.ScriptObjects
{
    /* 
       ____________________________ ScriptGTrend ____________________________

       Questa classe fornisce tutti i metodi di interazione con un oggetto trend
       all'interno di uno script della pagina.

    */
    public class ScriptGTrend : ScriptAbstracGObject, IGTrend
    {
        /// <summary>
        /// This is the same object handed to the base class, kept with its concrete type so the
        /// trend-specific calls are available.
        /// </summary>
        private GTrend gObject;

        #region Init

#if false // repeat of ScriptGTrend.cs
        public ScriptGTrend(GTrend gObject) : base(gObject)
        {
            this.gObject = gObject;
        }
#endif

        #endregion

        #region Interaction

#if false // repeat of ScriptGTrend.cs
        /// <summary>
        /// Pause, Play and PlayNow only forward to the chart. What separates Play from PlayNow is
        /// decided there.
        /// </summary>
        public void Pause()
        {
            gObject.Pause();
        }

        public void Play()
        {
            gObject.Play();
        }

        public void PlayNow()
        {
            gObject.PlayNow();
        }

        /// <summary>
        /// The short AddPen overloads fill in fixed defaults: line style 0, thickness 1, "Black",
        /// interpolated, marker 0, legend shown, all SPC bands off and sigma 2. Unlike the setters,
        /// no overload checks the line style, marker or sigma range.
        /// </summary>
        public void AddPen(string tagName, string description)
        {
            gObject.AddPen(tagName, description, 0, 1, "Black", true, 0, true, false, false, false, false, 2);
        }

        /// <summary>
        /// A single showSpc flag switches the min, max, average and deviation bands together, with
        /// sigma 2.
        /// </summary>
        public void AddPen(string tagName, string description, bool showSpc)
        {
            gObject.AddPen(tagName, description, 0, 1, "Black", true, 0, true, showSpc, showSpc, showSpc, showSpc, 2);
        }

        public void AddPen(string tagName, string description, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            gObject.AddPen(tagName, description, 0, 1, "Black", true, 0, true, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
        }

        public void AddPen(string tagName, string description, string penColor)
        {
            gObject.AddPen(tagName, description, 0, 1, penColor, true, 0, true, false, false, false, false, 2);
        }

        public void AddPen(string tagName, string description, string penColor, bool showSpc)
        {
            gObject.AddPen(tagName, description, 0, 1, penColor, true, 0, true, showSpc, showSpc, showSpc, showSpc, 2);
        }

        public void AddPen(string tagName, string description, string penColor, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            gObject.AddPen(tagName, description, 0, 1, penColor, true, 0, true, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
        }

        public void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend)
        {
            gObject.AddPen(tagName, description, lineStyle, thickness, penColor, interpol, marker, showLegend, false, false, false, false, 2);
        }

        public void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            gObject.AddPen(tagName, description, lineStyle, thickness, penColor, interpol, marker, showLegend, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
        }

        public void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend, bool showSpc)
        {
            gObject.AddPen(tagName, description, lineStyle, thickness, penColor, interpol, marker, showLegend, showSpc, showSpc, showSpc, showSpc, 2);
        }

        public void SetPenDescription(string tagName, string description)
        {
            gObject.SetPenaDescription(tagName, description);
        }

        public void SetPenLineStyle(string tagName, int lineStyle)
        {
            // Line styles 0 to 4 are accepted. An out-of-range value is logged against the tag and
            // falls back to style 0 instead of being rejected, so the script keeps running.
            if (lineStyle < 0 || lineStyle > 4)
            {
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Graphics, string.Format(ConfigSuite.Internationalization.StringTable.Trend_InvalidParameter, ConfigSuite.Internationalization.StringTable.Trend_LineStyleParameter, tagName));
                lineStyle = 0;
            }

            gObject.SetPenaLineStyle(tagName, lineStyle);
        }

        public void SetPenThickness(string tagName, double thickness)
        {
            gObject.SetPenaThickness(tagName, thickness);
        }

        public void SetPenColor(string tagName, string penColor)
        {
            gObject.SetPenaPenColor(tagName, penColor);
        }

        public void SetPenInterpolated(string tagName, bool interpol)
        {
            gObject.SetPenaInterpolated(tagName, interpol);
        }

        public void SetPenMin(string tagName, double min)
        {
            gObject.SetPenaMin(tagName, min);
        }

        public void SetPenMax(string tagName, double max)
        {
            gObject.SetPenaMax(tagName, max);
        }

        public void SetPenMarker(string tagName, int marker)
        {
            // Markers 0 to 2 are accepted. Any other value is logged and replaced by marker 0, the
            // same fallback the AddPen overloads use by default.
            if (marker < 0 || marker > 2)
            {
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Graphics, string.Format(ConfigSuite.Internationalization.StringTable.Trend_InvalidParameter, ConfigSuite.Internationalization.StringTable.Trend_MarkerParameter, tagName));
                marker = 0;
            }

            gObject.SetPenaMarker(tagName, marker);
        }

        public void SetPenShowLegend(string tagName, bool showLegend)
        {
            gObject.SetPenaShowLegend(tagName, showLegend);
        }

        /// <summary>
        /// Like the single-flag AddPen, this turns all four bands on or off at once and resets the
        /// sigma to 2.
        /// </summary>
        public void SetPenSPC(string tagName, bool showSPC)
        {
            gObject.SetPenSPC(tagName, showSPC, showSPC, showSPC, showSPC, 2);
        }

        public bool HasPenSPCMin(string tagName)
        {
            return gObject.HasPenSPCMin(tagName);
        }

        public bool HasPenSPCMax(string tagName)
        {
            return gObject.HasPenSPCMax(tagName);
        }

        public bool HasPenSPCAvg(string tagName)
        {
            return gObject.HasPenSPCAvg(tagName);
        }

        public bool HasPenSPCDev(string tagName)
        {
            return gObject.HasPenSPCDev(tagName);
        }

        public int GetPenSPCDevSigma(string tagName)
        {
            return gObject.GetPenSPCDevSigma(tagName);
        }

        public double GetPenSPCMin(string tagName)
        {
            return gObject.GetPenSPCMin(tagName);
        }

        public double GetPenSPCMax(string tagName)
        {
            return gObject.GetPenSPCMax(tagName);
        }

        public double GetPenSPCAvg(string tagName)
        {
            return gObject.GetPenSPCAvg(tagName);
        }

        public double GetPenSPCDev(string tagName)
        {
            return gObject.GetPenSPCDev(tagName);
        }

        public double GetPenSPCDevPositive(string tagName)
        {
            return gObject.GetPenSPCDevPositive(tagName);
        }

        public double GetPenSPCDevNegative(string tagName)
        {
            return gObject.GetPenSPCDevNegative(tagName);
        }

        public void SetPenSPC(string tagName, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            // Sigma must be 1 to 3. Anything else is silently replaced by 2 so the chart always
            // gets a usable band width. The error is logged only when the deviation band is
            // requested, because the sigma is ignored otherwise. For example, a sigma of 5 with
            // showSpcDev false is stored as 2 and nothing is logged.
            if (spcDevSigma < 1 || spcDevSigma > 3)
            {
                if (showSpcDev)
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.Graphics, string.Format(ConfigSuite.Internationalization.StringTable.Trend_InvalidParameter, ConfigSuite.Internationalization.StringTable.Trend_SpcSigmaDeviationParameter, tagName));
                spcDevSigma = 2;
            }

            gObject.SetPenSPC(tagName, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
        }

        /// <summary>
        /// Applies to every pen currently on the chart, with the sigma forced to 2.
        /// </summary>
        public void SetSPC(bool showSPC)
        {
            gObject.SetAllPensSPC(showSPC, showSPC, showSPC, showSPC, 2);
        }

        /// <summary>
        /// The sigma is forwarded unchanged here, without the 1 to 3 fallback that the per-pen
        /// SetPenSPC applies.
        /// </summary>
        public void SetSPC(bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            gObject.SetAllPensSPC(showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
        }

        public void HidePen(string tagName, bool isHide)
        {
            gObject.HidePen(tagName, isHide);
        }

        public void RemovePen(string tagName)
        {
            gObject.RemovePen(tagName);
        }

        public void RemoveAllPens()
        {
            gObject.RemoveAllPens();
        }

        public void UpdateStartDate(DateTime date)
        {
            gObject.UpdateInitialDate(date);
        }

        public void UpdateEndDate(DateTime date)
        {
            gObject.UpdateEndDate(date);
        }

        /// <summary>
        /// The duration is in seconds, so 3600 gives a one-hour window.
        /// </summary>
        public void UpdateDuration(int duration)
        {
            TimeSpan t = TimeSpan.FromSeconds(duration);
            gObject.UpdateDuration(t);
        }

        public void UpdateDuration(TimeSpan duration)
        {
            gObject.UpdateDuration(duration);
        }

        /// <summary>
        /// The duration is in seconds. The empty tag and the interval 2 are the same values the
        /// full overload uses by default.
        /// </summary>
        public void UpdateDurationEnd(int duration, DateTime date)
        {
            TimeSpan t = TimeSpan.FromSeconds(duration);
            gObject.UpdateDurationEnd(t, date, "", 2);
        }

        public void UpdateDurationEnd(TimeSpan duration, DateTime date)
        {
            gObject.UpdateDurationEnd(duration, date, "", 2);
        }

        /// <summary>
        /// isPreparedPensTag and interval are forwarded unchanged to the chart.
        /// </summary>
        public void UpdateDurationEnd(TimeSpan duration, DateTime date, string isPreparedPensTag, int interval = 2)
        {
            gObject.UpdateDurationEnd(duration, date, isPreparedPensTag, interval);
        }

        public void ShowSingleScale()
        {
            gObject.ShowSingleScale();
        }

        public void ShowMultipleScales()
        {
            gObject.ShowMultipleScales();
        }

        /// <summary>
        /// The value comes from the chart for the named pen at the current cursor position.
        /// </summary>
        public double GetCursorValue(string tagName)
        {
            return gObject.GetCursorValue(tagName);
        }
#endif

        #endregion
    }
}
