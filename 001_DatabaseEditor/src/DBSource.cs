namespace DatabaseEditor
{
    /// <summary>
    /// The kind of database a document's connection string reaches, as chosen in the connection dialog.
    /// </summary>
    public enum DBSource
    {
        Access,
        Odbc,
        Oracle,
        SqlServer,
        SqlServerFile,
        Unspecified,
        PostgresSQL
    }
}
