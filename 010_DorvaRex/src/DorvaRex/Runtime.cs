/*
 * Connects to a PLC over TCP, UDP or a serial port and exchanges tag data over whichever one is
 * open. Connect picks the transport from config.Type, opens it and stores it in the shared stream
 * field, which Read passes to Comm.Send_Receive_Message for each tag. IsConnected and Disconnect
 * inspect and release the same client, dgram and sp fields, so Connect must succeed before Read is
 * useful. Read walks the tags in Order, sizes buffers from each tag's Type, sends or receives
 * according to Tx_Rx, and converts text through ASCII2Hex and Hex2ASCII. It reports each tag it
 * processes through ReadFinishEvent with a Status code, while Write only reports its tags as
 * finished; progress and errors go out through SendLogEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.IO.Ports;
using System.Threading;

namespace DorvaRex
{
    public partial class Runtime
    {
        /// <summary>
        /// TCP client opened by Connect. IsConnected sets it to null once the socket reports it is
        /// not connected, which makes the next Connect open a new client instead of reusing this
        /// one.
        /// </summary>
        private TcpClient client = null;
        // Host and port the current TCP client was opened with.
        private string clientIp = null;
        /// <summary>
        /// Port paired with clientIp. Connect returns early only when both match the new
        /// configuration and the connection is still live.
        /// </summary>
        private int clientPort;
        /// <summary>
        /// UDP client created by the "UDP" branch of Connect. IsConnected looks at it only when
        /// client is null.
        /// </summary>
        private UdpClient dgram = null;
        /// <summary>
        /// Holds the transport Connect opened last (TcpClient, UdpClient or SerialPort), typed as
        /// Object. Read hands it unchanged to Comm.Send_Receive_Message for every tag, so Read
        /// depends on Connect having run first.
        /// </summary>
        private Object stream = null;
        /// <summary>
        /// Configuration from the last Connect call; closeConnection sets it back to null. Read
        /// receives its own configuration parameter and does not read this field.
        /// </summary>
        Configuration config = null;
        /// <summary>
        /// Serial port created by the "Serial" branch. Connect closes and disposes any previous
        /// port before opening the replacement.
        /// </summary>
        private SerialPort sp = null;
        

        /// <summary>
        /// Raised once per tag by Read after Status is set: 0 on success, 5 on timeout, 2 on any
        /// other exception.
        /// </summary>
        public event ReadFinishHandler ReadFinishEvent;
        
        /// <summary>
        /// Raised once per tag by Write, always with Status 0.
        /// </summary>
        public event WriteFinishHandler WriteFinishEvent;

        /// <summary>
        /// Carries log lines at LOG_DETAILED or LOG_CRITICAL level. Every call site checks for
        /// subscribers first, so nothing is logged when no handler is attached.
        /// </summary>
        public event SendLogHandler SendLogEvent;

        /// <summary>
        /// Método para conectar o virtual com o CLP
        /// </summary>
        /// <param name="config">Objeto <Configuration> com a configuração da comunicação</param>
        public int Connect(Configuration config)
        {
            // Any exception thrown while opening the transport is logged as critical and returns 1
            // instead of propagating. Examples are a refused TCP connection or a serial port that
            // cannot be opened.
            try
            {
                // Stored before the type check, so the field holds this configuration even when
                // the type is unknown or opening fails.
                this.config = config;

                SendLogHandler SendLog_tmp;
                SendLog_tmp = SendLogEvent;
                if (SendLog_tmp != null)
                {
                    SendLogEvent(LogType.LOG_DETAILED, "Connecting TxRx Driver v1.2");
                }

                // config.Type is matched by exact string. Any other value, including one with
                // different letter case, falls to the else branch and returns 1.
                if (config.Type == "TCP/IP")
                {
                    // Reaproveita a conexão TCP existente
                    if (this.IsConnected() && client != null)
                    {
                        // The same host and port on a live connection return 0 without
                        // reconnecting. A different endpoint closes the old client first, so only
                        // one TCP client is held at a time.
                        if (clientIp == config.Ip && clientPort == config.Port)
                        {
                            return 0;
                        }
                        client.Close();
                        client = null;
                    }
                    // The TcpClient constructor connects synchronously and throws SocketException
                    // when the host cannot be reached; the catch below turns that into a return of
                    // 1.
                    client = new TcpClient(config.Ip, config.Port);
                    clientIp = config.Ip;
                    clientPort = config.Port;
                    // A Timeout of zero or below falls back to 10000 ms: Timeout = 0 gives 10000,
                    // and Timeout = 2500 gives 2500. The serial branch applies the same rule.
                    client.ReceiveTimeout = config.Timeout > 0 ? config.Timeout : 10000;
                    client.SendTimeout = config.Timeout > 0 ? config.Timeout : 10000;
                    this.stream = client;
                }
                else if (config.Type == "UDP")
                {
                    // Connect on a UdpClient only fixes the default remote endpoint and exchanges
                    // no packet, so this branch succeeds even when nothing is listening.
                    // IPAddress.Parse throws FormatException for a host name or a malformed
                    // address, and the catch below handles it.
                    this.dgram = new UdpClient();
                    IPEndPoint ep = new IPEndPoint(IPAddress.Parse(config.Ip), config.Port);
                    this.dgram.Connect(ep);
                    this.stream = this.dgram;
                }
                else if (config.Type == "Serial")
                {
                    // Initializa serial port
                    if (sp != null)
                    {
                        sp.Close();
                        sp.Dispose();
                    }
                    // StopBits, Parity and RTS are converted from strings through Converters, and
                    // every port setting is applied before Open.
                    sp = new SerialPort(config.SerialPort);
                    sp.BaudRate = config.BaudRate;
                    sp.DataBits   = config.DataBits;
                    sp.StopBits   = Converters.ConvertStringToStopBits(config.StopBits);
                    sp.Parity     = Converters.ConvertStringToParity(config.Parity);
                    sp.RtsEnable  = Converters.ConvertStringToRtsEnable(config.RtsControl);
                    
                    sp.ReadTimeout  = config.Timeout > 0 ? config.Timeout : 10000;
                    sp.WriteTimeout = config.Timeout > 0 ? config.Timeout : 10000;

                    // Open throws when the port name does not exist or is already in use. stream
                    // is assigned only after Open succeeds.
                    sp.Open();
                    this.stream = sp;
                }
                else
                {
                    // For an unknown transport type nothing is opened, and stream keeps its
                    // previous value.
                    SendLog_tmp = SendLogEvent;
                    if (SendLog_tmp != null)
                    {
                        SendLogEvent(LogType.LOG_CRITICAL, "TxRx Driver - Could not connect");
                    }
                    return 1;
                }
                
            }
            catch (Exception ex)
            {
                SendLogHandler SendLog_tmp;
                SendLog_tmp = SendLogEvent;
                if (SendLog_tmp != null)
                {
                    SendLogEvent(LogType.LOG_CRITICAL, "TxRx Driver - Unexpected exception on connect: " + ex.Message);
                }
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Método para verificar se o virtual está conectando com o CLP
        /// </summary>
        /// <returns>Retorna <Boolean> com o estado da conexão virtual com o CLP</returns>
        public bool IsConnected()
        {
            Boolean result;
            // Checks run in the order TCP, then UDP, then serial. A non-null client therefore
            // decides the answer even if a serial port is also open.
            if (this.client == null)
            {
                if (this.dgram == null || this.dgram.Client == null)
                {
                    if (sp == null)
                    {
                        return false;
                    }
                    return sp.IsOpen;
                }
                // For a UDP socket this reflects only the earlier Connect call, not whether the
                // remote side answers.
                return this.dgram.Client.Connected;
            }
            try
            {
                // Once the TCP socket reports it is disconnected, the reference is dropped. The
                // reuse test in Connect then fails and a new client is created.
                if (!this.client.Connected)
                {
                    this.client = null;
                    return false;
                }
            }
            catch (System.Net.Sockets.SocketException)
            {
                // Exceptions from reading Connected count as not connected instead of propagating.
                return false;
            }
            catch (System.ObjectDisposedException)
            {
                return false;
            }

            result = true;
            return result;
        }

        /// <summary>
        /// Método para desconectar o virtual com o CLP
        /// </summary>
        /// <returns>Retorna <int> zero em caos de sucesso na desconexão com o CLP, caso contrário retorna diferente de zero</returns>
        public int Disconnect()
        {
            // Returns 0 after closing. If closing throws, it logs the message and returns 4, and
            // any transports closed before the exception are already set to null.
            try
            {
                SendLogHandler SendLog_tmp;
                SendLog_tmp = SendLogEvent;
                if (SendLog_tmp != null)
                {
                    SendLogEvent(LogType.LOG_DETAILED, "TxRx Driver - Disconnecting...");
                }
                closeConnection();
            }
            catch (Exception ex)
            {
                SendLogHandler SendLog_tmp;
                SendLog_tmp = SendLogEvent;
                if (SendLog_tmp != null)
                {
                    SendLogEvent(LogType.LOG_CRITICAL, "TxRx Driver - Unexpected exception on disconnect: " + ex.Message);
                }
                return 4;
            }
            return 0;
        }

        /// <summary>
        /// Releases each non-null transport in the order TCP, UDP, serial, then clears config.
        /// </summary>
        private void closeConnection()
        {
            if (client != null)
            {
                this.client.Close();
                this.client.Dispose();
                this.client = null;
            }
            if (dgram != null)
            {
                this.dgram.Close();
                this.dgram.Dispose();
                this.dgram = null;
            }
            if (sp != null)
            {
                sp.Close();
                sp.Dispose();
                sp = null;
            }
            this.config = null;
        }

        /// <summary>
        /// Método para ler o message das mensagens do Driver
        /// </summary>
        /// <param name="error">Objeto <int> codigo da mensagem</param>
        /// <returns>Retorna <String> com a mensagem de erro correspondente</returns>
        public String GetErrorInfo(int error)
        {
            // Se tiver a mensagem para o retorno procurado, a mesma é retornada, caso contrario retorna null
            if (Errors.TableOfErrors.ContainsKey(error))  
                return Errors.TableOfErrors[error];
            return null;
        }

        /// <summary>
        /// Método para fazer a leitura das Tags do CLP atravez do virtual
        /// </summary>
        /// <param name="config">Objeto <Configuration> com a configuração de comunicação</param>
        /// <param name="items">Objeto <List> com as Tags que desejar ser lidas</param>
        /// <returns>Retorna <int> zero em caos de sucesso na leitura das Tags, caso contrario retorna diferente de zero</returns>
        public int Read(Configuration config, List<DriverItem> items)
        {
            // An empty list returns 0 without logging or raising events. A null list throws
            // NullReferenceException here, because this check sits outside the try.
            if (items.Count == 0)
                return 0;

            int result;
            // Placeholders only. Each type case replaces both buffers with arrays sized for that
            // tag before using them.
            byte[] Tx_Data = { 0, 0 };
            byte[] Rx_Data = { 0, 0 };
            // Position counted from 1 and used only in log messages.
            int count = 1;

            try
            {
                SendLogHandler SendLog_tmp;
                SendLog_tmp = SendLogEvent;
                if (SendLog_tmp != null)
                    SendLogEvent(LogType.LOG_DETAILED, "TxRx Driver - Execution Init");
                // OrderBy is stable, so tags with equal Order keep their list order. This sorted
                // copy drives the exchange, while the outer catch blocks below walk the original
                // list.
                List<DriverItem> items_sorted = items.OrderBy(x => x.Order).ToList();
                SendLog_tmp = SendLogEvent;
                if (SendLog_tmp != null)
                    SendLogEvent(LogType.LOG_DETAILED, "TxRx Driver - Number of lines: " + items_sorted.Count.ToString());
                String value_hex;
                // Locks on an interned string literal. Calls to Read on any Runtime instance in
                // the process therefore run their tag loops one at a time.
                lock ("TxRx")
                {
                    foreach (DriverItem tag in items_sorted)
                    {
                        // Per-tag try block: a failure marks only this tag, and the loop continues
                        // with the next one.
                        try
                        {
                            List<Object> Values = new List<Object>();
                            SendLog_tmp = SendLogEvent;
                            if (SendLog_tmp != null)
                                SendLogEvent(LogType.LOG_DETAILED, "TxRx Driver - Execution: " + count.ToString() + " - " + tag.Tx_Rx);
                            count++;
                            // A tag whose Type or Tx_Rx matches no case exchanges nothing but
                            // still gets Status 0 and a ReadFinishEvent.
                            switch (tag.Type)
                            {
                                
                                // Fixed-width types force tag.Length to 1, 2, 4 or 8 bytes,
                                // whatever the caller set, and exchange freshly zeroed buffers.
                                // These cases do not touch tag.Values.
                                case "Byte(8 bits)":
                                    Tx_Data = new byte[1];
                                    Rx_Data = new byte[1];
                                    tag.Length = 1;
                                    switch (tag.Tx_Rx)
                                    {
                                        // Rx cases pass zero in the fourth argument and the length
                                        // in the fifth; Tx cases swap the two.
                                        case "Rx(Receive)":
                                            Comm.Send_Receive_Message(stream, Tx_Data, ref Rx_Data, 0, tag.Length, 0, 0);
                                            break;
                                        case "Tx(Send)":
                                            Comm.Send_Receive_Message(stream, Tx_Data, ref Rx_Data, tag.Length, 0, 0, 0);
                                            break;
                                    }
                                    break;
                                case "Int16(16 bits)":
                                    Tx_Data = new byte[2];
                                    Rx_Data = new byte[2];
                                    tag.Length = 2;
                                    switch (tag.Tx_Rx)
                                    {
                                        case "Rx(Receive)":
                                            Comm.Send_Receive_Message(stream, Tx_Data, ref Rx_Data, 0, tag.Length, 0, 0);
                                            break;
                                        case "Tx(Send)":
                                            Comm.Send_Receive_Message(stream, Tx_Data, ref Rx_Data, tag.Length, 0, 0, 0);
                                            break;
                                    }
                                    break;
                                case "Int32(32 bits)":
                                    Tx_Data = new byte[4];
                                    Rx_Data = new byte[4];
                                    tag.Length = 4;
                                    switch (tag.Tx_Rx)
                                    {
                                        case "Rx(Receive)":
                                            Comm.Send_Receive_Message(stream, Tx_Data, ref Rx_Data, 0, tag.Length, 0, 0);
                                            break;
                                        case "Tx(Send)":
                                            Comm.Send_Receive_Message(stream, Tx_Data, ref Rx_Data, tag.Length, 0, 0, 0);
                                            break;
                                    }
                                    break;
                                case "Int64(64 bits)":
                                    Tx_Data = new byte[8];
                                    Rx_Data = new byte[8];
                                    tag.Length = 8;
                                    switch (tag.Tx_Rx)
                                    {
                                        case "Rx(Receive)":
                                            Comm.Send_Receive_Message(stream, Tx_Data, ref Rx_Data, 0, tag.Length, 0, 0);
                                            break;
                                        case "Tx(Send)":
                                            Comm.Send_Receive_Message(stream, Tx_Data, ref Rx_Data, tag.Length, 0, 0, 0);
                                            break;
                                    }
                                    break;
                                // Raw-bytes type: the caller's tag.Length sizes both buffers, and
                                // a Length of zero gives empty buffers.
                                case "String(x Bytes)":
                                    Tx_Data = new byte[tag.Length];
                                    Rx_Data = new byte[tag.Length];
                                    switch (tag.Tx_Rx)
                                    {
                                        case "Rx(Receive)":
                                            Comm.Send_Receive_Message(stream, Tx_Data, ref Rx_Data, 0, tag.Length, 0, 0);
                                            // BitConverter.ToString gives uppercase hex pairs
                                            // joined by hyphens, so bytes {0x0A, 0xFF} become
                                            // "0A-FF". That string is stored as the tag's only
                                            // value.
                                            value_hex = BitConverter.ToString(Rx_Data);
                                            Values.Add(value_hex);
                                            tag.Values = Values;
                                            SendLog_tmp = SendLogEvent;
                                            if (SendLog_tmp != null)
                                                SendLogEvent(LogType.LOG_DETAILED, "TxRx Driver - Rx:" + value_hex);
                                            break;
                                        case "Tx(Send)":
                                            // If tag.Values or its first element is null, the code
                                            // only logs and sends nothing. An empty list throws
                                            // ArgumentOutOfRangeException on index 0, and the tag
                                            // ends with Status 2.
                                            if (tag.Values != null && tag.Values[0] != null)
                                            {
                                                SendLog_tmp = SendLogEvent;
                                                if (SendLog_tmp != null)
                                                    SendLogEvent(LogType.LOG_DETAILED, "TxRx Driver - Tx tag value: " + tag.Values[0].ToString());
                                                // The value is accepted with or without hyphens and
                                                // in either case. For example, "0a-ff" becomes
                                                // "0AFF", and each two-digit pair then fills one
                                                // byte, giving Tx_Data {0x0A, 0xFF}. Bytes beyond
                                                // the given pairs stay zero, and a non-hex pair
                                                // throws FormatException, which gives Status 2.
                                                value_hex = tag.Values[0].ToString().Replace("-", "");
                                                value_hex= value_hex.ToUpper();
                                                for (int i = 0; i < value_hex.Length; i += 2)
                                                {
                                                    Tx_Data[i / 2] = Convert.ToByte(value_hex.ToString().Substring(i, 2), 16);
                                                }
                                                // The full tag.Length buffer is passed, including
                                                // any trailing zero bytes.
                                                Comm.Send_Receive_Message(stream, Tx_Data, ref Rx_Data, tag.Length, 0, 0, 0);
                                                SendLog_tmp = SendLogEvent;
                                                if (SendLog_tmp != null)
                                                    SendLogEvent(LogType.LOG_DETAILED, "TxRx Driver - Tx:" + value_hex);
                                            }
                                            else
                                            {
                                                SendLog_tmp = SendLogEvent;
                                                if (SendLog_tmp != null)
                                                    SendLogEvent(LogType.LOG_DETAILED, "TxRx Driver - Tx tag value: Null");
                                            }
                                            break;
                                    }
                                    break;
                                // ASCII type: received bytes are decoded to characters, and values
                                // to send are encoded as one byte per character.
                                case "String(ASCII)":
                                    Tx_Data = new byte[tag.Length];
                                    Rx_Data = new byte[tag.Length];
                                    switch (tag.Tx_Rx)
                                    {
                                        case "Rx(Receive)":
                                            Comm.Send_Receive_Message(stream, Tx_Data, ref Rx_Data, 0, tag.Length, 0, 0);
                                            value_hex = BitConverter.ToString(Rx_Data);
                                            SendLog_tmp = SendLogEvent;
                                            if (SendLog_tmp != null)
                                                SendLogEvent(LogType.LOG_DETAILED, "TxRx Driver - Rx: " + value_hex);
                                            // Round trip through hex: bytes {0x41, 0x42} become
                                            // "41-42" and then "AB", which is stored as the tag's
                                            // only value.
                                            value_hex = Hex2ASCII(value_hex);
                                            Values.Add(value_hex);
                                            tag.Values = Values;
                                            SendLog_tmp = SendLogEvent;
                                            if (SendLog_tmp != null)
                                                SendLogEvent(LogType.LOG_DETAILED, "TxRx Driver - Rx Hex2ASCII:" + value_hex);
                                            break;
                                        case "Tx(Send)":
                                            if (tag.Values != null && tag.Values[0] != null)
                                            {
                                                int validLength;
                                                // A string value is cut to at most tag.Length
                                                // characters. With Length 4, "HELLO" sends "HELL"
                                                // and "HI" sends "HI".
                                                if (tag.Values[0] is string)
                                                {
                                                    validLength = tag.Values[0].ToString().Length > tag.Length ? tag.Length : tag.Values[0].ToString().Length; // Fixed length type char
                                                    SendLog_tmp = SendLogEvent;
                                                    if (SendLog_tmp != null)
                                                        SendLogEvent(LogType.LOG_DETAILED, "TxRx Driver - Tx tag value is a string");
                                                }
                                                else // Fixed length type no string(Word, DWord...)
                                                {
                                                    // A non-string value goes through ToString() and
                                                    // must have at least tag.Length characters.
                                                    // Otherwise the Substring below throws, and the tag
                                                    // gets Status 2.
                                                    validLength = tag.Length;
                                                    SendLog_tmp = SendLogEvent;
                                                    if (SendLog_tmp != null)
                                                        SendLogEvent(LogType.LOG_DETAILED, "TxRx Driver - Tx tag value is not a string");
                                                }
                                                string value_ascii = tag.Values[0].ToString().Substring(0, validLength); // Returns as string with a pre-defined length
                                                SendLog_tmp = SendLogEvent;
                                                if (SendLog_tmp != null)
                                                    SendLogEvent(LogType.LOG_DETAILED, "TxRx Driver - Tx tag value: " + value_ascii);
                                                // Example: "HI" becomes "48-49", then "4849", giving
                                                // Tx_Data {0x48, 0x49, 0, 0} when Length is 4.
                                                value_hex = ASCII2Hex(value_ascii);
                                                SendLog_tmp = SendLogEvent;
                                                if (SendLog_tmp != null)
                                                    SendLogEvent(LogType.LOG_DETAILED, "TxRx Driver - Tx ASCII2Hex: " + value_hex);
                                                value_hex = value_hex.Replace("-", "");
                                                value_hex = value_hex.ToUpper();
                                                for (int i = 0; i < value_hex.Length; i += 2)
                                                {
                                                    Tx_Data[i / 2] = Convert.ToByte(value_hex.ToString().Substring(i, 2), 16);
                                                }
                                                // validLength is passed as the send length, so
                                                // padding after a short string stays in the buffer
                                                // but is not counted.
                                                Comm.Send_Receive_Message(stream, Tx_Data, ref Rx_Data, validLength, 0, 0, 0);
                                                SendLog_tmp = SendLogEvent;
                                                if (SendLog_tmp != null)
                                                    SendLogEvent(LogType.LOG_DETAILED, "TxRx Driver - Tx: " + value_hex);
                                            }
                                            else
                                            {
                                                SendLog_tmp = SendLogEvent;
                                                if (SendLog_tmp != null)
                                                    SendLogEvent(LogType.LOG_DETAILED, "TxRx Driver - Tx tag value: " + "Null");
                                            }
                                            break;
                                    }
                                    break;
                            }
                            // Reached whether or not anything was exchanged, for example when the
                            // Tx value is null.
                            tag.Status = 0;
                            ReadFinishHandler ReadFinishEvent_Tmp;
                            ReadFinishEvent_Tmp = ReadFinishEvent;
                            if (ReadFinishEvent_Tmp != null)
                                ReadFinishEvent(tag);
                        }
                        catch (System.TimeoutException)
                        {
                            // A transport timeout marks only this tag with 5, and the loop goes
                            // on. count has already been incremented by this point.
                            tag.Status = 5;
                            ReadFinishHandler ReadFinishEvent_Tmp;
                            ReadFinishEvent_Tmp = ReadFinishEvent;
                            if (ReadFinishEvent_Tmp != null)
                                ReadFinishEvent(tag);
                            SendLog_tmp = SendLogEvent;
                            if (SendLog_tmp != null)
                                SendLogEvent(LogType.LOG_CRITICAL, "TxRx Driver - Timeout at execution: " + count.ToString() + " - " + tag.Tx_Rx);
                        }
                        catch (Exception ex)
                        {
                            // Any other failure gives Status 2, including hex parse errors, index
                            // errors and transport errors.
                            tag.Status = 2;
                            ReadFinishHandler ReadFinishEvent_Tmp;
                            ReadFinishEvent_Tmp = ReadFinishEvent;
                            if (ReadFinishEvent_Tmp != null)
                                ReadFinishEvent(tag);
                            SendLog_tmp = SendLogEvent;
                            if (SendLog_tmp != null)
                                SendLogEvent(LogType.LOG_CRITICAL, "TxRx Driver - Unexpected exception on executing " + count.ToString() + " - " + tag.Tx_Rx + ": " + ex.Message);
                        }
                    }
                }
                SendLog_tmp = SendLogEvent;
                if (SendLog_tmp != null)
                    SendLogEvent(LogType.LOG_DETAILED, "TxRx Driver - Execution Finish");
                result = 0;
            }
            catch (System.TimeoutException)
            {
                // Reached only for errors outside the per-tag catches, such as an exception thrown
                // by a handler inside those catches or by the Order key. Every tag in the original
                // list is marked and reported again, including tags already reported.
                foreach (DriverItem tag in items)
                {
                    tag.Status = 5;
                    ReadFinishHandler ReadFinishEvent_Tmp;
                    ReadFinishEvent_Tmp = ReadFinishEvent;
                    if (ReadFinishEvent_Tmp != null)
                        ReadFinishEvent(tag);
                }
                SendLogHandler SendLog_tmp;
                SendLog_tmp = SendLogEvent;
                if (SendLog_tmp != null)
                    SendLogEvent(LogType.LOG_CRITICAL, "TxRx Driver - Timeout");
                // Read's return value uses the same codes as tag.Status: 0, 5 or 2.
                result = 5;
            }
            catch (Exception ex)
            {
                foreach (DriverItem tag in items)
                {
                    tag.Status = 2;
                    ReadFinishHandler ReadFinishEvent_Tmp;
                    ReadFinishEvent_Tmp = ReadFinishEvent;
                    if (ReadFinishEvent_Tmp != null)
                        ReadFinishEvent(tag);
                }
                SendLogHandler SendLog_tmp;
                SendLog_tmp = SendLogEvent;
                if (SendLog_tmp != null)
                    SendLogEvent(LogType.LOG_CRITICAL, "TxRx Driver - Unexpected exception on executing: " + ex.Message);
                result = 2;
            }

            return result;
        }

        /// <summary>
        /// Método que marca as Tags de escrita como concluídas, sem enviar dados ao CLP
        /// </summary>
        /// <param name="config">Objeto <Configuration> com a configuração de comunicação</param>
        /// <param name="items">Objeto <List> com as Tags que desejar ser escritas</param>
        /// <returns>Retorna <int> zero</returns>
        public int Write(Configuration config, List<DriverItem> items)
        {
            // Uses neither config nor any transport. Each tag is reported finished with Status 0,
            // in list order.
            if (items.Count == 0)
                return 0;

            foreach (DriverItem tag in items)
            {
                tag.Status = 0;
                WriteFinishHandler WriteFinishEvent_Tmp;
                WriteFinishEvent_Tmp = WriteFinishEvent;
                if (WriteFinishEvent_Tmp != null)
                    WriteFinishEvent(tag);
            }
            return 0;
        }

        /// <summary>
        /// Writes each character's code as at least two uppercase hex digits, joined by hyphens as
        /// BitConverter.ToString does: "AB" becomes "41-42", and an empty string gives "".
        /// Characters below U+0100 take exactly two digits, and the byte loop in Read relies on
        /// that pairing.
        /// </summary>
        public String ASCII2Hex(string ascii)
        {
            char[] values = ascii.ToCharArray();
            string stringHex = "";
            for (int i = 0; i < values.Length; i++)
            {
                int value = Convert.ToInt32(values[i]);
                stringHex += String.Format("{0:X2}", value);
                if (i < values.Length - 1)
                {
                    stringHex += "-";
                }
            }
            return stringHex;
        }

        /// <summary>
        /// Removes hyphens, then turns each two-digit pair into the character with that code, so
        /// "41-42" and "4142" both give "AB". An odd number of digits makes the last Substring
        /// throw, and non-hex digits throw FormatException.
        /// </summary>
        public String Hex2ASCII(string hex)
        {
            StringBuilder sb = new StringBuilder();
            String hexTmp = hex.Replace("-", "");
            for (int i = 0; i < hexTmp.Length; i += 2)
            {
                String hs = hexTmp.Substring(i, 2);
                sb.Append(Convert.ToChar(Convert.ToUInt32(hs, 16)));
            }
            return sb.ToString();
        }
    }
}
