/*
 * Sends an optional request and reads an optional reply over a serial port, a TCP client or a UDP
 * client, picked by the runtime type of the object passed in. The single static method keeps no
 * state between calls. Each call first writes nSendSize bytes from msgSend starting at
 * nSendOffset, then reads up to nReceiveSize bytes into msgReceive starting at nReceiveOffset. A
 * non-negative result is the number of bytes read; negative results are error codes, such as -10
 * for an unsupported object type.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;
using System.Threading;

namespace DorvaRex
{
    public class Comm
    {
        // Driving Method , Send + Receive. Use object to discriminate the type of communication
        public static int Send_Receive_Message(object obj, byte[] msgSend, ref byte[] msgReceive, int nSendSize, int nReceiveSize, int nSendOffset, int nReceiveOffset)
        {
            UdpClient udpClient;
            SerialPort serialPort;
            int nReturnSend;
            int nReturnReceive;
            TcpClient tcpClient;

            tcpClient = null;
            udpClient = null;
            serialPort = null;

            // The match is on the exact runtime type, so a subclass of TcpClient, SerialPort or
            // UdpClient falls through to -10, and a null obj throws before any branch is taken.
            if (obj.GetType() == typeof(TcpClient))
            {
                serialPort = null;
                tcpClient = (TcpClient)obj;
                udpClient = null;
            }
            else if (obj.GetType() == typeof(SerialPort))
            {
                serialPort = (SerialPort)obj;
                tcpClient = null;
                udpClient = null;
            }
            else if (obj.GetType() == typeof(UdpClient))
            {
                serialPort = null;
                udpClient = (UdpClient)obj;
                tcpClient = null;
            }
            else
            {
                return -10;
            }

            nReturnReceive = 0;
            // A negative receive size asks for the whole receive buffer; for example, a 64-byte
            // msgReceive reads up to 64 bytes.
            if (nReceiveSize < 0)
            {
                nReceiveSize = msgReceive.Length;
            }

            if (serialPort != null)
            {
                if (nSendSize > 0)
                {
                    serialPort.Write(msgSend, nSendOffset, nSendSize);
                }
                if (nReceiveSize > 0)
                {
                    // Waits before reading so the reply has time to arrive: 3 ms per expected byte
                    // above 15 bytes (100 bytes waits 300 ms), otherwise a fixed 30 ms.
                    if (nReceiveSize > 15)
                    {
                        Thread.Sleep(Convert.ToInt32(nReceiveSize * 3));
                    }
                    else
                    {
                        Thread.Sleep(30);
                    }
                    // Read returns whatever bytes are available at this moment, which may be fewer
                    // than nReceiveSize.
                    nReturnReceive = serialPort.Read(msgReceive, nReceiveOffset, nReceiveSize);
                }
                return nReturnReceive;
            }

            if (tcpClient != null)
            {
                if (!tcpClient.Connected)
                {
                    return -2;
                }
                // Starting at 1 lets a receive-only call, with nSendSize 0, pass the send-failure
                // check.
                nReturnSend = 1;
                if (nSendSize > 0)
                {
                    nReturnSend = tcpClient.Client.Send(msgSend, nSendOffset, nSendSize, SocketFlags.None);
                }
                if (nReturnSend <= 0)
                {
                    return -1;
                }
                if (nReceiveSize > 0)
                {
                    nReturnReceive = tcpClient.Client.Receive(msgReceive, nReceiveOffset, nReceiveSize, SocketFlags.None);
                }
                return nReturnReceive;
            }

            if (udpClient != null)
            {
                if (!udpClient.Client.Connected)
                {
                    // An unconnected UDP socket returns 0, the same value as an empty read, rather
                    // than an error code.
                    return nReturnReceive;
                }
                nReturnSend = 1;
                if (nSendSize > 0)
                {
                    nReturnSend = udpClient.Client.Send(msgSend, nSendOffset, nSendSize, SocketFlags.None);
                }
                if (nReturnSend <= 0)
                {
                    return -3;
                }
                if (nReceiveSize > 0)
                {
                    nReturnReceive = udpClient.Client.Receive(msgReceive, nReceiveOffset, nReceiveSize, SocketFlags.None);
                }
                return nReturnReceive;
            }

            return -4;
        }

        /// <summary>
        /// Instances carry nothing; all the work goes through the static method.
        /// </summary>
        public Comm()
        {
        }
    }
}
