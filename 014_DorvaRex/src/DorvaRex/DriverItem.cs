using System;
using System.Collections.Generic;

namespace DorvaRex
{
    /// <summary>
    /// One MELSEC point: device area (Io: "D", "M", "X", "SD" ...), address ("100" or "100.3"
    /// for a bit of a word), data type ("Bit", "Signed Word", "Unsigned DWord", "Float",
    /// "String" ...), number of elements (characters for a string), the values read or to write,
    /// and a status.
    /// </summary>
    public class DriverItem
    {
        private string _io;
        public string Io
        {
            get { return _io; }
            set { _io = value; }
        }

        private string _address;
        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }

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
