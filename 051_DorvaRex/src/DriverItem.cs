using System;
using System.Collections.Generic;

namespace DorvaRex
{
    /// <summary>
    /// One point of a Schneider controller: its %M address ("%MW100", "%M5"), its controller
    /// type (INT, DINT, WORD, DWORD, REAL, BOOL, EBOOL, STRING), the host type it maps to
    /// (SVType), the number of elements, the values read or to write, and a status. The Runtime
    /// copies it onto an item of the Modbus driver.
    /// </summary>
    public class DriverItem
    {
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

        private string _sv_type;
        public string SVType
        {
            get { return _sv_type; }
            set { _sv_type = value; }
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
