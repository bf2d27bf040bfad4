/*
 * Holds driver settings as plain properties: the network endpoint, device identity, serial-line
 * settings, timeout and retry counts, the network number and the limits for multi-property
 * requests. Each setter stores its value as given, with no range or null checks.
 */
using System;

namespace DorvaRex
{
    public class Configuration
    {
        internal static Configuration instance;

        private string _ip;
        public string Ip
        {
            get { return _ip; }
            set { _ip = value; }
        }

        private int _port;
        /// <summary>
        /// This class does not check the range, but error code 12 in Errors gives 1 to 65535 as the
        /// valid range for a port.
        /// </summary>
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        private UInt32 _device_id;
        public UInt32 DeviceId
        {
            get { return _device_id; }
            set { _device_id = value; }
        }

        private int _device_instance;
        public int DeviceInstance
        {
            get { return _device_instance; }
            set { _device_instance = value; }
        }

        private string _driver_type;
        /// <summary>
        /// The public name Type is backed by the field _driver_type, so the names differ between
        /// the property and its field.
        /// </summary>
        public string Type
        {
            get { return _driver_type; }
            set { _driver_type = value; }
        }


        private string _serial_port;
        public string SerialPort
        {
            get { return _serial_port; }
            set { _serial_port = value; }
        }

        private int _baud_rate;
        public int BaudRate
        {
            get { return _baud_rate; }
            set { _baud_rate = value; }
        }

        /// <summary>
        /// The type is a signed 16-bit value, so the range is -32768 to 32767.
        /// </summary>
        private short _source_address;
        public short SourceAddress
        {
            get { return _source_address; }
            set { _source_address = value; }
        }

        private byte _max_master;
        public byte MaxMaster
        {
            get { return _max_master; }
            set { _max_master = value; }
        }

        private byte _max_info_frames;
        public byte MaxInfoFrames
        {
            get { return _max_info_frames; }
            set { _max_info_frames = value; }
        }

        private byte _mac;
        public byte MAC
        {
            get { return _mac; }
            set { _mac = value; }
        }

        private int _timeout;
        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }

        private int _retries;
        public int Retries
        {
            get { return _retries; }
            set { _retries = value; }
        }

        private UInt16 _network;
        /// <summary>
        /// This is an unsigned 16-bit value, so the range is 0 to 65535.
        /// </summary>
        public UInt16 Network
        {
            get { return _network; }
            set { _network = value; }
        }

        private bool _multi_prop;
        /// <summary>
        /// MultiProp is a flag, and MaxProps below holds a count; error code 7 in Errors refers to
        /// an invalid max-properties-per-request setting.
        /// </summary>
        public bool MultiProp
        {
            get { return _multi_prop; }
            set { _multi_prop = value; }
        }

        private int _max_props;
        public int MaxProps
        {
            get { return _max_props; }
            set { _max_props = value; }
        }

    }

}
