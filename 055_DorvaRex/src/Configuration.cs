using System;

namespace DorvaRex
{
    /// <summary>
    /// Connection settings of the S7CommPlus driver: the PLC's address, the user and password of
    /// the PLC's access protection and the timeout in milliseconds.
    /// </summary>
    public class Configuration
    {
        private string _ip;
        public string IP
        {
            get { return _ip; }
            set { _ip = value; }
        }

        private string _user;
        public string User
        {
            get { return _user; }
            set { _user = value; }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        private int _timeout;
        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }
    }
}
