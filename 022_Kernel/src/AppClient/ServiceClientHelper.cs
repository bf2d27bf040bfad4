/*
 * Wraps a single cached gRPC security client behind static methods for logging in and out,
 * managing users and profiles, writing audit entries and reading object security. The client is
 * created on first use of the Client property and shared by every method. Most calls carry a
 * deadline 60 seconds from the moment they are made. Any exception clears the cached client so the
 * next call builds a new channel, and is turned into a sentinel result (-1, false, empty string,
 * empty list or null) instead of reaching the caller. The login overloads return without logging
 * the exception, while most other methods log it first.
 */
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Grpc.Core;
using GrpcProto.Protos;
using Kernel.Helpers;
using System.Collections.Generic;
using System.Linq;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using Logger = Kernel.Helpers.Logger;

namespace Kernel.AppClient
{
    /// <summary>
    /// Holds only static members and state, so every caller in the process shares the same client.
    /// </summary>
    public abstract class ServiceClientHelper
    {
        /// <summary>
        /// Cached client shared by all methods; set to null after any failed call, and by Close, so
        /// the next access to Client recreates it.
        /// </summary>
        static GrpcProto.Protos.Security.SecurityClient _client;
        public static GrpcProto.Protos.Security.SecurityClient Client
        {
            get
            {
                // Lazy creation: the channel is built only when no client is cached, which happens
                // on first use or after a failure or Close cleared it.
                if (_client == null)
                {
                    _client = new GrpcProto.Protos.Security.SecurityClient(GrpcCertificateHelper.CreateGrpcChannel(false));
                }

                return _client;
            }
        }

        /// <summary>
        /// Returns the service's HasLogged value on success, or -1 if the call throws; the initial
        /// 0 is always overwritten by one of the two branches.
        /// </summary>
        public static int Login()
        {
            int iReturnValue = 0;

            try
            {
                // The deadline is computed per call as the current UTC time plus 60000 ms, so a
                // server that has not answered within 60 seconds makes the call throw and take the
                // catch path.
                iReturnValue = Client.Login(new LoginRequest(), deadline: System.DateTime.UtcNow.AddMilliseconds(60000)).HasLogged;
            }
            catch (System.Exception ex)
            {
                // Dropping the client forces a new channel on the next call rather than reusing
                // one that just failed.
                _client = null;
                iReturnValue = -1;

            }

            return iReturnValue;
        }

        /// <summary>
        /// Same pattern as the parameterless Login but sends the user name through the Login1 call.
        /// </summary>
        public static int Login(string sUser)
        {
            int iReturnValue = 0;

            try
            {
                // Generated protobuf setters reject null strings, so a null sUser throws here, is
                // caught, and yields -1 with the client reset.
                iReturnValue = Client.Login1(new Login1Request() { UserName = sUser }, deadline: System.DateTime.UtcNow.AddMilliseconds(60000)).HasLogged;
            }
            catch (System.Exception ex)
            {
                _client = null;
                iReturnValue = -1;

            }

            return iReturnValue;
        }

        /// <summary>
        /// Sends user name and password through Login2; result codes follow the parameterless
        /// Login.
        /// </summary>
        public static int Login(string sUser, string sPassword)
        {
            int iReturnValue = 0;

            try
            {
                iReturnValue = Client.Login2(new Login2Request() { UserName = sUser, SPassword = sPassword }, deadline: System.DateTime.UtcNow.AddMilliseconds(60000)).HasLogged;
            }
            catch (System.Exception ex)
            {
                _client = null;
                iReturnValue = -1;

            }

            return iReturnValue;
        }

        /// <summary>
        /// Sends the user name and the domain flag through Login3, without a password.
        /// </summary>
        public static int Login(string sUser, bool bIsDomainUser)
        {
            int iReturnValue = 0;

            try
            {
                iReturnValue = Client.Login3(new Login3Request() { UserName = sUser, BIsDomainUser = bIsDomainUser }, deadline: System.DateTime.UtcNow.AddMilliseconds(60000)).HasLogged;
            }
            catch (System.Exception ex)
            {
                _client = null;
                iReturnValue = -1;

            }

            return iReturnValue;
        }

        /// <summary>
        /// Sends user name, password and domain flag through Login4; returns HasLogged or -1.
        /// </summary>
        public static int Login(string sUser, string sPassword, bool bIsDomainUser)
        {
            int iReturnValue = 0;

            try
            {
                iReturnValue = Client.Login4(new Login4Request() { UserName = sUser, SPassword = sPassword, BIsDomainUser = bIsDomainUser }, deadline: System.DateTime.UtcNow.AddMilliseconds(60000)).HasLogged;
            }
            catch (System.Exception ex)
            {
                _client = null;
                iReturnValue = -1;

            }

            return iReturnValue;
        }
                
        /// <summary>
        /// Returns 0 when the call completes and -1 when it fails; the service reply is not read.
        /// </summary>
        public static int LoginLocal(string sUser, string sPassword, bool bIsDomainUser = false)
        {
            // Stays 0 unless the catch block runs, because the reply is not assigned.
            int iReturnValue = 0;

            try
            {
                Client.LoginLocal(new LoginLocalRequest() { UserName = sUser, SPassword = sPassword, BIsDomainUser = bIsDomainUser }, deadline: System.DateTime.UtcNow.AddMilliseconds(60000));
            }
            catch (System.Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "ServiceClientHelper.LoginLocal");
                _client = null;
                iReturnValue = -1;
            }

            return iReturnValue;
        }

        /// <summary>
        /// Fire-and-forget: a failure is logged and the client reset, but nothing tells the caller
        /// whether the logoff happened.
        /// </summary>
        public static void Logoff()
        {

            try
            {
                Client.Logoff(new LogoffRequest(), deadline: System.DateTime.UtcNow.AddMilliseconds(60000));
            }
            catch (System.Exception ex)
            {
                _client = null;
                Logger.Log(MessageSeverity.Error, ex, "ServiceClientHelper.Logoff");
            }
        }

        /// <summary>
        /// Busca usuário logado
        /// </summary>
        public static string CurrentUser()
        {
            string sUser = "";

            try
            {
                // On failure the empty string is returned, which the caller cannot tell apart from
                // the service replying with an empty name.
                sUser = Client.CurrentUser(new CurrentUserRequest(), deadline: System.DateTime.UtcNow.AddMilliseconds(60000)).CurrentUser;
            }
            catch (System.Exception ex)
            {
                _client = null;
                Logger.Log(MessageSeverity.Error, ex, "ServiceClientHelper.CurrentUser");
            }
            return sUser;
        }

        /// <summary>
        /// Adiciona novo usuário
        /// </summary>
        public static bool AddUser(string sName, string sLogin, string sPassword, string sProfile)
        {
            bool bReturnValue = false;

            try
            {
                // False covers both a service reply of HasAdded = false and a failed call; only
                // the failure is logged.
                bReturnValue = Client.AddUser(new AddUserRequest() { SName = sName, SLogin = sLogin, SPassword = sPassword, SProfile = sProfile }, deadline: System.DateTime.UtcNow.AddMilliseconds(60000)).HasAdded;
            }
            catch (System.Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "ServiceClientHelper.AddUser");
                _client = null;
                bReturnValue = false;
            }

            return bReturnValue;
        }

        /// <summary>
        /// Remove o usuário do sistema
        /// </summary>
        public static bool RemoveUser(string sName)
        {
            bool bReturnValue = false;

            try
            {
                // As with AddUser, false means either the service did not remove the user or the
                // call failed.
                bReturnValue = Client.RemoveUser(new RemoveUserRequest() { SName = sName }, deadline: System.DateTime.UtcNow.AddMilliseconds(60000)).HasRemoved;
            }
            catch (System.Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "ServiceClientHelper.RemoveUser");
                _client = null;
                bReturnValue = false;
            }

            return bReturnValue;
        }

        /// <summary>
        /// Lista de todos os user profiles
        /// </summary>
        public static List<string> AllProfiles()
        {
            try
            {
                // ToList copies the repeated field into a new List, so the caller can change the
                // result without touching the reply message.
                return Client.AllProfiles(new AllProfilesRequest(), deadline: System.DateTime.UtcNow.AddMilliseconds(60000)).Profiles.ToList();
            }
            catch (System.Exception ex)
            {
                _client = null;
                Logger.Log(MessageSeverity.Error, ex, "ServiceClientHelper.AllProfiles");
                // A failure yields an empty list, the same as a server with no profiles defined.
                return new List<string>();
            }
        }

        /// <summary>
        /// Retorna lista de todos os usuários
        /// </summary>
        public static List<User> GetAllUsers()
        {
            try
            {
                // The protobuf user messages are copied into a list and passed to
                // ProtobufConverter.ConvertToUsers, which produces the returned User objects.
                return ProtobufConverter.ConvertToUsers(Client.GetAllUsers(new GetAllUsersRequest(), deadline: System.DateTime.UtcNow.AddMilliseconds(60000)).Users.ToList());
            }
            catch (System.Exception ex)
            {
                _client = null;
                Logger.Log(MessageSeverity.Error, ex, "ServiceClientHelper.GetAllUsers");
                return new List<User>();
            }
        }

        /// <summary>
        /// Número de user profiles definidos
        /// </summary>
        public static int ProfileCount()
        {
            int iReturnValue = 0;

            try
            {
                iReturnValue = Client.ProfileCount(new ProfileCountRequest(), deadline: System.DateTime.UtcNow.AddMilliseconds(60000)).NumberOfProfiles;
            }
            catch (System.Exception ex)
            {
                _client = null;
                Logger.Log(MessageSeverity.Error, ex, "ServiceClientHelper.ProfileCount");
                // -1 marks a failed call, so it can be told apart from a genuine count of zero
                // profiles.
                iReturnValue = -1;
            }

            return iReturnValue;
        }

        /// <summary>
        /// Altera o user profile de um usuário
        /// </summary>
        public static bool ChangeUserProfile(string userName, string profileName)
        {
            bool bReturnValue = false;

            try
            {
                bReturnValue = Client.ChangeUserProfile(new ChangeUserProfileRequest() { UserName = userName, ProfileName = profileName }, deadline: System.DateTime.UtcNow.AddMilliseconds(60000)).HasChanged;
            }
            catch (System.Exception ex)
            {
                _client = null;
                Logger.Log(MessageSeverity.Error, ex, "ServiceClientHelper.ChangeUserProfile");
                bReturnValue = false;
            }

            return bReturnValue;
        }

        /// <summary>
        /// Altera a senha do usuário
        /// </summary>
        public static bool ChangeUserPassword(string userName, string newPassword, string oldPassword, string domain, string domainPassword)
        {
            bool bReturnValue = false;

            try
            {
                // Null arguments must be replaced before assignment because protobuf string fields
                // reject null: a null domain becomes an empty string, while a null domainPassword
                // becomes a fixed marker string rather than an empty one.
                bReturnValue = Client.ChangeUserPassword(new ChangeUserPasswordRequest() 
                { 
                    UserName = userName, 
                    NewPassword = newPassword, 
                    OldPassword = oldPassword, 
                    Domain = domain ?? "", 
                    DomainPassword = domainPassword ?? "#SV_NULL#"
                }, 
                deadline: System.DateTime.UtcNow.AddMilliseconds(60000)).HasChanged;
            }
            catch (System.Exception ex)
            {
                _client = null;
                Logger.Log(MessageSeverity.Error, ex, "ServiceClientHelper.ChangeUserPassword");
                bReturnValue = false;
            }

            return bReturnValue;
        }

        /// <summary>
        /// Registra uma entrada em audit log
        /// </summary>
        public static bool AuditLog(string user, string message)
        {
            // Delegates with an empty action, so a call with only user and message reaches the
            // service through the three-argument overload.
            return AuditLog(user, message, "");
        }

        /// <summary>
        /// Registra uma entrada em audit log
        /// </summary>
        public static bool AuditLog(string user, string message, string action)
        {
            bool bReturnValue = false;

            try
            {
                // The Comment field is not set here, so it keeps the protobuf default for a string
                // field, an empty string.
                bReturnValue = Client.AuditLog(new AuditLogRequest() { Message = message, Action = action, UserName = user }, deadline: System.DateTime.UtcNow.AddMilliseconds(60000)).HasLogged;
            }
            catch (System.Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "ServiceClientHelper.AuditLog");
                _client = null;
                bReturnValue = false;
            }

            return bReturnValue;
        }

        /// <summary>
        /// Registra uma entrada em audit log
        /// </summary>
        public static bool AuditLog(string user, string message, string action, string comment)
        {
            bool bReturnValue = false;

            try
            {
                // Unlike the other calls, this overload passes no deadline argument to the
                // AuditLog call.
                bReturnValue = Client.AuditLog(new AuditLogRequest() { Message = message, Action = action, Comment = comment, UserName = user }).HasLogged;
            }
            catch (System.Exception ex)
            {
                Logger.Log(MessageSeverity.Error, ex, "ServiceClientHelper.AuditLog");
                _client = null;
                bReturnValue = false;
            }

            return bReturnValue;
        }

        /// <summary>
        /// Busca nome do initial user
        /// </summary>
        public static string GetInitialUser()
        {
            string sReturnValue = "";

            try
            {
                // On failure sReturnValue is set to string.Empty, matching the value it started
                // with.
                sReturnValue = Client.GetInitialUser(new GetInitialUserRequest(), deadline: System.DateTime.UtcNow.AddMilliseconds(60000)).Username;
            }
            catch (System.Exception ex)
            {
                _client = null;
                sReturnValue = string.Empty;
                Logger.Log(MessageSeverity.Error, ex, "ServiceClientHelper.GetInitialUser");
            }

            return sReturnValue;
        }

        /// <summary>
        /// Define o nome do usuário inicial
        /// </summary>
        public static int SetInitialUser(string userName)
        {
            int iReturnValue = 0;

            try
            {
                // The service's Status value is returned unchanged; -1 is used here only for a
                // failed call.
                iReturnValue = Client.SetInitialUser(new SetInitialUserRequest() { UserName = userName }, deadline: System.DateTime.UtcNow.AddMilliseconds(60000)).Status;
            }
            catch (System.Exception ex)
            {
                _client = null;
                iReturnValue = -1;
                Logger.Log(MessageSeverity.Error, ex, "ServiceClientHelper.SetInitialUser");
            }

            return iReturnValue;
        }

        /// <summary>
        /// Busca a segurança de um objeto
        /// </summary>
        public static IObjectSecurity GetIObjectSecurity(string docName, string objName, string functioNameLog)
        {
            IObjectSecurity oReturnValue = null;

            try
            {
                // The reply's ObjectSecurity message is passed to
                // ProtobufConverter.ConvertObjectSecurity, and its result becomes the return
                // value; the caller gets null if the call throws.
                oReturnValue = ProtobufConverter.ConvertObjectSecurity(Client.GetIObjectSecurity(new GetIObjectSecurityRequest() { DocName = docName, ObjName = objName, FunctioNameLog = functioNameLog }, deadline: System.DateTime.UtcNow.AddMilliseconds(60000)).ObjectSecurity);
            }
            catch (System.Exception ex)
            {
                _client = null;
                oReturnValue = null;
                Logger.Log(MessageSeverity.Error, ex, "ServiceClientHelper.GetIObjectSecurity");
            }

            return oReturnValue;
        }

        /// <summary>
        /// Only clears the cached client; the next access to Client builds a new channel.
        /// </summary>
        public static void Close()
        {
            _client = null;
        }
    }
}
