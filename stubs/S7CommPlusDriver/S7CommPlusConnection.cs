// Stand-in for S7CommPlusDriver.S7CommPlusConnection and S7CommPlusDriver.VarInfo of the
// S7CommPlusDriver library: a session with an S7-1200/1500 PLC. The PLC is a device this stand-in
// does not speak to: Connect checks that the PLC's ISO-on-TCP port (102) answers within the timeout
// and then fails, with ErrorCodes.ConnectionFailed when nothing answers and
// ErrorCodes.ProtocolNotAvailable when something does. Without a session the other requests fail
// with ErrorCodes.NotConnected.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using S7CommPlusDriver.ClientApi;

namespace S7CommPlusDriver
{
    public static class ErrorCodes
    {
        public const int NotConnected = -1;
        public const int ConnectionFailed = -2;
        public const int ProtocolNotAvailable = -3;
    }

    /// <summary>
    /// A variable found by browsing the PLC: its symbolic name and its data type id.
    /// </summary>
    public class VarInfo
    {
        public string Name;
        public uint Softdatatype;
    }

    public class S7CommPlusConnection
    {
        private const int IsoTcpPort = 102;

        private bool connected;

        public int m_LastError;

        public struct CpuInfo
        {
            public string CpuMlfb;
            public string CpuFirmware;
            public string PlcName;
            public string VersionTia;
            public string ProjectName;
        }

        public struct DatablockInfo
        {
            public string db_name;
            public uint db_block_ti_relid;
        }

        /// <summary>
        /// Returns 0 when a session is set up, an error code otherwise (kept in m_LastError).
        /// </summary>
        public int Connect(string address, string password, string username, int timeoutMs)
        {
            connected = false;
            try
            {
                using (var client = new TcpClient())
                {
                    if (!client.ConnectAsync(address, IsoTcpPort).Wait(timeoutMs))
                        return m_LastError = ErrorCodes.ConnectionFailed;
                }
            }
            catch (Exception)
            {
                return m_LastError = ErrorCodes.ConnectionFailed;
            }
            return m_LastError = ErrorCodes.ProtocolNotAvailable;
        }

        public void Disconnect()
        {
            connected = false;
        }

        public int GetCpuInfos(ref CpuInfo info)
        {
            return connected ? 0 : m_LastError = ErrorCodes.NotConnected;
        }

        public int GetListOfDatablocks(out List<DatablockInfo> datablocks)
        {
            datablocks = new List<DatablockInfo>();
            return connected ? 0 : m_LastError = ErrorCodes.NotConnected;
        }

        public int Browse(out List<VarInfo> variables)
        {
            variables = new List<VarInfo>();
            return connected ? 0 : m_LastError = ErrorCodes.NotConnected;
        }

        /// <summary>
        /// The tag of a symbol of the browsed PLC, or null when the symbol is unknown.
        /// </summary>
        public PlcTag getPlcTagBySymbol(string symbol)
        {
            return null;
        }

        internal int Exchange(IList<PlcTag> tags)
        {
            return connected ? 0 : m_LastError = ErrorCodes.NotConnected;
        }
    }
}
