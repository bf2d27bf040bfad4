/*
 * Describes one data item by an object name, an instance number and a property name, with a list
 * of values of any type and an integer status.
 */
using System;
using System.Collections.Generic;

namespace DorvaRex
{
    public class DriverItem
    {
        internal static DriverItem instance;

        private string _obj;
        public string Object
        {
            get { return _obj; }
            set { _obj = value; }
        }

        private UInt32 _instance;
        public UInt32 Instance
        {
            get { return _instance; }
            set { _instance = value; }
        }

        private string _prop;
        public string Property
        {
            get { return _prop; }
            set { _prop = value; }
        }

        private List<Object> _values;
        /// <summary>
        /// No list is created here, so Values stays null until a list is assigned.
        /// </summary>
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

        public bool IsSystemParameters
        {
            // The comparison is exact and case-sensitive, and a null Object gives false.
            get { return this.Object == "System_Parameters"; }
        }
    }
}
