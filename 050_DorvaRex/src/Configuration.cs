using System;

namespace DorvaRex
{
    /// <summary>
    /// Connection settings of the Modbus TCP driver.
    /// </summary>
    public class Configuration
    {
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
        /// The unit (slave) id put in every request.
        /// </summary>
        private byte _slave_id;
        public byte SlaveId
        {
            get { return _slave_id; }
            set { _slave_id = value; }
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

        private int _retries;
        public int Retries
        {
            get { return _retries; }
            set { _retries = value; }
        }

        /// <summary>
        /// Word and byte order of 32-bit values, as the Converters read it ("big-endian",
        /// "little-endian", with "swap" to swap the bytes of each word).
        /// </summary>
        private string _byte_swap;
        public string ByteSwap
        {
            get { return _byte_swap; }
            set { _byte_swap = value; }
        }

        /// <summary>
        /// Registers per read request; zero or less keeps the Memory default.
        /// </summary>
        private int _block_size;
        public int BlockSize
        {
            get { return _block_size; }
            set { _block_size = value; }
        }
    }
}
