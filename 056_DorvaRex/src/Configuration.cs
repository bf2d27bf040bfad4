/*
 * Holds the SNMP driver's connection settings as plain read-write properties, each backed by its
 * own private field; every setter stores the value exactly as given, with no checks, conversion or
 * defaults applied here.
 */
using System;

namespace DorvaRex
{
    /// <summary>
    /// Connection settings of the SNMP driver: the agent's address and port, the ports traps are
    /// received on and sent to, the communities of reads, writes and traps, and the SNMPv3
    /// passwords.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// A string; the setter neither parses nor checks it as an address.
        /// </summary>
        private string _ip;
        public string Ip
        {
            get { return _ip; }
            set { _ip = value; }
        }

        /// <summary>
        /// No range check: zero, negative or above-65535 values are stored as given.
        /// </summary>
        private int _port;
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        /// <summary>
        /// Separate from Port and PortTrapSender, so the agent, incoming traps and outgoing traps
        /// can each use their own port.
        /// </summary>
        private int _port_trap_receiver;
        public int PortTrapReceiver
        {
            get { return _port_trap_receiver; }
            set { _port_trap_receiver = value; }
        }

        private int _port_trap_sender;
        public int PortTrapSender
        {
            get { return _port_trap_sender; }
            set { _port_trap_sender = value; }
        }

        /// <summary>
        /// The three communities are independent; none falls back to another when null or empty.
        /// </summary>
        private string _read_community;
        public string ReadCommunity
        {
            get { return _read_community; }
            set { _read_community = value; }
        }

        private string _write_community;
        public string WriteCommunity
        {
            get { return _write_community; }
            set { _write_community = value; }
        }

        private string _trap_community;
        public string TrapCommunity
        {
            get { return _trap_community; }
            set { _trap_community = value; }
        }

        /// <summary>
        /// The SNMPv3 passwords are held as plain strings, with no length or content check.
        /// </summary>
        private string _auth_password;
        public string AuthPassword
        {
            get { return _auth_password; }
            set { _auth_password = value; }
        }

        private string _priv_password;
        public string PrivPassword
        {
            get { return _priv_password; }
            set { _priv_password = value; }
        }
    }
}
