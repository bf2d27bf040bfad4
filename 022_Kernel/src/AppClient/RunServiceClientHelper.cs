/*
 * Runs a named remote service through a Services gRPC client built lazily from the shared channel
 * helper. Each call clears the cached client whether it succeeds or fails, so every
 * RunServiceClient uses a fresh channel; Close clears it without making a call.
 */
using ConfigSuite.ProjectSettings;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using GrpcProto.Protos;
using System;

using Grpc.Net.Client;

using Kernel.Helpers;
using static Kernel.Helpers.GrpcCertificateHelper;
using Logger = Kernel.Helpers.Logger;

namespace Kernel.AppClient
{
    public abstract class RunServiceClientHelper
    {
        static Services.ServicesClient client; // Cached client, dropped after each call

        public static Services.ServicesClient Client
        {
            get
            {
                if (null == client)
                {
                    client = new Services.ServicesClient(CreateGrpcChannel(false));
                }

                return client;
            }
        }


        /// <summary>
        /// Runs the named service and resets the gRPC client afterwards
        /// </summary>
        public static void RunServiceClient(string sServiceName)
        {
            if (Client == null)
            {
                return;
            }

            try
            {
                // The call is given a deadline of 60000 ms, one minute from now in UTC; if that
                // passes, the call ends with an exception that is logged below.
                Client.RunService(new RunServiceRequest { SServiceName = sServiceName },
                    deadline: DateTime.UtcNow.AddMilliseconds(60000));
                // Pauses 200 ms before dropping the client; the reply itself is not used.
                System.Threading.Thread.Sleep(200);
                client = null;
            }
            catch (Exception e)
            {
                client = null;
                // Errors are logged and swallowed, so the caller gets no sign that the service
                // failed to run.
                Logger.Log(MessageSeverity.Failure, e, "RunServiceClientHelper.RunServiceClient");
            }
        }

        public static void Close()
        {
            client = null;
        }
    }
}
