/*
 * Holds seven connection settings as plain get/set properties with no checks; their names and
 * types match the Modbus driver's Configuration, and an unset instance holds null strings and
 * zeros.
 */
using System;

namespace DorvaRex
{
    /// <summary>
    /// Connection settings; Connect copies each of them by name onto the Modbus driver's
    /// Configuration, so they carry the same names and types.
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
        /// Stored as a byte, so a unit id above 255 cannot be held here.
        /// </summary>
        private byte _slave_id;
        public byte SlaveId
        {
            get { return _slave_id; }
            set { _slave_id = value; }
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

        private string _byte_swap;
        public string ByteSwap
        {
            get { return _byte_swap; }
            set { _byte_swap = value; }
        }

        /// <summary>
        /// Nothing here replaces a zero or negative value, so BlockSize stays 0 until it is set.
        /// </summary>
        private int _block_size;
        public int BlockSize
        {
            get { return _block_size; }
            set { _block_size = value; }
        }
    }
}
