/*
 * Exposes security operations as HTTP POST endpoints: user and profile management, login and
 * logoff, session queries, e-sign checks and per-object permissions. Per-page session state lives
 * on a WebViewer looked up by page guid, which holds the current user, the activation time and the
 * failed-login counter and block. The numbered login variants all funnel into Login2, and Login3
 * first normalises domain user names. Read endpoints prefer the page's user and fall back to
 * Libs.SVSecurity when no viewer or user is found. Permission maps travel as "name,bool|name,bool"
 * strings, and several library calls run on a joined STA thread.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.LogLevel;
using ConfigSuite.Security;
using Graphics.Helpers;
using Kernel;
using Kernel.AppClient;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Security;
using Kernel.Tag;
using Microsoft.AspNetCore.Mvc;
using Libs = ZentaDex.Libs;
using System.Reflection.Metadata;
using WebAppServerApi.Classes;
using WebAppServerApi.Models;
using static System.Collections.Specialized.BitVector32;

namespace WebAppServerApi.Controllers
{
    /// <summary>
    /// ASP.NET Core resolves the "[controller]" route token to "SVSecurity", so each action below
    /// is reached by POST at SVSecurity/ followed by the name in its attribute.
    /// </summary>
    [ApiController]
    [Route("[controller]")]
    public class SVSecurityController : ControllerBase
    {
        [HttpPost("addUser")]
        public bool AddUser([FromBody] UserModel model)
        {
            // Passes the body fields straight to the library and returns its result unchanged.
            return Libs.SVSecurity.AddUser(model.sName, model.sLogin, model.sPassword, model.sProfile);
        }
        [HttpPost("removeUser")]
        public bool RemoveUser([FromBody] UserModel model)
        {
            // Only sName is read, and the other UserModel fields are ignored.
            return Libs.SVSecurity.RemoveUser(model.sName);
        }

        [HttpPost("login")]
        public int Login()
        {
            // Takes no body, so the login uses whatever the parameterless library overload does.
            return Libs.SVSecurity.Login();
        }
        [HttpPost("login1")]
        public int Login1([FromBody] LoginModel model)
        {
            // Only sUser is passed on; the password and page guid in the model are not read.
            return Libs.SVSecurity.Login(model.sUser);
        }
        /// <summary>
        /// Logs in for one browser page and returns a status code: 1 for a missing guid or user, a
        /// missing viewer, or a user lookup that fails after good credentials; -1 while the page is
        /// blocked or when this attempt triggers the block; otherwise the LoginError value cast to
        /// int.
        /// </summary>
        [HttpPost("login2")]
        public int Login2([FromBody] LoginModel model)
        {
            if (string.IsNullOrEmpty(model.PageGuid))
            {
                return 1;
            }
            if (string.IsNullOrEmpty(model.sUser))
            {
                return 1;
            }
            // A null viewer skips everything below and falls through to the final return of 1.
            WebViewer w = WebApiServer.getCurrentWebViewer(model.PageGuid);
            if(w!=null)
            {
                // The block is checked before the credentials, so while blocked even a correct
                // password gets -1.
                if (w.IsLoginBlocked)
                {
                    return -1;
                }
                var res = Kernel.Security.SecurityHandler.Login(model.sUser, model.sPassword, model.DomainUser, model.DomainPassword, false);
                if (res != LoginError.Success)
                {
                    // An unknown user returns at once without counting an attempt, so mistyped
                    // names never lead to a block; three wrong passwords for an existing user
                    // count three attempts.
                    if(res == LoginError.UserNotExists)
                    {
                        return (int)res;
                    }
                    // The counter is raised before the threshold check, so the attempt that
                    // reaches the threshold returns -1 instead of its own error code.
                    w.IncrementLoginAttempts();
                    if (w.ShouldBlockLogin)
                    {
                        w.BlockLogin();
                        return -1;
                    }
                    return (int)res;
                }
                else
                {
                    // The User object is stored on the viewer so later calls with the same page
                    // guid, such as currentUser or getActiveTime, read this login.
                    var user = Kernel.Security.SecurityHandler.TryGetUser(model.sUser, null, null, true);
                    if(user != null)
                    {
                        w.CurrentUser = user;
                        // ActivatedTime is the base for getActiveTime, and clearing the attempts
                        // stops earlier failures counting against later logins.
                        w.ActivatedTime = DateTime.Now;
                        w.ResetLoginAttempts();
                        return (int)res;
                    }
                    else
                        return 1;
                }
            }
            return 1;
        }
        [HttpPost("login3")]
        public int Login3([FromBody] LoginModel model)
        {
            string user = "";
            if (string.IsNullOrEmpty(model.sUser))
                return Login2(model);
            else
            {
                if(!model.bIsDomainUser)
                    user = model.sUser;
                else
                {
                    if(!model.sUser.Contains('@'))
                        user = model.sUser + "@" + ProjectSettingsHandler.UsersDomain;
                    else
                        user = model.sUser;
                }
            }
            // The model is changed in place so that Login2 sees the normalised name.
            model.sUser = user;
            return Login2(model);
        }
        [HttpPost("login4")]
        public int Login4([FromBody] LoginModel model)
        {
            return Login3(model);
        }
        [HttpPost("Login5")]
        public int Login5([FromBody] LoginModel model)
        {
          // Unlike login3 and login4, this skips domain normalisation.
          return  Login2(model);
        }
        [HttpPost("getCurrentProfile")]
        public string GetCurrentProfile([FromBody] PageGuidModel model)
        {
            // The page's logged-on user wins, and the library answers only when there is no viewer
            // or no user on it.
            WebViewer w = WebApiServer.getCurrentWebViewer(model.pageGuid);
            if (w != null)
            {
                if(w.CurrentUser!= null)
                    return w.CurrentUser.UserProfile.Name;
            }
            return Libs.SVSecurity.GetCurrentProfile();
        }
        [HttpPost("getUserProfile")]
        public string GetUserProfile([FromBody] UserModel model)
        {
            return Libs.SVSecurity.GetUserProfile(model.sName);
        }

        [HttpPost("getInitialUser")]
        public string GetInitialUser() {
            return Libs.SVSecurity.GetInitialUser();
        }
        [HttpPost("setInitialUser")]
        public int SetInitialUser([FromBody] LoginModel model)
        {
            // A missing body or an empty user name returns 1 without calling the library.
            if (model == null) return 1;
            if(string.IsNullOrEmpty(model.sUser)) return 1;
            return Libs.SVSecurity.SetInitialUser(model.sUser);
        }
        [HttpPost("getUserProfileFromLogin")]
        public string GetUserProfileFromLogin([FromBody] UserModel model)
        {
            // Users come from the project settings when ViewerTagManager is not running and from
            // the service client when it is; EsignObject and both ValidateEsign methods make the
            // same choice.
            List<User> users;
            if (!Kernel.Tag.ViewerTagManager.IsRunning)
            {
                users = ProjectSettingsHandler.CurrentProjectSetting.Users.ToList();
            }
            else
            {
                users = Kernel.AppClient.ServiceClientHelper.GetAllUsers();
            }
            foreach (User user in users)
            {
                // String.Equals is an ordinal, case-sensitive match on Login, and the first match
                // wins.
                if (user.Login.Equals(model.sLogin))
                {
                    // Returns the dependent profile name, not UserProfile.Name. An unknown login
                    // gives "".
                    return user.UserProfile.GetDependentProfileName();
                }
            }
            return "";
        }
        [HttpPost("getActivatedTime")]
        public string GetActivatedTime([FromBody] PageGuidModel model)
        {
            WebViewer w = WebApiServer.getCurrentWebViewer(model.pageGuid);
            if (w != null)
            {
                // The time is formatted with the current culture; after a logoff it is
                // DateTime.MinValue.
                return w.ActivatedTime.ToString();
            }
            return "";
        }
        [HttpPost("getLoginBlockTime")]
        public int getLoginBlockTime([FromBody] PageGuidModel model)
        {
            WebViewer w = WebApiServer.getCurrentWebViewer(model.pageGuid);
            if (w != null)
            {
                if (w.IsLoginBlocked)
                {
                    // Returns the seconds left in the block, or -1 when the page is not blocked or
                    // has no viewer.
                    return w.LoginBlockSecondsLeft;
                }
            }
            return -1;
        }
        [HttpPost("getActiveTime")]
        public int GetActiveTime([FromBody] PageGuidModel model)
        {
            WebViewer w = WebApiServer.getCurrentWebViewer(model.pageGuid);
            if (w != null)
            {
                // The cast truncates the elapsed seconds, so an activation 90.7 seconds ago
                // reports 90.
                TimeSpan ts = DateTime.Now - w.ActivatedTime;
                return (int)ts.TotalSeconds;
            }
            return 0;
        }
        [HttpPost("currentUser")]
        public string CurrentUser([FromBody] PageGuidModel model)
        {
            WebViewer w = WebApiServer.getCurrentWebViewer(model.pageGuid);
            if (w != null)
            {
                // Returns the Login here, while currentUserName returns the display Name.
                if (w.CurrentUser != null)
                    return w.CurrentUser.Login;
            }
            return Libs.SVSecurity.CurrentUser();
        }
        [HttpPost("currentUserName")]
        public string CurrentUserName([FromBody] PageGuidModel model)
        {
            var w = WebApiServer.getCurrentWebViewer(model.pageGuid);
            if (w != null)
            {
                if (w.CurrentUser != null)
                    return w.CurrentUser.Name;
            }
            return Libs.SVSecurity.CurrentUserName();
        }
        [HttpPost("profileCount")]
        public int ProfileCount()
        {
            // Goes straight to the library with no page context.
            return Libs.SVSecurity.ProfileCount();
        }
        [HttpPost("allProfiles")]
        public List<string> AllProfiles()
        {
          return Libs.SVSecurity.AllProfiles();
        }
        [HttpPost("allUsers")]
        public List<string> AllUsers()
        {
            return Libs.SVSecurity.AllUsers();
        }

        [HttpPost("allUsersNames")]
        public List<string> AllUsersNames()
        {
          return Libs.SVSecurity.AllUsersNames();
        }
        [HttpPost("logoff")]
        public void Logoff([FromBody] PageGuidModel model)
        {
            // The name is captured before the reset below, so the audit and runtime log record who
            // logged off; it is "" when the page has no user.
            string user= WebApiServer.getCurrentWebViewer(model.pageGuid)?.CurrentUser == null 
                ? "" : WebApiServer.getCurrentWebViewer(model.pageGuid).CurrentUser.Name;
            WebViewer w = WebApiServer.getCurrentWebViewer(model.pageGuid);
            if (w == null)
                return;
            // MinValue and DefaultUser mark the page as logged off, and the profile and password
            // changes below reject DefaultUser.
            w.ActivatedTime= DateTime.MinValue;
            w.CurrentUser = SecurityHandler.DefaultUser;
            if (ProjectSettingsHandler.AuditEnabled)
            {
                // The audit entry depends on AuditEnabled, but the runtime log line is written on
                // every logoff that finds a viewer.
                AuditHelper.AuditLog(user, "Logoff", "logoff",string.Empty);
            }
            RuntimeLogger.Log(MessageSeverity.Information, RuntimeSource.System, string.Format(StringTable.SecurityHandler_LogoffLog, user));
        }
        [HttpPost("ChangeUserProfile")]
        public bool ChangeUserProfile([FromBody] ChangeUserProfileModel model)
        {
            // Needs a page with a real logged-on user. After the library succeeds, and if the
            // changed user is the one on this page, the cached user's profile is replaced with the
            // matching entry from ProjectSettingsHandler.UserProfiles so the page sees the new
            // profile without logging in again.
            WebViewer w = WebApiServer.getCurrentWebViewer(model.PageGuid);
            if (w == null)
                return false;
            if (w.CurrentUser == null || w.CurrentUser == SecurityHandler.DefaultUser)
                return false;
            var res = Libs.SVSecurity.ChangeUserProfile(model.UserName, model.ProfileName);
            if (!res)
                return res;
            if (w.CurrentUser != null)
            {
                if (w.CurrentUser.Name == model.UserName)
                {
                    var p = ProjectSettingsHandler.UserProfiles.FirstOrDefault(p => p.Name == model.ProfileName);
                    if (p == null)
                    {
                        // If no profile by that name exists in the settings, false is returned
                        // although the library already reported success.
                        return false;
                    }
                    w.CurrentUser.UserProfile=p;
                }
            }
            return res;
        }
        [HttpPost("ChangeUserPassword")]
        public bool ChangeUserPassword([FromBody] LoginModel model)
        {
            // sUser is treated as a login and mapped to the display name through
            // ProjectSettingsHandler.Users; if no user matches, the text is used as is. A null
            // OldPassword sets the password directly and needs a real logged-on user; otherwise
            // the old password is verified, with domain credentials passed only when both
            // DomainUser and DomainPassword are non-null.
            string userName = string.Empty;
            bool res = false;
            WebViewer w = WebApiServer.getCurrentWebViewer(model.PageGuid);
            if (w == null)
                return false;
            userName = model.sUser;
            var user = ProjectSettingsHandler.Users.FirstOrDefault(user => user.Login == userName);
            if (user != null)
            {
                userName = user.Name;
            }
            if (model.OldPassword == null)
            {
                if (w.CurrentUser == null || w.CurrentUser == SecurityHandler.DefaultUser)
                    return false;
                res = Libs.SVSecurity.ChangeUserPassword(userName, model.sPassword);
            }
            else
            {
                if (model.DomainUser == null)
                {
                    res = Libs.SVSecurity.ChangeUserPassword(userName, model.OldPassword, model.sPassword);
                }
                else
                {
                    if (model.DomainPassword == null)
                    {
                        res = Libs.SVSecurity.ChangeUserPassword(userName, model.OldPassword, model.sPassword);
                    }
                    else
                    {
                        res = Libs.SVSecurity.ChangeUserPassword(userName, model.OldPassword, model.sPassword, model.DomainUser, model.DomainPassword);
                    }
                }
            }
            if (!res)
                return res;
            if (w.CurrentUser != null)
            {
                if(w.CurrentUser.Name == userName)
                {
                    // Updates the cached user on this page so that it holds the new password.
                    w.CurrentUser.EncodePassword(model.sPassword);
                }
            }
            return res;
        }
        [HttpPost("AuditLog")]
        public bool AuditLog([FromBody] AuditLogModel model)
        {
            string user;
            WebViewer w = WebApiServer.getCurrentWebViewer(model.PageGuid);
            if (w == null)
            {
                return false;
            }
            else
            {
                // The audit entry is written under the page user's login, not a user named in the
                // body.
                user = w.CurrentUser.Login;
            }
            return AuditHelper.AuditLog(user, model.Message, model.Action, model.Comment);
        }
        [HttpPost("EsignObject")]
        public bool EsignObject([FromBody] ShowEsignWindowModel model)
        {
            // Params is expected as "doc,object"; any other count of parts leaves message empty.
            // The audit text is fetched on an STA thread that is joined before use, so message is
            // set before any audit call below.
            bool confirmed = false;
            string message = "";
            if (!string.IsNullOrEmpty(model.Params))
            {
                string[] param=(model.Params == null)? new string[] {}:model.Params.Split(",");
                if (param.Length == 2)
                {
                    System.Threading.Thread t = new Thread(() =>
                    {
                        IObjectSecurity eSignableObject = EsignHelper.GetEsignObject(param[0].Trim(), param[1].Trim(),"E-sign");
                        if (eSignableObject != null)
                            message = eSignableObject.GetAuditMessage();

                    });
                    t.SetApartmentState(ApartmentState.STA);t.Start();
                    t.Join();
                }
            }
            // If e-signing is not allowed, a failure is audited and false returned with no
            // password check.
            if (!model.CanESign)
            {
                if (ProjectSettingsHandler.AuditEnabled)
                {
                    AuditHelper.AuditLog(model.User, message, "e-sign failed", model.Comment);
                }
                return false;
            }

            List<User> users;
            if (!Kernel.Tag.ViewerTagManager.IsRunning)
            {
                users = ProjectSettingsHandler.CurrentProjectSetting.Users.ToList();
            }
            else
            {
                users = Kernel.AppClient.ServiceClientHelper.GetAllUsers();
            }
            foreach (User user in users)
            {
                // The first login match decides. Its password result is audited as "e-sign" or
                // "e-sign failed" and returned.
                if (user.Login.Equals(model.User))
                {
                    confirmed = user.IsPasswordCorrect(model.Password);
                    if (ProjectSettingsHandler.AuditEnabled)
                    {
                        if (confirmed)
                        {
                            AuditHelper.AuditLog(user.Login, message, "e-sign", model.Comment);
                        }
                        else
                        {
                            AuditHelper.AuditLog(user.Login, message, "e-sign failed", model.Comment);
                        }
                    }

                    return confirmed;
                }
            }
            // If no user matches the login, the attempt is audited as a failure.
            if (ProjectSettingsHandler.AuditEnabled)
            {
                AuditHelper.AuditLog(model.User, message, "e-sign failed", model.Comment);
            }
            return false;
        }
        [HttpPost("ValidateEsign")]
        public bool ValidateEsign([FromBody] ValidateEsignModel model)
        {
            // Same check as EsignObject but with no audit entries and no object lookup.
            if (!model.CanESign)
            {
                return false;
            }

            List<User> users;
            if (!Kernel.Tag.ViewerTagManager.IsRunning)
            {
                users = ProjectSettingsHandler.CurrentProjectSetting.Users.ToList();
            }
            else
            {
                users = Kernel.AppClient.ServiceClientHelper.GetAllUsers();
            }
            foreach (User user in users)
            {
                if (user.Login.Equals(model.User))
                {
                    return user.IsPasswordCorrect(model.Password);
                }
            }
            return false;
        }
        [HttpPost("ValidateEsign1")]
        public bool ValidateEsign1([FromBody] ValidateEsignModel model)
        {
            // Same logic as ValidateEsign, line for line.
            if (!model.CanESign)
            {
                return false;
            }

            List<User> users;
            if (!Kernel.Tag.ViewerTagManager.IsRunning)
            {
                users = ProjectSettingsHandler.CurrentProjectSetting.Users.ToList();
            }
            else
            {
                users = Kernel.AppClient.ServiceClientHelper.GetAllUsers();
            }
            foreach (User user in users)
            {
                if (user.Login.Equals(model.User))
                {
                    return user.IsPasswordCorrect(model.Password);
                }
            }
            return false;
        }
        [HttpPost("GetObjectCanDoAction1")]
        public bool GetObjectCanDoAction1([FromBody] CanDoActionESignModel model)
        {
            return Libs.SVSecurity.GetObjectCanDoAction(model.DocName, model.ObjectName, model.ProfileName);
        }
        [HttpPost("GetObjectCanDoAction2")]
        public string GetObjectCanDoAction2([FromBody] CanDoActionESignModel model)
        {
           // The map is flattened with names and values lowercased and trimmed: {"Operators":
           // true, "Admin": false} gives "operators,true|admin,false". The trailing pipe is
           // removed, and an empty map gives "".
           var dic = Libs.SVSecurity.GetObjectCanDoAction(model.DocName, model.ObjectName);
            var s = "";
            foreach(var item in dic)
            {
                s = s + item.Key.ToLower().Trim() + "," + item.Value.ToString().ToLower().Trim() + "|";
            }

            return s.Length > 0 ? s.Remove(s.Length - 1) : s;
        }
        [HttpPost("SetObjectCanDoAction1")]
        public void SetObjectCanDoAction1([FromBody] CanDoActionESignModel model)
        {
            Libs.SVSecurity.SetObjectCanDoAction(model.DocName, model.ObjectName, model.ProfileName, model.Permission);
        }
        [HttpPost("SetObjectCanDoAction2")]
        public void SetObjectCanDoAction2([FromBody] SetMultiCanDoActionESignModel model)
        {
            // "operators,true|admin,false" becomes two entries. The name is the text before the
            // first comma and is not trimmed; the value is the text after the last comma, parsed
            // by bool.TryParse, which ignores case and surrounding spaces. Entries such as
            // "admin,yes" are skipped, and a repeated name makes Dictionary.Add throw.
            var dic = new Dictionary<string, bool>();
            string[] arr = model.ProfilesAndPermissions.Split("|");
            for(int i = 0; i < arr.Length; i++)
            {
                string prt = arr[i];
                bool val;
                if(bool.TryParse(prt.Split(",").Last(), out val))
                {
                    dic.Add(prt.Split(",").First(),val);
                }
            }
            Libs.SVSecurity.SetObjectCanDoAction(model.DocName, model.ObjectName, dic);
        }
        [HttpPost("GetObjectCanESign1")]
        public bool GetObjectCanESign1([FromBody] CanDoActionESignModel model)
        {
            bool ret = false;
            // The call runs on a separate STA thread and Join blocks the request until it ends;
            // the result is passed back through the captured ret.
            System.Threading.Thread t = new Thread(() =>
            {
                ret = Libs.SVSecurity.GetObjectCanESign(model.DocName, model.ObjectName, model.ProfileName);
            });
            t.SetApartmentState(ApartmentState.STA); t.Start();
            t.Join();
            return ret;
        }
        [HttpPost("GetObjectCanESign2")]
        public string GetObjectCanESign2([FromBody] CanDoActionESignModel model)
        {
            Dictionary<string, bool> dic = null;
            System.Threading.Thread t = new Thread(() =>
            {
                dic = Libs.SVSecurity.GetObjectCanESign(model.DocName, model.ObjectName);
            });
            t.SetApartmentState(ApartmentState.STA); t.Start();
            t.Join();
            string str = "";
            // A null map from the library gives "", and the rest of the formatting matches
            // GetObjectCanDoAction2.
            if (dic == null)
                return "";
            foreach (var item in dic)
            {
                str = str + item.Key.ToLower().Trim() + "," + item.Value.ToString().ToLower().Trim() + "|";
            }

            return str.Length > 0 ? str.Remove(str.Length - 1) : str;


        }
        [HttpPost("SetObjectCanESign1")]
        public void SetObjectCanESign1([FromBody] CanDoActionESignModel model)
        {
            // Runs the single-profile update on an STA thread and waits for it to finish before
            // the request completes.
            Thread t = new Thread(() =>
            {
                Libs.SVSecurity.SetObjectCanESign(model.DocName, model.ObjectName, model.ProfileName, model.Permission);
            });
            t.SetApartmentState(ApartmentState.STA); t.Start();
            t.Join();
        }
        [HttpPost("SetObjectCanESign2")]
        public void SetObjectCanESign2([FromBody] SetMultiCanDoActionESignModel model)
        {
            // Parses the string with the same rules as SetObjectCanDoAction2, on the request
            // thread, before the STA thread passes the map on.
            Dictionary<string, bool> ppdic = new Dictionary<string, bool>();
            string[] arr = model.ProfilesAndPermissions.Split("|");
            for (int i = 0; i < arr.Length; i++)
            {
                string prt = arr[i];
                bool val;
                if (bool.TryParse(prt.Split(",").Last(), out val))
                {
                    ppdic.Add(prt.Split(",").First(), val);
                }
            }
            System.Threading.Thread t = new Thread(() => {
                Libs.SVSecurity.SetObjectCanESign(model.DocName, model.ObjectName, ppdic);
            });
            t.SetApartmentState(ApartmentState.STA); t.Start();
            t.Join();
        }

    }
}
