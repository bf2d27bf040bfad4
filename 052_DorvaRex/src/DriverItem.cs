using System;
using System.Collections.Generic;

namespace DorvaRex
{
    /// <summary>
    /// One MQTT point: the topic it is read from (subscribed) or written to (published), with the
    /// QoS and retain flag of those messages, the values read or to write and a status.
    /// </summary>
    public class DriverItem
    {
        private string _topic;
        public string Topic
        {
            get { return _topic; }
            set { _topic = value; }
        }

        private byte _qos;
        public byte QoS
        {
            get { return _qos; }
            set { _qos = value; }
        }

        private bool _retain;
        public bool Retain
        {
            get { return _retain; }
            set { _retain = value; }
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
