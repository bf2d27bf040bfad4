using System;

namespace Kernel.Clients
{
    // Opened for one call and disposed after it (using blocks of the function library).
    public partial class EventsServiceClient : IDisposable
    {
        // The channel is the shared one of GrpcCertificateHelper; only this client is dropped.
        public void Dispose()
        {
            _client = null;
        }
    }
}
