using ConfigSuite.ProjectSettings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace ConfigSuite.Security
{
    /// <summary>
    /// Serialized names are fixed here and on each member, so renaming a property does not change
    /// stored data.
    /// </summary>
    [DataContract(Name = "Profile", Namespace = "ConfigSuite.Security")]
    public class Profile : INotifyPropertyChanged, IGlobalSecurity, IDisposable
    {
        String m_name = null;
        String m_DomainName = null;
        bool m_bIsDomainProfile = false;
        bool m_bCanOpenGraphics = false;
        bool m_bCanCloseGraphics = false;
        bool m_bCanStartApp = false;
        bool m_bCanShutdownApp = false;
        bool m_bCanSwitchTask = false;
        bool m_bCanOpenTaskManager = false;
        bool m_bCanEditDoAction = false;
        /// <summary>
        /// E-signing is the only permission granted by default; all the others start off as false.
        /// </summary>
        bool m_bCanEsign = true;
        bool m_bIsReadOnly = false;

        long m_Id = 0;
        List<Profile> m_DependentProfiles = new List<Profile>();

        /// <summary>Gets or sets the Name of the profile.</summary>
        /// <value>The Name of the profile.</value>
        [DataMember(Name ="Name")]
        public String Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
                NotifyPropertyChanged("Name");
            }

        }

        /// <summary>Gets or sets the DomainName of the profile.</summary>
        /// <value>The DomainName of the profile.</value>
        [DataMember(Name = "DomainName")]
        public String DomainName
        {
            get
            {
                return m_DomainName;
            }
            set
            {
                m_DomainName = value;
                NotifyPropertyChanged("DomainName");
            }
        }

        /// <summary>Gets or sets the IsDomainProfile of the profile.</summary>
        /// <value>The IsDomainProfile of the profile.</value>
        [DataMember(Name = "IsDomainProfile")]
        public bool IsDomainProfile
        {
            get
            {
                return m_bIsDomainProfile;
            }
            set
            {
                m_bIsDomainProfile = value;
                NotifyPropertyChanged("IsDomainProfile");
                // IsEnableName is computed from this flag, so bindings to it are told to refresh
                // here as well.
                NotifyPropertyChanged("IsEnableName");
            }
        }

        /// <summary>Gets or sets the CanOpenGraphics of the profile.</summary>
        /// <value>The CanOpenGraphics of the profile.</value>
        [DataMember(Name = "CanOpenGraphics")]
        public bool CanOpenGraphics
        {
            get
            {
                return m_bCanOpenGraphics;
            }
            set
            {
                m_bCanOpenGraphics = value;
                NotifyPropertyChanged("CanOpenGraphics");
            }
        }

        /// <summary>Gets or sets the CanCloseGraphics of the profile.</summary>
        /// <value>The CanCloseGraphics of the profile.</value>
        [DataMember(Name = "CanCloseGraphics")]
        public bool CanCloseGraphics
        {
            get
            {
                return m_bCanCloseGraphics;
            }
            set
            {
                m_bCanCloseGraphics = value;
                NotifyPropertyChanged("CanCloseGraphics");
            }
        }

        /// <summary>Gets or sets the CanStartApp of the profile.</summary>
        /// <value>The CanStartApp of the profile.</value>
        [DataMember(Name = "CanStartApp")]
        public bool CanStartApp
        {
            get
            {
                return m_bCanStartApp;
            }
            set
            {
                m_bCanStartApp = value;
                NotifyPropertyChanged("CanStartApp");
            }
        }

        /// <summary>Gets or sets the CanShutdownApp of the profile.</summary>
        /// <value>The CanShutdownApp of the profile.</value>
        [DataMember(Name = "CanShutdownApp")]
        public bool CanShutdownApp
        {
            get
            {
                return m_bCanShutdownApp;
            }
            set
            {
                m_bCanShutdownApp = value;
                NotifyPropertyChanged("CanShutdownApp");
            }
        }

        /// <summary>Gets or sets the CanSwitchTask of the profile.</summary>
        /// <value>The CanSwitchTask of the profile.</value>
        [DataMember(Name = "CanSwitchTask")]
        public bool CanSwitchTask
        {
            get
            {
                return m_bCanSwitchTask;
            }
            set
            {
                m_bCanSwitchTask = value;
                NotifyPropertyChanged("CanSwitchTask");
            }
        }

        /// <summary>Gets or sets the CanOpenTaskManager of the profile.</summary>
        /// <value>The CanOpenTaskManager of the profile.</value>
        [DataMember(Name = "CanOpenTaskManager")]
        public bool CanOpenTaskManager
        {
            get
            {
                return m_bCanOpenTaskManager;
            }
            set
            {
                m_bCanOpenTaskManager = value;
                NotifyPropertyChanged("CanOpenTaskManager");
            }
        }

        /// <summary>Gets or sets the CanEditDoAction of the profile.</summary>
        /// <value>The CanEditDoAction of the profile.</value>
        [DataMember(Name = "CanEditDoAction")]
        public bool CanEditDoAction
        {
            get
            {
                return m_bCanEditDoAction;
            }
            set
            {
                m_bCanEditDoAction = value;
                NotifyPropertyChanged("CanEditDoAction");
            }
        }

        /// <summary>Gets or sets the CanEsign of the profile.</summary>
        /// <value>The CanEsign of the profile.</value>
        [DataMember(Name = "CanEsign")]
        public bool CanEsign
        {
            get
            {
                return m_bCanEsign;
            }
            set
            {
                m_bCanEsign = value;
                NotifyPropertyChanged("CanEsign");
            }
        }

        /// <summary>Gets or sets the IsReadOnly of the profile.</summary>
        /// <value>The IsReadOnly of the profile.</value>
        [DataMember(Name = "IsReadOnly")]
        public bool IsReadOnly
        {
            get
            {
                return m_bIsReadOnly;
            }
            set
            {
                m_bIsReadOnly = value;
                NotifyPropertyChanged("IsReadOnly");
            }
        }

        /// <summary>Gets the id.</summary>
        /// <value>The id.</value>
        [DataMember(Name = "Id")]
        public long Id
        {
            get
            {
                return m_Id;
            }
            // The Id is set only from inside the class, at construction or through SetId, which
            // still raises a change notice.
            private set
            {
                m_Id = value;
                NotifyPropertyChanged("Id");
            }
        }
  
        /// <summary>Initializes a new instance of the <see cref="Profile" /> class.</summary>
        public Profile(String sName)
            : this()
        {
            Name = sName;
        }

        /// <summary>Initializes a new instance of the <see cref="Profile" /> class.</summary>
        public Profile(Profile oProfile)
        {
            // Comparing a new instance to its argument can never be true, so this guard never
            // returns early; a null argument throws at the next line.
            if (this == oProfile)
                return;

            // The copy keeps the source Id instead of drawing a new one, so it is equal to the
            // source under Equals.
            Id = oProfile.Id;
            copyData(oProfile);
        }

        /// <summary>Initializes a new instance of the <see cref="Profile" /> class.</summary>
        public Profile()
        {
            // Every default-constructed profile draws its Id from the project settings, including
            // the one built by the name constructor through this().
            Id = ProjectSettingsHandler.getNextId();
        }

        /// <summary>
        /// Set the profile id.
        /// </summary>
        public void SetId(long id)
        {
            Id = id;
        }

        /// <summary>Copies the data.</summary>
        /// <param name="oProfile">The profile.</param>
        public void copyData(Profile oProfile)
        {
            Name = oProfile.Name;
            DomainName = oProfile.DomainName;
            IsDomainProfile = oProfile.IsDomainProfile;
            CanOpenGraphics = oProfile.CanOpenGraphics;
            CanCloseGraphics = oProfile.CanCloseGraphics;
            CanStartApp = oProfile.CanStartApp;
            CanShutdownApp = oProfile.CanShutdownApp;
            CanSwitchTask = oProfile.CanSwitchTask;
            CanOpenTaskManager = oProfile.CanOpenTaskManager;
            CanEditDoAction = oProfile.CanEditDoAction;
            CanEsign = oProfile.CanEsign;
            IsReadOnly = oProfile.IsReadOnly;
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (this == obj)
                return true;

            Profile oRuleset = obj as Profile;

            if (oRuleset == null)
                return false;

            // Equality rests on Id alone, so two profiles with different names or permissions but
            // the same Id compare equal.
            if (oRuleset.Id != Id)
                return false;

            return true;
        }

        /// <summary>Returns a hash code for this instance.</summary>
        /// <returns>A hash code for this instance.</returns>
        public override int GetHashCode()
        {
            // This hash comes from Id, the same value Equals compares, so equal profiles hash alike.
            return Id.GetHashCode();
        }

        /// <summary>
        /// True only for non-domain profiles, so the name can be edited only when the profile is
        /// not a domain profile.
        /// </summary>
        public Boolean IsEnableName
        {
            get
            {
                return !IsDomainProfile;
            }
        }

        /// <summary>
        /// The list can be swapped or set to null from outside, so the merge methods check for null
        /// before reading it. It carries no DataMember, so it is not serialized.
        /// </summary>
        public List<Profile> DependentProfiles { get => m_DependentProfiles; set => m_DependentProfiles = value; }

        /// <summary>
        /// With dependents, this returns their names joined by ", " (for example "A, B"), leaving
        /// out this profile's own name. With a null or empty list it returns Name instead.
        /// </summary>
        public String GetDependentProfileName()
        {
            String sTest = "";
            if (m_DependentProfiles != null)
            {
                if (m_DependentProfiles.Count > 0)
                {
                    sTest = "";

                    for (int i = 0; i < m_DependentProfiles.Count; i++)
                    {
                        sTest += m_DependentProfiles[i].Name;
                        // No separator after the last entry, so three names give "A, B, C".
                        if (i != m_DependentProfiles.Count - 1)
                            sTest += ", ";
                    }

                    return sTest;
                }
            }


            return Name;
        }

        /// <summary>
        /// Merges this profile's permission with its dependent profiles by OR, so any one profile
        /// that grants it is enough. A null or empty list returns this profile's own value, and the
        /// list is read one level deep only.
        /// </summary>
        public Boolean GetDependentCanEditDoAction()
        {
            Boolean bRes = CanEditDoAction;
            if (m_DependentProfiles != null)
            {
                foreach (Profile p in m_DependentProfiles)
                    bRes = (p.CanEditDoAction || bRes);
            }

            return bRes;
        }

        public Boolean GetDependentCanEsign()
        {
            Boolean bRes = CanEsign;
            if (m_DependentProfiles != null)
            {
                foreach (Profile p in m_DependentProfiles)
                    bRes = (p.CanEsign || bRes);
            }

            return bRes;
        }

        public Boolean GetDependentCanOpenGraphics()
        {
            Boolean bRes = CanOpenGraphics;
            if (m_DependentProfiles != null)
            {
                foreach (Profile p in m_DependentProfiles)
                    bRes = (p.CanOpenGraphics || bRes);
            }

            return bRes;
        }

        public Boolean GetDependentCanCloseGraphics()
        {
            Boolean bRes = CanCloseGraphics;
            if (m_DependentProfiles != null)
            {
                foreach (Profile p in m_DependentProfiles)
                    bRes = (p.CanCloseGraphics || bRes);
            }

            return bRes;
        }

        public Boolean GetDependentCanStartApp()
        {
            Boolean bRes = CanStartApp;
            if (m_DependentProfiles != null)
            {
                foreach (Profile p in m_DependentProfiles)
                    bRes = (p.CanStartApp || bRes);
            }

            return bRes;
        }

        public Boolean GetDependentCanShutdownApp()
        {
            Boolean bRes = CanShutdownApp;
            if (m_DependentProfiles != null)
            {
                foreach (Profile p in m_DependentProfiles)
                    bRes = (p.CanShutdownApp || bRes);
            }

            return bRes;
        }

        public Boolean GetDependentCanSwitchTask()
        {
            Boolean bRes = CanSwitchTask;
            if (m_DependentProfiles != null)
            {
                foreach (Profile p in m_DependentProfiles)
                    bRes = (p.CanSwitchTask || bRes);
            }

            return bRes;
        }

        public Boolean GetDependentCanOpenTaskManager()
        {
            Boolean bRes = CanOpenTaskManager;
            if (m_DependentProfiles != null)
            {
                foreach (Profile p in m_DependentProfiles)
                    bRes = (p.CanOpenTaskManager || bRes);
            }

            return bRes;
        }

        public Boolean GetDependentIsReadOnly()
        {
            Boolean bRes = IsReadOnly;
            if (m_DependentProfiles != null)
            {
                foreach (Profile p in m_DependentProfiles)
                    bRes &= (p.IsReadOnly ? bRes : false);
            }

            return bRes;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            // Raises the event only when a handler is attached; a profile with no listeners
            // changes silently.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
        public void Dispose()
        {
            Dispose(true);
            // The class declares no finalizer, so this only stops a subclass finalizer from
            // running again.
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Clears only the name strings; the first call sets the flag so later calls do nothing.
        /// Permissions and dependents stay as they are.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_bDisposed)
            {
                if (disposing)
                {
                    m_name = null;
                    m_DomainName = null;
                }

                m_bDisposed = true;
            }
        }
        private bool m_bDisposed; // To detect redundant calls
    }
}
