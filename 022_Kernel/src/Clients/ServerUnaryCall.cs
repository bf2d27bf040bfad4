using System;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using GrpcProto.Protos;
using ServiceCommonTypes.Tags;

namespace Kernel.Clients
{
    /// <summary>
    /// Takes the messages a tags server sends on a registration stream (TagsClientEngine.RegisterReloadTagsClient).
    /// </summary>
    internal abstract class ServerHandler
    {
        public abstract void Handle(RegisterProjectResponse response);
    }

    /// <summary>
    /// Hands each tag the server announces as changed to the studio's callback, which reloads it.
    /// </summary>
    internal class ServerHandlerCallback : ServerHandler
    {
        private readonly ITagChangedCallback m_Callback;

        public ServerHandlerCallback(ITagChangedCallback callback)
        {
            m_Callback = callback;
        }

        public override void Handle(RegisterProjectResponse response)
        {
            if (m_Callback != null)
                m_Callback.ReloadChangedTags(response.ManagerPath, response.TagName);
        }
    }

    /// <summary>
    /// One registration on the tags server: sends the registration request, then reads the server's
    /// messages in the background and gives each to the handler, until the token source is cancelled
    /// or the stream ends.
    /// </summary>
    internal class ServerUnaryCall
    {
        private readonly AsyncDuplexStreamingCall<RegisterProjectRequest, RegisterProjectResponse> m_Call;
        private readonly ServerHandler m_Handler;
        private readonly CancellationTokenSource m_Cancellation;

        public ServerUnaryCall(AsyncDuplexStreamingCall<RegisterProjectRequest, RegisterProjectResponse> call, ServerHandler handler, CancellationTokenSource cancellation)
        {
            m_Call = call;
            m_Handler = handler;
            m_Cancellation = cancellation;
        }

        public void Start()
        {
            Task.Run(async () =>
            {
                try
                {
                    await m_Call.RequestStream.WriteAsync(new RegisterProjectRequest());

                    await foreach (RegisterProjectResponse response in m_Call.ResponseStream.ReadAllAsync(m_Cancellation.Token))
                        m_Handler.Handle(response);
                }
                catch (Exception)
                {
                    // A cancelled or broken stream ends the registration; CloseConnections cancels it.
                }
                finally
                {
                    m_Call.Dispose();
                }
            });
        }
    }
}
