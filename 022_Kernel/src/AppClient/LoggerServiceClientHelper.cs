/*
 * Wraps a gRPC logging service behind static methods that share one lazily created client. Each
 * request/response call carries a deadline of `timeout` milliseconds and swallows any exception.
 * On failure it sets the client to null, so the next access builds a new channel.
 * `CheckLoggerInfoChanged` opens a server stream and applies each logger update it receives
 * locally. `CloseCheckLoggerInfoChanged` ends that stream by cancelling the shared token source.
 */
using Grpc.Core;
using Kernel.Messages;
using GrpcProto.Protos;
using Kernel.Tag;
using System;
using System.Linq;
using System.Threading;
using Kernel.Helpers;

namespace Kernel.AppClient
{
    public abstract class LoggerServiceClientHelper
    {
        /// <summary>
        /// Null means the next read of Client creates a fresh client and channel; every failure
        /// path resets it to null.
        /// </summary>
        private static GrpcProto.Protos.Logger.LoggerClient client;
        /// <summary>
        /// Milliseconds added to UtcNow per request call, so 60000 gives each call one minute
        /// before it fails.
        /// </summary>
        private static int timeout;
        private static CancellationTokenSource tokenSource;

        static LoggerServiceClientHelper()
        {
            client = null;
            timeout = 60000;
            tokenSource = null;
        }

        public static GrpcProto.Protos.Logger.LoggerClient Client
        {
            get
            {
                // Recreates the client after any failure has cleared it.
                if (client == null)
                {
                    client = new GrpcProto.Protos.Logger.LoggerClient(GrpcCertificateHelper.CreateGrpcChannel(false));
                }
                return client;
            }
        }

        public static Kernel.Messages.MessageData[]? getMessages()
        {
            DateTime? deadline = DateTime.UtcNow.AddMilliseconds(timeout);

            try
            {
                getMessagesRequest request = new getMessagesRequest();
                // Messages is assumed non-null; the proto array is converted to kernel MessageData
                // before returning.
                MessageDataProto[] responses = Client.getMessages(request, null, deadline).Messages!.ToArray();
                return responses.ConvertToMessageDatasProto();
            }
            catch (Exception)
            {
                // Callers see null rather than an exception, and the dropped client forces a new
                // channel on the next call.
                client = null;
            }
            return null;
        }

        public static void outputMessage(string message)
        {
            DateTime? deadline = DateTime.UtcNow.AddMilliseconds(timeout);

            try
            {
                outputMessageRequest request = new outputMessageRequest();
                request.Message = message;
                // The reply is ignored; only a failure has an effect, by resetting the client.
                Client.outputMessage(request, null, deadline);
                return;
            }
            catch (Exception)
            {
                client = null;
            }
            return;
        }

        public static void outputMessage(Kernel.Messages.MessageData message)
        {
            DateTime? deadline = DateTime.UtcNow.AddMilliseconds(timeout);

            try
            {
                outputMessage1Request request = new outputMessage1Request();
                request.Message = message.ConvertToMessageDataProto();
                Client.outputMessage1(request, null, deadline);
                return;
            }
            catch (Exception)
            {
                client = null;
            }
            return;
        }

        public static void UpdateRuntimeLogger()
        {
            try
            {
                // The request is built from the local logger state, pushing current settings to
                // the service.
                UpdateRuntimeLoggerRequest request = Kernel.Helpers.Logger.CreateUpdateRuntimeLoggerRequest();
                Client.UpdateRuntimeLogger(request, null, DateTime.UtcNow.AddMilliseconds(timeout));
                return;
            }
            catch 
            {
                client = null;
            }
            return;
        }

        /// <summary>
        /// async void, so callers cannot await it or observe its errors; the outer catch swallows
        /// them.
        /// </summary>
        public static async void CheckLoggerInfoChanged()
        {
            try
            {
                // Kept in a static field so CloseCheckLoggerInfoChanged can cancel this stream.
                tokenSource = new CancellationTokenSource();
                // No deadline is passed, so the stream stays open until the server ends it or the
                // token is cancelled.
                using (Grpc.Core.AsyncServerStreamingCall <UpdateRuntimeLoggerRequest> call =
                    Client.CheckLogInformationChangedStream(new CheckLogInformationChangedStreamRequest() { Id = ViewerTagManager.Id.ToString() }, null, null, tokenSource.Token))
                {
                    try
                    {
                        await foreach (UpdateRuntimeLoggerRequest received in call.ResponseStream.ReadAllAsync())
                        {
                            if (tokenSource != null)
                            {
                                // Checked before applying each update, so a cancel stops
                                // processing at the next message by throwing into the catch.
                                tokenSource.Token.ThrowIfCancellationRequested();
                            }

                            Kernel.Helpers.Logger.UpdateRuntimeLogger(received);
                        }
                    }
                    catch
                    {
                        if (call != null)
                        {
                            // After a cancel or stream error, the token source and client are
                            // cleared so the next subscription starts fresh.
                            call.Dispose();
                            tokenSource = null;
                            client = null;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        public static void CloseCheckLoggerInfoChanged()
        {
            if (tokenSource != null)
            {
                // Only signals cancellation; the reader's catch then disposes the call and clears
                // the fields.
                tokenSource.Cancel();
            }
        }
    }
}
