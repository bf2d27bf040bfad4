using System;
using System.Collections.Generic;
using System.Linq;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;

namespace Graphics.Objects
{
    /// <summary>
    /// The object's permissions a screen script reads and sets per user profile (ScriptAbstracGObject's
    /// GetCanDoAction/SetCanDoAction/GetCanESign/SetCanESign), written from those callers: the
    /// object's own setting for the profile where it has one, else the profile's.
    /// </summary>
    public abstract partial class AbstractGObject
    {
        public bool GetCanDoAction(string profileName)
        {
            return GetProfilePermission(m_oCanEditDoActionPermissions, profileName, profile => profile.CanEditDoAction);
        }

        public void SetCanDoAction(string profileName, bool permission)
        {
            if (SetProfilePermission(m_oCanEditDoActionPermissions, profileName, permission))
            {
                SetChanged("CanEditDoAction");
                UpdateEditDoActionComponents();
            }
        }

        public bool GetCanESign(string profileName)
        {
            return GetProfilePermission(m_oCanEsignPermissions, profileName, profile => profile.CanEsign);
        }

        public void SetCanESign(string profileName, bool permission)
        {
            if (SetProfilePermission(m_oCanEsignPermissions, profileName, permission))
                SetChanged("CanEsign");
        }

        private static Profile FindProfile(string profileName)
        {
            IEnumerable<Profile> profiles = ProjectSettingsHandler.UserProfiles;
            return profiles?.FirstOrDefault(profile => profile.Name == profileName);
        }

        // False for a profile the project doesn't have.
        private static bool GetProfilePermission(LocalSecurityConfig permissions, string profileName, Func<Profile, bool> profileDefault)
        {
            Profile profile = FindProfile(profileName);
            if (profile == null)
                return false;
            bool? local = permissions?.Permissions != null ? permissions.getLocalPermission(profile.Id) : null;
            return local ?? profileDefault(profile);
        }

        // The object's own setting for the profile; false when the profile is unknown or nothing changed.
        private static bool SetProfilePermission(LocalSecurityConfig permissions, string profileName, bool permission)
        {
            Profile profile = FindProfile(profileName);
            if (profile == null || permissions == null)
                return false;
            if (permissions.Permissions == null)
                permissions.Permissions = new Dictionary<long, bool>();
            if (permissions.Permissions.TryGetValue(profile.Id, out bool current) && current == permission)
                return false;
            permissions.Permissions[profile.Id] = permission;
            return true;
        }
    }
}
