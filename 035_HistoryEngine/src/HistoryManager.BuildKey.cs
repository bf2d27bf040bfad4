namespace HistoryEngine;

public partial class HistoryManager {
    private sealed partial class KeyBuilder {
        /**<summary>Builds the history storage key for the given tag name.</summary>*/
        internal string BuildKey(string tagName) {
            // Key is "hist_", the normalized tag name, "_", then Suffix; equal normalized names
            // share a key prefix.
            return "hist_" + HistoryManager.NormalizeTagName(tagName) + "_" + Suffix;
        }
    }
}
