using System;

namespace Graphics.Objects.ScriptObjects
{
    /*<summary>
	Class that represents the server side Trend Control
	</summary>*/
    public class ScriptGTrend : ScriptAbstracGObject, IGTrend
    {
        /// <summary>
        /// This keeps a typed reference to the wrapped trend, so the calls below can reach GTrend
        /// members directly. The base class receives the same object through the constructor.
        /// </summary>
        private GTrend gTrend;

        /// <summary>
        /// Every script call on this wrapper is delegated to this single GTrend instance. This
        /// class holds no pen state of its own.
        /// </summary>
        public ScriptGTrend(GTrend gObject) : base(gObject)
        {
            this.gTrend = gObject;
        }

        /*<summary>
		Pause server side trend calculation
		</summary>*/
        public void Pause()
        {
            while (true)
            {
                this.gTrend.Pause();
                return;
            }
        }
        /*<summary>
		Continue with server side trend calculation
		</summary>*/
        public void Play()
        {
            while (true)
            {
                this.gTrend.Play();
                return;
            }
        }
        /*<summary>
		Recalculate trend results
		</summary>*/
        public void PlayNow()
        {
            while (true)
            {
                this.gTrend.PlayNow();
                return;
            }
        }
        /*<summary>
		Adding a new trend pen
		</summary>
		<param name="tagName">Tag name which values will be logged - specify the tag including the server name if you work with redundancy e.g."#localhost\Simulation_Int16_1" </param>
		<param name="description">The pen description </param>
		*/
        public void AddPen(string tagName, string description)
        {
            while (true)
            {
                // These are the defaults every short AddPen overload relies on: line style 0
                // (solid), thickness 1, color "Black", interpolation on, marker 0, legend shown,
                // all SPC overlays off and sigma 2. If one changes here, the other overloads
                // should be kept in step.
                this.gTrend.AddPen(tagName, description, 0, 1d, "Black", true, 0, true, false, false, false, false, 2);
                return;
            }
        }

        /*<summary>
		Adding a new trend pen
		</summary>
		<param name="tagName">Tag name which values will be logged - specify the tag including the server name if you work with redundancy e.g."#localhost\Simulation_Int16_1" </param>
		<param name="description">The pen description </param>
		<param name="showSpc">Defining if the SPC values should be shown</param>
		*/
        public void AddPen(string tagName, string description, bool showSpc)
        {
            while (true)
            {
                // The single showSpc flag fans out to all four SPC overlays at once. Sigma stays
                // at the default 2.
                this.gTrend.AddPen(tagName, description, 0, 1d, "Black", true, 0, true, showSpc, showSpc, showSpc, showSpc, 2);
                return;
            }
        }

        /*<summary>
		Adding a new trend pen
		</summary>
		<param name="tagName">Tag name which values will be logged - specify the tag including the server name if you work with redundancy e.g."#localhost\Simulation_Int16_1" </param>
		<param name="description">The pen description </param>
		<param name="showSpcMin">Defining if the SPC MIN value should be shown</param>
		<param name="showSpcMax">Defining if the SPC MAX should be shown</param>
		<param name="showSpcAvg">Defining if the SPC AVG should be shown</param>
		<param name="showSpcDev">Defining if the SPC Deviation should be shown</param>
		<param name="spcDevSigma">Defining the amount of Sigma</param>
		*/
        public void AddPen(string tagName, string description, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            while (true)
            {
                // Sigma goes through unchecked here. The 1 to 3 correction happens only in
                // SetPenSPC, not when a pen is added.
                this.gTrend.AddPen(tagName, description, 0, 1d, "Black", true, 0, true, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
                return;
            }
        }

        /*<summary>
		Adding a new trend pen
		</summary>
		<param name="tagName">Tag name which values will be logged - specify the tag including the server name if you work with redundancy e.g."#localhost\Simulation_Int16_1" </param>
		<param name="description">The pen description </param>
		<param name="penColor">Color of the Pen, e.g. "White" </param>
		*/
        public void AddPen(string tagName, string description, string penColor)
        {
            while (true)
            {
                this.gTrend.AddPen(tagName, description, 0, 1d, penColor, true, 0, true, false, false, false, false, 2);
                return;
            }
        }

        /*<summary>
		Adding a new trend pen
		</summary>
		<param name="tagName">Tag name which values will be logged - specify the tag including the server name if you work with redundancy e.g."#localhost\Simulation_Int16_1" </param>
		<param name="description">The pen description </param>
		<param name="penColor">Color of the Pen, e.g. "White" </param>
		<param name="showSpc">Defining if the SPC values should be shown</param>
		*/
        public void AddPen(string tagName, string description, string penColor, bool showSpc)
        {
            while (true)
            {
                this.gTrend.AddPen(tagName, description, 0, 1d, penColor, true, 0, true, showSpc, showSpc, showSpc, showSpc, 2);
                return;
            }
        }

        /*<summary>
		Adding a new trend pen
		</summary>
		<param name="tagName">Tag name which values will be logged - specify the tag including the server name if you work with redundancy e.g."#localhost\Simulation_Int16_1" </param>
		<param name="description">The pen description </param>
		<param name="penColor">Color of the Pen, e.g. "White" </param>
		<param name="showSpcMin">Defining if the SPC MIN value should be shown</param>
		<param name="showSpcMax">Defining if the SPC MAX should be shown</param>
		<param name="showSpcAvg">Defining if the SPC AVG should be shown</param>
		<param name="showSpcDev">Defining if the SPC Deviation should be shown</param>
		<param name="spcDevSigma">Defining the amount of Sigma</param>
		*/
        public void AddPen(string tagName, string description, string penColor, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            while (true)
            {
                this.gTrend.AddPen(tagName, description, 0, 1d, penColor, true, 0, true, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
                return;
            }
        }

        /*<summary>
		Adding a new trend pen
		</summary>
		<param name="tagName">Tag name which values will be logged</param>
		<param name="description">The pen description </param>
		<param name="lineStyle">Line Style of the pen 0=solid, 1=dot, 2=dash, 3=dashDot, 4=dashDotDot</param>
		<param name="thickness">The pens thickness e.g 2.51, 3.12, 3.75, 4.51, 5.52</param>
		<param name="penColor">Color of the Pen, e.g. "White" </param>
		<param name="interpol">Specifies if interpolation should be used</param>
		<param name="marker"> 1 = ellipse, 2 = rectangle</param>
		<param name="showLegend">Defining if the legend should be shown</param>
		*/
        public void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend)
        {
            while (true)
            {
                // The style values are passed through without the range checks that
                // SetPenLineStyle and SetPenMarker apply, so out-of-range values are not logged at
                // this point.
                this.gTrend.AddPen(tagName, description, lineStyle, thickness, penColor, interpol, marker, showLegend, false, false, false, false, 2);
                return;
            }
        }

        /*<summary>
		Adding a new trend pen
		</summary>
		<param name="tagName">Tag name which values will be logged</param>
		<param name="description">The pen description </param>
		<param name="lineStyle">Line Style of the pen 0=solid, 1=dot, 2=dash, 3=dashDot, 4=dashDotDot</param>
		<param name="thickness">The pens thickness e.g 2.51, 3.12, 3.75, 4.51, 5.52</param>
		<param name="penColor">Color of the Pen, e.g. "White" </param>
		<param name="interpol">Specifies if interpolation should be used</param>
		<param name="marker"> 1 = ellipse, 2 = rectangle</param>
		<param name="showLegend">Defining if the legend should be shown</param>
		<param name="showSpcMin">Defining if the SPC MIN value should be shown</param>
		<param name="showSpcMax">Defining if the SPC MAX should be shown</param>
		<param name="showSpcAvg">Defining if the SPC AVG should be shown</param>
		<param name="showSpcDev">Defining if the SPC Deviation should be shown</param>
		<param name="spcDevSigma">Defining the amount of Sigma</param>
		*/
        public void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            while (true)
            {
                this.gTrend.AddPen(tagName, description, lineStyle, thickness, penColor, interpol, marker, showLegend, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
                return;
            }
        }

        /*<summary>
		Adding a new trend pen
		</summary>
		<param name="tagName">Tag name which values will be logged</param>
		<param name="description">The pen description</param>
		<param name="lineStyle">Line Style of the pen 0=solid, 1=dot, 2=dash, 3=dashDot, 4=dashDotDot</param>
		<param name="thickness">The pens thickness e.g 2.51, 3.12, 3.75, 4.51, 5.52</param>
		<param name="penColor">Color of the Pen, e.g. "White"</param>
		<param name="interpol">Specifies if interpolation should be used</param>
		<param name="marker"> 1 = ellipse, 2 = rectangle</param>
		<param name="showLegend">Defining if the legend should be shown</param>
		<param name="showSpc">Defining if the SPC values should be shown</param>
		*/
        public void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor, bool interpol, int marker, bool showLegend, bool showSpc)
        {
            while (true)
            {
                // Same fan-out as the other single-flag overloads: one showSpc value for min, max,
                // avg and deviation, with sigma 2.
                this.gTrend.AddPen(tagName, description, lineStyle, thickness, penColor, interpol, marker, showLegend, showSpc, showSpc, showSpc, showSpc, 2);
                return;
            }
        }

        /*<summary>
		Provides the description for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		<param name="description">The pen description</param>
		*/
        public void SetPenDescription(string tagName, string description)
        {
            while (true)
            {
                this.gTrend.SetPenaDescription(tagName, description);
                return;
            }
        }
        /*<summary>
		Provides the line style for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		<param name="lineStyle">Line Style of the pen 0=solid, 1=dot, 2=dash, 3=dashDot, 4=dashDotDot</param>
		*/
        public void SetPenLineStyle(string tagName, int lineStyle)
        {
            // Only line styles 0 to 4 are forwarded, matching the five styles listed in the
            // parameter comment. Anything else, such as -1 or 5, goes to the error log instead.
            if (lineStyle < 5)
            {
                if (lineStyle >= 0)
                {
                    // This is reached only for values 0 through 4. The trend method keeps its name
                    // as written.
                    this.gTrend.SetPenaLineStyle(tagName, lineStyle);
                    return;
                }
            }
            // On an invalid line style the pen is not touched by this wrapper. The log entry names
            // the line style parameter and the tag, and nothing is thrown back to the script.
            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.ObjectExplorer, string.Format(ConfigSuite.Internationalization.StringTable.Trend_InvalidParameter, ConfigSuite.Internationalization.StringTable.Trend_LineStyleParameter, tagName));
        }

        /*<summary>
		Provides the thickness for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		<param name="thickness">The pens thickness e.g 2.51, 3.12, 3.75, 4.51, 5.52</param>
		*/
        public void SetPenThickness(string tagName, double thickness)
        {
            while (true)
            {
                this.gTrend.SetPenaThickness(tagName, thickness);
                return;
            }
        }
        /*<summary>
		Provides the Pen Color for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		<param name="penColor">Color of the Pen, e.g. "White" </param>
		*/
        public void SetPenColor(string tagName, string penColor)
        {
            while (true)
            {
                this.gTrend.SetPenaPenColor(tagName, penColor);
                return;
            }
        }

        /*<summary>
		Provides the interpolation for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		<param name="interpol">The interpolation specification (true/false)</param>
		*/
        public void SetPenInterpolated(string tagName, bool interpol)
        {
            while (true)
            {
                this.gTrend.SetPenaInterpolated(tagName, interpol);
                return;
            }
        }

        /*<summary>
		Provides the minimum value for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		<param name="min">The minimum shown value for the pen</param>
		*/
        public void SetPenMin(string tagName, double min)
        {
            while (true)
            {
                this.gTrend.SetPenaMin(tagName, min);
                return;
            }
        }

        /*<summary>
		Provides the maximum value for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		<param name="max">The maximum shown value for the pen</param>
		*/
        public void SetPenMax(string tagName, double max)
        {
            while (true)
            {
                this.gTrend.SetPenaMax(tagName, max);
                return;
            }
        }

        /*<summary>
		Provides the Marker for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		<param name="marker"> 0 = none, 1 = ellipse, 2 = rectangle</param>
		*/
        public void SetPenMarker(string tagName, int marker)
        {
            // Only markers 0 to 2 are forwarded. Here 0 is allowed as "none", although the AddPen
            // parameter comments list only 1 and 2.
            if (marker >= 0)
            {
                if (marker <= 2)
                {
                    this.gTrend.SetPenaMarker(tagName, marker);
                    return;
                }
            }
            // On an invalid marker nothing is passed to the trend. The error is logged with the
            // marker parameter and tag name, and the script continues.
            Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.ObjectExplorer, string.Format(ConfigSuite.Internationalization.StringTable.Trend_InvalidParameter, ConfigSuite.Internationalization.StringTable.Trend_MarkerParameter, tagName));
        }
        /*<summary>
		Provides the show legend for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		<param name="showLegend">Defining if the legend should be shown</param>
		*/
        public void SetPenShowLegend(string tagName, bool showLegend)
        {
            while (true)
            {
                this.gTrend.SetPenaShowLegend(tagName, showLegend);
                return;
            }
        }

        /*<summary>
		Provides the SPC for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>		
		<param name="showSPC">Defining if the SPC values should be shown</param>
		*/
        public void SetPenSPC(string tagName, bool showSPC)
        {
            while (true)
            {
                // One flag switches all four overlays (min, max, avg, deviation) together, with
                // sigma fixed at 2, which lies inside the 1 to 3 range checked by the other
                // SetPenSPC.
                this.gTrend.SetPenSPC(tagName, showSPC, showSPC, showSPC, showSPC, 2);
                return;
            }
        }

        /*<summary>
		Provides if the SPC Minimum value should be shown for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		*/
        public bool HasPenSPCMin(string tagName)
        {
            // The read-only SPC queries here are forwarded without tag validation. Their behaviour
            // for an unknown tag depends entirely on GTrend.
            return this.gTrend.HasPenSPCMin(tagName);
        }
        /*<summary>
		Provides if the SPC Maximum value should be shown for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		*/
        public bool HasPenSPCMax(string tagName)
        {
            return this.gTrend.HasPenSPCMax(tagName);
        }
        /*<summary>
		Provides if the SPC Average value should be shown for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		*/
        public bool HasPenSPCAvg(string tagName)
        {
            return this.gTrend.HasPenSPCAvg(tagName);
        }

        /*<summary>
		Provides if the SPC Deviation value should be shown for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		*/
        public bool HasPenSPCDev(string tagName)
        {
            return this.gTrend.HasPenSPCDev(tagName);
        }

        /*<summary>
		Provides the Sigma value for the Deviation for specified PenTag name
		</summary> 
		<param name="tagName">Tag name of the trend pen</param>
		*/
        public int GetPenSPCDevSigma(string tagName)
        {
            return this.gTrend.GetPenSPCDevSigma(tagName);
        }

        /*<summary>
		Provides the SPC minimum value for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		*/
        public double GetPenSPCMin(string tagName)
        {
            return this.gTrend.GetPenSPCMin(tagName);
        }
        /*<summary>
		Provides the SPC maximum value for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		*/
        public double GetPenSPCMax(string tagName)
        {
            return this.gTrend.GetPenSPCMax(tagName);
        }
        /*<summary>
		Provides the SPC average value for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		*/
        public double GetPenSPCAvg(string tagName)
        {
            return this.gTrend.GetPenSPCAvg(tagName);
        }

        /*<summary>
		Provides the SPC deviation value for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		*/
        public double GetPenSPCDev(string tagName)
        {
            return this.gTrend.GetPenSPCDev(tagName);
        }

        /*<summary>
		Provides the SPC deviation value + for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		*/
        public double GetPenSPCDevPositive(string tagName)
        {
            return this.gTrend.GetPenSPCDevPositive(tagName);
        }

        /*<summary>
		Provides the SPC deviation value - for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		*/
        public double GetPenSPCDevNegative(string tagName)
        {
            return this.gTrend.GetPenSPCDevNegative(tagName);
        }

        /*<summary>
		Provides the SPC for specified PenTag name
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		<param name="showSpcMin">Defining if the SPC MIN value should be shown</param>
		<param name="showSpcMax">Defining if the SPC MAX should be shown</param>
		<param name="showSpcAvg">Defining if the SPC AVG should be shown</param>
		<param name="showSpcDev">Defining if the SPC Deviation should be shown</param>
		<param name="spcDevSigma">Defining the amount of Sigma</param>
		*/
        public void SetPenSPC(string tagName, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            // Sigma is kept only in the range 1 to 3. Any other value is replaced by 2 before the
            // call, so the pen never receives an out-of-range sigma from this overload. For
            // example, 0 or 4 both become 2.
            if (spcDevSigma < 1 || spcDevSigma > 3)
            {
                // The bad sigma is logged only when the deviation overlay is requested. If
                // showSpcDev is false, a value such as 7 is silently replaced by 2 without an
                // error entry.
                if (showSpcDev)
                {
                    Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.ObjectExplorer, string.Format(ConfigSuite.Internationalization.StringTable.Trend_InvalidParameter, ConfigSuite.Internationalization.StringTable.Trend_SpcSigmaDeviationParameter, tagName));
                }
                // This is the same sigma that every overload taking a single showSpc flag passes,
                // so a corrected pen ends up like one set through SetPenSPC(tagName, showSPC).
                spcDevSigma = 2;
            }
            // This call is reached for every input, valid or not. The SPC flags are always
            // applied, and only sigma may have been changed above.
            this.gTrend.SetPenSPC(tagName, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
        }

        /*<summary>
		Provides the SPC for all pens in the Trend
		</summary>
		<param name="showSPC">Defining if the SPC values should be shown</param>
		*/
        public void SetSPC(bool showSPC)
        {
            while (true)
            {
                this.gTrend.SetAllPensSPC(showSPC, showSPC, showSPC, showSPC, 2);
                return;
            }
        }

        /*<summary>
		Provides the SPC for all pens in the Trend
		</summary>
		<param name="showSpcMin">Defining if the SPC MIN value should be shown</param>
		<param name="showSpcMax">Defining if the SPC MAX should be shown</param>
		<param name="showSpcAvg">Defining if the SPC AVG should be shown</param>
		<param name="showSpcDev">Defining if the SPC Deviation should be shown</param>
		<param name="spcDevSigma">Defining the amount of Sigma</param>
		*/
        public void SetSPC(bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            while (true)
            {
                // Unlike the per-pen SetPenSPC, this passes sigma to all pens as given, with no 1
                // to 3 check or replacement here.
                this.gTrend.SetAllPensSPC(showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma);
                return;
            }
        }
        /*<summary>
		Set the Pen visible or not
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		<param name="isHide">Defining if the pen should be visible or not</param>
		*/
        public void HidePen(string tagName, bool isHide)
        {
            while (true)
            {
                this.gTrend.HidePen(tagName, isHide);
                return;
            }
        }

        /*<summary>
		Remove pen for the trend
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		*/
        public void RemovePen(string tagName)
        {
            while (true)
            {
                this.gTrend.RemovePen(tagName);
                return;
            }
        }
        /*<summary>
		Remove all pens for the trend
		</summary>
		*/
        public void RemoveAllPens()
        {
            while (true)
            {
                this.gTrend.RemoveAllPens();
                return;
            }
        }
        /*<summary>
		Sets the initial date of the time period
		</summary>
		<param name="date">The date of teh trend</param>
		*/
        public void UpdateStartDate(DateTime date)
        {
            while (true)
            {
                this.gTrend.UpdateInitialDate(date);
                return;
            }
        }
        /*<summary>
		Sets the end date of the time period
		</summary>
		<param name="date">The date of the trend</param>
		*/
        public void UpdateEndDate(DateTime date)
        {
            while (true)
            {
                this.gTrend.UpdateEndDate(date);
                return;
            }
        }
        /*<summary>
		Sets the duration
		</summary>
		<param name="duration">The duration in seconds</param>
		*/
        public void UpdateDuration(int duration)
        {
            TimeSpan Duration = default(TimeSpan);
            while (true)
            {
                // The integer is taken as seconds. For example, 3600 gives a one-hour span and 90
                // gives 1 minute 30 seconds. A negative value yields a negative TimeSpan, which is
                // not rejected here.
                Duration = TimeSpan.FromSeconds(duration);
                this.gTrend.UpdateDuration(Duration);
                return;
            }
        }

        /*<summary>
		Sets the duration
		</summary>
		<param name="duration">The trends time period</param>
		*/
        public void UpdateDuration(TimeSpan duration)
        {
            while (true)
            {
                this.gTrend.UpdateDuration(duration);
                return;
            }
        }

        /*<summary>
		Sets the duration and the end date
		</summary>
		<param name="date">The date of the trend</param>
		<param name="duration">The duration in seconds</param>
		*/
        public void UpdateDurationEnd(int duration, DateTime date)
        {
            TimeSpan timeSpan = default(TimeSpan);
            while (true)
            {
                timeSpan = TimeSpan.FromSeconds(duration);
                // Same seconds conversion as UpdateDuration. The short overloads pass an empty Is
                // Prepared tag and an interval of 2, the same interval the full overload uses by
                // default.
                this.gTrend.UpdateDurationEnd(timeSpan, date, "", 2);
                return;
            }
        }

        /*<summary>
		Sets the duration and the end date
		</summary>
		<param name="date">The date of the trend</param>
		<param name="duration">The trends time period</param>
		*/
        public void UpdateDurationEnd(TimeSpan duration, DateTime date)
        {
            while (true)
            {
                // This matches the full overload called with its default interval of 2 and an
                // empty tag name.
                this.gTrend.UpdateDurationEnd(duration, date, "", 2);
                return;
            }
        }

        /*<summary>
		Sets the duration and the end date
		</summary>
		<param name="date">The date of the trend</param>
		<param name="duration">The trends time period</param>
		<param name="isPreparedPensTag">Defining if one of the logged tags is the Is Prepared tag, Data will be requested if this tag is 0</param>
		<param name="interval">The interval length in seconds</param>
		*/
        public void UpdateDurationEnd(TimeSpan duration, DateTime date, string isPreparedPensTag, int interval = 2)
        {
            while (true)
            {
                // The interval is forwarded as given. The parameter comment gives it in seconds,
                // and it is not range-checked here.
                this.gTrend.UpdateDurationEnd(duration, date, isPreparedPensTag, interval);
                return;
            }
        }

        /*<summary>
		Defining if the trend should show a single scale or multiple scales
		</summary>
		*/
        public void ShowSingleScale()
        {
            while (true)
            {
                this.gTrend.ShowSingleScale();
                return;
            }
        }

        /*<summary>
		Defining if the trend should show a single scale or multiple scales
		</summary>
		*/
        public void ShowMultipleScales()
        {
            while (true)
            {
                this.gTrend.ShowMultipleScales();
                return;
            }
        }

        /*<summary>
		Shows the current value for the pointed pen under the cursor line, if trend is paused
		</summary>
		<param name="tagName">Tag name of the trend pen</param>
		*/
        public double GetCursorValue(string tagName)
        {
            // The parameter comment limits the meaning of this value to a paused trend. This
            // wrapper forwards the read whether or not Pause was called.
            return this.gTrend.GetCursorValue(tagName);
        }
    }
}
