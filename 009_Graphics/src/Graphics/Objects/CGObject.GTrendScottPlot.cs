using ConfigSuite.AttributeHelper;
using Editors;
using Editors.PropertyObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Helpers;
using Kernel.Messages;
using System.Collections.Generic;
using System.ComponentModel;
using Graphics.Objects.Trend.Enums;
using Kernel.Tag;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
#if false // repeat of GTrendScottPlot.13.cs
        /// <summary>
        /// Gets the upper limit of a pen defined in the Trend.
        /// </summary>
        /// <param name="tagName">Name of the tag associated with the pen.</param>
        /// <param name="onlyDisplayedData">Indicates if the return value should be based only from 
        /// the data shown in the graphic or based on all data registered in the tag.</param>
        /// <returns>Returns the upper limit of the pen associated with the received tag name.</returns>
        public double GetPenMax(string tagName, bool onlyDisplayedData)
        {
            // A tag with no matching pen is logged as an error and gives 0, so callers always get
            // a number and never an exception.
            Pena pen = FindPenByTag(tagName);

            if (pen == null)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.TREND_SERVICE,
                    string.Format(StringTable.Trend_Function_Error_NoPen, tagName));
                return 0;
            }

            // plotObject may be null, for example when nothing has been plotted yet. dataSummary
            // is then null and the method returns 0 without logging.
            double?[] dataSummary = plotObject?.GetSPCValues(pen, onlyDisplayedData);

            // Index 1 of the summary holds the upper limit. A summary of length 0 or 1, or a null
            // entry, gives 0, so the caller cannot tell "no data" from a real limit of 0.
            return dataSummary == null || dataSummary.Length <= 1 ? 0 : dataSummary[1] ?? 0;
        }

        /// <summary>
        /// Gets the average of a pen defined in the Trend.
        /// </summary>
        /// <param name="tagName">Name of the tag associated with the pen.</param>
        /// <param name="onlyDisplayedData">Indicates if the return value should be based only from 
        /// the data shown in the graphic or based on all data registered in the tag.</param>
        /// <returns>Returns the average of the pen associated with the received tag name.</returns>
        public double GetPenAvg(string tagName, bool onlyDisplayedData)
        {
            Pena pen = FindPenByTag(tagName);

            if (pen == null)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.TREND_SERVICE,
                    string.Format(StringTable.Trend_Function_Error_NoPen, tagName));
                return 0;
            }

            double?[] dataSummary = plotObject?.GetSPCValues(pen, onlyDisplayedData);

            // Index 2 of the summary holds the average. A summary shorter than 3, or a null entry,
            // returns 0 in place of an average.
            return dataSummary == null || dataSummary.Length <= 2 ? 0 : dataSummary[2] ?? 0;
        }

        /// <summary>
        /// Gets the amount of points of a pen defined in the Trend.
        /// </summary>
        /// <param name="tagName">Name of the tag associated with the pen.</param>
        /// <param name="onlyDisplayedData">Indicates if the return value should be based only from 
        /// the data shown in the graphic or based on all data registered in the tag.</param>
        /// <returns>Returns the amount of points of the pen associated with the received tag name.</returns>
        public double GetPenCount(string tagName, bool onlyDisplayedData)
        {
            Pena pen = FindPenByTag(tagName);

            if (pen == null)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.TREND_SERVICE,
                    string.Format(StringTable.Trend_Function_Error_NoPen, tagName));
                return 0;
            }

            double?[] dataSummary = plotObject?.GetSPCValues(pen, onlyDisplayedData);

            // Index 6 of the summary holds the point count. A missing or short summary, or a null
            // entry, gives 0, so a count of 0 can also mean the pen has no summary.
            return dataSummary == null || dataSummary.Length <= 6 ? 0 : dataSummary[6] ?? 0;
        }

        /// <summary>
        /// Creates a copy of the information displayed in the trend.
        /// </summary>
        /// <returns>Copy of the trend.</returns>
        public override object Clone()
        {
            // The base clone leaves these properties shared with the original. Each one is cloned
            // so that editing the copy does not change this trend. Add any new reference-type
            // property here too.
            GTrendScottPlot t = (GTrendScottPlot) base.Clone();
            t.TrendDefinitions = this.TrendDefinitions.Clone() as GTrendDefinitions;
            t.Background = this.Background.Clone() as GPropBrush;
            t.PlotAreaBrush = this.PlotAreaBrush.Clone() as GPropBrush;
            t.FontColor = this.FontColor.Clone() as GPropBrush;
            t.GridColor = this.GridColor.Clone() as GPropBrush;
            t.NumberOfDecimals = this.NumberOfDecimals.Clone() as GNumberOfDecimals;
            t.TrendShownSettings = this.TrendShownSettings.Clone() as GTrendShownSettings;
            // The cast to PropEditInt picks which Clone runs. If the result is not a
            // ValidatedPropEditInt, `as` yields null, and the copy's RefreshTime is null.
            t.RefreshTime = ((PropEditInt) this.RefreshTime).Clone() as ValidatedPropEditInt;
            return t;
        }

        /// <summary>
        /// Updates the translation lib of the Trend.
        /// </summary>
        public override void UpdateLanguageExpression()
        {
            // Descriptions containing '@' or '#' are skipped and are not registered for
            // translation. Empty descriptions are skipped as well.
            foreach (Pena pen in TrendDefinitions.InitialPens)
            {
                // Checks whether the language is enabled and need the Translation.
                if (LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(pen.OriginalDescription))
                {
                    // Checks whether the Description is "Translatable" or not.
                    if (!pen.OriginalDescription.Contains('@') && !pen.OriginalDescription.Contains('#'))
                    {
                        // Updates the GPathItems Translation with the new language.
                        LanguageHelper.UpdateLanguageDictionary(pen.OriginalDescription);
                    }
                }
            }

            // The base update runs after the pen descriptions so that the base expressions are
            // refreshed last.
            base.UpdateLanguageExpression();
        }

        public override string getIndex()
        {
            // Identifier string for this object type. Changing it affects whatever looks objects
            // up by this index.
            return "trendScottPlot";
        }

        /// <summary>
        /// Gets a value indicating if the object has an error.
        /// </summary>
        public override bool HasError
        {
            get
            {
                // Reads the backing fields rather than the properties. A null field throws here.
                return base.HasError || trendDefinitions.HasError || backgroundBrush.HasError ||
                       plotAreaBrush.HasError || fontColorBrush.HasError || gridColorBrush.HasError;
            }
        }
#endif

        [Browsable(false)]
        public string HTMLChartLib
        {
            get
            {
                string retorno = "\n\t\t<!-- ChartLib's -->";
                // Every script path is WebRelativePath followed by WebApiJqPlotPath. The core
                // jqplot script comes first because the plugins after it extend it.
                retorno += "\n\t\t<script language=\"javascript\" type=\"text/javascript\" src=\"" +
                           ParentDocument.WebRelativePath + Paths.WebApiJqPlotPath +
                           "/jquery.jqplot.min.js\"></script>";
                retorno += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath +
                           Paths.WebApiJqPlotPath +
                           "/plugins/jqplot.canvasTextRenderer.min.js\"></script>";
                retorno += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath +
                           Paths.WebApiJqPlotPath + "/plugins/jqplot.barRenderer.min.js\"></script>";
                retorno += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath +
                           Paths.WebApiJqPlotPath +
                           "/plugins/jqplot.categoryAxisRenderer.min.js\"></script>";
                retorno += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath +
                           Paths.WebApiJqPlotPath +
                           "/plugins/jqplot.pointLabels.min.js\"></script>";
                retorno += "\n\t\t<script type=\"text/javascript\" src=\"" + ParentDocument.WebRelativePath +
                           Paths.WebApiJqPlotPath + "/plugins/jqplot.pieRenderer.min.js\"></script>";
                return retorno;
            }
        }

        public override string HTMLHeadScript
        {
            get
            {
                string retorno = base.HTMLHeadScript;
                // Comparing with == true also treats a null StartPaused, if the type is nullable,
                // as not paused.
                if (TrendDefinitions.StartPaused == true)
                {
                    // Pauses the client trend 100 ms after the head script runs, so the web chart
                    // is created before Pause is called. Name.Text is emitted as a bare JavaScript
                    // identifier, so it must be a valid script name.
                    retorno += "\n\t\t\tsetTimeout(function (trend) { trend.Pause(); }, 100, " +
                               Name.Text + ");";
                }

                return retorno;
            }
        }

#if false // repeat of GTrendScottPlot.13.cs
        public override void UpdateLanguageChanged()
        {
            // Returns before the base update as well, so nothing is refreshed while languages are
            // disabled.
            if (!LanguageHelper.IsLanguageEnabled)
                return;

            // OriginalDescription keeps the untranslated key, and only Description is overwritten.
            // Repeated language changes therefore always translate from the key and not from an
            // earlier translation.
            foreach (Pena pen in TrendDefinitions.InitialPens)
            {
                // Checks whether the language is enabled and need the Translation.
                if (LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(pen.OriginalDescription))
                {
                    // Checks whether the Description is "Translatable" or not.
                    if (!pen.OriginalDescription.Contains('@') && !pen.OriginalDescription.Contains('#'))
                    {
                        // Gets the translated Description value in the current language.
                        pen.Description = LanguageHelper.GetLanguageValue(pen.OriginalDescription);
                    }
                }
            }

            base.UpdateLanguageChanged();
        }

        /// <summary>
        /// Uses non-short-circuit &amp; so every part is validated and adds its messages to errors
        /// even after an earlier part has failed. The base call receives fileName but not filePath.
        /// </summary>
        public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
        {
            return base.Validate(ref errors, fileName)
                   & trendDefinitions.Validate("", ref errors, "Trend Configuration", Name.Text, fileName, "")
                   & backgroundBrush.Validate("", ref errors, "Background", Name.Text, fileName, "")
                   & plotAreaBrush.Validate("", ref errors, "PlotAreaBrush", Name.Text, fileName, "")
                   & fontColorBrush.Validate("", ref errors, "FontColor", Name.Text, fileName, "")
                   & gridColorBrush.Validate("", ref errors, "GridColor", Name.Text, fileName, "");
        }
#endif
    }
}
