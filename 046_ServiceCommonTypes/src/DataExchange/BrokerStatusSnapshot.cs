using System.Collections.Generic;

namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// The state of a broker at one moment: whether it is connected, its throughput and the state of each connection.
    /// </summary>
    public class BrokerStatusSnapshot
    {
        public bool Connected { get; set; }

        public int RemoteTagCount { get; set; }

        public long TotalPublishValues { get; set; }

        public long TotalSnapshotValues { get; set; }

        public double PublishValuesPerSecond { get; set; }

        public double SnapshotValuesPerSecond { get; set; }

        public double AverageLatencyMs { get; set; }

        public List<DataExchangeConnectionStatusSnapshot> Connections { get; set; } = new List<DataExchangeConnectionStatusSnapshot>();

        public List<string> Diagnostics { get; set; } = new List<string>();
    }
}
