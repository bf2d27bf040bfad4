namespace DatabaseEditor
{
    /// <summary>
    /// The client library a database document connects through (DBDocument.Provider names it).
    /// </summary>
    public enum DBProvider
    {
        OleDB,
        Odbc,
        OracleClient,
        SqlClient,
        PostgresSQL,
        MySQL
    }
}
