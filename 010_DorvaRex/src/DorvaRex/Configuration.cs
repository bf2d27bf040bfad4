using System;

namespace DorvaRex
{
    /// <summary>
    /// Connection settings of the TxRx driver: Type picks "TCP/IP", "UDP" or "Serial"; Ip and
    /// Port serve the first two, the serial fields the last.
    /// </summary>
    public class Configuration
    {
        private string _type;
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        private string _ip;
        public string Ip
        {
            get { return _ip; }
            set { _ip = value; }
        }

        private int _port;
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        /// <summary>
        /// Milliseconds for receive and send; zero or less means 10000.
        /// </summary>
        private int _timeout;
        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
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

        private int _data_bits;
        public int DataBits
        {
            get { return _data_bits; }
            set { _data_bits = value; }
        }

        private string _stop_bits;
        public string StopBits
        {
            get { return _stop_bits; }
            set { _stop_bits = value; }
        }

        private string _parity;
        public string Parity
        {
            get { return _parity; }
            set { _parity = value; }
        }

        private string _rts_control;
        public string RtsControl
        {
            get { return _rts_control; }
            set { _rts_control = value; }
        }
    }
}
