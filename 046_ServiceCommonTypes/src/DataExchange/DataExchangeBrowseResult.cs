using System.Collections.Generic;

namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// The nodes a namespace browse found, or the error that stopped it, with diagnostic lines.
    /// </summary>
    public class DataExchangeBrowseResult
    {
        public bool Success { get; set; }

        public string ErrorMessage { get; set; } = "";

        public IReadOnlyList<NamespaceNodeMetadata> Nodes { get; set; } = new List<NamespaceNodeMetadata>();

        public List<string> Diagnostics { get; set; } = new List<string>();
    }
}
