// Stand-in members of the OPC DA client library that the OPC UA client engine's (042) OPCUAServer and OPCUAGroup
// call: the server's status, the settings of a server reached through its "ua:" name, and the write that takes
// no transaction id. The stand-in reaches no OPC UA server through OpcServer: such a name is not registered.
using OPC;

namespace OPCDA
{
    public enum OpcServerState
    {
        Running = 1,
        Failed = 2,
        NoConfig = 3,
        Suspended = 4,
        Test = 5,
        CommFault = 6
    }

    public struct SERVERSTATUS
    {
        public OpcServerState eServerState;
    }
}

namespace OPCDA.NET
{
    public partial class OpcServer
    {
        /// <summary>The application configuration an OPC UA connection creates when it has none.</summary>
        public static string UaAppConfigFileAutoCreate { get; set; }

        /// <summary>Whether an OPC UA connection takes an endpoint without security first.</summary>
        public bool UaAccessWithoutSecurityPreferred { get; set; }

        /// <summary>Running while the server connected to is registered, else a communication fault.</summary>
        public int GetStatus(out SERVERSTATUS status)
        {
            status = new SERVERSTATUS { eServerState = IsConnected ? OpcServerState.Running : OpcServerState.CommFault };
            return IsConnected ? HRESULTS.S_OK : HRESULTS.CONNECT_E_NOCONNECTION;
        }
    }

    public partial class OpcGroup
    {
        /// <summary>A write under transaction id 0.</summary>
        public int Write(int[] serverHandles, object[] values, out int[] errors)
        {
            return Write(serverHandles, values, 0, out _, out errors);
        }
    }
}
