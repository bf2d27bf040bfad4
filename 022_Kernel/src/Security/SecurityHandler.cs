/*
 * Keeps the signed-in user state for the runtime and viewer, and drives login, logoff, user and
 * password maintenance, e-signature checks and desktop lockdown. When project settings start, the
 * registered handler rebuilds the user and profile lookups. Unless a settings change is in
 * progress, it then makes the default user current. Login and logoff swap CurrentUser, whose
 * setter mirrors the name, the profile and the activation time into ViewerTagManager tags. Failed
 * logins are counted in static state and, through IsBlockedTillTime, can block further attempts
 * for the configured number of minutes. Task manager, lock and logoff options are switched through
 * Windows policy registry values, and a low-level keyboard hook callback swallows system key
 * combinations.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using ConfigSuite.Security;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Kernel.Security
{
    public abstract partial class SecurityHandler
    {
        /// <summary>
        /// Must run before project settings start. Until projectSettingsStartedHandler has run, the
        /// user dictionaries stay null and the local lookup in TryGetUser cannot work.
        /// </summary>
        public static void init()
        {
            //Register Project Settings Started Event
            ProjectSettingsHandler.RegisterProjectSettingsStarted(new ProjectSettingsStartedHandler(projectSettingsStartedHandler));
        }

        /// <summary>
        /// When true, projectSettingsStartedHandler still rebuilds the lookup dictionaries but
        /// returns before touching CurrentUser or the task settings. The methods below raise it
        /// while they edit users or the initial user and lower it afterwards. An exception between
        /// those two steps leaves it raised.
        /// </summary>
        private static bool changingProjectSettingsFile = false;

        public static bool ChangingProjectSettingsFile
        {
            get { return changingProjectSettingsFile; }
            set { changingProjectSettingsFile = value; }
        }

        /// <summary>
        /// Runs on each project settings start. The default user is the one whose Name equals
        /// InitialUser, falling back to the first user in the list; an empty user list makes
        /// Users[0] throw.
        /// </summary>
        private static void projectSettingsStartedHandler()
        {
            DefaultUser = ProjectSettingsHandler.CurrentProjectSetting.Users.FirstOrDefault(
                u => u.Name == ProjectSettingsHandler.InitialUser);
            if (DefaultUser == null)
                DefaultUser = ProjectSettingsHandler.CurrentProjectSetting.Users[0];

            // Fresh dictionaries replace the old ones on each start, so users removed from
            // settings drop out of the lookups. Dictionary.Add throws on a duplicate key, so two
            // users sharing a Login or an Id stop the rebuild part way.
            m_users = new System.Collections.Generic.Dictionary<string, ConfigSuite.Security.User>();
            m_usersById = new System.Collections.Generic.Dictionary<long, ConfigSuite.Security.User>();

            foreach (ConfigSuite.Security.User user in ProjectSettingsHandler.CurrentProjectSetting.Users)
            {
                m_users.Add(user.Login, user);
                m_usersById.Add(user.Id, user);
            }

            // Profiles are indexed the same way, by Name and by Id, and duplicate names or ids
            // throw just as users do.
            m_profiles = new System.Collections.Generic.Dictionary<string, ConfigSuite.Security.Profile>();
            m_profilesById = new System.Collections.Generic.Dictionary<long, ConfigSuite.Security.Profile>();

            foreach (ConfigSuite.Security.Profile profile in ProjectSettingsHandler.CurrentProjectSetting.UserProfiles)
            {
                m_profiles.Add(profile.Name, profile);
                m_profilesById.Add(profile.Id, profile);
            }

            // A settings change made through this class keeps the logged-in user instead of
            // falling back to the default one.
            if (changingProjectSettingsFile)
                return;

            CurrentUser = DefaultUser;
            // Only the viewer applies task manager and task switch state at startup. The
            // PermissionHandler answers are passed as they are in the first branch and inverted in
            // the second.
            if (ConfigSuite.RuntimeConfiguration.Program.IsViewer)
            {
                if (DefaultUser.UserProfile.CanOpenTaskManager || !CurrentUser.UserProfile.CanOpenTaskManager)
                {
                    EnableTaskManager(PermissionHandler.CanOpenTaskManager());
                    EnableTaskSwitch(PermissionHandler.CanSwitchTask());
                }
                else
                {
                    EnableTaskManager(!PermissionHandler.CanOpenTaskManager());
                    EnableTaskSwitch(!PermissionHandler.CanSwitchTask());
                }
            }
        }

        /// <summary>
        /// Property representing the Current User
        /// </summary>
        private static User m_CurrentUser;

        /// <summary>
        /// The setter is private, so only this class replaces the current user, and it acts only
        /// when the new value differs. A new user copies its profile name and name into the
        /// ViewerTagManager tags and restamps LastActivatedTime. Null clears both tags to empty
        /// strings and leaves LastActivatedTime as it was.
        /// </summary>
        public static ConfigSuite.Security.User CurrentUser
        {
            get { return SecurityHandler.m_CurrentUser; }
            private set
            {
                if (SecurityHandler.m_CurrentUser != value)
                {
                    SecurityHandler.m_CurrentUser = value;

                    if (SecurityHandler.m_CurrentUser != null)
                    {
                        Tag.ViewerTagManager.CurrentUserProfileName = value.UserProfile.Name;
                        Tag.ViewerTagManager.CurrentUserName = value.Name;
                        LastActivatedTime = DateTime.Now;
                    }
                    else
                    {
                        Tag.ViewerTagManager.CurrentUserName = "";
                        Tag.ViewerTagManager.CurrentUserProfileName = "";
                    }
                }
            }
        }

        /// <summary>
        /// Property representing the Last Time the User was activated
        /// </summary>
        private static DateTime m_LastActivatedTime;

        /// <summary>
        /// Setting this also copies the time into ViewerTagManager.LastActivatedTime, so the tag
        /// and the field stay equal as long as both change only through this setter.
        /// </summary>
        public static DateTime LastActivatedTime
        {
            get { return SecurityHandler.m_LastActivatedTime; }
            set
            {
                SecurityHandler.m_LastActivatedTime = value;
                Tag.ViewerTagManager.LastActivatedTime = value;
            }
        }

        /// <summary>
        /// The settings start handler overwrites this value, and logoff makes it the current user
        /// again.
        /// </summary>
        private static User m_DefaultUser;

        public static User DefaultUser
        {
            get { return SecurityHandler.m_DefaultUser; }
            set { SecurityHandler.m_DefaultUser = value; }
        }
        /// <summary>
        /// Property representing the Current Profile
        /// </summary>
        public static Profile CurrentProfile
        {
            // Null when no user is current. Otherwise it reads CurrentUser.UserProfile live, so a
            // profile assigned to that object shows here at once.
            get { return CurrentUser != null ? CurrentUser.UserProfile : null; }
        }

        /// <summary>
        /// the number of failed login attempts,
        /// should be reset upon successful login
        /// </summary>
        private static int m_FailedLoginAttempts = 0;

        /// <summary>
        /// Read-only from outside. Login increments it on failures when update is true and clears
        /// it on success, and ResetFailedAttempts also clears it.
        /// </summary>
        public static int FailedLoginAttempts
        {
            get { return m_FailedLoginAttempts; }
        }

        /// <summary>
        /// Clear the failed login attempts count, this method serves for the login forms.
        /// </summary>
        public static void ResetFailedAttempts()
        {
            m_FailedLoginAttempts = 0;
        }

        public static ConfigSuite.Security.User m_UserLogin;

        public static ConfigSuite.Security.User UserLogin
        {
            get { return SecurityHandler.m_UserLogin; }
            set { SecurityHandler.m_UserLogin = value; }
        }

        /*
         * Date and time when logging in was last blocked
         */
        private static DateTime? m_LastLoginAttemptTime = null;

        /// <summary>
        /// whether user has reached the login attempt threshold or not
        /// </summary>
        /// <returns></returns>
        private static bool IsBlockedTillTime()
        {
            // Blocked while fewer than LoginBlockedTime minutes have passed since
            // m_LastLoginAttemptTime, and never blocked when no time is recorded. Example: with a
            // 5 minute setting and a stamp at 10:00, the method gives true at 10:03 because 3 < 5,
            // and false from 10:05 on.
            TimeSpan? span = null;
            if (m_LastLoginAttemptTime.HasValue)
                span = DateTime.Now - m_LastLoginAttemptTime.GetValueOrDefault();
            else
                return false;
            if (!span.HasValue)
                return false;

            // TimeSpan(hours, minutes, seconds) reads the setting as whole minutes. A setting of 0
            // gives an empty span, so no attempt is ever blocked.
            TimeSpan loginBlockedTime = new TimeSpan(0, ProjectSettingsHandler.SecuritySettings.LoginBlockedTime, 0);

            return span.GetValueOrDefault() < loginBlockedTime;
        }

        /// <summary>
        /// Tries to Log In the User with the given Login and Password
        /// </summary>
        /// <param name="sLogin">Login name</param>
        /// <param name="sPassword">Login password</param>
        /// <param name="domainUser">Domain User Login</param>
        /// <param name="domainPassword">Domain User Password</param>
        /// <returns>Sucess</returns>
        public static LoginError Login(string sLogin, string sPassword, string domainUser, string domainPassword, bool update = true)
        {
            // A block still in force returns MAX_ATTEMPTS before the user is looked up or any
            // failure is counted.
            if (IsBlockedTillTime())
            {
                Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Messages.RuntimeSource.Security, string.Format(StringTable.SecurityHandler_LoginBlocked_Msg, ProjectSettingsHandler.SecuritySettings.LoginBlockedTime));
                return LoginError.MAX_ATTEMPTS;
            }

            // Once a block has expired, the stamp is cleared, so a new block starts only if this
            // attempt stamps it again below.
            m_LastLoginAttemptTime = null;

            // Looks in the runtime service's user list when the viewer tag manager is running,
            // otherwise in the local login dictionary. Either miss then falls back to a domain
            // lookup with the given domain credentials.
            User user = TryGetUser(sLogin, domainUser, domainPassword, true);
            string sError = string.Empty;
            if (user != null)
            {
                // On a wrong password, sError may carry a number that is turned into the returned
                // LoginError at the end of the method.
                if (user.IsPasswordCorrect(sPassword, ref sError))
                {
                    if (ConfigSuite.RuntimeConfiguration.Program.IsViewer || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                    {
                        // Viewer and runtime builds refuse the login when either the first-login
                        // check or the expiration check fails. This return leaves CurrentUser, the
                        // failure counter and the audit log unchanged.
                        if (!ConfigSuite.Security.SecurityHelper.CheckFirstLogin(user) || !ConfigSuite.Security.SecurityHelper.CheckHasExpirationPeriod(user))
                        {
                            return LoginError.PASSWORD_NEWPASS_NEEDED;
                        }
                    }

                    Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.NORMAL, Messages.RuntimeSource.Security, string.Format(ConfigSuite.Internationalization.StringTable.SecurityHandler_Loginlog, user.Name));

                    // With update false the credentials are only verified: the current user, the
                    // stored login and the task permissions stay as they are. The success is still
                    // logged and audited, and it still clears the failure counter.
                    if (update)
                    {
                        CurrentUser = user;
                        ConfigSuite.ProjectSettings.ProjectSettingsHandler.UserLogin = user.Name;
                        EnableTaskManager(PermissionHandler.CanOpenTaskManager());
                        EnableTaskSwitch(PermissionHandler.CanSwitchTask());
                    }

                    if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.AuditEnabled)
                        Helpers.AuditHelper.AuditLog(sLogin, "Login accepted", "login", string.Empty);

                    // Reset if the login was successful
                    ResetFailedAttempts();
                    return LoginError.SUCCESS;
                }
            }
            else
            {
                // An unknown login is counted only when update is true, and is audited when
                // auditing is on.
                if (update)
                {
                    // Increment failed login attempts
                    m_FailedLoginAttempts++;
                }
                if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.AuditEnabled)
                    AuditHelper.AuditLog(sLogin, "Login failed", "login failed", string.Empty);

                // When CheckBlockLoginTries returns true for the current count, the method returns
                // without stamping a block. Otherwise it stamps now, so IsBlockedTillTime refuses
                // the next attempts for LoginBlockedTime minutes.
                if (ConfigSuite.Security.SecurityHelper.CheckBlockLoginTries(m_FailedLoginAttempts))
                    return LoginError.WRONG_USER;

                // Update last login attempt time
                m_LastLoginAttemptTime = DateTime.Now;
                Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Messages.RuntimeSource.Security, string.Format(StringTable.SecurityHandler_LoginBlocked_Msg, ProjectSettingsHandler.SecuritySettings.LoginBlockedTime));
                return LoginError.WRONG_USER;
            }

            // The wrong-password path counts and audits in the same way as the unknown-user path
            // above.
            if (update)
            {
                // Increment failed login attempts
                m_FailedLoginAttempts++;
            }
            if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.AuditEnabled)
                AuditHelper.AuditLog(sLogin, "Login failed", "login failed", string.Empty);

            // A user that was found but whose password check failed arrives here; an unknown user
            // returns above after its own counting.
            if (!ConfigSuite.Security.SecurityHelper.CheckBlockLoginTries(m_FailedLoginAttempts))
            {
                // Update last login attempt time
                m_LastLoginAttemptTime = DateTime.Now;
                Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Messages.RuntimeSource.Security, string.Format(StringTable.SecurityHandler_LoginBlocked_Msg, ProjectSettingsHandler.SecuritySettings.LoginBlockedTime));
            }

            // A numeric sError left by the password check is cast straight to LoginError and
            // returned instead of WRONG_PASSWORD. For example, "7" returns (LoginError)7 whether
            // or not the enum names that value. Empty or non-numeric text falls through.
            int days = 0;
            if (!string.IsNullOrEmpty(sError) && int.TryParse(sError, out days))
            {
                return (LoginError)days;
            }

            return LoginError.WRONG_PASSWORD;
        }

        /// <summary>
        /// Get the Initial User Name
        /// </summary>
        /// <returns>The Initial User Name</returns>
        public static string GetInitialUser()
        {
            return ProjectSettingsHandler.InitialUser;
        }

        /// <summary>
        /// Set the Initial User Name
        /// </summary>
        /// <param name="userName">The User Name</param>
        /// <returns>0 on success</returns>
        public static int SetInitialUser(string userName)
        {
            string sMsg = string.Empty;

            // Matches by display Name, not Login, and stores that Name as InitialUser. Returns 0
            // on success and 1 when no user has the name, logging at NORMAL or WARN level.
            var user = ProjectSettingsHandler.Users.FirstOrDefault(
                w => w.Name == userName);

            if (user != null)
            {
                // Raised around the assignment so that, if the assignment leads to a settings
                // start, the handler keeps the current user.
                changingProjectSettingsFile = true;

                ProjectSettingsHandler.InitialUser = user.Name;

                changingProjectSettingsFile = false;

                sMsg = string.Format(StringTable.ChangeInitialUserProfile_User, userName);
                Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.NORMAL, Messages.RuntimeSource.Security, sMsg);
                return 0;
            }
            else
            {
                sMsg = string.Format(StringTable.ChangeUserProfile_User_NotFound, userName);
                Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARN, Messages.RuntimeSource.Security, sMsg);
                return 1;
            }
        }

        /// <summary>
        /// With requestUsers false, the local dictionary is used even in the viewer. The service
        /// lookup skips every domain user and matches the rest by Login. The local lookup is also
        /// keyed by Login and needs the dictionary built on settings start, and a null username
        /// makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public static User TryGetUser(string username, string domainUser = null, string domainPassword = null, bool requestUsers = true)
        {
            User user = null;
            if (Tag.ViewerTagManager.IsRunning && requestUsers)
            {
                //In Viewer, try requesting the user list to the runtime
                user = AppClient.ServiceClientHelper.GetAllUsers().FirstOrDefault(
                    userInfo =>
                    {
                        if (userInfo.IsDomainUser)
                        {
                            return false;
                        }
                        else //otherwise compare the Client Login
                        {
                            return userInfo.Login == username;
                        }
                    });
            }
            else
                m_users.TryGetValue(username, out user);

            // Any miss, local or remote, falls back to a domain lookup by login. An error text
            // from that lookup is logged as a warning, and the user it returns, possibly null, is
            // passed back.
            if (user == null)
            {
                string error = "";
                user = ConfigSuite.Security.SecurityHelper.GetUserDomainByLogin(ref error, username, domainUser, domainPassword);
                if (!string.IsNullOrEmpty(error))
                {
                    Helpers.RuntimeLogger.Log(LogLevel.MessageSeverity.WARN, RuntimeSource.Security, error);
                }
            }
            return user;
        }

        /// <summary>
        /// Log off the User currently logged into
        /// </summary>
        public static void logoff(string auditMessage, bool updateLastUserInteraction = true)
        {
            // The name is taken before CurrentUser is replaced, so the log line and the audit
            // entry name the user who is leaving. With no current user the name is empty.
            string currentUser = (CurrentUser != null) ? CurrentUser.Name : "";

            Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.NORMAL, Messages.RuntimeSource.Security, string.Format(StringTable.SecurityHandler_LogoffLog, currentUser));

            // Logging off returns to the default user, not to no user. The setter does nothing if
            // the default user is already current.
            CurrentUser = DefaultUser;

            if (DefaultUser != null)
            {
                ProjectSettingsHandler.UserLogin = DefaultUser.Name;
            }

            // Outside the viewer, logoff stops after switching users: no task permission change,
            // no interaction stamp and no audit entry.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsViewer)
                return;

            if (DefaultUser.UserProfile.CanOpenTaskManager || !CurrentUser.UserProfile.CanOpenTaskManager)
            {
                EnableTaskManager(PermissionHandler.CanOpenTaskManager());
                EnableTaskSwitch(PermissionHandler.CanSwitchTask());
            }
            else
            {
                EnableTaskManager(!PermissionHandler.CanOpenTaskManager());
                EnableTaskSwitch(!PermissionHandler.CanSwitchTask());
            }

            if (updateLastUserInteraction)
            {
                Tag.ViewerTagManager.LastUserInteraction = DateTime.Now;
            }

            // Unlike in Login, this audit call does not check AuditEnabled.
            Helpers.AuditHelper.AuditLog(currentUser, auditMessage, "logoff", string.Empty);
        }

        /// <summary>
        /// ads a user to the loaded user file, as well as append it to the already loaded user list
        /// </summary>
        /// <param name="sName">The name of the user</param>
        /// <param name="sLogin">The login of the user</param>
        /// <param name="sPassword">Password for the User</param>
        /// <param name="sProfile">The Account Profile for the User</param>
        /// <returns></returns>
        public static bool addUser(string sName, string sLogin, string sPassword, string sProfile)
        {
            // Checks run in this order: name, login, profile, password strength. Only the strength
            // failure is logged.
            if (string.IsNullOrEmpty(sName)) { return false; } //cannot have empty user name
            if (string.IsNullOrEmpty(sLogin)) { return false; } //cannot have empty login

            User user = new User(sName, sLogin, sPassword);

            //get the User Profile from Profiles List
            user.UserProfile = user.ListOfUserProfiles.FirstOrDefault(
                sp => sp.Name == sProfile);

            // The profile name must equal an entry in the new user's ListOfUserProfiles exactly.
            // No match returns false without a log.
            if (user.UserProfile == null)
                return false;

            if (!ConfigSuite.Security.SecurityHelper.CheckStrongPassword(sPassword))
            {
                Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARN, Messages.RuntimeSource.Security, StringTable.AddUser_Error_StrongPassword);
                return false;
            }

            // AddNewUser returns an array whose second element is a bool marking a repeat, and
            // whose first element goes into the repeat message. Settings are saved before that
            // flag is read, so the save happens on both outcomes.
            object[] result = ProjectSettingsHandler.CurrentProjectSetting.AddNewUser(user);

            ConfigSuite.ProjectSettings.ProjectSettingsHandler.saveProjectSettings();

            if ((bool)result[1])
            {
                Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.NORMAL, Messages.RuntimeSource.Security, string.Format(StringTable.SecurityHandler_Repeated, result[0].ToString()));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Remove the specified user from the user list for the project
        /// </summary>
        /// <param name="sName">The name of the user to remove</param>
        /// <returns></returns>
        public static bool removeUser(string sName)
        {
            // Removes the first user whose display Name matches. Returns false without logging
            // when none matches; otherwise it saves settings and logs the removal.
            User user = ConfigSuite.ProjectSettings.ProjectSettingsHandler.Users.FirstOrDefault(
                u => u.Name == sName);

            if (user == null)
                return false;

            ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting.RemoveUser(user);

            ConfigSuite.ProjectSettings.ProjectSettingsHandler.saveProjectSettings();

            Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.NORMAL, Messages.RuntimeSource.Security, string.Format(StringTable.SecurityHandler_UserRemoved, user.Name));

            return true;
        }

        /// <summary>
        /// Changes User Profile
        /// </summary>
        /// <param name="userName">User Name</param>
        /// <param name="profileName">Profile Name</param>
        /// <returns>True if successfully change user profile</returns>
        public static bool ChangeUserProfile(string userName, string profileName)
        {
            // Both names are required. The user and the profile are each found by Name, and each
            // miss is logged as a warning and returns false.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(profileName))
            {
                Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARN, Messages.RuntimeSource.Security, StringTable.ChangeUserProfile_EmptyParam);
                return false;
            }

            User user = ProjectSettingsHandler.Users.FirstOrDefault(
                u => u.Name == userName);

            string sMsg = string.Empty;
            if (user == null)
            {
                sMsg = string.Format(StringTable.ChangeUserProfile_User_NotFound, userName);
                Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARN, Messages.RuntimeSource.Security, sMsg);
                return false;
            }

            Profile p = ProjectSettingsHandler.UserProfiles.FirstOrDefault(
                profile => profile.Name == profileName);

            if (p != null)
            {
                // The flag stays raised across both the edit and the save, so a settings restart
                // during them keeps the current user.
                changingProjectSettingsFile = true;

                user.UserProfile = p;

                // CurrentUser can be a different object from the settings entry, for instance one
                // returned by the service in the viewer, so its profile is set as well when the
                // names match.
                if (CurrentUser != null)
                {
                    if (CurrentUser.Name == userName)
                        CurrentUser.UserProfile = p;
                }

                // Only the runtime saves and logs here; in other builds this method does not save
                // the settings.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    ProjectSettingsHandler.saveProjectSettings();
                    sMsg = string.Format(StringTable.ChangeUserProfile_Successfully, userName, profileName);
                    Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.NORMAL, Messages.RuntimeSource.Security, sMsg);
                }

                changingProjectSettingsFile = false;
                return true;
            }
            else
            {
                sMsg = string.Format(StringTable.ChangeUserProfile_Profile_NotFound, profileName);
                Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARN, Messages.RuntimeSource.Security, sMsg);
                return false;
            }
        }

        /// <summary>
        /// Changes User Password
        /// </summary>
        /// <param name="userName">User Name</param>
        /// <param name="newPassword">New Password</param>
        /// <returns>True if successfully change user password</returns>
        public static bool ChangeUserPassword(string userName, string newPassword)
        {
            // The user is looked up by Login, while the current user further down is compared by
            // Name against the same argument. A non-empty error from setNewPassword returns false
            // without a log, before the flag is raised.
            if (string.IsNullOrEmpty(userName))
            {
                Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARN, Messages.RuntimeSource.Security, StringTable.ChangeUserPassword_EmptyParam);
                return false;
            }

            User user = ProjectSettingsHandler.Users.FirstOrDefault(
                u => u.Login == userName);

            string sMsg = string.Empty;
            if (user != null)
            {
                string error = user.setNewPassword(newPassword);
                if (!string.IsNullOrEmpty(error))
                    return false;

                changingProjectSettingsFile = true;

                // The change time is stamped and FirstLogin cleared only after setNewPassword has
                // accepted the new password.
                user.LastPasswordChanged = DateTime.Now;
                user.FirstLogin = false;

                //Workaround: In case the password change is for the logged in User
                //Store the new password
                if (CurrentUser != null)
                {
                    if (CurrentUser.Name == userName)
                        CurrentUser.copyData(user);
                }

                // Only a runtime that is not the viewer saves and logs; other builds do not save
                // the change here.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime && !ConfigSuite.RuntimeConfiguration.Program.IsViewer)
                {
                    ProjectSettingsHandler.saveProjectSettings();

                    sMsg = string.Format(StringTable.ChangeUserPassword_Successfully, userName);
                    Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.NORMAL, Messages.RuntimeSource.Security, sMsg);
                }

                changingProjectSettingsFile = false;

                return true;
            }
            else
            {
                sMsg = string.Format(StringTable.ChangeUserPassword_User_NotFound, userName);
                Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARN, Messages.RuntimeSource.Security, sMsg);
                return false;
            }
        }

        /// <summary>
        /// Changes User Password
        /// </summary>
        /// <param name="userName">User Name</param>
        /// <param name="newPassword">New Password</param>
        /// <returns>True if successfully change user password</returns>
        public static bool ChangeUserPassword(string userName, string oldPassword, string newPassword)
        {
            string error = "";
            // The domain or Windows account is tried first, with no domain credentials. Only when
            // that fails is the local account checked: its stored password must equal the encoding
            // of oldPassword, and a mismatch replaces any domain error with the old-password
            // error.
            bool ret = ConfigSuite.Security.SecurityHelper.ChangeUserDomainPassword(ref error, userName, oldPassword, newPassword, null, null);

            if (!ret)
            {
                User user = ProjectSettingsHandler.Users.FirstOrDefault(
                    u => u.Login == userName);

                if (user != null)
                {
                    if (user.Password == user.EncodePassword(oldPassword))
                    {
                        error = user.setNewPassword(newPassword);
                    }
                    else
                    {
                        error = StringTable.ChangeUserPassword_Error_OldPassword;
                    }

                    // Any error left at this point, from setNewPassword or the old-password check,
                    // skips the update and falls through to return the failed domain result.
                    if (string.IsNullOrEmpty(error))
                    {
                        changingProjectSettingsFile = true;

                        user.LastPasswordChanged = DateTime.Now;
                        user.FirstLogin = false;

                        //Workaround: In case the password change is for the logged in User
                        //Store the new password
                        if (CurrentUser != null)
                        {
                            if (CurrentUser.Name == userName)
                                CurrentUser.copyData(user);
                        }

                        if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime && !ConfigSuite.RuntimeConfiguration.Program.IsViewer)
                        {
                            ProjectSettingsHandler.saveProjectSettings();
                            Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.NORMAL, Messages.RuntimeSource.Security, string.Format(StringTable.ChangeUserPassword_Successfully, userName));
                        }

                        changingProjectSettingsFile = false;
                        return true;
                    }
                }
            }

            // The error, from the domain attempt or the local path, is logged only in a runtime
            // that is not the viewer. A successful local change returned true above, so from here
            // the result is true only when the domain change succeeded.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime && !ConfigSuite.RuntimeConfiguration.Program.IsViewer && !string.IsNullOrEmpty(error))
                Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARN, Messages.RuntimeSource.Security, error);

            return ret;
        }
        /// <summary>
        /// Change windows or domain user password when window or domain password configure
        /// in app.exe.config is differrent with password in app. 
        /// </summary>
        /// <param name="error">the error.</param>
        /// <param name="userName">User Name</param>
        /// <param name="oldPassword">Old Password</param>
        /// <param name="newPassword">New Password</param>
        /// <param name="domainUser">Domain User Name</param>
        /// <param name="domainPassword">Domain Password</param>
        /// <returns>True if successfully change windows or domain password</returns>
        public static bool ChangeUserPassword(ref string error, string userName, string oldPassword, string newPassword, string domainUser, string domainPassword)
        {
            // Same as the seven-argument overload with showLog true.
            return ChangeUserPassword(ref error, userName, oldPassword, newPassword, domainUser, domainPassword, true);
        }

        /// <summary>
        /// Change windows or domain user password when window or domain password configure
        /// in app.exe.config is differrent with password in app. Keeps track about whether to show a failure message or not.
        /// </summary>
        /// <param name="error">the error.</param>
        /// <param name="userName">User Name</param>
        /// <param name="oldPassword">Old Password</param>
        /// <param name="newPassword">New Password</param>
        /// <param name="domainUser">Domain User Name</param>
        /// <param name="domainPassword">Domain Password</param>
        /// <param name="showLog">decides wether to show log for a user</param>
        /// <returns>True if successfully change windows or domain password</returns>
        public static bool ChangeUserPassword(ref string error, string userName, string oldPassword, string newPassword, string domainUser, string domainPassword, bool showLog)
        {
            // Changes only the domain or Windows password, with no local account fallback. The
            // error text comes back through ref in every case and is logged as a warning when
            // showLog is true.
            bool ret = ConfigSuite.Security.SecurityHelper.ChangeUserDomainPassword(ref error, userName, oldPassword, newPassword, domainUser, domainPassword);
            if (showLog)
            {
                if (!string.IsNullOrEmpty(error))
                    Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARN, Messages.RuntimeSource.Security, error);
            }
            return ret;
        }

        /// <summary>
        /// Enable or disable task manager completely.
        /// </summary>
        /// <param name="enable">true to enable task manager, false to disable it</param>
        public static void EnableTaskManager(bool enable)
        {
            // Works on the current user's DisableTaskMgr policy value, which Windows reads to
            // allow or forbid Task Manager. Enabling writes 0 only when the value already exists
            // and is not "0", so a missing value stays missing; disabling writes 1 and creates the
            // value if needed. A missing policy key does nothing, and exceptions are logged rather
            // than thrown.
            try
            {
                Microsoft.Win32.RegistryKey objRegistryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Policies\System", true);
                if (objRegistryKey != null)
                {
                    if (enable)
                    {
                        if (objRegistryKey.GetValueNames().Contains("DisableTaskMgr"))
                        {
                            if (objRegistryKey.GetValue("DisableTaskMgr").ToString() != "0")
                                objRegistryKey.SetValue("DisableTaskMgr", 0, Microsoft.Win32.RegistryValueKind.DWord);
                        }
                    }
                    else
                    {
                        objRegistryKey.SetValue("DisableTaskMgr", 1, Microsoft.Win32.RegistryValueKind.DWord);
                    }

                    objRegistryKey.Close();
                }
            }
            catch (System.Exception err)
            {
                Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Messages.RuntimeSource.Security, err);
            }
        }

        /// <summary>
        /// Variable to monitor the taskBar state.
        /// </summary>
        public static bool CanAccessTaskbar = true;

        /// <summary>
        /// Updates the taskbar access state
        /// </summary>
        /// <param name="permission">If taskbar can be accessed or not</param>
        public static void HiddenExplorer(bool permission)
        {
            // The net effect is CanAccessTaskbar = permission; the nested checks only skip writing
            // an unchanged value. No registry value or window is touched here.
            if (!permission)
            {
                if (CanAccessTaskbar)
                {
                    CanAccessTaskbar = false;
                }
            }
            else
            {
                if (!CanAccessTaskbar)
                {
                    CanAccessTaskbar = true;
                }
            }
        }

        /// <summary>
        /// Keyed by Login. It is null until the first settings start, rebuilt on each start, and
        /// read by TryGetUser outside the service path.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, ConfigSuite.Security.User> m_users = null;

        /// <summary>
        /// The same users, keyed by Id and rebuilt alongside m_users.
        /// </summary>
        private static System.Collections.Generic.Dictionary<long, ConfigSuite.Security.User> m_usersById = null;

        /// <summary>
        /// Profiles keyed by Name, rebuilt on each settings start.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, ConfigSuite.Security.Profile> m_profiles = null;

        /// <summary>
        /// The same profiles, keyed by Id.
        /// </summary>
        private static System.Collections.Generic.Dictionary<long, ConfigSuite.Security.Profile> m_profilesById = null;

        /// <summary>
        /// Changes the enable state of the explorer systems settings
        /// </summary>
        /// <param name="enable">true to enable, false to disable</param>
        public static void EnableSASOptions(bool enable)
        {
            // Sets the lock-workstation and change-password policies under the current user's
            // System key, updates the taskbar flag, and sets nologoff under the Explorer key. It
            // then sets HideFastUserSwitching under the machine-wide System key. Enabling writes 0
            // only to values that already exist, and disabling writes 1. A missing System or
            // Explorer key returns early and skips every later step.
            try
            {
                Microsoft.Win32.RegistryKey winLogon = Microsoft.Win32.Registry.CurrentUser;

                Microsoft.Win32.RegistryKey objRegistryKey = winLogon.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Policies\System", true);
                if (objRegistryKey == null)
                    return;

                if (enable)
                {
                    if (objRegistryKey.GetValueNames().Contains("DisableLockWorkstation"))
                        objRegistryKey.SetValue("DisableLockWorkstation", 0, Microsoft.Win32.RegistryValueKind.DWord);
                    if (objRegistryKey.GetValueNames().Contains("DisableChangePassword"))
                        objRegistryKey.SetValue("DisableChangePassword", 0, Microsoft.Win32.RegistryValueKind.DWord);
                }
                else
                {
                    objRegistryKey.SetValue("DisableLockWorkstation", 1, Microsoft.Win32.RegistryValueKind.DWord);
                    objRegistryKey.SetValue("DisableChangePassword", 1, Microsoft.Win32.RegistryValueKind.DWord);
                }
                objRegistryKey.Close();

                // Runs only after the System key has been written, so an early return above leaves
                // CanAccessTaskbar unchanged.
                HiddenExplorer(enable);

                objRegistryKey = winLogon.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer", true);
                if (objRegistryKey == null)
                    return;

                if (enable)
                {
                    if (objRegistryKey.GetValueNames().Contains("nologoff"))
                        objRegistryKey.SetValue("nologoff", 0, Microsoft.Win32.RegistryValueKind.DWord);
                }
                else
                {
                    objRegistryKey.SetValue("nologoff", 1, Microsoft.Win32.RegistryValueKind.DWord);
                }
                objRegistryKey.Close();

                Microsoft.Win32.RegistryKey e = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System", true);

                if (e != null)
                {
                    // HideFastUserSwitching windows 7
                    if (enable)
                    {
                        if (e.GetValueNames().Contains("HideFastUserSwitching"))
                            e.SetValue("HideFastUserSwitching", 0, Microsoft.Win32.RegistryValueKind.DWord);
                    }
                    else
                        e.SetValue("HideFastUserSwitching", 1, Microsoft.Win32.RegistryValueKind.DWord);

                    e.Close();
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Low level keyboard hook callback
        /// </summary>
        private static IntPtr windowsHookDelegate(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // Low-level keyboard hook callback: a negative nCode goes straight to the next hook.
            // Returning 1 swallows the key so later hooks and windows do not see it, and every key
            // not matched here is passed to CallNextHookEx.
            if (nCode >= 0)
            {
                // Modifier state comes from Control.ModifierKeys at callback time, not from the
                // hook data.
                bool altDown = ((Control.ModifierKeys & Keys.Alt) != 0);
                bool ctrlDown = ((Control.ModifierKeys & Keys.Control) != 0);
                bool shiftDown = ((Control.ModifierKeys & Keys.Shift) != 0);

                // The first 32-bit field of the keyboard hook structure that lParam points to is
                // the virtual-key code.
                Keys key = (Keys)Marshal.ReadInt32(lParam);

                if (key == Keys.LWin || key == Keys.RWin)
                {
                    return 1;
                }

                // Blocks Alt+Tab, Alt+Space and Alt+Esc.
                if (altDown && (key == Keys.Tab || key == Keys.Space || key == Keys.Escape)) return 1;

                // Blocks Ctrl+Esc, while Ctrl+Shift+Esc passes this test.
                if (ctrlDown && !shiftDown && (key == Keys.Escape)) return 1;

                // Alt itself (Menu, LMenu, RMenu), the application key and several special keys
                // are blocked whatever modifiers are held.
                if (key == Keys.None || key == Keys.Menu || key == Keys.Pause || key == Keys.Help || key == Keys.Sleep || key == Keys.Apps) return 1;
                if (key == Keys.LMenu || key == Keys.RMenu) return 1;
                // These ranges rely on the numeric order of the Keys enum. They cover the IME,
                // browser, media and launch keys and the block from ProcessKey to OemClear.
                if (key >= Keys.KanaMode && key <= Keys.KanjiMode) return 1;
                if (key >= Keys.IMEConvert && key <= Keys.IMEModeChange) return 1;
                if (key >= Keys.BrowserBack && key <= Keys.BrowserHome) return 1;
                if (key >= Keys.MediaNextTrack && key <= Keys.LaunchApplication2) return 1;
                if (key >= Keys.ProcessKey && key <= Keys.OemClear) return 1;

                // Blocks Ctrl+Alt+Delete.
                if (ctrlDown && altDown && (key == Keys.Delete)) return 1;
            }

            return NativeMethods.CallNextHookEx(windowsHookHandle, nCode, wParam, lParam);
        }

        /// <summary>
        /// Holding the delegate in a static readonly field keeps it reachable, so the garbage
        /// collector does not collect it while native code holds a pointer to it.
        /// </summary>
        private static readonly NativeMethods.windowHookDelegate windowsHookDeleg = new NativeMethods.windowHookDelegate(windowsHookDelegate);

        /// <summary>
        /// Passed to CallNextHookEx as the current hook handle.
        /// </summary>
        private static IntPtr windowsHookHandle = IntPtr.Zero;

        /// <summary>
        /// Checks the e-signature of a user for the object and audits the result
        /// </summary>
        public static bool CanEsignObject(IObjectSecurity obj, string login, string password, string comment)
        {
            // Uses the object's own audit message and the default action labels.
            return CanEsignObject(obj, login, password, null, comment, null, null);
        }

        /// <summary>
        /// Returns false with no audit when obj is null. Empty action labels default to "e-sign"
        /// and "e-sign failed", and an empty message defaults to obj.GetAuditMessage(). Success
        /// needs a user found as in login without domain credentials, a correct password, and
        /// PermissionHandler allowing that profile to e-sign the object. Both outcomes are audited
        /// whatever AuditEnabled says, and the failed-login counter is not touched.
        /// </summary>
        public static bool CanEsignObject(IObjectSecurity obj, string login, string password, string message, string comment, string actionTrue, string actionFalse)
        {
            bool result = false;

            if (obj != null)
            {
                if (string.IsNullOrEmpty(actionTrue))
                    actionTrue = "e-sign";

                if (string.IsNullOrEmpty(actionFalse))
                    actionFalse = "e-sign failed";

                if (string.IsNullOrEmpty(message))
                {
                    message = obj.GetAuditMessage();
                }

                User user = TryGetUser(login, null, null, true);

                if (user != null && user.IsPasswordCorrect(password) && PermissionHandler.CanEsign(obj, user.UserProfile))
                {
                    AuditHelper.AuditLog(login, message, actionTrue, comment);
                    result = true;
                }
                else
                {
                    AuditHelper.AuditLog(login, message, actionFalse, comment);
                }
            }

            return result;
        }
    }
}
