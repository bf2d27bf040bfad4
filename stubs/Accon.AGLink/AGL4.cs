// Stand-in for Accon.AGLink.AGL4 of the AGLink device library: the functions, parameter blocks and
// enumerations that the Siemens-TIA driver (054) calls. A plain stand-in for a device: devices and
// their parameters are kept per number; PLCConnect tries the PLC's ISO-on-TCP port (102) and fails,
// with ErrPlcNotReachable when nothing answers and ErrProtocolNotAvailable when something does, so
// no connection and no symbol tree ever exist here and every request that needs one fails.
// Activate accepts no licence key.
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace Accon.AGLink
{
    public static class AGL4
    {
        public const int ErrDeviceInUse = -1048570;
        public const int ErrNoDevice = -1048571;
        public const int ErrPlcNotReachable = -1048572;
        public const int ErrProtocolNotAvailable = -1048573;
        public const int ErrNoConnection = -1048574;
        public const int ErrNoSymbols = -1048575;
        public const int ErrLicence = -1048576;

        private const int IsoTcpPort = 102;

        private static readonly Dictionary<int, string> messages = new Dictionary<int, string>
        {
            { 0, "No error" },
            { ErrDeviceInUse, "The device number is in use" },
            { ErrNoDevice, "The device is not set up or not open" },
            { ErrPlcNotReachable, "The PLC does not answer" },
            { ErrProtocolNotAvailable, "The PLC answered but this library cannot talk to it" },
            { ErrNoConnection, "There is no connection with this number" },
            { ErrNoSymbols, "There is no symbol tree with this handle" },
            { ErrLicence, "The licence key was not accepted" },
        };

        private class Device
        {
            public int Type;
            public object Parameters;
            public bool Open;
        }

        private static readonly Dictionary<int, Device> devices = new Dictionary<int, Device>();

        public enum ConnTypeEx { }
        public enum PLC_ClassEx { }
        public enum HierarchyType { ITEM = 0, STRUCTURE = 1, ARRAY = 2 }
        public enum SegmentType { }
        public enum SystemType { }
        public enum SystemTypeState { }
        public enum TypeState { }
        public enum ValueType { }
        public enum PermissionType { }

        /// <summary>
        /// Parameters of one PLC connection over TCP/IP.
        /// </summary>
        public class S7tcpipTia1
        {
            public ConnTypeEx ConnTypeEx;
            public string Address;
            public ushort PlcNr;
            public int TimeOut;
            public PLC_ClassEx PLCClassEx;
        }

        /// <summary>
        /// Parameter block of a TCP/IP device: one entry per connection type (0 to 4).
        /// </summary>
        public class S7tcpipTia
        {
            public S7tcpipTia1[] Conn;

            public S7tcpipTia()
            {
                Conn = new S7tcpipTia1[5];
                for (int i = 0; i < Conn.Length; i++)
                    Conn[i] = new S7tcpipTia1();
            }
        }

        public static int Activate(string key)
        {
            // The key argument is never read, so every key is refused here, whereas the real
            // AGLink library accepts a valid licence key.
            return ErrLicence;
        }

        public static int GetErrorMsg(int errorCode, out string message)
        {
            if (!messages.TryGetValue(errorCode, out message))
                message = "Unknown error 0x" + errorCode.ToString("x");
            return 0;
        }

        /// <summary>
        /// Sets up device number devNr with a device type; a number whose device is open is in use.
        /// </summary>
        public static int SetDevType(int devNr, int devType)
        {
            lock (devices)
            {
                if (devices.TryGetValue(devNr, out Device device) && device.Open)
                    return ErrDeviceInUse;
                devices[devNr] = new Device { Type = devType };
                return 0;
            }
        }

        public static int SetParas<T>(int devNr, int devType, T parameters)
        {
            lock (devices)
            {
                if (!devices.TryGetValue(devNr, out Device device) || device.Type != devType)
                    return ErrNoDevice;
                device.Parameters = parameters;
                return 0;
            }
        }

        public static int OpenDevice(int devNr)
        {
            lock (devices)
            {
                if (!devices.TryGetValue(devNr, out Device device) || device.Parameters == null)
                    return ErrNoDevice;
                device.Open = true;
                return 0;
            }
        }

        public static int CloseDevice(int devNr)
        {
            lock (devices)
            {
                if (!devices.TryGetValue(devNr, out Device device) || !device.Open)
                    return ErrNoDevice;
                devices.Remove(devNr);
                return 0;
            }
        }

        public static int DialUp(int devNr, int timeout)
        {
            lock (devices)
                return devices.TryGetValue(devNr, out Device device) && device.Open ? 0 : ErrNoDevice;
        }

        public static int ExitAdapter(int devNr, int timeout)
        {
            return DialUp(devNr, timeout);
        }

        /// <summary>
        /// Connects to the PLC whose connection parameters carry PlcNr plcNr; connNr stays -1 when
        /// it fails.
        /// </summary>
        public static int PLCConnect(int devNr, int plcNr, out int connNr, int timeout)
        {
            connNr = -1;
            S7tcpipTia1 conn;
            lock (devices)
            {
                if (!devices.TryGetValue(devNr, out Device device) || !device.Open || !(device.Parameters is S7tcpipTia paras))
                    return ErrNoDevice;
                conn = Array.Find(paras.Conn, c => c.PlcNr == plcNr && !string.IsNullOrEmpty(c.Address));
                if (conn == null)
                    return ErrNoDevice;
            }

            try
            {
                using (var client = new TcpClient())
                {
                    if (!client.ConnectAsync(conn.Address, IsoTcpPort).Wait(timeout))
                        return ErrPlcNotReachable;
                }
            }
            catch (Exception)
            {
                return ErrPlcNotReachable;
            }
            return ErrProtocolNotAvailable;
        }

        public static int PLCDisconnect(int connNr, int timeout)
        {
            return ErrNoConnection;
        }

        public static int ReadMLFBNr(int connNr, out string mlfbNr, int timeout)
        {
            mlfbNr = "";
            return ErrNoConnection;
        }

        public static int Symbolic_LoadAGLinkSymbolsFromPLC(int connNr, ref IntPtr handle)
        {
            return ErrNoConnection;
        }

        public static int Symbolic_LoadTIAProjectSymbols(string projectPath, ref IntPtr handle)
        {
            return ErrNoSymbols;
        }

        public static int Symbolic_LoadAGLinkSymbolsFromFile(string fileName, ref IntPtr handle)
        {
            return ErrNoSymbols;
        }

        public static int Symbolic_SaveAGLinkSymbolsToFile(IntPtr handle, string fileName) => ErrNoSymbols;

        public static int Symbolic_FreeHandle(IntPtr handle) => handle == IntPtr.Zero ? 0 : ErrNoSymbols;

        public static int Symbolic_GetName(IntPtr node, ref string name) => ErrNoSymbols;

        public static int Symbolic_EscapeString(string name, ref string escaped, int bufferSize, ref int length) => ErrNoSymbols;

        public static int Symbolic_GetChildCount(IntPtr node, ref int count) => ErrNoSymbols;

        public static int Symbolic_GetChild(IntPtr node, int index, ref IntPtr child) => ErrNoSymbols;

        public static int Symbolic_GetType(IntPtr node, ref IntPtr typeNode) => ErrNoSymbols;

        public static int Symbolic_GetSegmentType(IntPtr node, ref SegmentType segmentType) => ErrNoSymbols;

        public static int Symbolic_GetSystemScope(IntPtr node, ref SystemType scope) => ErrNoSymbols;

        public static int Symbolic_GetSystemType(IntPtr node, ref SystemType systemType) => ErrNoSymbols;

        public static int Symbolic_GetHierarchyType(IntPtr node, ref HierarchyType hierarchyType) => ErrNoSymbols;

        public static int Symbolic_GetValueType(IntPtr node, ref ValueType valueType) => ErrNoSymbols;

        public static int Symbolic_GetPermissionType(IntPtr node, ref PermissionType permission) => ErrNoSymbols;

        public static int Symbolic_GetMaxStringSize(IntPtr node, ref int size) => ErrNoSymbols;

        public static int Symbolic_GetLinearIndex(IntPtr node, ref uint index) => ErrNoSymbols;

        public static int Symbolic_GetIndexSize(IntPtr layout, ref uint size) => ErrNoSymbols;

        public static int Symbolic_GetIndex(IntPtr layout, int position, ref int index) => ErrNoSymbols;

        public static int Symbolic_GetArrayDimensionCount(IntPtr layout, ref int count) => ErrNoSymbols;

        public static int Symbolic_GetArrayDimension(IntPtr layout, int dimension, ref int from, ref int to) => ErrNoSymbols;

        public static int Symbolic_GetArrayElementCount(IntPtr node, ref int count) => ErrNoSymbols;

        public static int Symbolic_Expand(IntPtr node, int depth) => ErrNoSymbols;
    }
}
