using System;

namespace DorvaRex
{
    /// <summary>
    /// Connection settings of the Siemens-TIA driver: the PLC's address, the connection type
    /// ("HMI", "ES", "Other" or "DL"), the timeout in seconds, and where the symbols come from
    /// ("PLC" or "TIA Project" with the project's path; ForceDonwloadPoints fetches them again
    /// even when a cached symbols file exists).
    /// </summary>
    public class Configuration
    {
        private string _ip;
        public string IP
        {
            get { return _ip; }
            set { _ip = value; }
        }

        private string _conn_type;
        public string ConnType
        {
            get { return _conn_type; }
            set { _conn_type = value; }
        }

        private int _timeout;
        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }

        private string _get_symbols;
        public string GetSymbols
        {
            get { return _get_symbols; }
            set { _get_symbols = value; }
        }

        private string _tia_project_path;
        public string TiaProjectPath
        {
            get { return _tia_project_path; }
            set { _tia_project_path = value; }
        }

        private bool _force_download_points;
        public bool ForceDonwloadPoints
        {
            get { return _force_download_points; }
            set { _force_download_points = value; }
        }
    }
}
