using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Microsoft.Research.DynamicDataDisplay;
using Kernel.Messages;
using Kernel.Tag;
using Kernel.Helpers;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace Graphics.Objects
{
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region Methods
#if false // repeat of GTrend.2.cs
        public void AddPen(string tagName, string description, int lineStyle, double thickness,
            string penColor, bool interpol, int marker, bool showLegend, bool showSpcMin,
            bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            // A null or empty tag adds no pen and logs nothing.
            if (String.IsNullOrEmpty(tagName))
                return;

            Pena Pena = new Pena(null);
            Pena.OriginalTag = tagName;
            Pena.Tag = tagName;
            Pena.CompiledObject = CompiledObject;
            Pena.NumberOfDecimals = NumberOfDecimals.Value;
            // A description of five question marks is treated as no description and stored as an
            // empty string.
            if (description == "?????")
            {
                description = string.Empty;
            }
            Pena.Description = description;
            Pena.OriginalTag = Pena.Tag;
            // Line style must be 0 to 4; anything else becomes 0 and is logged, and the pen is
            // still added.
            if (lineStyle < 0 || lineStyle > 4)
            {
                lineStyle = 0;
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.MainApplication, string.Format(StringTable.Trend_InvalidParameterCreate, StringTable.Trend_LineStyleParameter, tagName));
            }
            Pena.IndexLineStyle = lineStyle;
            Pena.Thickness = thickness;
            Pena.IsInterpol = interpol;
            // Marker must be 0 to 2; anything else becomes 0 and is logged.
            if (marker < 0 || marker > 2)
            {
                marker = 0;
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.MainApplication, string.Format(StringTable.Trend_InvalidParameterCreate, StringTable.Trend_MarkerParameter, tagName));
            }
            Pena.IndexMarkerType = marker;
            Pena.ShowInLegend = showLegend;
            Pena.SPC_Min = showSpcMin;
            Pena.SPC_Max = showSpcMax;
            Pena.SPC_Average = showSpcAvg;
            Pena.SPC_StandardDeviation = showSpcDev;
            // Out-of-range sigma falls back to 2, but the error is logged only when the
            // standard-deviation band is shown, since otherwise the value is unused.
            if (spcDevSigma < 1 || spcDevSigma > 3)
            {
                spcDevSigma = 2;
                if (showSpcDev)
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.MainApplication, string.Format(StringTable.Trend_InvalidParameterCreate, StringTable.Trend_SpcSigmaDeviationParameter, tagName));
            }
            // The sigma of 1 to 3 is stored as a zero-based index, so sigma 2 becomes index 1.
            Pena.Spc_StandardDeviationSigmaIndex = spcDevSigma - 1;
            // BrushConverter throws on an unparseable color string, so the pen falls back to black
            // and the bad value is logged.
            try
            {
                Pena.PenColor = new BrushConverter().ConvertFromString(penColor) as System.Windows.Media.SolidColorBrush;
            }
            catch (Exception)
            {
                Pena.PenColor = new BrushConverter().ConvertFromString("Black") as System.Windows.Media.SolidColorBrush;
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.MainApplication, string.Format(StringTable.Trend_InvalidParameterCreate, StringTable.Trend_PenColorParameter, tagName));
            }

            // When the chart is already loaded the pen is wired up and drawn at once; otherwise it
            // is only queued in penSettings, keyed by the pen, with an empty settings map.
            if (suiteTrendObject.IsLoaded)
            {
                AddPena(Pena);
                Pena.Initialized = true;
                return;
            }

            if (penSettings == null)
                penSettings = new Dictionary<IPena, Dictionary<string, string>>();
            // The lock covers only the check-and-add on the dictionary; its creation above is
            // outside it.
            lock (penSettings)
            {
                if (!penSettings.ContainsKey(Pena))
                    penSettings.Add(Pena, new Dictionary<string, string>());
            }
        }
#endif

        #region History && Live Data Load

        private void AddPena(Pena pena)
        {
            if (pena == null)
                return;

            pena.InitializeSource(suiteTrendObject.trendObject.Plotter, suiteTrendObject.trendObject.Duration, DateTime.Now);
            if (ParentDocument != null)
                pena.ScreenTags = this.ParentDocument.ScreenTags.Dic;

            pena.Subscribe(this.Engine, true);
            // AddingInicialPens is raised only for the duration of the plotter add.
            suiteTrendObject.trendObject.AddingInicialPens = true;
            suiteTrendObject.trendObject.AddPena(pena, true);
            suiteTrendObject.trendObject.AddingInicialPens = false;
            suiteTrendObject.StartPenaThread(ref pena);
            // The first pen sets the chart's date window to end at EndDate and span Duration;
            // later pens reuse that window.
            if (suiteTrendObject.trendObject.Penas.Count == 1)
            {
                suiteTrendObject.trendObject.InitializeDates(suiteTrendObject.trendObject.EndDate - suiteTrendObject.trendObject.Duration);
            }
            // History is requested after the date window is settled so it covers the current view.
            pena.GetHistory(suiteTrendObject.trendObject.InitialDate, suiteTrendObject.trendObject.EndDate, suiteTrendObject.trendObject.Interval, suiteTrendObject.trendObject.Dispatcher);
            suiteTrendObject.trendObject.Plotter.Viewport.UpdateMultipleScales();
            suiteTrendObject.AddPenWithSpc(pena);
            suiteTrendObject.trendObject.UpdatePenColors(suiteTrendObject.trendObject.Penas.IndexOf(pena));

            string tagType = ViewerTagManager.GetTagType(pena.OriginalTag);
            // Boolean pens get a fixed range of -0.2 to 1.2 so the 0 and 1 levels are not drawn on
            // the chart edges.
            if (tagType == "Boolean")
            {
                suiteTrendObject.trendObject.Min(pena, -0.2);
                suiteTrendObject.trendObject.Max(pena, 1.2);
            }
            else if (tagType == "Integer" || tagType == "Float")
            {
                // Numeric pens take the tag's min and max limits only when they parse as doubles;
                // an unparseable limit leaves that bound unchanged.
                if (double.TryParse(ViewerTagManager.GetTagProperty(pena.OriginalTag, (byte)PropArrayNames.MinValue, false).Value.ToString(), out var result1))
                {
                    suiteTrendObject.trendObject.Min(pena, result1);
                }
                if (double.TryParse(ViewerTagManager.GetTagProperty(pena.OriginalTag, (byte)PropArrayNames.MaxValue, false).Value.ToString(), out var result))
                {
                    suiteTrendObject.trendObject.Max(pena, result);
                }
            }
            suiteTrendObject.trendObject.Plotter.SetSpecificDateToView(suiteTrendObject.trendObject.EndDate);
        }

        #endregion

        #region Pen Properties

#if false // repeat of GTrend.3.cs
        public void SetPenaDescription(string tagName, string description)
        {
            if (tagName != null)
            {
                // Shown pens are matched by the tag name with TrendConstants.DescriptionString
                // appended, not by the bare tag name.
                var pena = this.suiteTrendObject.trendObject.Penas.FirstOrDefault(p => p.Tag == tagName + TrendConstants.DescriptionString);
                if (pena != null)
                {
                    this.suiteTrendObject.trendObject.Description(pena, description);
                }
                else
                {
                    // When no shown pen matches, the description is saved as a pen setting
                    // instead.
                    this.SetPenSetting(tagName, "description", description);
                }
            }
        }

        public void SetPenaLineStyle(string tagName, int lineStyle)
        {
            if (tagName != null)
            {
                var pena = this.suiteTrendObject.trendObject.Penas.FirstOrDefault(p => p.Tag == tagName + TrendConstants.DescriptionString);
                if (pena != null)
                {
                    this.suiteTrendObject.trendObject.LineStyle(pena, lineStyle);
                }
                else
                {
                    // When no shown pen matches, the line style is saved as a pen setting; here
                    // the value is not range-checked as in AddPen.
                    this.SetPenSetting(tagName, "lineStyle", lineStyle);
                }
            }
        }
#endif
        #endregion
        #endregion Methods
    }
}
