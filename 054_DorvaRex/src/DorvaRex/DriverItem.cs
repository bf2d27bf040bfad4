using System;
using System.Collections.Generic;

namespace DorvaRex
{
    /// <summary>
    /// One PLC variable by its symbolic address ("Blocks.DB1.x" or "Tags.Motor"), with the host
    /// type name found in the symbols, the values read or to write and a status.
    /// </summary>
    public class DriverItem
    {
        private string _address;
        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }

        private string _sv_type;
        public string SVType
        {
            get { return _sv_type; }
            set { _sv_type = value; }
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
