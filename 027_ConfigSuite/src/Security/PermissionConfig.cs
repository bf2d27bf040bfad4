/*
 * Holds one permission setting for a profile and group, with a confirmed value (Permission), a
 * pending value (NewPermission, mirrored by IsPermissionTrue and IsPermissionFalse) and a default
 * that UseDefault can apply. Setting an explicit true or false turns UseDefault off, and every
 * UseDefault assignment copies the pending value into the confirmed one through ConfirmChanges.
 * Property setters raise PropertyChanged, and only Permission and UseDefault also raise
 * PropertyChanging. Handlers are stored in delegate fields updated with compare-exchange loops,
 * and the Register methods keep one copy of a given method and target pair. Clone, CompareTo and
 * SetValue copy, compare or merge these values.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace ConfigSuite.Security
{
    public partial class PermissionConfig : INotifyPropertyChanged, INotifyPropertyChanging, IDisposable, IComparable
    {
        private long _ProfileId;
        private string _ProfileName;
        private string _GroupName;
        /// <summary>
        /// Confirmed value; the Permission getter returns it, and it changes only through the
        /// Permission setter or ConfirmChanges.
        /// </summary>
        private bool _Permission;
        private bool _CanUseDefault;
        private EPermissionLocation _Location;
        /// <summary>
        /// Pending value read by NewPermission, IsPermissionTrue and IsPermissionFalse;
        /// ConfirmChanges copies it into _Permission.
        /// </summary>
        private bool _PermissionSource;
        private bool _DefaultPermission;
        /// <summary>
        /// While false, the IsPermissionTrue and IsPermissionFalse setters leave UseDefault alone;
        /// only the UseDefault setter clears it, and it sets it back to true before committing.
        /// </summary>
        private bool _haveData;
        /// <summary>
        /// Shared by every instance and created once by the static constructor.
        /// </summary>
        public static Crypt _crypt;
        /// <summary>
        /// Backing delegates for the two events, replaced as a whole by the add and remove loops.
        /// </summary>
        private PropertyChangedEventHandler PropertyChangedEvent;
        private PropertyChangingEventHandler PropertyChangingEvent;

        private bool disposed = false;

        public PermissionConfig()
        {
            this._haveData = true;
        }

        public long ProfileId
        {
            get
            {
                return this._ProfileId;
            }
            set
            {
                if (this._ProfileId == value)
                {
                    return;
                }
                this._ProfileId = value;
                this.OnPropertyChanged("ProfileId");
            }
        }


        public string ProfileName
        {
            get
            {
                return _ProfileName;
            }
            set
            {
                // String inequality compares text, so assigning an equal string with a different
                // reference raises no event.
                if (_ProfileName != value)
                {
                    _ProfileName = value;
                    this.OnPropertyChanged("ProfileName");
                }
            }
        }

        public string GroupName
        {
            get
            {
                return _GroupName;
            }
            set
            {
                if (_GroupName != value)
                {
                    _GroupName = value;
                    this.OnPropertyChanged("GroupName");
                }
            }
        }

        public bool Permission
        {
            get
            {
                return this._Permission;
            }
            set
            {
                // Equal to the confirmed value: only the pending value is resynced; e.g. confirmed
                // true, pending false, set true gives pending true and a PermissionSource notice,
                // with no PropertyChanging.
                if (this._Permission == value)
                {
                    if (this._PermissionSource == value)
                    {
                        return;
                    }
                    this._PermissionSource = value;
                    this.OnPropertyChanged("PermissionSource");
                    return;
                }
                // A real change sets confirmed and pending together, so no pending edit survives
                // it.
                this.OnPropertyChanging("Permission");
                this._Permission = value;
                this._PermissionSource = value;
                this.OnPropertyChanged("Permission");
                this.OnPropertyChanged("IsPermissionFalse");
                this.OnPropertyChanged("IsPermissionTrue");
                this.OnPropertyChanged("PermissionSource");
            }
        }


        public bool UseDefault
        {
            get
            {
                return this._CanUseDefault;
            }
            set
            {
                // Сообщить потребителям, что свойство изменяется 
                this.OnPropertyChanging("UseDefault");
                // Change property

                this._CanUseDefault = value;
                // Сообщить потребителям, что свойство изменилось 
                this.OnPropertyChanged("UseDefault");
                this._haveData = false;
                if (value)
                {
                    // E.g. DefaultPermission false, pending true, set UseDefault true: pending
                    // becomes false, then ConfirmChanges makes Permission false too.
                    NewPermission = DefaultPermission;
                }
                this._haveData = true;
                // Runs for true and false alike; with false, whatever is pending, such as a user
                // choice, becomes the confirmed value.
                this.ConfirmChanges();
                return;
            }
        }

        public EPermissionLocation Location
        {
            get
            {
                return this._Location;
            }
            set
            {
                if (this._Location == value)
                {
                    return;
                }
                this._Location = value;
                this.OnPropertyChanged("Location");
            }
        }

        /// <summary>Новый доступ к функционалу</summary>
        public bool NewPermission
        {
            get
            {
                return this._PermissionSource;
            }
            set
            {
                // Writes only the pending value; the Permission getter keeps returning the
                // confirmed value until ConfirmChanges or the UseDefault setter runs.
                if (this._PermissionSource == value)
                {
                    return;
                }

                this._PermissionSource = value;
                this.OnPropertyChanged("Permission");
                this.OnPropertyChanged("IsPermissionFalse");
                this.OnPropertyChanged("IsPermissionTrue");
            }
        }

        public bool DefaultPermission
        {
            get
            {
                return this._DefaultPermission;
            }
            set
            {
                if (this._DefaultPermission == value)
                {
                    return;
                }
                // A changed default also overwrites the pending value, whether or not UseDefault
                // is on, while the confirmed value stays as it was.
                this._DefaultPermission = value;
                this._PermissionSource = value;
                this.OnPropertyChanged("Permission");
                this.OnPropertyChanged("IsPermissionFalse");
                this.OnPropertyChanged("IsPermissionTrue");
            }
        }

        public bool IsPermissionFalse
        {
            get
            {
                return !this.NewPermission;
            }
            set
            {
                // E.g. set true: pending becomes false, then UseDefault false commits it, so
                // Permission reads false and the default is no longer applied.
                this.NewPermission = !value;
                if (this._haveData)
                {
                    this.UseDefault = false;
                }
            }
        }


        public bool IsPermissionTrue
        {
            get
            {
                return this.NewPermission;
            }
            set
            {
                // Same path as IsPermissionFalse without the negation.
                this.NewPermission = value;
                if (this._haveData)
                {
                    this.UseDefault = false;
                }
                return;
            }
        }

        public void ConfirmChanges()
        {
            // Commits the pending value; listeners get only a PermissionSource notice, not a
            // Permission notice.
            this._Permission = this._PermissionSource;
            this.OnPropertyChanged("PermissionSource");
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Combines from a snapshot and retries whenever another thread replaced the field
                // in between, so no concurrent add or remove is lost.
                PropertyChangedEventHandler propertyChangedEventHandler = this.PropertyChangedEvent;
                PropertyChangedEventHandler propertyChangedEventHandler2;
                do
                {
                    propertyChangedEventHandler2 = propertyChangedEventHandler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
                    propertyChangedEventHandler = Interlocked.CompareExchange(ref this.PropertyChangedEvent, value2, propertyChangedEventHandler2);
                }
                while (propertyChangedEventHandler != propertyChangedEventHandler2);
            }
            remove
            {
                // Same retry pattern, with Delegate.Remove taking out the last matching entry.
                PropertyChangedEventHandler propertyChangedEventHandler = this.PropertyChangedEvent;
                PropertyChangedEventHandler propertyChangedEventHandler2;
                do
                {
                    propertyChangedEventHandler2 = propertyChangedEventHandler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
                    propertyChangedEventHandler = Interlocked.CompareExchange(ref this.PropertyChangedEvent, value2, propertyChangedEventHandler2);
                }
                while (propertyChangedEventHandler != propertyChangedEventHandler2);
            }
        }

        private void OnPropertyChanged(string sPropertyName)
        {
            if (this.PropertyChangedEvent != null)
            {
                // Handlers run synchronously on the thread that set the property.
                this.PropertyChangedEvent(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // With no handlers yet this is a plain add; otherwise any copies with the same method
            // and target are removed first, leaving exactly one.
            if (this.PropertyChangedEvent == null)
            {
                PropertyChanged += handler;
                return;
            }
            UnregisterOnPropertyChanged(handler);
            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.PropertyChangedEvent == null)
            {
                return;
            }
            // GetInvocationList returns a snapshot array, so removing entries inside the loop is
            // allowed; a null handler throws here once any handler exists.
            foreach (Delegate @delegate in this.PropertyChangedEvent.GetInvocationList())
            {
                // Matching is by method and target, so handlers of the same method on other
                // instances are kept.
                if (@delegate.Method == handler.Method && ReferenceEquals(@delegate.Target, handler.Target))
                {
                    PropertyChanged -= (PropertyChangedEventHandler)@delegate;
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                // Same compare-exchange loop as the PropertyChanged accessors.
                PropertyChangingEventHandler propertyChangingEventHandler = this.PropertyChangingEvent;
                PropertyChangingEventHandler propertyChangingEventHandler2;
                do
                {
                    propertyChangingEventHandler2 = propertyChangingEventHandler;
                    PropertyChangingEventHandler value2 = (PropertyChangingEventHandler)Delegate.Combine(propertyChangingEventHandler2, value);
                    propertyChangingEventHandler = Interlocked.CompareExchange(ref this.PropertyChangingEvent, value2, propertyChangingEventHandler2);
                }
                while (propertyChangingEventHandler != propertyChangingEventHandler2);
            }
            remove
            {
                PropertyChangingEventHandler propertyChangingEventHandler = this.PropertyChangingEvent;
                PropertyChangingEventHandler propertyChangingEventHandler2;
                do
                {
                    propertyChangingEventHandler2 = propertyChangingEventHandler;
                    PropertyChangingEventHandler value2 = (PropertyChangingEventHandler)Delegate.Remove(propertyChangingEventHandler2, value);
                    propertyChangingEventHandler = Interlocked.CompareExchange(ref this.PropertyChangingEvent, value2, propertyChangingEventHandler2);
                }
                while (propertyChangingEventHandler != propertyChangingEventHandler2);
            }
        }

        private void OnPropertyChanging(string sPropertyName)
        {
            if (this.PropertyChangingEvent != null)
            {
                this.PropertyChangingEvent(this, new PropertyChangingEventArgs(sPropertyName));
            }
        }

        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Same one-copy rule as RegisterOnPropertyChanged.
            if (this.PropertyChangingEvent == null)
            {
                PropertyChanging += handler;
                return;
            }
            UnregisterOnPropertyChanging(handler);
            PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (this.PropertyChangingEvent == null)
            {
                return;
            }
            foreach (Delegate @delegate in this.PropertyChangingEvent.GetInvocationList())
            {
                // Same method-and-target match as UnregisterOnPropertyChanged.
                if (@delegate.Method == handler.Method && ReferenceEquals(@delegate.Target, handler.Target))
                {
                    PropertyChanging -= (PropertyChangingEventHandler)@delegate;
                }
            }
        }

        public object Clone()
        {
            // Creating from the runtime type makes a derived instance clone as its own type, which
            // needs a public parameterless constructor.
            PermissionConfig item = (PermissionConfig)Activator.CreateInstance(this.GetType());
            item.ProfileId = this.ProfileId;
            item.ProfileName = this.ProfileName;
            item.GroupName = this.GroupName;
            item.Location = this.Location;
            // Order matters: the pending value and default are set through setters that reset the
            // pending value, then UseDefault, Permission and the pending value are applied last so
            // the confirmed and pending values both match the source.
            item.NewPermission = this.NewPermission;

            item.DefaultPermission = this.DefaultPermission;
            // These two setters each set UseDefault to false and commit, which is why UseDefault
            // is assigned again afterwards.
            item.IsPermissionFalse = this.IsPermissionFalse;
            item.IsPermissionTrue = this.IsPermissionTrue;
            item.UseDefault = this.UseDefault;
            // Sets confirmed and pending to the source's confirmed value, undoing anything
            // UseDefault applied just before.
            item.Permission = this.Permission;
            item.NewPermission = this.NewPermission;
            return item;
        }


        public int CompareTo(object obj)
        {
            // Returns only 0 or 1: 0 when every listed property matches, 1 otherwise, including
            // for null or another type, so it gives equality, not an order.
            PermissionConfig oConfig = obj as PermissionConfig;
            if (oConfig != null)
            {
                if (oConfig.ProfileId == ProfileId && oConfig.ProfileName == ProfileName && oConfig.GroupName == GroupName
                    && oConfig.Permission == Permission && oConfig.UseDefault == UseDefault
                    && oConfig.Location == Location && oConfig.NewPermission == NewPermission
                    && oConfig.DefaultPermission == DefaultPermission && oConfig.IsPermissionFalse == IsPermissionFalse
                    && oConfig.IsPermissionTrue == IsPermissionTrue)
                {
                    return 0;
                }
            }
            return 1;
        }


        public void SetValue(PermissionConfig oConfig)
        {
            // Permission is copied first, so a UseDefault of true copied afterwards can replace it
            // with this object's own default. E.g. source Permission false, UseDefault true, this
            // default true: the result reads Permission true. A null argument throws here.
            if (Permission != oConfig.Permission)
            {
                Permission = oConfig.Permission;
            }
            // The check matters because the UseDefault setter always raises events and commits.
            if (UseDefault != oConfig.UseDefault)
            {
                UseDefault = oConfig.UseDefault;
            }
        }

        public void Dispose()
        {
            // SuppressFinalize follows the usual dispose pattern so the collector need not
            // finalize this object.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return here, so clearing runs once.
            if (this.disposed)
            {
                return;
            }
            if (disposing)
            {
                // Strings are cleared only on an explicit Dispose; event handlers stay attached.
                this._ProfileName = null;
                this._GroupName = null;
            }
            this.disposed = true;
        }

        static PermissionConfig()
        {
            // Runs once, before first use of the type, so _crypt exists before any instance is
            // built.
            _crypt = new Crypt();
        }
    }
}
