/*
 * Presents a numeric tag's freeze alarm as editable property objects and keeps them synchronised
 * in both directions with the alarm held by the tag. The tag constructor loads the enabled flag,
 * and CreateProperty builds deadband, time, message and priority editors from the alarm. It
 * subscribes OnPropChanged to each editor and registers OnIsPropertyChanging and
 * OnIsPropertyAlarmChanging on the alarm, so editor edits are written into the alarm and alarm
 * changes are copied back into the editors. Toggling the enabled flag runs CreateProperty or
 * DisableProperty, and the tag's IsFreezeAlarmEnabled flag decides whether GetFreezeAlarm returns
 * the alarm at all. Clone, CompareTo and SetValue let instances be copied, compared and merged,
 * and Dispose removes the subscriptions.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Editors;
using Editors.PropertyObjects;
using Kernel.Alarm;
using Kernel.Memento;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace TagsEditor.PropertyObjects
{
    /// <summary>
    /// Propriedades de Alarme: Congelado
    /// </summary>
    public class TPropertyFreezeAlarm : INotifyPropertyChanged, IEnabledProperties, ICloneable, IComparable, ICommonTagProperty, IDisposable
    {

        /// <summary>
        /// Parameterless path, used by Clone through Activator.CreateInstance; with no tag,
        /// CreateProperty returns at once, so the four editors stay null until something assigns
        /// them.
        /// </summary>
        public TPropertyFreezeAlarm() 
        {
            _IsCommonPropertyEqual = true;
            IsFreezeEnabled = new PropBool();
            this.IsFreezeEnabled.PropertyChanged += this.OnPropChanged;
            this.CreateProperty();
        }


        /// <summary>
        /// Main path: binds to the given tag and builds every editor from the tag's freeze alarm.
        /// </summary>
        public TPropertyFreezeAlarm(ITagNumeric tag) 
        {
            _IsCommonPropertyEqual = true;
            // A null tag is rejected here, so every later method in an instance built this way can
            // rely on tag being set.
            if (tag == null)
            {
                throw new ArgumentException("tag");
            }
            this.tag = tag;
            if (this.tag != null)
            {
                _IsEnabledFreezeAlarm = new PropBool();
            }
            // The stored flag is only loaded when the tag already has its freeze alarm enabled;
            // otherwise the new PropBool keeps its own default.
            if (this.tag != null && this.tag.IsFreezeAlarmEnabled != false )
            {
                this.IsFreezeEnabled.Value = GetFreezeAlarm().IsEnabled.ValueBool;
            }
            // Subscribing after the value is loaded keeps the initial load from reaching
            // OnPropChanged and re-enabling the alarm.
            this.IsFreezeEnabled.PropertyChanged += this.OnPropChanged;
            this.CreateProperty();
        }

        /// <summary>
        /// Serves two roles per editor: when the editor field is still null it is created and
        /// filled from the alarm, and when it already exists its value is written back into the
        /// alarm. The first call from a constructor therefore loads, and a later call from
        /// OnPropChanged, after re-enabling, pushes the kept editor values into the alarm.
        /// </summary>
        private void CreateProperty()
        {
            // Instances built without a tag have nothing to load or write, so all editors are left
            // untouched.
            if (this.tag is null) return;

            if (FreezeDeadBand is null)
            {
                // The deadband editor type follows the tag's numeric type: a double tag gets
                // PropEditDoubleEnabled and an int tag gets PropEditIntEnabled; any other type
                // leaves the field null.
                if (tag.StringType == EnumTagType.TagNumericDouble.ToString())
                {
                    _FreezeDeadBand = new PropEditDoubleEnabled();
                }
                else if (tag.StringType == EnumTagType.TagNumericInt.ToString())
                {
                    _FreezeDeadBand = new PropEditIntEnabled();
                }

                // Example: a double tag whose alarm DeadBand.ValueReal is 0.5 yields a
                // PropEditDoubleEnabled with Value 0.5.
                if (GetFreezeAlarm() != null && GetFreezeAlarm().DeadBand != null)
                {
                    if (tag.StringType == EnumTagType.TagNumericDouble.ToString())
                    {
                        (FreezeDeadBand as PropEditDoubleEnabled).Value = GetFreezeAlarm().DeadBand.ValueReal;
                    }
                    else if (tag.StringType == EnumTagType.TagNumericInt.ToString())
                    {
                        (FreezeDeadBand as PropEditIntEnabled).Value = GetFreezeAlarm().DeadBand.ValueInt;
                    }
                }
            }
            else
            {
                // Reverse direction: the existing editor's value replaces the alarm's deadband,
                // read as ValueReal or ValueInt to match the tag type.
                if (GetFreezeAlarm() != null && GetFreezeAlarm().DeadBand != null)
                {
                    if (tag.StringType == EnumTagType.TagNumericDouble.ToString())
                    {
                        GetFreezeAlarm().DeadBand.ValueReal = (FreezeDeadBand as PropEditDoubleEnabled).Value.Value;
                    }
                    else if (tag.StringType == EnumTagType.TagNumericInt.ToString())
                    {
                        GetFreezeAlarm().DeadBand.ValueInt = (FreezeDeadBand as PropEditIntEnabled).Value;
                    }
                }
            }

            // Time is read through IWatchDogAlarm, so the freeze alarm is treated as a watchdog
            // alarm for its timeout value.
            if (FreezeTime is null)
                {
                    _FreezeTime = new PropEditIntEnabled();
                    if (GetFreezeAlarm() != null && (GetFreezeAlarm() as IWatchDogAlarm).Time != null)
                    {
                        (FreezeTime as PropEditInt).Value = (GetFreezeAlarm() as IWatchDogAlarm).Time.ValueInt;
                    }
                }
                else
                {
                    if (GetFreezeAlarm() != null && (GetFreezeAlarm() as IWatchDogAlarm).Time != null)
                    {
                        (GetFreezeAlarm() as IWatchDogAlarm).Time.ValueInt = (FreezeTime as PropEditInt).Value;
                    }
                }


            if (this.FreezeMessage is null)
            {
                // AcceptReservedWords is set on creation and again on reuse below, so the message
                // editor always accepts reserved words.
                this._FreezeMessage = new PropEditEnabled() { AcceptReservedWords = true };
                if (this.GetFreezeAlarm() != null && (this.GetFreezeAlarm() as IAlarm).Message != null)
                {
                    (FreezeMessage as PropEditEnabled).Text = (GetFreezeAlarm() as IAlarm).Message.ValueString;
                }
            }
            else
            {
                this.FreezeMessage.AcceptReservedWords = true;
                if (this.GetFreezeAlarm() != null && (this.GetFreezeAlarm() as IAlarm).Message != null)
                {
                    (GetFreezeAlarm() as IAlarm).Message.ValueString = (FreezeMessage as PropEditEnabled).Text;
                }
            }

            // Priority follows the same create-and-load or write-back pattern as time and message,
            // through the IAlarm view of the alarm.
            if (this.FreezePriority is null)
            {
                this._FreezePriority = new PropEditIntEnabled();
                if (this.GetFreezeAlarm() != null && (this.GetFreezeAlarm() as IAlarm).Priority != null)
                {
                    (this.FreezePriority as PropEditInt).Value = (this.GetFreezeAlarm() as IAlarm).Priority.ValueInt;
                }
            }
            else
            {
                if (this.GetFreezeAlarm() != null && (this.GetFreezeAlarm() as IAlarm).Priority != null)
                {
                    (this.GetFreezeAlarm() as IAlarm).Priority.ValueInt = (this.FreezePriority as PropEditInt).Value;
                }
            }
            // Editor subscriptions are added only after all values have been loaded, so the
            // loading above does not echo back through OnPropChanged.
            this.FreezeTime.PropertyChanged += this.OnPropChanged;
            this.FreezeMessage.PropertyChanged += this.OnPropChanged;
            (this.FreezeDeadBand as INotifyPropertyChanged).PropertyChanged += this.OnPropChanged;
            this.FreezePriority.PropertyChanged += this.OnPropChanged;

            // Registers callbacks on the alarm's enabled, deadband and time values and on the
            // alarm itself, so changes made on the tag side reach the editors.
            if (GetFreezeAlarm() != null)
            {
                GetFreezeAlarm().IsEnabled.RegisterOnChanging(this.OnIsPropertyChanging);
                GetFreezeAlarm().DeadBand.RegisterOnChanging(this.OnIsPropertyChanging);
                (GetFreezeAlarm() as IWatchDogAlarm).Time.RegisterOnChanging(this.OnIsPropertyChanging);
                (GetFreezeAlarm() as IAlarm).RegisterOnChanged(this.OnIsPropertyAlarmChanging);
            }

            // The editors' enabled state mirrors the freeze flag, so a grid can grey them out
            // while the alarm is off.
            if (this.IsFreezeEnabled.Value)
            {
                FreezeMessage.IsEnabled = true;
                FreezePriority.IsEnabled = true;
                FreezeTime.IsEnabled = true;
                FreezeDeadBand.IsEnabled = true;
            }
            else
            {
                FreezeMessage.IsEnabled = false;
                FreezePriority.IsEnabled = false;
                FreezeTime.IsEnabled = false;
                FreezeDeadBand.IsEnabled = false;
            }

            // CanPush is held false while the four change notifications are raised and set back to
            // true afterwards.
            if (GetFreezeAlarm() != null)
            {
                (GetFreezeAlarm() as IWatchDogAlarm).CanPush = false;
            }
            this.SetChanged("FreezeDeadBand");
            this.SetChanged("FreezeTime");
            this.SetChanged("FreezeMessage");
            this.SetChanged("FreezePriority");
            if (GetFreezeAlarm() != null)
            {
                (GetFreezeAlarm() as IWatchDogAlarm).CanPush = true;
            }

        }

        /// <summary>
        /// Counterpart of CreateProperty when the alarm is switched off. It detaches OnPropChanged
        /// from the four editors, disables them and raises their change notifications. Editor
        /// values are kept so that a later CreateProperty can write them back.
        /// </summary>
        private void DisableProperty()
        {
            (this.FreezeDeadBand as INotifyPropertyChanged).PropertyChanged -= this.OnPropChanged;
            // Unsubscribing before IsEnabled is changed keeps any notifications from those changes
            // away from OnPropChanged.
            this.FreezePriority.PropertyChanged -= this.OnPropChanged;
            this.FreezeTime.PropertyChanged -= this.OnPropChanged;
            this.FreezeMessage.PropertyChanged -= this.OnPropChanged;

            FreezeDeadBand.IsEnabled = false;
            FreezePriority.IsEnabled = false;
            FreezeTime.IsEnabled = false;
            FreezeMessage.IsEnabled = false;

            // Same CanPush bracket as in CreateProperty; it only takes effect while the alarm is
            // still enabled on the tag, which OnPropChanged ensures by calling this before
            // clearing the tag flag.
            if (GetFreezeAlarm() != null)
            {
                (GetFreezeAlarm() as IWatchDogAlarm).CanPush = false;
            }
            this.SetChanged("FreezeDeadBand");
            this.SetChanged("FreezeTime");
            this.SetChanged("FreezeMessage");
            this.SetChanged("FreezePriority");
            if (GetFreezeAlarm() != null)
            {
                (GetFreezeAlarm() as IWatchDogAlarm).CanPush = true;
            }
        }

        #region Properties

        /// <summary>
        /// Ativo
        /// </summary>
        [AttributeDisplayName("DisplayName_IsEnabled")]
        [AttributeDescription("Description_IsEnabled")]
        [Order(0)]
        public PropBool IsFreezeEnabled
        {
            get { return this._IsEnabledFreezeAlarm; }
            // Replacing the PropBool writes its value straight into the alarm when one is active.
            // The new object is not subscribed to OnPropChanged here.
            set
            {
                this._IsEnabledFreezeAlarm = value;
                if (this.GetFreezeAlarm() != null)
                {
                    this.GetFreezeAlarm().IsEnabled.ValueBool = value.Value;
                }
                this.SetChanged("IsFreezeEnabled");
            }
        }

        /// <summary>
        /// Declared as IPropertyEnabled because the concrete editor is either the double or the int
        /// variant, depending on the tag type.
        /// </summary>
        [AttributeDisplayName("DisplayName_DeadBand")]
        [AttributeDescription("Description_DeadBand")]
        [Order(1)]
        public IPropertyEnabled FreezeDeadBand
        {
            get { return this._FreezeDeadBand; }
            // The setter casts to the variant matching the tag type; for a double tag the nullable
            // Value is unwrapped with .Value.
            set
            {
                this._FreezeDeadBand = value;
                if (this.GetFreezeAlarm() != null && this.tag.StringType == EnumTagType.TagNumericDouble.ToString())
                {
                    this.GetFreezeAlarm().DeadBand.ValueReal = ((PropEditDouble)(value as PropEditDoubleEnabled)).Value.Value;
                }
                else if (this.GetFreezeAlarm() != null && this.tag.StringType == EnumTagType.TagNumericInt.ToString())
                {
                    this.GetFreezeAlarm().DeadBand.ValueInt = ((PropEditInt)(value as PropEditIntEnabled)).Value;

                }

                this.SetChanged("FreezeDeadBand");
            }
        }

        [AttributeDisplayName("DisplayName_Time")]
        [AttributeDescription("Description_Time")]
        [Order(2)]
        public PropEditIntEnabled FreezeTime
        {
            get { return this._FreezeTime; }
            // Each of these setters stores the editor, copies its value into the alarm when
            // GetFreezeAlarm returns one, and raises PropertyChanged; none of them subscribes the
            // new editor to OnPropChanged.
            set
            {
                this._FreezeTime = value;
                if (GetFreezeAlarm() != null)
                {
                    (GetFreezeAlarm() as IWatchDogAlarm).Time.ValueInt = (value as PropEditInt).Value;
                }
                this.SetChanged("FreezeTime");
            }
        }

        [AttributeDisplayName("DisplayName_Message")]
        [AttributeDescription("Description_Message")]
        public PropEditEnabled FreezeMessage
        {
            get { return this._FreezeMessage as PropEditEnabled; }
            set
            {
                this._FreezeMessage = value as PropEditEnabled;
                if (this.GetFreezeAlarm() != null)
                {
                    (GetFreezeAlarm() as IAlarm).Message.ValueString = value.Text;
                }
                this.SetChanged("FreezeMessage");
            }
        }

        [AttributeDisplayName("DisplayName_Priority")]
        [AttributeDescription("Description_Priority")]
        public PropEditIntEnabled FreezePriority
        {
            get { return this._FreezePriority as PropEditIntEnabled; }
            set
            {
                this._FreezePriority = value as PropEditIntEnabled;
                if (this.GetFreezeAlarm() != null)
                {
                    (this.GetFreezeAlarm() as IAlarm).Priority.ValueInt = (value as PropEditInt).Value;
                }
                this.SetChanged("FreezePriority");
            }
        }


        #endregion

        #region Set Property Backup


        /// <summary>
        /// Returns the tag's freeze alarm only when a tag is bound and its IsFreezeAlarmEnabled
        /// flag is set, otherwise null; the setters, CreateProperty and the callbacks check this
        /// result before touching the alarm.
        /// </summary>
        private IFreezeAlarm GetFreezeAlarm()
        {
            if (this.tag is null) return null;
            if (!this.tag.IsFreezeAlarmEnabled) return null;

            return this.tag.FreezeAlarm;
        }

        /// <summary>
        /// Routes editor change notifications by comparing the sender's reference with each backing
        /// field, so only the editor objects currently held by this instance are recognised.
        /// </summary>
        protected void OnPropChanged(object sender, PropertyChangedEventArgs e)
        {

            // Notifications about IsCommonPropertyEqual from a sub-editor carry no value change,
            // so they are dropped before any write-back.
            if (e.PropertyName == "IsCommonPropertyEqual") return;

            if (sender == this._IsEnabledFreezeAlarm)
            {
                this.SetChanged("IsFreezeEnabled");

                // Enabling sets the tag flag first so that GetFreezeAlarm inside CreateProperty
                // returns the alarm; without that order CreateProperty would neither write values
                // back nor register callbacks.
                if (this.IsFreezeEnabled.Value)
                {
                    if (this.tag != null)
                    {
                        this.tag.IsFreezeAlarmEnabled = true;
                        this.tag.FreezeAlarm.IsEnabled.ValueBool = true;
                    }
                    this.CreateProperty();
                }
                else
                {
                    // If the tag's alarm is already off, nothing is left to disable, so the second
                    // disable is skipped.
                    if (this.tag != null && !this.tag.IsFreezeAlarmEnabled) return;

                    // DisableProperty runs before the tag flag is cleared, while GetFreezeAlarm
                    // can still return the alarm for the CanPush bracket.
                    this.DisableProperty();
                    if (this.tag != null)
                    {
                        this.tag.IsFreezeAlarmEnabled = false;
                        if (this.tag.FreezeAlarm != null)
                        {
                            this.tag.FreezeAlarm.IsEnabled.ValueBool = false;
                        }
                    }
                }

            }
            else if (sender == this._FreezeDeadBand   ) 
            {
                // Example: on a double tag, editing the deadband to 1.2 raises this branch and
                // sets DeadBand.ValueReal to 1.2.
                this.SetChanged("FreezeDeadBand");
                if (GetFreezeAlarm() != null)
                {
                    if (this.tag.StringType == EnumTagType.TagNumericDouble.ToString())
                    {
                        GetFreezeAlarm().DeadBand.ValueReal = (FreezeDeadBand as PropEditDoubleEnabled).Value.Value;
                    }
                    else if (this.tag.StringType == EnumTagType.TagNumericInt.ToString())
                    {
                        GetFreezeAlarm().DeadBand.ValueInt = (FreezeDeadBand as PropEditIntEnabled).Value;
                    }
                }

            }         
            else if (sender == this._FreezeTime)
            {
                // Time, priority and message branches raise their own change notification and copy
                // the editor value into the alarm only while the alarm is active.
                this.SetChanged("FreezeTime");
                if (GetFreezeAlarm() != null)
                {
                    (GetFreezeAlarm() as IWatchDogAlarm).Time.ValueInt = (FreezeTime as PropEditInt).Value;
                }
            }
            else if (sender == this._FreezePriority)
            {
                this.SetChanged("FreezePriority");
                if (GetFreezeAlarm() != null)
                {
                    (GetFreezeAlarm() as IAlarm).Priority.ValueInt = (FreezePriority as PropEditInt).Value;
                }
            }
            else if (sender == this._FreezeMessage)
            {
                this.SetChanged("FreezeMessage");
                if (GetFreezeAlarm() != null)
                {
                    (GetFreezeAlarm() as IAlarm).Message.ValueString = this.FreezeMessage.Text;
                }
            }

        }

        /// <summary>
        /// Callback from the alarm's values, used to copy tag-side changes into the editors. It
        /// returns true in every branch, including when no alarm is active.
        /// </summary>
        private bool OnIsPropertyChanging(ITagProperty property, int index, object value)
        {
            // With the alarm disabled, the change is accepted without any editor being updated.
            if (GetFreezeAlarm() == null) return true;
            if (property == GetFreezeAlarm().IsEnabled)
            {
                if (this.tag.IsFreezeAlarmEnabled)
                    this.IsFreezeEnabled.Value = System.Convert.ToBoolean(value);
            }
            else if (property == GetFreezeAlarm().DeadBand)
            {
                // The incoming value is converted to the deadband's type; Convert.ToInt32 rounds
                // halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
                if (this.tag.StringType == EnumTagType.TagNumericInt.ToString())
                {
                    (FreezeDeadBand as PropEditIntEnabled).Value = System.Convert.ToInt32(value);
                }
                else if (this.tag.StringType == EnumTagType.TagNumericDouble.ToString())
                {
                    (FreezeDeadBand as PropEditDoubleEnabled).Value = System.Convert.ToDouble(value);
                }

            }
            else if (property == (GetFreezeAlarm() as IWatchDogAlarm).Time)
            {
                // Setting the editor value here can in turn raise OnPropChanged, which writes the
                // same value back to the alarm's time.
                FreezeTime.Value = System.Convert.ToInt32(value);
            }

            return true;
        }

        /// <summary>
        /// Callback for changes to the alarm itself; only the "Message" and "Priority" info names
        /// update an editor, any other name is ignored, and it always returns true.
        /// </summary>
        private bool OnIsPropertyAlarmChanging(AbstractAlarm alarm, string info, object value)
        {
            if (info == "Message")
            {
                (FreezeMessage as PropEditEnabled).Text = value.ToString();
            }
            else if (info == "Priority")
            {
                (FreezePriority as PropEditInt).Value = System.Convert.ToInt32(value);
            }

            return true;
        }

        #endregion 

        #region Notify PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Este método é chamado para que o componente interno avise os seus atributos 
        /// ligados do componente externo, que alteraram o seu valor.
        /// </summary>
        /// <param name="prop">proriedade</param>
        protected void SetChanged(string prop)
        {
            // Raised for each editor after a load, write-back or enable toggle, so bound views
            // refresh the matching property.
            if (this.PropertyChanged != null)   this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Any handler with the same method is removed before adding, so a method is never
        /// subscribed twice.
        /// </summary>
        public virtual void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.PropertyChanged != null)
            {
                this.UnregisterOnPropertyChanged(handler);
                this.PropertyChanged += handler;
            }
            else
                this.PropertyChanged += handler;
        }

        public virtual void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.PropertyChanged != null)
            {
                // The invocation list is copied into an array first, so removing handlers inside
                // the loop is safe. Matching is by Method alone, so a handler with the same method
                // on a different target object is removed as well.
                Delegate[] list = this.PropertyChanged.GetInvocationList();
                for (int i = 0; i < list.Length; i++)
                {
                    Delegate target = list[i];
                    if (target.Method == handler.Method)
                        this.PropertyChanged -= (PropertyChangedEventHandler)target;
                }
            }
        }
        #endregion

        #region Notify PropertyChanging

        public event PropertyChangingEventHandler PropertyChanging;

        protected void SetChanging(string prop)
        {
            if (this.PropertyChanging != null) this.PropertyChanging(this, new PropertyChangingEventArgs(prop));
        }

        /// <summary>
        /// Same de-duplicating subscription scheme as RegisterOnPropertyChanged, applied to
        /// PropertyChanging.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (this.PropertyChanging != null)
            {
                this.UnregisterOnPropertyChanging(handler);
                this.PropertyChanging += handler;
            }
            else
                this.PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (this.PropertyChanging != null)
            {
                Delegate[] list = this.PropertyChanging.GetInvocationList();
                for (int i = 0; i < list.Length; i++)
                {
                    Delegate target = list[i];
                    if (target.Method == handler.Method)
                        this.PropertyChanging -= (PropertyChangingEventHandler)target;
                }
            }
        }

        #endregion

        #region Clone


        /// <summary>
        /// Builds a new instance of the runtime type through its parameterless constructor and
        /// assigns clones of the five sub-properties. The copy has no tag, so GetFreezeAlarm
        /// returns null and its setters only store the editors and raise PropertyChanged.
        /// </summary>
        public object Clone()
        {
            var copy = System.Activator.CreateInstance(this.GetType()) as TPropertyFreezeAlarm;

            copy.IsFreezeEnabled = this.IsFreezeEnabled.Clone() as PropBool;
            copy.FreezeDeadBand = (this.FreezeDeadBand as ICloneable).Clone() as IPropertyEnabled;
            copy.FreezeTime = (this.FreezeTime as PropEditInt).Clone() as PropEditIntEnabled;
            copy.FreezeMessage = (this.FreezeMessage as PropEdit).Clone() as PropEditEnabled;
            copy.FreezePriority = (this.FreezePriority as PropEditInt).Clone() as PropEditIntEnabled;

            return copy;
        }

        #endregion


        #region Attributes

        /// <summary>
        /// Valor de mudança de estado ativo.
        /// </summary>
        private PropBool _IsEnabledFreezeAlarm;

        /// <summary>
        /// FreezeDeadBand valeu for mudança de estado.
        /// </summary>
        private IPropertyEnabled _FreezeDeadBand = null;

        /// <summary>
        /// tempo para descongelar o valor copy.
        /// </summary>
        private PropEditIntEnabled _FreezeTime;

        /// <summary>
        /// Mensagem do Alarme.
        /// </summary>
        private PropEditEnabled _FreezeMessage; 

        /// <summary>
        /// prioridade de mudança de estado.
        /// </summary>
        private PropEditIntEnabled _FreezePriority;

        /// <summary>
        /// Set only by the tag constructor; when it is null, CreateProperty does nothing and
        /// GetFreezeAlarm returns null.
        /// </summary>
        private Kernel.Tag.ITagNumeric tag = null;


        #endregion 

        #region Arquivo Layout 
        /// <summary>
        /// Hidden from the property browser; the getter always returns null and the setter discards
        /// the value.
        /// </summary>
        [System.ComponentModel.BrowsableAttribute(false)]
        public string LayoutValue
        {
            get { return null; }
            set { }
        }
        #endregion

        /// <summary>
        /// Works as an equality test rather than an ordering: it returns 0 only when all five
        /// sub-properties compare as 0, and 1 in every other case, including a null or foreign
        /// object; it never returns -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            TPropertyFreezeAlarm dt = obj as TPropertyFreezeAlarm;
            if (dt == null)
                return 1;

            if (this.IsFreezeEnabled.CompareTo(dt.IsFreezeEnabled) == 0 &&
                this.FreezeMessage.CompareTo(dt.FreezeMessage) == 0  &&
                this.FreezeTime.CompareTo(dt.FreezeTime) == 0 &&
                (this.FreezeDeadBand as IComparable).CompareTo(dt.FreezeDeadBand) == 0 &&
                this.FreezePriority.CompareTo(dt.FreezePriority) == 0 )
                return 0;

            return 1;
        }

        /// <summary>
        /// Imlementado pela interface ICommonTagProperty
        /// </summary>
        /// <param name="newValue"></param>
        /// <param name="propertyName"></param>
        public virtual void SetValue(object newValue, string propertyName)
        {
            // Copies one named sub-value from another instance, ignoring anything that is not a
            // TPropertyFreezeAlarm; unknown property names leave the instance unchanged.
            TPropertyFreezeAlarm myNewValue = newValue as TPropertyFreezeAlarm;
            if (myNewValue == null)
                return;

            if (propertyName == nameof(this.IsFreezeEnabled))
            {
                this.IsFreezeEnabled.SetValue(myNewValue.IsFreezeEnabled, "Value");
            }
            else if (propertyName == nameof(this.FreezeDeadBand))
            {
                // The deadband is copied through the numeric editor matching the tag type, so this
                // branch depends on a bound tag.
                if (tag.StringType == EnumTagType.TagNumericDouble.ToString())
                {
                    (this.FreezeDeadBand as PropEditDouble).SetValue(myNewValue.FreezeDeadBand, "Value");
                }
                else if (tag.StringType == EnumTagType.TagNumericInt.ToString())
                {
                    (this.FreezeDeadBand as PropEditInt).SetValue(myNewValue.FreezeDeadBand, "Value");
                }
            }
            else if (propertyName == nameof(this.FreezeTime))
            {
                this.FreezeTime.SetValue(myNewValue.FreezeTime, "Value");
            }
            else if (propertyName == nameof(this.FreezePriority))
            {
                this.FreezePriority.SetValue(myNewValue.FreezePriority, "Value");
            }
            else if (propertyName == nameof(this.FreezeMessage))
            {
                // The message editor is copied through its "Text" value, while the numeric and
                // boolean editors use "Value".
                this.FreezeMessage.SetValue(myNewValue.FreezeMessage, "Text");
            }
        }


        #region ICommonTagProperty Members

        /// <summary>
        /// Starts true; a notification is raised only when the value actually changes.
        /// </summary>
        private bool _IsCommonPropertyEqual = true;
        /// <summary>
        /// Indica se a propriedade está comum a outro obejto que a utiliza.
        /// </summary>
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get { return _IsCommonPropertyEqual; }
            set
            {
                if (_IsCommonPropertyEqual !=value)
                {
                    _IsCommonPropertyEqual = value;
                    this.SetChanged(nameof(IsCommonPropertyEqual));
                }
            }
        }

        /// <summary>
        /// Plain flag with no change notification.
        /// </summary>
        private bool _IsSampleProperty = false;
        /// <summary>
        /// Utilizado sem Treeview, Indica se valores de propriedades de Várias Telas.
        /// </summary>
        [Browsable(false)]
        public virtual bool IsSampleProperty
        {
            get { return _IsSampleProperty; }
            set
            {
                _IsSampleProperty = value;
            }
        }

        #endregion

        /// <summary>
        /// Uses reflection to list public properties whose type is IPropertyEnabled or implements
        /// it, so the editor properties are listed by name.
        /// </summary>
        public List<string> GetPropertiesNamesToEnabled()
        {
            var properties = (from property in GetType().GetProperties().Cast<PropertyInfo>()
                              where property.PropertyType == typeof(IPropertyEnabled) || property.PropertyType.GetInterfaces().Contains(typeof(IPropertyEnabled))
                              select property.Name);
            return properties.ToList();
        }

        /// <summary>
        /// Returns the name of the single public PropBool property when exactly one exists,
        /// otherwise an empty string.
        /// </summary>
        public virtual string GetIsEnabledPropertyName()
        {
            var properties = (from property in GetType().GetProperties().Cast<PropertyInfo>()
                              where property.PropertyType == typeof(PropBool)
                              select property.Name); ;
            var names = properties.Select(x => x).ToList();

            if (names.Count == 1)
            {
                return names[0];
            }

            return "";
        }

        #region Enabled Properties

        /// <summary>
        /// Hidden from the browser; reads and writes the freeze flag's value.
        /// </summary>
        [Browsable(false)]
        public bool IsEnabled
        {

            get
            {
                return this.IsFreezeEnabled.Value;
            }
            // Besides setting the flag, the setter directly enables or disables the four editors,
            // so their state matches the flag even where no change notification passes through
            // OnPropChanged.
            set
            {
                this.IsFreezeEnabled.Value = value;

                if (this.IsFreezeEnabled.Value)
                {
                    this.FreezeMessage.IsEnabled = true;
                    this.FreezeTime.IsEnabled = true;
                    this.FreezePriority.IsEnabled = true;
                    this.FreezeDeadBand.IsEnabled = true;

                }
                else
                {
                    this.FreezeMessage.IsEnabled = false;
                    this.FreezeTime.IsEnabled = false;
                    this.FreezePriority.IsEnabled = false;
                    this.FreezeDeadBand.IsEnabled = false;
                }
            }
        }
        #endregion

        #region IDisposable Support
        /// <summary>
        /// Releases managed resources and tells the runtime not to run a finalizer for this object.
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposedValue = false; // Para detectar chamadas redundantes

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes repeated Dispose calls do nothing after the first.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Removie os escutes para não terem memory leak

                    if (GetFreezeAlarm() != null)
                    {
                        // The callbacks registered in CreateProperty are removed here, but only
                        // while the alarm is active, since GetFreezeAlarm returns null otherwise.
                        GetFreezeAlarm().IsEnabled.UnregisterOnChanging(OnIsPropertyChanging);
                        GetFreezeAlarm().DeadBand.UnregisterOnChanging(OnIsPropertyChanging);
                        (GetFreezeAlarm() as IWatchDogAlarm).Time.UnregisterOnChanging(OnIsPropertyChanging);
                        (GetFreezeAlarm() as IAlarm).UnregisterOnChanged(OnIsPropertyAlarmChanging);
                    }

                    (this.FreezeTime as INotifyPropertyChanged).PropertyChanged -= OnPropChanged;

                    FreezeMessage.PropertyChanged -= OnPropChanged;
                    FreezePriority.PropertyChanged -= OnPropChanged;
                    (FreezeDeadBand as INotifyPropertyChanged).PropertyChanged -= OnPropChanged; 

                    // Remove as referências dos atributos para serem dispostos

                    IsFreezeEnabled.Dispose();
                    // Each sub-editor is disposed and its field cleared, so later calls on this
                    // instance reach null fields.
                    _IsEnabledFreezeAlarm = null;
                    (FreezeDeadBand as IDisposable).Dispose();
                    _FreezeDeadBand = null;
                    FreezeMessage.Dispose();
                    _FreezeMessage = null;
                    FreezePriority.Dispose();
                    _FreezePriority = null;


                }
                disposedValue = true;
            }
        }
        #endregion IDisposable Support
    }

}
