using ConfigSuite;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using static Kernel.ProjectInfo.ConnectedViewers;

namespace Kernel.ProjectInfo
{
    public class ConnectedViewers
    {
        private readonly List<ConnectedViewer> _connectedViewers;

        public ConnectedViewers()
        {
            _connectedViewers = [];
        }

        public bool ContainsKey(string viewer)
        {
            foreach (var connectionInfo in _connectedViewers)
            {
                if (connectionInfo.Viewer == viewer)
                {
                    return true;
                }
            }
            return false;
        }

        public void Remove(string viewer)
        {
            ConnectedViewer connection = null;
            foreach (var connectionInfo in _connectedViewers)
            {
                if (connectionInfo.Viewer == viewer)
                {
                    connection = connectionInfo;
                }
            }

            if (connection is null)
            {
                return;
            }

            _connectedViewers.Remove(connection);
        }

        public ConnectedViewer GetConnectedViewer(string viewer)
        {
            ConnectedViewer result = null;
            foreach (var connection in _connectedViewers)
            {
                if (connection.Viewer == viewer)
                {
                    result = connection;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Retorna lista de ids que possuem timeout
        /// </summary>
        public List<string> GetTimeoutedViews()
        {
            var ids = new List<string>();

            foreach (var connection in _connectedViewers)
            {
                if (connection.Timeout())
                {
                    ids.Add(connection.Viewer);
                }
            }
            return ids;
        }

        public int Count()
        {
            return _connectedViewers.Count();
        }

        public void Add(string id, bool isWeb, string ip)
        {
            _connectedViewers.Add(new()
            {
                ConnectionTime = DateTime.Now,
                IsWeb = isWeb,
                LastPingTime = DateTime.Now,
                Viewer = id,
                Ip = ip,
            });
        }

        public List<string> GetConnectedViewers(bool formatted)
        {
            var output = new List<string>();
            foreach (var connection in _connectedViewers)
            {
                var jsonObject = new JsonObject
                {
                    { "IsWeb", connection.IsWeb }
                };

                if (connection.IsWeb)
                {
                    jsonObject.Add("Ip", connection.Viewer);
                }
                else
                {
                    jsonObject.Add("Ip", connection.Ip);
                    jsonObject.Add("Id", connection.Viewer);
                }

                jsonObject.Add("Connection Time", connection.ConnectionTime.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture));
                jsonObject.Add("Last Ping Time", connection.LastPingTime.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture));

                output.Add(formatted ? jsonObject.ToString() : jsonObject.ToJsonString());
            }
            return output;
        }

        public List<string> GetViewersIdByIp(string ip)
        {
            List<string> results = [];
            if (string.IsNullOrEmpty(ip))
            {
                return results;
            }

            if (_connectedViewers != null)
            {
                foreach (var connection in _connectedViewers)
                {
                    if (!string.IsNullOrEmpty(connection.Ip) && connection.Ip.Equals(ip, StringComparison.OrdinalIgnoreCase))
                    {
                        results.Add(connection.Viewer);
                    }
                }
            }

            return results;
        }

        public int DisconnectWebByIp(string ip)
        {
            int numberOfRemovedConnections = 0;

            if (_connectedViewers is null)
            {
                return 0;
            }

            numberOfRemovedConnections += RemoveByIp(ip);


#if DEBUG
            numberOfRemovedConnections += RemoveByIp("127.0.0.1");

            numberOfRemovedConnections += RemoveByIp("localhost");
#endif

            if (NetworkHelper.LocalIPAddress == ip)
            {
                numberOfRemovedConnections += RemoveByIp("127.0.0.1");
            }

            return numberOfRemovedConnections;
        }

        private int RemoveByIp(string ip)
        {
            return _connectedViewers.RemoveAll(v =>
            {
                if (string.IsNullOrEmpty(v.Viewer))
                {
                    return false;
                }

                if (v.IsWeb)
                {
                    return v.Viewer.Equals(ip, StringComparison.OrdinalIgnoreCase);
                }

                return false;
            });
        }
    }
}
