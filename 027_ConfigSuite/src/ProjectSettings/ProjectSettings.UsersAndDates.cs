using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using ConfigSuite.Security;

namespace ConfigSuite.ProjectSettings
{
    public partial class ProjectSettings
    {
        // The time zone is stored by its id.
        [System.Runtime.Serialization.DataMember(Name = "LocalTimeZone")]
        private string _localTimeZoneId;

        public TimeZoneInfo LocalTimeZone
        {
            get
            {
                if (!string.IsNullOrEmpty(this._localTimeZoneId))
                {
                    try
                    {
                        return TimeZoneInfo.FindSystemTimeZoneById(this._localTimeZoneId);
                    }
                    catch (TimeZoneNotFoundException)
                    {
                    }
                }
                return TimeZoneInfo.Local;
            }
            set
            {
                this._localTimeZoneId = value?.Id;
                this.Changed = true;
            }
        }

        public ReadOnlyCollection<User> Users
        {
            get { return this._users.AsReadOnly(); }
        }

        public ReadOnlyCollection<Profile> UserProfiles
        {
            get { return this._userProfiles.AsReadOnly(); }
        }

        /// <summary>
        /// Copies of the profiles, to be edited without touching the stored ones.
        /// </summary>
        public List<Profile> CopyProfiles
        {
            get { return this._userProfiles.Select(p => new Profile(p)).ToList(); }
        }

        public string DateFormat
        {
            get { return this._dateFormat; }
            set
            {
                this._dateFormat = value;
                // The separator the format is written with, so that DateFormatWithSeparator can
                // put the chosen separator in its place.
                this._lastDateSeparator = value?.FirstOrDefault(c => !char.IsLetter(c)) is char c && c != default(char) ? c.ToString() : null;
                this.Changed = true;
            }
        }

        public string DateSeparator
        {
            get { return this._dateSeparator; }
            set
            {
                if (this._lastDateSeparator == null)
                    this._lastDateSeparator = this._dateSeparator;
                this._dateSeparator = value;
                this.Changed = true;
            }
        }

        public string LastDateSeparator
        {
            get { return this._lastDateSeparator; }
        }

        public string TimeFormat
        {
            get { return this._timeFormat; }
            set { this._timeFormat = value; this.Changed = true; }
        }

        public bool GetEngineeringAccess()
        {
            return this.EngineeringAccess;
        }

        public void ArchivablePassword(string value)
        {
            this._archivablePassword = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerSourceSelection(Dictionary<string, List<string>> value)
        {
            this._runtimeLoggerSourceSelection = value;
            this.Changed = true;
        }

        public void SetRuntimeLoggerSourceOverrides(Dictionary<string, List<string>> value)
        {
            this._runtimeLoggerSourceOverrides = value;
            this.Changed = true;
        }

        /// <summary>
        /// The part of the settings' hash between the engineering access flag and EPHC (RegenerateHashCode): the
        /// engineering access password, which ValidateHashCode reads back from the written file in that place.
        /// </summary>
        public string AllProfilesScreens()
        {
            return this.EngineeringAccessPassword;
        }

        /// <summary>
        /// Links each user to the stored profile of the same name, after loading.
        /// </summary>
        public void Prepare(object context)
        {
            if (this._users == null)
                this._users = new List<User>();
            if (this._userProfiles == null)
                this._userProfiles = new List<Profile>();
            foreach (User user in this._users)
            {
                if (user.UserProfile == null)
                    continue;
                Profile profile = this._userProfiles.FirstOrDefault(p => p.Name == user.UserProfile.Name);
                if (profile != null)
                    user.UserProfile = profile;
            }
        }

        /// <summary>
        /// The version the project was last saved with.
        /// </summary>
        public string GetJalleTixOldVersion()
        {
            return this.JalleTixVersion;
        }

        public void UpdateVersion(string version)
        {
            if (!string.IsNullOrEmpty(version))
                this.JalleTixVersion = version;
        }

        /// <summary>
        /// Adds the user with the next free id. The result holds the login and whether a user with
        /// that login was already there (then nothing is added).
        /// </summary>
        public object[] AddNewUser(User user)
        {
            bool repeated = this._users.Any(u => string.Equals(u.Login, user.Login, StringComparison.OrdinalIgnoreCase));
            if (!repeated)
            {
                user.SetId(this._users.Count == 0 ? 0 : this._users.Max(u => u.Id) + 1);
                this._users.Add(user);
                this.Changed = true;
            }
            return new object[] { user.Login, repeated };
        }

        public void RemoveUser(User user)
        {
            if (this._users.Remove(user))
                this.Changed = true;
        }

        public void AddNewProfile(Profile profile)
        {
            profile.SetId(this._userProfiles.Count == 0 ? 0 : this._userProfiles.Max(p => p.Id) + 1);
            this._userProfiles.Add(profile);
            this.Changed = true;
        }

        public List<PermissionConfig> getCanOpenGraphicsPermissions()
        {
            return this.GetPermissions(p => p.CanOpenGraphics);
        }

        public List<PermissionConfig> getCanCloseGraphicsPermissions()
        {
            return this.GetPermissions(p => p.CanCloseGraphics);
        }

        public List<PermissionConfig> getCanEditDoActionPermissions()
        {
            return this.GetPermissions(p => p.CanEditDoAction);
        }

        public List<PermissionConfig> getCanEsignPermissions()
        {
            return this.GetPermissions(p => p.CanEsign);
        }

        // One entry a profile, with the permission the profile grants everywhere.
        private List<PermissionConfig> GetPermissions(Func<Profile, bool> permission)
        {
            List<PermissionConfig> result = new List<PermissionConfig>();
            foreach (Profile profile in this._userProfiles)
            {
                PermissionConfig config = new PermissionConfig();
                config.ProfileId = profile.Id;
                config.ProfileName = profile.Name;
                config.Location = EPermissionLocation.Global;
                config.Permission = permission(profile);
                config.DefaultPermission = config.Permission;
                result.Add(config);
            }
            return result;
        }
    }
}
