/*
 * Wraps three calls of the Clients gRPC service behind one lazily created client. The client is
 * built on first use over GrpcCertificateHelper.CreateGrpcChannel(false) and then reused. Any
 * exception from a call resets it to null, so the next call builds a fresh client and channel
 * rather than reusing the failed one. Failures are logged under the method's name and never
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrpcProto.Protos;
using Kernel.Helpers;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using Logger = Kernel.Helpers.Logger;

namespace Kernel.Clients
{
    /// <summary>
    /// The viewer's calls of the runtime's Clients gRPC service (the connected viewers), as the
    /// script functions make them (057 SVApplications.GetConnectedViewers, DisconnectViewerByIp,
    /// DisconnectViewerById). A failed call is logged and gives an empty list.
    /// </summary>
    public static class ClientsServiceClient
    {
        private static GrpcProto.Protos.Clients.ClientsClient client;

        private static GrpcProto.Protos.Clients.ClientsClient Client
        {
            get
            {
                if (client == null)
                    client = new GrpcProto.Protos.Clients.ClientsClient(GrpcCertificateHelper.CreateGrpcChannel(false));
                return client;
            }
        }

        public static List<string> GetConnectedViewers(bool formatted)
        {
            try
            {
                // ToList copies the response's repeated field into a new List, which the caller
                // may change freely.
                return Client.GetConnectedViewers(new GetConnectedViewersRequest { Formatted = formatted }).Viewers.ToList();
            }
            catch (Exception ex)
            {
                client = null;
                Logger.Log(MessageSeverity.Error, ex, "ClientsServiceClient.GetConnectedViewers");
                return new List<string>();
            }
        }

        public static void DisconnectViewerByIp(string ip)
        {
            try
            {
                // Generated protobuf string setters reject null, so a null ip is sent as an empty
                // string instead of throwing.
                Client.DisconnectViewerByIp(new DisconnectViewerByIpRequest { Ip = ip ?? "" });
            }
            catch (Exception ex)
            {
                client = null;
                Logger.Log(MessageSeverity.Error, ex, "ClientsServiceClient.DisconnectViewerByIp");
            }
        }

        public static void DisconnectViewerById(string id)
        {
            try
            {
                // As with DisconnectViewerByIp, a failure returns normally, so the caller cannot
                // tell whether the viewer was disconnected.
                Client.DisconnectViewerById(new DisconnectViewerByIdRequest { Id = id ?? "" });
            }
            catch (Exception ex)
            {
                client = null;
                Logger.Log(MessageSeverity.Error, ex, "ClientsServiceClient.DisconnectViewerById");
            }
        }
    }
}
