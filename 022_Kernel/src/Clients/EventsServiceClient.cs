/*
 * Wraps a gRPC events client that is built lazily from a single channel on first use and then
 * reused by every call. Each method fills in a request, calls the matching remote operation, and
 * returns either its success flag or its repeated strings as a list. SaveEvent and RemoveEvent set
 * a one-minute deadline and turn any exception into a logged error and a false result. The trigger
 * methods set no deadline and let exceptions reach the caller. CreateTrigger also writes a verbose
 * runtime log entry when the server reports success.
 */
using Grpc.Net.Client;
using GrpcProto.Protos;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Logger = Kernel.Helpers.Logger;

namespace Kernel.Clients
{
    public partial class EventsServiceClient
    {

        private Events.EventsClient _client;
        private static EventsServiceClient instance;

        /// <summary>
        /// The first read builds the channel through GrpcCertificateHelper with the argument false;
        /// later reads return the same client.
        /// </summary>
        public Events.EventsClient Client
        {
            get
            {
                if (_client == null)
                {
                    GrpcChannel channel = GrpcCertificateHelper.CreateGrpcChannel(false);
                    _client = new Events.EventsClient(channel);
                }

                return _client;
            }
        }

        public bool SaveEvent(string name, string alias, int type, int actionType, string actionValue, string parameter)
        {
            bool success = false;

            try
            {
                SaveEventRequest req = new SaveEventRequest();
                req.Name = name;
                req.Alias = alias;
                req.Type = type;
                req.ActionType = actionType;
                req.ActionValue = actionValue;
                req.Parameter = parameter;
                // The deadline is absolute in UTC: 60000 ms, so a call made now must finish within
                // one minute or it throws, which the catch below turns into false.
                var deadline = DateTime.UtcNow.AddMilliseconds(60000);
                // Headers are passed as null; only the reply's Success flag is kept.
                success = Client.SaveEvent(req, null, deadline).Success;
            }
            catch (Exception ex)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, ex, "EventsServiceClient.SaveEvent");
                success = false;
            }

            return success;
        }
        public bool RemoveEvent(string name, string alias)
        {
            bool success = false;

            try
            {
                RemoveEventRequest req = new RemoveEventRequest();
                req.Name = name;
                req.Alias = alias;
                var deadline = DateTime.UtcNow.AddMilliseconds(60000);
                success = Client.RemoveEvent(req, null, deadline).Success;
            }
            catch (Exception ex)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, ex, "EventsServiceClient.RemoveEvent");
                success = false;
            }

            return success;
        }
        public List<string> GetTriggerHeader(string name)
        {
            // ToList copies the reply's repeated TriggerHeader field into a new List.
            return Client.GetTriggerHeader(new GetTriggerHeaderRequest { Name = name }).TriggerHeader.ToList();
        }
        public List<string> GetTriggerInfo(string name, string alias)
        {
            return Client.GetTriggerInfo(new GetTriggerInfoRequest { Name = name, Alias = alias }).TriggerInfo.ToList();
        }
        public bool GetTriggerStatus(string name, string alias)
        {
            return Client.GetTriggerStatus(new GetTriggerStatusRequest { Name = name, Alias = alias }).Success;
        }
        public bool CreateTrigger(string name)
        {
            CreateTriggerReply reply = Client.CreateTrigger(new CreateTriggerRequest { Name = name });

            if (reply.Success)
            {
                // The localized table string is formatted with the trigger name before it is
                // logged under the Trigger runtime source.
                string message = String.Format(ConfigSuite.Internationalization.StringTable.SVEvent_CreateTrigger_FileCreated, name);
                Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.verbose, Messages.RuntimeSource.Trigger, message);
            }

            return reply.Success;
        }
    }
}
