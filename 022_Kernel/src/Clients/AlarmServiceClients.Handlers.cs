using Kernel.Alarm;

namespace Kernel.Clients
{
    public partial class AlarmServiceClients
    {
        // Raised for each event item the server streams to this client (OnReceiveEventItemEvent).
        public delegate void OnReceiveEventItemHandler(EventItem eventItem);
    }
}
