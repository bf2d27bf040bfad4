/*
 * Exposes static security functions for login, logoff, user and profile management, auditing,
 * e-signatures and per-object permissions. Many of them branch on ViewerTagManager.IsRunning,
 * calling ServiceClientHelper when it is true and SecurityHandler or ProjectSettingsHandler
 * locally otherwise. Every login overload funnels into LoginLocal. LoginLocal authenticates,
 * refreshes engine components, and keeps re-prompting while the current profile cannot open
 * graphics. The object permission methods share two static dictionaries on WPFHelpers.WPFHelper
 * keyed "DOCNAME|OBJECTNAME" in upper case. HandleGraphicsAndObjectNames must run first to resolve
 * the extension and fill the entry, and the setters then call UpdateObjectInTableAndDocObject to
 * push the edited list into the open documents.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Graphics;
using Graphics.Helpers;
using Graphics.Objects;
using GraphicsEngine;
using Kernel;
using Kernel.AppClient;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Security;
using Kernel.Tag;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using WPFHelpers.Dialogs;

namespace ZentaDex.Libs
{
    /// <summary>
    /// Provides security functions.
    /// </summary>
    [BriteDex]
    public abstract class SVSecurity
    {
        #region LOGIN
        /// <summary>
        /// Shows login window
        /// </summary>
        [DrasaLin("int Login()", "PHIFunctionLibrary_PHISecurity_Login1")]
        public static int Login()
        {
            // With both login and password null, LoginLocal always takes the dialog path, so this
            // overload only ever shows the login window.
            return LoginLocal(null, null, false, null, null);
        }
        /// <summary>
        /// Performs login
        /// </summary>
        /// <param name="sLogin">Login</param>
        [DrasaLin("int Login(string sLogin)", "PHIFunctionLibrary_PHISecurity_Login2")]
        public static int Login(string sLogin)
        {
            // The password is null, so LoginLocal opens the login dialog with this login
            // pre-filled instead of authenticating directly.
            return LoginLocal(sLogin, null, false, null, null);
        }
        /// <summary>
        /// Performs login
        /// </summary>
        /// <param name="sLogin">Login</param>
        /// <param name="sPassword">Password</param>
        [DrasaLin("int Login(string sLogin, string sPassword)", "PHIFunctionLibrary_PHISecurity_Login3")]
        public static int Login(string sLogin, string sPassword)
        {
            // Both credentials are given, so LoginLocal calls SecurityHandler.Login directly
            // without a dialog, unless either argument is null.
            return LoginLocal(sLogin, sPassword, false, null, null);
        }

        /// <summary>
        /// Same as Login(string) but passes the domain flag through. The password is always null
        /// here, so this always goes through the dialog.
        /// </summary>
        public static int LoginIsDomain(string sLogin, bool bIsDomainUser)
        {
            return LoginLocal(sLogin, null, bIsDomainUser, null, null);
        }
        /// <summary>
        /// Performs login
        /// </summary>
        /// <param name="sLogin">Login</param>
        /// <param name="sPassword">Password</param>
        /// <param name="bIsDomainUser">
        /// True if current user is domain user.
        /// This parameter can be obtained with GetInitialUserDomain method.
        /// </param>
        [DrasaLin("int Login(string sLogin, string sPassword, bool bIsDomainUser)", "PHIFunctionLibrary_PHISecurity_Login5")]
        public static int Login(string sLogin, string sPassword, bool bIsDomainUser)
        {
            // A non-null login and password bypass the dialog. The domain flag only matters if the
            // dialog path is taken.
            return LoginLocal(sLogin, sPassword, bIsDomainUser, null, null);
        }

        /// <summary>
        /// Performs login
        /// </summary>
        /// <param name="isDomainUser">
        /// True if current user is domain user.
        /// This parameter can be obtained with GetInitialUserDomain method.
        /// </param>
        /// <param name="domainUser"> Domain user</param>
        /// <param name="domainPassword">Domain password</param>
        [DrasaLin("int Login(bool isDomainUser = false, string domainUser = null, string domainPassword = null)", "PHIFunctionLibrary_PHISecurity_Login6")]
        public static int Login(bool isDomainUser = false, string domainUser = null, string domainPassword = null)
        {
            // Login and password are null, so the dialog is shown. The domain user and password
            // are handed to the dialog constructor.
            return LoginLocal(null, null, isDomainUser, domainUser, domainPassword);
        }

        /// <summary>
        /// Performs login
        /// </summary>
        /// <param name="login">Login</param>
        /// <param name="isDomainUser">
        /// True if current user is domain user.
        /// This parameter can be obtained with GetInitialUserDomain method.
        /// </param>
        /// <param name="domainUser"> Domain user</param>
        /// <param name="domainPassword">Domain password</param>
        [DrasaLin("int Login(string login, bool isDomainUser = false, string domainUser = null, string domainPassword = null)", "PHIFunctionLibrary_PHISecurity_Login7")]
        public static int Login(string login, bool isDomainUser = false, string domainUser = null, string domainPassword = null)
        {
            // No password is passed, so this overload always shows the dialog, pre-filled with the
            // given login.
            return LoginLocal(login, null, isDomainUser, domainUser, domainPassword);
        }

        /// <summary>
        /// Performs login
        /// </summary>
        /// <param name="login">Login</param>
        /// <param name="password">Password</param>
        /// <param name="isDomainUser">
        /// True if current user is domain user.
        /// This parameter can be obtained with GetInitialUserDomain method.
        /// </param>
        /// <param name="domainUser"> Domain user</param>
        /// <param name="domainPassword">Domain password</param>
        [DrasaLin("int Login(string login, string password, bool isDomainUser = false, string domainUser = null, string domainPassword = null)", "PHIFunctionLibrary_PHISecurity_Login8")]
        public static int Login(string login, string password, bool isDomainUser = false, string domainUser = null, string domainPassword = null)
        {
            // Only reaches the direct path when both login and password are non-null. Otherwise
            // the domain arguments go to the dialog.
            return LoginLocal(login, password, isDomainUser, domainUser, domainPassword); ;
        }

        /// <summary>
        /// Returns a LoginError cast to int. Any value other than NO_ERROR is returned before any
        /// engine state is touched. On success it may loop, showing the no-permission message and a
        /// fresh login dialog, until the current profile can open graphics or the active document
        /// grants access.
        /// </summary>
        public static int LoginLocal(string sLogin, string sPassword, bool bIsDomainUser = false, string domainUser = null, string domainPassword = null)
        {
            // Holds the first authentication result. Later retry dialogs inside the loop do not
            // change it, so the method returns this value even after re-prompting.
            LoginError result;
            GDocument activeDoc;
            bool? canOpenActiveDoc;

            // A missing login or password means the user must type credentials, so the dialog path
            // is taken. For example, Login("op") reaches here with sPassword null.
            if (sLogin == null || sPassword == null)
            {
                // The dialog is not shown directly. It is handed to the notification holder, whose
                // LoginShowDialog shows it, and the outcome is then read back from loginResult.
                LoginDialog ld = new LoginDialog(sLogin, bIsDomainUser, bIsDomainUser, domainUser, domainPassword, null, "");
                WPFHelpers.MockHelper.Mock.notification.loginDlg = ld;
                WPFHelpers.MockHelper.Mock.notification.LoginShowDialog();
                result = WPFHelpers.MockHelper.Mock.notification.loginResult;
            }
            else
            {
                // Direct authentication. A failed attempt is expected to raise
                // SecurityHandler.FailedLoginAttempts, which the next check reads.
                result = SecurityHandler.Login(sLogin, sPassword, domainUser, domainPassword, true);

                // When CheckBlockLoginTries returns false for the current failure count, a modal
                // BlockDialog is shown. The counter is then reset, so the following attempts start
                // from zero. This check runs on the direct path only, not after the dialog path.
                if (!SecurityHelper.CheckBlockLoginTries(SecurityHandler.FailedLoginAttempts))
                {
                    BlockDialog dlg = new BlockDialog();
                    dlg.ShowDialog();
                    SecurityHandler.ResetFailedAttempts();
                }
            }

            // Failure codes go back to the caller unchanged, skipping the counter reset and all
            // engine refreshes below.
            if (result != LoginError.NO_ERROR)
                return (int)result;

            // A successful login clears the failure counter, so earlier failed tries do not count
            // toward a later block.
            SecurityHandler.ResetFailedAttempts();

            // With security switched off there is nothing to refresh or restrict, so the
            // successful result is returned at once.
            if (PermissionHandler.IsSecurityOff(false)) return (int)result;

            // Re-evaluates read-only objects and edit/do-action components for the newly logged-in
            // user before the graphics permission check.
            GEngine.UpdateReadOnlyObjects();
            GEngine.UpdateEditDoActionComponents();

            // Without a current profile the graphics check below cannot run, so the login counts
            // as done.
            if (SecurityHandler.CurrentProfile == null)
                return (int)result;

            // Starts as null to mean "not yet evaluated". The inner foreach only queries while it
            // is not true, so the first granting profile stops further lookups.
            canOpenActiveDoc = null;
            activeDoc = null;
            // Only a runtime view has a document whose own open permission can override the
            // profile-wide check.
            if (GEngine.ActualView() != null)
                activeDoc = (GDocument)((GRuntimeView)GEngine.ActualView()).Document;

            // SecurityHandler.CurrentProfile is re-read on every pass. The loop ends only when the
            // profile reports it can open graphics, or the active document grants access and the
            // break below runs.
            while (!SecurityHandler.CurrentProfile.GetDependentCanOpenGraphics())
            {
                // With no active document there is no per-graphic override, so the user is sent
                // straight to the message and retry dialog.
                if (activeDoc != null)
                {
                    // A domain profile with dependents is judged through its dependent profiles
                    // rather than its own id.
                    if (SecurityHandler.CurrentProfile.IsDomainProfile && SecurityHandler.CurrentProfile.DependentProfiles.Count > 0)
                    {
                        // Any dependent profile that can open the graphic grants access.
                        foreach (ConfigSuite.Security.Profile p in SecurityHandler.CurrentProfile.DependentProfiles)
                        {
                            // Once one dependent profile returns true, the later ones are skipped.
                            // For example, with profiles A (false) and B (true), B sets the value
                            // to true and any C is not queried.
                            if (canOpenActiveDoc != true)
                                canOpenActiveDoc = activeDoc.CanOpenThisGraphic.getLocalPermission(p.Id);
                        }
                    }
                    else
                        canOpenActiveDoc = activeDoc.CanOpenThisGraphic.getLocalPermission(SecurityHandler.CurrentProfile.Id);

                    // Access to the active graphic is enough to leave the loop and go on to
                    // re-enable graphics.
                    if (canOpenActiveDoc == true)
                        break;
                    // Reset from null to false so the next pass starts from a definite "no" before
                    // the profiles are queried again.
                    canOpenActiveDoc = false;
                }

                // Graphics stay disabled while the user has no permission. They are re-enabled
                // only after the loop exits.
                GEngine.disableAllGraphics();
                CustomMessageBox.Show(
                    StringTable.Runtime_UserWithoutGraphicsPermission,
                    StringTable.Runtime_UserWithoutGraphicsPermission_Title,
                    MessageBoxButton.OK);
                // Records the denied access in the runtime log as an error, in addition to the
                // message box shown to the user.
                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.Error,
                    RuntimeSource.SVFunctionLibrary,
                    StringTable.Runtime_UserWithoutGraphicsPermission);
                // A new dialog with no pre-filled login lets a different user sign in. Its
                // loginResult is not read here, and the loop condition decides what happens next.
                LoginDialog retryDialog = new LoginDialog(null, bIsDomainUser, bIsDomainUser, domainUser, domainPassword, null, "");
                WPFHelpers.MockHelper.Mock.notification.loginDlg = retryDialog;
                WPFHelpers.MockHelper.Mock.notification.LoginShowDialog();
            }

            // Reached only after permission is confirmed. It undoes any disableAllGraphics from
            // the loop and refreshes components for the final user.
            GEngine.enableAllGraphics();
            GEngine.UpdateReadOnlyObjects();
            GEngine.UpdateEditDoActionComponents();

            // Update taskbar
            GEngine.UpdateTaskbarAccess(SecurityHandler.CanAccessTaskbar);

            // Always NO_ERROR at this point, because every failure returned earlier.
            return (int)result;
        }
        #endregion


        /// <summary>
        /// Logoff current user
        /// </summary>
        [DrasaLin("void Logoff()", "PHIFunctionLibrary_PHISecurity_Logoff")]
        public static void Logoff()
        {
            // Outside viewer mode, logoff is always local.
            if (!ViewerTagManager.IsRunning)
                SecurityHandler.logoff("Logoff", true);
            else if (SecurityHandler.CurrentUser.Name != ServiceClientHelper.CurrentUser())
                SecurityHandler.logoff("Logoff", true);
            else
                ServiceClientHelper.Logoff();

            // engine component updates.
            if (!PermissionHandler.IsSecurityOff(false))
            {
                // Refreshes components so the UI reflects the logged-off state. This is skipped
                // when security is off.
                GEngine.UpdateEditDoActionComponents();
                GEngine.UpdateReadOnlyObjects();
                GEngine.UpdateTaskbarAccess(SecurityHandler.CanAccessTaskbar);
            }
        }

        /// <summary>
        /// Get current user
        /// </summary>
        [DrasaLin("string CurrentUser()", "PHIFunctionLibrary_PHISecurity_CurrentUser")]
        public static string CurrentUser()
        {
            // Returns the Login field, whereas CurrentUserName returns the display Name.
            return SecurityHandler.CurrentUser.Login;
        }

        /// <summary>
        /// Get current user's name
        /// </summary>
        [DrasaLin("string CurrentUserName()", "PHIFunctionLibrary_PHISecurity_CurrentUserName")]
        public static string CurrentUserName()
        {
            // Returns the Name field. RemoveUser and GetUserProfile match users by this value.
            return SecurityHandler.CurrentUser.Name;
        }


        /// <summary>
        /// Gets current profile
        /// </summary>
        [DrasaLin("string GetCurrentProfile()", "PHIFunctionLibrary_PHISecurity_GetCurrentProfile")]
        public static string GetCurrentProfile()
        {
            // Reports the dependent profile name of the current user's profile, not necessarily
            // that profile's own Name.
            return SecurityHandler.CurrentUser.UserProfile.GetDependentProfileName();
        }

        /// <summary>
        /// Returns initial user
        /// </summary>
        [DrasaLin("int GetInitialUser()", "PHIFunctionLibrary_PHISecurity_GetInitialUser")]
        public static string GetInitialUser()
        {
            // Viewer mode asks the service. Otherwise the local handler answers. The two sources
            // are never combined.
            if (ViewerTagManager.IsRunning)
                return ServiceClientHelper.GetInitialUser();

            return SecurityHandler.GetInitialUser();
        }
        /// <summary>
        /// Set initial user
        /// </summary>
        
        [DrasaLin("int SetInitialUser(string sUsername)", "PHIFunctionLibrary_PHISecurity_SetInitialUser")]
        public static int SetInitialUser(string sUsername)
        {
            // Returns whatever status code the chosen backend gives. There is no local fallback
            // when the service is used.
            if (ViewerTagManager.IsRunning)
                return ServiceClientHelper.SetInitialUser(sUsername);

            return SecurityHandler.SetInitialUser(sUsername);
        }


        /// <summary>
        /// Add user
        /// </summary>
        [DrasaLin("bool AddUser(string sName, string sLogin, string sPassword, string sProfile)", "PHIFunctionLibrary_PHISecurity_AddUser")]
        public static bool AddUser(string sName, string sLogin, string sPassword, string sProfile)
        {
            // In viewer mode only the service adds the user. The local project settings are not
            // touched by this method.
            if (ViewerTagManager.IsRunning)
                return ServiceClientHelper.AddUser(sName, sLogin, sPassword, sProfile);

            return SecurityHandler.addUser(sName, sLogin, sPassword, sProfile);
        }

        /// <summary>
        /// Remove user
        /// </summary>
        [DrasaLin("bool RemoveUser(string sName)", "PHIFunctionLibrary_PHISecurity_RemoveUser")]
        public static bool RemoveUser(string sName)
        {
            // Stays false unless a removal call reports success, which also gates the refresh
            // below.
            bool result = false;

            // Removing the logged-in user first logs them off. The comparison is trimmed but
            // case-sensitive, so "Ann " matches "Ann" but "ann" does not.
            if (SecurityHandler.CurrentUser.Name.Trim() == sName.Trim())
                Logoff();

            // Try remove.
            if (ViewerTagManager.IsRunning)
                result = ServiceClientHelper.RemoveUser(sName);
            else if (ProjectSettingsHandler.Users != null)
            {
                // Locally, a user is removed only while more than one exists. With exactly one
                // user the call is skipped and false is returned, so the last user is kept.
                if (ProjectSettingsHandler.Users.Count > 1)
                    result = SecurityHandler.removeUser(sName);
            }

            // Component refresh runs only after a successful removal with security on. A failed
            // removal leaves the engine untouched.
            if (result && !PermissionHandler.IsSecurityOff(false))
            {
                // engine component updates.
                GEngine.UpdateReadOnlyObjects();
                GEngine.UpdateEditDoActionComponents();
                GEngine.UpdateTaskbarAccess(SecurityHandler.CanAccessTaskbar);
            }

            return result;
        }

        /// <summary>
        /// Get all project's profiles.
        /// </summary>
        [DrasaLin("List<string> AllProfiles()", "PHIFunctionLibrary_PHISecurity_AllProfiles")]
        public static List<string> AllProfiles()
        {
            // Viewer mode returns the service's list as-is. The local branch builds names from the
            // project settings.
            if (ViewerTagManager.IsRunning)
                return ServiceClientHelper.AllProfiles();
             
            // Collects profile names in the order of ProjectSettingsHandler.UserProfiles. An empty
            // collection gives an empty list.
            List<string> lst = new List<string>();
            foreach(ConfigSuite.Security.Profile profile in ProjectSettingsHandler.UserProfiles)
            {
                lst.Add(profile.Name);
            }
            return lst;
        }

        /// <summary>
        /// Get all project's users.
        /// </summary>
        [DrasaLin("List<string> AllUsers()", "PHIFunctionLibrary_PHISecurity_AllUsers")]
        public static List<string> AllUsers()
        {
            // Uses GetAllUsers so the viewer and local branches choose the same source. Each entry
            // contributes its Login.
            List<User> users = GetAllUsers();

            List<string> lst = new List<string>();
            foreach (User user in users)
            {
                lst.Add(user.Login);
            }
            return lst;
        }

        /// <summary>
        /// Same source as AllUsers, but each entry contributes its display Name, so the two lists
        /// line up by position.
        /// </summary>
        [DrasaLin("List<string> AllUsersNames()", "PHIFunctionLibrary_PHISecurity_AllUsersNames")]
        public static List<string> AllUsersNames()
        {
            List<User> users = GetAllUsers();
            List<string> lst = new List<string>();
            foreach (User user in users)
            {
                lst.Add(user.Name);
            }
            return lst;

        }

        /// <summary>
        /// Shared source for the user lists. Locally, ToList returns a new list, so adding to or
        /// removing from it does not change the project's collection.
        /// </summary>
        public static List<User> GetAllUsers()
        {
            if (ViewerTagManager.IsRunning)
                return ServiceClientHelper.GetAllUsers();

            // Reads users from the current project setting rather than
            // ProjectSettingsHandler.Users, which RemoveUser checks.
            return ProjectSettingsHandler.CurrentProjectSetting.Users.ToList();
        }

        /// <summary>
        /// Get user profile
        /// </summary>
        [DrasaLin("string GetUserProfile(string user)", "PHIFunctionLibrary_PHISecurity_GetUserProfile")]
        public static string GetUserProfile(string user)
        {
            // Chooses the user source the same way as GetAllUsers.
            List<User> users;

            if (ViewerTagManager.IsRunning)
                users = ServiceClientHelper.GetAllUsers();
            else
                users = ProjectSettingsHandler.CurrentProjectSetting.Users.ToList();

            // The first user whose Name equals the argument exactly (case-sensitive, untrimmed)
            // decides the result.
            foreach(User u in users)
            {
                if (u.Name.Equals(user))
                    return u.UserProfile.GetDependentProfileName();
            }
            // An empty string means no user had that name.
            return "";
        }
        /// <summary>
        /// In viewer mode both the local handler and the service are updated. Only the service's
        /// result is returned, and the local one is discarded.
        /// </summary>
        [DrasaLin("bool ChangeUserProfile(string userName, string profileName)", "PHIFunctionLibrary_PHISecurity_ChangeUserProfile")]
        public static bool ChangeUserProfile(string userName, string profileName)
        {
            if (ViewerTagManager.IsRunning)
            {
                SecurityHandler.ChangeUserProfile(userName, profileName);
                return ServiceClientHelper.ChangeUserProfile(userName, profileName);
            }
            else
                return SecurityHandler.ChangeUserProfile(userName, profileName);
        }

        /// <summary>
        /// Change user password
        /// </summary>
        [DrasaLin("bool ChangeUserPassword(string userName, string newPassword)", "PHIFunctionLibrary_PHISecurity_ChangeUserPassword")]
        public static bool ChangeUserPassword(string userName, string newPassword)
        {
            // Viewer mode also writes the new password locally. The service result alone decides
            // the return value.
            if (ViewerTagManager.IsRunning)
            {
                SecurityHandler.ChangeUserPassword(userName, newPassword);
                // No old password is given to the service, so empty strings and null fill its
                // remaining parameters.
                return ServiceClientHelper.ChangeUserPassword(userName, newPassword, "", "", null);
            }
            return SecurityHandler.ChangeUserPassword(userName, newPassword);
        }
        /// <summary>
        /// Change user password
        /// </summary>
        [DrasaLin("bool ChangeUserPassword(string userName, string oldPassword, string newPassword)", "PHIFunctionLibrary_PHISecurity_ChangeUserPassword1")]
        public static bool ChangeUserPassword(string userName, string oldPassword, string newPassword)
        {
            // The local call ignores its result. The service overload takes the new password
            // before the old one, hence the swapped order here.
            if (ViewerTagManager.IsRunning)
            {
                SecurityHandler.ChangeUserPassword(userName, oldPassword, newPassword);
                return ServiceClientHelper.ChangeUserPassword(userName, newPassword, oldPassword, "", null);
            }

            // Outside viewer mode the local handler checks the old password and gives the result.
            return SecurityHandler.ChangeUserPassword(userName, oldPassword, newPassword);
        }

        /// <summary>
        /// Change user password
        /// </summary>
        [DrasaLin("bool ChangeUserPassword(string userName, string oldPassword, string newPassword, string domainUser, string domainPassword)", "PHIFunctionLibrary_PHISecurity_ChangeUserPassword2")]
        public static bool ChangeUserPassword(string userName, string oldPassword, string newPassword, string domainUser, string domainPassword)
        {
            // Receives any error text from the handler by ref. It is dropped, so callers see only
            // the bool. This overload has no viewer-mode branch.
            string errorMessage = "";
            return SecurityHandler.ChangeUserPassword(ref errorMessage, userName, oldPassword, newPassword, domainUser, domainPassword);

        }

        /// <summary>
        /// Gets the number of user profiles
        /// </summary>
        /// <returns> Profile count</returns>
        [DrasaLin("int ProfileCount()", "PHIFunctionLibrary_PHISecurity_ProfileCount")]
        public static int ProfileCount()
        {
            // Viewer mode counts on the service. Locally it is the size of
            // ProjectSettingsHandler.UserProfiles.
            if (ViewerTagManager.IsRunning)
                return ServiceClientHelper.ProfileCount();
            return ProjectSettingsHandler.UserProfiles.Count;
        }

        /// <summary>
        /// Audit message at viewer
        /// </summary>
        /// <param name="message">Message to be save on database.</param>
        [DrasaLin("bool AuditLog(string message)", "PHIFunctionLibrary_PHISecurity_AuditLog")]
        public static bool AuditLog(string message)
        {
            // Delegates with empty action and comment, so the audit setting is checked only in the
            // three-argument overload.
            return AuditLog(message, string.Empty, string.Empty);
        }

        /// <summary>
        /// Audit message at viewer
        /// </summary>
        /// <param name="message">Message to be save on database.</param>
        /// <param name="action">Name of action to be insert.</param>
        [DrasaLin("bool AuditLog(string message, string action)", "PHIFunctionLibrary_PHISecurity_AuditLog1")]
        public static bool AuditLog(string message, string action)
        {
            // Adds an empty comment and defers to the full overload.
            return AuditLog(message, action, string.Empty);
        }

        /// <summary>
        /// Audit message at viewer
        /// </summary>
        /// <param name="message">Message to be save on database.</param>
        /// <param name="action">Name of action to be insert.</param>
        /// <param name="comment">Comment to be insert.</param>
        [DrasaLin("bool AuditLog(string message, string action, string comment)", "PHIFunctionLibrary_PHISecurity_AuditLog2")]
        public static bool AuditLog(string message, string action, string comment)
        {
            // With auditing disabled nothing is written and false is returned, so false can mean
            // "disabled" as well as "failed".
            if (!ProjectSettingsHandler.AuditEnabled) return false;

            // Entries are recorded under the current user's Login, through the service in viewer
            // mode or through AuditHelper locally.
            if (ViewerTagManager.IsRunning)
                return ServiceClientHelper.AuditLog(SecurityHandler.CurrentUser.Login, message, action, comment);
            else
                return AuditHelper.AuditLog(SecurityHandler.CurrentUser.Login, message, action, comment);
        }

        /// <summary>
        /// Show e signature window
        /// </summary>
        /// <param name="docName">The name of the tagoject, including the file extension.</param>
        /// <param name="objName">Object name.</param>
        [DrasaLin("bool ShowEsignWindow(string docName, string objectName)", "PHIFunctionLibrary_PHISecurity_ShowESignWindow")]
        public static bool ShowEsignWindow(string docName, string objName)
        {
            // Delegates directly. No audit setting or viewer-mode check happens here.
            return EsignHelper.ShowEsignWindow(docName, objName);
        }

        /// <summary>
        /// Validate E-Signature
        /// </summary>
        /// <param name="docName">The name of the tagoject, including the file extension.</param>
        /// <param name="objName">Object name.</param>
        [DrasaLin("bool ValidateEsign(string docName, string objName, string user, string password, string message, string comment)","PHIFunctionLibrary_PHISecurity_ValidateEsign")]
        public static bool ValidateEsign(string docName, string objName, string user, string password, string message, string comment)
        {
            // Passes null for both actions. Unlike the eight-argument overload, it does not check
            // ProjectSettingsHandler.AuditEnabled first.
            return EsignHelper.ValidateEsign(docName, objName, user, password, message, comment, null, null);
        }

        /// <summary>
        /// Validate E-Signature
        /// </summary>
        /// <param name="docName">The name of the tagoject, including the file extension.</param>
        /// <param name="objName">Object name.</param>
        [DrasaLin("bool ValidateEsign(string docName, string objName, string user, string password, string message, string comment, string actionTrue, string actionFalse)", "PHIFunctionLibrary_PHISecurity_ValidateEsign1")]
        public static bool ValidateEsign(string docName, string objName, string user, string password, string message, string comment, string actionTrue, string actionFalse)
        {
            // With auditing disabled the signature is not validated at all and false is returned.
            if (!ProjectSettingsHandler.AuditEnabled) return false;
            return EsignHelper.ValidateEsign(docName, objName, user, password, message, comment, actionTrue, actionFalse);
        }

        #region Document and Object Security Objects

        // format of the table: DocName|ObjectName[profileName, permission]
        private static string HandleGraphicsAndObjectNames(object docName, object objectName, bool append)
        {
            GEditor gedit;
            GDocument gdoc;
            List<IGraphicObject> allGraphicObjects;
            string error;
            AbstractGObject obj;
            PermissionConfig[] cfg;
            Dictionary<string, List<PermissionConfig>> table;
            string key;

            // A blank or whitespace document name cannot be resolved, so null tells callers to
            // stop.
            if (String.IsNullOrWhiteSpace((string)docName))
                return null;

            // filename and extension setting.
            if (!((string)docName).Trim().ToLower().EndsWith(".gra") 
                && !((string)docName).Trim().ToLower().EndsWith(".tplt"))
            {
                // The graphics folder is tried before the templates folder, so "Main" becomes
                // "Main.gra" when both Main.gra and Main.tplt exist. If neither file exists, the
                // name stays unchanged and the document load below is attempted with it.
                if (File.Exists(Path.Combine(Paths.GraphicsPath, ((string)docName).Trim() + ".gra").Replace("/", "\\")))
                {
                    // it is a graphic
                    docName = ((string)docName).Trim() + ".gra";
                }
                else if (File.Exists(Path.Combine(Paths.TemplatesPath, ((string)docName).Trim() + ".tplt").Replace("/", "\\")))
                   docName = ((string)docName).Trim() + ".tplt";
            }

            // The shared tables are created on first use so the lookups below never see null.
            if (WPFHelpers.WPFHelper.GraphicsObjectsCDA == null)
                WPFHelpers.WPFHelper.GraphicsObjectsCDA = new Dictionary<string, List<PermissionConfig>>();
            if (WPFHelpers.WPFHelper.GraphicsObjectsCES == null)
                WPFHelpers.WPFHelper.GraphicsObjectsCES = new Dictionary<string, List<PermissionConfig>>();

            // append picks the table: true for GraphicsObjectsCDA, false for GraphicsObjectsCES.
            table = append ? WPFHelpers.WPFHelper.GraphicsObjectsCDA : WPFHelpers.WPFHelper.GraphicsObjectsCES;
            // Builds the key from the resolved name. For example, document " main.gra " and object
            // "Pump1" give "MAIN.GRA|PUMP1".
            key = ((string)docName).Trim().ToUpper() + "|" + ((string)objectName).Trim().ToUpper();

            // the permissions of this object are already stored.
            if (table.ContainsKey(key) && table[key] != null && table[key].Count != 0)
                return (string)docName;

            // The editor is created for templates when the name ends in .tplt, so the file is
            // looked up under that editor's Path.
            gedit = new GEditor(((string)docName).Trim().ToLower().EndsWith(".tplt"));
            gdoc = gedit.CreateDocument(Path.Combine(gedit.Path, ((string)docName)).ToString()) as GDocument;

            // A document that cannot be created is logged as a warning naming the object, not the
            // document, and null is returned.
            if (gdoc == null)
            {
                error = string.Format(StringTable.Error_ObjectNotFound, ((string)objectName).ToString());
                RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.SVFunctionLibrary, error);
                return null;
            }
            // Starts from the document's top-level items. Group and user-object children are
            // appended next.
            allGraphicObjects = gdoc.Items.ToList();

            // add the children of groups and user objects.
            foreach (IGraphicObject item in gdoc.Items.Where(g => g is GGrouping || g is GUserObject).ToList())
            {
                if (item is GGrouping)
                    allGraphicObjects = allGraphicObjects.Concat(((GGrouping)item).Children.ToList<IGraphicObject>()).ToList();
                else if (item is GUserObject)
                    allGraphicObjects = allGraphicObjects.Concat(((GUserObject)item).Children.ToList<IGraphicObject>()).ToList();
            }

            // Takes the first object whose name matches after upper-casing and trimming both
            // sides, so "pump1 " finds "PUMP1".
            obj = allGraphicObjects.FirstOrDefault(
                    g => g.Name.Text.ToUpper().Trim() == ((string)objectName).ToUpper().Trim()) as AbstractGObject;

            if (obj == null)
            {
                error = string.Format(StringTable.Error_ObjectNotFound, ((string)objectName).ToString());
                RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.SVFunctionLibrary, error);
                return null;
            }
            // The permission list is taken from the handler and then overlaid by the object's own
            // PermissionSource when that source has at least as many entries. For example, with 3
            // handler entries and 4 in the source, the first 3 from the source replace them. With
            // only 2 in the source, the handler's list is kept as is.
            if (append)
            {
                cfg = PermissionHandler.getCanEditDoActionPermissions(obj).ToArray();
                if (obj.CanEditDoAction.PermissionSource != null && obj.CanEditDoAction.PermissionSource.Count >= cfg.Length)
                    obj.CanEditDoAction.PermissionSource.CopyTo(0, cfg, 0, cfg.Length);
            }
            else
            {
                cfg = PermissionHandler.getCanEsignPermissions(obj).ToArray();
                if (obj.CanEsign.PermissionSource != null && obj.CanEsign.PermissionSource.Count >= cfg.Length)
                    obj.CanEsign.PermissionSource.CopyTo(0, cfg, 0, cfg.Length);
            }

            // Removes any existing entry, such as an empty list, before adding, so Add does not
            // hit a duplicate key.
            if (table.ContainsKey(key))
                table.Remove(key);
            table.Add(key, cfg.ToList());

            // Returns the possibly extended name, such as "Main.gra" for input "Main", so callers
            // build the same key that was stored.
            return (string)docName;
        }


        /// <summary>
        /// Pushes the cached list for one object into every open copy of the document. It uses
        /// GraphicsObjectsCDA when append is true and GraphicsObjectsCES otherwise. The cache key
        /// must already exist, because it is read with the indexer.
        /// </summary>
        private static void UpdateObjectInTableAndDocObject(object docName, object objectName, bool append)
        {
            List<IGraphicObject> allGraphicObjects;
            AbstractGObject obj;

            // The two branches differ in the permission property and table they use. Only the
            // first also refreshes the object's edit/do-action components.
            if (append)
            {
                foreach (GDocument item in GEngine.GetAllOpenedGDocument((string)docName))
                {
                    if (item != null)
                    {
                        // Only top-level items are searched here, so an object found inside a
                        // group by HandleGraphicsAndObjectNames is not updated in open documents.
                        allGraphicObjects = item.Items.ToList();
                        obj = allGraphicObjects.FirstOrDefault(g => g.Name.Text.ToUpper().Trim() == ((string)objectName).ToUpper().Trim()) as AbstractGObject;
                        if (obj != null)
                        {
                            // canUpdateSource is set before the new source is assigned, and
                            // UpdateItemsSource then applies it. The table's own list is assigned,
                            // so later edits to cached entries affect the same list object.
                            obj.CanEditDoAction.canUpdateSource = true;
                            obj.CanEditDoAction.PermissionSource = WPFHelpers.WPFHelper.GraphicsObjectsCDA[docName.ToString().Trim().ToUpper() + "|" + objectName.ToString().Trim().ToUpper()];
                            obj.CanEditDoAction.UpdateItemsSource();
                            obj.UpdateEditDoActionComponents();
                        }
                    }
                }
            }
            else
            {
                foreach (GDocument item in GEngine.GetAllOpenedGDocument((string)docName))
                {
                    if (item != null)
                    {
                        // Same lookup as the branch above, by trimmed case-insensitive name, for
                        // the e-sign permission.
                        allGraphicObjects = item.Items.ToList();
                        obj = allGraphicObjects.FirstOrDefault(g => g.Name.Text.ToUpper().Trim() == ((string)objectName).ToUpper().Trim()) as AbstractGObject;
                        if (obj != null)
                        {
                            // Assigns the cached GraphicsObjectsCES list and refreshes the items
                            // source. There is no component update in this branch.
                            obj.CanEsign.canUpdateSource = true;
                            obj.CanEsign.PermissionSource = WPFHelpers.WPFHelper.GraphicsObjectsCES[docName.ToString().Trim().ToUpper() + "|" + objectName.ToString().Trim().ToUpper()];
                            obj.CanEsign.UpdateItemsSource();
                        }  
                    }
                }
            }
        }
        #endregion

        #region CAN DO ACTION
        /// <summary>
        /// Get boolean for Can do action permission with a profile.
        /// </summary>
        /// <param name="docName">The name of the tagoject, including the file extension.</param>
        /// <param name="objectName">Object name.</param>
        /// <param name="profileName">profile name</param>
        [DrasaLin("bool GetObjectCanDoAction(string docName, string objectName, string profileName)", "PHIFunctionLibrary_PHISecurity_GetObjectCanDoAction1")]
        public static bool GetObjectCanDoAction(string docName, string objectName, string profileName)
        {
            // format of the table: DocName|ObjectName[profileName, permission]
            // Fill GraphicsObjectsCDA variable
            List<PermissionConfig> cda;

            // Resolves the name and fills the cache, then reassigns docName so the key below
            // matches the stored key, such as "MAIN.GRA|PUMP1".
            docName = HandleGraphicsAndObjectNames(docName, objectName, true);

            // Unresolved documents or objects fall through to false.
            if (docName != null)
            {
                // After a successful resolve the key normally exists. The else branch covers the
                // case where it does not.
                if (WPFHelpers.WPFHelper.GraphicsObjectsCDA.ContainsKey(docName.Trim().ToUpper() + "|" + objectName.Trim().ToUpper()))
                {
                    cda = WPFHelpers.WPFHelper.GraphicsObjectsCDA[docName.Trim().ToUpper() + "|" + objectName.Trim().ToUpper()];

                    if (cda != null)
                    {
                        // The first entry whose profile name matches trimmed and
                        // case-insensitively decides the answer. A profile with no entry gives
                        // false.
                        foreach (PermissionConfig p in cda)
                        {
                            if (p.ProfileName.ToUpper().Trim().Equals(profileName.ToUpper().Trim()))
                            {
                                return p.IsPermissionTrue;
                            }
                        }
                    }
                }
                else
                {
                    // the objects do not have the stored cda permissions
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Get dictionary with the permission configuration
        /// </summary>
        /// <param name="docName">The name of the tagoject, including the file extension.</param>
        /// <param name="objectName">Object name.</param>
        [DrasaLin("Dictionary<string, bool> GetObjectCanDoAction(string docName, string objectName)", "PHIFunctionLibrary_PHISecurity_GetObjectCanDoAction2")]
        public static Dictionary<string, bool> GetObjectCanDoAction(string docName, string objectName)
        {
            // format of the table: DocName|ObjectName[profileName, permission]
            // Fill GraphicsObjectsCDA variable
            Dictionary<string, bool> dictCDA = new Dictionary<string, bool>();
            List<PermissionConfig> cda;

            // An unresolved name returns the empty dictionary rather than null.
            docName = HandleGraphicsAndObjectNames(docName, objectName, true);

            if (docName == null)
                return dictCDA;
            
            // Copies each cached entry into a new dictionary keyed by the exact ProfileName, so
            // "Admin" and "ADMIN" would be separate keys.
            if (WPFHelpers.WPFHelper.GraphicsObjectsCDA.ContainsKey(docName.Trim().ToUpper() + "|" + objectName.Trim().ToUpper()))
            {
                cda = WPFHelpers.WPFHelper.GraphicsObjectsCDA[docName.Trim().ToUpper() + "|" + objectName.Trim().ToUpper()];
                if (cda != null)
                {
                    foreach (PermissionConfig p in cda)
                    {
                        // Dictionary.Add throws if two entries share an identical profile name.
                        dictCDA.Add(p.ProfileName, p.IsPermissionTrue);
                    }
                }
            }

            return dictCDA;
        }


        /// <summary>
        /// Set the Can Do Action permission configuration for a profile
        /// </summary>
        /// <param name="docName">The name of the tagoject, including the file extension.</param>
        /// <param name="objectName">Object name.</param>
        /// <param name="profileName">profile name</param>
        [DrasaLin("void SetObjectCanDoAction(string docName, string objectName, string profileName, bool permission)", "PHIFunctionLibrary_PHISecurity_SetObjectCanDoAction1")]
        public static void SetObjectCanDoAction(string docName, string objectName, string profileName, bool permission)
        {
            // format of the table: DocName|ObjectName[profileName, permission]
            List<PermissionConfig> cda;

            // The cache must be filled before editing, so the entry being modified is the one
            // UpdateObjectInTableAndDocObject will later push out.
            docName = HandleGraphicsAndObjectNames(docName, objectName, true);

            if (docName == null)
                return;

            // Missing keys or null lists leave everything unchanged, and no open document is
            // refreshed.
            if (WPFHelpers.WPFHelper.GraphicsObjectsCDA.ContainsKey(docName.Trim().ToUpper() + "|" + objectName.Trim().ToUpper()))
            {
                cda = WPFHelpers.WPFHelper.GraphicsObjectsCDA[docName.Trim().ToUpper() + "|" + objectName.Trim().ToUpper()];

                if (cda != null)
                {
                    // Only the first matching profile is changed, because the loop breaks. An
                    // unknown profile changes nothing, but the open documents are still refreshed.
                    foreach (PermissionConfig p in cda)
                    {
                        if (p.ProfileName.ToUpper().Trim().Equals(profileName.ToUpper().Trim()))
                        {
                            p.IsPermissionTrue = permission;
                            break;
                        }
                    }

                    // Stores the same list back under its key before open documents are refreshed
                    // from the table.
                    WPFHelpers.WPFHelper.GraphicsObjectsCDA[docName.Trim().ToUpper() + "|" + objectName.Trim().ToUpper()] = cda;

                    // update objects
                    UpdateObjectInTableAndDocObject(docName, objectName, true);
                }
            }
        }

        /// <summary>
        /// Set the Can Do Action permission configuration
        /// </summary>
        /// <param name="docName">The name of the tagoject, including the file extension.</param>
        /// <param name="objectName">Object name.</param>
        [DrasaLin("void SetObjectCanDoAction(string docName, string objectName, Dictionary<string, bool> profilesAndPermissions)", "PHIFunctionLibrary_PHISecurity_SetObjectCanDoAction2")]
        public static void SetObjectCanDoAction(string docName, string objectName, Dictionary<string, bool> profilesAndPermissions)
        {
            // format of the table: DocName|ObjectName[profileName, permission]
            List<PermissionConfig> cda;

            // Resolves the name and fills the cache, as in the single-profile overload.
            docName = HandleGraphicsAndObjectNames(docName, objectName, true);

            if (docName == null)
                return;

            // The update happens only when the cache entry exists and holds a list.
            if (WPFHelpers.WPFHelper.GraphicsObjectsCDA.ContainsKey(docName.Trim().ToUpper() + "|" + objectName.Trim().ToUpper()))
            {
                cda = WPFHelpers.WPFHelper.GraphicsObjectsCDA[docName.Trim().ToUpper() + "|" + objectName.Trim().ToUpper()];

                if (cda != null)
                {
                    // FirstOrDefault over a Dictionary returns a default pair with a null Key when
                    // nothing matches. Once stored in the nullable it always HasValue, so the
                    // null-Key test is what filters out non-matches.
                    KeyValuePair<string, bool>? kvp = null;
                    foreach(PermissionConfig p in cda)
                    {
                        // Profile names are compared trimmed and case-insensitively. Cached
                        // profiles missing from the argument keep their current value.
                        kvp = profilesAndPermissions.FirstOrDefault(pap => pap.Key.ToUpper().Trim() == p.ProfileName.ToUpper().Trim());
                        if (kvp != null && kvp.HasValue)
                        {
                            if(kvp.Value.Key != null)
                                p.IsPermissionTrue = kvp.Value.Value;
                        }
                    }
                    // Stores the edited list and then pushes it to open copies of the document.
                    WPFHelpers.WPFHelper.GraphicsObjectsCDA[docName.Trim().ToUpper() + "|" + objectName.Trim().ToUpper()] = cda;

                    // update objects
                    UpdateObjectInTableAndDocObject(docName, objectName, true);
                    
                }
            }
        }
        #endregion

        #region CAN E-SIGN

        /// <summary>
        /// Get boolean for Can e-sign permission by profile.
        /// </summary>
        /// <param name="docName">The name of the tagoject, including the file extension.</param>
        /// <param name="objectName">Object name.</param>
        /// <param name="profileName">profile name</param>
        [DrasaLin("bool GetObjectCanESign(string docName, string objectName, string profileName)", "PHIFunctionLibrary_PHISecurity_GetObjectCanESign1")]
        public static bool GetObjectCanESign(string docName, string objectName, string profileName)
        {
            // format of the table: DocName|ObjectName[profileName, permission]
            // Fill GraphicsObjectsCES variable
            List<PermissionConfig> sign;

            // A null profile name returns false before any file or cache work is done.
            if (profileName == null)
                return false;

            // append is false, so the GraphicsObjectsCES table and the object's e-sign permissions
            // are used.
            docName = HandleGraphicsAndObjectNames(docName, objectName, false);

            if (docName == null)
                return false;

            // Without a cached entry the answer is false.
            if (!WPFHelpers.WPFHelper.GraphicsObjectsCES.ContainsKey(docName.Trim().ToUpper() + "|" + objectName.Trim().ToUpper()))
                return false;

            sign = WPFHelpers.WPFHelper.GraphicsObjectsCES[docName.Trim().ToUpper() + "|" + objectName.Trim().ToUpper()];

            if (sign != null)
            {
                // The first entry matching trimmed and case-insensitively decides. No match gives
                // false.
                foreach (PermissionConfig p in sign)
                {
                    if (p.ProfileName.ToUpper().Trim().Equals(profileName.ToUpper().Trim()))
                    {
                        return p.IsPermissionTrue;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Get dictionary with the permission configuration for Can e-sign
        /// </summary>
        /// <param name="docName">The name of the tagoject, including the file extension.</param>
        /// <param name="objectName">Object name.</param>
        [DrasaLin("Dictionary<string, bool> GetObjectCanESign(string docName, string objectName)", "PHIFunctionLibrary_PHISecurity_GetObjectCanESign2")]
        public static Dictionary<string, bool> GetObjectCanESign(string docName, string objectName)
        {
            // format of the table: DocName|ObjectName[profileName, permission]
            // Fill GraphicsObjectsCES variable
            Dictionary<string, bool> dictCDA = new Dictionary<string, bool>();
            List<PermissionConfig> cda;

            // Reads from GraphicsObjectsCES. The local names mirror the do-action version.
            docName = HandleGraphicsAndObjectNames(docName, objectName, false);

            if (docName == null)
                return dictCDA;


            // Keys in the result are exact ProfileName values, and Add throws on identical
            // duplicates.
            if (WPFHelpers.WPFHelper.GraphicsObjectsCES.ContainsKey(docName.Trim().ToUpper() + "|" + objectName.Trim().ToUpper()))
            {
                cda = WPFHelpers.WPFHelper.GraphicsObjectsCES[docName.Trim().ToUpper() + "|" + objectName.Trim().ToUpper()];
                if (cda != null)
                {
                    foreach (PermissionConfig p in cda)
                    {
                        dictCDA.Add(p.ProfileName, p.IsPermissionTrue);
                    }
                }
            }

            // An empty dictionary means the name was unresolved, the key was missing, or the list
            // was empty or null.
            return dictCDA;
        }


        /// <summary>
        /// Set the Can e-sign permission configuration for a profile
        /// </summary>
        /// <param name="docName">The name of the tagoject, including the file extension.</param>
        /// <param name="objectName">Object name.</param>
        /// <param name="profileName">profile name</param>
        /// <param name="permission">permission</param>
        [DrasaLin("void SetObjectCanESign(string docName, string objectName, string profileName, bool permission)", "PHIFunctionLibrary_PHISecurity_SetObjectCanESign1")]
        public static void SetObjectCanESign(string docName, string objectName, string profileName, bool permission)
        {
            // format of the table: DocName|ObjectName[profileName, permission]
            List<PermissionConfig> sign;

            // Fills the GraphicsObjectsCES entry before editing it.
            docName = HandleGraphicsAndObjectNames(docName, objectName, false);

            if (docName == null)
                return;

            // A missing key or null list leaves both the table and the open documents untouched.
            if (WPFHelpers.WPFHelper.GraphicsObjectsCES.ContainsKey(docName.Trim().ToUpper() + "|" + objectName.Trim().ToUpper()))
            {
                sign = WPFHelpers.WPFHelper.GraphicsObjectsCES[docName.Trim().ToUpper() + "|" + objectName.Trim().ToUpper()];

                if (sign != null)
                {
                    // Unlike the do-action setter there is no break, so every entry matching the
                    // profile name is set.
                    foreach (PermissionConfig p in sign)
                    {
                        if (p.ProfileName.ToUpper().Trim().Equals(profileName.ToUpper().Trim()))
                        {
                            p.IsPermissionTrue = permission;
                        }
                    }

                    // Stores the list back under the same key before pushing it to open copies of
                    // the document.
                    WPFHelpers.WPFHelper.GraphicsObjectsCES[docName.Trim().ToUpper() + "|" + objectName.Trim().ToUpper()] = sign;

                    // update objects
                    UpdateObjectInTableAndDocObject(docName, objectName, false);
                }
            }
        }

        /// <summary>
        /// Set the Can e-sign permission configuration
        /// </summary>
        /// <param name="docName">The name of the tagoject, including the file extension.</param>
        /// <param name="objectName">Object name.</param>
        /// <param name="profilesAndPermissions">permission allowed for the profiles</param>
        [DrasaLin("void SetObjectCanESign(string docName, string objectName, Dictionary<string, bool> profilesAndPermissions)", "PHIFunctionLibrary_PHISecurity_SetObjectCanESign2")]
        public static void SetObjectCanESign(string docName, string objectName, Dictionary<string, bool> profilesAndPermissions)
        {
            // format of the table: DocName|ObjectName[profileName, permission]
            List<PermissionConfig> cda;

            // Resolves the name and fills the GraphicsObjectsCES entry for the bulk update.
            docName = HandleGraphicsAndObjectNames(docName, objectName, false);

            if (docName == null)
                return;

            if (WPFHelpers.WPFHelper.GraphicsObjectsCES.ContainsKey(docName.Trim().ToUpper() + "|" + objectName.Trim().ToUpper()))
            {
                cda = WPFHelpers.WPFHelper.GraphicsObjectsCES[docName.Trim().ToUpper() + "|" + objectName.Trim().ToUpper()];

                if (cda != null)
                {
                    // As in the do-action overload, a non-matching FirstOrDefault yields a pair
                    // with a null Key, and the Key test below skips it.
                    KeyValuePair<string, bool>? kvp = null;
                    foreach (PermissionConfig p in cda)
                    {
                        // Matching is trimmed and case-insensitive. Profiles absent from the
                        // argument are left unchanged.
                        kvp = profilesAndPermissions.FirstOrDefault(pap => pap.Key.ToUpper().Trim() == p.ProfileName.ToUpper().Trim());
                        if (kvp != null && kvp.HasValue)
                        {
                            if (kvp.Value.Key != null)
                                p.IsPermissionTrue = kvp.Value.Value;
                        }
                    }

                    // Stores the edited list and refreshes every open copy through
                    // UpdateObjectInTableAndDocObject.
                    WPFHelpers.WPFHelper.GraphicsObjectsCES[docName.Trim().ToUpper() + "|" + objectName.Trim().ToUpper()] = cda;

                    // update objects
                    UpdateObjectInTableAndDocObject(docName, objectName, false);
                }
            }
        }

        #endregion
    }
}
