using System;
using System.Collections.Generic;

namespace DorvaRex
{
    /// <summary>
    /// One SNMP point: the OID read (Get) or written (Set) with the SNMP version ("v1", "v2" or
    /// "v3") and the value type to write ("Int", "String", "IpAddress", "Counter32", ...); or, with
    /// Trap set, a trap of TrapType ("ColdStart", "LinkDown", ..., "Specific" with TrapOid) that is
    /// received (read) or sent (written). Holds the values read or to write and a status.
    /// </summary>
    public class DriverItem
    {
        private string _oid;
        public string Oid
        {
            get { return _oid; }
            set { _oid = value; }
        }

        private string _version;
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        private string _type;
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        private bool _trap;
        public bool Trap
        {
            get { return _trap; }
            set { _trap = value; }
        }

        private string _trap_type;
        public string TrapType
        {
            get { return _trap_type; }
            set { _trap_type = value; }
        }

        private string _trap_oid;
        public string TrapOid
        {
            get { return _trap_oid; }
            set { _trap_oid = value; }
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
