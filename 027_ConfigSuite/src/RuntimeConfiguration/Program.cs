using System;
using System.Net;

namespace ConfigSuite.RuntimeConfiguration
{
    /// <summary>
    /// What kind of program this process is (studio, runtime, viewer, data watcher) and where its
    /// server is. The programs set the flags at start.
    /// </summary>
    public static class Program
    {
        /// <summary>Held while a process is started or stopped by the program.</summary>
        public static readonly object _processLock = new object();

        /// <summary>Held while the tags document is read or written.</summary>
        public static readonly object _tagDocLocker = new object();

        /// <summary>Identifies this process to the servers it connects to.</summary>
        public static readonly string ProcessGuid = Guid.NewGuid().ToString();

        /// <summary>True in the runtime, the viewer and the data watcher; false in the studio.</summary>
        public static bool IsRuntime;

        /// <summary>True when the tags come from a server reached over the network (viewer, data watcher).</summary>
        public static bool IsRemote;

        /// <summary>True in the data watcher.</summary>
        public static bool IsDatawatcher;

        /// <summary>True in a viewer started by the runtime on the same machine.</summary>
        public static bool ViewerOpenedByRuntime;

        /// <summary>Asks the running viewers to stop.</summary>
        public static bool StopViewer;

        /// <summary>Asks the graphics threads to end.</summary>
        public static bool AbortAllGraphicsThreads;

        /// <summary>Address of the server the viewer or data watcher connects to.</summary>
        public static string RemoteIP = "127.0.0.1";

        /// <summary>Port of the server the viewer or data watcher connects to.</summary>
        public static int RemotePort;

        /// <summary>True in a viewer: a remote runtime client that is not the data watcher.</summary>
        public static bool IsViewer
        {
            get { return IsRuntime && IsRemote && !IsDatawatcher; }
        }

        /// <summary>True in a viewer whose server is on another machine.</summary>
        public static bool IsRemoteViewer
        {
            get { return IsViewer && !IsLocal; }
        }

        /// <summary>True when the server address names this machine.</summary>
        public static bool IsLocal
        {
            get
            {
                string ip = RemoteIP;
                if (string.IsNullOrEmpty(ip) || string.Equals(ip, "localhost", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(ip, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                    return true;
                IPAddress address;
                return IPAddress.TryParse(ip, out address) && IPAddress.IsLoopback(address);
            }
        }
    }
}
