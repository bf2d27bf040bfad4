namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// What to browse in a connection's namespace: a path prefix, a scope and text filters.
    /// </summary>
    public class DataExchangeBrowseRequest
    {
        public string ConnectionName { get; set; } = "";

        public string BrowseScope { get; set; } = "";

        public string PathPrefix { get; set; } = "";

        public string SearchText { get; set; } = "";

        public string GroupFilter { get; set; } = "";

        public string NodeFilter { get; set; } = "";

        public string DeviceFilter { get; set; } = "";
    }
}
