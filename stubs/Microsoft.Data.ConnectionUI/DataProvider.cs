// Stands in for Microsoft.Data.ConnectionUI: a data provider (the client library a connection
// string is written for) and the connection-string keywords the dialog offers for it.
using System.Collections.Generic;

namespace Microsoft.Data.ConnectionUI
{
    public class DataProvider
    {
        public static DataProvider SqlDataProvider { get; } = new DataProvider(
            "System.Data.SqlClient", ".NET Framework Data Provider for SQL Server", false,
            new Keyword("Data Source"), new Keyword("Initial Catalog"), new Keyword("Integrated Security", "True"),
            new Keyword("User ID"), new Keyword("Password"));

        public static DataProvider OracleDataProvider { get; } = new DataProvider(
            "Oracle.ManagedDataAccess.Client", "Oracle Data Provider for .NET", false,
            new Keyword("Data Source"), new Keyword("User Id"), new Keyword("Password"));

        public static DataProvider OleDBDataProvider { get; } = new DataProvider(
            "System.Data.OleDb", ".NET Framework Data Provider for OLE DB", false,
            new Keyword("Provider"), new Keyword("Data Source"), new Keyword("User ID"), new Keyword("Password"));

        public static DataProvider OdbcDataProvider { get; } = new DataProvider(
            "System.Data.Odbc", ".NET Framework Data Provider for ODBC", true,
            new Keyword("Dsn"), new Keyword("Driver"), new Keyword("Uid"), new Keyword("Pwd"));

        public static DataProvider MySQLDataProvider { get; } = new DataProvider(
            "MySQL", "MySQL Data Provider", false,
            new Keyword("Server"), new Keyword("Port", "3306"), new Keyword("Database"), new Keyword("User ID"),
            new Keyword("Password"));

        public static DataProvider PostgresSQLDataProvider { get; } = new DataProvider(
            "PostgresSQL", "PostgreSQL Data Provider", false,
            new Keyword("Host"), new Keyword("Port", "5432"), new Keyword("Database"), new Keyword("Username"),
            new Keyword("Password"));

        internal static readonly DataProvider[] All =
        {
            SqlDataProvider, OracleDataProvider, OleDBDataProvider, OdbcDataProvider, MySQLDataProvider,
            PostgresSQLDataProvider
        };

        private DataProvider(string name, string displayName, bool useOdbcRules, params Keyword[] keywords)
        {
            Name = name;
            DisplayName = displayName;
            UseOdbcRules = useOdbcRules;
            Keywords = keywords;
        }

        /// <summary>
        /// The invariant name of the provider, which callers store and compare.
        /// </summary>
        public string Name { get; }

        public string DisplayName { get; }

        /// <summary>
        /// ODBC connection strings quote values with braces instead of quotes.
        /// </summary>
        internal bool UseOdbcRules { get; }

        /// <summary>
        /// The keywords offered when no data source gives its own.
        /// </summary>
        internal IReadOnlyList<Keyword> Keywords { get; }

        public override string ToString()
        {
            return DisplayName;
        }
    }

    /// <summary>
    /// A connection-string keyword offered in the dialog, with the value it starts with.
    /// </summary>
    internal sealed class Keyword
    {
        public Keyword(string name, string defaultValue = "")
        {
            Name = name;
            DefaultValue = defaultValue;
        }

        public string Name { get; }

        public string DefaultValue { get; }
    }
}
