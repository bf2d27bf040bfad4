/*
 * Holds the address and port of a master together with the project it belongs to, as a plain
 * mutable record. The parameterless constructor leaves the project null and the port zero, but
 * sets the address to an empty string so MasterIP starts non-null.
 */
namespace Kernel.ProjectInfo
{
    public class MasterInfo
    {
        private ProjectInfo _projInfo;

        private string _masterIP;

        private int _masterPort;

        public MasterInfo()
        {
            _masterIP = "";
        }

        /// <summary>
        /// No checks are made, so a null address or any port value is stored exactly as given.
        /// </summary>
        public MasterInfo(ProjectInfo projectInfo, string masterIP, int masterPort)
        {
            _masterIP = "";
            _projInfo = projectInfo;
            _masterIP = masterIP;
            _masterPort = masterPort;
        }

        public ProjectInfo ProjInfo
        {
            get
            {
                return _projInfo;
            }
            set
            {
                _projInfo = value;
            }
        }

        public string MasterIP
        {
            get
            {
                return _masterIP;
            }
            set
            {
                _masterIP = value;
            }
        }

        public int MasterPort
        {
            get
            {
                return _masterPort;
            }
            set
            {
                _masterPort = value;
            }
        }
    }
}
