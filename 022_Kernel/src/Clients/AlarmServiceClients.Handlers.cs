using System;
using Kernel.Alarm;

namespace Kernel.Clients
{
    // Opened for one call and disposed after it (using blocks of the function library).
    public partial class AlarmServiceClients : IDisposable
    {
        public void Dispose()
        {
            Close();
        }

        // Raised for each event item the server streams to this client (OnReceiveEventItemEvent).
        public delegate void OnReceiveEventItemHandler(EventItem eventItem);
    }
}
