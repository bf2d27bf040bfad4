namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// One finding of a Data Exchange settings check. Severity starts as Info, the texts as "".
    /// </summary>
    public class DataExchangeValidationIssue
    {
        public DataExchangeValidationSeverity Severity { get; set; }

        public string Code { get; set; } = "";

        public string OperationCode { get; set; } = "";

        public string ConnectionName { get; set; } = "";

        public string Message { get; set; } = "";
    }
}
