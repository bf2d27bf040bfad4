namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// Severity of a Data Exchange validation issue. Info is the zero value, the one a new issue
    /// starts with.
    /// </summary>
    public enum DataExchangeValidationSeverity
    {
        Info,
        Warning,
        Error
    }
}
