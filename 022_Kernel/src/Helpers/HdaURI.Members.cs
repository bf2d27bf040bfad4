namespace Kernel.Helpers
{
    public partial class HdaURI
    {
        /// <summary>
        /// Separates the request fields inside the item: '-', as the OPC HDA client editor writes them
        /// (OPCHDAView.CreateCommUri) and it and the engine read the tag's field (OPCHDAView's
        /// ReloadTagsAndSerialization, OPCHDAEngine.OnEvent: field 9).
        /// </summary>
        private const char CHAR_PROPERTIES_SEPARATION = '-';
    }
}
