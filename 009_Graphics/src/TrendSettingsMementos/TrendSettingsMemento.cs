/*
 * Records thirty boolean Show flags of a trend graphic's TrendShownSettings so a change to them
 * can be undone and redone. The graphic is found by its index in the graphics list and, when it
 * sits in a GGrouping, by a saved child name. Restore copies the current flag values into a new
 * memento of the same type, then writes the saved values back, and returns the new memento so the
 * next call reverses this one. Both constructors store the same flags; the second also stores the
 * child name.
 */
using System.Collections.Generic;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;

namespace TrendSettingsMementos
{
    internal class TrendSettingsMemento : GraphicsMemento
    {
        /// <summary>
        /// Position of the target in the list passed to Restore; Restore indexes the list with it
        /// directly, so a value outside the list makes List indexing throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private readonly int graphicIndex;
        /// <summary>
        /// One field per flag, each holding the value to write back on Restore; all thirty are
        /// assigned in both constructors and read back one by one, so adding a flag means touching
        /// the fields, both constructors, both calls in Restore and the write-back block.
        /// </summary>
        private readonly bool oldShowPlay;
        private readonly bool oldShowPause;
        private readonly bool oldShowAddPen;
        private readonly bool oldShowSingleMultiScale;
        private readonly bool oldShowAdjustScale;
        private readonly bool oldShowFitToNow;
        private readonly bool oldShowPensDatagrid;
        private readonly bool oldShowTooltipButton;
        private readonly bool oldShowLockYAxis;
        private readonly bool oldShowZoomPositive;
        private readonly bool oldShowZoomNegative;
        private readonly bool oldShowExportToCsv;
        private readonly bool oldShowCursorColor;
        private readonly bool oldShowTag;
        private readonly bool oldShowDescription;
        private readonly bool oldShowSample;
        private readonly bool oldShowLineStyle;
        private readonly bool oldShowThickness;
        private readonly bool oldShowPenColor;
        private readonly bool oldShowInterpolated;
        private readonly bool oldShowMin;
        private readonly bool oldShowCursorValue;
        private readonly bool oldShowTagValue;
        private readonly bool oldShowMax;
        private readonly bool oldShowReset;
        private readonly bool oldShowMarker;
        private readonly bool oldShowShowLegend;
        private readonly bool oldShowHide;
        private readonly bool oldShowSPC;
        private readonly bool oldShowRemove;
        /// <summary>
        /// Null when the first constructor is used; Restore then uses the list item itself and
        /// builds the inverse memento without a name.
        /// </summary>
        private readonly string childName;

        /// <summary>
        /// Takes the flags in a fixed order that differs from the field order; every argument is
        /// bool, so the compiler cannot catch two swapped arguments, and the calls in Restore must
        /// pass the current values in exactly this order. For example, showTagValue comes after
        /// showRemove here, while its field sits between oldShowCursorValue and oldShowMax.
        /// </summary>
        public TrendSettingsMemento(int index, bool showPlay, bool showPause, bool showAddPen, bool showSingleMultiScale,
            bool showAdjustScale, bool showPensDatagrid, bool showZoomPositive, bool showZoomNegative,
            bool showCursorColor, bool showTag, bool showDescription, bool showSample, bool showLineStyle,
            bool showThickness, bool showPenColor, bool showInterpolated, bool showMin, bool showCursorValue,
            bool showMax, bool showReset, bool showMarker, bool showShowLegend, bool showHide, bool showSPC,
            bool showRemove, bool showTagValue, bool showFitToNow, bool showTooltipButton, bool showLockYAxis,
            bool showExportToCsv)
        {
            // Save GraphicsList index
            graphicIndex = index;

            // Save data
            oldShowPlay = showPlay;
            // Assignments follow the field order, not the parameter order, so match by name rather
            // than by position when editing.
            oldShowPause = showPause;
            oldShowAddPen = showAddPen;
            oldShowSingleMultiScale = showSingleMultiScale;
            oldShowAdjustScale = showAdjustScale;
            oldShowFitToNow = showFitToNow;
            oldShowPensDatagrid = showPensDatagrid;
            oldShowTooltipButton = showTooltipButton;
            oldShowLockYAxis = showLockYAxis;
            oldShowZoomPositive = showZoomPositive;
            oldShowZoomNegative = showZoomNegative;
            oldShowExportToCsv = showExportToCsv;
            oldShowCursorColor = showCursorColor;
            oldShowTag = showTag;
            oldShowDescription = showDescription;
            oldShowSample = showSample;
            oldShowLineStyle = showLineStyle;
            oldShowThickness = showThickness;
            oldShowPenColor = showPenColor;
            oldShowInterpolated = showInterpolated;
            oldShowMin = showMin;
            oldShowCursorValue = showCursorValue;
            oldShowTagValue = showTagValue;
            oldShowMax = showMax;
            oldShowReset = showReset;
            oldShowMarker = showMarker;
            oldShowShowLegend = showShowLegend;
            oldShowHide = showHide;
            oldShowSPC = showSPC;
            oldShowRemove = showRemove;
        }

        /// <summary>
        /// Same as the first constructor with the child name inserted as the second argument; the
        /// flag order after it is identical.
        /// </summary>
        public TrendSettingsMemento(int index, string name, bool showPlay, bool showPause, bool showAddPen,
            bool showSingleMultiScale, bool showAdjustScale, bool showPensDatagrid, bool showZoomPositive,
            bool showZoomNegative, bool showCursorColor, bool showTag, bool showDescription, bool showSample,
            bool showLineStyle, bool showThickness, bool showPenColor, bool showInterpolated, bool showMin,
            bool showCursorValue, bool showMax, bool showReset, bool showMarker, bool showShowLegend,
            bool showHide, bool showSPC, bool showRemove, bool showTagValue, bool showFitToNow,
            bool showTooltipButton, bool showLockYAxis, bool showExportToCsv)
        {
            // Save GraphicsList index
            graphicIndex = index;

            // Save data
            oldShowPlay = showPlay;
            oldShowPause = showPause;
            oldShowAddPen = showAddPen;
            oldShowSingleMultiScale = showSingleMultiScale;
            oldShowAdjustScale = showAdjustScale;
            oldShowFitToNow = showFitToNow;
            oldShowPensDatagrid = showPensDatagrid;
            oldShowTooltipButton = showTooltipButton;
            oldShowLockYAxis = showLockYAxis;
            oldShowZoomPositive = showZoomPositive;
            oldShowZoomNegative = showZoomNegative;
            oldShowExportToCsv = showExportToCsv;
            oldShowCursorColor = showCursorColor;
            oldShowTag = showTag;
            oldShowDescription = showDescription;
            oldShowSample = showSample;
            oldShowLineStyle = showLineStyle;
            oldShowThickness = showThickness;
            oldShowPenColor = showPenColor;
            oldShowInterpolated = showInterpolated;
            oldShowMin = showMin;
            oldShowCursorValue = showCursorValue;
            oldShowTagValue = showTagValue;
            oldShowMax = showMax;
            oldShowReset = showReset;
            oldShowMarker = showMarker;
            oldShowShowLegend = showShowLegend;
            oldShowHide = showHide;
            oldShowSPC = showSPC;
            oldShowRemove = showRemove;

            // Save GGrouping child name
            childName = name;
        }

        /// <summary>
        /// The returned memento holds the flags as they were before this call, so calling Restore
        /// on it puts them back. For example, if ShowPlay is true now and this memento holds false,
        /// this call sets it false and returns a memento holding true, whose Restore sets it true
        /// again and returns one holding false.
        /// </summary>
        public override Memento.IMemento<List<object>> Restore(List<object> graphicsList)
        {
            // The cast throws InvalidCastException if the item does not implement IGraphicObject.
            var g = (IGraphicObject)graphicsList[graphicIndex];
            // When a name is saved but the item is not a GGrouping, the name is ignored for lookup
            // yet still passed on to the inverse memento.
            if (g is GGrouping && !string.IsNullOrEmpty(childName))
                g = ((GGrouping)g).FindChildByName(childName);

            // Save current settings
            GTrendShownSettings currentData;
            // GTrend and GTrendScottPlot are checked separately, each exposing its own
            // TrendShownSettings; any other target type, or a null from FindChildByName (null
            // fails both is tests), falls to the else branch.
            if (g is GTrend)
            {
                currentData = ((GTrend) g).TrendShownSettings;
            }
            else if (g is GTrendScottPlot)
            {
                currentData = ((GTrendScottPlot) g).TrendShownSettings;
            }
            else
            {
                // This method attaches the new settings object to no graphic, so the writes below
                // reach only this object.
                currentData = new GTrendShownSettings();
            }

            // The inverse memento is built before any flag is changed; built afterwards, it would
            // record the saved values instead of the current ones and undoing this restore would
            // change nothing.
            Memento.IMemento<List<object>> undoRedo;
            // Choosing the constructor by childName keeps the inverse memento pointed at the same
            // grouped child as this one.
            if (string.IsNullOrEmpty(childName))
            {
                // Arguments are read in the constructor's parameter order, which is why
                // ShowPensDatagrid follows ShowAdjustScale here while the write-back below sets
                // ShowFitToNow between them.
                undoRedo = new TrendSettingsMemento(
                    graphicIndex,
                    currentData.ShowPlay.Value,
                    currentData.ShowPause.Value,
                    currentData.ShowAddPen.Value,
                    currentData.ShowSingleMultiScale.Value,
                    currentData.ShowAdjustScale.Value,
                    currentData.ShowPensDatagrid.Value,
                    currentData.ShowZoomPositive.Value,
                    currentData.ShowZoomNegative.Value,
                    currentData.ShowCursorColor.Value,
                    currentData.ShowTag.Value,
                    currentData.ShowDescription.Value,
                    currentData.ShowSample.Value,
                    currentData.ShowLineStyle.Value,
                    currentData.ShowThickness.Value,
                    currentData.ShowPenColor.Value,
                    currentData.ShowInterpolated.Value,
                    currentData.ShowMin.Value,
                    currentData.ShowCursorValue.Value,
                    currentData.ShowMax.Value,
                    currentData.ShowReset.Value,
                    currentData.ShowMarker.Value,
                    currentData.ShowShowLegend.Value,
                    currentData.ShowHide.Value,
                    currentData.ShowSPC.Value,
                    currentData.ShowRemove.Value,
                    currentData.ShowTagValue.Value,
                    currentData.ShowFitToNow.Value,
                    currentData.ShowTooltipButton.Value,
                    currentData.ShowLockYAxis.Value,
                    currentData.ShowExportToCsv.Value);
            }
            else
            {
                // Same reads as the branch above, with childName passed second.
                undoRedo = new TrendSettingsMemento(
                    graphicIndex, 
                    childName,
                    currentData.ShowPlay.Value,
                    currentData.ShowPause.Value,
                    currentData.ShowAddPen.Value,
                    currentData.ShowSingleMultiScale.Value,
                    currentData.ShowAdjustScale.Value,
                    currentData.ShowPensDatagrid.Value,
                    currentData.ShowZoomPositive.Value,
                    currentData.ShowZoomNegative.Value,
                    currentData.ShowCursorColor.Value,
                    currentData.ShowTag.Value,
                    currentData.ShowDescription.Value,
                    currentData.ShowSample.Value,
                    currentData.ShowLineStyle.Value,
                    currentData.ShowThickness.Value,
                    currentData.ShowPenColor.Value,
                    currentData.ShowInterpolated.Value,
                    currentData.ShowMin.Value,
                    currentData.ShowCursorValue.Value,
                    currentData.ShowMax.Value,
                    currentData.ShowReset.Value,
                    currentData.ShowMarker.Value,
                    currentData.ShowShowLegend.Value,
                    currentData.ShowHide.Value,
                    currentData.ShowSPC.Value,
                    currentData.ShowRemove.Value,
                    currentData.ShowTagValue.Value,
                    currentData.ShowFitToNow.Value,
                    currentData.ShowTooltipButton.Value,
                    currentData.ShowLockYAxis.Value,
                    currentData.ShowExportToCsv.Value);
            }

            // Recover the old settings
            currentData.InUndoRedo = true;
            // The flags are written one by one with InUndoRedo held true throughout and set false
            // only after the last write; the write order here follows the field order.
            currentData.ShowPlay.Value = oldShowPlay;
            currentData.ShowPause.Value = oldShowPause;
            currentData.ShowAddPen.Value = oldShowAddPen;
            currentData.ShowSingleMultiScale.Value = oldShowSingleMultiScale;
            currentData.ShowAdjustScale.Value = oldShowAdjustScale;
            currentData.ShowFitToNow.Value = oldShowFitToNow;
            currentData.ShowPensDatagrid.Value = oldShowPensDatagrid;
            currentData.ShowTooltipButton.Value = oldShowTooltipButton;
            currentData.ShowLockYAxis.Value = oldShowLockYAxis;
            currentData.ShowZoomPositive.Value = oldShowZoomPositive;
            currentData.ShowZoomNegative.Value = oldShowZoomNegative;
            currentData.ShowExportToCsv.Value = oldShowExportToCsv;
            currentData.ShowCursorColor.Value = oldShowCursorColor;
            currentData.ShowTag.Value = oldShowTag;
            currentData.ShowDescription.Value = oldShowDescription;
            currentData.ShowSample.Value = oldShowSample;
            currentData.ShowLineStyle.Value = oldShowLineStyle;
            currentData.ShowThickness.Value = oldShowThickness;
            currentData.ShowPenColor.Value = oldShowPenColor;
            currentData.ShowInterpolated.Value = oldShowInterpolated;
            currentData.ShowMin.Value = oldShowMin;
            currentData.ShowCursorValue.Value = oldShowCursorValue;
            currentData.ShowTagValue.Value = oldShowTagValue;
            currentData.ShowMax.Value = oldShowMax;
            currentData.ShowReset.Value = oldShowReset;
            currentData.ShowMarker.Value = oldShowMarker;
            currentData.ShowShowLegend.Value = oldShowShowLegend;
            currentData.ShowHide.Value = oldShowHide;
            currentData.ShowSPC.Value = oldShowSPC;
            currentData.ShowRemove.Value = oldShowRemove;
            currentData.InUndoRedo = false;

            // Return the undo/redo
            return undoRedo;
        }
    }
}
