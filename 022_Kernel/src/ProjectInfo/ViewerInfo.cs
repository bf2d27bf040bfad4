/*
 * Describes one connected viewer: whether it is a web client, its ID and IP address, and its
 * connection and last-ping times. The times are kept as strings without parsing. FromJson builds
 * an instance from JSON with System.Text.Json through the public parameterless constructor and
 * property setters.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Kernel.ProjectInfo
{
    public class ViewerInfo
    {
        private bool _isWeb;

        private string _id;

        private string _ip;

        private string _connectionTime;

        private string _lastPingTime;

        public bool IsWeb
        {
            get
            {
                return _isWeb;
            }
            set
            {
                _isWeb = value;
            }
        }

        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public string Ip
        {
            get
            {
                return _ip;
            }
            set
            {
                _ip = value;
            }
        }

        /// <summary>
        /// This property and LastPingTime map to JSON names containing a space, for example
        /// {"Connection Time": "..."}. The other properties use their C# names, which the default
        /// options match case-sensitively.
        /// </summary>
        [JsonPropertyName("Connection Time")]
        public string ConnectionTime
        {
            get
            {
                return _connectionTime;
            }
            set
            {
                _connectionTime = value;
            }
        }

        [JsonPropertyName("Last Ping Time")]
        public string LastPingTime
        {
            get
            {
                return _lastPingTime;
            }
            set
            {
                _lastPingTime = value;
            }
        }

        /// <summary>
        /// This returns null for the JSON literal null and throws JsonException on malformed input.
        /// A null argument throws ArgumentNullException.
        /// </summary>
        public static ViewerInfo FromJson(string json)
        {
            return JsonSerializer.Deserialize<ViewerInfo>(json);
        }

        public ViewerInfo()
        {
        }
    }
}
