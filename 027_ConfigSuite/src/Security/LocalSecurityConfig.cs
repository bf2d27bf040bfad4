using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;


namespace ConfigSuite.Security
{
    public delegate void ConfigurePermissionsHandler(LocalSecurityConfig config);

    [DataContract(Name = "LocalSecurityConfig", Namespace = "ConfigSuite.Security")]
    public class LocalSecurityConfig : INotifyPropertyChanged, IDisposable
    {
        #region Membres

        #region General

        /// <summary>
        /// Only Permissions and Type are serialized. On deserialization constructors do not run, so
        /// m_lPermissionSource and canUpdateSource are set by the deserializing callback.
        /// </summary>
        [DataMember(Name = "Permissions")]
        protected Dictionary<long, bool> m_mPermissions;
        public Dictionary<long, bool> Permissions
        {
            get { return m_mPermissions; }
            set { m_mPermissions = value; }
        }

        [DataMember(Name = "Type")]
        protected EPermissionType m_type;
        public EPermissionType Type
        {
            get { return m_type; }
            set 
            {
                m_type = value;
            }
        }

        /// <summary>
        /// Called when this instance needs to handle the update of the <see cref="Permissions"/>.
        /// </summary>
        public event ConfigurePermissionsHandler ConfigurePermissionsEvent;

        /// <summary>
        /// Registers an ConfigurePermissionsHandler to the <see cref="ConfigurePermissionsEvent"/>.
        /// </summary>
        /// <param name="handler">Handler to be registered to the <see cref="ConfigurePermissionsEvent"/>.</param>
        public void RegisterOnConfigurePermissions(ConfigurePermissionsHandler handler)
        {
            // A registration first drops any handler with the same method, so registering twice
            // leaves only one subscription.
            if (this.ConfigurePermissionsEvent != null)
            {
                this.UnregisterOnConfigurePermissions(handler);
            }

            this.ConfigurePermissionsEvent += handler;
        }

        /// <summary>
        /// Unregisters an ConfigurePermissionsHandler from the <see cref="ConfigurePermissionsEvent"/>.
        /// </summary>
        /// <param name="handler">Handler to be unregistered of the <see cref="ConfigurePermissionsEvent"/>.</param>
        public void UnregisterOnConfigurePermissions(ConfigurePermissionsHandler handler)
        {
            if (this.ConfigurePermissionsEvent == null)
            {
                return;
            }

            // Removes every registered delegate whose method and target match handler's, so
            // another instance sharing the handler method keeps its registration.
            foreach (var p in this.ConfigurePermissionsEvent.GetInvocationList())
            {
                if (p.Method == handler.Method && ReferenceEquals(p.Target, handler.Target))
                {
                    this.ConfigurePermissionsEvent -= (ConfigurePermissionsHandler)p;
                }
            }
        }


        public bool canUpdateSource = true;
        #endregion

        #region PermissionSource
        /// <summary>
        /// The editable list, one entry per profile. It is compared with m_mPermissions by
        /// setPermissions.
        /// </summary>
        protected List<PermissionConfig> m_lPermissionSource;

        #endregion

        #region OnPropertyChanged
        /// <summary>
        /// Une propriété de la config a changée.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #endregion

        #region Constructeurs

        public LocalSecurityConfig()
        {
            m_mPermissions = new Dictionary<long, bool>();
            m_lPermissionSource = new List<PermissionConfig>();
        }

        public LocalSecurityConfig(EPermissionType type)
        {
            m_mPermissions = new Dictionary<long, bool>();
            m_lPermissionSource = new List<PermissionConfig>();
            Type = type;
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            m_lPermissionSource = new List<PermissionConfig>();
            canUpdateSource = true;
        }
        #endregion
        /// <summary>
        /// Passes an entry's property change on to this instance's listeners. "PermissionSource" is
        /// not passed on, because the PermissionSource setter raises it itself.
        /// </summary>
        private void ChildChanged(object c, PropertyChangedEventArgs o)
        {
            switch (o.PropertyName)
            {
                case "PermissionSource":
                    return;
                default:
                    SetChanged(o.PropertyName);
                    return;
            }
        }

        /// <summary>
        /// Builds a new list on each read. Changes to that list do not affect PermissionSource.
        /// </summary>
        public List<PermissionConfig> NotDefaultPermissions
        {
            get { return PermissionSource.Cast<PermissionConfig>().Where(config => !config.UseDefault).ToList(); }
        }
    
        /// <summary>
        /// Returns null when the profile has no local entry, so "no setting" can be told apart from
        /// an explicit deny.
        /// </summary>
        public Nullable<bool> getLocalPermission(long nProfileId)
        {
            Nullable<bool> res = null;
            bool bPermission;
            if (this.m_mPermissions.TryGetValue(nProfileId, out bPermission))
            {
                res = bPermission;
            }
            return res;
        }

        /// <summary>
        /// Copies the stored permission into each entry of permissions whose profile is known, and
        /// stamps useDefault and location on it. Entries for unknown profiles are left unchanged.
        /// </summary>
        public void getPermissions(ref List<PermissionConfig> permissions, bool useDefault, EPermissionLocation location)
        {
            bool bPermission;
            foreach (PermissionConfig config in permissions)
            {
                if (this.m_mPermissions.TryGetValue(config.ProfileId, out bPermission))
                {
                    config.Permission = bPermission;
                    config.UseDefault = useDefault;
                    config.Location = location;
                }
            }
        }

        /// <summary>
        /// Asks the registered handler to fill the permission list. With no handler it does
        /// nothing.
        /// </summary>
        public void Configure()
        {
            if (this.ConfigurePermissionsEvent != null)
            {
                this.ConfigurePermissionsEvent(this);
            }
        }

        #region PermissionSource
        public virtual List<PermissionConfig> PermissionSource
        {
            get { return m_lPermissionSource; }
            set
            {
                // The list is replaced and the change announced only when the new content differs,
                // so assigning an equal list raises no PropertyChanged.
                if (!IsPermissionSourceEquals(value))
                {
                    m_lPermissionSource = value;
                    SetChanged("PermissionSource");
                }
            }
        }

        /// <summary>
        /// Compares the two lists item by item and in order with CompareTo. The same entries in a
        /// different order count as different. Two null lists count as equal.
        /// </summary>
        public bool IsPermissionSourceEquals(List<PermissionConfig> comparable)
        {
            if (m_lPermissionSource == null && comparable == null)
            {
                return true;
            }

            if ((m_lPermissionSource == null && comparable != null) ||
                (m_lPermissionSource != null && comparable == null) ||
                (m_lPermissionSource.Count != comparable.Count))
            {
                return false;
            }

            for (int i = 0; i < m_lPermissionSource.Count; ++i)
            {
                if (m_lPermissionSource[i].CompareTo(comparable[i]) != 0)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Runs at most once until canUpdateSource is set back to true. The handler is expected to
        /// fill m_lPermissionSource, and afterwards each entry is hooked so its changes reach this
        /// instance.
        /// </summary>
        public virtual void UpdateItemsSource()
        {
            if (this.canUpdateSource)
            {
                if (this.ConfigurePermissionsEvent != null)
                {
                    this.ConfigurePermissionsEvent(this);
                }

                foreach (PermissionConfig config in m_lPermissionSource)
                {
                    config.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ChildChanged));
                }

                // Clearing the flag keeps a later call from raising the event again and adding a
                // second ChildChanged subscription to each entry.
                this.canUpdateSource = false;
            }
        }

        /// <summary>
        /// Forces a rebuild by resetting the guard before calling UpdateItemsSource.
        /// </summary>
        public void UpdateMementoItemsSource()
        {
            this.canUpdateSource = true;
            this.UpdateItemsSource();
        }

        /// <summary>
        /// Reconciles m_mPermissions with lPermission and returns true if they differ. A profile
        /// listed with a new value is updated, a new profile is added, and a stored profile absent
        /// from lPermission is removed. When canSetPermition is false nothing is written, so the
        /// call only reports whether a change would happen.
        /// </summary>
        public bool setPermissions(List<PermissionConfig> lPermission, bool canSetPermition)
        {
            bool bChanged = false;
            Dictionary<long, bool> dicoPassage = new Dictionary<long, bool>();

            // Every stored profile starts as "not seen". Any still false after the loop below is
            // missing from lPermission and counts as removed.
            foreach (long nId in this.m_mPermissions.Keys)
                dicoPassage.Add(nId, false);

            //Modifie les permissions avec les fichiers trouvés
            foreach (PermissionConfig config in lPermission)
            {
                bool bOldPermission;
                // A duplicate ProfileId in lPermission that is not yet stored goes to the else
                // branch. With canSetPermition true, its second Add throws because the key already
                // exists.
                if (m_mPermissions.TryGetValue(config.ProfileId, out bOldPermission))
                {
                    dicoPassage[config.ProfileId] = true;
                    if (bOldPermission != config.Permission)
                    {
                        if (canSetPermition)
                            m_mPermissions[config.ProfileId] = config.Permission;
                        bChanged = true;
                    }
                }
                else
                {
                    if (canSetPermition)
                        m_mPermissions.Add(config.ProfileId, config.Permission);
                    bChanged = true;
                }
            }

            // Removal runs here rather than inside the first loop, because m_mPermissions cannot
            // be changed while its Keys are being enumerated. dicoPassage is a separate copy of
            // those keys.
            foreach (long nId in dicoPassage.Keys)
            {
                if (!dicoPassage[nId])
                {
                    if (canSetPermition)
                        m_mPermissions.Remove(nId);
                    bChanged = true;
                }
            }

            return bChanged;
        }
        #region OnPropertyChanged

        protected void SetChanged(string sProp)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(sProp));
        }

        /// <summary>
        /// Registers an PropertyChangedEventHandler to the PropertyChanged event.
        /// </summary>
        /// <param name="handler">Handler to be registered to the PropertyChanged event.</param>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // An earlier handler with the same method and target is removed first so it does
            // not fire twice.
            if (this.PropertyChanged != null)
            {
                this.UnregisterOnPropertyChanged(handler);
            }

            this.PropertyChanged += handler;
        }

        /// <summary>
        /// Unregisters an PropertyChangedEventHandler from the PropertyChanged event.
        /// </summary>
        /// <param name="handler">Handler to be unregistered of the PropertyChanged event.</param>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.PropertyChanged == null)
            {
                return;
            }

            Delegate[] invocationList = this.PropertyChanged.GetInvocationList();
            for (int index = 0; index < invocationList.Length; ++index)
            {
                Delegate d = invocationList[index];
                // Matches on method and target, so a handler for another target object with the
                // same method is kept.
                if (d.Method == handler.Method && ReferenceEquals(d.Target, handler.Target))
                {
                    this.PropertyChanged -= (PropertyChangedEventHandler)d;
                }
            }
        }

        /// <summary>
        /// Determines whether another delegate has already been registered to the PropertyChanged event of this instance.
        /// </summary>
        /// <param name="prospectiveHandler">Handler to be registered to the PropertyChanged event.</param>
        /// <returns><c>true</c> if another PropertyChangedEventHandler has already been registered to the PropertyChanged event.</returns>
        public bool IsPropertyChangedEventHandlerRegistered(PropertyChangedEventHandler prospectiveHandler)
        {
            if (this.PropertyChanged != null)
            {
                foreach (Delegate existingHandler in this.PropertyChanged.GetInvocationList())
                {
                    // Matches on the method name only. A different method with the same name, or
                    // the same method on another target, also counts as registered.
                    if (existingHandler.Method.Name == prospectiveHandler.Method.Name)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether another delegate has already been registered to the ConfigurePermissionsEvent of this instance.
        /// </summary>
        /// <param name="prospectiveHandler">Handler to be registered to the PropertyChanged event.</param>
        /// <returns><c>true</c> if another ConfigurePermissionsHandler has already been registered to the ConfigurePermissionsEvent.</returns>
        public bool IsConfigurePermissionsEventHandlerRegistered(ConfigurePermissionsHandler prospectiveHandler)
        {
            if (this.ConfigurePermissionsEvent != null)
            {
                foreach (Delegate existingHandler in this.ConfigurePermissionsEvent.GetInvocationList())
                {
                    if (existingHandler.Method.Name == prospectiveHandler.Method.Name)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion
        #region IDisposable Membres
        /// <summary>
        /// IDispose automatique
        /// </summary>
        public void Dispose()
        {
            // Call the clean method
            Dispose(true);

            // Tell the Garbage Collector that we don't need to
            // call our destructor-like-method Dispose ()
            GC.SuppressFinalize(this);
        }
        private bool disposed = false;

        /// <summary>
        /// Vide la trace et oublie tout
        /// </summary>
        /// <param name="disposing">Est on entrain de disposer on non</param>
        protected virtual void Dispose(bool disposing)
        {
            // If you need thread safety, use a lock around these  
            // statements.  
            if (!this.disposed)
            {
                // If disposing equals true, dispose all fields  
                if (disposing)
                {
                    // Dispose managed resources.  
                    if (m_mPermissions != null)
                    {
                        m_mPermissions.Clear();
                        this.m_mPermissions = null;
                    }
                    if (m_lPermissionSource != null)
                    {
                        for (int i = 0; i < this.m_lPermissionSource.Count; i++)
                        {
                            // A new delegate built from ChildChanged matches the one added in
                            // UpdateItemsSource by method, so the unregister finds it.
                            this.m_lPermissionSource[i].UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ChildChanged));
                            this.m_lPermissionSource[i].Dispose();
                            this.m_lPermissionSource[i] = null;
                        }
                        this.m_lPermissionSource.Clear();
                        m_lPermissionSource = null;
                    }
                }

                // Note disposing has been done.  
                disposed = true;
            }
        }
        #endregion
    }

}
