/*
 * Holds one alarm-notification rule for the tag group editor: which alarm kinds trigger it, the
 * recipients to notify, a subject and body template, and an enabled condition. It is saved through
 * data-contract serialization. The editor binds to it through change events and the combobox
 * properties, which list the project's email or WhatsApp aliases not yet used as recipients.
 * Adding or removing a recipient moves its alias between NotificationItems and that combobox list.
 * At alarm time, HasConfigured picks matching rules, IsNotificationEnabled evaluates the
 * condition, and ParseMessage fills the templates.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using Kernel.Alarm;
using WPFHelpers.Collections;
using WPFHelpers.Dialogs;

#endregion usings

namespace TagsGroupEditor
{
    [DataContract(Name = "AlarmNotificationItem", Namespace = "TagsGroupEditor")]
    public partial class AlarmNotificationItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable
    {
        /// <summary>
        /// Name of this rule; changes made through the Alias property are checked by the
        /// CheckAliasEvent handler when one is registered.
        /// </summary>
        [DataMember(Name = "Alias")] private string _alias = "";

        /// <summary>
        /// Each of the flags below selects one alarm kind that fires this notification;
        /// HasConfigured maps AlarmFields values onto them.
        /// </summary>
        [DataMember(Name = "isLoLo")] private bool _isLoLo = false;

        [DataMember(Name = "isLo")] private bool _isLo = false;

        [DataMember(Name = "isHi")] private bool _isHi = false;

        [DataMember(Name = "isHiHi")] private bool _isHiHi = false;

        [DataMember(Name = "isDeviation")] private bool _isDeviation = false;

        [DataMember(Name = "isFreeze")] private bool _isFreeze = false;

        [DataMember(Name = "isWatchDog")] private bool _isWatchDog = false;

        [DataMember(Name = "isEnumeration")] private bool _isEnumeration = false;

        [DataMember(Name = "isTrue")] private bool _isTrue = false;

        [DataMember(Name = "isFalse")] private bool _isFalse = false;

        /// <summary>
        /// Recipients of this rule, each holding an alias and a NotificationType of 0 for email or
        /// 1 for WhatsApp. This list is serialized.
        /// </summary>
        [DataMember(Name = "NotificationItems")]
        private PHIObservableCollectionWpf<NotificationItem> _notificationItems =
            new PHIObservableCollectionWpf<NotificationItem>();

        /// <summary>
        /// Templates that ParseMessage expands; the body default uses the #type and #name
        /// placeholders.
        /// </summary>
        [DataMember(Name = "Subject")] private string _subject = "QUAMELIN SmartView - Alarm fired";
        [DataMember(Name = "Body")] private string _body = "The #type of the tag #name has been alarmed";

        /// <summary>
        /// Stored as text, not bool: "TRUE", "FALSE" (either case) or an expression with @-prefixed
        /// tag references that IsNotificationEnabled resolves at run time.
        /// </summary>
        [DataMember(Name = "IsEnabled")] private string _isEnabled = "TRUE";
        /// <summary>
        /// Backing delegate of CheckAliasEvent; when null, Alias accepts any new value.
        /// </summary>
        private CheckAlias _checkAlias;

        /// <summary>
        /// UI state only: it picks which channel the combobox lists. It is not a DataMember, so
        /// OnDeserialized must set it again after loading.
        /// </summary>
        private bool _isEmail = true;
        private int _comboboxIndex = 0;

        /// <summary>
        /// Lazily built cache behind ComboboxItems; null means it is rebuilt on the next read.
        /// </summary>
        private ObservableCollection<string> _comboboxItems;
        private int _notificationItemIndex = 0;

        /// <summary>
        /// Custom accessors that change the delegate without a lock. Each one reads the current
        /// value, builds the combined or reduced delegate, and swaps it in only if the field still
        /// holds what was read; otherwise it retries, so concurrent subscribers are not lost.
        /// </summary>
        public event CheckAlias CheckAliasEvent
        {
            add
            {
                var prevHandler = _checkAlias;
                CheckAlias newHandler;
                CheckAlias currHandler;
                do
                {
                    currHandler = prevHandler;
                    newHandler = (CheckAlias)Delegate.Combine(currHandler, value);
                } while ((prevHandler = System.Threading.Interlocked.CompareExchange(ref _checkAlias, newHandler,
                    currHandler)) != currHandler);
            }
            remove
            {
                var prevHandler = _checkAlias;
                CheckAlias newHandler;
                CheckAlias currHandler;
                do
                {
                    currHandler = prevHandler;
                    newHandler = (CheckAlias)Delegate.Remove(currHandler, value);
                } while ((prevHandler = System.Threading.Interlocked.CompareExchange(ref _checkAlias, newHandler,
                    currHandler)) != currHandler);
            }
        }

        /// <summary>
        /// Adds a handler while making sure that method is subscribed only once. During application
        /// validation nothing is registered at all.
        /// </summary>
        public void RegisterCheckAliasEvent(CheckAlias handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;
            // Checar che ci sia solo un evento registrato per handler
            if (_checkAlias != null)
                this.UnregisterCheckAliasEvent(handler);
            this.CheckAliasEvent += handler;
        }

        /// <summary>
        /// Removes every subscribed delegate whose Method equals the given handler's method. The
        /// target object is not compared, so a delegate on another instance with the same method is
        /// removed too.
        /// </summary>
        public void UnregisterCheckAliasEvent(CheckAlias handler)
        {
            if (_checkAlias != null)
            {
                // Check for single notifier
                var handlers = _checkAlias.GetInvocationList();
                for (var i = 0; i < handlers.Length; i++)
                {
                    var handlerToRemove = handlers[i];
                    if (handlerToRemove.Method == handler.Method)
                    {
                        this.CheckAliasEvent -= (CheckAlias)handlerToRemove;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the field directly, so no alias check or change event runs during construction.
        /// </summary>
        public AlarmNotificationItem(string alias)
        {
            _alias = alias;
        }

        public AlarmNotificationItem()
        {
        }

        public string Alias
        {
            get
            {
                return this._alias;
            }
            // With a checker registered, the new alias is stored only if the checker returns true;
            // for a multicast delegate that is the last handler's result. A rejected value shows
            // an error box and the old alias stays. Without a checker, any value is stored.
            set
            {
                if (this._alias != value)
                {
                    if (_checkAlias != null)
                    {
                        if (_checkAlias(value))
                        {
                            this.OnPropertyChanging(nameof(this.Alias));
                            this._alias = value;
                            this.OnPropertyChanged(nameof(this.Alias));
                        }
                        else
                        {
                            CustomMessageBox.Show(ConfigSuite.Internationalization.StringTable.AlarmsNotification_InvalidAlias, ConfigSuite.Internationalization.StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        this.OnPropertyChanging(nameof(this.Alias));
                        this._alias = value;
                        this.OnPropertyChanged(nameof(this.Alias));
                    }
                }
            }
        }

        public bool IsEmail
        {
            get
            {
                return this._isEmail;
            }
            // On a channel switch the selection goes to -1 first, so bindings drop the old entry.
            // The cached list is then cleared so the next read rebuilds it for the new channel,
            // and the selection returns to the first entry.
            set
            {
                if (this._isEmail != value)
                {
                    this.ComboboxIndex = -1;
                    this._comboboxItems = null;
                    this._isEmail = value;
                    this.OnPropertyChanged("IsEmail");
                    this.OnPropertyChanged("ComboboxItems");
                    this.ComboboxIndex = 0;
                }
            }
        }

        /// <summary>
        /// -1 means no selection; AddItem does nothing in that state.
        /// </summary>
        public int ComboboxIndex
        {
            get
            {
                return this._comboboxIndex;
            }
            set
            {
                if (this._comboboxIndex != value)
                {
                    this._comboboxIndex = value;
                    this.OnPropertyChanged(nameof(this.ComboboxIndex));
                }
            }
        }

        public ObservableCollection<string> ComboboxItems
        {
            // On the first read after a reset, the list is built from the project settings. It
            // takes the email aliases when IsEmail is true, else the WhatsApp aliases, and skips
            // any alias already present as a recipient of that type. For example, settings emails
            // A, B, C with an email recipient B give the list A, C.
            get
            {
                if (this._comboboxItems == null)
                {
                    this._comboboxItems = new ObservableCollection<string>();
                    if (this._isEmail == true)
                    {
                        foreach (var s in ConfigSuite.ProjectSettings.ProjectSettingsHandler.Emails)
                        {
                            if (this.NotificationItems.FirstOrDefault(n => (n.NotificationType == 0) && (n.Alias == s.Alias)) == null)
                            {
                                this._comboboxItems.Add(s.Alias);
                            }
                        }
                    }
                    else
                    {
                        foreach (var s in ConfigSuite.ProjectSettings.ProjectSettingsHandler.WhatsApps)
                        {
                            if (this.NotificationItems.FirstOrDefault(n => (n.NotificationType == 1) && (n.Alias == s.Alias)) == null)
                            {
                                this._comboboxItems.Add(s.Alias);
                            }
                        }
                    }
                }
                return this._comboboxItems;
            }
        }

        /// <summary>
        /// Forces a rebuild from the current project settings on the next read, for example after
        /// the configured emails or WhatsApp numbers change.
        /// </summary>
        public void UpdateComboboxItems()
        {
            this._comboboxItems = null;
            this.OnPropertyChanged("ComboboxItems");
            this.OnPropertyChanged("ComboboxIndex");
        }

        public bool IsLoLo
        {
            get
            {
                return this._isLoLo;
            }
            set
            {
                if (this._isLoLo != value)
                {
                    this.OnPropertyChanging(nameof(this.IsLoLo));
                    this._isLoLo = value;
                    this.OnPropertyChanged(nameof(this.IsLoLo));
                }
            }
        }

        public bool IsLo
        {
            get
            {
                return this._isLo;
            }
            set
            {
                if (this._isLo != value)
                {
                    this.OnPropertyChanging(nameof(this.IsLo));
                    this._isLo = value;
                    this.OnPropertyChanged(nameof(this.IsLo));
                }
            }
        }

        public bool IsHi
        {
            get
            {
                return this._isHi;
            }
            set
            {
                if (this._isHi != value)
                {
                    this.OnPropertyChanging(nameof(this.IsHi));
                    this._isHi = value;
                    this.OnPropertyChanged(nameof(this.IsHi));
                }
            }
        }

        public bool IsHiHi
        {
            get
            {
                return this._isHiHi;
            }
            set
            {
                if (this._isHiHi != value)
                {
                    this.OnPropertyChanging(nameof(this.IsHiHi));
                    this._isHiHi = value;
                    this.OnPropertyChanged(nameof(this.IsHiHi));
                }
            }
        }

        public bool IsDeviation
        {
            get
            {
                return this._isDeviation;
            }
            set
            {
                if (this._isDeviation != value)
                {
                    this.OnPropertyChanging(nameof(this.IsDeviation));
                    this._isDeviation = value;
                    this.OnPropertyChanged(nameof(this.IsDeviation));
                }
            }
        }

        public bool IsFreeze
        {
            get
            {
                return this._isFreeze;
            }
            set
            {
                if (this._isFreeze != value)
                {
                    this.OnPropertyChanging(nameof(this.IsFreeze));
                    this._isFreeze = value;
                    this.OnPropertyChanged(nameof(this.IsFreeze));
                }
            }
        }

        public bool IsWatchDog
        {
            get
            {
                return this._isWatchDog;
            }
            set
            {
                if (this._isWatchDog != value)
                {
                    this.OnPropertyChanging(nameof(this.IsWatchDog));
                    this._isWatchDog = value;
                    this.OnPropertyChanged(nameof(this.IsWatchDog));
                }
            }
        }

        public bool IsEnumeration
        {
            get
            {
                return this._isEnumeration;
            }
            set
            {
                if (this._isEnumeration != value)
                {
                    this.OnPropertyChanging(nameof(this.IsEnumeration));
                    this._isEnumeration = value;
                    this.OnPropertyChanged(nameof(this.IsEnumeration));
                }
            }
        }

        public bool IsTrue
        {
            get
            {
                return this._isTrue;
            }
            set
            {
                if (this._isTrue != value)
                {
                    this.OnPropertyChanging(nameof(this.IsTrue));
                    this._isTrue = value;
                    this.OnPropertyChanged(nameof(this.IsTrue));
                }
            }
        }

        public bool IsFalse
        {
            get
            {
                return this._isFalse;
            }
            set
            {
                if (this._isFalse != value)
                {
                    this.OnPropertyChanging(nameof(this.IsFalse));
                    this._isFalse = value;
                    this.OnPropertyChanged(nameof(this.IsFalse));
                }
            }
        }

        /// <summary>
        /// There is no setter; callers change recipients through AddItem and RemoveItem so the
        /// combobox list stays in step.
        /// </summary>
        public PHIObservableCollectionWpf<NotificationItem> NotificationItems
        {
            get
            {
                return this._notificationItems;
            }
        }

        public string Subject
        {
            get
            {
                return this._subject;
            }
            set
            {
                if (this._subject != value)
                {
                    this.OnPropertyChanging(nameof(this.Subject));
                    this._subject = value;
                    this.OnPropertyChanged(nameof(this.Subject));
                }
            }
        }

        public string Body
        {
            get
            {
                return this._body;
            }
            set
            {
                if (this._body != value)
                {
                    this.OnPropertyChanging(nameof(this.Body));
                    this._body = value;
                    this.OnPropertyChanged(nameof(this.Body));
                }
            }
        }

        /// <summary>
        /// Selected row in the recipient list. RemoveItem resets it to 0, or to -1 when the list
        /// becomes empty.
        /// </summary>
        public int NotificationItemIndex
        {
            get
            {
                return this._notificationItemIndex;
            }
            set
            {
                if (this._notificationItemIndex != value)
                {
                    this._notificationItemIndex = value;
                    this.OnPropertyChanged(nameof(this.NotificationItemIndex));
                }
            }
        }

        public string IsEnabled
        {
            get
            {
                return this._isEnabled;
            }
            set
            {
                if (this._isEnabled != value)
                {
                    this.OnPropertyChanging(nameof(this.IsEnabled));
                    this._isEnabled = value;
                    this.OnPropertyChanged(nameof(this.IsEnabled));
                }
            }
        }

        /// <summary>
        /// Replaces the placeholders #name, #type, #value and #message in turn, ignoring case under
        /// the current culture. For example "The #type of the tag #name has been alarmed" with type
        /// "Hi" and name "T1" gives "The Hi of the tag T1 has been alarmed". Text inserted by an
        /// earlier replacement is searched by the later ones.
        /// </summary>
        public string ParseMessage(string message, string tagName, string type, string tagValue, string alarmMessage)
        {
            message = message.Replace("#name", tagName, StringComparison.CurrentCultureIgnoreCase);
            message = message.Replace("#type", type, StringComparison.CurrentCultureIgnoreCase);
            message = message.Replace("#value", tagValue, StringComparison.CurrentCultureIgnoreCase);
            message = message.Replace("#message", alarmMessage, StringComparison.CurrentCultureIgnoreCase);
            return message;
        }

        /// <summary>
        /// Adds the combobox's selected alias as a recipient of the current channel and takes it
        /// out of the combobox list. The selection then moves to the first remaining alias, or -1
        /// when none is left. An index beyond the list's end returns without changes.
        /// </summary>
        public void AddItem()
        {
            if (this.ComboboxIndex >= 0)
            {
                string item;
                if (this.ComboboxItems.Count > this.ComboboxIndex)
                {
                    item = this.ComboboxItems[this.ComboboxIndex];
                }
                else
                {
                    return;
                }
                this.AddItem(item, this.IsEmail);
                this.ComboboxItems.Remove(item);
                if (this.ComboboxItems.Count > 0)
                    this.ComboboxIndex = 0;
                else
                    this.ComboboxIndex = -1;
                this.OnPropertyChanged("ComboboxItems");
                this.OnPropertyChanged("ComboboxIndex");
            }
        }

        /// <summary>
        /// Maps the channel to the recipient type: 0 for email, 1 otherwise. It does not check for
        /// duplicates; the combobox filtering in AddItem() is what keeps them out.
        /// </summary>
        public void AddItem(string alias, bool isEmail)
        {
            this.OnPropertyChanging("NotificationItems");
            NotificationItem n = new NotificationItem(alias, isEmail ? 0 : 1);
            this.NotificationItems.Add(n);
            this.OnPropertyChanged("NotificationItems");
        }

        /// <summary>
        /// The match ignores case in the alias but requires the same type, and only the first match
        /// is removed.
        /// </summary>
        public void RemoveItem(NotificationItem item)
        {
            if (item != null)
            {
                var found = this.NotificationItems.FirstOrDefault(n => (n.Alias.ToUpper() == item.Alias.ToUpper()) && (n.NotificationType == item.NotificationType));
                if (found == null)
                    return;

                // Stiamo togliendo un elemento che può essere associato a più Alarm Notification Settings?
                // -> NO perchè abbiamo fatto una clonazione profonda dell'AlarmNotificationSettings
                this.OnPropertyChanging(nameof(this.NotificationItems));

                this.NotificationItems.Remove(found);

                if (this.NotificationItems.Count > 0)
                    this.NotificationItemIndex = 0;
                else
                    this.NotificationItemIndex = -1;

                this.OnPropertyChanged(nameof(this.NotificationItems));

                // The alias goes back into the combobox only if its type matches the channel
                // currently shown; otherwise it reappears when the list is rebuilt after a channel
                // switch.
                if (this.IsEmail == true)
                {
                    if (item.NotificationType == 0)
                    {
                        this.ComboboxItems.Add(found.Alias);
                    }
                }
                else
                {
                    if (item.NotificationType == 1)
                    {
                        this.ComboboxItems.Add(found.Alias);
                    }
                }

                // After an add emptied the list the selection is -1; now that an alias is back,
                // the first entry is selected again.
                if (this.ComboboxIndex == -1)
                    this.ComboboxIndex = 0;

                this.OnPropertyChanged("ComboboxItems");
            }
        }

        /// <summary>
        /// Copies only alias and type into new objects in a plain list, so changes to the copy do
        /// not reach this rule's recipients.
        /// </summary>
        public List<NotificationItem> CloneNotificationItems()
        {
            List<NotificationItem> notificationItems = new List<NotificationItem>();
            foreach (var n in this.NotificationItems)
            {
                notificationItems.Add(new NotificationItem(n.Alias, n.NotificationType));
            }
            return notificationItems;
        }

        /// <summary>
        /// Data-contract deserialization does not run field initializers, so _isEmail would load as
        /// false; this resets the combobox to the email channel.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _isEmail = true;
        }


        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sends only the name passed in, so callers that change derived state, such as IsEmail or
        /// AddItem, raise the extra names themselves.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Same single-subscription rule as RegisterCheckAliasEvent: any handler with the same
        /// method is removed before adding, and nothing is registered during validation.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;
            // Checar che ci sia solo un evento registrato per handler
            if (this.PropertyChanged != null)
                this.UnregisterOnPropertyChanged(handler);
            this.PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.PropertyChanged != null)
            {
                // Check for single notifier
                var handlers = this.PropertyChanged.GetInvocationList();
                for (var i = 0; i < handlers.Length; i++)
                {
                    var handlerToRemove = handlers[i];
                    if (handlerToRemove.Method == handler.Method)
                    {
                        this.PropertyChanged -= (PropertyChangedEventHandler)handlerToRemove;
                    }
                }
            }
        }

        #region Methods

        /// <summary>
        /// Returns the flag matching the alarm kind; a kind with no flag here gives false.
        /// </summary>
        public bool HasConfigured(AlarmFields type)
        {
            if (type == AlarmFields.LoLo)
            {
                return this.IsLoLo;
            }
            else if (type == AlarmFields.Lo)
            {
                return this.IsLo;
            }
            else if (type == AlarmFields.Hi)
            {
                return this.IsHi;
            }
            else if (type == AlarmFields.HiHi)
            {
                return this.IsHiHi;
            }
            else if (type == AlarmFields.Deviation)
            {
                return this.IsDeviation;
            }
            else if (type == AlarmFields.Freeze)
            {
                return this.IsFreeze;
            }
            else if (type == AlarmFields.WatchDog)
            {
                return this.IsWatchDog;
            }
            else if (type == AlarmFields.Enumeration)
            {
                return this.IsEnumeration;
            }
            else if (type == AlarmFields.True)
            {
                return this.IsTrue;
            }
            else if (type == AlarmFields.False)
            {
                return this.IsFalse;
            }
            return false;
        }

        /// <summary>
        /// An empty or null setting, a text that is not TRUE or FALSE and has no '@', and any
        /// exception while resolving all give false. Only text with '@' is resolved against tag
        /// values.
        /// </summary>
        public bool IsNotificationEnabled()
        {
            if (!string.IsNullOrEmpty(_isEnabled))
            {
                try
                {
                    if (_isEnabled.ToUpper() == "TRUE")
                    {
                        return true;
                    }
                    else if (_isEnabled.ToUpper() == "FALSE")
                    {
                        return false;
                    }
                    else if (_isEnabled.Contains('@'))
                    {
                        // Resolves the @ tag references in the setting into their current values
                        // and returns the resulting text, which is then read as a boolean.
                        var str = Kernel.Tag.TagManager.UpdateTagsFromDataGridFilter(_isEnabled, false, false);  // NON si può inserire il RefreshHandler di tag perchè alla fine di ogni evento viene subito chiamata la Dispose dell'InlineEvaluator

                        // Per risolvere il problema @TAG && @TAG1
                        // Come se (@TAG == true) && (@TAG1 == true)
                        if (str.ToUpper() == "TRUE")
                        {
                            return true;
                        }
                        else if (str.ToUpper() == "FALSE")
                        {
                            return false;
                        }
                        else
                        {
                            // A result that is neither TRUE nor FALSE, for example "True && False"
                            // when several tags were substituted, is evaluated by DynamicExpresso,
                            // ignoring case, since tag values read "True"/"False".
                            // A non-boolean result goes through Convert.ToBoolean, and if that
                            // throws, the catch turns it into false.
                            return Convert.ToBoolean((new DynamicExpresso.Interpreter(DynamicExpresso.InterpreterOptions.DefaultCaseInsensitive)).Eval(str));
                        }
                    }
                }
                catch
                {
                }
            }
            return false;
        }

        #endregion
        [field: NonSerialized]
        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// Raised before a stored value changes, so listeners can read the old value.
        /// </summary>
        private void OnPropertyChanging(string propertyName)
        {
            if (this.PropertyChanging != null)
            {
                this.PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Mirrors RegisterOnPropertyChanged for the changing event, with the same duplicate-method
        /// and validation rules.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;
            // Checar che ci sia solo un evento registrato per handler
            if (this.PropertyChanging != null)
                this.UnregisterOnPropertyChanging(handler);
            this.PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (this.PropertyChanging != null)
            {
                // Check for single notifier
                var handlers = this.PropertyChanging.GetInvocationList();
                for (var i = 0; i < handlers.Length; i++)
                {
                    var handlerToRemove = handlers[i];
                    if (handlerToRemove.Method == handler.Method)
                    {
                        this.PropertyChanging -= (PropertyChangingEventHandler)handlerToRemove;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a deep copy of the saved settings by going through the property setters of a
        /// fresh instance. That instance has no alias checker and no listeners, so Alias is copied
        /// without a check and the events reach no one. Recipients are copied with their own Clone.
        /// Handlers and UI state (IsEmail, combobox and list indexes) are not copied and stay at
        /// their defaults.
        /// </summary>
        public object Clone()
        {
            AlarmNotificationItem clone = new AlarmNotificationItem();
            clone.Alias = this._alias;
            clone.IsLoLo = this._isLoLo;
            clone.IsLo = this._isLo;
            clone.IsHi = this._isHi;
            clone.IsHiHi = this._isHiHi;
            clone.IsDeviation = this._isDeviation;
            clone.IsFreeze = this._isFreeze;
            clone.IsWatchDog = this._isWatchDog;
            clone.IsEnumeration = this._isEnumeration;
            clone.IsTrue = this._isTrue;
            clone.IsFalse = this._isFalse;
            foreach (var item in this._notificationItems)
            {
                clone.NotificationItems.Add(item.Clone() as NotificationItem);
            }
            clone.Subject = _subject;
            clone.Body = _body;
            clone.IsEnabled = _isEnabled;
            return clone;
        }
    }
}
