namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// One write permission rule as the broker evaluates it. "*" in ConnectionName matches every
    /// connection; NamespacePattern is "*", a path, a path followed by "/*" (the path and
    /// everything below it), or a pattern with "*" standing for any text.
    /// </summary>
    public class DataExchangeWriteAclRule
    {
        public bool Enabled { get; set; } = true;

        public string ConnectionName { get; set; } = "*";

        public string NamespacePattern { get; set; } = "*";

        public bool AllowWrite { get; set; }

        public string Description { get; set; } = "";
    }
}
