namespace DatabaseEditor
{
    /// <summary>
    /// The values a query writes to the document's read and write status tags
    /// (DBDocument.UpdateStatusTag types 1 and 2): 0 when the statement ran, a negative code for its
    /// fault, as the connection status (type 0) takes 0 when open and -1 after a failure.
    /// </summary>
    public static class StatusCodes
    {
        public const int OK = 0;
        public const int ERROR_QUERYING_DATABASE = -1;
        public const int KEY_NOT_FOUND = -2;
        public const int ERROR_STATEMENT_QUERYING_DATABASE = -3;
    }
}
