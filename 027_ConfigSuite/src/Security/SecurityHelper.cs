/*
 * Applies the configured security policy to logins, e-signatures, idle time, password age and
 * password strength, and looks up users in the domain directory. Every policy check reads
 * ProjectSettings.ProjectSettingsHandler.SecuritySettings and returns true when its rule is
 * switched off. The check returns false only when an enabled rule is broken. The directory members
 * first build a PrincipalContext, then find the UserPrincipal by SAM account name, then act on it,
 * disposing both objects in finally. Errors from the directory calls are reported through the ref
 * error string, not thrown: it holds the inner exception's message when there is one, otherwise
 * the exception's own message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Runtime.InteropServices;

namespace ConfigSuite.Security
{
    /// <summary>
    /// All members are static and hold no state of their own; shared state is read from
    /// ProjectSettings.ProjectSettingsHandler on every call, so changes to the settings take effect
    /// at once.
    /// </summary>
    public class SecurityHelper
    {
        /// <summary>
        /// Mensagem de usu&#225;rio n&#225;o encontrado
        /// </summary>
        public const string UserNotFound = "Domain does not have this user";
        /// <summary>
        /// Checks the block login tries.
        /// </summary>
        /// <param name="tries">The tries.</param>
        public static bool CheckBlockLoginTries(int tries)
        {
            // With blocking enabled, login stays allowed while the count is below the limit: with
            // LoginBlockedTries 3, tries 2 gives true and tries 3 gives false.
            if (ProjectSettings.ProjectSettingsHandler.SecuritySettings.HasLoginBlocked)
            {
                return (tries < ProjectSettings.ProjectSettingsHandler.SecuritySettings.LoginBlockedTries);
            }
            return true;
        }
        /// <summary>
        /// Checks the wrong esign tries.
        /// </summary>
        /// <param name="tries">The tries.</param>
        public static bool CheckWrongEsignTries(int tries)
        {
            // Same rule as the login check but with >= written out: with LoggofWrongEsignTries 3,
            // the third wrong e-signature (tries 3) gives false.
            if (!ProjectSettings.ProjectSettingsHandler.SecuritySettings.HasLoggoffWrongEsign)
            {
                return true;
            }
            if (tries >= ProjectSettings.ProjectSettingsHandler.SecuritySettings.LoggofWrongEsignTries)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Checks the inative time logoff.
        /// </summary>
        /// <param name="lastUserInteraction">The last user interaction.</param>
        public static bool CheckInativeTimeLogoff(DateTime lastUserInteraction)
        {
            if (!ProjectSettings.ProjectSettingsHandler.SecuritySettings.HasLoggoffIdle)
            {
                return true;
            }
            // default(DateTime) stands for "no interaction recorded yet", so the session is kept
            // instead of being timed out at once.
            if (lastUserInteraction == default(DateTime))
            {
                return true;
            }
            // The idle limit is in minutes and compared with local time: last interaction at 10:00
            // with LoggoffIdleTime 15 gives false from just after 10:15.
            if (lastUserInteraction.AddMinutes(ProjectSettings.ProjectSettingsHandler.SecuritySettings.LoggoffIdleTime) < DateTime.Now)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Checks the first login.
        /// </summary>
        /// <param name="user">The user.</param>
        public static bool CheckFirstLogin(User user)
        {
            // Returns false only when all three hold: the rule is on, a user is given, and that
            // user is still flagged FirstLogin. A null user passes.
            if (ProjectSettings.ProjectSettingsHandler.SecuritySettings.HasFirstLoginChanged)
            {
                if (user != null)
                {
                    if (user.FirstLogin)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Checks the has expiration period.
        /// </summary>
        /// <param name="user">The user.</param>
        public static bool CheckHasExpirationPeriod(User user)
        {
            if (!ProjectSettings.ProjectSettingsHandler.SecuritySettings.HasExpirationPeriod)
            {
                return true;
            }

            // A null user passes. The period is counted in whole days from LastPasswordChanged
            // against local DateTime.Now.
            if (user != null)
            {
                DateTime c = user.LastPasswordChanged;
                // For example, a password changed 91 days ago with ExpirationPeriodDays 90 gives
                // false; at exactly 90 days the strict < still gives true.
                if (c.AddDays(ProjectSettings.ProjectSettingsHandler.SecuritySettings.ExpirationPeriodDays) < DateTime.Now)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Checks the strong password.
        /// </summary>
        /// <param name="password">The password.</param>
        public static bool CheckStrongPassword(string password)
        {
            // Enabled rules are tried in a fixed order: length, digit, upper case, lower case,
            // special character. The first rule that fails returns false, so a caller cannot tell
            // which rule failed.
            if (ProjectSettings.ProjectSettingsHandler.SecuritySettings.HasPasswordMinLength)
            {
                if (!HasValidLength(password, ProjectSettings.ProjectSettingsHandler.SecuritySettings.PasswordMinLength))
                {
                    return false;
                }
            }
            if (ProjectSettings.ProjectSettingsHandler.SecuritySettings.HasPasswordNumbers)
            {
                if (!HasNumbers(password))
                {
                    return false;
                }
            }
            if (ProjectSettings.ProjectSettingsHandler.SecuritySettings.HasPasswordUpperCase)
            {
                if (!HasUpperChar(password))
                {
                    return false;
                }
            }
            if (ProjectSettings.ProjectSettingsHandler.SecuritySettings.HasPasswordLowerCase)
            {
                if (!HasLowerChar(password))
                {
                    return false;
                }
            }
            if (ProjectSettings.ProjectSettingsHandler.SecuritySettings.HasPasswordSpecialCharacters)
            {
                if (!HasSpecialChar(password))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Checks the repeated password.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="newPassword">The new password.</param>
        public static bool CheckRepeatedPassword(User user, string newPassword)
        {
            if (!ProjectSettings.ProjectSettingsHandler.SecuritySettings.HasRepeatPasswordLast)
            {
                return true;
            }

            // The candidate is encoded with the user's own EncodePassword so it can be compared
            // with the stored OldPasswords entries.
            var encPassword = user.EncodePassword(newPassword);
            // tr is the lowest index to inspect, so only the last RepeatPasswordLast entries are
            // checked. With 7 old passwords and a limit of 3, tr is 4 and indices 6, 5 and 4 are
            // compared. A limit at or above the count gives 0 and checks the whole list. A limit
            // of 0 gives tr = Count and checks nothing.
            int tr = Math.Max(0, user.OldPasswords.Count - ProjectSettings.ProjectSettingsHandler.SecuritySettings.RepeatPasswordLast);
            for (int i = user.OldPasswords.Count - 1; i >= tr; i--)
            {
                if (user.OldPasswords[i].Equals(encPassword))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Checks that the text has at least the given length.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="minLength">The minimum length.</param>
        private static bool HasValidLength(object text, int minLength) => ((string)text).Length >= minLength;
        /// <summary>
        /// Checks that the text has numbers.
        /// </summary>
        /// <param name="text">The text.</param>
        private static bool HasNumbers(object text) => ((IEnumerable<char>)text).Any(char.IsDigit);
        /// <summary>
        /// Checks that the text has a special character.
        /// </summary>
        /// <param name="text">The text.</param>
        private static bool HasSpecialChar(object text) => !(((string)text).IndexOfAny("!@#$%^&*?_~-£().,".ToCharArray()) == -1);
        /// <summary>
        /// Checks that the text has an upper case character.
        /// </summary>
        /// <param name="text">The text.</param>
        private static bool HasUpperChar(object text) => ((IEnumerable<char>)text).Any(char.IsUpper);
        /// <summary>
        /// Checks that the text has a lower case character.
        /// </summary>
        /// <param name="text">The text.</param>
        private static bool HasLowerChar(object text) => ((IEnumerable<char>)text).Any(char.IsLower);

        /// <summary>
        /// Gets the user domain by login.
        /// </summary>
        /// <param name="error">The error.</param>
        /// <param name="sLogin">The s login.</param>
        /// <param name="domainUser">The domain user.</param>
        /// <param name="domainPassword">The domain password.</param>
        public static User GetUserDomainByLogin(ref string error, string sLogin, string domainUser = null, string domainPassword = null)
        {
            // userFromDomain stays null unless every step through the construction below succeeds.
            // Any exception is swallowed by the bare catch, so null is the only failure signal and
            // error may hold a message from the helpers.
            User userFromDomain = null;
            PrincipalContext context = null;
            UserPrincipal user = null;
            try
            {
                // Explicit credentials are used only when a user name is given and the password is
                // not null. Otherwise the context comes from the machine's own domain, with no
                // configured server.
                if (!string.IsNullOrEmpty(domainUser) && domainPassword != null)
                {
                    context = GetInternalDomain(ref error, domainUser, domainPassword);
                }
                else
                {
                    context = GetInternalDomain(ref error);
                }

                user = FindUserIdentity(ref error, sLogin, context);
                // A null user is also the result when the context could not be created, because
                // FindUserIdentity returns null for a null context. The finally block still
                // disposes whatever was created.
                if (user == null)
                {
                    return null;
                }
                List<Profile> profiles = new List<Profile>();
                List<string> profileNames = new List<string>();
                bool canEditDoAction = false;
                bool canOpenGraphics = false;
                bool canCloseGraphics = false;
                bool canStartApp = false;
                bool canShutdownApp = false;
                bool canSwitchTask = false;
                bool canOpenTaskManager = false;
                bool isReadOnly = false;
                // Group lookup runs only on Windows. Elsewhere the user is still built, but with
                // an empty profile name, no dependent profiles and every permission false.
                if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    PrincipalSearchResult<Principal> groups = null;
                    try
                    {
                        // Each group query is guarded on its own, so a failure in one still lets
                        // the other contribute groups.
                        groups = user.GetGroups();
                    }
                    catch (Exception)
                    {
                    }
                    PrincipalSearchResult<Principal> authorizationGroups = null;
                    try
                    {
                        authorizationGroups = user.GetAuthorizationGroups();
                    }
                    catch (Exception)
                    {
                    }
                    // Direct groups come first; authorization groups, which can include nested and
                    // security groups, are then added if not already present according to
                    // Principal equality.
                    List<Principal> userGroups = groups == null ? new List<Principal>() : new List<Principal>(groups);
                    if (authorizationGroups != null)
                    {
                        using (IEnumerator<Principal> enumerator = authorizationGroups.GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                // Only reading and adding each element is guarded, so one
                                // unresolvable entry is skipped without dropping the rest of the
                                // list.
                                try
                                {
                                    Principal principal = enumerator.Current;
                                    if (!userGroups.Contains(principal))
                                        userGroups.Add(principal);
                                }
                                catch (NoMatchingPrincipalException)
                                {
                                    // Ignore if user has not been updated on Active Directory
                                }
                            }
                        }
                    }
                    foreach (Principal principal in userGroups)
                    {
                        // Only named groups are matched; user or computer principals among the
                        // results are ignored.
                        if (!(principal is GroupPrincipal) || principal.Name == null)
                        {
                            continue;
                        }
                        // A configured profile matches a group when the profile name up to its
                        // first '{', lower-cased and trimmed, equals the trimmed lower-case group
                        // name. For example, profile "Operators{x}" matches group " operators ".
                        Profile profile = ProjectSettings.ProjectSettingsHandler.UserProfiles.FirstOrDefault(p =>
                            p.Name.Split('{').First().ToLower().Trim() == principal.Name.ToLower().Trim());
                        // Several groups can map to the same profile, so it is counted once to
                        // keep the name list and the permission merge free of duplicates.
                        if (profile == null || profiles.Contains(profile))
                        {
                            continue;
                        }
                        profiles.Add(profile);
                        profileNames.Add(profile.Name);
                        // Permissions are merged with OR, so a single matched profile granting an
                        // action is enough.
                        canEditDoAction = canEditDoAction | profile.CanEditDoAction;
                        canOpenGraphics = canOpenGraphics | profile.CanOpenGraphics;
                        canCloseGraphics = canCloseGraphics | profile.CanCloseGraphics;
                        canStartApp = canStartApp | profile.CanStartApp;
                        canShutdownApp = canShutdownApp | profile.CanShutdownApp;
                        canSwitchTask = canSwitchTask | profile.CanSwitchTask;
                        canOpenTaskManager = canOpenTaskManager | profile.CanOpenTaskManager;
                        // Read-only is merged the other way: the first match sets it, and later
                        // matches AND it in. The user is read-only only if every matched profile
                        // is. With no matches it stays false.
                        isReadOnly = profiles.Count == 1 ? profile.IsReadOnly : isReadOnly & profile.IsReadOnly;
                    }
                }
                // The composite profile stands for the union of all matched profiles. Its Name
                // joins their names with ';', and DependentProfiles keeps the originals.
                Profile userProfile = new Profile();
                // Ids are taken from the configured profile and user lists separately, so the
                // profile id and the user id are chosen independently and may be equal.
                userProfile.SetId(GetUniqueId(true));
                userProfile.Name = string.Join(";", profileNames);
                userProfile.IsDomainProfile = true;
                userProfile.CanEditDoAction = canEditDoAction;
                userProfile.CanOpenGraphics = canOpenGraphics;
                userProfile.CanCloseGraphics = canCloseGraphics;
                userProfile.CanStartApp = canStartApp;
                userProfile.CanShutdownApp = canShutdownApp;
                userProfile.CanSwitchTask = canSwitchTask;
                userProfile.CanOpenTaskManager = canOpenTaskManager;
                userProfile.IsReadOnly = isReadOnly;
                userProfile.DependentProfiles = profiles;

                userFromDomain = new User();
                userFromDomain.SetId(GetUniqueId(false));
                userFromDomain.Name = user.Name;
                // The stored login keeps any "@suffix" the caller passed but is lower-cased and
                // trimmed, while the directory lookup used the part before '@'.
                userFromDomain.Login = sLogin.ToLower().Trim();
                userFromDomain.UserProfile = userProfile;
                userFromDomain.IsDomainUser = true;
            }
            catch
            {
            }
            finally
            {
                if (user != null)
                {
                    user.Dispose();
                }
                if (context != null)
                {
                    context.Dispose();
                }
            }
            return userFromDomain;
        }
        /// <summary>
        /// Determines whether [is valide password] [the specified error].
        /// </summary>
        /// <param name="error">The error.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="userPassword">The user password.</param>
        /// <returns>
        ///   <c>true</c> if [is valide password] [the specified error]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsValidePassword(ref string error, string userName, string userPassword)
        {
            // Returns false on any exception and on non-Windows platforms. When the domain setting
            // is empty the context is null, so false comes back without a message.
            bool ret = false;
            try
            {
                if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    // Passing empty strings picks the overload that reads the configured domain
                    // but connects without explicit credentials.
                    using (PrincipalContext context = GetInternalDomain(ref error, "", ""))
                    {
                        if (context != null)
                        {
                            // Only the part before '@' is validated, so "name@suffix" is checked
                            // as "name".
                            if (userName.Contains("@"))
                            {
                                userName = userName.Substring(0, userName.IndexOf("@"));
                            }
                            ret = context.ValidateCredentials(userName, userPassword);
                            // When validation fails, the account is looked up again only to put a
                            // code in error. Each test overwrites the code set by the one before
                            // it. A disabled account that has also expired ends with "3", not "5".
                            if (!ret)
                            {
                                using (UserPrincipal user = UserPrincipal.FindByIdentity(context, userName))
                                {
                                    if (user != null)
                                    {
                                        var enabled = user.Enabled;
                                        if (!enabled.Value)
                                        {
                                            error = "5";
                                        }

                                        DateTime? aux = user.AccountExpirationDate;
                                        DateTime now = DateTime.Now;
                                        if (aux.HasValue && aux.Value < now)
                                        {
                                            error = "3";
                                        }
                                        else if (!user.LastPasswordSet.HasValue)
                                        {
                                            error = "4";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// Gets the internal domain.
        /// </summary>
        /// <param name="error">The error.</param>
        private static PrincipalContext GetInternalDomain(ref string error)
        {
            // A PrincipalContext of ContextType.Domain with no name binds to the domain of the
            // current machine or user. A failure gives null and puts the message in error.
            PrincipalContext context = null;
            string message = null;
            try
            {
                context = new PrincipalContext(ContextType.Domain);
            }
            catch (Exception ex)
            {
                context = null;
                if (ex.InnerException != null)
                {
                    message = ex.InnerException.Message;
                }
                else
                {
                    message = ex.Message;
                }
                error = message;
            }
            return context;
        }
        /// <summary>
        /// Gets the internal domain.
        /// </summary>
        /// <param name="error">The error.</param>
        /// <param name="domainUser">The domain user.</param>
        /// <param name="domainPassword">The domain password.</param>
        private static PrincipalContext GetInternalDomain(ref string error, object domainUser, object domainPassword)
        {
            PrincipalContext context = null;
            try
            {
                // The configured domain name is split on '.'. The first label becomes the server
                // name and the remaining labels become the container. For example, "a.b.c" gives
                // server "a" and container "DC=b,DC=c". A single label gives an empty container.
                // An empty setting returns null without touching error.
                string domain = ProjectSettings.ProjectSettingsHandler.UsersDomain;
                if (!string.IsNullOrEmpty(domain))
                {
                    string[] parts = domain.Split(".");
                    string server = "";
                    string container = "";
                    for (int i = 0; i < parts.Length; i++)
                    {
                        if (i == 0)
                        {
                            server = parts[i];
                        }
                        else
                        {
                            container = string.Concat(container, "DC=", parts[i], i == parts.Length - 1 ? "" : ",");
                        }
                    }
                    // Credentials are passed when either value is non-empty. Otherwise the context
                    // binds with the process's own identity.
                    if (!string.IsNullOrEmpty((string)domainUser) || !string.IsNullOrEmpty((string)domainPassword))
                    {
                        context = new PrincipalContext(ContextType.Domain, server, container, (string)domainUser, (string)domainPassword);
                    }
                    else
                    {
                        context = new PrincipalContext(ContextType.Domain, server, container);
                    }
                }
            }
            catch (Exception ex)
            {
                context = null;
                string message = null;
                if (ex.InnerException != null)
                {
                    message = ex.InnerException.Message;
                }
                else
                {
                    message = ex.Message;
                }
                error = message;
            }
            return context;
        }
        /// <summary>
        /// Finds the user identity.
        /// </summary>
        /// <param name="error">The error.</param>
        /// <param name="sLogin">The s login.</param>
        /// <param name="context">The context.</param>
        private static UserPrincipal FindUserIdentity(ref string error, object sLogin, object context)
        {
            UserPrincipal user = null;
            try
            {
                // A null context returns null without setting error, so callers can't tell it
                // apart from a user that was not found except through earlier messages.
                if (context != null)
                {
                    // Any "@suffix" is removed before the lookup because the search is by SAM
                    // account name, which has no domain part.
                    if (((string)sLogin).Contains("@"))
                    {
                        sLogin = ((string)sLogin).Substring(0, ((string)sLogin).IndexOf("@"));
                    }
                    user = UserPrincipal.FindByIdentity((PrincipalContext)context, IdentityType.SamAccountName, (string)sLogin);
                }
            }
            catch (Exception ex)
            {
                string message = null;
                if (ex.InnerException != null)
                {
                    message = ex.InnerException.Message;
                }
                else
                {
                    message = ex.Message;
                }
                error = message;
            }
            return user;
        }
        /// <summary>
        /// Builds the context and finds the user the same way as GetUserDomainByLogin, then
        /// delegates the change to the private overload. A missing context returns false with error
        /// left as GetInternalDomain set it. A missing user sets error to UserNotFound. Both
        /// directory objects are disposed in finally on every path.
        /// </summary>
        public static bool ChangeUserDomainPassword(ref string error, string userName, string oldPassword, string newPassword, string domainUser = null, string domainUserPassword = null)
        {
            bool ret = false;
            PrincipalContext context = null;
            UserPrincipal user = null;
            try
            {
                if (!string.IsNullOrEmpty(domainUser) && domainUserPassword != null)
                {
                    context = GetInternalDomain(ref error, domainUser, domainUserPassword);
                }
                else
                {
                    context = GetInternalDomain(ref error);
                }
                if (context == null)
                {
                    return false;
                }

                user = FindUserIdentity(ref error, userName, context);
                if (user == null)
                {
                    error = UserNotFound;
                    return false;
                }
                ret = ChangeUserDomainPassword(ref error, oldPassword, newPassword, user);
            }
            finally
            {
                if (user != null)
                {
                    user.Dispose();
                }
                if(context != null)
                {
                    context.Dispose();
                }
            }
            return ret;
        }
        /// <summary>
        /// ChangePassword needs the current password to be correct, and Save then commits the
        /// principal. Any exception turns into false, with its message (the inner one when present)
        /// in error.
        /// </summary>
        private static bool ChangeUserDomainPassword(ref string error, object oldPassword, object newPassword, object user)
        {
            bool changed = false;
            try
            {
                if (user != null)
                {
                    ((AuthenticablePrincipal)user).ChangePassword((string)oldPassword, (string)newPassword);
                    ((Principal)user).Save();
                    changed = true;
                }
            }
            catch (Exception ex)
            {
                string message = null;
                if (ex.InnerException != null)
                {
                    message = ex.InnerException.Message;
                }
                else
                {
                    message = ex.Message;
                }
                error = message;
                changed = false;
            }
            return changed;
        }
        /// <summary>
        /// Finds the lowest id from 0 to 9999 not yet used in the configured profiles or users
        /// list, as isProfile selects. For example, with ids 0, 1 and 3 taken it returns 2. It
        /// returns -1 when all 10000 are taken. Ids handed out here are not added to those lists,
        /// so two calls can return the same value.
        /// </summary>
        private static long GetUniqueId(bool isProfile)
        {
            var id = 0;
            while (id < 10000)
            {
                if (isProfile)
                {
                    if (ProjectSettings.ProjectSettingsHandler.UserProfiles.FirstOrDefault(p => p.Id == id) == null)
                    {
                        return id;
                    }
                }
                else if (ProjectSettings.ProjectSettingsHandler.Users.FirstOrDefault(u => u.Id == id) == null)
                {
                    return id;
                }
                id = id + 1;
            }
            return -1;
        }

        /// <summary>
        /// Builds a default name "NewProfile" or "NewUser" followed by the first free index from 1
        /// to 999 in the matching settings list, compared by exact name. It returns an empty string
        /// when all 999 are in use.
        /// </summary>
        private static string GetUniqueName(bool isProfile)
        {
            if(isProfile)
            {
                for (int index = 1; index < 1000; index++)
                {
                    string profileName = "NewProfile" + index.ToString();
                    if (ProjectSettings.ProjectSettingsHandler.UserProfiles.FirstOrDefault(p => p.Name == profileName) != null)
                    {
                        continue;
                    }
                    return "NewProfile" + index.ToString();
                }
                return "";
            }
            for (int index = 1; index < 1000; index++)
            {
                string userName = "NewUser" + index.ToString();
                if (ProjectSettings.ProjectSettingsHandler.Users.FirstOrDefault(u => u.Name == userName) != null)
                {
                    continue;
                }
                return "NewUser" + index.ToString();
            }
            return "";
        }
    }
}
