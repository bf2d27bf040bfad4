using System;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Editors.PropertyObjects;
using Kernel.Tag;

namespace Graphics.Objects
{
    /// <summary>
    /// The members GTrendScottPlot's pieces use and none declares. The pieces of the second version
    /// (GTrendScottPlot.21 and the pieces that name plotObject) name the fields of GTrendScottPlot.cs
    /// otherwise; those names are bound here to the fields of GTrendScottPlot.cs, so each saved member
    /// is written once.
    /// </summary>
    public partial class GTrendScottPlot
    {
        private ref GTrendShownSettings TrendShownSettings2 => ref trendShownSettings;
        private ref GNumberOfDecimals DecimalPlaces => ref numberOfDecimals;
        private ref TrendScottPlotObject plotObject => ref trendPlot;
        private ref ITagProperty endDateTag2 => ref endDateTag;
        private ref IEvent initialDateEvent => ref firstTagEvent;
        private ref DateTime initialDateValue => ref initialValueCache;
        private ref DateTime endDateValue => ref endValueCache;
        private ref GBrushes brushCache => ref brushes;

        private DictionaryOfScreenTags GetScreenTag()
        {
            return ParentDocument?.ScreenTags;
        }

        private DictionaryOfScreenTags OnGetScreenTags()
        {
            return GetScreenTag();
        }

        private DictionaryOfScreenTags ScreenTags()
        {
            return GetScreenTag();
        }

        /// <summary>
        /// The refresh time's rule (as the property grid checks it, GViewSelectedItems): 200 ms or more.
        /// </summary>
        private bool AcceptValueIntEvent(ValidatedPropEditInt property, int newValue, ref string errorText)
        {
            if (newValue < 200)
            {
                errorText = ConfigSuite.Internationalization.StringTable.Trend_RefreshTime_limit_message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// A pen's screen tag points at another tag: once it is subscribed again, the window's history
        /// is read again for the trend's pens.
        /// </summary>
        private void OnPenDataSourceChanged(DataSourceChangedArgs args)
        {
            if (args == null || args.isStarting || trendPlot == null)
                return;
            trendPlot.UpdateDuration(trendPlot.GetTimeSpanDuration());
        }

        private string BuildAddInitialPensScript()
        {
            return BuildPenScript();
        }
    }
}
