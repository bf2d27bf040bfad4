/*
 * Edits a numeric tag's deviation alarm through five editor objects: an on/off flag, the allowed
 * variance, the return time, the message and the priority. Edits flow both ways. Changes raised by
 * the editors reach DeviationPropertyChanged, which writes them into the tag's alarm. Changing and
 * changed callbacks registered on the alarm copy tag-side values back into the editors. Every
 * write to the alarm goes through EAlarmDeviation, which is null unless a tag is present and its
 * deviation flag is on. So turning the flag on must set the tag's flag first and then run
 * SetDefaultContent to build, sync and subscribe the editors; turning it off runs ClearContent,
 * and Dispose detaches the alarm callbacks and releases the editors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using ConfigSuite.AttributeHelper;
using Editors.PropertyObjects;
using Kernel;
using Kernel.Alarm;
using Kernel.Tag;

namespace TagsEditor.PropertyObjects
{
    /// <summary>Соответствует свойству тега типа <see cref="PropParameterGroup"/>, детализирующему уставку аварии</summary>
    public class TPropertyDeviationAlarm : INotifyPropertyChanged, IEnabledProperties, ICloneable, IComparable, ICommonTagProperty, IDisposable
    {
        /// <summary>
        /// Tag whose deviation alarm is edited; it stays null when the object is built with the
        /// parameterless constructor, and then SetDefaultContent returns at once and no alarm is
        /// ever reached.
        /// </summary>
        private ITagNumeric oTag;
        /// <summary>Включен ли контроль по девиации</summary>
        private PropBool pbIsEnabled;
        /// <summary>Текущее значение девиации</summary>
        private IPropertyEnabled pedVariance;
        /// <summary>Время возврата </summary>
        private PropEditIntEnabled peiTimeToLevelUp;
        /// <summary>Сообщение, выдаваемое при аварии </summary>
        private PropEditEnabled peMessage;
        /// <summary>Приоритет </summary>
        private PropEditIntEnabled peiPriority;

        [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_IsEnabled")]
        [ConfigSuite.AttributeHelper.AttributeDescription("Description_IsEnabled")]
        [OrderAttribute(0)]
        /// <summary>Свойство входящее в подсвойства группы, соответствующее включению аварии девиации</summary>
        public PropBool IsDeviationEnabled
        {
            get
            {
                return this.pbIsEnabled;
            }
            set
            {
                this.pbIsEnabled = value;
                // Guarded because EAlarmDeviation is null while the tag's deviation flag is off;
                // the new editor is still stored and announced to listeners.
                if (this.EAlarmDeviation != null)
                    EAlarmDeviation.IsEnabled.ValueBool = value.Value;
                SetChanged("IsDeviationEnabled");
            }
        }

        [OrderAttribute(1)]
        /// <summary>Свойство входящее в подсвойства группы. соответствующее включению аварии девиации</summary>
        [AttributeDescription("Description_Variance")]
        [AttributeDisplayName("DisplayName_Variance")]
        public IPropertyEnabled DeviationVariance
        {
            get
            {
                return this.pedVariance;
            }
            set
            {
                this.pedVariance = value;
                // The runtime type of value must match the tag type: a PropEditInt for an Integer
                // tag, a PropEditDouble for a Float tag. For any other tag type nothing reaches
                // the alarm, but the editor is still stored and the change is still raised.
                if (oTag.StringType == EnumTagType.Integer.ToString())
                {
                    if (EAlarmDeviation != null)
                        this.EAlarmDeviation.Variance.ValueInt = (value as PropEditInt).Value;
                }
                else if (oTag.StringType == EnumTagType.Float.ToString())
                {
                    if (EAlarmDeviation != null)
                        this.EAlarmDeviation.Variance.ValueReal = (value as PropEditDouble).Value.Value;
                }
                SetChanged("DeviationVariance");
            }
        }

        /// <summary>Свойство входящее в подсвойства группы, соответствующее включению аварии девиации</summary>
        [AttributeDisplayName("DisplayName_TimeToLevelUp")]
        [AttributeDescription("Description_TimeToLevelUp")]
        [OrderAttribute(2)]
        public PropEditIntEnabled DeviationTimeToLevelUp
        {
            get
            {
                return this.peiTimeToLevelUp;
            }
            set
            {
                // Same pattern as the other setters: store the editor, copy its value into the
                // alarm's TimeToLevelUp when the alarm is reachable, then notify.
                this.peiTimeToLevelUp = value;
                if (this.EAlarmDeviation != null)
                    this.EAlarmDeviation.TimeToLevelUp.ValueInt = value.Value;
                SetChanged("DeviationTimeToLevelUp");
            }
        }

        /// <summary>Сообщение, выдаваемое при аварии включения</summary>
        [AttributeDisplayName("DisplayName_Message")]
        [AttributeDescription("Description_Message")]
        public PropEditEnabled DeviationMessage
        {
            get
            {
                return this.peMessage;
            }
            set
            {
                this.peMessage = value;
                // The editor's Text becomes the alarm's Message string.
                if (this.EAlarmDeviation != null)
                    EAlarmDeviation.Message.ValueString = value.Text;
                SetChanged("DeviationMessage");
            }
        }

        /// <summary>Свойство входящее в подсвойства группы, соответствующее включению аварии девиации</summary>
        [AttributeDisplayName("DisplayName_Priority")]
        [AttributeDescription("Description_Priority")]
        public PropEditIntEnabled DeviationPriority
        {
            get
            {
                return this.peiPriority;
            }
            set
            {
                // Priority is copied as an int into the alarm's Priority when the alarm is
                // reachable.
                this.peiPriority = value;
                if (this.EAlarmDeviation != null)
                    EAlarmDeviation.Priority.ValueInt = value.Value;
                SetChanged("DeviationPriority");
            }
        }

        /// <summary>Конструктор</summary>
        public TPropertyDeviationAlarm()
        {
            // Without a tag, SetDefaultContent returns at once, so only the flag editor exists
            // after this constructor; the other editors arrive through the setters, which is how
            // Clone fills its copy.
            this.IsCommonPropertyEqual = true;
            this.pbIsEnabled = new PropBool();
            // This subscription lets a toggle of the flag reach DeviationPropertyChanged, which
            // switches the alarm on or off.
            this.pbIsEnabled.PropertyChanged += DeviationPropertyChanged;

            this.SetDefaultContent();
        }

        /// <summary>Конструктор</summary>
        /// <param name="tag">Тег в свойствах которого будут производиться изменения</param>
        public TPropertyDeviationAlarm(ITagNumeric tag)
        {
            this.IsCommonPropertyEqual = true;
            // A null tag throws ArgumentException with the message "tag".
            this.oTag = tag ?? throw new ArgumentException(@"tag");

            // The flag starts from the alarm's IsEnabled only when the tag's deviation flag is
            // already on, because EAlarmDeviation is null otherwise; in that case the flag keeps
            // PropBool's default.
            if (this.oTag.IsDeviationAlarmEnabled)
                this.pbIsEnabled = new PropBool() { Value = EAlarmDeviation.IsEnabled.ValueBool };
            else
                this.pbIsEnabled = new PropBool();

            this.pbIsEnabled.PropertyChanged += DeviationPropertyChanged;

            // SetDefaultContent needs oTag and pbIsEnabled set first, since it reads the tag type
            // and the flag's Value.
            this.SetDefaultContent();
        }

        /// <summary> Установка значений по умолчанию</summary>
        private void SetDefaultContent()
        {
            if (this.oTag == null)
                return;

            // The variance editor type follows the tag type, e.g. an Integer tag gets a
            // PropEditIntEnabled and a Float tag a PropEditDoubleEnabled.
            if (this.pedVariance == null)
            {
                if (oTag.StringType == EnumTagType.Integer.ToString())
                    this.pedVariance = new PropEditIntEnabled();
                else if (oTag.StringType == EnumTagType.Float.ToString())
                    this.pedVariance = new PropEditDoubleEnabled();
                // The new variance editor takes the alarm's value only when the alarm is
                // reachable; otherwise it keeps its default.
                if (this.EAlarmDeviation != null)
                {
                    if (oTag.StringType == EnumTagType.Integer.ToString())
                        ((PropEditIntEnabled)this.pedVariance).Value = this.EAlarmDeviation.Variance.ValueInt;
                    else if (oTag.StringType == EnumTagType.Float.ToString())
                        ((PropEditDoubleEnabled)this.pedVariance).Value = this.EAlarmDeviation.Variance.ValueReal;
                }
            }

            // A new editor reads from the alarm, while an existing editor pushes its value into
            // the alarm. For example, a return time of 30 kept while the flag was off is written
            // into TimeToLevelUp when the flag is turned on and this method runs again, since
            // ClearContent leaves the editors in place.
            if (this.peiTimeToLevelUp == null)
            {
                this.peiTimeToLevelUp = new PropEditIntEnabled();
                if (this.EAlarmDeviation != null && this.EAlarmDeviation.TimeToLevelUp != null)
                    peiTimeToLevelUp.Value = this.EAlarmDeviation.TimeToLevelUp.ValueInt;
            }
            else if (this.EAlarmDeviation != null && this.EAlarmDeviation.TimeToLevelUp != null)
                this.EAlarmDeviation.TimeToLevelUp.ValueInt = peiTimeToLevelUp.Value;

            // Priority follows the same rule: create and read from the alarm, or push an existing
            // value into it.
            if (this.peiPriority == null)
            {
                this.peiPriority = new PropEditIntEnabled();
                if (this.EAlarmDeviation != null && EAlarmDeviation.Priority != null)
                    peiPriority.Value = EAlarmDeviation.Priority.ValueInt;
            }
            else if (this.EAlarmDeviation != null && EAlarmDeviation.Priority != null)
                EAlarmDeviation.Priority.ValueInt = peiPriority.Value;

            // Both branches set AcceptReservedWords, so a message editor supplied through the
            // setter gets the flag as well.
            if (this.peMessage == null)
            {
                this.peMessage = new PropEditEnabled() { AcceptReservedWords = true };
                if (this.EAlarmDeviation != null && EAlarmDeviation.Message != null)
                    this.peMessage.Text = EAlarmDeviation.Message.ValueString;
            }
            else
            {
                this.peMessage.AcceptReservedWords = true;
                if (this.EAlarmDeviation != null && EAlarmDeviation.Message != null)
                    EAlarmDeviation.Message.ValueString = this.peMessage.Text;
            }

            (this.pedVariance as INotifyPropertyChanged).PropertyChanged += DeviationPropertyChanged;
            // Together with the variance subscription just above, every editor's change is routed
            // to DeviationPropertyChanged, which tells them apart by sender.
            this.peiPriority.PropertyChanged += DeviationPropertyChanged;
            this.peiTimeToLevelUp.PropertyChanged += DeviationPropertyChanged;
            ((System.ComponentModel.INotifyPropertyChanged)(object)this.peMessage).PropertyChanged += DeviationPropertyChanged;

            if (this.EAlarmDeviation != null)
            {
                // Tag-side changes to Variance, TimeToLevelUp and IsEnabled call
                // TagPropertyChanging, and changes reported by the alarm itself call
                // OnChangedAlarmHandler, which handles Priority and Message.
                this.EAlarmDeviation.Variance.RegisterOnChanging(TagPropertyChanging);
                this.EAlarmDeviation.TimeToLevelUp.RegisterOnChanging(TagPropertyChanging);
                EAlarmDeviation.IsEnabled.RegisterOnChanging(TagPropertyChanging);
                EAlarmDeviation.RegisterOnChanged(OnChangedAlarmHandler);
            }

            // All four sub-editors follow the flag: editable when it is on, locked when it is off.
            if (this.pbIsEnabled.Value)
            {
                this.peMessage.IsEnabled = true;
                this.peiPriority.IsEnabled = true;
                this.peiTimeToLevelUp.IsEnabled = true;
                this.pedVariance.IsEnabled = true;
            }
            else
            {
                this.peMessage.IsEnabled = false;
                this.peiPriority.IsEnabled = false;
                this.peiTimeToLevelUp.IsEnabled = false;
                this.pedVariance.IsEnabled = false;
            }

            // The alarm's CanPush is cleared while the four names are raised and set again
            // afterwards; it is touched only when the alarm is reachable.
            if (this.EAlarmDeviation != null)
                this.EAlarmDeviation.CanPush = false;
            SetChanged("DeviationVariance");
            SetChanged("DeviationTimeToLevelUp");
            SetChanged("DeviationMessage");
            SetChanged("DeviationPriority");
            if (this.EAlarmDeviation != null)
                this.EAlarmDeviation.CanPush = true;
        }

        /// <summary>Отключение редактирования подсвойств аварии девиации</summary>
        private void ClearContent()
        {
            (this.pedVariance as INotifyPropertyChanged).PropertyChanged -= DeviationPropertyChanged;
            // After unsubscribing, changes raised by these editors, including any from the locking
            // below, no longer reach DeviationPropertyChanged; the editors keep their values for a
            // later re-enable.
            this.peiPriority.PropertyChanged -= DeviationPropertyChanged;
            this.peiTimeToLevelUp.PropertyChanged -= DeviationPropertyChanged;
            ((System.ComponentModel.INotifyPropertyChanged)(object)this.peMessage).PropertyChanged -= DeviationPropertyChanged;

            this.pedVariance.IsEnabled = false;
            this.peiPriority.IsEnabled = false;
            this.peiTimeToLevelUp.IsEnabled = false;
            this.peMessage.IsEnabled = false;

            // The alarm is still reachable here because DeviationPropertyChanged clears the tag's
            // flag only after calling this method.
            if (this.EAlarmDeviation != null)
                this.EAlarmDeviation.CanPush = false;
            SetChanged("DeviationVariance");
            SetChanged("DeviationTimeToLevelUp");
            SetChanged("DeviationMessage");
            SetChanged("DeviationPriority");
            if (this.EAlarmDeviation != null)
                this.EAlarmDeviation.CanPush = true;
        }

        /// <summary>
        /// Обработчик события изменения значимых свойств тега
        /// </summary>
        /// <param name="sender">Объект источник сообщения</param>
        /// <param name="propertyEventArgs">Параметры события</param>
        private void DeviationPropertyChanged(object sender, PropertyChangedEventArgs propertyEventArgs)
        {
            // Child editors may report IsCommonPropertyEqual; that name carries no value edit and
            // is skipped.
            if (propertyEventArgs.PropertyName == "IsCommonPropertyEqual")
                return;
            // Dispatch is by reference equality with the current editor fields.
            if (sender == pbIsEnabled)
            {
                SetChanged("IsDeviationEnabled");
                if (pbIsEnabled.Value)
                {
                    if (oTag != null)
                    {
                        // The tag's flag is set before SetDefaultContent so that EAlarmDeviation
                        // turns non-null and the editors can read from or push into the alarm; the
                        // tag must therefore supply a DeviationAlarm once the flag is set.
                        oTag.IsDeviationAlarmEnabled = true;
                        oTag.DeviationAlarm.IsEnabled.ValueBool = true;
                    }
                    SetDefaultContent();
                }
                else
                {
                    // ClearContent runs while the tag's flag is still on, so its CanPush handling
                    // still reaches the alarm; afterwards the alarm's own IsEnabled is set false
                    // if the tag still exposes an alarm.
                    ClearContent();
                    if (oTag != null)
                    {
                        oTag.IsDeviationAlarmEnabled = false;
                        if (oTag.DeviationAlarm != null)
                            oTag.DeviationAlarm.IsEnabled.ValueBool = false;
                    }
                }
            }
            else if (sender == pedVariance)
            {
                SetChanged("DeviationVariance");
                // For an Integer tag, entering 5 writes 5 into Variance.ValueInt; for a Float tag
                // the double value goes to ValueReal instead.
                if (EAlarmDeviation != null)
                {
                    if (oTag.StringType == EnumTagType.Integer.ToString())
                        EAlarmDeviation.Variance.ValueInt = ((PropEditIntEnabled)pedVariance).Value;
                    else if (oTag.StringType == EnumTagType.Float.ToString())
                        EAlarmDeviation.Variance.ValueReal = ((PropEditDoubleEnabled)pedVariance).Value.Value;
                }
            }
            else if (sender == peiTimeToLevelUp)
            {
                SetChanged("DeviationTimeToLevelUp");
                if (EAlarmDeviation != null)
                    EAlarmDeviation.TimeToLevelUp.ValueInt = peiTimeToLevelUp.Value;
            }
            else if (sender == peiPriority)
            {
                SetChanged("DeviationPriority");
                if (EAlarmDeviation != null)
                    EAlarmDeviation.Priority.ValueInt = peiPriority.Value;
            }
            else if (sender == peMessage)
            {
                SetChanged("DeviationMessage");
                if (EAlarmDeviation != null)
                    EAlarmDeviation.Message.ValueString = peMessage.Text;
            }
        }

        /// <summary>
        /// Copies values changed on the alarm into the editors: Priority goes through
        /// Convert.ToInt32, so a boxed 3 or the string "3" both give 3, and Message goes through
        /// ToString. Other names are ignored, and true is returned in every case.
        /// </summary>
        private bool OnChangedAlarmHandler(AbstractAlarm initiator, string propertyName, object newValue)
        {
            switch (propertyName)
            {
                case "Priority":
                    peiPriority.Value = Convert.ToInt32(newValue);
                    break;
                case "Message":
                    peMessage.Text = newValue.ToString();
                    break;
            }
            return true;
        }

        /// <summary>Обработчик события изменения значимых свойств тега</summary>
        /// <param name="sender">Объект источник сообщения</param>
        /// <param name="propertyName">Свойство тега</param>
        /// <param name="value">Значимое свойство тега</param>
        private bool TagPropertyChanging(ITagProperty sender, int propertyName, object value)
        {
            // Receives the incoming value of a tag-side alarm property and puts it into the
            // matching editor so the editors show the tag's state. Returns true on every path,
            // including when the alarm is unreachable.
            if (this.EAlarmDeviation == null)
                return true;
            // The flag converts with Convert.ToBoolean, so a boxed false or the string "False"
            // gives false. For an Integer tag the variance goes through Convert.ToInt32, which
            // rounds half to even, so 2.5 becomes 2; for a Float tag it is kept as 2.5.
            if (sender == EAlarmDeviation.IsEnabled)
                this.pbIsEnabled.Value = Convert.ToBoolean(value);
            else if (sender == this.EAlarmDeviation.Variance)
            {
                if (oTag.StringType == EnumTagType.Integer.ToString())
                    ((PropEditIntEnabled)this.pedVariance).Value = Convert.ToInt32(value);
                else if (oTag.StringType == EnumTagType.Float.ToString())
                    ((PropEditDoubleEnabled)this.pedVariance).Value = Convert.ToDouble(value);
            }
            else if (sender == this.EAlarmDeviation.TimeToLevelUp)
                peiTimeToLevelUp.Value = Convert.ToInt32(value);
            return true;
        }

        /// <summary> Ссылка на объект аварии девиация</summary>
        private IDeviationAlarm EAlarmDeviation
        {
            // Null when there is no tag or the tag's deviation flag is off, even if the tag still
            // holds an alarm object; every write path checks this before touching the alarm.
            get
            {
                if (oTag == null) return null;
                if (!oTag.IsDeviationAlarmEnabled) return null;
                return this.oTag.DeviationAlarm;
            }
        }

        #region ICloneable Members
        /// <summary>Создает копию данного объекта</summary>
        /// <returns>Копия данного объекта</returns>
        public object Clone()
        {
            // The copy is built by the parameterless constructor of the runtime type, so it
            // carries no tag; each editor is cloned separately and assigned through the public
            // setters.
            TPropertyDeviationAlarm temp = (TPropertyDeviationAlarm)Activator.CreateInstance(this.GetType());
            temp.IsDeviationEnabled = this.IsDeviationEnabled.Clone() as PropBool;
            temp.DeviationVariance = (this.DeviationVariance as ICloneable).Clone() as IPropertyEnabled;
            temp.DeviationTimeToLevelUp = DeviationTimeToLevelUp.Clone() as PropEditIntEnabled;
            temp.DeviationMessage = DeviationMessage.Clone() as PropEditEnabled;
            temp.DeviationPriority = DeviationPriority.Clone() as PropEditIntEnabled;
            return temp;
        }
        #endregion

        #region IComparable Members
        /// <summary>    Реализация интерфейса IComparable    </summary>
        public int CompareTo(object obj)
        {
            // Acts as an equality test: 0 only when all five editors compare equal, otherwise 1,
            // including for an object of another type; -1 is never returned. Each comparison is
            // called on the other object's editor with this object's editor as argument.
            if (!(obj is TPropertyDeviationAlarm temp))
                return 1;
            if (temp.IsDeviationEnabled.CompareTo(this.IsDeviationEnabled) == 0)
                if (temp.DeviationPriority.CompareTo(this.DeviationPriority) == 0)
                    if (((IComparable)temp.DeviationVariance).CompareTo(this.DeviationVariance) == 0)
                        if (temp.DeviationMessage.CompareTo(this.DeviationMessage) == 0)
                            if (temp.DeviationTimeToLevelUp.CompareTo(this.DeviationTimeToLevelUp) == 0)
                                return 0;

            return 1;
        }
        #endregion

        #region INotifyPropertyChanged
        /// <summary>
        /// Используются для сохранения и восстановления состояния объекта
        /// </summary>
        [BrowsableAttribute(false)]
        public string LayoutValue { get { return null; } set { /** do nothing **/ } }
        
        /// <summary>
        /// Backing delegate for PropertyChanged; SetChanged and the register and unregister methods
        /// use it directly.
        /// </summary>
        private PropertyChangedEventHandler propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Lock-free add: the handler is combined with a snapshot of the field, and
                // CompareExchange installs the result only if the field still holds that snapshot.
                // If another thread changed the field in between, the loop retries with the newer
                // value, so a concurrent subscription is not lost.
                PropertyChangedEventHandler oldHandler;
                PropertyChangedEventHandler currentHandler = this.propertyChanged;
                do
                {
                    oldHandler = currentHandler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)System.Delegate.Combine(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, newHandler, oldHandler);
                } while (currentHandler != (object)oldHandler);
            }
            remove
            {
                // Removal uses the same compare-and-retry loop with Delegate.Remove.
                PropertyChangedEventHandler oldHandler;
                PropertyChangedEventHandler currentHandler = this.propertyChanged;
                do
                {
                    oldHandler = currentHandler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)System.Delegate.Remove(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, newHandler, oldHandler);
                } while (currentHandler != (object)oldHandler);
            }
        }


        /// <summary>
        /// Raises PropertyChanged with this object as sender; without subscribers nothing happens.
        /// </summary>
        protected void SetChanged(string prop)
        {
            if (this.propertyChanged != null)
                this.propertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>Registration eventHander PropertyChanged</summary>
        public virtual void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Keeps at most one subscription per handler method. Existing entries whose Method
            // equals the handler's are removed first, even if they belong to another target
            // instance, and then the handler is added once. Both methods use += and -= on the
            // field directly rather than the compare-and-retry accessors.
            if (this.propertyChanged == null)
                this.propertyChanged += handler;
            else
            {
                this.UnregisterOnPropertyChanged(handler);
                this.propertyChanged += handler;
            }
        }

        /// <summary>Unregistration eventHander PropertyChanged</summary>
        public virtual void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.propertyChanged == null)
                return;
            // The invocation list is a snapshot array, so removing entries inside the loop does
            // not change the array being walked.
            Delegate[] eventHandlers = this.propertyChanged.GetInvocationList();
            Delegate currentEventHandler;
            for (int i = 0; i < eventHandlers.Length; i++)
            {
                currentEventHandler = eventHandlers[i];
                if (currentEventHandler.Method == handler.Method)
                    this.propertyChanged -= (PropertyChangedEventHandler)currentEventHandler;
            }
        }

        /// <summary>
        /// Backing delegate for PropertyChanging, handled like propertyChanged.
        /// </summary>
        private PropertyChangingEventHandler propertyChanging;
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler oldHandler;
                PropertyChangingEventHandler currentHandler = this.propertyChanging;
                do
                {
                    oldHandler = currentHandler;
                    PropertyChangingEventHandler newHandler = (PropertyChangingEventHandler)System.Delegate.Combine(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref this.propertyChanging, newHandler, oldHandler);
                } while (currentHandler != (object)oldHandler);
            }
            remove
            {
                PropertyChangingEventHandler oldHandler;
                PropertyChangingEventHandler currentHandler = this.propertyChanging;
                do
                {
                    oldHandler = currentHandler;
                    PropertyChangingEventHandler newHandler = (PropertyChangingEventHandler)System.Delegate.Remove(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref this.propertyChanging, newHandler, oldHandler);
                } while (currentHandler != (object)oldHandler);
            }
        }

        /// <summary>
        /// Raises PropertyChanging with this object as sender when there are subscribers.
        /// </summary>
        protected void SetChanging(string prop)
        {
            if (this.propertyChanging != null)
                this.propertyChanging(this, new PropertyChangingEventArgs(prop));
        }

        /// <summary>Registration eventHander PropertyChanging</summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Unlike RegisterOnPropertyChanged, this replaces only the first entry whose Method
            // matches and then stops, so with two earlier matching entries the second one stays.
            // With no match, or no subscribers at all, the handler is simply added.
            Delegate[] eventHandlers;
            if (this.propertyChanging != null)
            {
                eventHandlers = this.propertyChanging.GetInvocationList();
            }
            else
            {
                this.propertyChanging += handler;
                return;
            }
            for (int i = 0; i < eventHandlers.Length; i++)
            {
                Delegate currentEventHandler = eventHandlers[i];
                if (currentEventHandler.Method == handler.Method)
                {
                    this.propertyChanging -= (PropertyChangingEventHandler)currentEventHandler;
                    this.propertyChanging += handler;
                    return;
                }
            }
            this.propertyChanging += handler;
        }

        /// <summary>Unregistration eventHander PropertyChanging</summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (this.propertyChanging == null)
                return;
            // Every entry whose Method matches is removed, whatever its target.
            Delegate[] eventHandlers = this.propertyChanging.GetInvocationList();
            Delegate currentEventHandler;
            for (int i = 0; i < eventHandlers.Length; i++)
            {
                currentEventHandler = eventHandlers[i];
                if (currentEventHandler.Method == handler.Method)
                {
                    this.propertyChanging -= (PropertyChangingEventHandler)currentEventHandler;
                }
            }
        }
        #endregion

        #region ICommonTagProperty, ISampleProperty, ITagPropertyValueSetter
        /// <summary>Установка значения свойства по значению свойства другого объекта</summary>
        /// <param name="newValue">Объект источник значения</param>
        /// <param name="propertyName">Имя свойства</param>
        public virtual void SetValue(object newValue, string propertyName)
        {
            // Copies one sub-property from another instance of this class; each branch delegates
            // to the editor's own SetValue with the inner property name "Value" or "Text".
            TPropertyDeviationAlarm temp = newValue as TPropertyDeviationAlarm;
            if (temp == null)
                return;
            // Keys are compared exactly. A source that is not this class, or an unknown key,
            // leaves everything unchanged. The return time is copied under the key
            // "DeviationTime" or its property name.
            if (propertyName == "IsDeviationEnabled")
                this.pbIsEnabled.SetValue(temp.pbIsEnabled, "Value");
            else if (propertyName == "DeviationTime" || propertyName == "DeviationTimeToLevelUp")
                peiTimeToLevelUp.SetValue(temp.peiTimeToLevelUp, "Value");
            else if (propertyName == "DeviationVariance")
            {
                // The cast is chosen by this object's tag type, so the source's variance editor
                // must be of the same kind; a tag of any other type copies nothing.
                if (oTag.StringType == EnumTagType.Float.ToString())
                    ((PropEditDoubleEnabled)this.pedVariance).SetValue(temp.pedVariance, "Value");
                else if (oTag.StringType == EnumTagType.Integer.ToString())
                    ((PropEditIntEnabled)this.pedVariance).SetValue(temp.pedVariance, "Value");
            }
            else if (propertyName == "DeviationMessage")
                peMessage.SetValue(temp.peMessage, "Text");
            else if (propertyName == "DeviationPriority")
                peiPriority.SetValue(temp.peiPriority, "Value");
        }

        [BrowsableAttribute(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get
            {
                return this.isCommonPropertyEqual;
            }
            set
            {
                // Raises IsCommonPropertyEqual only on a real change, so assigning the same value
                // twice notifies once.
                if (this.isCommonPropertyEqual == value)
                    return;
                this.isCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        private bool isCommonPropertyEqual;

        [BrowsableAttribute(false)]
        public virtual bool IsSampleProperty
        {
            get
            {
                return this.isSampleProperty;
            }
            // Stored without any change notification, unlike IsCommonPropertyEqual.
            set
            {
                this.isSampleProperty = value;
            }
        }
        private bool isSampleProperty;
        #endregion

        #region IEnabledProperties
        /// <summary>GetPropertiesNamesToEnabled</summary>
        public List<string> GetPropertiesNamesToEnabled()
        {
            // Reflects over the runtime type's public properties and keeps those typed as
            // IPropertyEnabled or implementing it. DeviationVariance qualifies by its declared
            // type, while the other editor properties qualify only if their types implement the
            // interface; the bool IsEnabled never does.
            var temp = from p in this.GetType().GetProperties().Cast<PropertyInfo>()
                       where new[] { typeof(IPropertyEnabled) }.ToList().Any(e => (e == p.PropertyType) || (p.PropertyType.GetInterfaces().Contains(e)))
                       select p.Name;
            return temp.ToList<string>();
        }

        /// <summary>Имя свойства по которому осуществяется явное включение/отключение, находящегося в классе набора свойст, поля</summary>
        public virtual string GetIsEnabledPropertyName()
        {
            // Exactly one public property typed PropBool yields its name, which in this class is
            // IsDeviationEnabled; a derived type that adds a second one gets an empty string.
            List<string> temp = (from p in this.GetType().GetProperties().Cast<PropertyInfo>()
                                 where (p.PropertyType == typeof(PropBool))
                                 select p.Name).ToList<string>();
            if (temp.Count == 1)
                return temp[0];

            return "";
        }

        /// <summary>Явное включение/отключение</summary>
        [BrowsableAttribute(false)]
        public bool IsEnabled
        {
            get
            {
                return pbIsEnabled.Value;
            }
            set
            {
                // Same enabled-state rule as at the end of SetDefaultContent: the flag's Value,
                // read back after the assignment, decides whether all four sub-editors are
                // editable.
                this.pbIsEnabled.Value = value;
                if (this.pbIsEnabled.Value)
                {
                    this.peMessage.IsEnabled = true;
                }
                else
                {
                    this.peMessage.IsEnabled = false;
                }
                if (this.pbIsEnabled.Value)
                {
                    this.peiPriority.IsEnabled = true;
                }
                else
                {
                    this.peiPriority.IsEnabled = false;
                }
                if (this.pbIsEnabled.Value)
                {
                    this.peiTimeToLevelUp.IsEnabled = true;
                }
                else
                {
                    this.peiTimeToLevelUp.IsEnabled = false;
                }
                if (this.pbIsEnabled.Value)
                {
                    this.pedVariance.IsEnabled = true;
                }
                else
                {
                    this.pedVariance.IsEnabled = false;
                }
            }
        }
        #endregion

        #region Члены IDisposable
        public virtual void Dispose()
        {
            // GC.SuppressFinalize tells the runtime that no finalization is needed once managed
            // cleanup has run.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeat calls return at once, so the alarm callbacks are unregistered and the editors
            // disposed only once.
            if (this.isDisposed)
                return;
            if (disposing)
            {
                // Alarm callbacks are unregistered from the tag's deviation alarm whether or not
                // it is on.
                IDeviationAlarm deviationAlarm = this.oTag?.DeviationAlarm;
                if (deviationAlarm != null)
                {
                    deviationAlarm.Variance.UnregisterOnChanging(TagPropertyChanging);
                    deviationAlarm.TimeToLevelUp.UnregisterOnChanging(TagPropertyChanging);
                    deviationAlarm.IsEnabled.UnregisterOnChanging(TagPropertyChanging);
                    deviationAlarm.UnregisterOnChanged(OnChangedAlarmHandler);
                }

                // Each editor is disposed and then dropped; after Dispose the editor properties
                // return null.
                this.pbIsEnabled.Dispose();
                this.peiTimeToLevelUp.Dispose();
                (this.pedVariance as IDisposable).Dispose();
                this.peMessage.Dispose();
                this.peiPriority.Dispose();

                this.pbIsEnabled = null;
                this.peiTimeToLevelUp = null;
                this.peMessage = null;
                this.peiPriority = null;
                this.pedVariance = null;
            }

            // The object is marked disposed whether or not managed cleanup ran.
            this.isDisposed = true;
        }

        private bool isDisposed;
        #endregion
    }
}
