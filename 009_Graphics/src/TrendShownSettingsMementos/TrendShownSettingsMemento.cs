/*
 * Records which buttons and pen columns of one trend are shown, so an undo/redo stack can put them
 * back. A snapshot stores the index of the object in the list that Restore receives, plus an
 * optional child name for a trend inside a grouping. Restore resolves that object, reads each
 * current visibility setting through its Value into a new memento of this type, then writes the
 * stored flags into the same Value properties. It returns the new memento, so restoring it
 * reverses the call. All stored fields are readonly, so a snapshot never changes after
 * construction.
 */
using System.Collections.Generic;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Memento;

namespace TrendShownSettingsMementos
{
    /// <summary>
    /// Снимок видимости кнопок и колонок тренда для отмены/повтора
    /// </summary>
    internal class TrendShownSettingsMemento : GraphicsMemento
    {
        /// <summary>
        /// Position of the target in the list passed to Restore. The list must hold the same object
        /// there when Restore runs, or the List indexer throws.
        /// </summary>
        private readonly int objectIndex;
        private readonly bool showPlay;
        private readonly bool showPause;
        private readonly bool showAddPen;
        private readonly bool showSingleMultiScale;
        private readonly bool showAdjustScale;
        private readonly bool showFitToNow;
        private readonly bool showPensDatagrid;
        private readonly bool showTooltipButton;
        private readonly bool showLockYAxis;
        private readonly bool showZoomPositive;
        private readonly bool showZoomNegative;
        private readonly bool showExportToCsv;
        private readonly bool showCursorColor;
        private readonly bool showTag;
        private readonly bool showDescription;
        private readonly bool showSample;
        private readonly bool showLineStyle;
        private readonly bool showThickness;
        private readonly bool showPenColor;
        private readonly bool showInterpolated;
        private readonly bool showMin;
        private readonly bool showCursorValue;
        private readonly bool showTagValue;
        private readonly bool showMax;
        private readonly bool showReset;
        private readonly bool showMarker;
        private readonly bool showShowLegend;
        private readonly bool showHide;
        private readonly bool showSpc;
        private readonly bool showRemove;
        /// <summary>
        /// Set only by the second constructor. The first leaves it null, and Restore then uses the
        /// listed object itself instead of a child.
        /// </summary>
        private readonly string childName;

        /// <summary>
        /// Parameter order does not follow field order. For example, showPensDatagrid is the sixth
        /// flag, while showTagValue, showFitToNow, showTooltipButton, showLockYAxis and
        /// showExportToCsv come last. Restore passes its reads in exactly this order, so any new
        /// flag must be added to the parameters, the field assignments, both reverse calls in
        /// Restore and the writes there.
        /// </summary>
        public TrendShownSettingsMemento(int objectIndex, bool showPlay, bool showPause, bool showAddPen, bool showSingleMultiScale,
            bool showAdjustScale, bool showPensDatagrid, bool showZoomPositive, bool showZoomNegative, bool showCursorColor,
            bool showTag, bool showDescription, bool showSample, bool showLineStyle, bool showThickness, bool showPenColor,
            bool showInterpolated, bool showMin, bool showCursorValue, bool showMax, bool showReset, bool showMarker,
            bool showShowLegend, bool showHide, bool showSpc, bool showRemove, bool showTagValue, bool showFitToNow,
            bool showTooltipButton, bool showLockYAxis, bool showExportToCsv)
        {
            this.objectIndex = objectIndex;
            this.showPlay = showPlay;
            this.showPause = showPause;
            this.showAddPen = showAddPen;
            this.showSingleMultiScale = showSingleMultiScale;
            this.showAdjustScale = showAdjustScale;
            this.showFitToNow = showFitToNow;
            this.showPensDatagrid = showPensDatagrid;
            this.showTooltipButton = showTooltipButton;
            this.showLockYAxis = showLockYAxis;
            this.showZoomPositive = showZoomPositive;
            this.showZoomNegative = showZoomNegative;
            this.showExportToCsv = showExportToCsv;
            this.showCursorColor = showCursorColor;
            this.showTag = showTag;
            this.showDescription = showDescription;
            this.showSample = showSample;
            this.showLineStyle = showLineStyle;
            this.showThickness = showThickness;
            this.showPenColor = showPenColor;
            this.showInterpolated = showInterpolated;
            this.showMin = showMin;
            this.showCursorValue = showCursorValue;
            this.showTagValue = showTagValue;
            this.showMax = showMax;
            this.showReset = showReset;
            this.showMarker = showMarker;
            this.showShowLegend = showShowLegend;
            this.showHide = showHide;
            this.showSpc = showSpc;
            this.showRemove = showRemove;
        }

        /// <summary>
        /// Snapshot aimed at a named child inside a grouping. It chains to the first constructor
        /// with the same flag order, then adds childName.
        /// </summary>
        public TrendShownSettingsMemento(int objectIndex, string childName, bool showPlay, bool showPause, bool showAddPen, bool showSingleMultiScale,
            bool showAdjustScale, bool showPensDatagrid, bool showZoomPositive, bool showZoomNegative, bool showCursorColor,
            bool showTag, bool showDescription, bool showSample, bool showLineStyle, bool showThickness, bool showPenColor,
            bool showInterpolated, bool showMin, bool showCursorValue, bool showMax, bool showReset, bool showMarker,
            bool showShowLegend, bool showHide, bool showSpc, bool showRemove, bool showTagValue, bool showFitToNow,
            bool showTooltipButton, bool showLockYAxis, bool showExportToCsv)
            : this(objectIndex, showPlay, showPause, showAddPen, showSingleMultiScale,
                showAdjustScale, showPensDatagrid, showZoomPositive, showZoomNegative, showCursorColor,
                showTag, showDescription, showSample, showLineStyle, showThickness, showPenColor,
                showInterpolated, showMin, showCursorValue, showMax, showReset, showMarker,
                showShowLegend, showHide, showSpc, showRemove, showTagValue, showFitToNow,
                showTooltipButton, showLockYAxis, showExportToCsv)
        {
            this.childName = childName;
        }

        /// <summary>
        /// Применяет снимок к тренду и возвращает обратный снимок
        /// </summary>
        public override IMemento<List<object>> Restore(List<object> objects)
        {
            // Throws if the entry is not an IGraphicObject.
            IGraphicObject graphicObject = (IGraphicObject)objects[objectIndex];
            // A grouping with no child name is kept as is. With a name, it is replaced by the
            // lookup result.
            if (graphicObject is GGrouping grouping && !string.IsNullOrEmpty(childName))
            {
                // A null result matches neither trend type below, so the fallback branch runs.
                graphicObject = grouping.FindChildByName(childName);
            }

            // Both trend kinds expose a GTrendShownSettings, so the reads and writes below are the
            // same for either.
            GTrendShownSettings settings;
            if (graphicObject is GTrend trend)
            {
                settings = trend.TrendShownSettings;
            }
            else if (graphicObject is GTrendScottPlot scottPlotTrend)
            {
                settings = scottPlotTrend.TrendShownSettings;
            }
            else
            {
                // For any other object, a new, unattached settings object is used. The reverse
                // snapshot then holds its initial flag values, and the writes below land on it.
                settings = new GTrendShownSettings();
            }

            // Captured before any write. Building it after the writes would store the flags being
            // restored, and undoing it would change nothing.
            IMemento<List<object>> reverse;
            if (string.IsNullOrEmpty(childName))
            {
                // Top-level form. Each argument reads .Value, so the snapshot holds plain bools.
                // Later changes to the settings objects do not alter it.
                reverse = new TrendShownSettingsMemento(objectIndex, settings.ShowPlay.Value, settings.ShowPause.Value,
                    settings.ShowAddPen.Value, settings.ShowSingleMultiScale.Value, settings.ShowAdjustScale.Value,
                    settings.ShowPensDatagrid.Value, settings.ShowZoomPositive.Value, settings.ShowZoomNegative.Value,
                    settings.ShowCursorColor.Value, settings.ShowTag.Value, settings.ShowDescription.Value,
                    settings.ShowSample.Value, settings.ShowLineStyle.Value, settings.ShowThickness.Value,
                    settings.ShowPenColor.Value, settings.ShowInterpolated.Value, settings.ShowMin.Value,
                    settings.ShowCursorValue.Value, settings.ShowMax.Value, settings.ShowReset.Value,
                    settings.ShowMarker.Value, settings.ShowShowLegend.Value, settings.ShowHide.Value,
                    settings.ShowSPC.Value, settings.ShowRemove.Value, settings.ShowTagValue.Value,
                    settings.ShowFitToNow.Value, settings.ShowTooltipButton.Value, settings.ShowLockYAxis.Value,
                    settings.ShowExportToCsv.Value);
            }
            else
            {
                // Child form. It carries childName so the reverse snapshot resolves the same child
                // in the grouping.
                reverse = new TrendShownSettingsMemento(objectIndex, childName, settings.ShowPlay.Value, settings.ShowPause.Value,
                    settings.ShowAddPen.Value, settings.ShowSingleMultiScale.Value, settings.ShowAdjustScale.Value,
                    settings.ShowPensDatagrid.Value, settings.ShowZoomPositive.Value, settings.ShowZoomNegative.Value,
                    settings.ShowCursorColor.Value, settings.ShowTag.Value, settings.ShowDescription.Value,
                    settings.ShowSample.Value, settings.ShowLineStyle.Value, settings.ShowThickness.Value,
                    settings.ShowPenColor.Value, settings.ShowInterpolated.Value, settings.ShowMin.Value,
                    settings.ShowCursorValue.Value, settings.ShowMax.Value, settings.ShowReset.Value,
                    settings.ShowMarker.Value, settings.ShowShowLegend.Value, settings.ShowHide.Value,
                    settings.ShowSPC.Value, settings.ShowRemove.Value, settings.ShowTagValue.Value,
                    settings.ShowFitToNow.Value, settings.ShowTooltipButton.Value, settings.ShowLockYAxis.Value,
                    settings.ShowExportToCsv.Value);
            }

            // Raised before the first write so the settings object can tell these changes come
            // from undo/redo. It is cleared after the last one.
            settings.InUndoRedo = true;
            // Each setting is an object with a Value; the flags are written into those existing
            // objects rather than replacing them.
            settings.ShowPlay.Value = showPlay;
            settings.ShowPause.Value = showPause;
            settings.ShowAddPen.Value = showAddPen;
            settings.ShowSingleMultiScale.Value = showSingleMultiScale;
            settings.ShowAdjustScale.Value = showAdjustScale;
            settings.ShowFitToNow.Value = showFitToNow;
            settings.ShowPensDatagrid.Value = showPensDatagrid;
            settings.ShowTooltipButton.Value = showTooltipButton;
            settings.ShowLockYAxis.Value = showLockYAxis;
            settings.ShowZoomPositive.Value = showZoomPositive;
            settings.ShowZoomNegative.Value = showZoomNegative;
            settings.ShowExportToCsv.Value = showExportToCsv;
            settings.ShowCursorColor.Value = showCursorColor;
            settings.ShowTag.Value = showTag;
            settings.ShowDescription.Value = showDescription;
            settings.ShowSample.Value = showSample;
            settings.ShowLineStyle.Value = showLineStyle;
            settings.ShowThickness.Value = showThickness;
            settings.ShowPenColor.Value = showPenColor;
            settings.ShowInterpolated.Value = showInterpolated;
            settings.ShowMin.Value = showMin;
            settings.ShowCursorValue.Value = showCursorValue;
            settings.ShowTagValue.Value = showTagValue;
            settings.ShowMax.Value = showMax;
            settings.ShowReset.Value = showReset;
            settings.ShowMarker.Value = showMarker;
            settings.ShowShowLegend.Value = showShowLegend;
            settings.ShowHide.Value = showHide;
            settings.ShowSPC.Value = showSpc;
            settings.ShowRemove.Value = showRemove;
            // Cleared only after all thirty flags are written.
            settings.InUndoRedo = false;

            // The opposite step for the caller's stack. Restoring it writes back the flags this
            // call replaced.
            return reverse;
        }
    }
}
