/*
 * Copies, compares and merges trend display settings held by GTrendDefinitions. Clone builds a
 * full copy through CopyFrom, which clones each initial Pena and copies the additional pen names
 * into a new list, and copyDefs runs the same copy into the current instance. Clone(object)
 * instead builds a new instance that, for most settings, keeps a value only where this instance
 * and the other agree. CompareTo returns 0 when every checked setting matches and 1 otherwise, so
 * it works as an equality test rather than an ordering. ScreenTagDic is built lazily from a
 * handler the first time it is read.
 */
using System;
using System.Collections.Generic;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using WPFHelpers.Collections;

namespace Graphics.Objects
{
    public partial class GTrendDefinitions : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.INotifyPropertyChanging,
        ICloneable, IComparable, Graphics.Objects.Properties.IGraphicProperty, Kernel.Helpers.ICommonProperty, Kernel.Helpers.ITooltip
    {
        /// <summary>
        /// Full copy: a new instance is filled by CopyFrom, so the initial pens are cloned one by
        /// one instead of being shared with this instance.
        /// </summary>
        public object Clone()
        {
            var temp = new GTrendDefinitions();
            CopyFrom(temp, this);
            return temp;
        }

        /// <summary>
        /// Merges this instance with obj. Each guarded setting is copied only when both hold the
        /// same value; otherwise temp keeps the value a new GTrendDefinitions starts with. For
        /// example, if this StartPaused is true and the other is false, temp.StartPaused keeps its
        /// default. obj must be a GTrendDefinitions, or the cast throws InvalidCastException.
        /// </summary>
        public object Clone(object obj)
        {
            GTrendDefinitions temp = new GTrendDefinitions();
            GTrendDefinitions other = (GTrendDefinitions)obj;

            if (TrendGridIndex == other.TrendGridIndex)
                temp.TrendGridIndex = TrendGridIndex;

            if (PenAreaGridIndex == other.PenAreaGridIndex)
                temp.PenAreaGridIndex = PenAreaGridIndex;

            if (TimestampAreaGridIndex == other.TimestampAreaGridIndex)
                temp.TimestampAreaGridIndex = TimestampAreaGridIndex;

            if (StartPaused == other.StartPaused)
                temp.StartPaused = StartPaused;

            if (StartCursor == other.StartCursor)
                temp.StartCursor = StartCursor;

            if (ShowPenArea == other.ShowPenArea)
                temp.ShowPenArea = ShowPenArea;

            if (ShowToolbar == other.ShowToolbar)
                temp.ShowToolbar = ShowToolbar;

            if (ShowTimestampArea == other.ShowTimestampArea)
                temp.ShowTimestampArea = ShowTimestampArea;

            if (ShowMultipleScales == other.ShowMultipleScales)
                temp.ShowMultipleScales = ShowMultipleScales;

            // These four legend and zoom settings are taken from this instance without being
            // compared to other.
            temp.LegendPosition = LegendPosition;
            temp.ShowCursorValueInLegend = ShowCursorValueInLegend;
            temp.ShowTagValueInLegend = ShowTagValueInLegend;
            temp.ZoomMouseWheelType = ZoomMouseWheelType;

            if (SpcThickness == other.SpcThickness)
                temp.SpcThickness = SpcThickness;

            if (SpcIndexLineStyle == other.SpcIndexLineStyle)
                temp.SpcIndexLineStyle = SpcIndexLineStyle;

            if (InitialDuration == other.InitialDuration)
                temp.InitialDuration = InitialDuration;

            if (TagInitialDate == other.TagInitialDate)
                temp.TagInitialDate = TagInitialDate;

            if (TagEndDate == other.TagEndDate)
                temp.TagEndDate = TagEndDate;

            // The initial pens pass to temp through SetInitialPens only when IsInitialPensEquals
            // reports that other's initial pens equal this instance's.
            if (IsInitialPensEquals(other.InitialPens))
                temp.SetInitialPens(InitialPens);

            if (LimitAdditionalPens == other.LimitAdditionalPens)
                temp.LimitAdditionalPens = LimitAdditionalPens;

            // The names are copied before the comparison, so temp never holds a reference to this
            // instance's own list.
            List<string> pensList = new List<string>();
            foreach (var item in AdditionalPens) pensList.Add(item);

            // The check is one way: every pen of this instance must appear in other's list. For
            // example, this {A} against other {A, B} passes, and temp receives {A}.
            if (CompareAdditionalPens(other.AdditionalPens))
                temp.AdditionalPens = pensList;

            if (UseDownsampling == other.UseDownsampling)
                temp.UseDownsampling = UseDownsampling;

            if (SamplingFactor == other.SamplingFactor)
                temp.SamplingFactor = SamplingFactor;

            return temp;
        }

        /// <summary>
        /// Returns a new list with the same strings, so callers can add or remove names without
        /// changing AdditionalPens.
        /// </summary>
        public List<string> CloneAdditionalPens()
        {
            List<string> toReturn = new List<string>();

            foreach (var item in AdditionalPens) toReturn.Add(item);

            return toReturn;
        }

        #region Metodos

        /// <summary>
        /// Overwrites every setting of destino with origem's, including ToolbarGridIndex. Lists and
        /// collections are rebuilt instead of being assigned by reference.
        /// </summary>
        private void CopyFrom(GTrendDefinitions destino, GTrendDefinitions origem)
        {
            destino.StartPaused = origem.StartPaused;
            destino.TimestampAreaGridIndex = origem.TimestampAreaGridIndex;
            destino.PenAreaGridIndex = origem.PenAreaGridIndex;
            destino.ToolbarGridIndex = origem.ToolbarGridIndex;
            destino.TrendGridIndex = origem.TrendGridIndex;
            destino.StartCursor = origem.StartCursor;
            destino.ShowMultipleScales = origem.ShowMultipleScales;
            destino.ShowPenArea = origem.ShowPenArea;
            destino.ShowTimestampArea = origem.ShowTimestampArea;
            destino.ShowToolbar = origem.ShowToolbar;
            
            // A new collection is assigned first, so destino's previous pens are dropped. Each pen
            // goes through Pena.Clone, and the as cast adds null if Clone returns something other
            // than a Pena.
            destino.InitialPens = new PHIObservableCollectionWpf<Pena>();
            foreach (var item in origem.InitialPens) destino.InitialPens.Add(item.Clone() as Pena);

            List<string> pensList = new List<string>();
            foreach (var item in origem.AdditionalPens) pensList.Add(item);
            destino.AdditionalPens = pensList;
            destino.LimitAdditionalPens = origem.LimitAdditionalPens;

            destino.InitialDuration = origem.InitialDuration;
            destino.TagEndDate = origem.TagEndDate;
            destino.TagInitialDate = origem.TagInitialDate;
            destino.ShowCursorValueInLegend = origem.ShowCursorValueInLegend;
            destino.ShowTagValueInLegend = origem.ShowTagValueInLegend;
            destino.LegendPosition = origem.LegendPosition;
            destino.ZoomMouseWheelType = origem.ZoomMouseWheelType;

            destino.UseDownsampling = origem.UseDownsampling;
            destino.SamplingFactor = origem.SamplingFactor;

            destino.SpcThickness = origem.SpcThickness;
            destino.SpcIndexLineStyle = origem.SpcIndexLineStyle;
        }

        /// <summary>
        /// Replaces all settings of this instance with those of baseDefs through CopyFrom.
        /// </summary>
        public void copyDefs(GTrendDefinitions baseDefs)
        {
            CopyFrom(this, baseDefs);
        }

        #endregion

        #region Dictionary de telas

        /// <summary>
        /// Dictionary de libTag e nome da tela para a tooltip
        /// </summary>
        public DictionaryOfScreenTags ScreenTagDic
        {
            // When screenTagDic is null and a handler exists, the handler's result is stored and
            // returned, so later reads reuse it. With no handler the getter returns null, and it
            // tries again on the next read. Setting null makes the next read call the handler
            // again.
            get => screenTagDic ?? ( screenTagHandler != null ? screenTagDic = screenTagHandler() : null);
            set => screenTagDic = value;
        }

        #endregion

        /// <summary>
        /// Indica se as escalas devem ser exibidas (somente para ser usado na preview do device config)
        /// </summary>
        public bool InitialShowMultipleScales
        {
            get
            {
                // Reads the stored initial field, not ShowMultipleScales. There is no setter here.
                return initialShowMultipleScales;
            }
        }

        #region [ Object ]

        /// <summary>
        /// Método para comparar se duas instâncias de <see cref="GTrendDefinitions"/> são iguais
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // Returns 1 for null, for other types and for any mismatch, and never returns a
            // negative value. ToolbarGridIndex, ZoomMouseWheelType, SpcThickness and
            // SpcIndexLineStyle are not among the checked settings, so instances that differ only
            // in these return 0.
            GTrendDefinitions originalObj = null;

            if (null == (originalObj = obj as GTrendDefinitions))
                return 1;

            if (originalObj.TrendGridIndex != this.TrendGridIndex)
                return 1;

            if (originalObj.StartPaused != this.StartPaused)
                return 1;

            if (originalObj.ShowToolbar != this.ShowToolbar)
                return 1;

            if (originalObj.ShowPenArea != this.ShowPenArea)
                return 1;

            if (originalObj.ShowTimestampArea != this.ShowTimestampArea)
                return 1;

            if (originalObj.PenAreaGridIndex != this.PenAreaGridIndex)
                return 1;

            if (originalObj.TimestampAreaGridIndex != this.TimestampAreaGridIndex)
                return 1;

            if (originalObj.StartCursor != this.StartCursor)
                return 1;

            if (originalObj.TagEndDate != this.TagEndDate)
                return 1;

            // The pen checks run on originalObj against this instance's lists. For additional
            // pens, this asks whether every pen of obj is in this instance's list.
            if (!originalObj.CompareAdditionalPens(this.AdditionalPens))
                return 1;

            if (!originalObj.IsInitialPensEquals(this.InitialPens))
                return 1;

            if (originalObj.LimitAdditionalPens != this.LimitAdditionalPens)
                return 1;

            if (originalObj.InitialDuration != this.InitialDuration)
                return 1;

            if (originalObj.TagInitialDate != this.TagInitialDate)
                return 1;


            if (originalObj.ShowMultipleScales != this.ShowMultipleScales)
                return 1;

            if (originalObj.ShowCursorValueInLegend != this.ShowCursorValueInLegend)
                return 1;

            if (originalObj.LegendPosition != this.LegendPosition)
                return 1;

            if (originalObj.ShowTagValueInLegend != this.ShowTagValueInLegend)
                return 1;

            if (originalObj.SamplingFactor != this.SamplingFactor)
                return 1;

            if (originalObj.UseDownsampling != this.UseDownsampling)
                return 1;


            return 0;
        }

        /// <summary>
        /// Método que verifica se todas as canetas extras estão contidas na lista informada
        /// </summary>
        /// <param name="pensToCompare"></param>
        /// <returns></returns>
        public bool CompareAdditionalPens(List<string> pensToCompare)
        {
            // Containment is checked in one direction only, using case-sensitive string equality.
            // Extra or duplicate names in pensToCompare do not matter. An empty AdditionalPens
            // returns true for any list.
            foreach(var pen in AdditionalPens)
            {
                if (!pensToCompare.Contains(pen))
                    return false;
            }

            return true;
        }

        #endregion
    }
}
