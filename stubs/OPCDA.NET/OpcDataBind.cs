// Stand-in for the OPC DA client library's OpcDataBind and OpcServerBrowser (see OPCDA.NET.csproj):
// the binding object that owns a server connection (no form control is bound here), and the list of
// the servers a host has.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using OPCDA.NET;

namespace OPCDA.NET
{
    public class OpcDataBind : IDisposable
    {
        private DataBindCallbackErrorEventHandler userCallbackErrorHandler;

        /// <summary>
        /// A binding on the form for the server named; it connects when its OpcSrv does.
        /// </summary>
        public OpcDataBind(Form form, string serverName)
        {
            OpcSrv = new OpcServer();
        }

        public OpcServer OpcSrv { get; private set; }

        /// <summary>
        /// Called with what a data or write callback threw.
        /// </summary>
        public DataBindCallbackErrorEventHandler UserCallbackErrorHandler
        {
            get { return userCallbackErrorHandler; }
            set
            {
                userCallbackErrorHandler = value;
                if (OpcSrv != null)
                    OpcSrv.CallbackError = value;
            }
        }

        /// <summary>
        /// True while the server connected to is still there.
        /// </summary>
        public bool CheckServer()
        {
            return OpcSrv != null && OpcSrv.IsConnected;
        }

        public void Disconnect()
        {
            OpcSrv?.Disconnect();
        }

        public void Dispose()
        {
            Disconnect();
            OpcSrv = null;
        }
    }
}

namespace OPC
{
    public class OpcServerBrowser
    {
        private readonly string host;

        public OpcServerBrowser() : this("")
        {
        }

        public OpcServerBrowser(string host)
        {
            this.host = host;
        }

        /// <summary>
        /// The ProgIDs of the host's servers; another machine can't be reached.
        /// </summary>
        public void GetServerList(out string[] servers)
        {
            if (!OpcServer.IsLocalHost(host))
                throw new COMException(OpcServer.ErrorText(HRESULTS.RPC_S_SERVER_UNAVAILABLE), HRESULTS.RPC_S_SERVER_UNAVAILABLE);
            servers = OpcServer.ProgIds;
        }
    }
}
