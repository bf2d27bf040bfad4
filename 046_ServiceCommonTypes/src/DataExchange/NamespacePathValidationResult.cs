namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// Outcome of NamespacePathValidator.Validate. NormalizedPath holds the path in the form
    /// NormalizePath gives; ErrorMessage is "" for a valid path.
    /// </summary>
    public class NamespacePathValidationResult
    {
        public bool IsValid { get; set; }

        public string NormalizedPath { get; set; } = "";

        public string ErrorMessage { get; set; } = "";
    }
}
