using System;

namespace DorvaRex
{
    /// <summary>
    /// Connection settings of the MELSEC driver: Type "TCP/IP" or "UDP", Frame "MC1E", "MC3E" or
    /// "MC4E".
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

        private string _type;
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        private string _frame;
        public string Frame
        {
            get { return _frame; }
            set { _frame = value; }
        }
    }
}
