/*
 * Holds chart settings layered on the base chart configuration: a sub-type choice, manual X and Y
 * axis ranges and intervals, integer category display, value rounding, and legacy brush and grid
 * fields that only exist to read older stored data. Setters and the
 * ProcessPropertyChanging/ProcessPropertyChanged handlers turn edits of the nested property
 * objects into named change notifications, and SetValue copies one named setting from another
 * instance. After deserialization, absent fields get their defaults and legacy values are moved
 * into the base class's colour and grid properties; before serialization, legacy brushes still
 * present are refreshed from the base colours. Screen-tag names beginning with '#' are resolved
 * through CompiledObject, whose change event is relayed to handlers registered here. Clone,
 * Clone(object) and CompareTo copy and compare the extra settings on top of the base
 * implementations.
 */
using System;
using System.ComponentModel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Editors.PropertyObjects;
using Helper = ConfigSuite.Internationalization.StringTable;
using WPFHelpers.Collections;
using IEngine = Kernel.Engine.IEngine;
using ScreenTagChangedHandler = Kernel.Tag.ScreenTagChangedHandler;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// The data contract name and namespace, and each DataMember Name below, are the keys used in
    /// stored data, so the C# field names can change freely but changing these strings stops
    /// existing data from loading into the matching field.
    /// </summary>
    [DataContract(Name = "GPropChartConfig", Namespace="Graphics.Objects.Properties")]
    public class GPropChartConfig : PropChartConfig, IComparable, ICloneable, IGraphicProperty, ICommonProperty, ITooltip
    {
        /// <summary>
        /// Default false. Only loadSubTypes reads it: when type 4 options are first filled, a
        /// non-null value picks sub-type index 1 (true) or 0 (false), and the field is then set to
        /// null so it is used once.
        /// </summary>
        [DataMember(Name = "ShowLine")]
        protected GPropBool m_bShowLine = new GPropBool() { Value = false };
        /// <summary>
        /// Selected chart sub-type; loadSubTypes fills its options from the chart type, and
        /// ScatterVisibility and getSubTypeIndex read its SelectedIndex.
        /// </summary>
        [DataMember(Name = "SubType")]
        protected GPropCombo m_subType = new GPropCombo();
        /// <summary>
        /// Legacy brush kept for reading older data. Deserialized copies its brush into
        /// base.AxisColor and sets the field to null, so after loading data that contained it,
        /// AxisBrush is null; the same holds for the other four legacy brushes below.
        /// </summary>
        [DataMember(Name = "AxisColor")]
        private GPropBrush m_AxisColorDepreciated = new GPropBrush() { SelectedBrush = Brushes.Black };
        /// <summary>
        /// Default true; Deserialized restores the same default when stored data lacks it.
        /// </summary>
        [DataMember(Name = "AutoValueAxis")]
        private GPropBool m_bAutoValueAxis = new GPropBool() { Value = true };
        /// <summary>
        /// Axis defaults are X from 0 to 10 in steps of 1 and Y likewise; Deserialized recreates
        /// exactly these values for any axis field absent from stored data.
        /// </summary>
        [DataMember(Name = "MinAxisX")]
        private GPropEditDouble m_dMinAxisX = new GPropEditDouble() { Value = 0 };
        [DataMember(Name = "MaxAxisX")]
        private GPropEditDouble m_dMaxAxisX = new GPropEditDouble() { Value = 10 };
        [DataMember(Name = "IntervalAxisX")]
        private GPropEditDouble m_dIntervalAxisX = new GPropEditDouble() { Value = 1 };
        [DataMember(Name = "MinAxisY")]
        private GPropEditDouble m_dMinAxisY = new GPropEditDouble() { Value = 0 };
        [DataMember(Name = "MaxAxisY")]
        private GPropEditDouble m_dMaxAxisY = new GPropEditDouble() { Value = 10 };
        [DataMember(Name = "IntervalAxisY")]
        private GPropEditDouble m_dIntervalAxisY = new GPropEditDouble() { Value = 1 };

        /// <summary>
        /// Drives AxisXVisibility, and IsCategoryInteger honours it only when the chart type index
        /// is 4.
        /// </summary>
        [DataMember(Name = "ShowCategoriesAsInt")]
        private GPropBool m_bShowCategoriesAsInt = new GPropBool() { Value = false };
        /// <summary>
        /// Default false; changes are reported under the name "RoundValues" by both the setter and
        /// ProcessPropertyChanged.
        /// </summary>
        [DataMember(Name = "RoundValues")]
        private GPropBool m_bRoundValues = new GPropBool() { Value = false };
        /// <summary>
        /// Default 1; the DecimalCount setter rounds any assigned value to a whole number.
        /// </summary>
        [DataMember(Name = "DecimalCount")]
        private GPropEditDouble m_dDecimalCount = new GPropEditDouble() { Value = 1 };
        /// <summary>
        /// Legacy background brush, migrated into base.BackgroundColor and cleared by Deserialized.
        /// </summary>
        [DataMember(Name = "BackgroundColor")]
        private GPropBrush m_BackgroundColorDepreciated = new GPropBrush() { SelectedBrush = Brushes.Transparent };
        /// <summary>
        /// Legacy plot area brush, migrated into base.PlotAreaColor and cleared by Deserialized.
        /// </summary>
        [DataMember(Name = "PlotAreaColor")]
        private GPropBrush m_PlotAreaColorDepreciated = new GPropBrush() { SelectedBrush = Brushes.Transparent };
        /// <summary>
        /// Legacy title brush, migrated into base.TitleColor and cleared by Deserialized.
        /// </summary>
        [DataMember(Name = "TitleColor")]
        private GPropBrush m_TitleColorDepreciated = new GPropBrush() { SelectedBrush = Brushes.Black };
        /// <summary>
        /// Legacy legend brush, migrated into base.LegendColor and cleared by Deserialized.
        /// </summary>
        [DataMember(Name = "LegendColor")]
        private GPropBrush m_LegendColorDepreciated = new GPropBrush() { SelectedBrush = Brushes.Black };
        /// <summary>
        /// Auxiliar, esto existe por el ShowGridBorder depreaciado que ahora esta en la clase base.
        /// </summary>
        [DataMember(Name = "ShowGridBorder")]
        protected GPropBool m_bShowGridBorderDepreciated;
        /// <summary>
        /// No initializer, so it stays null unless stored data contains it; Deserialized then
        /// copies its value into base.ShowVerticalLines and sets it back to null.
        /// </summary>
        [DataMember(Name = "ShowVerticalLines")]
        protected GPropBool m_bShowVerticalLinesDepreciated;
        /// <summary>
        /// Same as the vertical lines field: non-null only right after reading data that holds it,
        /// then moved into base.ShowHorizontalLines and cleared.
        /// </summary>
        [DataMember(Name = "ShowHorizontalLines")]
        protected GPropBool m_bShowHorizontalLinesDepreciated;

        /// <summary>
        /// Starts true; the IsCommonPropertyEqual setter raises a notification only when the value
        /// actually changes.
        /// </summary>
        private bool m_bIsCommonPropertyEqual = true;
        /// <summary>
        /// Set from outside through CompiledObject; GetScreenTag and Subscribe need it non-null to
        /// look up screen-tag values or hook their change event.
        /// </summary>
        private IDocumentLogic m_oCompiledObject;

        /// <summary>
        /// Reports the document display name from the string table as this editor's name.
        /// </summary>
        public override string EditorName
        {
            get
            {
                return Helper.DisplayName_GDocument;
            }
        }

        /// <summary>
        /// Text for the chart configuration tooltip, taken from the string table.
        /// </summary>
        public string TooltipChartConfig
        {
            get
            {
                // When tooltips are turned off in project settings the getter returns null instead
                // of the text.
                if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.ShowTooltip)
                {
                    return Helper.PropertyGrid_Config_ChartConfiguration;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Replacing the object does not register the change handlers on the new instance; only
        /// SetNotificationChanges registers them on whatever objects the fields hold at that
        /// moment.
        /// </summary>
        public GPropCombo SubType
        {
            get { return m_subType; }
            set
            {
                // SetChanging is skipped while m_bInUndoRedo is set, but SetChanged below always
                // fires. This setter notifies under "Type", while ProcessPropertyChanged and
                // ProcessPropertyChanging use "ChartSubType".
                if (!m_bInUndoRedo)
                    SetChanging("Type");
                m_subType = value;
                SetChanged("Type");
            }
        }

        /// <summary>
        /// Follows the same pattern as SubType: SetChanging only outside undo/redo, SetChanged
        /// always, and no handler registration on the new object.
        /// </summary>
        public GPropBool AutoValueAxis
        {
            get { return m_bAutoValueAxis; }
            set
            {
                if (!m_bInUndoRedo)
                    SetChanging("AutoValueAxis");
                m_bAutoValueAxis = value;
                SetChanged("AutoValueAxis");
            }
        }

        /// <summary>
        /// Like the other axis setters, the whole GPropEditDouble is replaced, so an instance
        /// assigned here is shared with whoever passed it in.
        /// </summary>
        public GPropEditDouble MinAxisX
        {
            get { return m_dMinAxisX; }
            set
            {
                if (!m_bInUndoRedo)
                    SetChanging("MinAxisX");
                m_dMinAxisX = value;
                SetChanged("MinAxisX");
            }
        }

        /// <summary>
        /// Same setter pattern as MinAxisX, notifying under "MaxAxisX".
        /// </summary>
        public GPropEditDouble MaxAxisX
        {
            get { return m_dMaxAxisX; }
            set
            {
                if (!m_bInUndoRedo)
                    SetChanging("MaxAxisX");
                m_dMaxAxisX = value;
                SetChanged("MaxAxisX");
            }
        }

        /// <summary>
        /// Same setter pattern as MinAxisX, notifying under "MinAxisY".
        /// </summary>
        public GPropEditDouble MinAxisY
        {
            get { return m_dMinAxisY; }
            set
            {
                if (!m_bInUndoRedo)
                    SetChanging("MinAxisY");
                m_dMinAxisY = value;
                SetChanged("MinAxisY");
            }
        }

        /// <summary>
        /// Same setter pattern as MinAxisX, notifying under "MaxAxisY".
        /// </summary>
        public GPropEditDouble MaxAxisY
        {
            get { return m_dMaxAxisY; }
            set
            {
                if (!m_bInUndoRedo)
                    SetChanging("MaxAxisY");
                m_dMaxAxisY = value;
                SetChanged("MaxAxisY");
            }
        }

        /// <summary>
        /// Same setter pattern as MinAxisX, notifying under "IntervalAxisX".
        /// </summary>
        public GPropEditDouble IntervalAxisX
        {
            get { return m_dIntervalAxisX; }
            set
            {
                if (!m_bInUndoRedo)
                    SetChanging("IntervalAxisX");
                m_dIntervalAxisX = value;
                SetChanged("IntervalAxisX");
            }
        }

        /// <summary>
        /// Same setter pattern as MinAxisX, notifying under "IntervalAxisY".
        /// </summary>
        public GPropEditDouble IntervalAxisY
        {
            get { return m_dIntervalAxisY; }
            set
            {
                if (!m_bInUndoRedo)
                    SetChanging("IntervalAxisY");
                m_dIntervalAxisY = value;
                SetChanged("IntervalAxisY");
            }
        }

        /// <summary>
        /// Besides its own name, a change of this flag's value is also reported as
        /// "AxisXVisibility" by ProcessPropertyChanged.
        /// </summary>
        public GPropBool ShowCategoriesAsInt
        {
            get { return m_bShowCategoriesAsInt; }
            set
            {
                if (!m_bInUndoRedo)
                    SetChanging("ShowCategoriesAsInt");
                m_bShowCategoriesAsInt = value;
                SetChanged("ShowCategoriesAsInt");
            }
        }

        /// <summary>
        /// Same setter pattern as the other settings, notifying under "RoundValues".
        /// </summary>
        public GPropBool RoundValues
        {
            get { return m_bRoundValues; }
            set
            {
                if (!m_bInUndoRedo)
                    SetChanging("RoundValues");
                m_bRoundValues = value;
                SetChanged("RoundValues");
            }
        }

        /// <summary>
        /// Assigns the given object and then rounds its value in place, so the caller's instance is
        /// altered too; SetValue passing another config's DecimalCount rounds that config's value
        /// as well.
        /// </summary>
        public GPropEditDouble DecimalCount
        {
            get { return m_dDecimalCount; }
            set
            {
                if (!m_bInUndoRedo)
                    SetChanging("DecimalCount");

                m_dDecimalCount = value;
                // A null assignment is stored as is and simply skips the rounding.
                if (m_dDecimalCount != null)
                {
                    // Math.Round with no mode rounds halves to the even neighbour: 1.4 becomes 1,
                    // 2.5 becomes 2, 3.5 becomes 4.
                    m_dDecimalCount.Value = Math.Round(m_dDecimalCount.Value);
                }

                SetChanged("DecimalCount");
            }
        }

        /// <summary>
        /// Visible only while ShowCategoriesAsInt is true; ProcessPropertyChanged raises
        /// "AxisXVisibility" when that flag changes so bindings re-read it.
        /// </summary>
        public Visibility AxisXVisibility
        {
            get
            {
                if (m_bShowCategoriesAsInt.Value)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        public override Visibility ScatterVisibility
        {
            get
            {
                if (SubType.SelectedIndex != 0 && ChartType.SelectedIndex == 4)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The legacy brush accessors below read and write the fields directly with no change
        /// notification; Clone and Clone(object) use them, and they return null once Deserialized
        /// has migrated the field.
        /// </summary>
        public GPropBrush BackgroundBrush
        {
            get
            {
                return m_BackgroundColorDepreciated;
            }
            set
            {
                m_BackgroundColorDepreciated = value;
            }
        }

        /// <summary>
        /// Direct accessor for the legacy plot area brush, with no notification.
        /// </summary>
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

        /// <summary>
        /// Direct accessor for the legacy title brush, with no notification.
        /// </summary>
        public GPropBrush TitleBrush
        {
            get
            {
                return m_TitleColorDepreciated;
            }
            set
            {
                m_TitleColorDepreciated = value;
            }
        }

        /// <summary>
        /// Direct accessor for the legacy legend brush, with no notification.
        /// </summary>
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

        /// <summary>
        /// Direct accessor for the legacy axis brush, with no notification.
        /// </summary>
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

        /// <summary>
        /// Wires each nested setting object to this instance's handlers after the base class has
        /// done its own wiring, so the nested objects' events are reported under this class's
        /// property names.
        /// </summary>
        public override void SetNotificationChanges()
        {
            base.SetNotificationChanges();

            // Changing handlers are only registered when not yet subscribed and not in runtime
            // mode, while changed handlers below are registered on every call.
            if (!IsSubscribed && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                m_subType.RegisterOnPropertyChanging(ProcessPropertyChanging);
                m_bAutoValueAxis.RegisterOnPropertyChanging(ProcessPropertyChanging);

                m_dMaxAxisX.RegisterOnPropertyChanging(ProcessPropertyChanging);
                m_dMinAxisX.RegisterOnPropertyChanging(ProcessPropertyChanging);
                m_dIntervalAxisX.RegisterOnPropertyChanging(ProcessPropertyChanging);

                m_dMaxAxisY.RegisterOnPropertyChanging(ProcessPropertyChanging);
                m_dMinAxisY.RegisterOnPropertyChanging(ProcessPropertyChanging);
                m_dIntervalAxisY.RegisterOnPropertyChanging(ProcessPropertyChanging);

                m_bShowCategoriesAsInt.RegisterOnPropertyChanging(ProcessPropertyChanging);
                m_bRoundValues.RegisterOnPropertyChanging(ProcessPropertyChanging);
                m_dDecimalCount.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }

            m_subType.RegisterOnPropertyChanged(ProcessPropertyChanged);
            m_bAutoValueAxis.RegisterOnPropertyChanged(ProcessPropertyChanged);

            m_bShowCategoriesAsInt.RegisterOnPropertyChanged(ProcessPropertyChanged);

            m_dMaxAxisX.RegisterOnPropertyChanged(ProcessPropertyChanged);
            m_dMinAxisX.RegisterOnPropertyChanged(ProcessPropertyChanged);
            m_dIntervalAxisX.RegisterOnPropertyChanged(ProcessPropertyChanged);

            m_dMaxAxisY.RegisterOnPropertyChanged(ProcessPropertyChanged);
            m_dMinAxisY.RegisterOnPropertyChanged(ProcessPropertyChanged);
            m_dIntervalAxisY.RegisterOnPropertyChanged(ProcessPropertyChanged);

            m_bRoundValues.RegisterOnPropertyChanged(ProcessPropertyChanged);
            m_dDecimalCount.RegisterOnPropertyChanged(ProcessPropertyChanged);
        }

        /// <summary>
        /// Matches the sender by reference against the current field objects, so only the instances
        /// held when SetNotificationChanges ran are recognised; any other sender, including objects
        /// later replaced through a setter, falls through to the base handler.
        /// </summary>
        public override void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == m_subType)
            {
                // A sub-type change also affects which scatter settings are shown and the axis
                // naming, so three names are raised, none of them "Type" as used by the SubType
                // setter.
                SetChanged("ChartSubType");
                SetChanged("ScatterVisibility");
                SetChanged("AxisName");
                return;
            }
            else if (sender == m_bAutoValueAxis)
            {
                SetChanged("AutoValueAxis");
                return;
            }
            else if (sender == m_dMinAxisX)
            {
                SetChanged("MinAxisX");
                return;
            }
            else if (sender == m_dMaxAxisX)
            {
                SetChanged("MaxAxisX");
                return;
            }
            else if (sender == m_dIntervalAxisX)
            {
                SetChanged("IntervalAxisX");
                return;
            }
            else if (sender == m_dMinAxisY)
            {
                SetChanged("MinAxisY");
                return;
            }
            else if (sender == m_dMaxAxisY)
            {
                SetChanged("MaxAxisY");
                return;
            }
            else if (sender == m_dIntervalAxisY)
            {
                SetChanged("IntervalAxisY");
                return;
            }
            else if (sender == m_bShowCategoriesAsInt)
            {
                // AxisXVisibility is computed from this flag, so it must be raised alongside it or
                // bound controls keep the old visibility.
                SetChanged("ShowCategoriesAsInt");
                SetChanged("AxisXVisibility");
                return;
            }
            else if (sender == m_bRoundValues)
            {
                SetChanged("RoundValues");
                return;
            }
            else if (sender == m_dDecimalCount)
            {
                SetChanged("DecimalCount");
                return;
            }

            // Reached only when the sender is none of this class's own setting objects.
            base.ProcessPropertyChanged(sender, e);
        }

        /// <summary>
        /// Mirrors ProcessPropertyChanged by reference matching, but raises a single name per
        /// sender; the sub-type maps to "ChartSubType" here too.
        /// </summary>
        public override void ProcessPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (sender == m_subType)
            {
                SetChanging("ChartSubType");
                return;
            }
            else if (sender == m_bAutoValueAxis)
            {
                SetChanging("AutoValueAxis");
                return;
            }
            else if (sender == m_dMinAxisX)
            {
                SetChanging("MinAxisX");
                return;
            }
            else if (sender == m_dMaxAxisX)
            {
                SetChanging("MaxAxisX");
                return;
            }
            else if (sender == m_dIntervalAxisX)
            {
                SetChanging("IntervalAxisX");
                return;
            }
            else if (sender == m_dMinAxisY)
            {
                SetChanging("MinAxisY");
                return;
            }
            else if (sender == m_dMaxAxisY)
            {
                SetChanging("MaxAxisY");
                return;
            }
            else if (sender == m_dIntervalAxisY)
            {
                SetChanging("IntervalAxisY");
                return;
            }
            else if (sender == m_bShowCategoriesAsInt)
            {
                SetChanging("ShowCategoriesAsInt");
                return;
            }
            else if (sender == m_bRoundValues)
            {
                SetChanging("RoundValues");
                return;
            }
            else if (sender == m_dDecimalCount)
            {
                SetChanging("DecimalCount");
                return;
            }

            // Senders not owned by this class are left to the base class.
            base.ProcessPropertyChanging(sender, e);
        }

        /// <summary>
        /// Copies one named setting from newValue into this instance; a newValue that is not a
        /// GPropChartConfig, or an unknown name, does nothing. Some cases copy only the inner value
        /// so the existing object and its handlers stay, while others assign the other instance's
        /// object so both configs then share it.
        /// </summary>
        public void SetValue(object newValue, string propertyName)
        {
            GPropChartConfig gnew = newValue as GPropChartConfig;
            if (gnew == null)
                return;

            switch (propertyName)
            {
                // Accepted names that deliberately copy nothing.
                case "SerieVisibility":
                    {
                        break;
                    }
                case "SelectedSerie":
                    {
                        break;
                    }
                case "ChartSubType":
                    {
                        // Copies just the selected index, so this instance keeps its own options
                        // list and registered handlers.
                        SubType.SelectedIndex = gnew.SubType.SelectedIndex;
                        break;
                    }
                case "AutoValueAxis":
                    {
                        // Assigns the other config's object itself; from here on both configs hold
                        // the same GPropBool.
                        AutoValueAxis = gnew.AutoValueAxis;
                        break;
                    }
                case "MinAxisX":
                    {
                        MinAxisX = gnew.MinAxisX;
                        break;
                    }
                case "MaxAxisX":
                    {
                        MaxAxisX = gnew.MaxAxisX;
                        break;
                    }
                case "IntervalAxisX":
                    {
                        IntervalAxisX = gnew.IntervalAxisX;
                        break;
                    }
                case "MinAxisY":
                    {
                        MinAxisY = gnew.MinAxisY;
                        break;
                    }
                case "MaxAxisY":
                    {
                        MaxAxisY = gnew.MaxAxisY;
                        break;
                    }
                case "IntervalAxisY":
                    {
                        IntervalAxisY = gnew.IntervalAxisY;
                        break;
                    }
                case "ShowCategoriesAsInt":
                    {
                        ShowCategoriesAsInt = gnew.ShowCategoriesAsInt;
                        break;
                    }
                case "RoundValues":
                    {
                        RoundValues = gnew.RoundValues;
                        break;
                    }
                case "DecimalCount":
                    {
                        DecimalCount = gnew.DecimalCount;
                        break;
                    }
                case "BackgroundColor":
                    {
                        // The colour cases go through the base class colour properties, not the
                        // legacy brush fields.
                        BackgroundColor = gnew.BackgroundColor;
                        break;
                    }
                case "PlotAreaColor":
                    {
                        PlotAreaColor = gnew.PlotAreaColor;
                        break;
                    }
                case "TitleColor":
                    {
                        TitleColor = gnew.TitleColor;
                        break;
                    }
                case "LegendColor":
                    {
                        LegendColor = gnew.LegendColor;
                        break;
                    }
                case "AxisColor":
                    {
                        AxisColor = gnew.AxisColor;
                        break;
                    }
                case "ShowChartType":
                    {
                        ShowChartType = gnew.ShowChartType;
                        break;
                    }
                case "ShowGridBorder":
                    {
                        // Copies only the flag value into the existing base object.
                        ShowGridBorder.Value = gnew.ShowGridBorder.Value;
                        break;
                    }
                case "RemovingChangingCategory":
                    {
                        RemovingChangingCategory = gnew.RemovingChangingCategory;
                        break;
                    }
                case "SeriesIndex":
                    {
                        SeriesIndex = gnew.SeriesIndex;
                        break;
                    }
                case "Categories":
                    {
                        // Categories and Series are handed to the base set methods instead of
                        // being assigned directly.
                        SetCategories(gnew.Categories);
                        break;
                    }
                case "ShowLine":
                    {
                        // Copies only the value, keeping the existing objects and their
                        // subscriptions.
                        ShowLine.Value = gnew.ShowLine.Value;
                        break;
                    }
                case "ShowMarkers":
                    {
                        ShowMarkers.Value = gnew.ShowMarkers.Value;
                        break;
                    }
                case "ShowVerticalLines":
                    {
                        ShowVerticalLines.Value = gnew.ShowVerticalLines.Value;
                        break;
                    }
                case "ShowHorizontalLines":
                    {
                        ShowHorizontalLines.Value = gnew.ShowHorizontalLines.Value;
                        break;
                    }
                case "Series":
                    {
                        SetSeries(gnew.Series);
                        break;
                    }
            }
        }

        /// <summary>
        /// Browsable(false) hides it from the property grid; the setter returns early when the
        /// value is unchanged so no redundant notification is raised.
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return m_bIsCommonPropertyEqual;
            }
            set
            {
                if (m_bIsCommonPropertyEqual == value)
                    return;

                m_bIsCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        /// <summary>
        /// Empty by design in this class; subclasses may override it.
        /// </summary>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        /// <summary>
        /// Only raises a change for "TooltipName" so bound tooltips re-read their text.
        /// </summary>
        public void UpdateTooltip()
        {
            SetChanged("TooltipName");
        }

        /// <summary>
        /// Reports no error at this level in every case.
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Appends a message to errors for its own Error, for each serie with an Error, and for any
        /// failing legacy brush, and returns false if any of them failed; the text parameter is not
        /// read.
        /// </summary>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            bool ret = true;

            // Error is read from the base class; an empty or null string counts as no error.
            if (!string.IsNullOrEmpty(Error))
            {
                errors.Add(new MessageData(string.Format(Helper.GeneralValidation_Error, Error, objectName, propertyName), fileName));
                ret = false;
            }

            foreach (Serie serie in Series)
            {
                if (!string.IsNullOrEmpty(serie.Error))
                {
                    // Serie errors are reported under the property name "Series", whatever
                    // propertyName was passed.
                    errors.Add(new MessageData(string.Format(Helper.GeneralValidation_Error, serie.Error, objectName, "Series"), fileName));
                    ret = false;
                }
            }

            // The non-short-circuit &= means every brush is validated and adds its messages even
            // after an earlier failure; a null brush, the usual case after deserialization, counts
            // as valid through ?? true.
            ret &= m_AxisColorDepreciated?.Validate("", ref errors, "AxisColor", objectName, fileName, filePath) ?? true;
            ret &= m_BackgroundColorDepreciated?.Validate("", ref errors, "BackgroundColor", objectName, fileName, filePath) ?? true;
            ret &= m_PlotAreaColorDepreciated?.Validate("", ref errors, "PlotAreaColor", objectName, fileName, filePath) ?? true;
            ret &= m_TitleColorDepreciated?.Validate("", ref errors, "TitleColor", objectName, fileName, filePath) ?? true;
            ret &= m_LegendColorDepreciated?.Validate("", ref errors, "LegendColor", objectName, fileName, filePath) ?? true;

            return ret;
        }

        /// <summary>
        /// Integer categories apply only to chart type index 4; for any other type the flag is
        /// ignored and false is returned.
        /// </summary>
        public override bool IsCategoryInteger()
        {
            if (ChartType.SelectedIndex == 4)
                return m_bShowCategoriesAsInt.Value;

            return false;
        }

        /// <summary>
        /// Builds a copy through the base clone, then gives it its own clones of each nested
        /// setting so the two instances share no objects; assigning through setters also raises
        /// change notifications on the copy.
        /// </summary>
        public override object Clone()
        {
            // The casts below require base.Clone to return a GPropChartConfig.
            object oRet = base.Clone();

            ((GPropChartConfig)oRet).SubType = m_subType.Clone() as GPropCombo;
            ((GPropChartConfig)oRet).AutoValueAxis = m_bAutoValueAxis.Clone() as GPropBool;
            ((GPropChartConfig)oRet).MinAxisX = m_dMinAxisX.Clone() as GPropEditDouble;
            ((GPropChartConfig)oRet).MaxAxisX = m_dMaxAxisX.Clone() as GPropEditDouble;
            ((GPropChartConfig)oRet).IntervalAxisX = m_dIntervalAxisX.Clone() as GPropEditDouble;
            ((GPropChartConfig)oRet).MinAxisY = m_dMinAxisY.Clone() as GPropEditDouble;
            ((GPropChartConfig)oRet).MaxAxisY = m_dMaxAxisY.Clone() as GPropEditDouble;
            ((GPropChartConfig)oRet).IntervalAxisY = m_dIntervalAxisY.Clone() as GPropEditDouble;
            ((GPropChartConfig)oRet).ShowCategoriesAsInt = m_bShowCategoriesAsInt.Clone() as GPropBool;
            ((GPropChartConfig)oRet).RoundValues = m_bRoundValues.Clone() as GPropBool;
            ((GPropChartConfig)oRet).DecimalCount = m_dDecimalCount.Clone() as GPropEditDouble;
            ((GPropChartConfig)oRet).AxisColor = base.AxisColor.Clone() as PropBrush;
            ((GPropChartConfig)oRet).BackgroundColor = base.BackgroundColor.Clone() as PropBrush;
            ((GPropChartConfig)oRet).PlotAreaColor = base.PlotAreaColor.Clone() as PropBrush;
            ((GPropChartConfig)oRet).TitleColor = base.TitleColor.Clone() as PropBrush;
            ((GPropChartConfig)oRet).LegendColor = base.LegendColor.Clone() as PropBrush;

            ((GPropChartConfig)oRet).AxisBrush = m_AxisColorDepreciated?.Clone() as GPropBrush;
            ((GPropChartConfig)oRet).BackgroundBrush = m_BackgroundColorDepreciated?.Clone() as GPropBrush;
            ((GPropChartConfig)oRet).PlotAreaBrush = m_PlotAreaColorDepreciated?.Clone() as GPropBrush;
            ((GPropChartConfig)oRet).TitleBrush = m_TitleColorDepreciated?.Clone() as GPropBrush;
            ((GPropChartConfig)oRet).LegendBrush = m_LegendColorDepreciated?.Clone() as GPropBrush;

            // Legacy brushes are cloned with ?. above, so a null field stays null in the copy.
            return oRet;
        }

        /// <summary>
        /// Starts from base.Clone(obj) and then overwrites a setting with a clone of this
        /// instance's value only when this and obj hold equal values. For example, MinAxisX 0 here
        /// and 0 in obj copies 0, while 0 against 5 leaves whatever the base clone produced.
        /// Returns null when obj is not a GPropChartConfig.
        /// </summary>
        public override object Clone(object obj)
        {
            if (!(obj is GPropChartConfig))
                return null;

            object oRet = base.Clone(obj);

            if (SubType.CompareTo(((GPropChartConfig)obj).SubType) == 0)
            {
                ((GPropChartConfig)oRet).SubType = SubType.Clone() as GPropCombo;
            }

            if (AutoValueAxis.CompareTo(((GPropChartConfig)obj).AutoValueAxis) == 0)
            {
                ((GPropChartConfig)oRet).AutoValueAxis = AutoValueAxis.Clone() as GPropBool;
            }

            if (MinAxisX.CompareTo(((GPropChartConfig)obj).MinAxisX) == 0)
            {
                ((GPropChartConfig)oRet).MinAxisX = MinAxisX.Clone() as GPropEditDouble;
            }

            if (MaxAxisX.CompareTo(((GPropChartConfig)obj).MaxAxisX) == 0)
            {
                ((GPropChartConfig)oRet).MaxAxisX = MaxAxisX.Clone() as GPropEditDouble;
            }

            if (IntervalAxisX.CompareTo(((GPropChartConfig)obj).IntervalAxisX) == 0)
            {
                ((GPropChartConfig)oRet).IntervalAxisX = IntervalAxisX.Clone() as GPropEditDouble;
            }

            if (MinAxisY.CompareTo(((GPropChartConfig)obj).MinAxisY) == 0)
            {
                ((GPropChartConfig)oRet).MinAxisY = MinAxisY.Clone() as GPropEditDouble;
            }

            if (MaxAxisY.CompareTo(((GPropChartConfig)obj).MaxAxisY) == 0)
            {
                ((GPropChartConfig)oRet).MaxAxisY = MaxAxisY.Clone() as GPropEditDouble;
            }

            if (IntervalAxisY.CompareTo(((GPropChartConfig)obj).IntervalAxisY) == 0)
            {
                ((GPropChartConfig)oRet).IntervalAxisY = IntervalAxisY.Clone() as GPropEditDouble;
            }

            if (ShowCategoriesAsInt.CompareTo(((GPropChartConfig)obj).ShowCategoriesAsInt) == 0)
            {
                ((GPropChartConfig)oRet).ShowCategoriesAsInt = ShowCategoriesAsInt.Clone() as GPropBool;
            }

            if (RoundValues.CompareTo(((GPropChartConfig)obj).RoundValues) == 0)
            {
                ((GPropChartConfig)oRet).RoundValues = RoundValues.Clone() as GPropBool;
            }

            if (DecimalCount.CompareTo(((GPropChartConfig)obj).DecimalCount) == 0)
            {
                ((GPropChartConfig)oRet).DecimalCount = DecimalCount.Clone() as GPropEditDouble;
            }

            // For the legacy brushes the test is reversed: when either side is null or both are
            // equal, the result gets a new GPropBrush carrying the current base colour's brush
            // rather than a clone of the legacy one.
            if ((AxisBrush == null) || (((GPropChartConfig)obj).AxisBrush == null) || (AxisBrush.CompareTo(((GPropChartConfig)obj).AxisBrush) == 0))
            {
                ((GPropChartConfig)oRet).AxisBrush = new GPropBrush() { SelectedBrush = base.AxisColor.SelectedBrush };
            }

            if ((BackgroundBrush == null) || (((GPropChartConfig)obj).BackgroundBrush == null) || (BackgroundBrush.CompareTo(((GPropChartConfig)obj).BackgroundBrush) == 0))
            {
                ((GPropChartConfig)oRet).BackgroundBrush = new GPropBrush() { SelectedBrush = base.BackgroundColor.SelectedBrush };
            }

            if ((PlotAreaBrush == null) || (((GPropChartConfig)obj).PlotAreaBrush == null) || (PlotAreaBrush.CompareTo(((GPropChartConfig)obj).PlotAreaBrush) == 0))
            {
                ((GPropChartConfig)oRet).PlotAreaBrush = new GPropBrush() { SelectedBrush = base.PlotAreaColor.SelectedBrush };
            }

            if ((TitleBrush == null) || (((GPropChartConfig)obj).TitleBrush == null) || (TitleBrush.CompareTo(((GPropChartConfig)obj).TitleBrush) == 0))
            {
                ((GPropChartConfig)oRet).TitleBrush = new GPropBrush() { SelectedBrush = base.TitleColor.SelectedBrush };
            }

            if ((LegendBrush == null) || (((GPropChartConfig)obj).LegendBrush == null) || (LegendBrush.CompareTo(((GPropChartConfig)obj).LegendBrush) == 0))
            {
                ((GPropChartConfig)oRet).LegendBrush = new GPropBrush() { SelectedBrush = base.LegendColor.SelectedBrush };
            }

            return oRet;
        }

        /// <summary>
        /// Two configs are compatible when their base chart type indexes match; obj is cast without
        /// a null check.
        /// </summary>
        public bool IsCompatible(object obj)
        {
            if ((obj as GPropChartConfig).ChartType.SelectedIndex == base.ChartType.SelectedIndex)
                return true;

            return false;
        }

        /// <summary>
        /// Works as an equality test only: it returns 0 when every setting, the three base grid
        /// flags and the base comparison all match, and 1 otherwise, including for null or another
        /// type; it never returns -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            GPropChartConfig other = obj as GPropChartConfig;
            if (other == null)
                return 1;

            if (m_subType.CompareTo(other.SubType) != 0)
                return 1;

            if (m_bAutoValueAxis.CompareTo(other.AutoValueAxis) != 0)
                return 1;

            if (m_dMinAxisX.CompareTo(other.MinAxisX) != 0)
                return 1;

            if (m_dMaxAxisX.CompareTo(other.MaxAxisX) != 0)
                return 1;

            if (m_dIntervalAxisX.CompareTo(other.IntervalAxisX) != 0)
                return 1;

            if (m_dMinAxisY.CompareTo(other.MinAxisY) != 0)
                return 1;

            if (m_dMaxAxisY.CompareTo(other.MaxAxisY) != 0)
                return 1;

            if (m_dIntervalAxisY.CompareTo(other.IntervalAxisY) != 0)
                return 1;

            if (m_bShowCategoriesAsInt.CompareTo(other.ShowCategoriesAsInt) != 0)
                return 1;

            if (m_bRoundValues.CompareTo(other.RoundValues) != 0)
                return 1;

            if (m_dDecimalCount.CompareTo(other.DecimalCount) != 0)
                return 1;

            // These grid flags are base-class fields; their legacy counterparts in this class are
            // not compared.
            if (m_bShowGridBorder.CompareTo(other.ShowGridBorder) != 0)
                return 1;

            if (m_bShowVerticalLines.CompareTo(other.ShowVerticalLines) != 0)
                return 1;

            if (m_bShowHorizontalLines.CompareTo(other.ShowHorizontalLines) != 0)
                return 1;

            if (base.CompareTo(obj) != 0)
                return 1;

            return 0;
        }

        /// <summary>
        /// Signature for a provider of screen-tag name/value pairs used by item_getScreenTag.
        /// </summary>
        public delegate Dictionary<string, string> ScreenTags();

        public event ScreenTags getScreenTag;

        /// <summary>
        /// With no provider registered an empty dictionary is returned. With several, invoking the
        /// multicast delegate returns only the last handler's dictionary.
        /// </summary>
        public override Dictionary<string, string> item_getScreenTag()
        {
            if (getScreenTag != null)
                return getScreenTag();
            else
                return new Dictionary<string, string>();
        }

        /// <summary>
        /// Removes any registered handler with the same method before adding, so registering the
        /// same method twice leaves a single entry.
        /// </summary>
        public void RegisterGetScreenTag(ScreenTags handler)
        {
            if (getScreenTag != null)
            {
                UnregisterGetScreenTag(handler);
            }

            getScreenTag += handler;
        }

        /// <summary>
        /// Entries match on Method alone, ignoring the target, so handlers of the same method on
        /// different objects are removed too.
        /// </summary>
        public void UnregisterGetScreenTag(ScreenTags handler)
        {
            if (getScreenTag == null)
                return;

            Delegate[] invList = getScreenTag.GetInvocationList();
            for (int i = 0; i < invList.Length; i++)
            {
                Delegate currentHandler = invList[i];
                if (currentHandler.Method == handler.Method)
                {
                    // Removes the matched entry itself, so its own target is what gets removed.
                    getScreenTag -= (ScreenTags)currentHandler;
                    continue;
                }
            }
        }

        /// <summary>
        /// Hidden from the property grid; holds the object that resolves screen-tag values and
        /// raises their change event.
        /// </summary>
        [Browsable(false)]
        public IDocumentLogic CompiledObject
        {
            get
            {
                return m_oCompiledObject;
            }
            set
            {
                m_oCompiledObject = value;
            }
        }

        public delegate void ScreenTagChanged();
        public event ScreenTagChanged ScreenTagChangedEvent;
        /// <summary>
        /// Drops the changed tag's name and raises the parameterless ScreenTagChangedEvent, so
        /// listeners learn only that some screen tag changed.
        /// </summary>
        private void CompiledObject_ScreenTagChanged(string screenTagName)
        {
            if (ScreenTagChangedEvent != null)
                ScreenTagChangedEvent();
        }
        /// <summary>
        /// Same pattern as RegisterGetScreenTag: a prior entry with the same method is removed
        /// first, then the handler is added.
        /// </summary>
        public void RegisterScreenTagChangedEvent(ScreenTagChanged handler)
        {
            if (ScreenTagChangedEvent != null)
            {
                UnregisterScreenTagChangedEvent(handler);
            }

            ScreenTagChangedEvent += handler;
        }
        /// <summary>
        /// For each entry whose method matches, it removes the passed handler rather than the
        /// matched entry, so an entry with the same method but another target stays registered.
        /// </summary>
        public void UnregisterScreenTagChangedEvent(ScreenTagChanged handler)
        {
            if (ScreenTagChangedEvent == null)
                return;

            Delegate[] invList = ScreenTagChangedEvent.GetInvocationList();
            for (int i = 0; i < invList.Length; i++)
            {
                Delegate currentHandler = invList[i];
                if (currentHandler.Method == handler.Method)
                {
                    ScreenTagChangedEvent -= handler;
                    continue;
                }
            }
        }

        /// <summary>
        /// Resolves a screen-tag reference to its current value plus any dotted suffix. For
        /// "Pump.Speed" the suffix is ".Speed", the name becomes "#Pump._Name", and a stored value
        /// "P1" yields "P1.Speed". An empty string is returned when CompiledObject is null or the
        /// lookup gives null.
        /// </summary>
        public override string GetScreenTag(string sTemp, bool needHookEvent)
        {
            string retVal = "";
            string afterDot = "";
            string tag = "";

            // IndexOf keeps the first dot and everything after it as the suffix, and Split keeps
            // only the text before that dot as the tag name.
            if (sTemp.Contains("."))
            {
                afterDot = sTemp.Substring(sTemp.IndexOf("."));
                sTemp = sTemp.Split('.')[0];
            }

            if (!sTemp.EndsWith("._Name"))
            {
                tag = sTemp + "._Name";
            }
            else
            {
                tag = sTemp;
            }

            // The tag is never empty here because the name suffix was added, so indexing the first
            // character cannot fail.
            if (tag[0] != '#')
            {
                tag = "#" + tag;
            }

            if (CompiledObject != null)
            {
                if (needHookEvent)
                {
                    // When asked, hooks the compiled object's change event so the displayed value
                    // can refresh; this happens on every such call.
                    CompiledObject.RegisterOnScreenTagChanged(CompiledObject_ScreenTagChanged);
                }

                object vRet = CompiledObject.getScreenTagValue(tag);
                if (vRet != null)
                {
                    retVal = vRet.ToString();
                    // The suffix is appended only when a value was found, so an unresolved tag
                    // returns an empty string rather than just the suffix.
                    retVal += afterDot;
                }
            }

            return retVal;
        }
        
        /// <summary>
        /// After base subscription, hooks the compiled object's screen-tag change event only when
        /// something in the chart refers to a screen tag, meaning a name starting with '#'.
        /// CompiledObject must be set before this call or nothing is hooked.
        /// </summary>
        public override void Subscribe(IEngine eng, bool activate, IEventHandler evHandler)
        {
            base.Subscribe(eng, activate, evHandler);

            // Checks are tried in order from cheapest source to series, and each later check runs
            // only if nothing was found yet.
            bool hasScreenTag = Categories.Any(c => c.Header.StartsWith('#'.ToString()));

            if (!hasScreenTag)
            {
                hasScreenTag = HistoricalDataDates.HasScreenTagConfig();
            }

            if (!hasScreenTag)
            {
                foreach (Serie item in Series)
                {
                    // A serie counts if any of its data value headers or its own name starts with
                    // '#', and the scan stops at the first such serie.
                    if (item.DataValues.Any(c => c.Header.StartsWith('#'.ToString())) || item.NameSerie.StartsWith('#'.ToString()))
                    {
                        hasScreenTag = true;
                        break;
                    }
                }
            }

            if (hasScreenTag && CompiledObject != null)
            {
                CompiledObject.RegisterOnScreenTagChanged(CompiledObject_ScreenTagChanged);
            }
        }                
        
        public override int GetChartValueCount(string name)
        {
            if (name.StartsWith('@'))
            {
                name  = "#" + name.Substring(1);
            }

            string tag = (name);

            int cant = 0;
            // The screen-tag dictionary from item_getScreenTag is passed in, so results depend on
            // the provider registered through RegisterGetScreenTag.
            var enu = new Kernel.Tag.VectorGeneralTagEnumerator(tag, item_getScreenTag());
            while (enu.MoveNext())
            {
                EnumTagStringErrors error = enu.Current.ErrorCode.Key;
                if (error == EnumTagStringErrors.NoErrors)
                {
                    // When the entry resolves to a tag type, all tags gathered from it by
                    // TagManager.GetAllITags are counted; otherwise the entry counts as one.
                    ITypeString t = enu.FindTag(enu.Current);
                    if (t != null)
                    {
                        var list = new List<ITag>();
                        TagManager.GetAllITags(t, list);
                        cant += list.Count;
                    }
                    else
                        cant++;
                }
            }
            enu.Dispose();
            // A second pass adds one for each error-free entry found by the screen-tag enumerator,
            // on top of the vector count.
            var senu = new Kernel.Tag.ScreenTagEnumerator(tag);
            while (senu.MoveNext())
            {
                EnumTagStringErrors error = senu.Current.ErrorCode.Key;

                if (error == EnumTagStringErrors.NoErrors)
                    cant++;
            }
            senu.Dispose();
            return cant;
        }

        /// <summary>
        /// DataContractSerializer does not run constructors or field initializers, so any member
        /// absent from stored data arrives null. This callback restores the same defaults as the
        /// initializers, then moves legacy values into the base class, and last creates the
        /// sub-type if needed.
        /// </summary>
        [OnDeserialized()]
        private void Deserialized(StreamingContext context)
        {
            if (m_dMaxAxisY == null)
            {
                m_dMaxAxisY = new GPropEditDouble();
                m_dMaxAxisY.Value = 10;
            }
            if (m_dMinAxisY == null)
            {
                m_dMinAxisY = new GPropEditDouble();
                m_dMinAxisY.Value = 0;
            }
            if (m_dIntervalAxisY == null)
            {
                m_dIntervalAxisY = new GPropEditDouble();
                m_dIntervalAxisY.Value = 1;
            }
            if (m_bAutoValueAxis == null)
            {
                m_bAutoValueAxis = new GPropBool();
                m_bAutoValueAxis.Value = true;
            }
            if (m_dMinAxisX == null)
            {
                m_dMinAxisX = new GPropEditDouble();
                m_dMinAxisX.Value = 0;
            }
            if (m_dMaxAxisX == null)
            {
                m_dMaxAxisX = new GPropEditDouble();
                m_dMaxAxisX.Value = 10;
            }
            if (m_dIntervalAxisX == null)
            {
                m_dIntervalAxisX = new GPropEditDouble();
                m_dIntervalAxisX.Value = 1;
            }
            if (m_bShowCategoriesAsInt == null)
            {
                m_bShowCategoriesAsInt = new GPropBool();
                m_bShowCategoriesAsInt.Value = false;
            }
            if (m_bRoundValues == null)
            {
                m_bRoundValues = new GPropBool();
                m_bRoundValues.Value = false;
            }
            if (m_dDecimalCount == null)
            {
                m_dDecimalCount = new GPropEditDouble();
                m_dDecimalCount.Value = 1;
            }

            // Legacy grid flags overwrite the base flags and are then cleared, so they take effect
            // only once, on loading older data.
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

            // The base colour is overwritten only if the base property exists, but the legacy
            // field is cleared either way.
            if (m_AxisColorDepreciated != null)
            {
                if (base.AxisColor != null)
                {
                    base.AxisColor.SelectedBrush = m_AxisColorDepreciated.SelectedBrush;
                }
                m_AxisColorDepreciated = null;
            }

            if (m_BackgroundColorDepreciated != null)
            {
                if (base.BackgroundColor != null)
                {
                    base.BackgroundColor.SelectedBrush = m_BackgroundColorDepreciated.SelectedBrush;
                }
                m_BackgroundColorDepreciated = null;
            }

            if (m_PlotAreaColorDepreciated != null)
            {
                if (base.PlotAreaColor != null)
                {
                    base.PlotAreaColor.SelectedBrush = m_PlotAreaColorDepreciated.SelectedBrush;
                }
                m_PlotAreaColorDepreciated = null;
            }

            if (m_TitleColorDepreciated != null)
            {
                if (base.TitleColor != null)
                {
                    base.TitleColor.SelectedBrush = m_TitleColorDepreciated.SelectedBrush;
                }
                m_TitleColorDepreciated = null;
            }

            if (m_LegendColorDepreciated != null)
            {
                if (base.LegendColor != null)
                {
                    base.LegendColor.SelectedBrush = m_LegendColorDepreciated.SelectedBrush;
                }
                m_LegendColorDepreciated = null;
            }

            // Must come after the other steps because loadSubTypes reads m_bShowLine; that field
            // is not defaulted here, so when stored data lacks it the sub-type starts at index 0.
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
            // Each refresh is guarded by null checks, so brushes already cleared by Deserialized
            // stay null and nothing is created for them.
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

        /// <summary>
        /// Returns the raw selected index; its meaning depends on which option list loadSubTypes
        /// built for the chart type.
        /// </summary>
        public override int getSubTypeIndex()
        {
            return SubType.SelectedIndex;
        }

        /// <summary>
        /// Fills the sub-type options only while the list is empty, so later calls do nothing. Type
        /// 4 gets Scatter, Line and Area; type 3 gets Bar and Column with index 0; any other type
        /// leaves the list empty and the index untouched.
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

                    if (m_bShowLine != null)
                    {
                        // A stored ShowLine of true selects Line (1) and false selects Scatter
                        // (0); clearing the field afterwards means a later fill would not read it
                        // again.
                        m_subType.SelectedIndex = m_bShowLine.Value ? 1 : 0;
                        m_bShowLine = null;
                    }
                    else
                        m_subType.SelectedIndex = 0;
                }
                else if (type == 3)
                {
                    m_subType.Options.Add("Bar");
                    m_subType.Options.Add("Column");

                    // Bar and Column have no legacy flag to consult, so Bar is always the initial
                    // choice.
                    m_subType.SelectedIndex = 0;
                }
            }
        }

    }
}
