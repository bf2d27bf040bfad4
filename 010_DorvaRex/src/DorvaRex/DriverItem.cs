using System;
using System.Collections.Generic;

namespace DorvaRex
{
    /// <summary>
    /// One line of the TxRx sequence: what is sent or received (Tx_Rx), its data type and byte
    /// length, its place in the sequence (Order), the values received or to send, and a status.
    /// </summary>
    public class DriverItem
    {
        private int _order;
        public int Order
        {
            get { return _order; }
            set { _order = value; }
        }

        /// <summary>
        /// "Tx(Send)" or "Rx(Receive)".
        /// </summary>
        private string _tx_rx;
        public string Tx_Rx
        {
            get { return _tx_rx; }
            set { _tx_rx = value; }
        }

        /// <summary>
        /// "Byte(8 bits)", "Int16(16 bits)", "Int32(32 bits)", "Int64(64 bits)", "String(x Bytes)"
        /// or "String(ASCII)".
        /// </summary>
        private string _type;
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        private int _length;
        public int Length
        {
            get { return _length; }
            set { _length = value; }
        }

        private List<Object> _values;
        public List<Object> Values
        {
            get { return _values; }
            set { _values = value; }
        }

        private int _status;
        public int Status
        {
            get { return _status; }
            set { _status = value; }
        }
    }
}
