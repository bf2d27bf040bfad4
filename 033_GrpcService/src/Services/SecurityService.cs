/*
 * Exposes the runtime's user, profile, password and audit operations over gRPC. Most methods read
 * request fields, call SecurityHandler, ProjectSettingsHandler, AuditHelper or EsignHelper, and
 * wrap the result. User lists and object security are converted to protobuf messages by
 * ConvertProtobuf. Nulls from the runtime become empty strings, because protobuf string fields do
 * not accept null. Every call completes synchronously and returns its reply through
 * Task.FromResult.
 */
using ConfigSuite.ProjectSettings;
using Grpc.Core;
using GrpcProto.Protos;
using GrpcService.HelpersGrpc;
using Kernel.Helpers;
using Kernel.Security;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Threading.Tasks;

namespace GrpcService.Services
{
    /// <summary>
    /// gRPC service for the Security contract: the runtime's users, profiles and audit for the
    /// viewer and its scripts (022 ServiceClientHelper). Each call runs the runtime's local branch
    /// of the caller (057 SVSecurity, SecurityHandler, AuditHelper).
    /// </summary>
    public class SecurityService : GrpcProto.Protos.Security.SecurityBase
    {
        private readonly ILogger<SecurityService> _logger;

        public SecurityService(ILogger<SecurityService> logger)
        {
            _logger = logger;
        }

        public override Task<GetAllUsersReply> GetAllUsers(GetAllUsersRequest request, ServerCallContext context)
        {
            // Users is copied with ToList before conversion, so the reply is a snapshot of the
            // current project's users at the time of the call.
            return Task.FromResult(new GetAllUsersReply
            {
                Users = { ConvertProtobuf.ConvertToUsersProto(ProjectSettingsHandler.CurrentProjectSetting.Users.ToList()) }
            });
        }

        public override Task<CurrentUserReply> CurrentUser(CurrentUserRequest request, ServerCallContext context)
        {
            // With no user logged in, CurrentUser is null and the reply carries an empty string.
            return Task.FromResult(new CurrentUserReply { CurrentUser = SecurityHandler.CurrentUser?.Name ?? "" });
        }

        public override Task<LogoffReply> Logoff(LogoffRequest request, ServerCallContext context)
        {
            // The reply carries no status, so the client learns only that the call finished.
            SecurityHandler.logoff("Logoff", true);
            return Task.FromResult(new LogoffReply());
        }

        public override Task<GetInitialUserReply> GetInitialUser(GetInitialUserRequest request, ServerCallContext context)
        {
            // A null initial user is sent as an empty string.
            return Task.FromResult(new GetInitialUserReply { Username = SecurityHandler.GetInitialUser() ?? "" });
        }

        public override Task<SetInitialUserReply> SetInitialUser(SetInitialUserRequest request, ServerCallContext context)
        {
            return Task.FromResult(new SetInitialUserReply { Status = SecurityHandler.SetInitialUser(request.UserName) });
        }

        public override Task<AddUserReply> AddUser(AddUserRequest request, ServerCallContext context)
        {
            return Task.FromResult(new AddUserReply { HasAdded = SecurityHandler.addUser(request.SName, request.SLogin, request.SPassword, request.SProfile) });
        }

        /// <summary>
        /// &amp;&amp; stops at the first false term. With Users null or holding one user,
        /// removeUser is never called and the reply is false. With three users it is called and its
        /// result is returned.
        /// </summary>
        public override Task<RemoveUserReply> RemoveUser(RemoveUserRequest request, ServerCallContext context)
        {
            // As SVSecurity.RemoveUser: the last user of the project is never removed.
            bool removed = ProjectSettingsHandler.Users != null && ProjectSettingsHandler.Users.Count > 1 && SecurityHandler.removeUser(request.SName);
            return Task.FromResult(new RemoveUserReply { HasRemoved = removed });
        }

        public override Task<AllProfilesReply> AllProfiles(AllProfilesRequest request, ServerCallContext context)
        {
            // Only profile names are sent, in the order UserProfiles holds them.
            return Task.FromResult(new AllProfilesReply { Profiles = { ProjectSettingsHandler.UserProfiles.Select(p => p.Name) } });
        }

        public override Task<ProfileCountReply> ProfileCount(ProfileCountRequest request, ServerCallContext context)
        {
            return Task.FromResult(new ProfileCountReply { NumberOfProfiles = ProjectSettingsHandler.UserProfiles.Count });
        }

        public override Task<ChangeUserProfileReply> ChangeUserProfile(ChangeUserProfileRequest request, ServerCallContext context)
        {
            return Task.FromResult(new ChangeUserProfileReply { HasChanged = SecurityHandler.ChangeUserProfile(request.UserName, request.ProfileName) });
        }

        /// <summary>
        /// The client sends the old password empty when the script sets a password (SVSecurity),
        /// and a domain user with its password when the login dialog changes a domain user's one;
        /// a missing domain password comes as "#SV_NULL#".
        /// </summary>
        public override Task<ChangeUserPasswordReply> ChangeUserPassword(ChangeUserPasswordRequest request, ServerCallContext context)
        {
            bool changed;
            // Branch order matters: an empty old password takes the set-password path even when a
            // domain is given. Otherwise an empty domain means a local change checked against the
            // old password, and only a non-empty domain reaches the domain overload. For example,
            // OldPassword "x" with Domain "" takes the second branch. Protobuf strings are never
            // null, so IsNullOrEmpty here only tests for empty.
            if (string.IsNullOrEmpty(request.OldPassword))
                changed = SecurityHandler.ChangeUserPassword(request.UserName, request.NewPassword);
            else if (string.IsNullOrEmpty(request.Domain))
                changed = SecurityHandler.ChangeUserPassword(request.UserName, request.OldPassword, request.NewPassword);
            else
            {
                string error = "";
                string domainPassword = request.DomainPassword == "#SV_NULL#" ? null : request.DomainPassword;
                changed = SecurityHandler.ChangeUserPassword(ref error, request.UserName, request.OldPassword, request.NewPassword, request.Domain, domainPassword);
            }
            return Task.FromResult(new ChangeUserPasswordReply { HasChanged = changed });
        }

        public override Task<AuditLogReply> AuditLog(AuditLogRequest request, ServerCallContext context)
        {
            // AuditHelper gets the user, message, action and comment as sent; HasLogged is its
            // result.
            return Task.FromResult(new AuditLogReply { HasLogged = AuditHelper.AuditLog(request.UserName, request.Message, request.Action, request.Comment) });
        }

        public override Task<GetIObjectSecurityReply> GetIObjectSecurity(GetIObjectSecurityRequest request, ServerCallContext context)
        {
            // The screen object is read from the project's screen file (EsignHelper's local branch).
            var objectSecurity = Graphics.Helpers.EsignHelper.GetEsignObject(request.DocName, request.ObjName, request.FunctioNameLog);
            // ConvertObjectSecurity turns the object EsignHelper returns into the reply's
            // ObjectSecurity message.
            return Task.FromResult(new GetIObjectSecurityReply { ObjectSecurity = ConvertProtobuf.ConvertObjectSecurity(objectSecurity) });
        }
    }
}
