namespace Kernel.AppClient
{
    /// <summary>
    /// The redundancy server window's Run/Stop of the local server (064 RedundancyServerWindow's
    /// RunClickAsync): the host is the server this client talks to.
    /// </summary>
    public partial class MasterListenerClientHelper
    {
        /// <summary>The server loads its last project and runs it.</summary>
        public void StartHost()
        {
            LoadProject();
        }

        /// <summary>The server stops its redundancy.</summary>
        public void StopHost()
        {
            StopRedundancyServer();
        }
    }
}
