using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors.PropertyObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Graphics.Objects.Trend;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using ScottPlot;
using SYROZA.SymbolFactory.API;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region Private methods
#if false // repeat of GTrendScottPlot.8.2.cs
        /// <summary>
        /// Maps a change on a sub-object back to the name of the property that owns it, so the
        /// configuration is flagged for saving. Anything not matched falls through to the base
        /// class.
        /// </summary>
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == trendDefinitions)
            {
                // Selection and layout flags of the definitions list are excluded so that they do
                // not mark the trend definitions as changed.
                if (e.PropertyName != "SelectedItem" && e.PropertyName != "SelectedIndex"
                    && e.PropertyName != "GroupBoxVisibility" && e.PropertyName != "AllowColumnConfig")
                    SetChanging("TrendScottPlotDefinitions");
            }
            else if (obj == trendShownSettings)
            {
                SetChanging("TrendScottPlotShownSettings");
            }
            else if (obj == backgroundBrush || obj == (object)backgroundBrush.Expression)
            {
                // A change to the brush itself or to its Expression both count as a change of this
                // property. The same holds for the other brush branches below.
                SetChanging("TRScottPlotBackground");
            }
            else if (obj == plotAreaBrush || obj == (object)plotAreaBrush.Expression)
            {
                SetChanging("TRScottPlotPlotAreaBrush");
            }
            else if (obj == fontColorBrush || obj == (object)fontColorBrush.Expression)
            {
                SetChanging("TRScottPlotFontColor");
            }
            else if (obj == gridColorBrush || obj == (object)gridColorBrush.Expression)
            {
                SetChanging("TRScottPlotGridColor");
            }
            else if (obj == legendBackgroundBrush || obj == (object)legendBackgroundBrush.Expression)
            {
                SetChanging("TRScottPlotLegendBackground");
            }
            else if (obj == legendBorderColor || obj == (object)legendBorderColor.Expression)
            {
                SetChanging("TRScottPlotLegendBorderColor");
            }
            else if (obj == numberOfDecimals)
            {
                SetChanging("INumberOfDecimals");
            }
            else if (obj == refreshTime)
            {
                SetChanging("TRRefreshTime");
            }
            else
            {
                base.ProcessPropertyChanging(obj, e);
            }
        }
#endif
        #endregion

        #region Public methods
#if false // repeat of GTrendScottPlot.8.2.cs
        public FrameworkElement GetPreviewObject()
        {
            // The getter is read only for its side effects and the value is discarded. Keep it
            // before the return.
            _ = Component;
            return trendPlot;
        }

        public override Type getScriptWrapper()
        {
            return typeof(IGTrendScottPlot);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new ScriptGTrendScottPlot(this);
        }

        public void Pause()
        {
            // The field is read once, so the null check and the call use the same instance even if
            // the field is replaced in between.
            var dummy = trendPlot;
            if (dummy == null)
                return;

            dummy.Pause();
        }

        public void Play()
        {
            var dummy = trendPlot;
            if (dummy == null)
                return;
            
            dummy.Play();
        }

        public void PlayNow()
        {
            var dummy = trendPlot;
            if (dummy == null)
                return;
            
            dummy.PlayNow();
        }

        /// <summary>
        /// Adds a pen to the trend
        /// </summary>
        /// <param name="tagName">The tag name of the pen</param>
        /// <param name="description">The description to be used for the pen</param>
        /// <param name="lineStyle">The line style of the pen</param>
        /// <param name="thickness">The thickness of the pen</param>
        /// <param name="penColor">The color of the pen</param>
        /// <param name="interpol">Determines if the line between two pen entries should be interpolated</param>
        /// <param name="marker">Number of the pen marker</param>
        /// <param name="showLegend">Determines if the pen is shown in the legend</param>
        /// <param name="showSpcMin">Determines if the Min value should be calculated</param>
        /// <param name="showSpcMax">Determines if the Max value should be calculated</param>
        /// <param name="showSpcAvg">Determines if the Avg value should be calculated</param>
        /// <param name="showSpcDev">Determines if the Dev value should be calculated</param>
        /// <param name="spcDevSigma">Determines the DevSigma value</param>
        public void AddPen(string tagName, string description, int lineStyle, double thickness, string penColor,
            bool interpol, int marker, bool showLegend, bool showSpcMin, bool showSpcMax, bool showSpcAvg, bool showSpcDev, int spcDevSigma)
        {
            var dummy = trendPlot;
            if (dummy == null)
                return;

            // The number of decimals is taken from this object when the pen is added. Later
            // changes to it are not passed to this call.
            dummy.AddPen(tagName, description, lineStyle, thickness, penColor,
                interpol, marker, showLegend, showSpcMin, showSpcMax, showSpcAvg, showSpcDev, spcDevSigma, NumberOfDecimals.Value, CompiledObject);
        }

        /// <summary>
        /// Removes the pen with the specified tag name
        /// </summary>
        /// <param name="tagName">The tag name of the pen to be removed</param>
        public void RemovePen(string tagName)
        {
            var dummy = trendPlot;
            if (dummy == null)
                return;

            dummy.RemovePen(tagName);
        }

        /// <summary>
        /// Removes all pens from the trend
        /// </summary>
        public void RemoveAllPens()
        {
            var dummy = trendPlot;
            if (dummy == null)
                return;

            dummy.RemoveAllPens();
        }

        /// <summary>
        /// Hides (or shows) the specified pen in the trend
        /// </summary>
        /// <param name="tagName">The tag name of the pen that should be hidden</param>
        /// <param name="isHide">Determines whether the pen should be hidden or shown</param>
        public void HidePen(string tagName, bool isHide)
        {
            var dummy = trendPlot;
            if (dummy == null)
                return;

            dummy.HidePen(tagName, isHide);
        }
#endif

        /// <summary>
        /// Returns null without logging when there is no plot. An empty name or an unknown tag logs
        /// a warning. The tag comparison ignores case.
        /// </summary>
        private Trend.Pena FindPen2(string name)
        {
            if (trendPlot == null)
                return null;

            if (string.IsNullOrWhiteSpace(name))
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.IO, string.Format(StringTable.Trend_EmptyPenParameter, name, trendPlot.Name));
                return null;
            }

            // If several pens differ only in case, the first one in Pens wins.
            var pen = trendPlot.Pens.FirstOrDefault(t => string.Equals(t.TagName, name, StringComparison.OrdinalIgnoreCase));
            if (pen == null)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.IO, string.Format(StringTable.Trend_InvalidParameter, name, trendPlot.Name));
                return null;
            }

            return pen;
        }

#if false // repeat of GTrendScottPlot.8.2.cs
        public string GetPenDescription(string tagName)
        {
            var pen = FindPen2(tagName);
            // An unknown pen gives an empty string, the same as a pen with an empty description.
            return pen?.Description ?? string.Empty;
        }

        public void SetPenDescription(string tagName, string description)
        {
            if (trendPlot is null || string.IsNullOrEmpty(tagName))
                return;

            // Matching here is exact and case-sensitive, and a missing pen is ignored without a
            // log entry. The getters go through FindPen2, which ignores case and logs a warning.
            var pen = trendPlot.Pens.FirstOrDefault(t => t.TagName == tagName);
            if (pen == null)
                return;
            pen.Description = description;
        }

        public int GetPenLineStyle(string tagName)
        {
            var pen = FindPen2(tagName);
            // An unknown pen gives 0, which is also a valid line style.
            if (pen == null) return 0;
            return pen.IndexLineStyle;
        }

        public void SetPenLineStyle(string tagName, int lineStyle)
        {
            // Only styles 0 to 4 inclusive are accepted. This check runs before the plot check, so
            // a bad value is logged even when no plot exists.
            if (lineStyle < 0 || lineStyle > 4)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.PropertyChange, string.Format(StringTable.Trend_InvalidParameter, StringTable.Trend_LineStyleParameter, tagName));
                return;
            }

            if (trendPlot is null || string.IsNullOrEmpty(tagName))
                return;

            // Exact, case-sensitive match, as in SetPenDescription. A pen that FindPen2 finds by
            // ignoring case is not updated here.
            var pen = trendPlot.Pens.FirstOrDefault(t => t.TagName == tagName);
            if (pen == null)
                return;

            pen.IndexLineStyle = lineStyle;
        }

        public double GetPenThickness(string tagName)
        {
            var pen = FindPen2(tagName);
            // An unknown pen gives 0.
            return pen?.Thickness ?? 0;
        }
#endif
        #endregion
    }
}
