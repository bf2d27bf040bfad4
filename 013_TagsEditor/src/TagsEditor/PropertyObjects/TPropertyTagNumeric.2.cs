/*
 * Wraps a numeric tag so a property grid can edit its minimum, maximum, engineering unit, set
 * point and a group of alarm sub-objects, keeping the editors and the tag in step in both
 * directions. The constructor picks int or double editors to match the editor the base class built
 * for InitialValue and loads them from the tag. When a tag is present, SetNotificationChanges
 * hooks editor events, range validators and the tag's changing callbacks. Edits reach the tag
 * through ProcessPropertyChanging and ProcessPropertyChanged, tag-side changes come back through
 * OnTagPropertyChanging, and Dispose removes those same hooks.
 */
using System;
using System.Linq;

using ConfigSuite.Internationalization;
using ConfigSuite.AttributeHelper;
using Editors.PropertyObjects;
using Kernel.Tag;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;

namespace TagsEditor.PropertyObjects
{
    /// <summary>
    /// TPropertyTag que engloba propriedades de TagInt e TagDouble.
    /// </summary>
    public class TPropertyTagNumeric : TPropertyTag
    {
        /// <summary>
        /// Holds a ValidatedPropEditInt or a ValidatedPropEditDouble, chosen in the constructor
        /// from the runtime type of InitialValue; it stays null if InitialValue is neither. Most
        /// users test the type with is before casting, so the int and double paths never mix.
        /// </summary>
        private object m_MaxValue;
        /// <summary>
        /// Gets or sets o valor máximo da tag.
        /// </summary>
        [AttributeDisplayName("DisplayName_MaxValue")]
        [AttributeDescription("Description_MaxValue")]
        [AttributeCategory("Category_Tag")]
        [AttributeTooltip("PropertyGrid_Tag_MaxValue")]
        [OrderAttribute(40)]
        [OrderCategory(CategoryIndex.DISPLAY_GUID)]
        public object MaxValue
        {
            get
            {
                return m_MaxValue;
            }
            // Stores the new editor, writes its numeric value into the tag's MaxValue according to
            // the editor type, then raises the change notification. A value of any other type is
            // kept in the field but not written to the tag, and SetChanged still fires.
            set
            {
                m_MaxValue = value;

                // The int editor's Value is cast to int before it is stored in the tag; the double
                // path stores the editor's value unchanged.
                if (value is ValidatedPropEditInt)
                    ((ITagNumeric)m_Tag).MaxValue.Value = (int)((PropEditInt)(ValidatedPropEditInt)m_MaxValue).Value;
                else if (value is ValidatedPropEditDouble)
                    ((ITagNumeric)m_Tag).MaxValue.Value = ((PropEditDouble)(ValidatedPropEditDouble)m_MaxValue).Value;

                SetChanged("MaxValue");
            }
        }
        /// <summary>
        /// Lower-bound counterpart of m_MaxValue, with the same type choice, coloring and
        /// validation rules.
        /// </summary>
        private object m_MinValue;
        /// <summary>
        /// Gets or sets o valor mínimo da tag.
        /// </summary>
        [AttributeDisplayName("DisplayName_MinValue")]
        [AttributeDescription("Description_MinValue")]
        [AttributeCategory("Category_Tag")]
        [AttributeTooltip("PropertyGrid_Tag_MinValue")]
        [OrderAttribute(30)]
        [OrderCategory(CategoryIndex.DISPLAY_GUID)]
        public object MinValue
        {
            get
            {
                return m_MinValue;
            }
            // Mirrors the MaxValue setter: store the editor, write its value into the tag's
            // MinValue by editor type, then raise the MinValue change.
            set
            {                
                m_MinValue = value;

                if (value is ValidatedPropEditInt)
                    ((ITagNumeric)m_Tag).MinValue.Value = (int)((PropEditInt)(ValidatedPropEditInt)m_MinValue).Value;
                else if (value is ValidatedPropEditDouble)
                    ((ITagNumeric)m_Tag).MinValue.Value = ((PropEditDouble)(ValidatedPropEditDouble)m_MinValue).Value;
                
                SetChanged("MinValue");
            }
        }
        /// <summary>
        /// Text editor for the engineering unit. Its Text reaches the tag through the EngUnits
        /// setter (as ValueString) and through ProcessPropertyChanged (as Value).
        /// </summary>
        private PropEdit oPropertyEngUnit;
        /// <summary>
        /// Gets or sets a propriedade Engineering Unit da tag.
        /// </summary>
        [AttributeDisplayName("TagNumeric_Header_EngUnits")]
        [AttributeDescription("TagNumeric_Description_EngUnits")]
        [AttributeCategory("Category_Tag")]
        [AttributeTooltip("PropertyGrid_Tag_EngUnits")]
        [OrderAttribute(45)]
        [OrderCategory(CategoryIndex.DISPLAY_GUID)]
        public virtual PropEdit EngUnits
        {
            get { return oPropertyEngUnit; }
            // Both the new editor and m_Tag are dereferenced before SetChanged, so this needs a
            // non-null editor and a tag that implements ITagNumeric.
            set
            {
                oPropertyEngUnit = value;

                ((ITagNumeric)m_Tag).EngUnits.ValueString = oPropertyEngUnit.Text;

                SetChanged("EngUnits");
            }
        }
        /// <summary>
        /// Text editor for the set point. Input typed into it is filtered by AcceptSetPointValue
        /// once SetNotificationChanges has registered that validator.
        /// </summary>
        private PropEdit m_SetPoint;
        [AttributeDisplayName("DisplayName_SetPoint")]
        [AttributeDescription("Description_SetPoint")]
        [AttributeCategory("Category_Tag")]
        [AttributeTooltip("PropertyGrid_Tag_SetPoint")]
        [OrderAttribute(45)]
        [OrderCategory(CategoryIndex.DISPLAY_GUID)]
        public virtual PropEdit SetPoint
        {
            get
            {
                return m_SetPoint;
            }
            // Copies the editor's text into the tag's SetPoint as a string without calling
            // AcceptSetPointValue, so text assigned here is not checked for being numeric.
            set
            {
                m_SetPoint = value;
                
                ((ITagNumeric)m_Tag).SetPoint.ValueString = m_SetPoint.Text;

                SetChanged("SetPoint");
            }
        }

        /// <summary>
        /// Alarm sub-objects are created once in the constructor. The public properties expose them
        /// through the base alarm type and ignore assignments, so outside code cannot replace the
        /// instance.
        /// </summary>
        private TPropertyLimitAlarmLoLo m_LoLo;
        /// <summary>
        /// Browsable(false), ExpandableObject and an ExpandableObjectConverter on every alarm
        /// entry. OrderAttribute 90 puts LoLo first, followed by Lo 100, Hi 110, HiHi 120,
        /// Deviation 130, Freeze 140 and WatchDog 150.
        /// </summary>
        [ExpandableObject]
        [AttributeCategory("Category_Alarm")]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        [AttributeDisplayName("DisplayName_LoLo")]
        [OrderAttribute(90)]
        [IsChildCategorized(false)]
        [OrderCategory(CategoryIndex.INSTRUMENTATION_GUID)]
        [AttributeDescription("Description_LoLo")]
        public TPropertyLimitAlarm LoLo
        {
            get { return m_LoLo; }
            // The empty setter discards assigned values. Changes made inside the alarm object
            // reach this class through ProcessPropertyChanged instead.
            set { }
        }

        /// <summary>
        /// Lower limit alarm, built with AlarmFields.LoLimit.
        /// </summary>
        private TPropertyLimitAlarmLo m_Lo;
        [OrderAttribute(100)]
        [System.ComponentModel.Browsable(false)]
        [ExpandableObject]
        [AttributeCategory("Category_Alarm")]
        [OrderCategory(CategoryIndex.INSTRUMENTATION_GUID)]
        [AttributeDisplayName("DisplayName_Lo")]
        [AttributeDescription("Description_Lo")]
        [IsChildCategorized(false)]
        [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        public TPropertyLimitAlarm Lo
        {
            get { return m_Lo; }
            set { }
        }

        /// <summary>
        /// Upper limit alarm, built with AlarmFields.HiLimit.
        /// </summary>
        private TPropertyLimitAlarmHi m_Hi;
        [IsChildCategorized(false)]
        [ExpandableObject]
        [AttributeCategory("Category_Alarm")]
        [OrderCategory(CategoryIndex.INSTRUMENTATION_GUID)]
        [AttributeDisplayName("DisplayName_Hi")]
        [AttributeDescription("Description_Hi")]
        [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        [OrderAttribute(110)]
        [System.ComponentModel.Browsable(false)]
        public TPropertyLimitAlarm Hi
        {
            get { return m_Hi; }
            set { }
        }        

        /// <summary>
        /// Upper-upper limit alarm, built with AlarmFields.HiHiLimit.
        /// </summary>
        private TPropertyLimitAlarmHiHi m_HiHi;
        [System.ComponentModel.Browsable(false)]
        [AttributeDisplayName("DisplayName_HiHi")]
        [ExpandableObject]
        [AttributeDescription("Description_HiHi")]
        [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        [OrderAttribute(120)]
        [IsChildCategorized(false)]
        [OrderCategory(CategoryIndex.INSTRUMENTATION_GUID)]
        [AttributeCategory("Category_Alarm")]
        public TPropertyLimitAlarm HiHi
        {
            get { return m_HiHi; }
            set { }
        }

        /// <summary>
        /// Deviation alarm object; it receives the tag only and no alarm field.
        /// </summary>
        private TPropertyDeviationAlarm m_Deviation;
        [AttributeCategory("Category_Alarm")]
        [System.ComponentModel.Browsable(false)]
        [ExpandableObject]
        [OrderCategory(CategoryIndex.INSTRUMENTATION_GUID)]
        [AttributeDisplayName("DisplayName_Deviation")]
        [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        [OrderAttribute(130)]
        [IsChildCategorized(false)]
        [AttributeDescription("Description_Deviation")]
        public TPropertyDeviationAlarm Deviation
        {
            get { return m_Deviation; }
            set { }
        }

        /// <summary>
        /// Freeze alarm object, built like the deviation alarm from the tag alone.
        /// </summary>
        private TPropertyFreezeAlarm m_Freeze;
        [OrderCategory(CategoryIndex.INSTRUMENTATION_GUID)]
        [AttributeCategory("Category_Alarm")]
        [System.ComponentModel.Browsable(false)]
        [AttributeDisplayName("DisplayName_Freeze")]
        [AttributeDescription("Description_Freeze")]
        [OrderAttribute(140)]
        [IsChildCategorized(false)]
        [ExpandableObject]
        [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        public TPropertyFreezeAlarm Freeze
        {
            get { return m_Freeze; }
            set { }
        }

        /// <summary>
        /// Watchdog alarm object, the last entry in the alarm ordering.
        /// </summary>
        private TPropertyWatchDogAlarm m_WatchDog;
        [IsChildCategorized(false)]
        [OrderAttribute(150)]
        [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        [AttributeDescription("Description_WatchDog")]
        [AttributeDisplayName("DisplayName_WatchDog")]
        [OrderCategory(CategoryIndex.INSTRUMENTATION_GUID)]
        [AttributeCategory("Category_Alarm")]
        [ExpandableObject]
        [System.ComponentModel.Browsable(false)]
        public TPropertyWatchDogAlarm WatchDog
        {
            get { return m_WatchDog; }
            set { }
        }

        /// <summary>
        /// Builds every editor from the tag's current values. When the base holds no ITagNumeric,
        /// theTag is null: the editors keep their defaults and no notifications are hooked.
        /// </summary>
        public TPropertyTagNumeric(string sTagName, ITagNumeric tagNumeric, bool IsUDT) : base(sTagName, tagNumeric, IsUDT)
        {
            // Uses as rather than a cast, so a null or non-numeric m_Tag yields null and the
            // guarded loads below are skipped instead of throwing.
            ITagNumeric theTag = m_Tag as ITagNumeric;
                                    
            // The base class has already built InitialValue. Its editor type decides whether the
            // bounds become int or double editors, so min, max and initial value share one numeric
            // kind.
            if (InitialValue is ValidatedPropEditInt)
            {                
                // Each bound editor is named after its property, loaded from the tag, then
                // colored: gray when it holds the extreme of its type (int.MaxValue for max,
                // int.MinValue for min), black otherwise. ProcessPropertyChanged repeats this
                // coloring after each edit.
                m_MaxValue = new ValidatedPropEditInt();
                ((ValidatedPropEditInt)m_MaxValue).Name = "MaxValue";
                // When ValueReal holds a double, Convert.ToInt32 rounds to nearest with ties to
                // even, so 7.6 gives 8 and 2.5 gives 2. It throws OverflowException outside the
                // int range.
                if (theTag != null) ((PropEditInt)(ValidatedPropEditInt)m_MaxValue).Value = Convert.ToInt32(theTag.MaxValue.ValueReal);
                ((ValidatedPropEditInt)m_MaxValue).Foreground = (((PropEditInt)(ValidatedPropEditInt)m_MaxValue).Value == int.MaxValue ? System.Windows.Media.Brushes.Gray : System.Windows.Media.Brushes.Black);
                m_MinValue = new ValidatedPropEditInt();
                ((ValidatedPropEditInt)m_MinValue).Name = "MinValue";
                if (theTag != null) ((PropEditInt)(ValidatedPropEditInt)m_MinValue).Value = Convert.ToInt32(theTag.MinValue.ValueReal);
                ((ValidatedPropEditInt)m_MinValue).Foreground = (((PropEditInt)(ValidatedPropEditInt)m_MinValue).Value == int.MinValue ? System.Windows.Media.Brushes.Gray : System.Windows.Media.Brushes.Black);
            }
            else if (InitialValue is ValidatedPropEditDouble)
            {
                // The double editors are grayed by comparing with float.MaxValue and
                // float.MinValue, not the double limits. A double max of 3.4028234663852886E+38
                // therefore shows gray, while double.MaxValue shows black.
                m_MaxValue = new ValidatedPropEditDouble(true);
                ((ValidatedPropEditDouble)m_MaxValue).Name = "MaxValue";
                if (theTag != null) ((PropEditDouble)(ValidatedPropEditDouble)m_MaxValue).Value = (double)theTag.MaxValue.ValueReal;
                ((ValidatedPropEditDouble)m_MaxValue).Foreground = (((PropEditDouble)(ValidatedPropEditDouble)m_MaxValue).Value == float.MaxValue ? System.Windows.Media.Brushes.Gray : System.Windows.Media.Brushes.Black);
                m_MinValue = new ValidatedPropEditDouble(true);
                ((ValidatedPropEditDouble)m_MinValue).Name = "MinValue";
                if (theTag != null) ((PropEditDouble)(ValidatedPropEditDouble)m_MinValue).Value = (double)theTag.MinValue.ValueReal;
                ((ValidatedPropEditDouble)m_MinValue).Foreground = (((PropEditDouble)(ValidatedPropEditDouble)m_MinValue).Value == float.MinValue ? System.Windows.Media.Brushes.Gray : System.Windows.Media.Brushes.Black);
            }

            // The engineering-unit and set-point editors are created whatever InitialValue is;
            // only loading their text depends on theTag.
            oPropertyEngUnit = new PropEdit();
            oPropertyEngUnit.ShowAcPopup = false;
            oPropertyEngUnit.PropertyName = "EngUnits";
            if (theTag != null) oPropertyEngUnit.Text = theTag.EngUnits.ValueString;

            m_SetPoint = new PropEdit();
            m_SetPoint.ShowAcPopup = false;
            m_SetPoint.PropertyName = "SetPoint";
            if (theTag != null) m_SetPoint.Text = theTag.SetPoint.ValueString;
            
            // Alarmes
            m_LoLo = new TPropertyLimitAlarmLoLo(theTag, Kernel.Alarm.AlarmFields.LoLoLimit); // LoLo
            // Each limit alarm is tied to a different AlarmFields entry. Deviation, freeze and
            // watchdog take only the tag. Every alarm object receives theTag even when it is null.
            m_Lo = new TPropertyLimitAlarmLo(theTag, Kernel.Alarm.AlarmFields.LoLimit); // Lo
            m_Hi = new TPropertyLimitAlarmHi(theTag, Kernel.Alarm.AlarmFields.HiLimit); // Hi
            m_HiHi = new TPropertyLimitAlarmHiHi(theTag, Kernel.Alarm.AlarmFields.HiHiLimit); // HiHi
            m_Deviation = new TPropertyDeviationAlarm(theTag);
            m_Freeze = new TPropertyFreezeAlarm(theTag);
            m_WatchDog = new TPropertyWatchDogAlarm(theTag);

            // Hooks are registered only when a tag is present, because SetNotificationChanges
            // casts TagObject to ITagNumeric for the tag-side callbacks.
            if (theTag != null)
                SetNotificationChanges();
            
        }
        /// <summary>
        /// Validator shared by the int min, max and initial-value editors; the sender's identity
        /// picks the rule. Max must be at least min and at least the initial value; min must be at
        /// most max and at most the initial value; the initial value must lie within [min, max].
        /// Example: with min 0, initial 10 and max 100, a new max of 5 passes the first test (5 ≥
        /// 0), fails the second (5 &lt; 10) and returns false with the less-than-initial-value
        /// message.
        /// </summary>
        private bool AcceptIntValue(ValidatedPropEditInt sender, int iValue, ref string sError)
        {
            // Reference comparison against the object field, so the editor instance decides the
            // branch, not its value.
            if (sender == m_MaxValue)
            {
                // Min is tested before the initial value, so when a new max is below both, the min
                // message is the one reported.
                if (iValue < (int)((PropEditInt)m_MinValue).Value)
                {
                    sError = String.Format(StringTable.Error_MaxValueLessThanMinValue, ((PropEditInt)m_MinValue).Value);
                    return false;
                }
                else if (iValue < (int)((PropEditInt)m_InitialValue).Value)
                {
                    sError = String.Format(StringTable.Error_MaxValueLessThanInitialValue, ((PropEditInt)m_InitialValue).Value);
                    return false;
                }
                else
                {
                    // Clearing sError on success tells the caller that no message is pending.
                    sError = null;
                    return true;
                }
            }
            else if (sender == m_MinValue)
            {
                // Mirror of the max branch. For example, with max 100 and initial 10, a min of 20
                // fails the second test (20 > 10) and is rejected.
                if (iValue > (int)((PropEditInt)m_MaxValue).Value)
                {
                    sError = String.Format(StringTable.Error_MinValueGreaterThanMaxValue, ((PropEditInt)m_MaxValue).Value);
                    return false;
                }
                else if (iValue > (int)((PropEditInt)m_InitialValue).Value)
                {
                    sError = String.Format(StringTable.Error_MinValueGreaterThanInitialValue, ((PropEditInt)m_InitialValue).Value);
                    return false;
                }
                else
                {
                    sError = null;
                    return true;
                }
            }
            else
            {
                // Any sender other than the two bound editors is treated as the initial value. The
                // test is inclusive: with min 0 and max 100, 100 is accepted and 101 rejected, and
                // the message shows both bounds.
                if (iValue < (int)((PropEditInt)m_MinValue).Value || iValue > (int)((PropEditInt)m_MaxValue).Value)
                {
                    sError = String.Format(StringTable.Error_InitialValueOutOfRange, (int)((PropEditInt)m_MinValue).Value, (int)((PropEditInt)m_MaxValue).Value);
                    return false;
                }
                else
                {
                    sError = null;
                    return true;
                }
            }                                     
        }
        /// <summary>
        /// Double counterpart of AcceptIntValue with the same three rules. A null value is rejected
        /// first with the invalid-double message, formatted with the argument 1.
        /// </summary>
        private bool AcceptDoubleValue(ValidatedPropEditDouble sender, double? dValue, ref string sError)
        {
            if (dValue == null)
            {
                sError = String.Format(StringTable.DoubleValidationRules_InvalidDouble, 1);
                return false;
            }
            else
            {
                if (sender == m_MaxValue)
                {
                    // dValue is known to be non-null here, so the lifted double? comparisons act
                    // as plain ones. Equal values pass: a max of 50 with a min of 50 is accepted.
                    if (dValue < ((PropEditDouble)m_MinValue).Value)
                    {
                        sError = String.Format(StringTable.Error_MaxValueLessThanMinValue, ((PropEditDouble)m_MinValue).Value);
                        return false;
                    }
                    else if (dValue < ((PropEditDouble)m_InitialValue).Value)
                    {
                        sError = String.Format(StringTable.Error_MaxValueLessThanInitialValue, ((PropEditDouble)m_InitialValue).Value);
                        return false;
                    }
                    else
                    {
                        sError = null;
                        return true;
                    }
                }
                else if (sender == m_MinValue)
                { 
                    // A new min must not exceed the current max or the current initial value; with
                    // max 8.5 and initial 3.0, 4.0 fails on the initial-value test.
                    if (dValue > ((PropEditDouble)m_MaxValue).Value)
                    {
                        sError = String.Format(StringTable.Error_MinValueGreaterThanMaxValue, ((PropEditDouble)m_MaxValue).Value);
                        return false;
                    }
                    else if (dValue > ((PropEditDouble)m_InitialValue).Value)
                    {
                        sError = String.Format(StringTable.Error_MinValueGreaterThanInitialValue, ((PropEditDouble)m_InitialValue).Value);
                        return false;
                    }
                    else
                    {
                        sError = null;
                        return true;
                    }
                }
                else
                {
                    // Inclusive range check for the initial value; with min -1.5 and max 2.5, 2.5
                    // is accepted and 2.6 rejected.
                    if (dValue < ((PropEditDouble)m_MinValue).Value || dValue > ((PropEditDouble)m_MaxValue).Value)
                    {
                        sError = String.Format(StringTable.Error_InitialValueOutOfRange, ((PropEditDouble)m_MinValue).Value, ((PropEditDouble)m_MaxValue).Value);
                        return false;
                    }
                    else
                    {
                        sError = null;
                        return true;
                    }
                }               
            }
        }

        /// <summary>
        /// Receives PropertyChanged from each sub-editor hooked in SetNotificationChanges and
        /// routes it by sender identity. It re-raises the change under this object's property name
        /// and, for the bounds, engineering unit and set point, writes the new value into the tag.
        /// Senders this class does not own fall through to the base implementation.
        /// </summary>
        public override void ProcessPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // IsCommonPropertyEqual notifications are dropped before anything else, so they never
            // mark this object changed and never reach the base.
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;

            // copiaDados clears m_bNotifyPropertyChanges while it copies, so editor events raised
            // during the copy are ignored here and nothing is written back to the tag.
            if (!m_bNotifyPropertyChanges)
                return;

            // A direct cast, so a tag that is not ITagNumeric throws here rather than being
            // skipped.
            ITagNumeric theTag = (ITagNumeric)m_Tag;

            if (sender == this.m_MinValue)
            {
                // Only the Value property counts for the bound editors. Other property names from
                // them are ignored and do not reach the base.
                if(e.PropertyName == "Value")
                {
                    // Marks MinValue changed, then stores the editor's value in the tag and
                    // recolors the editor, gray at the type's minimum.
                    SetChanged("MinValue");
                    if (sender is ValidatedPropEditInt)
                    {
                        theTag.MinValue.Value = (int)((PropEditInt)(ValidatedPropEditInt)m_MinValue).Value;
                        ((ValidatedPropEditInt)m_MinValue).Foreground = (((PropEditInt)(ValidatedPropEditInt)m_MinValue).Value == int.MinValue ? System.Windows.Media.Brushes.Gray : System.Windows.Media.Brushes.Black);
                    }
                    else if (sender is ValidatedPropEditDouble)
                    {
                        theTag.MinValue.Value = ((PropEditDouble)(ValidatedPropEditDouble)m_MinValue).Value;
                        ((ValidatedPropEditDouble)m_MinValue).Foreground = (((PropEditDouble)(ValidatedPropEditDouble)m_MinValue).Value == float.MinValue ? System.Windows.Media.Brushes.Gray : System.Windows.Media.Brushes.Black);
                    }
                }
            }
            else if (sender == this.m_MaxValue)
            {
                if(e.PropertyName == "Value")
                {
                    // Same sequence for the upper bound, gray at the type's maximum.
                    SetChanged("MaxValue");
                    if (sender is ValidatedPropEditInt)
                    {
                        theTag.MaxValue.Value = (int)((PropEditInt)(ValidatedPropEditInt)m_MaxValue).Value;
                        ((ValidatedPropEditInt)m_MaxValue).Foreground = (((PropEditInt)(ValidatedPropEditInt)m_MaxValue).Value == int.MaxValue ? System.Windows.Media.Brushes.Gray : System.Windows.Media.Brushes.Black);
                    }
                    else if (sender is ValidatedPropEditDouble)
                    {
                        theTag.MaxValue.Value = ((PropEditDouble)(ValidatedPropEditDouble)m_MaxValue).Value;
                        ((ValidatedPropEditDouble)m_MaxValue).Foreground = (((PropEditDouble)(ValidatedPropEditDouble)m_MaxValue).Value == float.MaxValue ? System.Windows.Media.Brushes.Gray : System.Windows.Media.Brushes.Black);
                    }
                }
            }
            else if (sender == this.oPropertyEngUnit)
            {
                // Engineering unit and set point react to any property name from their editors,
                // unlike the bounds. The text goes into the tag property's Value here, whereas the
                // public setters assign ValueString.
                SetChanged("EngUnits");
                theTag.EngUnits.Value = oPropertyEngUnit.Text;
            }
            else if (sender == this.m_SetPoint)
            {
                SetChanged("SetPoint");
                theTag.SetPoint.Value = m_SetPoint.Text;
            }
            else if (sender == this.m_LoLo)
            {
                // For alarm sub-objects only the matching change notification is raised; no tag
                // write happens in this method.
                SetChanged("LoLo");
            }
            else if (sender == this.m_Lo)
            {
                SetChanged("Lo");
            }
            else if (sender == this.m_Hi)
            {
                SetChanged("Hi");
            }
            else if (sender == this.m_HiHi)
            {
                SetChanged("HiHi");
            }
            else if (sender == this.m_Deviation)
            {
                SetChanged("Deviation");
            }
            else if (sender == this.m_Freeze)
            {
                SetChanged("Freeze");
            }
            else if (sender == this.m_WatchDog)
            {
                SetChanged("WatchDog");
            }
            else
                base.ProcessPropertyChanged(sender, e);
        }
        /// <summary>
        /// Pre-change counterpart that maps each sub-editor to SetChanging under the names
        /// ProcessPropertyChanged uses. It does not check m_bNotifyPropertyChanges or
        /// IsCommonPropertyEqual. A bound editor reporting a property other than Value matches no
        /// branch and falls through to the base.
        /// </summary>
        public override void ProcessPropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            if (sender == this.m_MaxValue && e.PropertyName == "Value")
            {
                SetChanging("MaxValue");
            }
            else if (sender == this.m_MinValue && e.PropertyName == "Value")
            {
                SetChanging("MinValue");
            }
            else if (sender == this.oPropertyEngUnit)
            {
                SetChanging("EngUnits");
            }
            else if (sender == this.m_SetPoint)
            {
                SetChanging("SetPoint");
            }
            else if (sender == this.m_LoLo)
            {
                SetChanging("LoLo");                
            }
            else if (sender == this.m_Lo)
            {
                SetChanging("Lo");
            }
            else if (sender == this.m_Hi)
            {
                SetChanging("Hi");
            }
            else if (sender == this.m_HiHi)
            {
                SetChanging("HiHi");
            }
            else if (sender == this.m_Deviation)
            {
                SetChanging("Deviation");
            }
            else if (sender == this.m_Freeze)
            {
                SetChanging("Freeze");
            }
            else if (sender == this.m_WatchDog)
            {
                SetChanging("WatchDog");
            }
            else
                base.ProcessPropertyChanging(sender, e);
        }
        /// <summary>
        /// Wires each editor to this object's changed and changing handlers and registers the range
        /// validators on the min, max and initial-value editors. It also registers
        /// OnTagPropertyChanging on the tag's MaxValue, MinValue, EngUnits and SetPoint, so outside
        /// tag changes refresh the editors. Base wiring runs first. Dispose removes each of these
        /// registrations.
        /// </summary>
        public override void SetNotificationChanges()
        {
            base.SetNotificationChanges();

            // The editor hooks depend on the editor's runtime type. The tag's MaxValue callback
            // below is registered in either case and needs TagObject to be an ITagNumeric, which
            // the constructor ensures by calling this only when theTag is non-null.
            if (m_MaxValue is ValidatedPropEditInt)
            {
                ((ValidatedPropEditInt)m_MaxValue).RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                ((ValidatedPropEditInt)m_MaxValue).RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                ((ValidatedPropEditInt)m_MaxValue).RegisteAcceptValueIntEvent(AcceptIntValue);
            }
            else if (m_MaxValue is ValidatedPropEditDouble)
            {
                ((ValidatedPropEditDouble)m_MaxValue).RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                ((ValidatedPropEditDouble)m_MaxValue).RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                ((ValidatedPropEditDouble)m_MaxValue).RegisteAcceptValueDoubleEvent(AcceptDoubleValue);
            }
            ((ITagNumeric)TagObject).MaxValue.RegisterOnChanging(new Kernel.Tag.PropertyChangingHandler(OnTagPropertyChanging));

            // Same wiring for the lower-bound editor and the tag's MinValue callback.
            if (m_MinValue is ValidatedPropEditInt)
            {
                ((ValidatedPropEditInt)m_MinValue).RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                ((ValidatedPropEditInt)m_MinValue).RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                ((ValidatedPropEditInt)m_MinValue).RegisteAcceptValueIntEvent(AcceptIntValue);
            }
            else if (m_MinValue is ValidatedPropEditDouble)
            {
                ((ValidatedPropEditDouble)m_MinValue).RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                ((ValidatedPropEditDouble)m_MinValue).RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                ((ValidatedPropEditDouble)m_MinValue).RegisteAcceptValueDoubleEvent(AcceptDoubleValue);
            }
            ((ITagNumeric)TagObject).MinValue.RegisterOnChanging(new Kernel.Tag.PropertyChangingHandler(OnTagPropertyChanging));

            // The initial-value editor belongs to the base class, so only its validator is added
            // here. Its edits are checked by the same AcceptIntValue or AcceptDoubleValue that
            // guard the bounds, landing in their final branch.
            if (m_InitialValue is ValidatedPropEditInt)
                ((ValidatedPropEditInt)m_InitialValue).RegisteAcceptValueIntEvent(new AcceptValueIntHandler(AcceptIntValue));
            else if (m_InitialValue is ValidatedPropEditDouble)
                ((ValidatedPropEditDouble)m_InitialValue).RegisteAcceptValueDoubleEvent(new AcceptValueDoubleHandler(AcceptDoubleValue));

            // The null checks matter only if the fields were cleared; the constructor always
            // creates both text editors.
            if (oPropertyEngUnit != null)
            {
                oPropertyEngUnit.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                oPropertyEngUnit.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                ((ITagNumeric)TagObject).EngUnits.RegisterOnChanging(new Kernel.Tag.PropertyChangingHandler(OnTagPropertyChanging));
            }

            // Set point input is filtered by AcceptSetPointValue, which checks only that the text
            // parses as a number.
            if (m_SetPoint != null)
            {
                m_SetPoint.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                m_SetPoint.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                m_SetPoint.RegisteAcceptValueEvent(new PropEdit.AcceptValueHandler(AcceptSetPointValue));
                ((ITagNumeric)TagObject).SetPoint.RegisterOnChanging(new Kernel.Tag.PropertyChangingHandler(OnTagPropertyChanging));
            }

            // Alarm sub-objects get change and changing hooks only; no validator is registered for
            // them.
            if (m_LoLo != null)
            {
                m_LoLo.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                m_LoLo.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
            }
            if (m_Lo != null)
            {
                m_Lo.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                m_Lo.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
            }
            if (m_Hi != null)
            {
                m_Hi.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                m_Hi.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
            }
            if (m_HiHi != null)
            {
                m_HiHi.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                m_HiHi.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
            }
            if (m_Deviation != null)
            {
                m_Deviation.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                m_Deviation.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
            }
            if (m_Freeze != null)
            {
                m_Freeze.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                m_Freeze.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
            }
            if (m_WatchDog != null)
            {
                m_WatchDog.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                m_WatchDog.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
            }
        }
        /// <summary>
        /// Accepts set point text that parses as a number for the tag's type. INT16_TAG needs
        /// int.TryParse to succeed; any other type needs double.TryParse after the decimal
        /// separator is adjusted to the current culture. sError is left untouched, and a missing
        /// tag rejects all input.
        /// </summary>
        private bool AcceptSetPointValue(PropEdit sender, string sText, ref string sError)
        {
            if (m_Tag == null)
                return false;

            // int.TryParse uses the current culture and the integer number style, so "12" passes
            // while "12.0" fails.
            if (m_Tag.Type == Kernel.Tag.EnumTagType.INT16_TAG)
            {
                int i;

                return int.TryParse(sText, out i);
            }

            // Replaces the other separator with the culture's one. With a "," culture, "3.5"
            // becomes "3,5" and parses as 3.5. Cultures with any other separator skip both
            // branches and parse the text as typed.
            if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
            {
                if (sText.Contains(","))
                    sText = sText.Replace(",", ".");
            }
            else if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
            {
                if (sText.Contains("."))
                    sText = sText.Replace(".", ",");
            }

            double d;

            // Only success matters; the parsed number is discarded. The replacement works on the
            // local sText, so the editor's own text is not changed.
            return double.TryParse(sText, out d);
        }
        /// <summary>
        /// Runs when the tag's MinValue, MaxValue, EngUnits or SetPoint is about to change from
        /// elsewhere. The property index is turned into a name by the tag, and the new value is
        /// pushed into the matching editor, converted to double or int as that editor needs.
        /// Returns true in every case.
        /// </summary>
        private bool OnTagPropertyChanging(Kernel.Tag.ITagProperty tagProperty, int iPropertyIndex, object newValue)
        {
            string sChangedPropertyName = m_Tag.GetPropertyName(iPropertyIndex);

            if (sChangedPropertyName == "MINVALUE")
            {
                // An int editor gets Convert.ToInt32 of the new value; for a double input this
                // rounds to nearest with ties to even, so 4.5 becomes 4 and 5.5 becomes 6.
                if (m_MinValue != newValue)
                    if (m_MinValue is ValidatedPropEditDouble)
                        ((PropEditDouble)(ValidatedPropEditDouble)m_MinValue).Value = Convert.ToDouble(newValue);
                    else if (m_MinValue is ValidatedPropEditInt)
                        ((PropEditInt)(ValidatedPropEditInt)m_MinValue).Value = Convert.ToInt32(newValue);
            }
            else if (sChangedPropertyName == "MAXVALUE")
            {
                if (m_MaxValue != newValue)
                    if (m_MaxValue is ValidatedPropEditDouble)
                        ((PropEditDouble)(ValidatedPropEditDouble)m_MaxValue).Value = Convert.ToDouble(newValue);
                    else if (m_MaxValue is ValidatedPropEditInt)
                        ((PropEditInt)(ValidatedPropEditInt)m_MaxValue).Value = Convert.ToInt32(newValue);
            }
            else if (sChangedPropertyName == "ENGUNITS")
            {
                // Text editors take the new value's string form through ToString.
                if (oPropertyEngUnit != newValue)
                    oPropertyEngUnit.Text = newValue.ToString();
            }
            else if (sChangedPropertyName == "SETPOINT")
            {
                if (m_SetPoint != newValue)
                    m_SetPoint.Text = newValue.ToString();
            }
            return true;
        }
        /// <summary>
        /// Runs the base copy first, then copies min, max, engineering unit and set point from
        /// another numeric property object onto this object's editors. Bounds are copied only when
        /// both sides use the same numeric kind, judged by MinValue; alarm sub-objects are not
        /// copied. Notifications are off during the copy and turned back on at the end.
        /// </summary>
        public override void copiaDados(TProperty tProp)
        {
            base.copiaDados(tProp);

            // A non-numeric source keeps only what the base copied, and the notification flag is
            // not touched.
            if (!(tProp is TPropertyTagNumeric))
                return;

            m_bNotifyPropertyChanges = false;

            TPropertyTagNumeric tPropTagNumeric = (TPropertyTagNumeric)tProp;

            // Needs both min editors to be double, or both int. A mixed pair skips the bound copy
            // but still copies the text fields below. Max is copied in the same branch on the
            // basis that it matches the min editor's kind, as the constructor builds them.
            if (this.MinValue is ValidatedPropEditDouble && tPropTagNumeric.MinValue is ValidatedPropEditDouble)
            {
                ((PropEditDouble)(ValidatedPropEditDouble)MinValue).Value = ((PropEditDouble)(ValidatedPropEditDouble)tPropTagNumeric.m_MinValue).Value;
                ((PropEditDouble)(ValidatedPropEditDouble)MaxValue).Value = ((PropEditDouble)(ValidatedPropEditDouble)tPropTagNumeric.m_MaxValue).Value;
            }
            else if (this.MinValue is ValidatedPropEditInt && tPropTagNumeric.MinValue is ValidatedPropEditInt)
            {
                ((PropEditInt)(ValidatedPropEditInt)MinValue).Value = ((PropEditInt)(ValidatedPropEditInt)tPropTagNumeric.m_MinValue).Value;
                ((PropEditInt)(ValidatedPropEditInt)MaxValue).Value = ((PropEditInt)(ValidatedPropEditInt)tPropTagNumeric.m_MaxValue).Value;
            }

            // Assigns Text on the existing editors rather than replacing them, so the public
            // EngUnits and SetPoint setters and their tag writes are not invoked.
            this.oPropertyEngUnit.Text = tPropTagNumeric.oPropertyEngUnit.Text;
            this.SetPoint.Text = tPropTagNumeric.m_SetPoint.Text;
            
            // Restored only on normal completion; the early return above leaves the flag as it
            // was.
            m_bNotifyPropertyChanges = true;
        }
        /// <summary>
        /// Hidden from the grid; it always reads null and discards writes.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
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
        /// Returns "integer" when the base's initial-value editor is a PropEditInt, and "float" for
        /// anything else, including a double editor or null.
        /// </summary>
        public override string getIndex()
        {
            if (InitialValue is PropEditInt)
                return "integer";
            return "float";
        }
        /// <summary>
        /// Release allocated resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Once _disposed is set, later calls return at once.
            if (_disposed)
                return;

            // Managed cleanup: each editor has the hooks added in SetNotificationChanges removed,
            // then is disposed and its field nulled. Fresh delegate instances are passed for
            // removal; C# delegates compare equal when their target and method match.
            if (disposing)
            {
                if (m_MinValue is ValidatedPropEditInt)
                {
                    ((ValidatedPropEditInt)m_MinValue).UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                    ((ValidatedPropEditInt)m_MinValue).UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                    ((ValidatedPropEditInt)m_MinValue).UnregisterAcceptValueIntEvent(AcceptIntValue);
                    ((Editors.AbstractPropertyContainer)m_MinValue).Dispose();
                }
                else if (m_MinValue is ValidatedPropEditDouble)
                {
                    ((ValidatedPropEditDouble)m_MinValue).UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                    ((ValidatedPropEditDouble)m_MinValue).UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                    ((ValidatedPropEditDouble)m_MinValue).UnregisterAcceptValueDoubleEvent(AcceptDoubleValue);
                    ((Editors.AbstractPropertyContainer)m_MinValue).Dispose();
                }
                // Nulling the field also makes later sender comparisons in the handlers stop
                // matching this editor.
                m_MinValue = null;

                if (m_MaxValue is ValidatedPropEditInt)
                {
                    ((ValidatedPropEditInt)m_MaxValue).UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                    ((ValidatedPropEditInt)m_MaxValue).UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                    ((ValidatedPropEditInt)m_MaxValue).UnregisterAcceptValueIntEvent(AcceptIntValue);
                    ((Editors.AbstractPropertyContainer)m_MaxValue).Dispose();
                }
                else if (m_MaxValue is ValidatedPropEditDouble)
                {
                    ((ValidatedPropEditDouble)m_MaxValue).UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                    ((ValidatedPropEditDouble)m_MaxValue).UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                    ((ValidatedPropEditDouble)m_MaxValue).UnregisterAcceptValueDoubleEvent(AcceptDoubleValue);
                    ((Editors.AbstractPropertyContainer)m_MaxValue).Dispose();
                }
                m_MaxValue = null;

                // The initial-value editor belongs to the base, so only the validator added in
                // SetNotificationChanges is removed here; the editor itself is not disposed.
                if (InitialValue is ValidatedPropEditInt)
                {
                    ((ValidatedPropEditInt)m_InitialValue).UnregisterAcceptValueIntEvent(new AcceptValueIntHandler(AcceptIntValue));
                }
                else if (InitialValue is ValidatedPropEditDouble)
                {
                    ((ValidatedPropEditDouble)m_InitialValue).UnregisterAcceptValueDoubleEvent(AcceptDoubleValue);
                }

                // The MinValue callback is removed under the MaxValue null check. The EngUnits and
                // SetPoint callbacks are removed further down with their own checks.
                if (TagObject is Kernel.Tag.ITagNumeric && ((Kernel.Tag.ITagNumeric)TagObject).MaxValue != null)
                {
                    ((Kernel.Tag.ITagNumeric)TagObject).MaxValue.UnregisterOnChanging(new Kernel.Tag.PropertyChangingHandler(OnTagPropertyChanging));
                    ((Kernel.Tag.ITagNumeric)TagObject).MinValue.UnregisterOnChanging(new Kernel.Tag.PropertyChangingHandler(OnTagPropertyChanging));
                }

                // Unhooks the engineering-unit editor. It had no validator, so only the two event
                // hooks are removed before disposal.
                if (oPropertyEngUnit != null)
                {
                    oPropertyEngUnit.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                    oPropertyEngUnit.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                    ((Editors.AbstractPropertyContainer)oPropertyEngUnit).Dispose();
                }
                oPropertyEngUnit = null;

                // The set point editor also drops the AcceptSetPointValue validator registered for
                // it.
                if (m_SetPoint != null)
                {
                    m_SetPoint.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                    m_SetPoint.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                    m_SetPoint.UnregisterAcceptValueEvent(new PropEdit.AcceptValueHandler(AcceptSetPointValue));
                    ((Editors.AbstractPropertyContainer)m_SetPoint).Dispose();
                }
                m_SetPoint = null;

                // Each tag property is checked for null before its callback is removed.
                if ((Kernel.Tag.ITagNumeric)TagObject != null)
                {
                    if (((Kernel.Tag.ITagNumeric)TagObject).EngUnits != null)
                        ((Kernel.Tag.ITagNumeric)TagObject).EngUnits.UnregisterOnChanging(new Kernel.Tag.PropertyChangingHandler(OnTagPropertyChanging));
                    if (((Kernel.Tag.ITagNumeric)TagObject).SetPoint != null)
                        ((Kernel.Tag.ITagNumeric)TagObject).SetPoint.UnregisterOnChanging(new Kernel.Tag.PropertyChangingHandler(OnTagPropertyChanging));
                }

                // Alarm sub-objects are unhooked and disposed in the order they were wired.
                if (m_LoLo != null)
                {
                    m_LoLo.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                    m_LoLo.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                    m_LoLo.Dispose();
                }
                m_LoLo = null;

                if (m_Lo != null)
                {
                    m_Lo.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                    m_Lo.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                    m_Lo.Dispose();
                }
                m_Lo = null;

                if (m_Hi != null)
                {
                    m_Hi.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                    m_Hi.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                    m_Hi.Dispose();
                }
                m_Hi = null;

                if (m_HiHi != null)
                {
                    m_HiHi.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                    m_HiHi.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                    m_HiHi.Dispose();
                }
                m_HiHi = null;

                if (m_Deviation != null)
                {
                    m_Deviation.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                    m_Deviation.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                    m_Deviation.Dispose();
                }
                m_Deviation = null;

                if ( m_Freeze != null )
                {
                    m_Freeze.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                    m_Freeze.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                    m_Freeze.Dispose();
                }
                m_Freeze = null;

                if (m_WatchDog != null)
                {
                    m_WatchDog.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                    m_WatchDog.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                    m_WatchDog.Dispose();
                }
                m_WatchDog = null;
            }

            // Base cleanup runs last, after this class has removed its own handlers, and runs
            // whether or not disposing is true.
            base.Dispose(disposing);
        }
    }
}
