/*
 * Wraps a numeric tag for a property grid, exposing its minimum and maximum, engineering units,
 * set point and alarm sub-objects as editable items. The constructor builds an int or double
 * editor pair for the limits, matching the kind of the inherited initial-value editor. It also
 * builds text editors and alarm objects, then calls SetNotificationChanges to hook every child.
 * Edits pass from a child into ProcessPropertyChanging and ProcessPropertyChanged, which report
 * the grid property by name and, for limits, units and set point, write the value into the tag.
 * Changes the tag raises itself come back through TagProperty_Changing and are copied into the
 * editors. Accept callbacks keep minimum ≤ initial value ≤ maximum, and Dispose undoes every
 * registration before disposing the children.
 */
#define CODE_ANALYSIS
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System;
using System.Globalization;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Editors;
using Editors.PropertyObjects;
using Kernel;
using Kernel.Alarm;
using Kernel.Tag;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using System.Windows.Media;

using ValidatedPropEditInt = Editors.PropertyObjects.ValidatedPropEditInt;
using ValidatedPropEditDouble = Editors.PropertyObjects.ValidatedPropEditDouble;

namespace TagsEditor.PropertyObjects
{
    /// <summary>
    /// Numeric variant of TPropertyTag. m_Tag, m_InitialValue, InitialValue, TagObject,
    /// m_bNotifyPropertyChanges and _disposed come from the base class and are read throughout.
    /// </summary>
    public class TPropertyTagNumeric : TPropertyTag
    {
        /// <summary>
        /// Limit editors are typed object because each holds either a ValidatedPropEditInt or a
        /// ValidatedPropEditDouble, chosen in the constructor from InitialValue's type. They stay
        /// null when InitialValue is neither, so every use tests the runtime type before casting.
        /// </summary>
        private object MaxValueField;
        private object MinValueField;

        /// <summary>
        /// Free-text editors for units and set point. They are created only when the tag is
        /// numeric, hence the null checks in SetNotificationChanges and Dispose.
        /// </summary>
        private PropEdit engUnitsField = null;
        private PropEdit setPointField = null;

        /// <summary>
        /// One object per alarm kind, each built from the numeric tag in the constructor. This
        /// class only relays their change notifications under the matching grid property name.
        /// </summary>
        private TPropertyLimitAlarmLoLo loLoField = null;
        private TPropertyLimitAlarmLo loField = null;
        private TPropertyLimitAlarmHi hiField = null;
        private TPropertyLimitAlarmHiHi hiHiField = null;
        private TPropertyDeviationAlarm deviationField = null;
        private TPropertyFreezeAlarm freezeField = null;
        private TPropertyWatchDogAlarm watchDogField = null;

        /// <summary>
        /// Grid property for the upper limit. The getter returns the editor object itself, not a
        /// number.
        /// </summary>
        [OrderCategory(CategoryIndex.tag)]
        [AttributeCategory("Category_Tag")]
        [OrderAttribute(40)]
        [AttributeDescription("Description_MaxValue")]
        [AttributeDisplayName("DisplayName_MaxValue")]
        [AttributeTooltip("PropertyGrid_Tag_MaxValue")]
        public object MaxValue
        {
            get
            {
                return MaxValueField;
            }
            set
            {
                // Stores the new editor, then copies its number into the tag's MaxValue when it is
                // one of the two validated editor types. Any other object is kept but never
                // written to the tag.
                MaxValueField = value;
                if (value is ValidatedPropEditInt)
                {
                    ((ITagNumeric)m_Tag).MaxValue.Value = ((ValidatedPropEditInt)MaxValueField).Value;
                }
                else
                    if (value is ValidatedPropEditDouble)
                {
                    ((ITagNumeric)m_Tag).MaxValue.Value = ((ValidatedPropEditDouble)MaxValueField).Value;
                }

                // Reported whether or not the tag was written.
                SetChanged("MaxValue");
            }
        }

        /// <summary>
        /// Lower-limit counterpart of MaxValue. OrderAttribute 30 places it before MaxValue at 40.
        /// </summary>
        [OrderCategory(CategoryIndex.tag)]
        [AttributeCategory("Category_Tag")]
        [OrderAttribute(30)]
        [AttributeDescription("Description_MinValue")]
        [AttributeDisplayName("DisplayName_MinValue")]
        [AttributeTooltip("PropertyGrid_Tag_MinValue")]
        public object MinValue
        {
            get
            {
                return MinValueField;
            }
            set
            {
                MinValueField = value;

                if (value is ValidatedPropEditInt)
                {
                    ((ITagNumeric)m_Tag).MinValue.Value = ((ValidatedPropEditInt)MinValueField).Value;
                }
                else if (value is ValidatedPropEditDouble)
                {
                    ((ITagNumeric)m_Tag).MinValue.Value = ((ValidatedPropEditDouble)MinValueField).Value;
                }

                SetChanged("MinValue");
            }
        }

        /// <summary>
        /// Virtual, so a subclass may replace it. The setter reads value.Text, so assigning null
        /// throws before SetChanged is reached.
        /// </summary>
        [OrderCategory(CategoryIndex.tag)]
        [AttributeCategory("Category_Tag")]
        [OrderAttribute(45)]
        [AttributeDescription("TagNumeric_Description_EngUnits")]
        [AttributeDisplayName("TagNumeric_Header_EngUnits")]
        [AttributeTooltip("PropertyGrid_Tag_EngUnits")]
        public virtual PropEdit EngUnits
        {
            get
            {
                return engUnitsField;
            }
            set
            {
                // The tag receives the editor text through ValueString.
                engUnitsField = value;
                ((ITagNumeric)m_Tag).EngUnits.ValueString = engUnitsField.Text;
                SetChanged("EngUnits");
            }
        }

        /// <summary>
        /// Same pattern as EngUnits: keep the editor, write its Text into the tag's SetPoint
        /// through ValueString, then report the change.
        /// </summary>
        [OrderCategory(CategoryIndex.tag)]
        [AttributeCategory("Category_Tag")]
        [OrderAttribute(45)]
        [AttributeDescription("Description_SetPoint")]
        [AttributeDisplayName("DisplayName_SetPoint")]
        [AttributeTooltip("PropertyGrid_Tag_SetPoint")]
        public virtual PropEdit SetPoint
        {
            get
            {
                return setPointField;
            }
            set
            {
                setPointField = value;
                ((ITagNumeric)m_Tag).SetPoint.ValueString = setPointField.Text;
                SetChanged("SetPoint");
            }
        }

        /// <summary>
        /// Hidden from the grid by Browsable(false) but marked expandable. The declared type is the
        /// TPropertyLimitAlarm base, while the field holds the LoLo subclass.
        /// </summary>
        [AttributeCategory("Category_Alarm")]
        [OrderAttribute(90)]
        [AttributeDescription("Description_LoLo")]
        [AttributeDisplayName("DisplayName_LoLo")]
        [OrderCategory(CategoryIndex.alarm)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [ExpandableObject]
        [Browsable(false)]
        [IsChildCategorized(false)]
        public TPropertyLimitAlarm LoLo
        {
            get
            {
                return loLoField;
            }
            // The setter ignores its argument, so the instance built in the constructor is the one
            // that stays hooked to this object's handlers.
            set
            {
            }
        }

        /// <summary>
        /// Same shape as LoLo, ordered at 100 in the alarm category.
        /// </summary>
        [AttributeCategory("Category_Alarm")]
        [OrderAttribute(100)]
        [AttributeDescription("Description_Lo")]
        [AttributeDisplayName("DisplayName_Lo")]
        [OrderCategory(CategoryIndex.alarm)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [ExpandableObject]
        [Browsable(false)]
        [IsChildCategorized(false)]
        public TPropertyLimitAlarm Lo
        {
            get
            {
                return loField;
            }
            set
            {
            }
        }

        /// <summary>
        /// Same shape as LoLo, ordered at 110.
        /// </summary>
        [AttributeCategory("Category_Alarm")]
        [OrderAttribute(110)]
        [AttributeDescription("Description_Hi")]
        [AttributeDisplayName("DisplayName_Hi")]
        [OrderCategory(CategoryIndex.alarm)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [ExpandableObject]
        [Browsable(false)]
        [IsChildCategorized(false)]
        public TPropertyLimitAlarm Hi
        {
            get
            {
                return hiField;
            }
            set
            {
            }
        }

        /// <summary>
        /// Same shape as LoLo, ordered at 120.
        /// </summary>
        [AttributeCategory("Category_Alarm")]
        [OrderAttribute(120)]
        [AttributeDescription("Description_HiHi")]
        [AttributeDisplayName("DisplayName_HiHi")]
        [OrderCategory(CategoryIndex.alarm)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [ExpandableObject]
        [Browsable(false)]
        [IsChildCategorized(false)]
        public TPropertyLimitAlarm HiHi
        {
            get
            {
                return hiHiField;
            }
            set
            {
            }
        }

        /// <summary>
        /// Deviation, Freeze and WatchDog follow the LoLo pattern with their own concrete alarm
        /// types, ordered 130 to 150; their setters also discard the value.
        /// </summary>
        [AttributeCategory("Category_Alarm")]
        [OrderAttribute(130)]
        [AttributeDescription("Description_Deviation")]
        [AttributeDisplayName("DisplayName_Deviation")]
        [OrderCategory(CategoryIndex.alarm)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [ExpandableObject]
        [Browsable(false)]
        [IsChildCategorized(false)]
        public TPropertyDeviationAlarm Deviation
        {
            get
            {
                return deviationField;
            }
            set
            {
            }
        }

        [AttributeCategory("Category_Alarm")]
        [OrderAttribute(140)]
        [AttributeDescription("Description_Freeze")]
        [AttributeDisplayName("DisplayName_Freeze")]
        [OrderCategory(CategoryIndex.alarm)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [ExpandableObject]
        [Browsable(false)]
        [IsChildCategorized(false)]
        public TPropertyFreezeAlarm Freeze
        {
            get
            {
                return freezeField;
            }
            set
            {
            }
        }

        [AttributeCategory("Category_Alarm")]
        [OrderAttribute(150)]
        [AttributeDescription("Description_WatchDog")]
        [AttributeDisplayName("DisplayName_WatchDog")]
        [OrderCategory(CategoryIndex.alarm)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [ExpandableObject]
        [Browsable(false)]
        [IsChildCategorized(false)]
        public TPropertyWatchDogAlarm WatchDog
        {
            get
            {
                return watchDogField;
            }
            set
            {
            }
        }

        /// <summary>
        /// The base constructor runs first and supplies m_Tag and InitialValue. The limit editors
        /// copy that initial-value editor's numeric kind so the accept callbacks can cast all three
        /// editors to one type.
        /// </summary>
        public TPropertyTagNumeric(string sTagName, ITagNumeric tagNumeric, bool IsUDT) : base(sTagName, tagNumeric, IsUDT)
        {
            ITagNumeric numericTag = null;
            // If the tag is not numeric, every child field stays null and execution goes straight
            // to SetNotificationChanges.
            if ((numericTag = m_Tag as ITagNumeric) != null)
            {
                // Criação dos campos do tag
                if (InitialValue is ValidatedPropEditInt)
                {
                    // Int path: both limits are read from ValueReal through Convert.ToInt32. A
                    // minimum equal to int.MinValue or a maximum equal to int.MaxValue is drawn
                    // gray, any other value black; ProcessPropertyChanged repeats this rule after
                    // each edit.
                    MaxValueField = new ValidatedPropEditInt();
                    ((ValidatedPropEditInt)MaxValueField).Name = "MaxValue";
                    MinValueField = new ValidatedPropEditInt();
                    ((ValidatedPropEditInt)MinValueField).Name = "MinValue";
                    ((ValidatedPropEditInt)MinValueField).Value = Convert.ToInt32(numericTag.MinValue.ValueReal);
                    ((ValidatedPropEditInt)MaxValueField).Value = Convert.ToInt32(numericTag.MaxValue.ValueReal);

                    ((ValidatedPropEditInt)MinValueField).Foreground = ((ValidatedPropEditInt)MinValueField).Value == int.MinValue ? Brushes.Gray : Brushes.Black;
                    ((ValidatedPropEditInt)MaxValueField).Foreground = ((ValidatedPropEditInt)MaxValueField).Value == int.MaxValue ? Brushes.Gray : Brushes.Black;
                }
                else
                if (InitialValue is ValidatedPropEditDouble)
                {
                    // Double path: each limit is converted to float before the comparison with
                    // float.MinValue or float.MaxValue. A limit stored at the float extreme
                    // therefore turns gray even though the editor holds a double.
                    MaxValueField = new ValidatedPropEditDouble(true);
                    MinValueField = new ValidatedPropEditDouble(true);
                    ((ValidatedPropEditDouble)MinValueField).Name = "MinValue";
                    ((ValidatedPropEditDouble)MinValueField).Value = new double?((double)numericTag.MinValue.ValueReal);
                    ((ValidatedPropEditDouble)MaxValueField).Name = "MaxValue";
                    ((ValidatedPropEditDouble)MaxValueField).Value = new double?((double)numericTag.MaxValue.ValueReal);

                    ((ValidatedPropEditDouble)MinValueField).Foreground = Convert.ToSingle(((ValidatedPropEditDouble)MinValueField).Value) == float.MinValue ? Brushes.Gray : Brushes.Black;
                    ((ValidatedPropEditDouble)MaxValueField).Foreground = Convert.ToSingle(((ValidatedPropEditDouble)MaxValueField).Value) == float.MaxValue ? Brushes.Gray : Brushes.Black;
                }

                // Each alarm object receives the same numeric tag; the four limit alarms are also
                // told which AlarmFields entry they edit.
                loLoField = new TPropertyLimitAlarmLoLo(numericTag, Kernel.Alarm.AlarmFields.LoLo);
                loField = new TPropertyLimitAlarmLo(numericTag, Kernel.Alarm.AlarmFields.Lo);
                hiField = new TPropertyLimitAlarmHi(numericTag, Kernel.Alarm.AlarmFields.Hi);
                hiHiField = new TPropertyLimitAlarmHiHi(numericTag, Kernel.Alarm.AlarmFields.HiHi);
                deviationField = new TPropertyDeviationAlarm(numericTag);
                freezeField = new TPropertyFreezeAlarm(numericTag);
                watchDogField = new TPropertyWatchDogAlarm(numericTag);

                // ShowAcPopup is turned off and PropertyName set before Text is filled from the
                // tag's current string.
                engUnitsField = new PropEdit();
                engUnitsField.ShowAcPopup = false;
                engUnitsField.PropertyName = "EngUnits";
                engUnitsField.Text = numericTag.EngUnits.ValueString;

                setPointField = new PropEdit();
                setPointField.ShowAcPopup = false;
                setPointField.PropertyName = "SetPoint";
                setPointField.Text = numericTag.SetPoint.ValueString;
            }

            // Must follow field creation, because SetNotificationChanges hooks whatever the fields
            // hold at this moment.
            SetNotificationChanges();
        }

        /// <summary>
        /// Accept callback registered on the int minimum, maximum and initial-value editors; it
        /// identifies the caller by reference. A false return carries a formatted message in
        /// falseValueMessage. Example with min 0, max 100 and initial 50: a new minimum of 60
        /// passes the maximum test but fails against initial 50. A new maximum of 40 fails the same
        /// way. An initial value of 120 fails the range test [0, 100].
        /// </summary>
        private bool OnAcceptValueIntEvent(ValidatedPropEditInt source, int value, ref string falseValueMessage)
        {
            // The minimum may equal, but not exceed, the current maximum or the initial value.
            if (source == MinValueField)
            {
                if (value > ((ValidatedPropEditInt)MaxValueField).Value)
                {
                    falseValueMessage = string.Format(StringTable.Error_MinValueGreaterThanMaxValue, ((ValidatedPropEditInt)MaxValueField).Value);
                    return false;
                }
                else if (value > ((ValidatedPropEditInt)m_InitialValue).Value)
                {
                    falseValueMessage = string.Format(StringTable.Error_MinValueGreaterThanInitialValue, ((ValidatedPropEditInt)m_InitialValue).Value);
                    return false;
                }

                falseValueMessage = null;
                return true;
            }
            else if (source == MaxValueField)
            {
                // The maximum may equal, but not fall below, the current minimum or the initial
                // value.
                if (value < ((ValidatedPropEditInt)MinValueField).Value)
                {
                    falseValueMessage = string.Format(StringTable.Error_MaxValueLessThanMinValue, ((ValidatedPropEditInt)MinValueField).Value);
                    return false;
                }
                else if (value < ((ValidatedPropEditInt)m_InitialValue).Value)
                {
                    falseValueMessage = string.Format(StringTable.Error_MaxValueLessThanInitialValue, ((ValidatedPropEditInt)m_InitialValue).Value);
                    return false;
                }

                falseValueMessage = null;
                return true;
            }

            // Any other source is treated as the initial-value editor, the third editor this
            // callback is registered on. Both bounds are inclusive.
            if (value < ((ValidatedPropEditInt)MinValueField).Value || value > ((ValidatedPropEditInt)MaxValueField).Value)
            {
                falseValueMessage = string.Format(StringTable.Error_InitialValueOutOfRange, ((ValidatedPropEditInt)MinValueField).Value, ((ValidatedPropEditInt)MaxValueField).Value);
                return false;
            }

            falseValueMessage = null;
            return true;
        }

        /// <summary>
        /// Applies the same rules as OnAcceptValueIntEvent to the double editors, with one extra
        /// step first.
        /// </summary>
        private bool OnAcceptValueDoubleEvent(ValidatedPropEditDouble source, double? value, ref string falseValueMessage)
        {
            // An empty (null) entry is rejected before any comparison, so value.Value below never
            // throws.
            if (!value.HasValue)
            {
                falseValueMessage = string.Format(StringTable.DoubleValidationRules_InvalidDouble, 1);
                return false;
            }

            if (source == MinValueField)
            {
                // The other editors' Values are nullable doubles. With C#'s lifted comparison, a
                // null maximum or initial value makes these tests false, and the new minimum
                // passes.
                if (value.Value > ((ValidatedPropEditDouble)MaxValueField).Value)
                {
                    falseValueMessage = string.Format(StringTable.Error_MinValueGreaterThanMaxValue, ((ValidatedPropEditDouble)MaxValueField).Value);
                    return false;
                }
                else if (value.Value > ((ValidatedPropEditDouble)m_InitialValue).Value)
                {
                    falseValueMessage = string.Format(StringTable.Error_MinValueGreaterThanInitialValue, ((ValidatedPropEditDouble)m_InitialValue).Value);
                    return false;
                }

                falseValueMessage = null;
                return true;
            }
            else if (source == MaxValueField)
            {
                if (value.Value < ((ValidatedPropEditDouble)MinValueField).Value)
                {
                    falseValueMessage = string.Format(StringTable.Error_MaxValueLessThanMinValue, ((ValidatedPropEditDouble)MinValueField).Value);
                    return false;
                }
                else if (value.Value < ((ValidatedPropEditDouble)m_InitialValue).Value)
                {
                    falseValueMessage = string.Format(StringTable.Error_MaxValueLessThanInitialValue, ((ValidatedPropEditDouble)m_InitialValue).Value);
                    return false;
                }

                falseValueMessage = null;
                return true;
            }

            // Initial-value check, inclusive at both ends; the message shows both current limits.
            if (value.Value < ((ValidatedPropEditDouble)MinValueField).Value || value.Value > ((ValidatedPropEditDouble)MaxValueField).Value)
            {
                falseValueMessage = string.Format(StringTable.Error_InitialValueOutOfRange, ((ValidatedPropEditDouble)MinValueField).Value, ((ValidatedPropEditDouble)MaxValueField).Value);
                return false;
            }

            falseValueMessage = null;
            return true;
        }

        /// <summary>
        /// Shared PropertyChanged handler for every child editor and alarm object. It finds the
        /// sender by reference and reports the change under the grid property's name. For the
        /// limit, unit and set-point editors it also writes the new value into the tag.
        /// Unrecognised senders go to the base handler.
        /// </summary>
        public override void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This notification name is dropped before anything else, even for unrecognised
            // senders.
            if (e.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }

            // copiaDados clears this flag while it copies, so copied values are neither reported
            // as changes nor written back to the tag from here.
            if (!m_bNotifyPropertyChanges)
            {
                return;
            }

            if (sender == MinValueField)
            {
                // Only a change of Value counts. Any other property name from a limit editor ends
                // at the return below and never reaches the base handler.
                if (e.PropertyName == "Value")
                {
                    // Reported before the tag is written; the Foreground rule then matches the one
                    // in the constructor.
                    base.SetChanged("MinValue");

                    if (sender is ValidatedPropEditInt)
                    {
                        ((ITagNumeric)m_Tag).MinValue.Value = ((ValidatedPropEditInt)MinValueField).Value;
                        ((ValidatedPropEditInt)MinValueField).Foreground = ((ValidatedPropEditInt)MinValueField).Value == int.MinValue ? Brushes.Gray : Brushes.Black;
                    }
                    else if (sender is ValidatedPropEditDouble)
                    {
                        ((ITagNumeric)m_Tag).MinValue.Value = ((ValidatedPropEditDouble)MinValueField).Value;
                        ((ValidatedPropEditDouble)MinValueField).Foreground = Convert.ToSingle(((ValidatedPropEditDouble)MinValueField).Value) == float.MinValue ? Brushes.Gray : Brushes.Black;
                    }
                }
                return;
            }

            if (sender == MaxValueField)
            {
                if (e.PropertyName == "Value")
                {
                    base.SetChanged("MaxValue");

                    if (sender is ValidatedPropEditInt)
                    {
                        ((ITagNumeric)m_Tag).MaxValue.Value = ((ValidatedPropEditInt)MaxValueField).Value;
                        ((ValidatedPropEditInt)MaxValueField).Foreground = ((ValidatedPropEditInt)MaxValueField).Value == int.MaxValue ? Brushes.Gray : Brushes.Black;
                    }
                    else if (sender is ValidatedPropEditDouble)
                    {
                        ((ITagNumeric)m_Tag).MaxValue.Value = ((ValidatedPropEditDouble)MaxValueField).Value;
                        ((ValidatedPropEditDouble)MaxValueField).Foreground = Convert.ToSingle(((ValidatedPropEditDouble)MaxValueField).Value) == float.MaxValue ? Brushes.Gray : Brushes.Black;
                    }
                }
                return;
            }

            // The tag's EngUnits is written through Value here, while the EngUnits setter uses
            // ValueString.
            if (sender == engUnitsField)
            {
                SetChanged("EngUnits");
                ((ITagNumeric)m_Tag).EngUnits.Value = engUnitsField.Text;
                return;
            }

            if (sender == setPointField)
            {
                base.SetChanged("SetPoint");
                ((ITagNumeric)m_Tag).SetPoint.Value = setPointField.Text;
                return;
            }

            // For alarm objects only the grid property is marked changed; no tag value is written
            // in this method.
            if (sender == loField)
            {
                base.SetChanged("Lo");
                return;
            }

            if (sender == loLoField)
            {
                base.SetChanged("LoLo");
                return;
            }

            if (sender == hiField)
            {
                base.SetChanged("Hi");
                return;
            }

            if (sender == hiHiField)
            {
                base.SetChanged("HiHi");
                return;
            }

            if (sender == deviationField)
            {
                base.SetChanged("Deviation");
                return;
            }

            if (sender == freezeField)
            {
                base.SetChanged("Freeze");
                return;
            }

            if (sender == watchDogField)
            {
                base.SetChanged("WatchDog");
                return;
            }

            // Anything not matched above falls through to the base handler.
            base.ProcessPropertyChanged(sender, e);
        }

        /// <summary>
        /// Counterpart raised before a child changes; it reports the changing grid property by
        /// name. It does not check m_bNotifyPropertyChanges, so changing notices still go out while
        /// copiaDados runs.
        /// </summary>
        public override void ProcessPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // For the limit editors only Value is mapped. Unlike ProcessPropertyChanged, other
            // names from them fall through to the base handler.
            if (sender == MinValueField && e.PropertyName == "Value")
            {
                base.SetChanging("MinValue");
                return;
            }

            if (sender == MaxValueField && e.PropertyName == "Value")
            {
                base.SetChanging("MaxValue");
                return;
            }

            if (sender == engUnitsField)
            {
                SetChanging("EngUnits");
                return;
            }

            if (sender == setPointField)
            {
                base.SetChanging("SetPoint");
                return;
            }

            if (sender == loField)
            {
                base.SetChanging("Lo");
                return;
            }

            if (sender == loLoField)
            {
                base.SetChanging("LoLo");
                return;
            }

            if (sender == hiField)
            {
                base.SetChanging("Hi");
                return;
            }

            if (sender == hiHiField)
            {
                base.SetChanging("HiHi");
                return;
            }

            if (sender == deviationField)
            {
                base.SetChanging("Deviation");
                return;
            }

            if (sender == freezeField)
            {
                base.SetChanging("Freeze");
                return;
            }

            if (sender == watchDogField)
            {
                base.SetChanging("WatchDog");
                return;
            }

            base.ProcessPropertyChanging(sender, e);
        }

        /// <summary>
        /// Hooks this object onto every child after the base class has done its own registration.
        /// The constructor calls it once the fields exist, and Dispose removes each registration
        /// made here.
        /// </summary>
        public override void SetNotificationChanges()
        {
            base.SetNotificationChanges();

            // Each limit editor gets changed, changing and accept callbacks; the accept callback
            // matches the editor's numeric kind.
            if (MinValueField is ValidatedPropEditInt)
            {
                ((ValidatedPropEditInt)MinValueField).RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                ((ValidatedPropEditInt)MinValueField).RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                ((ValidatedPropEditInt)MinValueField).RegisteAcceptValueIntEvent(OnAcceptValueIntEvent);
            }
            else
            if (MinValueField is ValidatedPropEditDouble)
            {
                ((ValidatedPropEditDouble)MinValueField).RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                ((ValidatedPropEditDouble)MinValueField).RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                ((ValidatedPropEditDouble)MinValueField).RegisteAcceptValueDoubleEvent(OnAcceptValueDoubleEvent);
            }

            if (MaxValueField is ValidatedPropEditInt)
            {
                ((ValidatedPropEditInt)MaxValueField).RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                ((ValidatedPropEditInt)MaxValueField).RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                ((ValidatedPropEditInt)MaxValueField).RegisteAcceptValueIntEvent(OnAcceptValueIntEvent);
            }
            else if (MaxValueField is ValidatedPropEditDouble)
            {
                ((ValidatedPropEditDouble)MaxValueField).RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                ((ValidatedPropEditDouble)MaxValueField).RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                ((ValidatedPropEditDouble)MaxValueField).RegisteAcceptValueDoubleEvent(OnAcceptValueDoubleEvent);
            }

            // The inherited initial-value editor gets only the accept callback, so its edits are
            // checked against the limits by the same method.
            if (m_InitialValue is ValidatedPropEditInt)
            {
                ((ValidatedPropEditInt)m_InitialValue).RegisteAcceptValueIntEvent(OnAcceptValueIntEvent);
            }
            else if (m_InitialValue is ValidatedPropEditDouble)
            {
                ((ValidatedPropEditDouble)m_InitialValue).RegisteAcceptValueDoubleEvent(OnAcceptValueDoubleEvent);
            }

            // Antes de alterar engUnits, MaxValue e MinValue é necessário notificar ITagNumeric
            ((ITagNumeric)TagObject).MaxValue.RegisterOnChanging(TagProperty_Changing);
            ((ITagNumeric)TagObject).MinValue.RegisterOnChanging(TagProperty_Changing);

            // Hooks both directions: editor events reach this object, and changes to the tag's own
            // EngUnits reach TagProperty_Changing.
            if (engUnitsField != null)
            {
                engUnitsField.RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                engUnitsField.RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                ((ITagNumeric)TagObject).EngUnits.RegisterOnChanging(TagProperty_Changing);
            }

            if (setPointField != null)
            {
                setPointField.RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                setPointField.RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                // Among the text editors, only the set point gets an accept check,
                // OnAcceptValueEvent, which requires a parseable number.
                setPointField.RegisteAcceptValueEvent(OnAcceptValueEvent);
                ((ITagNumeric)TagObject).SetPoint.RegisterOnChanging(TagProperty_Changing);
            }

            // Alarm objects get changed and changing handlers only.
            if (loLoField != null)
            {
                loLoField.RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                loLoField.RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            }

            if (loField != null)
            {
                loField.RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                loField.RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            }

            if (hiField != null)
            {
                hiField.RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                hiField.RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            }

            if (hiHiField != null)
            {
                hiHiField.RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                hiHiField.RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            }

            if (deviationField != null)
            {
                deviationField.RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                deviationField.RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            }

            if (freezeField != null)
            {
                freezeField.RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                freezeField.RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            }

            if (watchDogField != null)
            {
                watchDogField.RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
                watchDogField.RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
            }
        }

        /// <summary>
        /// Somente quando se inserem caracteres numericos
        /// </summary>
        private bool OnAcceptValueEvent(PropEdit source, string value, ref string falseValueMessage)
        {
            // Without a tag nothing is accepted. For an Integer tag the text must parse with
            // int.TryParse. For any other type, '.' or ',' is rewritten to the current culture's
            // decimal separator before double.TryParse, so "3.5" and "3,5" are both accepted under
            // either culture. The parsed number is discarded; only success matters.
            if (m_Tag == null)
                return false;

            if (m_Tag.Type == Kernel.Tag.EnumTagType.Integer)
            {
                int @int;
                return int.TryParse(value, out @int);
            }

            // When the culture's separator is neither "." nor ",", the text is parsed unchanged.
            if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
            {
                if (value.Contains(",") == true)
                    value = value.Replace(",", ".");
            }
            else
            if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
            {
                if (value.Contains(".") == true)
                    value = value.Replace(".", ",");
            }

            double @double;
            return double.TryParse(value, out @double);
        }

        /// <summary>
        /// Callback the tag's properties invoke before they change. It maps the property id to a
        /// name through the tag and copies the incoming value into the matching editor so the grid
        /// shows it. Names other than these four are ignored, and it returns true in every case.
        /// </summary>
        private bool TagProperty_Changing(ITagProperty tagProperty, Int32 propertyId, object value)
        {
            string sPropertyName = m_Tag.GetPropertyName(propertyId);
            switch (sPropertyName)
            {
                case "ENGUNITS":
                    // value is compared with the editor object by reference; the editor then takes
                    // value.ToString() as its text.
                    if (engUnitsField != value)
                        engUnitsField.Text = value.ToString();
                    break;
                case "MAXVALUE":
                    if ((MaxValueField is ValidatedPropEditDouble) &&
                       (MaxValueField != value))
                        ((ValidatedPropEditDouble)MaxValueField).Value = Convert.ToDouble(value);
                    else if ((MaxValueField is ValidatedPropEditInt) &&
                       (MaxValueField != value))
                        ((ValidatedPropEditInt)MaxValueField).Value = Convert.ToInt32(value);

                break;
                // The int test is a separate if rather than else-if. The two type tests exclude
                // each other, so at most one branch runs.
                case "MINVALUE":
                    if ((MinValueField is ValidatedPropEditDouble) &&
                       (MinValueField != value))
                        ((ValidatedPropEditDouble)MinValueField).Value = Convert.ToDouble(value);
                    if ((MinValueField is ValidatedPropEditInt) &&
                       (MinValueField != value))
                        ((ValidatedPropEditInt)MinValueField).Value = Convert.ToInt32(value);
                    break;
                // Same as ENGUNITS, for the set-point editor.
                case "SETPOINT":
                    if (setPointField != value)
                        setPointField.Text = value.ToString();
                    break;
            }

            return true;
        }


        /// <summary>
        /// After the base class copies its part, copies limits, units and set point from another
        /// TPropertyTagNumeric; any other TProperty stops after the base copy. Limits are copied
        /// only when both objects use the same numeric kind, judged from their minimum editors.
        /// </summary>
        public override void copiaDados(TProperty tProp)
        {
            base.copiaDados(tProp);

            if (!(tProp is TPropertyTagNumeric))
                return;

            // Suppresses ProcessPropertyChanged while values are assigned, so the copies are
            // neither written into this tag nor reported; the flag is restored at the end.
            this.m_bNotifyPropertyChanges = false;

            TPropertyTagNumeric tpt = (TPropertyTagNumeric)tProp;

            if ((MinValueField is ValidatedPropEditDouble) && (tpt.MinValue is ValidatedPropEditDouble))
            {
                ((ValidatedPropEditDouble)MinValue).Value = ((ValidatedPropEditDouble)tpt.MinValueField).Value;
                ((ValidatedPropEditDouble)MaxValue).Value = ((ValidatedPropEditDouble)tpt.MaxValueField).Value;
            }
            else if ((MinValueField is ValidatedPropEditInt) && (tpt.MinValue is ValidatedPropEditInt))
            {
                ((ValidatedPropEditInt)MinValue).Value = ((ValidatedPropEditInt)tpt.MinValueField).Value;
                ((ValidatedPropEditInt)MaxValue).Value = ((ValidatedPropEditInt)tpt.MaxValueField).Value;
            }

            // The text editors are copied unconditionally, so both objects must have them.
            engUnitsField.Text = tpt.engUnitsField.Text;

            setPointField.Text = tpt.setPointField.Text;

            this.m_bNotifyPropertyChanges = true;
        }

        /// <summary>
        /// Hidden from the grid; it reads as null and discards writes.
        /// </summary>
        [Browsable(false)]
        public string LayoutValue
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Returns "integer" only when InitialValue is a PropEditInt; every other case, including
        /// null, yields "float".
        /// </summary>
        public override string getIndex()
        {
            if (InitialValue is PropEditInt)
                return "integer";
            return "float";
        }

        /// <summary>
        /// Dispose pattern guarded by _disposed. With disposing true, it undoes each registration
        /// from SetNotificationChanges, disposes each child and nulls its field. base.Dispose runs
        /// whenever _disposed is false, whatever disposing is.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Handlers are removed before Dispose so the editor no longer calls back into
                    // this object; the field is then cleared.
                    if (MinValueField is ValidatedPropEditInt)
                    {
                        ((ValidatedPropEditInt)MinValueField).UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        ((ValidatedPropEditInt)MinValueField).UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        ((ValidatedPropEditInt)MinValueField).UnregisterAcceptValueIntEvent(OnAcceptValueIntEvent);
                        ((ValidatedPropEditInt)MinValueField).Dispose();
                        MinValueField = null;
                    }
                    else if (MinValueField is ValidatedPropEditDouble)
                    {
                        ((ValidatedPropEditDouble)MinValueField).UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        ((ValidatedPropEditDouble)MinValueField).UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        ((ValidatedPropEditDouble)MinValueField).UnregisterAcceptValueDoubleEvent(OnAcceptValueDoubleEvent);
                        ((ValidatedPropEditDouble)MinValueField).Dispose();
                        MinValueField = null;
                    }

                    if (MaxValueField is ValidatedPropEditInt)
                    {
                        ((ValidatedPropEditInt)MaxValueField).UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        ((ValidatedPropEditInt)MaxValueField).UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        ((ValidatedPropEditInt)MaxValueField).UnregisterAcceptValueIntEvent(OnAcceptValueIntEvent);
                        ((ValidatedPropEditInt)MaxValueField).Dispose();
                        MaxValueField = null;
                    }
                    else if (MaxValueField is ValidatedPropEditDouble)
                    {
                        ((ValidatedPropEditDouble)MaxValueField).UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        ((ValidatedPropEditDouble)MaxValueField).UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        ((ValidatedPropEditDouble)MaxValueField).UnregisterAcceptValueDoubleEvent(OnAcceptValueDoubleEvent);
                        ((ValidatedPropEditDouble)MaxValueField).Dispose();
                        MaxValueField = null;
                    }

                    // The initial-value editor is only unhooked here, not disposed.
                    if (m_InitialValue is ValidatedPropEditInt)
                    {
                        ((ValidatedPropEditInt)m_InitialValue).UnregisterAcceptValueIntEvent(OnAcceptValueIntEvent);
                    }
                    else if (m_InitialValue is ValidatedPropEditDouble)
                    {
                        ((ValidatedPropEditDouble)m_InitialValue).UnregisterAcceptValueDoubleEvent(OnAcceptValueDoubleEvent);
                    }

                    // Both limit tag properties are unhooked only when the tag is numeric and its
                    // MaxValue exists.
                    if (TagObject is ITagNumeric)
                    {
                        if (((ITagNumeric)TagObject).MaxValue != null)
                        {
                            ((ITagNumeric)TagObject).MaxValue.UnregisterOnChanging(TagProperty_Changing);
                            ((ITagNumeric)TagObject).MinValue.UnregisterOnChanging(TagProperty_Changing);
                        }
                    }

                    // Unhook, dispose and clear, as for the limit editors; the set point also
                    // drops its accept callback.
                    if (engUnitsField != null)
                    {
                        engUnitsField.UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        engUnitsField.UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        engUnitsField.Dispose();
                        engUnitsField = null;
                    }

                    if (setPointField != null)
                    {
                        setPointField.UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        setPointField.UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        setPointField.UnregisterAcceptValueEvent(OnAcceptValueEvent);
                        setPointField.Dispose();
                        setPointField = null;
                    }

                    // The tag's EngUnits and SetPoint are unhooked separately, each behind its own
                    // null check.
                    if (((ITagNumeric)TagObject) != null)
                    {
                        if (((ITagNumeric)TagObject).EngUnits != null)
                        {
                            ((ITagNumeric)TagObject).EngUnits.UnregisterOnChanging(TagProperty_Changing);
                        }

                        if (((ITagNumeric)TagObject).SetPoint != null)
                        {
                            ((ITagNumeric)TagObject).SetPoint.UnregisterOnChanging(TagProperty_Changing);
                        }
                    }

                    // Alarm objects are unhooked, disposed and cleared in the same order they were
                    // hooked.
                    if (loLoField != null)
                    {
                        loLoField.UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        loLoField.UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        loLoField.Dispose();
                        loLoField = null;
                    }

                    if (loField != null)
                    {
                        loField.UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        loField.UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        loField.Dispose();
                        loField = null;
                    }

                    if (hiField != null)
                    {
                        hiField.UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        hiField.UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        hiField.Dispose();
                        hiField = null;
                    }

                    if (hiHiField != null)
                    {
                        hiHiField.UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        hiHiField.UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        hiHiField.Dispose();
                        hiHiField = null;
                    }

                    if (deviationField != null)
                    {
                        deviationField.UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        deviationField.UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        deviationField.Dispose();
                        deviationField = null;
                    }

                    if (freezeField != null)
                    {
                        freezeField.UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        freezeField.UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        freezeField.Dispose();
                        freezeField = null;
                    }

                    if (watchDogField != null)
                    {
                        watchDogField.UnregisterOnPropertyChanged(this.ProcessPropertyChanged);
                        watchDogField.UnregisterOnPropertyChanging(this.ProcessPropertyChanging);
                        watchDogField.Dispose();
                        watchDogField = null;
                    }
                }

                // Reached for both values of disposing, letting the base class release its own
                // resources.
                base.Dispose(disposing);
            }
        }
    }
}
