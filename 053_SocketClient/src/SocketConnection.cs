/*
 * Wraps one TCP stream socket for a client that connects, sends blocks and receives blocks of a
 * requested length. Results are integer codes, stored in ResultCode and returned by each
 * operation: 0 is success, 3 a connect failure, 5 a receive failure and 7 a send failure. Connect
 * first probes the host with a throwaway socket limited by the connect timeout, then opens the
 * real socket. Receive2 polls until the requested byte count is buffered and then reads it. A
 * zero-byte or failed read and a failed send dispose the socket, so IsConnected turns false and
 * the next Connect opens a new one.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace SocketClient
{
    internal class SocketConnection
    {
        private System.Net.Sockets.Socket socket;

        private int receiveTimeout;

        private int writeTimeout;

        private int connectTimeout;

        /// <summary>
        /// Overwritten by each operation, so it holds only the outcome of the latest call.
        /// </summary>
        public int ResultCode;

        public SocketConnection()
        {
            // Receive and connect timeouts are in milliseconds, because they are compared with
            // Environment.TickCount differences and passed to WaitOne.
            receiveTimeout = 2000;
            writeTimeout = 2000;
            connectTimeout = 1000;
        }

        public void Disconnect()
        {
            if (socket != null)
            {
                socket.Dispose();
                // Nulling the field makes IsConnected return false, which lets a later Connect
                // build a fresh socket.
                socket = null;
            }
        }

        private void CreateSocket()
        {
            socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
            // Disabling Nagle's algorithm sends small writes at once instead of buffering them.
            socket.NoDelay = true;
        }

        private void ProbeHost(string Host, int Port)
        {
            ResultCode = 0;
            System.Net.Sockets.Socket probeSocket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
            try
            {
                // If the handle is not signalled within connectTimeout, the host is treated as
                // unreachable. A refused connection still completes and signals the handle, so it
                // passes here and fails in the real Connect instead.
                bool flag = !probeSocket.BeginConnect(Host, Port, null, null).AsyncWaitHandle.WaitOne(connectTimeout, true);
                if (flag)
                {
                    ResultCode = 3;
                }
            }
            catch
            {
                ResultCode = 3;
            }
            // The probe only tests reachability, so its socket is closed whatever the outcome.
            probeSocket.Close();
        }

        public int Connect(string Host, int Port)
        {
            ResultCode = 0;
            // An already connected instance returns 0 without reconnecting.
            bool flag = IsConnected();
            if (flag)
            {
                return ResultCode;
            }
            ProbeHost(Host, Port);
            if (ResultCode != 0)
            {
                return ResultCode;
            }
            try
            {
                CreateSocket();
                socket.Connect(Host, Port);
            }
            catch
            {
                ResultCode = 3;
            }
            return ResultCode;
        }

        private int WaitForData(int NoBytes, int TimeOut)
        {
            bool expired = false;
            int tickCount = Environment.TickCount;
            ResultCode = 0;
            try
            {
                int available = socket.Available;
                // Polls every 2 ms. For example, with NoBytes 10 and only 4 bytes buffered after
                // TimeOut ms, the loop expires, reads and discards those 4 bytes, and returns 5.
                while (available < NoBytes && !expired)
                {
                    System.Threading.Thread.Sleep(2);
                    available = socket.Available;
                    expired = Environment.TickCount - tickCount > TimeOut;
                    if (expired && available > 0)
                    {
                        try
                        {
                            // Draining the partial bytes empties the receive buffer before the
                            // failure is reported.
                            byte[] array = new byte[available];
                            socket.Receive(array, 0, available, System.Net.Sockets.SocketFlags.None);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
                // Any exception while polling, including a null socket, is reported as a receive
                // failure.
                ResultCode = 5;
            }
            if (expired)
            {
                ResultCode = 5;
            }
            return ResultCode;
        }

        public int Receive2(byte[] Buffer, int Start, int Length)
        {
            int num = 0;
            ResultCode = WaitForData(Length, receiveTimeout);
            if (ResultCode != 0)
            {
                return ResultCode;
            }
            try
            {
                // WaitForData has confirmed that at least Length bytes are buffered before this
                // read.
                num = socket.Receive(Buffer, Start, Length, System.Net.Sockets.SocketFlags.None);
            }
            catch
            {
                ResultCode = 5;
            }
            // num is still 0 after an exception or when the peer has closed, so both cases drop
            // the connection.
            if (num == 0)
            {
                ResultCode = 5;
                Disconnect();
            }
            return ResultCode;
        }

        public int Send2(byte[] Buffer, int NoBytes)
        {
            ResultCode = 0;
            try
            {
                socket.Send(Buffer, NoBytes, System.Net.Sockets.SocketFlags.None);
            }
            catch
            {
                ResultCode = 7;
                Disconnect();
            }
            return ResultCode;
        }

        public bool IsConnected()
        {
            bool flag = socket == null;
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                // Connected reflects the state after the socket's most recent operation, not a
                // live check of the peer.
                result = socket.Connected;
            }
            return result;
        }

        public int GetReceiveTimeout()
        {
            return receiveTimeout;
        }

        public void SetReceiveTimeout(int value)
        {
            receiveTimeout = value;
        }

        public int GetWriteTimeout()
        {
            return writeTimeout;
        }

        public void SetWriteTimeout(int value)
        {
            writeTimeout = value;
        }

        public int GetConnectTimeout()
        {
            return connectTimeout;
        }

        public void SetConnectTimeout(int value)
        {
            connectTimeout = value;
        }
    }
}
