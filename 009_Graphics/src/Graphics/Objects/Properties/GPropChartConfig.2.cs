/*
 * Holds a graphic object's chart settings on top of PropChartConfig: the chart subtype, the range
 * and interval of both value axes, and the category and rounding options. It also keeps older
 * brushes and grid flags, which a load folds into the base class. Each setting is a property
 * object, and SetNotificationChanges wires its events into ProcessPropertyChanging and
 * ProcessPropertyChanged, which raise them again under this object's property names. Loading fills
 * missing settings with the constructor's defaults, and saving writes the current base colours
 * into any old brushes still present. Screen tags resolve through CompiledObject and the
 * getScreenTag handlers.
 */
using Editors.PropertyObjects;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using ConfigSuite;
using WPFHelpers;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// The DataMember Name strings, not the field names, are the keys in saved data, so fields may
    /// be renamed but those strings must stay unchanged for existing data to load.
    /// </summary>
    [DataContract(Name = "GPropChartConfig",  Namespace = "Graphics.Objects.Properties")]    
    public class GPropChartConfig : PropChartConfig, IComparable, ICloneable,  IGraphicProperty, ICommonProperty, ITooltip
    {                
        // Depreciated
        [DataMember(Name = "ShowLine")]
        protected GPropBool m_bShowLine;
        /// <summary>
        /// Starts empty and gets its options from loadSubTypes, which picks them by chart type
        /// index; after a load that lacks this member it is rebuilt in Deserialized.
        /// </summary>
        [DataMember(Name = "SubType")]
        protected GPropCombo m_subType;
        #region Depreciated 4.1.4

        /// <summary>
        /// The five brush fields here get non-null defaults in the constructor, so new objects
        /// still save them, but Deserialized copies any loaded brush into the matching base colour
        /// and then sets the field to null.
        /// </summary>
        [DataMember(Name = "AxisColor")]
        private GPropBrush m_AxisColorDepreciated;
        [DataMember(Name = "AutoValueAxis")]
        private GPropBool m_bAutoValueAxis;
        [DataMember(Name = "MinAxisX")]
        private GPropEditDouble m_dMinAxisX;
        [DataMember(Name = "MaxAxisX")]
        private GPropEditDouble m_dMaxAxisX;
        [DataMember(Name = "IntervalAxisX")]
        private GPropEditDouble m_dIntervalAxisX;
        [DataMember(Name = "MinAxisY")]
        private GPropEditDouble m_dMinAxisY;
        [DataMember(Name = "MaxAxisY")]
        private GPropEditDouble m_dMaxAxisY;
        [DataMember(Name = "IntervalAxisY")]
        private GPropEditDouble m_dIntervalAxisY;
        [DataMember(Name = "ShowCategoriesAsInt")]
        private GPropBool m_bShowCategoriesAsInt;
        [DataMember(Name = "RoundValues")]
        private GPropBool m_bRoundValues;
        [DataMember(Name = "DecimalCount")]
        private GPropEditDouble m_dDecimalCount;
        [DataMember(Name = "BackgroundColor")]
        private GPropBrush m_BackgroundColorDepreciated;
        [DataMember(Name = "PlotAreaColor")]
        private GPropBrush m_PlotAreaColorDepreciated;
        [DataMember(Name = "TitleColor")]
        private GPropBrush m_TitleColorDepreciated;
        [DataMember(Name = "LegendColor")]
        private GPropBrush m_LegendColorDepreciated;

        /// <summary>
        /// These three flags are read only in Deserialized, which copies each loaded value into the
        /// base ShowGridBorder, ShowVerticalLines or ShowHorizontalLines and then clears the field.
        /// </summary>
        [DataMember(Name = "ShowGridBorder")]
        protected GPropBool m_bShowGridBorderDepreciated;
        [DataMember(Name = "ShowVerticalLines")]
        protected GPropBool m_bShowVerticalLinesDepreciated;
        [DataMember(Name = "ShowHorizontalLines")]
        protected GPropBool m_bShowHorizontalLinesDepreciated;
        #endregion Depreciated 4.1.4

        /// <summary>
        /// Starts as true in the constructor and is changed only through IsCommonPropertyEqual,
        /// which raises a change notification.
        /// </summary>
        private bool m_bIsCommonPropertyEqual;

        #region Editor
        public override string EditorName => Internationalization.StringTable.DisplayName_GDocument;
        #endregion Editor

        /// <summary>
        /// Returns null when the project settings turn tooltips off, so no tooltip text is shown
        /// for the chart configuration.
        /// </summary>
        public string TooltipChartConfig
        {
            get
            {
                if (!ProjectSettings.ProjectSettingsHandler.ShowTooltip)
                {
                    return null;
                }

                return Internationalization.StringTable.PropertyGrid_Config_ChartConfiguration;
            }
        }

        #region Properties

        /// <summary>
        /// The setter raises its notifications under the name "Type", while a change inside the
        /// combo itself is reported by ProcessPropertyChanged as "ChartSubType".
        /// </summary>
        public GPropCombo SubType
        {
            get
            { 
                return m_subType; 
            }
            set
            {
                // During undo or redo the changing notification is skipped, but SetChanged still
                // runs so bound views refresh; the axis and option setters below follow the same
                // pattern.
                if (!m_bInUndoRedo)
                    SetChanging("Type");
                this.m_subType = value;
                SetChanged("Type");
            }
        }

        public GPropBool AutoValueAxis
        {
            get 
            { 
                return m_bAutoValueAxis; 
            }
            set
            {
                if (!m_bInUndoRedo)
                    SetChanging("AutoValueAxis");
                this.m_bAutoValueAxis = value;
                SetChanged("AutoValueAxis");
            }
        }

        public GPropEditDouble MinAxisX
        {
            get 
            { 
                return m_dMinAxisX; 
            }
            set
            {
                if (!m_bInUndoRedo)
                    SetChanging("MinAxisX");
                m_dMinAxisX = value;
                SetChanged("MinAxisX");
            }
        }

        public GPropEditDouble MaxAxisX
        {
            get 
            { 
                return m_dMaxAxisX; 
            }
            set
            {
                if (!m_bInUndoRedo)
                    SetChanging("MaxAxisX");
                this.m_dMaxAxisX = value;
                SetChanged("MaxAxisX");
            }
        }

        public GPropEditDouble MinAxisY
        {
            get 
            { 
                return m_dMinAxisY; 
            }
            set
            {
                if (!m_bInUndoRedo)
                    SetChanging("MinAxisY");
                this.m_dMinAxisY = value;
                SetChanged("MinAxisY");
            }
        }

        public GPropEditDouble MaxAxisY
        {
            get 
            { 
                return m_dMaxAxisY; 
            }
            set
            {
                if (!m_bInUndoRedo)
                    SetChanging("MaxAxisY");
                this.m_dMaxAxisY = value;
                SetChanged("MaxAxisY");
            }
        }

        public GPropEditDouble IntervalAxisX
        {
            get 
            { 
                return m_dIntervalAxisX; 
            }
            set
            {
                if (!m_bInUndoRedo)
                    SetChanging("IntervalAxisX");
                this.m_dIntervalAxisX = value;
                SetChanged("IntervalAxisX");
            }
        }

        public GPropEditDouble IntervalAxisY
        {
            get 
            { 
                return m_dIntervalAxisY; 
            }
            set
            {
                if (!m_bInUndoRedo)
                    SetChanging("IntervalAxisY");
                this.m_dIntervalAxisY = value;
                SetChanged("IntervalAxisY");
            }
        }

        public GPropBool ShowCategoriesAsInt
        {
            get
            {
                return m_bShowCategoriesAsInt;
            }
            set
            {
                if (!m_bInUndoRedo)
                    SetChanging("ShowCategoriesAsInt");
                this.m_bShowCategoriesAsInt = value;
                SetChanged("ShowCategoriesAsInt");
            }
        }

        public GPropBool RoundValues
        {
            get
            {
                return m_bRoundValues;
            }
            set
            {
                if (!m_bInUndoRedo)
                    SetChanging("RoundValues");
                this.m_bRoundValues = value;
                SetChanged("RoundValues");
            }
        }

        /// <summary>
        /// The setter keeps the assigned instance and rounds its Value in place, so the caller's
        /// object is changed too.
        /// </summary>
        public GPropEditDouble DecimalCount
        {
            get 
            { 
                return m_dDecimalCount; 
            }
            set
            {
                if (!m_bInUndoRedo)
                    SetChanging("DecimalCount");
                this.m_dDecimalCount = value;
                if (m_dDecimalCount != null)
                    this.m_dDecimalCount.Value = Math.Round(this.m_dDecimalCount.Value);
                SetChanged("DecimalCount");
            }
        }
        #endregion Properties

        #region cal Properties

        /// <summary>
        /// Shown only while ShowCategoriesAsInt is true; ProcessPropertyChanged raises
        /// AxisXVisibility whenever that flag changes so the binding follows it.
        /// </summary>
        public Visibility AxisXVisibility
        {
            get
            {
                if (m_bShowCategoriesAsInt.Value)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Visible only for chart type index 4 when the subtype is not index 0; for that type
        /// loadSubTypes puts Scatter at index 0, so this holds for Line and Area.
        /// </summary>
        public override Visibility ScatterVisibility
        {
            get
            {
                if (_chartType.SelectedIndex == 4 && SubType.SelectedIndex != 0)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        #endregion cal Properties

        #region Depreciated do not utilisé

        /// <summary>
        /// These accessors read and write the old brush fields with no notification; Clone and
        /// Clone(object) use them to carry the old brushes over to the copy.
        /// </summary>
        public GPropBrush BackgroundBrush
        {
            get { return m_BackgroundColorDepreciated; }
            set { m_BackgroundColorDepreciated = value; }
        }

        public GPropBrush PlotAreaBrush
        {
            get
            {
                return m_PlotAreaColorDepreciated;
            }
            set
            {
                m_PlotAreaColorDepreciated = value;
            }
        }

        public GPropBrush TitleBrush
        {
            get { return m_TitleColorDepreciated; }
            set { m_TitleColorDepreciated = value; }
        }

        public GPropBrush LegendBrush
        {
            get
            {
                return m_LegendColorDepreciated;
            }
            set
            {
                m_LegendColorDepreciated = value;
            }
        }

        public GPropBrush AxisBrush
        {
            get
            {
                return m_AxisColorDepreciated;
            }
            set
            {
                m_AxisColorDepreciated = value;
            }
        }

        #endregion Depreciated do not utilisé

        /// <summary>
        /// Requires every property field to be non-null, which the constructor and Deserialized
        /// ensure. Changing handlers are added only on the first subscription and never at runtime,
        /// while changed handlers are added on every call.
        /// </summary>
        public override void SetNotificationChanges()
        {
            base.SetNotificationChanges();

            if (!IsSubscribed && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                m_subType.RegisterOnPropertyChanging(ProcessPropertyChanging);
                m_bAutoValueAxis.RegisterOnPropertyChanging(ProcessPropertyChanging);
                m_dMinAxisX.RegisterOnPropertyChanging(ProcessPropertyChanging);
                m_dMaxAxisX.RegisterOnPropertyChanging(ProcessPropertyChanging);
                m_dIntervalAxisX.RegisterOnPropertyChanging(ProcessPropertyChanging);
                m_dMinAxisY.RegisterOnPropertyChanging(ProcessPropertyChanging);
                m_dMaxAxisY.RegisterOnPropertyChanging(ProcessPropertyChanging);
                m_dIntervalAxisY.RegisterOnPropertyChanging(ProcessPropertyChanging);
                m_bShowCategoriesAsInt.RegisterOnPropertyChanging(ProcessPropertyChanging);
                m_bRoundValues.RegisterOnPropertyChanging(ProcessPropertyChanging);
                m_dDecimalCount.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }

            m_subType.RegisterOnPropertyChanged(ProcessPropertyChanged);
            m_bAutoValueAxis.RegisterOnPropertyChanged(ProcessPropertyChanged);
            m_dMinAxisX.RegisterOnPropertyChanged(ProcessPropertyChanged);
            m_dMaxAxisX.RegisterOnPropertyChanged(ProcessPropertyChanged);
            m_dIntervalAxisX.RegisterOnPropertyChanged(ProcessPropertyChanged);
            m_dMinAxisY.RegisterOnPropertyChanged(ProcessPropertyChanged);
            m_dMaxAxisY.RegisterOnPropertyChanged(ProcessPropertyChanged);
            m_dIntervalAxisY.RegisterOnPropertyChanged(ProcessPropertyChanged);
            m_bShowCategoriesAsInt.RegisterOnPropertyChanged(ProcessPropertyChanged);
            m_bRoundValues.RegisterOnPropertyChanged(ProcessPropertyChanged);
            m_dDecimalCount.RegisterOnPropertyChanged(ProcessPropertyChanged);
        }

        /// <summary>
        /// Maps a change inside one of this class's property objects to the name bound on this
        /// object. Senders that match none of them go to the base class, which owns the inherited
        /// settings.
        /// </summary>
        public override void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == m_subType)
            {
                // A new subtype also changes ScatterVisibility and the axis name, so those
                // bindings are refreshed with it.
                SetChanged("ChartSubType");
                SetChanged("ScatterVisibility");
                SetChanged("AxisName");
            }
            else if (sender == m_bAutoValueAxis)
            {
                SetChanged("AutoValueAxis");
            }
            else if (sender == this.m_dMinAxisX)
            {
                SetChanged("MinAxisX");
            }
            else if (sender == m_dMinAxisY)
            {
                SetChanged("MinAxisY");
            }

            else if (sender == m_dMaxAxisX)
            {
                SetChanged("MaxAxisX");
            }
            else if (sender == m_dIntervalAxisX)
            {
                SetChanged("IntervalAxisX");
            }
            else if (sender == m_bShowCategoriesAsInt)
            {
                SetChanged("ShowCategoriesAsInt");
                // AxisXVisibility is computed from ShowCategoriesAsInt, so it is raised too.
                SetChanged("AxisXVisibility");
            }
            else if (sender == m_dMaxAxisY)
            {
                SetChanged("MaxAxisY");
            }
            else if (sender == m_dIntervalAxisY)
            {
                SetChanged("IntervalAxisY");
            }
            else if (sender == m_bRoundValues)
            {
                SetChanged("RoundValues");
            }
            else if (sender == m_dDecimalCount)
            {
                SetChanged("DecimalCount");
            }
            else
            {
                base.ProcessPropertyChanged(sender, e);
            }
        }

        /// <summary>
        /// Mirrors ProcessPropertyChanged for the before-change event; only the subtype name
        /// differs, with no extra derived names raised.
        /// </summary>
        public override void ProcessPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (sender == m_subType)
            {
                SetChanging("ChartSubType");
            }
            else if (sender == m_bAutoValueAxis)
            {
                SetChanging("AutoValueAxis");
            }
            else if (sender == m_dMinAxisX)
            {
                SetChanging("MinAxisX");
            }
            else if (sender == m_dMinAxisY)
            {
                SetChanging("MinAxisY");
            }

            else if (sender == m_dMaxAxisX)
            {
                SetChanging("MaxAxisX");
            }
            else if (sender == m_dIntervalAxisX)
            {
                SetChanging("IntervalAxisX");
            }
            else if (sender == m_bShowCategoriesAsInt)
            {
                SetChanging("ShowCategoriesAsInt");
            }
            else if (sender == m_dMaxAxisY)
            {
                SetChanging("MaxAxisY");
            }
            else if (sender == m_dIntervalAxisY)
            {
                SetChanging("IntervalAxisY");
            }
            else if (sender == m_bRoundValues)
            {
                SetChanging("RoundValues");
            }
            else if (sender == m_dDecimalCount)
            {
                SetChanging("DecimalCount");
            }
            else
            {
                base.ProcessPropertyChanging(sender, e);
            }
        }

        /// <summary>
        /// Copies one named setting from another GPropChartConfig into this one. A newValue of
        /// another type is ignored, and so is a name that matches no case.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GPropChartConfig temp = newValue as GPropChartConfig;
            if (temp == null)
                return;

            // With no property name, a fixed group is copied: series, chart type flag, categories,
            // series index, subtype index, axis colour and the category removal setting.
            if (string.IsNullOrEmpty(propertyName))
            {
                SetSeries(temp.Series);
                ShowChartType = temp.ShowChartType;
                SetCategories(temp.Categories);
                SeriesIndex = temp.SeriesIndex;
                SubType.SelectedIndex = temp.SubType.SelectedIndex;
                AxisColor = temp.AxisColor;
                RemovingChangingCategory = temp.RemovingChangingCategory;
                return;
            }

            // Cases that assign a property object make both configs hold the same instance, while
            // ShowLine, ShowMarkers, ShowGridBorder and the line flags copy only Value. Both
            // SeriesIndex and SelectedSerie copy SeriesIndex, and ChartSubType copies only the
            // selected index.
            switch (propertyName)
            {
                case "Series":
                    SetSeries(temp.Series);
                    break;
                case "MaxAxisX":
                    MaxAxisX = temp.MaxAxisX;
                    break;
                case "MaxAxisY":
                    MaxAxisY = temp.MaxAxisY;
                    break;
                case "ShowLine":
                    ShowLine.Value = temp.ShowLine.Value;
                    break;
                case "MinAxisX":
                    MinAxisX = temp.MinAxisX;
                    break;
                case "MinAxisY":
                    MinAxisY = temp.MinAxisY;
                    break;
                case "AxisColor":
                    AxisColor = temp.AxisColor;
                    break;
                case "Categories":
                    SetCategories(temp.Categories);
                    break;
                case "TitleColor":
                    TitleColor = temp.TitleColor;
                    break;
                case "LegendColor":
                    LegendColor = temp.LegendColor;
                    break;
                case "ShowMarkers":
                    ShowMarkers.Value = temp.ShowMarkers.Value;
                    break;
                case "SeriesIndex":
                    SeriesIndex = temp.SeriesIndex;
                    break;
                case "RoundValues":
                    RoundValues = temp.RoundValues;
                    break;
                case "ChartSubType":
                    SubType.SelectedIndex = temp.SubType.SelectedIndex;
                    break;
                case "DecimalCount":
                    DecimalCount = temp.DecimalCount;
                    break;
                case "SelectedSerie":
                    SeriesIndex = temp.SeriesIndex;
                    break;
                case "ShowChartType":
                    ShowChartType = temp.ShowChartType;
                    break;
                case "PlotAreaColor":
                    PlotAreaColor = temp.PlotAreaColor;
                    break;
                case "IntervalAxisX":
                    IntervalAxisX = temp.IntervalAxisX;
                    break;
                case "IntervalAxisY":
                    IntervalAxisY = temp.IntervalAxisY;
                    break;
                case "AutoValueAxis":
                    AutoValueAxis = temp.AutoValueAxis;
                    break;
                case "ShowGridBorder":
                    ShowGridBorder.Value = temp.ShowGridBorder.Value;
                    break;
                case "BackgroundColor":
                    BackgroundColor = temp.BackgroundColor;
                    break;
                case "ShowVerticalLines":
                    ShowVerticalLines.Value = temp.ShowVerticalLines.Value;
                    break;
                case "ShowCategoriesAsInt":
                    ShowCategoriesAsInt = temp.ShowCategoriesAsInt;
                    break;
                case "ShowHorizontalLines":
                    ShowHorizontalLines.Value = temp.ShowHorizontalLines.Value;
                    break;
                case "RemovingChangingCategory":
                    RemovingChangingCategory = temp.RemovingChangingCategory;
                    break;
            }
        }

        #region IEditableObject member
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return m_bIsCommonPropertyEqual; }
            set
            {
                // Assigning the same value returns early, so no notification is raised.
                if (m_bIsCommonPropertyEqual == value)
                    return;
                m_bIsCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        public virtual void CloneValidationEvents(Object oTargetObject)
        {
            return;
        }
        #endregion

        /// <summary>
        /// Only raises the change for TooltipName so bindings read the tooltip again; no tooltip
        /// value is stored here.
        /// </summary>
        public void UpdateTooltip()
        {
            SetChanged("TooltipName");
        }

        #region IShortCut Member

        [Browsable(false)]
        public bool HasError
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false if this object, any series or any old brush reports an error, and adds one
        /// message per error to errors. The text is built from the error, the object name and the
        /// property name, and "Series" is used for series errors.
        /// </summary>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            bool parse = true;

            if (!string.IsNullOrEmpty(Error))
            {
                parse = false;
                errors.Add(new MessageData(string.Format(Internationalization.StringTable.GeneralValidation_Error, Error, objectName, propertyName), fileName));
            }

            foreach (Serie serie in Series)
            {
                if (!string.IsNullOrEmpty(serie.Error))
                {
                    parse = false;
                    errors.Add(new MessageData(string.Format(Internationalization.StringTable.GeneralValidation_Error, serie.Error, objectName, "Series"), fileName));
                }
            }

            // The non-short-circuit & makes every non-null old brush run its own Validate and add
            // its messages even after an earlier failure; && would skip them.
            if (m_AxisColorDepreciated != null)
                parse = parse & m_AxisColorDepreciated.Validate("", ref errors, "AxisColor", objectName, fileName, filePath);
            if (m_BackgroundColorDepreciated != null)
                parse = parse & m_BackgroundColorDepreciated.Validate("", ref errors, "BackgroundColor", objectName, fileName, filePath);
            if (m_PlotAreaColorDepreciated != null)
                parse = parse & m_PlotAreaColorDepreciated.Validate("", ref errors, "PlotAreaColor", objectName, fileName, filePath);
            if (m_TitleColorDepreciated != null)
                parse = parse & m_TitleColorDepreciated.Validate("", ref errors, "TitleColor", objectName, fileName, filePath);
            if (m_LegendColorDepreciated != null)
                parse = parse & m_LegendColorDepreciated.Validate("", ref errors, "LegendColor", objectName, fileName, filePath);
            return parse;
        }
        #endregion

        /// <summary>
        /// Categories count as integers only for chart type index 4, the type whose subtypes are
        /// Scatter, Line and Area, and only when ShowCategoriesAsInt is on.
        /// </summary>
        public override bool IsCategoryInteger()
        {
            if (base.ChartType.SelectedIndex != 4)
                return false;

            return m_bShowCategoriesAsInt.Value;
        }

        #region ICloneable Members

        public override object Clone()
        {
            // Starts from the base copy and gives the copy its own clone of each property object
            // through the public setters, so edits to the copy do not touch this instance. The old
            // brushes use ?. because they are null after a load, and a null brush stays null in
            // the copy.
            object obj = base.Clone();

            ((GPropChartConfig)obj).SubType = this.m_subType.Clone() as GPropCombo;
            ((GPropChartConfig)obj).AutoValueAxis = this.m_bAutoValueAxis.Clone() as GPropBool;
            ((GPropChartConfig)obj).MinAxisX = this.m_dMinAxisX.Clone() as GPropEditDouble;
            ((GPropChartConfig)obj).MaxAxisX = this.m_dMaxAxisX.Clone() as GPropEditDouble;
            ((GPropChartConfig)obj).IntervalAxisX = this.m_dIntervalAxisX.Clone() as GPropEditDouble;
            ((GPropChartConfig)obj).MinAxisY = this.m_dMinAxisY.Clone() as GPropEditDouble;
            ((GPropChartConfig)obj).MaxAxisY = this.m_dMaxAxisY.Clone() as GPropEditDouble;
            ((GPropChartConfig)obj).IntervalAxisY = this.m_dIntervalAxisY.Clone() as GPropEditDouble;
            ((GPropChartConfig)obj).ShowCategoriesAsInt= this.m_bShowCategoriesAsInt.Clone() as GPropBool;
            ((GPropChartConfig)obj).RoundValues = this.m_bRoundValues.Clone() as GPropBool;
            ((GPropChartConfig)obj).DecimalCount = this.m_dDecimalCount.Clone() as GPropEditDouble;
            ((GPropChartConfig)obj).AxisColor = base.AxisColor.Clone() as PropBrush;
            ((GPropChartConfig)obj).BackgroundColor = base.BackgroundColor.Clone() as PropBrush;
            ((GPropChartConfig)obj).PlotAreaColor = base.PlotAreaColor.Clone() as PropBrush;
            ((GPropChartConfig)obj).TitleColor = base.TitleColor.Clone() as PropBrush;
            ((GPropChartConfig)obj).LegendColor = base.LegendColor.Clone() as PropBrush;

            ((GPropChartConfig)obj).AxisBrush = m_AxisColorDepreciated?.Clone() as GPropBrush;
            ((GPropChartConfig)obj).BackgroundBrush = m_BackgroundColorDepreciated?.Clone() as GPropBrush;
            ((GPropChartConfig)obj).PlotAreaBrush = m_PlotAreaColorDepreciated?.Clone() as GPropBrush;
            ((GPropChartConfig)obj).TitleBrush = m_TitleColorDepreciated?.Clone() as GPropBrush;
            ((GPropChartConfig)obj).LegendBrush = m_LegendColorDepreciated?.Clone() as GPropBrush;

            return obj;
        }

        /// <summary>
        /// Returns null unless obj is a GPropChartConfig. After base.Clone(obj), each setting whose
        /// value matches obj is set on the result from a clone of this instance's value, and any
        /// other setting keeps whatever the base copy gave it.
        /// </summary>
        public override object Clone(object obj)
        {
            if (!(obj is GPropChartConfig))
                return null;

            object result = base.Clone(obj);

            if (SubType.CompareTo(((GPropChartConfig)obj).SubType) == 0)
                ((GPropChartConfig)result).SubType = this.SubType.Clone() as GPropCombo;
            if (AutoValueAxis.CompareTo(((GPropChartConfig)obj).AutoValueAxis) == 0)
                ((GPropChartConfig)result).AutoValueAxis = this.AutoValueAxis.Clone() as GPropBool;
            if (MinAxisX.CompareTo(((GPropChartConfig)obj).MinAxisX) == 0)
                ((GPropChartConfig)result).MinAxisX = this.MinAxisX.Clone() as GPropEditDouble;
            if (MaxAxisX.CompareTo(((GPropChartConfig)obj).MaxAxisX) == 0)
                ((GPropChartConfig)result).MaxAxisX = this.MaxAxisX.Clone() as GPropEditDouble;
            if (IntervalAxisX.CompareTo(((GPropChartConfig)obj).IntervalAxisX) == 0)
                ((GPropChartConfig)result).IntervalAxisX = this.IntervalAxisX.Clone() as GPropEditDouble;
            if (MinAxisY.CompareTo(((GPropChartConfig)obj).MinAxisY) == 0)
                ((GPropChartConfig)result).MinAxisY = this.MinAxisY.Clone() as GPropEditDouble;
            if (MaxAxisY.CompareTo(((GPropChartConfig)obj).MaxAxisY) == 0)
                ((GPropChartConfig)result).MaxAxisY = this.MaxAxisY.Clone() as GPropEditDouble;
            if (IntervalAxisY.CompareTo(((GPropChartConfig)obj).IntervalAxisY) == 0)
                ((GPropChartConfig)result).IntervalAxisY = this.IntervalAxisY.Clone() as GPropEditDouble;
            if (ShowCategoriesAsInt.CompareTo(((GPropChartConfig)obj).ShowCategoriesAsInt) == 0)
                ((GPropChartConfig)result).ShowCategoriesAsInt = this.ShowCategoriesAsInt.Clone() as GPropBool;
            if (RoundValues.CompareTo(((GPropChartConfig)obj).RoundValues) == 0)
                ((GPropChartConfig)result).RoundValues = this.RoundValues.Clone() as GPropBool;
            if (DecimalCount.CompareTo(((GPropChartConfig)obj).DecimalCount) == 0)
                ((GPropChartConfig)result).DecimalCount = this.DecimalCount.Clone() as GPropEditDouble;

            // For each old brush, a null brush on obj or one equal to this instance's brush gets a
            // new GPropBrush holding the current base colour. For example, if obj.AxisBrush is
            // null, the result's AxisBrush takes base.AxisColor.SelectedBrush.
            if (((GPropChartConfig)obj).AxisBrush == null || AxisBrush?.CompareTo(((GPropChartConfig)obj).AxisBrush) == 0)
                ((GPropChartConfig)result).AxisBrush = new GPropBrush() { SelectedBrush = base.AxisColor.SelectedBrush };
            if (((GPropChartConfig)obj).BackgroundBrush == null || BackgroundBrush?.CompareTo(((GPropChartConfig)obj).BackgroundBrush) == 0)
                ((GPropChartConfig)result).BackgroundBrush = new GPropBrush() { SelectedBrush = base.BackgroundColor.SelectedBrush };
            if (((GPropChartConfig)obj).PlotAreaBrush == null || PlotAreaBrush?.CompareTo(((GPropChartConfig)obj).PlotAreaBrush) == 0)
                ((GPropChartConfig)result).PlotAreaBrush = new GPropBrush() { SelectedBrush = base.PlotAreaColor.SelectedBrush };
            if (((GPropChartConfig)obj).TitleBrush == null || TitleBrush?.CompareTo(((GPropChartConfig)obj).TitleBrush) == 0)
                ((GPropChartConfig)result).TitleBrush = new GPropBrush() { SelectedBrush = base.TitleColor.SelectedBrush };
            if (((GPropChartConfig)obj).LegendBrush == null || LegendBrush?.CompareTo(((GPropChartConfig)obj).LegendBrush) == 0)
                ((GPropChartConfig)result).LegendBrush = new GPropBrush() { SelectedBrush = base.LegendColor.SelectedBrush };

            return result;
        }

        /// <summary>
        /// Two configs count as compatible when their chart type indexes match; nothing else is
        /// compared.
        /// </summary>
        public bool IsCompatible(object obj)
        {
            if ((obj as GPropChartConfig).ChartType.SelectedIndex == this.ChartType.SelectedIndex)
                return true;
            else
                return false;
        }
        #endregion
        #region IComparable members

        /// <summary>
        /// Returns only 0 or 1: 0 when the base comparison and every setting below match, and 1 at
        /// the first difference or when obj is not a GPropChartConfig. It tests equality and gives
        /// no sort order.
        /// </summary>
        public int CompareTo(Object obj)
        {
            GPropChartConfig temp = obj as GPropChartConfig;
            if (temp == null)
                return 1;

            if (base.CompareTo(obj) != 0)
                return 1;

            if (m_subType.CompareTo(temp.SubType) != 0)
                return 1;

            if (m_bShowGridBorder.CompareTo(temp.ShowGridBorder) != 0)
                return 1;
            if (m_bShowVerticalLines.CompareTo(temp.ShowVerticalLines) != 0)
                return 1;
            if (m_bShowHorizontalLines.CompareTo(temp.ShowHorizontalLines) != 0)
                return 1;

            if (m_bAutoValueAxis.CompareTo(temp.AutoValueAxis) != 0)
                return 1;

            if (m_dMinAxisY.CompareTo(temp.MinAxisY) != 0)
                return 1;

            if (m_dMinAxisX.CompareTo(temp.MinAxisX) != 0)
                return 1;
            if (m_dMaxAxisX.CompareTo(temp.MaxAxisX) != 0)
                return 1;
            if (m_dMaxAxisY.CompareTo(temp.MaxAxisY) != 0)
                return 1;
            if (m_dIntervalAxisY.CompareTo(temp.IntervalAxisY) != 0)
                return 1;
            if (m_dIntervalAxisX.CompareTo(temp.IntervalAxisX) != 0)
                return 1;
            if (m_bShowCategoriesAsInt.CompareTo(temp.ShowCategoriesAsInt) != 0)
                return 1;
            if (m_bRoundValues.CompareTo(temp.RoundValues) != 0)
                return 1;
            if (m_dDecimalCount.CompareTo(temp.DecimalCount) != 0)
                return 1;

            return 0;
        }
        #endregion

        #region Implement IGetScreenTag
        public delegate Dictionary<string, string> ScreenTags();
        public event ScreenTags getScreenTag;
        /// <summary>
        /// With no handler the result is an empty dictionary. With several, the delegate call
        /// returns the last handler's dictionary.
        /// </summary>
        public override Dictionary<string, string> item_getScreenTag()
        {
            return getScreenTag != null ? getScreenTag.Invoke() : new Dictionary<string, string>();
        }
        /// <summary>
        /// Removes any handler with the same method before adding it, so registering one method
        /// twice leaves a single entry.
        /// </summary>
        public void RegisterGetScreenTag(ScreenTags handler)
        {
            if (getScreenTag != null)
                UnregisterGetScreenTag(handler);
            getScreenTag += handler;
               
        }
        /// <summary>
        /// Matches on Method alone, so handlers with the same method on different instances are all
        /// removed.
        /// </summary>
        public void UnregisterGetScreenTag(ScreenTags handler)
        {
            if (getScreenTag != null)
                foreach (ScreenTags evHandler in getScreenTag.GetInvocationList())
                    if (evHandler.Method == handler.Method)
                        getScreenTag -= evHandler;
        }
        #endregion Implement IGetScreenTag

        [Browsable(false)]
        public IDocumentLogic CompiledObject { get { return m_oCompiledObject; } set { m_oCompiledObject = value; } }
        private IDocumentLogic m_oCompiledObject = null;
        public delegate void ScreenTagChanged();
        public event ScreenTagChanged ScreenTagChangedEvent;
        /// <summary>
        /// The changed tag name is dropped; listeners are told only that some screen tag changed.
        /// </summary>
        private void CompiledObject_ScreenTagChanged(string screenTagName)
        {
            ScreenTagChangedEvent?.Invoke();
        }
        /// <summary>
        /// Any handler with the same method is removed first, so one method is registered once at
        /// most.
        /// </summary>
        public void RegisterScreenTagChangedEvent(ScreenTagChanged handler)
        {
            if (ScreenTagChangedEvent != null)
                UnregisterScreenTagChangedEvent(handler);
            ScreenTagChangedEvent += handler;
        }
        public void UnregisterScreenTagChangedEvent(ScreenTagChanged handler)
        {
            if (ScreenTagChangedEvent != null)
                foreach (ScreenTagChanged evHandler in ScreenTagChangedEvent.GetInvocationList())
                    if (evHandler.Method == handler.Method)
                        ScreenTagChangedEvent -= handler;
        }

        /// <summary>
        /// Builds the screen tag key, looks it up on CompiledObject and appends any attribute part
        /// again. Example: "Pump.Speed" gives attr ".Speed" and sTemp "Pump", then "#Pump._Name";
        /// if the lookup returns "P101", the result is "P101.Speed".
        /// </summary>
        public override string GetScreenTag(string sTemp, bool needHookEvent)
        {
            string attr = "";
            if (sTemp.Contains("."))
            {
                attr = sTemp.Substring(sTemp.IndexOf("."));
                sTemp = sTemp.Split('.')[0];
            }
            // After the split no dot remains in sTemp, so "._Name" is always appended here.
            if (!sTemp.EndsWith("._Name"))
            {
                sTemp = $"{sTemp}._Name";
            }
            char charCheck = '#';
            // sTemp must not be empty here; a leading '#' is added when missing, so "#Pump._Name"
            // and "Pump._Name" end up as the same key.
            if (sTemp[0] != charCheck)
            {
                sTemp = $"{charCheck}{sTemp}";
            }
            string result = "";
            // With no compiled object, or a null lookup result, the result is an empty string.
            // When needHookEvent is true, screen tag changes are hooked before the lookup.
            if (CompiledObject != null)
            {
                if (needHookEvent)
                {
                    CompiledObject.RegisterOnScreenTagChanged(CompiledObject_ScreenTagChanged);

                }
                object obj = CompiledObject.getScreenTagValue(sTemp);
                if (obj != null)
                {
                    result = obj.ToString();
                    result += attr;
                }
            }
            return result;
        }

        /// <summary>
        /// After the base subscription, looks for any screen tag reference: a category header
        /// starting with '#', a historical date setting, then each series' value headers and name.
        /// The search stops at the first match, and screen tag change events are hooked only when
        /// one is found and a compiled object exists.
        /// </summary>
        public override void Subscribe(Kernel.Engine.IEngine eng, bool activate, Kernel.Tag.IEventHandler evHandler)
        {
            base.Subscribe(eng, activate, evHandler);

            bool hasScreenTagRow = Categories.FirstOrDefault(c => c.Header.StartsWith('#'.ToString())) != null;
            if (!hasScreenTagRow)
            {
                hasScreenTagRow = base.HistoricalDataDates.HasScreenTagConfig();
                if (!hasScreenTagRow)
                {
                    foreach (Editors.PropertyObjects.Serie serie in Series)
                    {
                        hasScreenTagRow = serie.DataValues.FirstOrDefault(c => c.Header.StartsWith('#'.ToString())) != null;
                        if (!hasScreenTagRow && serie.NameSerie.StartsWith('#'.ToString()))
                            hasScreenTagRow = true;
                        if (hasScreenTagRow)
                            break;
                    }
                }
            }

            if (hasScreenTagRow && CompiledObject != null)
            {
                CompiledObject.RegisterOnScreenTagChanged(CompiledObject_ScreenTagChanged);
            }
        }

        /// <summary>
        /// Names without a leading "@" count as one value. An "@" name is read as a vector tag, and
        /// the result is the number of tags it holds, or 0 when the tag is not found.
        /// </summary>
        public override int GetChartValueCount(string name)
        {
            int count = 0;
            if (!name.StartsWith("@"))
            {
                count++;
                return count;
            }

            string _name = name;
            Kernel.Tag.VectorGeneralTagEnumerator vtags = new Kernel.Tag.VectorGeneralTagEnumerator(_name, getScreenTag?.Invoke());
            if (vtags.MoveNext())
            {
                KeyValuePair<Kernel.Tag.EnumTagStringErrors, string> error = vtags.Current.ErrorCode;
                if (error.Key == Kernel.Tag.EnumTagStringErrors.NoError)
                {
                    Kernel.Tag.ITypeString value = vtags.FindTag(vtags.Current);
                    if (value != null)
                    {
                        List<Kernel.Tag.ITag> tags = new List<Kernel.Tag.ITag>();
                        Kernel.Tag.TagManager.GetAllITags(value, tags);
                        count += tags.Count;
                    }
                }
                else
                {
                    // When the vector tag has an error, the name is tried again as a screen tag
                    // with "@" swapped for "#"; for example "@Level" becomes "#Level" and counts
                    // as 1 only if it parses with no error.
                    _name = $"#{_name.Substring(1)}";
                    Kernel.Tag.ScreenTagEnumerator screen = new Kernel.Tag.ScreenTagEnumerator(_name);
                    if (screen.MoveNext())
                    {
                        KeyValuePair<Kernel.Tag.EnumTagStringErrors, string> screenError = screen.Current.ErrorCode;
                        if (screenError.Key == Kernel.Tag.EnumTagStringErrors.NoError)
                            count++;
                    }
                    screen.Dispose();
                }
            }
            // Both enumerators are disposed explicitly once the count is known.
            vtags.Dispose();
            return count;
        }

        #region OnDeserialized

        /// <summary>
        /// Runs after loading. Settings missing from saved data get the constructor's defaults, and
        /// old grid flags and brushes are copied into the base properties and then set to null.
        /// </summary>
        [OnDeserialized]
        private void Deserialized(StreamingContext context)
        {
            if (this.m_bAutoValueAxis == null)
                m_bAutoValueAxis = new GPropBool() { Value = true };

            if (this.m_dMinAxisX == null)
                m_dMinAxisX = new GPropEditDouble() { Value = 0 };
            if (this.m_dMaxAxisX == null)
                m_dMaxAxisX = new GPropEditDouble() { Value = 10 };
            if (this.m_dIntervalAxisX == null)
                m_dIntervalAxisX = new GPropEditDouble() { Value = 1 };

            if (this.m_dMinAxisY == null)
                m_dMinAxisY = new GPropEditDouble() { Value = 0 };
            if (this.m_dMaxAxisY == null)
                m_dMaxAxisY = new GPropEditDouble() { Value = 10 };
            if (this.m_dIntervalAxisY == null)
                m_dIntervalAxisY = new GPropEditDouble() { Value = 1 };

            if (this.m_bShowCategoriesAsInt == null)
                m_bShowCategoriesAsInt = new GPropBool() { Value = false };
            if (this.m_bRoundValues == null)
                m_bRoundValues = new GPropBool() { Value = false };
            if (this.m_dDecimalCount == null)
                m_dDecimalCount = new GPropEditDouble() { Value = 1 };

            if (m_bShowGridBorderDepreciated != null)
            {
                base.ShowGridBorder.Value = m_bShowGridBorderDepreciated.Value;
                m_bShowGridBorderDepreciated = null;
            }

            if (m_bShowVerticalLinesDepreciated != null)
            {
                base.ShowVerticalLines.Value = m_bShowVerticalLinesDepreciated.Value;
                m_bShowVerticalLinesDepreciated = null;
            }

            if (m_bShowHorizontalLinesDepreciated != null)
            {
                base.ShowHorizontalLines.Value = m_bShowHorizontalLinesDepreciated.Value;
                m_bShowHorizontalLinesDepreciated = null;
            }

            // An old brush overrides the base colour only when the base colour exists, but it is
            // cleared in either case, so a later save writes no old brush from a loaded object.
            if (m_AxisColorDepreciated != null)
            {
                if (base.AxisColor != null)
                    base.AxisColor.SelectedBrush = m_AxisColorDepreciated.SelectedBrush;
                m_AxisColorDepreciated = null;
            }

            if (m_BackgroundColorDepreciated != null)
            {
                if (base.BackgroundColor != null)
                    base.BackgroundColor.SelectedBrush = m_BackgroundColorDepreciated.SelectedBrush;
                m_BackgroundColorDepreciated = null;
            }

            if (m_PlotAreaColorDepreciated != null)
            {
                if (base.PlotAreaColor != null)
                    base.PlotAreaColor.SelectedBrush = m_PlotAreaColorDepreciated.SelectedBrush;
                m_PlotAreaColorDepreciated = null;
            }

            if (m_TitleColorDepreciated != null)
            {
                if (base.TitleColor != null)
                    base.TitleColor.SelectedBrush = m_TitleColorDepreciated.SelectedBrush;
                m_TitleColorDepreciated = null;
            }

            if (m_LegendColorDepreciated != null)
            {
                if (base.LegendColor != null)
                    base.LegendColor.SelectedBrush = m_LegendColorDepreciated.SelectedBrush;
                m_LegendColorDepreciated = null;
            }

            // A missing subtype is rebuilt from the base chart type, and loadSubTypes also turns
            // any loaded ShowLine flag into the subtype index.
            if (m_subType == null)
            {
                m_subType = new GPropCombo();
                loadSubTypes(base.ChartType.SelectedIndex);
            }
        }

        /// <summary>
        /// Deprecated brushes that are still present are written with the current base colours,
        /// so loading them again keeps those colours.
        /// </summary>
        [OnSerializing]
        private void Serializing(StreamingContext context)
        {
            // After a load these brushes are null because Deserialized clears them, so this step
            // acts on brushes set by the constructor, by a Clone or through the brush properties.
            if (m_AxisColorDepreciated != null && base.AxisColor != null)
                m_AxisColorDepreciated.SelectedBrush = base.AxisColor.SelectedBrush;
            if (m_BackgroundColorDepreciated != null && base.BackgroundColor != null)
                m_BackgroundColorDepreciated.SelectedBrush = base.BackgroundColor.SelectedBrush;
            if (m_PlotAreaColorDepreciated != null && base.PlotAreaColor != null)
                m_PlotAreaColorDepreciated.SelectedBrush = base.PlotAreaColor.SelectedBrush;
            if (m_TitleColorDepreciated != null && base.TitleColor != null)
                m_TitleColorDepreciated.SelectedBrush = base.TitleColor.SelectedBrush;
            if (m_LegendColorDepreciated != null && base.LegendColor != null)
                m_LegendColorDepreciated.SelectedBrush = base.LegendColor.SelectedBrush;
        }

        #endregion OnDeserialized

        public override int getSubTypeIndex()
        {
            return SubType.SelectedIndex;
        }

        /// <summary>
        /// Fills the subtype options only when the list is empty, so calling it again keeps the
        /// current options and selection. Type 4 gets Scatter, Line and Area, type 3 gets Bar and
        /// Column, and any other type leaves the list empty.
        /// </summary>
        public void loadSubTypes(int type)
        {
            if (m_subType.Options.Count == 0)
            {
                if (type == 4)
                {
                    m_subType.Options.Add("Scatter");
                    m_subType.Options.Add("Line");
                    m_subType.Options.Add("Area");
                    // A stored ShowLine flag sets the subtype once: true selects Line (1) and
                    // false selects Scatter (0). The flag is then cleared so later calls cannot
                    // apply it again.
                    if (m_bShowLine != null)
                    {
                        m_subType.SelectedIndex = m_bShowLine.Value == true ? 1 : 0;
                        m_bShowLine = null;
                    }
                    else
                    {
                        m_subType.SelectedIndex = 0;
                    }
                }
                else if (type == 3)
                {
                    m_subType.Options.Add("Bar");
                    m_subType.Options.Add("Column");
                    m_subType.SelectedIndex = 0;
                }
            }
        }

        #region ctor
        /// <summary>
        /// Every property field starts non-null, so SetNotificationChanges, CompareTo and Clone can
        /// use them directly. The old brushes and ShowLine also get values here, so a new object
        /// writes them when saved.
        /// </summary>
        public GPropChartConfig()
        {
            m_bShowLine = new GPropBool() { Value = false };
            m_subType = new GPropCombo();
            m_AxisColorDepreciated = new GPropBrush() { SelectedBrush = Brushes.Black };
            m_bAutoValueAxis = new GPropBool() { Value = true };
            m_dMinAxisX = new GPropEditDouble() { Value = 0 };
            m_dMaxAxisX = new GPropEditDouble() { Value = 10 };
            m_dIntervalAxisX = new GPropEditDouble() { Value = 1 };
            m_dMinAxisY = new GPropEditDouble() { Value = 0 };
            m_dMaxAxisY = new GPropEditDouble() { Value = 10 };
            m_dIntervalAxisY = new GPropEditDouble() { Value = 1 };
            m_bShowCategoriesAsInt = new GPropBool() { Value = false };
            m_bRoundValues = new GPropBool() { Value = false };
            m_dDecimalCount = new GPropEditDouble() { Value = 1 };
            m_BackgroundColorDepreciated = new GPropBrush() { SelectedBrush = Brushes.Transparent };
            m_PlotAreaColorDepreciated = new GPropBrush() { SelectedBrush = Brushes.Transparent };
            m_TitleColorDepreciated = new GPropBrush() { SelectedBrush = Brushes.Black };
            m_LegendColorDepreciated = new GPropBrush() { SelectedBrush = Brushes.Black };
            m_bIsCommonPropertyEqual = true;
        }
        #endregion ctor
    }
}
