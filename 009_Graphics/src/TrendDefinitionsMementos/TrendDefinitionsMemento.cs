/*
 * Records the main settings of one trend object so an undo/redo stack can put them back. A
 * snapshot stores the index of the object in the list that Restore receives, plus an optional
 * child name for a trend that sits inside a grouping. Restore finds the same object again and
 * copies its current definitions into a new memento of this type. Only after that does it write
 * the stored values onto the definitions. It returns the new memento, so each Restore hands back
 * the snapshot that reverses it, and undo and redo swap snapshots back and forth.
 */
using System;
using System.Collections.Generic;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Trend;
using Memento;
using WPFHelpers.Collections;

namespace TrendDefinitionsMementos
{
    /// <summary>
    /// Снимок основных настроек тренда для отмены/повтора
    /// </summary>
    internal class TrendDefinitionsMemento : GraphicsMemento
    {
        /// <summary>
        /// Position of the target in the list passed to Restore. Restore indexes that list
        /// directly, so the list must still hold the same object at this position, or the List
        /// indexer throws.
        /// </summary>
        private int objectIndex;
        private int trendGridIndex;
        private int penAreaGridIndex;
        private int toolbarGridIndex;
        private int timestampAreaGridIndex;
        private bool startPaused;
        private bool startCursor;
        private bool showPenArea;
        private bool showMultipleScales;
        private bool lockYAxis;
        private bool showTooltip;
        private bool showToolbar;
        private bool showTimestampArea;
        private double spcThickness;
        private int spcIndexLineStyle;
        private TimeSpan initialDuration;
        private string tagInitialDate;
        private string tagEndDate;
        /// <summary>
        /// Pens stored for the trend's initial pen set; Restore hands them to SetInitialPens rather
        /// than assigning a property.
        /// </summary>
        private PHIObservableCollectionWpf<Pena> initialPens;
        private bool limitAdditionalPens;
        /// <summary>
        /// Stored additional-pen entries, applied in Restore through SetAdditionalPens.
        /// </summary>
        private List<string> additionalPens;
        /// <summary>
        /// Set only by the second constructor. The first constructor leaves it null, and Restore
        /// treats null or empty as "use the listed object itself".
        /// </summary>
        private string childName;
        private int legendPosition;
        private bool showCursorValueInLegend;
        private bool showTagValueInLegend;
        private bool useDownsampling;
        private double samplingFactor;

        /// <summary>
        /// Parameter order differs from field order: showToolbar and showTimestampArea come before
        /// lockYAxis and showTooltip. Callers such as Restore below must pass arguments in this
        /// parameter order, not the field order.
        /// </summary>
        public TrendDefinitionsMemento(int objectIndex, int trendGridIndex, int penAreaGridIndex, int toolbarGridIndex, int timestampAreaGridIndex,
            bool startPaused, bool startCursor, bool showPenArea, bool showMultipleScales, bool showToolbar, bool showTimestampArea,
            bool lockYAxis, bool showTooltip, double spcThickness, int spcIndexLineStyle, TimeSpan initialDuration,
            string tagInitialDate, string tagEndDate, PHIObservableCollectionWpf<Pena> initialPens, bool limitAdditionalPens,
            List<string> additionalPens, int legendPosition, bool showCursorValueInLegend, bool showTagValueInLegend,
            bool useDownsampling, double samplingFactor)
        {
            this.objectIndex = objectIndex;
            this.trendGridIndex = trendGridIndex;
            this.penAreaGridIndex = penAreaGridIndex;
            this.toolbarGridIndex = toolbarGridIndex;
            this.timestampAreaGridIndex = timestampAreaGridIndex;
            this.startPaused = startPaused;
            this.startCursor = startCursor;
            this.showPenArea = showPenArea;
            this.showMultipleScales = showMultipleScales;
            this.showToolbar = showToolbar;
            this.showTimestampArea = showTimestampArea;
            this.lockYAxis = lockYAxis;
            this.showTooltip = showTooltip;
            this.spcThickness = spcThickness;
            this.spcIndexLineStyle = spcIndexLineStyle;
            this.initialDuration = initialDuration;
            this.tagInitialDate = tagInitialDate;
            this.tagEndDate = tagEndDate;
            this.initialPens = initialPens;
            this.limitAdditionalPens = limitAdditionalPens;
            this.additionalPens = additionalPens;
            this.legendPosition = legendPosition;
            this.showCursorValueInLegend = showCursorValueInLegend;
            this.showTagValueInLegend = showTagValueInLegend;
            this.useDownsampling = useDownsampling;
            this.samplingFactor = samplingFactor;
        }

        /// <summary>
        /// Same snapshot as the first constructor, but aimed at a named child inside a grouping; it
        /// chains to the first constructor and then sets only childName.
        /// </summary>
        public TrendDefinitionsMemento(int objectIndex, string childName, int trendGridIndex, int penAreaGridIndex, int toolbarGridIndex, int timestampAreaGridIndex,
            bool startPaused, bool startCursor, bool showPenArea, bool showMultipleScales, bool showToolbar, bool showTimestampArea,
            bool lockYAxis, bool showTooltip, double spcThickness, int spcIndexLineStyle, TimeSpan initialDuration,
            string tagInitialDate, string tagEndDate, PHIObservableCollectionWpf<Pena> initialPens, bool limitAdditionalPens,
            List<string> additionalPens, int legendPosition, bool showCursorValueInLegend, bool showTagValueInLegend,
            bool useDownsampling, double samplingFactor)
            : this(objectIndex, trendGridIndex, penAreaGridIndex, toolbarGridIndex, timestampAreaGridIndex,
                startPaused, startCursor, showPenArea, showMultipleScales, showToolbar, showTimestampArea,
                lockYAxis, showTooltip, spcThickness, spcIndexLineStyle, initialDuration,
                tagInitialDate, tagEndDate, initialPens, limitAdditionalPens,
                additionalPens, legendPosition, showCursorValueInLegend, showTagValueInLegend,
                useDownsampling, samplingFactor)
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
            // Without a child name, a grouping is used as is. With one, the lookup result replaces
            // it.
            if (graphicObject is GGrouping grouping && !string.IsNullOrEmpty(childName))
            {
                // If no child matches and this returns null, none of the type tests below match,
                // so the fallback branch is taken.
                graphicObject = grouping.FindChildByName(childName);
            }

            // Both trend kinds expose a TrendDefinitions of the same type, so the rest of Restore
            // works the same for either.
            GTrendDefinitions definitions;
            if (graphicObject is GTrend trend)
            {
                definitions = trend.TrendDefinitions;
            }
            else if (graphicObject is GTrendScottPlot scottPlotTrend)
            {
                definitions = scottPlotTrend.TrendDefinitions;
            }
            else
            {
                // Fallback for any other object: a new, unattached GTrendDefinitions. The reverse
                // snapshot then holds that new object's initial values, and the writes below go to
                // it.
                definitions = new GTrendDefinitions();
            }

            // The reverse snapshot must be taken before any write below; otherwise it would
            // capture the values being restored and undo would do nothing.
            IMemento<List<object>> reverse;
            if (string.IsNullOrEmpty(childName))
            {
                // Top-level form. It passes InitialPens.Clone() and CloneAdditionalPens() rather
                // than the live collections that the Set calls below act on.
                reverse = new TrendDefinitionsMemento(objectIndex, definitions.TrendGridIndex, definitions.PenAreaGridIndex,
                    definitions.ToolbarGridIndex, definitions.TimestampAreaGridIndex, definitions.StartPaused, definitions.StartCursor,
                    definitions.ShowPenArea, definitions.ShowMultipleScales, definitions.ShowToolbar, definitions.ShowTimestampArea,
                    definitions.LockYAxis, definitions.ShowTooltip, definitions.SpcThickness, definitions.SpcIndexLineStyle,
                    definitions.InitialDuration, definitions.TagInitialDate, definitions.TagEndDate,
                    (PHIObservableCollectionWpf<Pena>)definitions.InitialPens.Clone(), definitions.LimitAdditionalPens,
                    definitions.CloneAdditionalPens(), definitions.LegendPosition, definitions.ShowCursorValueInLegend,
                    definitions.ShowTagValueInLegend, definitions.UseDownsampling, definitions.SamplingFactor);
            }
            else
            {
                // Child form. Keeping childName lets the reverse snapshot find the same child
                // inside the grouping when it is restored.
                reverse = new TrendDefinitionsMemento(objectIndex, childName, definitions.TrendGridIndex, definitions.PenAreaGridIndex,
                    definitions.ToolbarGridIndex, definitions.TimestampAreaGridIndex, definitions.StartPaused, definitions.StartCursor,
                    definitions.ShowPenArea, definitions.ShowMultipleScales, definitions.ShowToolbar, definitions.ShowTimestampArea,
                    definitions.LockYAxis, definitions.ShowTooltip, definitions.SpcThickness, definitions.SpcIndexLineStyle,
                    definitions.InitialDuration, definitions.TagInitialDate, definitions.TagEndDate,
                    (PHIObservableCollectionWpf<Pena>)definitions.InitialPens.Clone(), definitions.LimitAdditionalPens,
                    definitions.CloneAdditionalPens(), definitions.LegendPosition, definitions.ShowCursorValueInLegend,
                    definitions.ShowTagValueInLegend, definitions.UseDownsampling, definitions.SamplingFactor);
            }

            // Raised around the writes so the definitions object can tell they come from
            // undo/redo. It is cleared only after the last write.
            definitions.InUndoRedo = true;
            definitions.TrendGridIndex = trendGridIndex;
            definitions.PenAreaGridIndex = penAreaGridIndex;
            definitions.ToolbarGridIndex = toolbarGridIndex;
            definitions.TimestampAreaGridIndex = timestampAreaGridIndex;
            definitions.StartPaused = startPaused;
            definitions.StartCursor = startCursor;
            definitions.ShowPenArea = showPenArea;
            definitions.ShowMultipleScales = showMultipleScales;
            definitions.LockYAxis = lockYAxis;
            definitions.ShowTooltip = showTooltip;
            definitions.ShowToolbar = showToolbar;
            definitions.ShowTimestampArea = showTimestampArea;
            definitions.SpcThickness = spcThickness;
            definitions.SpcIndexLineStyle = spcIndexLineStyle;
            definitions.InitialDuration = initialDuration;
            definitions.TagInitialDate = tagInitialDate;
            definitions.TagEndDate = tagEndDate;
            definitions.LimitAdditionalPens = limitAdditionalPens;
            definitions.LegendPosition = legendPosition;
            definitions.ShowCursorValueInLegend = showCursorValueInLegend;
            definitions.ShowTagValueInLegend = showTagValueInLegend;
            // Pens are applied through methods, after the scalar settings, while InUndoRedo is
            // still true.
            definitions.SetAdditionalPens(additionalPens);
            definitions.SetInitialPens(initialPens);
            definitions.UseDownsampling = useDownsampling;
            definitions.SamplingFactor = samplingFactor;
            definitions.InUndoRedo = false;

            // The caller keeps this as the opposite step. Restoring it writes back the values this
            // call replaced.
            return reverse;
        }
    }
}
