/*
 * Drives an SNMP agent over UDP through SnmpSharpNet. Connect validates the configuration, opens a
 * UdpTarget and starts a background task that listens for incoming traps; Release, reached through
 * Disconnect or a failed Connect, tears all of it down again. Read sends GET requests for ordinary
 * items and registers trap items so the listener can fill them when matching traps arrive, while
 * Write sends SET requests or outgoing traps. Each item's outcome is reported by setting its
 * Status and Values and raising ReadFinishEvent or WriteFinishEvent, and problems go out through
 * SendLogEvent. The connection, configuration, trap item list and run flag are shared between
 * caller threads and the listener task.
 */
using SnmpSharpNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace DorvaRex
{
    public partial class Runtime
    {
        // UDP target
        private UdpTarget mSnmpConnection;

        // Configuration
        private Configuration mConfig;

        // Synchronization
        private bool mRun;

        // Trap listener socket
        private Socket mTrapSocket;

        // List of trap items
        private List<DriverItem> mTrapItems;

        // Timestamp
        private DateTime mStartTime;

        // Events
        public event ReadFinishHandler ReadFinishEvent;
        /// <summary>
        /// Raised per item when a SET or trap send finishes, with Status set to Ok or a failure
        /// code; ReadFinishEvent plays the same role for GET results and received traps.
        /// </summary>
        public event WriteFinishHandler WriteFinishEvent;
        /// <summary>
        /// Carries every diagnostic message with a severity; nothing in this class throws to the
        /// caller, so this event is the only place error details appear.
        /// </summary>
        public event SendLogHandler SendLogEvent;

        public Runtime()
        {
            // Connect sets the flag again before starting the listener, so a Runtime can be
            // reconnected after Release cleared it.
            mRun = true;
        }

        /// <summary>
        /// Returns 0 on success or a ReturnValues code cast to int; the checks run in order, so a
        /// null config reports InvalidDriverItem before any IP or port is examined.
        /// </summary>
        public int Connect(Configuration config)
        {
            //-Validate the configuration.
            if (config == null)
            {
                return (int)ReturnValues.InvalidDriverItem;
            }
            if (string.IsNullOrEmpty(config.Ip))
            {
                return (int)ReturnValues.InvalidIpAddress;
            }
            // All three ports must lie in 1..65535; for example Port 161 with PortTrapReceiver 0
            // fails here with InvalidPort even though the agent port is valid.
            if (config.Port < 1 || config.Port > 65535 ||
                config.PortTrapReceiver < 1 || config.PortTrapReceiver > 65535 ||
                config.PortTrapSender < 1 || config.PortTrapSender > 65535)
            {
                return (int)ReturnValues.InvalidPort;
            }

            int result;
            try
            {
                //-Initialize the list of trap data.
                mTrapItems = new List<DriverItem>();

                // Save configuration
                mConfig = config;

                // Set Connection time
                mStartTime = DateTime.Now;

                // Connect
                IpAddress ip = new IpAddress(config.Ip);
                // The two extra arguments are the request timeout in milliseconds and the retry
                // count, so each request waits up to 2000 ms and is retried once.
                mSnmpConnection = new UdpTarget((IPAddress)ip, config.Port, 2000, 1);

                // Start to listen to trap OIDs.
                mRun = true;
                // The listener runs on the thread pool and loops until mRun is cleared or its
                // socket is closed; Connect returns without waiting for the bind, so a busy trap
                // port is only reported later through SendLogEvent.
                Task.Run(() => { Listen(); });

                // Set result
                result = 0;
            }
            catch (Exception e)
            {
                //Something wrong happened on Start() event.
                mSnmpConnection = null;
                // On failure, Release runs after the log so any partly created state (trap list,
                // configuration) is dropped and IsConnected reports false.
                SendLogEvent?.Invoke(LogType.ERROR, "Snmp - Unexpected exception on connect: " + e.Message);
                Release();
                result = (int)ReturnValues.InternalError;
            }
            return result;
        }

        /// <summary>
        /// Returns 0 when Release completes, or DisconnectFailed when it throws; in both cases the
        /// exception is only logged.
        /// </summary>
        public int Disconnect()
        {
            try
            {
                Release();
            }
            catch (Exception e)
            {
                //Something wrong happened on Stop() event.
                SendLogEvent?.Invoke(LogType.ERROR, "Snmp - Unexpected exception on disconnect: " + e.Message);
                return (int)ReturnValues.DisconnectFailed;
            }
            return 0;
        }

        /// <summary>
        /// Reports only whether a UdpTarget exists; UDP has no session, so this says nothing about
        /// whether the agent actually answers.
        /// </summary>
        public bool IsConnected()
        {
            return mSnmpConnection != null;
        }

        /// <summary>
        /// Order matters: mRun is cleared before the socket is closed, so the listener loop exits
        /// whichever exception its blocked ReceiveFrom raises when the socket goes away.
        /// </summary>
        private void Release()
        {
            //-Disable the Trap Listener Callback.
            mRun = false;

            // mTrapSocket is assigned by the listener task, so it can still be null here if Listen
            // has not started yet or returned early.
            if (mTrapSocket != null)
            {
                //-Close the trap listener socket.
                mTrapSocket.Close();
                mTrapSocket = null;
            }

            if (mTrapItems != null)
            {
                //-Clear the trap data.
                mTrapItems.Clear();
                mTrapItems = null;
            }

            if (mSnmpConnection != null)
            {
                //-Terminate the Snmp connection.
                mSnmpConnection.Close();
                // After this the connection is null, which makes ValidateItemConfig reject every
                // item with UnitNotConnected until Connect runs again.
                mSnmpConnection.Dispose();
                mSnmpConnection = null;
            }

            // Clear the configuration.
            mConfig = null;
        }

        /// <summary>
        /// Gives the time since Connect in hundredths of a second, the unit of SNMP TimeTicks; for
        /// example 12.345 s elapsed gives 1234.5, truncated to 1234.
        /// </summary>
        private uint GetCurrentTimestamp()
        {
            TimeSpan timeSpan = DateTime.Now - mStartTime;
            return (uint)(timeSpan.TotalSeconds * 100.0);
        }

        /// <summary>
        /// Returns Ok or a failure code; each failure after the null check also sets the item's
        /// Status, clears its Values and raises ReadFinishEvent through UpdateItemStatus with
        /// isRead set, whichever caller did the validation.
        /// </summary>
        private int ValidateItemConfig(DriverItem item)
        {
            if (item == null)
            {
                return (int)ReturnValues.InvalidDriverItem;
            }

            // Both the connection and the configuration must exist, since later steps read
            // community strings, passwords and the IP from mConfig.
            if (mSnmpConnection == null || mConfig == null)
            {
                UpdateItemStatus(item, (int)ReturnValues.UnitNotConnected, true);
                return (int)ReturnValues.UnitNotConnected;
            }

            //-Check if it is an Trap or Snmp.
            if (item.Trap)
            {
                //Validate the trap type.
                if (string.IsNullOrEmpty(GetTrapGeneralType(item.TrapType, item.TrapOid)))
                {
                    UpdateItemStatus(item, (int)ReturnValues.InvalidTrapType, true);
                    return (int)ReturnValues.InvalidTrapType;
                }
                return (int)ReturnValues.Ok;
            }
            else
            {
                //Validate the new description structure.
                if (string.IsNullOrEmpty(item.Oid))
                {
                    UpdateItemStatus(item, (int)ReturnValues.InvalidSnmpOID, true);
                    return (int)ReturnValues.InvalidSnmpOID;
                }
                return (int)ReturnValues.Ok;
            }
        }

        /// <summary>
        /// Processes each item independently: a failing item is logged and marked, then the loop
        /// moves on, and the method itself returns Ok in every case.
        /// </summary>
        public int Read(Configuration config, List<DriverItem> items)
        {
            foreach (DriverItem item in items)
            {
                try
                {
                    //Validate if the driver item is into a valid configuration.
                    int result = ValidateItemConfig(item);
                    if (result != (int)ReturnValues.Ok)
                    {
                        SendLogEvent?.Invoke(LogType.ERROR, string.Format("Read - Error on Driver Item configuration: '{0}'", result));
                        continue;
                    }

                    if (item.Trap)
                    {
                        //Save the trap item to the responses follow list.
                        AddTrapItem(item);
                    }
                    else
                    {
                        //-Pack the OID into a 'PDU'.
                        Pdu pdu = new Pdu(PduType.Get);
                        pdu.VbList.Add(item.Oid);

                        //Get the response
                        SnmpPacket packet = null;
                        // Version strings are compared exactly: "v3" uses user-based security with
                        // the configured passwords, "v1" uses SNMPv1, and any other value, e.g.
                        // "v2c", falls through to SNMPv2 with the read community.
                        if (item.Version == "v3")
                        {
                            SecureAgentParameters secureAgentParameters = new SecureAgentParameters();
                            secureAgentParameters.authPriv("QuamelinSmartView", AuthenticationDigests.None, mConfig.AuthPassword, PrivacyProtocols.None, mConfig.PrivPassword);
                            packet = mSnmpConnection.Request(pdu, secureAgentParameters);
                        }
                        else
                        {
                            AgentParameters parameters = new AgentParameters(new OctetString(mConfig.ReadCommunity));
                            parameters.Version = item.Version == "v1" ? SnmpVersion.Ver1 : SnmpVersion.Ver2;
                            packet = mSnmpConnection.Request(pdu, parameters);
                        }

                        //-Get the received value.
                        if (packet != null)
                        {
                            //-Check the error status.
                            if (packet.Pdu.ErrorStatus != 0)
                            {
                                //-Get the error message.
                                string errorMessage = SnmpError.ErrorMessage(packet.Pdu.ErrorStatus);

                                //-Update item's quality.
                                string strError = string.Format("It wasn't possible to read Snmp's item '{0}' from ip '{1}'.Error: '{2}'", item.Oid, mConfig.Ip, errorMessage);
                                SendLogEvent?.Invoke(LogType.ERROR, strError);
                                UpdateItemStatus(item, (int)ReturnValues.OperationFailed, true);
                            }
                            else
                            {
                                // Values is rebuilt as strings from every returned binding, so
                                // consumers see text such as "42" whatever the SNMP type.
                                item.Values = new List<object>();
                                foreach (Vb valueBind in packet.Pdu.VbList)
                                {
                                    item.Values.Add(valueBind.Value.ToString());
                                }
                                item.Status = (int)ReturnValues.Ok;

                                //-Notify
                                ReadFinishEvent?.Invoke(item);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    //-Log the exception.
                    SendLogEvent?.Invoke(LogType.ERROR, "Snmp - Unexpected exception on read: " + e.Message);

                    //-Update item's quality.
                    UpdateItemStatus(item, (int)ReturnValues.OperationFailed, true);
                }
            }
            return (int)ReturnValues.Ok;
        }

        /// <summary>
        /// Returns Ok when the loop completes even if individual items failed, since per-item
        /// failures are reported through Status and events instead.
        /// </summary>
        public int Write(Configuration config, List<DriverItem> items)
        {
            int result;
            try
            {
                foreach (DriverItem item in items)
                {
                    //Validate if the driver item is into a valid configuration.
                    result = ValidateItemConfig(item);
                    if (result != (int)ReturnValues.Ok)
                    {
                        SendLogEvent?.Invoke(LogType.ERROR, string.Format("Write - Error on Driver Item configuration: '{0}'", result));
                        continue;
                    }

                    //-Check if it is a trap-oriented driver item.
                    if (item.Trap)
                    {
                        // Trap items are sent as traps instead of SET requests; their result is
                        // already reported by SendTrap, so only the loop continues here.
                        result = SendTrap(item);
                        continue;
                    }
                    else
                    {
                        //-Pack the OID into a 'PDU'.
                        Pdu pdu = new Pdu(PduType.Set);
                        // Every value becomes its own binding to the same OID, converted by the
                        // item's Type; for example Values {"5"} with Type "int" yields one
                        // Integer32 binding of 5.
                        foreach (object itemValue in item.Values)
                        {
                            AsnType asnType = GetSnmpDataType(item, itemValue);
                            if (asnType != null)
                            {
                                pdu.VbList.Add(new Oid(item.Oid), asnType);
                            }
                        }

                        //Get the response
                        if (item.Version == "v3")
                        {
                            SecureAgentParameters secureAgentParameters = new SecureAgentParameters();
                            secureAgentParameters.authPriv("QuamelinSmartView", AuthenticationDigests.None, mConfig.AuthPassword, PrivacyProtocols.None, mConfig.PrivPassword);
                            var response = (SnmpV3Packet)mSnmpConnection.Request(pdu, secureAgentParameters);
                            if (response != null)
                            {
                                // A Report PDU is the SNMPv3 agent's way of rejecting the request
                                // at the security level; its bindings are listed in the log and
                                // the item's Status is left unchanged.
                                if (response.ScopedPdu.Type == PduType.Report)
                                {
                                    string sReport = string.Empty;
                                    sReport = "SNMPv3 Write report: ";
                                    foreach (var vb in response.ScopedPdu.VbList)
                                    {
                                        sReport += $"{vb.Oid} -> ({SnmpConstants.GetTypeName(vb.Value.Type)}) {vb.Value}.";
                                    }
                                    SendLogEvent?.Invoke(LogType.ERROR, "Snmp - Unexpected exception on write: " + sReport);
                                }
                                else
                                {
                                    if (response.ScopedPdu.ErrorStatus == 0)
                                    {
                                        item.Status = (int)ReturnValues.Ok;
                                        WriteFinishEvent?.Invoke(item);
                                    }
                                    else
                                    {
                                        //-Get the error message.
                                        string errorMessage = SnmpError.ErrorMessage(response.ScopedPdu.ErrorStatus);

                                        //-Update item's quality.
                                        SendLogEvent?.Invoke(LogType.ERROR, string.Format("It wasn't possible to write Snmp's item '{0}' from document '{1}'. Error: '{2}'", item.Oid, mConfig.Ip, errorMessage));
                                        UpdateItemStatus(item, (int)ReturnValues.WriteFailed, false);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Uses the write community, unlike Read which uses the read community;
                            // any version other than "v1" is sent as SNMPv2.
                            AgentParameters parameters = new AgentParameters(item.Version == "v1" ? SnmpVersion.Ver1 : SnmpVersion.Ver2, new OctetString(mConfig.WriteCommunity));
                            SnmpPacket response;
                            try
                            {
                                response = mSnmpConnection.Request(pdu, parameters);
                            }
                            catch(Exception e)
                            {
                                //-Update item's quality.
                                SendLogEvent?.Invoke(LogType.ERROR, string.Format("It wasn't possible to write Snmp's item '{0}' from document '{1}'. Error: '{2}'", item.Oid, mConfig.Ip, e.Message));
                                UpdateItemStatus(item, (int)ReturnValues.WriteFailed, false);
                                result = (int)ReturnValues.WriteFailed;
                                // Returning here leaves any later items in the list unwritten for
                                // this call, and the caller gets WriteFailed.
                                return result;
                            }

                            //-Get the received value.
                            if (response == null)
                            {
                                string errorMessage = "Error in sending SNMP request.";

                                //-Update item's quality.
                                SendLogEvent?.Invoke(LogType.ERROR, string.Format("It wasn't possible to write Snmp's item '{0}' from document '{1}'. Error: '{2}'", item.Oid, mConfig.Ip, errorMessage));
                                UpdateItemStatus(item, (int)ReturnValues.WriteFailed, false);
                            }
                            else
                            {
                                if (response.Pdu.ErrorStatus != 0)
                                {
                                    //-Get the error message.
                                    string errorMessage = SnmpError.ErrorMessage(response.Pdu.ErrorStatus);

                                    //-Update item's quality.
                                    SendLogEvent?.Invoke(LogType.ERROR, string.Format("It wasn't possible to write Snmp's item '{0}' from document '{1}'. Error: '{2}'", item.Oid, mConfig.Ip, errorMessage));
                                    UpdateItemStatus(item, (int)ReturnValues.WriteFailed, false);
                                }
                                else
                                {
                                    item.Status = (int)ReturnValues.Ok;
                                    WriteFinishEvent?.Invoke(item);
                                }
                            }
                        }
                    }
                }
                result = (int)ReturnValues.Ok;
            }
            catch (Exception e)
            {
                //-Log the exception.
                SendLogEvent?.Invoke(LogType.ERROR, "Snmp - Unexpected exception on write: " + e.Message);
                // Reached for errors outside the per-request catch, such as a Type conversion
                // failure in GetSnmpDataType, which ends the whole loop.
                result = (int)ReturnValues.WriteFailed;
            }

            return result;
        }

        /// <summary>
        /// Duplicates are detected with DriverItem's Equals, so calling Read repeatedly with the
        /// same item objects does not make one trap fire the event more than once.
        /// </summary>
        private void AddTrapItem(DriverItem item)
        {
            //Do a list with the traps we want to read, oterwise I don't know what to send to read callback when a
            //trap OID arrives to the client.
            if (mTrapItems == null)
            {
                // The list can be null after Release, so it is recreated here rather than assuming
                // Connect created it.
                mTrapItems = new List<DriverItem>();
            }
            if (mTrapItems.Contains(item) == false)
            {
                mTrapItems.Add(item);
            }
        }

        /// <summary>
        /// Returns Ok after the trap is handed to the agent and WriteFinishEvent is raised, or a
        /// failure code; UDP traps are not acknowledged, so Ok means sent, not received.
        /// </summary>
        private int SendTrap(DriverItem item)
        {
            //Validate if the driver item is into a valid configuration.
            int result = ValidateItemConfig(item);
            if (result != (int)ReturnValues.Ok)
            {
                return result;
            }

            try
            {
                //Let's define a trap agent.
                TrapAgent trapAgent = new TrapAgent();

                //Let's define the bindings PDU.
                VbCollection vbCollection = new VbCollection();

                //-Loop through item values...
                foreach (object itemValue in item.Values)
                {
                    // Items without an Oid send a trap with no bindings rather than failing.
                    if (!string.IsNullOrEmpty(item.Oid))
                    {
                        AsnType asnType = GetSnmpDataType(item, itemValue);
                        if (asnType != null)
                        {
                            vbCollection.Add(new Oid(item.Oid), asnType);
                        }
                    }
                }

                    //Get the trap types.
                    int specificTrapType = GetTrapSpecificType(item.TrapType);
                    string globalTrapType = GetTrapGeneralType(item.TrapType, item.TrapOid);

                    // Set Ip Address and Port
                    IpAddress ipAddress = new IpAddress(mConfig.Ip);
                    // Traps go to the configured agent IP but on PortTrapSender, not the GET/SET
                    // port.
                    int ipPort = mConfig.PortTrapSender;

                    //Get the timestamp.
                    uint timestamp = GetCurrentTimestamp();

                    //Get community string
                    string community;
                    // Falls back to the community "public" when no trap community is configured.
                    if (!String.IsNullOrEmpty(mConfig.TrapCommunity))
                    {
                        community = mConfig.TrapCommunity;
                    }
                    else
                    {
                        community = "public";
                    }

                    string version = item.Version;

                    //Send the trap.
                    switch (version)
                    {
                        case "v1":
                        // Any version string other than "v2" or "v3" is sent as a v1 trap, with
                        // item.Oid as the enterprise OID, this host's first IPv4 address as the
                        // agent address, and a specific trap code of 0.
                        default:
                            {
                                trapAgent.SendV1Trap(ipAddress, ipPort, community, new Oid(item.Oid), new IpAddress(GetLocalIPAddress()), specificTrapType, 0, timestamp, vbCollection);
                                break;
                            }

                        case "v2":
                            {
                                trapAgent.SendV2Trap(ipAddress, ipPort, community, timestamp, new Oid(globalTrapType), vbCollection);
                                break;
                            }

                        case "v3":
                            {
                                // The SNMPv3 trap uses the fixed engine arguments and user name
                                // written in this call, not values from mConfig.
                                trapAgent.SendV3Trap(ipAddress, ipPort, new byte[] { 0x00, 0x08, 0x02, 0x01, 0x20, 0x12, 0x14, 0xA0, 0xB1, 0xC2 }, 1, 500L, "QuamelinSmartView", timestamp, new Oid(globalTrapType), vbCollection);
                                break;
                            }
                    }
                item.Status = (int)ReturnValues.Ok;
                WriteFinishEvent?.Invoke(item);

                return (int)ReturnValues.Ok;
            }
            catch (Exception e)
            {
                //-Log the exception.
                SendLogEvent?.Invoke(LogType.ERROR, "Snmp - Unexpected exception on send trap: " + e.Message);

                //-Update item's quality.
                UpdateItemStatus(item, (int)ReturnValues.SendFailed, false);

                return (int)ReturnValues.SendFailed;
            }
        }

        /// <summary>
        /// Maps a trap name, case-insensitively, to the SNMPv1 generic trap number; unknown names
        /// return 0, the same as COLDSTART, so only ValidateItemConfig's check through
        /// GetTrapGeneralType rejects them.
        /// </summary>
        private int GetTrapSpecificType(string trapType)
        {
            string sType = trapType.ToUpper();

            if (sType == "LINKDOWN")
            {
                return 2;
            }
            if (sType == "LINKUP")
            {
                return 3;
            }
            if (sType == "AUTHFAIL")
            {
                return 4;
            }
            if (sType == "WARMSTART")
            {
                return 1;
            }
            if (sType == "COLDSTART")
            {
                return 0;
            }
            if (sType == "SPECIFIC")
            {
                // 6 is the SNMPv1 enterprise-specific generic type.
                return 6;
            }
            return 0;
        }

        /// <summary>
        /// Maps a trap name to the standard SNMPv2 notification OID, or to the caller's trapOid for
        /// SPECIFIC; returning null marks the name as unknown, which ValidateItemConfig and
        /// ProcessTrapArrived use as their validity test.
        /// </summary>
        private string GetTrapGeneralType(string trapType, string trapOid)
        {
            string sType = trapType.ToUpper();
            if (sType == "COLDSTART")
            {
                return "1.3.6.1.6.3.1.1.5.1";
            }
            if (sType == "WARMSTART")
            {
                return "1.3.6.1.6.3.1.1.5.2";
            }
            if (sType == "LINKDOWN")
            {
                return "1.3.6.1.6.3.1.1.5.3";
            }
            if (sType == "LINKUP")
            {
                return "1.3.6.1.6.3.1.1.5.4";
            }
            if (sType == "AUTHFAIL")
            {
                return "1.3.6.1.6.3.1.1.5.5";
            }
            if (sType == "SPECIFIC")
            {
                return trapOid;
            }

            return null;
        }

        /// <summary>
        /// Picks the SNMP type from item.Type, case-insensitively, and parses the value's string
        /// form; a value that does not parse throws and is caught by the calling write or trap
        /// path.
        /// </summary>
        private AsnType GetSnmpDataType(DriverItem item, object itemValue)
        {
            string sType = item.Type.ToUpper();
            switch (sType)
            {
                case "INT":
                    return new Integer32(itemValue.ToString());
                case "STRING":
                    return new OctetString(itemValue.ToString());
                case "OCTETSTRING":
                    return new OctetString(itemValue.ToString());
                case "OCTETSTRINGHEX":
                    return new OctetString(HexToBytes(itemValue.ToString()));
                case "IPADDRESS":
                    return new IpAddress(itemValue.ToString());
                case "COUNTER32":
                    return new Counter32(itemValue.ToString());
                case "GAUGE":
                    return new Gauge32(itemValue.ToString());
                case "TIMETICKS":
                    return new TimeTicks(itemValue.ToString());
                case "OPAQUE":
                    return new Opaque(itemValue.ToString());
                case "OID":
                    return new Oid(itemValue.ToString());
                case "COUNTER64":
                    return new Counter64(itemValue.ToString());
                case "UINT":
                    return new UInteger32(itemValue.ToString());
            }

            // Unknown or empty type names fall back to an octet string of the value's text.
            return new OctetString(itemValue.ToString());
        }

        /// <summary>
        /// Strips every non-hex character and pairs the rest; for example "0A:1b-FF" becomes
        /// "0A1bFF" and then bytes 0x0A, 0x1B, 0xFF, while an odd digit count drops the last digit,
        /// so "ABC" gives the single byte 0xAB.
        /// </summary>
        private static byte[] HexToBytes(string text)
        {
            string hex = new string(text.Where(Uri.IsHexDigit).ToArray());
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// Returns the first IPv4 address that DNS lists for this host, or the loopback address
        /// when there is none; v1 traps use it as their agent address.
        /// </summary>
        public string GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            return "127.0.0.1";
        }

        /// <summary>
        /// Runs on the background task started by Connect; it owns the socket it creates and closes
        /// it in finally, while mTrapSocket lets Release close it from another thread to unblock
        /// ReceiveFrom.
        /// </summary>
        private void Listen()
        {
            byte[] ByteArray;
            int Length;

            //Open a socket at the defined trap port.
            Socket sock = null;
            try
            {
                sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                mTrapSocket = sock;

                //Obtain a list of listeners.
                var skListeners = IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners();
                // The port is checked against active UDP listeners first, so a port already taken
                // is logged clearly instead of failing in Bind; the early return still closes the
                // socket in finally.
                if (skListeners.Any(p => p.Port == mConfig.PortTrapReceiver))
                {
                    var strError = $"Snmp - Trap Receiver port '{mConfig.PortTrapReceiver}' is already in use. Please change it or free that port.";
                    SendLogEvent?.Invoke(LogType.ERROR, strError);
                    return;
                }

                //Initialize and bind the End-point.
                EndPoint endPoint = new IPEndPoint(IPAddress.Any, mConfig.PortTrapReceiver);
                sock.Bind(endPoint);

                // No receive timeout
                sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 0);

                //Start the listener.
                while (mRun)
                {
                    //Initialize the buffer.
                    ByteArray = new byte[16384];

                    // ReceiveFrom overwrites this with the sending endpoint, which is used only in
                    // log messages.
                    EndPoint sender = new IPEndPoint(IPAddress.Any, 0);

                    try
                    {
                        //Received a message...
                        Length = sock.ReceiveFrom(ByteArray, ref sender);
                    }
                    catch (ObjectDisposedException)
                    {
                        //-The socket was closed on release.
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Other receive errors, such as the one raised when Release closes the
                        // socket during a blocked call, set Length to -1 so the loop re-checks
                        // mRun and stops once it has been cleared.
                        Console.WriteLine("Exception {0}", ex.Message);
                        Length = -1;
                    }

                    // Only the first Length bytes of the 16384-byte buffer belong to the datagram,
                    // so Length is passed on with the buffer.
                    if (Length > 0)
                    {
                        //-Parse the received data (unpack into an 'Pdu' object).
                        ProcessTrapArrived(ByteArray, Length, sender);
                    }
                }
            }
            catch (Exception)
            {
                //-Something wrong happened on socket creation.
            }
            finally
            {
                sock?.Close();
            }
        }

        /// <summary>
        /// Matches one received datagram against every registered trap item; a matching item has
        /// its Values replaced and ReadFinishEvent raised, and an exception for one item is logged
        /// and the loop moves on to the next.
        /// </summary>
        void ProcessTrapArrived(byte[] ByteArray, int Length, EndPoint sender)
        {
            if (mTrapItems == null)
            {
                return;
            }

            //-Let's unpack the trap to get the full trap OID.
            Int32 version = SnmpPacket.GetProtocolVersion(ByteArray, Length);

            //-Check all trap items we want to receive...
            foreach (DriverItem item in mTrapItems)
            {
                try
                {
                    // GetProtocolVersion yields 0 only for SNMPv1; every other value is decoded as
                    // an SNMPv2 packet.
                    if (version == 0) //SNMPv1 Packet.
                    {
                        if (item.Version != "v1")
                        {
                            continue;
                        }

                        //-Load the packet.
                        SnmpV1TrapPacket trapPacket = new SnmpV1TrapPacket();
                        trapPacket.decode(ByteArray, Length);

                        // Check if this trap packet is arrived from the same Ip address as our configuration.
                        if (!trapPacket.Pdu.AgentAddress.ToString().Equals(mConfig.Ip))
                        {
                            continue;
                        }

                        // Check the community.
                        if (!trapPacket.Community.Equals(mConfig.ReadCommunity))
                        {
                            continue;
                        }

                        //First look the type of Specific Trap 
                        int specificTrapType = GetTrapSpecificType(item.TrapType);
                        // The item's type is matched against the packet's generic trap number, so
                        // two v1 items differ only by TrapType, not by TrapOid.
                        if (!specificTrapType.Equals(trapPacket.Pdu.Generic))
                        {
                            continue;
                        }

                        string msg = string.Format("Snmp - A '{0}' trap received from '{1}'", item.TrapType, sender.ToString());
                        SendLogEvent?.Invoke(LogType.DEBUG, msg);

                        //Send the odering trap data.
                        foreach (Vb valueBind in trapPacket.Pdu.VbList)
                        {
                            // Only bindings whose OID equals item.Oid update the item; if none
                            // match, the event is still raised with the item's previous Values and
                            // Status.
                            if (valueBind.Oid.ToString().Equals(item.Oid))
                            {
                                item.Values = new List<object>() { valueBind.Value.ToString() };
                                item.Status = (int)ReturnValues.Ok;
                            }
                        }

                        //-Notify
                        ReadFinishEvent?.Invoke(item);
                    }
                    else //SNMPv2 Packet.
                    {
                        // Items declared as "v1" ignore v2 packets, just as non-v1 items ignore v1
                        // packets above.
                        if (item.Version == "v1")
                        {
                            continue;
                        }

                        //-Load the packet.
                        SnmpV2Packet trapPacket = new SnmpV2Packet();
                        trapPacket.decode(ByteArray, Length);

                        // SNMPv2 packets that are not traps, such as GET responses arriving on
                        // this port, are skipped with a debug message.
                        if (trapPacket.Pdu.Type != PduType.V2Trap)
                        {
                            SendLogEvent?.Invoke(LogType.DEBUG, "Snmp - A trap packet received as SNMPv2 but it isn't SNMPv2 trap");
                            continue;
                        }

                        // Cross the trapType and trapOid defined on item.
                        string globalTrapType = GetTrapGeneralType(item.TrapType, item.TrapOid);
                        if (globalTrapType == null)
                        {
                            continue;
                        }

                        //If it matches the general type, look the OID
                        if (trapPacket.Pdu.TrapObjectID == null || globalTrapType != trapPacket.Pdu.TrapObjectID.ToString())
                        {
                            continue;
                        }

                        string msg = string.Format("Snmp - A '{0}' trap received from '{1}'", item.TrapType, sender.ToString());
                        SendLogEvent?.Invoke(LogType.DEBUG, msg);

                        // Check the community.
                        if (!trapPacket.Community.Equals(mConfig.ReadCommunity))
                        {
                            continue;
                        }

                        //Send the odering trap data.
                        foreach (Vb valueBind in trapPacket.Pdu.VbList)
                        {
                            // The item's Oid may be written with or without a leading dot; both
                            // ".1.3.6.1.2.1.1.3.0" and "1.3.6.1.2.1.1.3.0" match a binding for
                            // 1.3.6.1.2.1.1.3.0.
                            if (valueBind.Oid.ToString().Equals(item.Oid) || ("." + valueBind.Oid.ToString()).Equals(item.Oid))
                            {
                                item.Values = new List<object>() { valueBind.Value.ToString() };
                                item.Status = (int)ReturnValues.Ok;
                            }
                        }

                        //-Notify
                        ReadFinishEvent?.Invoke(item);
                    }
                }
                catch (Exception e)
                {
                    SendLogEvent?.Invoke(LogType.DEBUG, "Snmp - An exception while received a SNMPv2 trap package: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Marks a failed item by setting its Status and clearing its Values, then raises the read
        /// or write event depending on isRead so listeners always hear about the failure.
        /// </summary>
        private void UpdateItemStatus(DriverItem item, int status, bool isRead)
        {
            if (item == null)
            {
                return;
            }

            item.Status = status;
            item.Values = null;

            //-Notify
            if (isRead)
            {
                ReadFinishEvent?.Invoke(item);
            }
            else
            {
                WriteFinishEvent?.Invoke(item);
            }
        }
    }
}
