using System.Collections.Generic;
using System.Linq;
using LibUA.Core;

namespace LibUA
{
    public partial class SVClientUaWrapper
    {
        /// <summary>
        /// The values of several nodes in one request, in the order of the list (041's tag
        /// integration reads the items of its grid so); null when the request fails.
        /// </summary>
        public DataValue[] Read(List<NodeId> nodeIds)
        {
            DataValue[] results;
            lock (sync)
            {
                if (client == null)
                    return null;
                statusCode = client.Read(nodeIds.Select(nodeId => new ReadValueId(nodeId, NodeAttribute.Value)).ToArray(), out results);
            }
            return results;
        }
    }
}
