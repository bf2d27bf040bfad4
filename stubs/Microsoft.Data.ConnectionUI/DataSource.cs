// Stands in for Microsoft.Data.ConnectionUI: a data source (a kind of database) and the
// providers that can reach it; the first provider is its default.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Data.ConnectionUI
{
    public class DataSource
    {
        public static DataSource SqlDataSource { get; } = new DataSource(
            "MicrosoftSqlServer", "Microsoft SQL Server",
            new[] { DataProvider.SqlDataProvider, DataProvider.OleDBDataProvider, DataProvider.OdbcDataProvider });

        public static DataSource SqlFileDataSource { get; } = new DataSource(
            "MicrosoftSqlServerFile", "Microsoft SQL Server Database File",
            new[] { DataProvider.SqlDataProvider },
            new Keyword("Data Source", @".\SQLEXPRESS"), new Keyword("AttachDbFilename"),
            new Keyword("Integrated Security", "True"), new Keyword("User Instance", "True"));

        public static DataSource AccessDataSource { get; } = new DataSource(
            "MicrosoftAccess", "Microsoft Access Database File",
            new[] { DataProvider.OleDBDataProvider },
            new Keyword("Provider", "Microsoft.ACE.OLEDB.12.0"), new Keyword("Data Source"), new Keyword("User ID"),
            new Keyword("Jet OLEDB:Database Password"));

        public static DataSource OracleDataSource { get; } = new DataSource(
            "Oracle", "Oracle Database",
            new[] { DataProvider.OracleDataProvider, DataProvider.OleDBDataProvider, DataProvider.OdbcDataProvider });

        public static DataSource OdbcDataSource { get; } = new DataSource(
            "OdbcDsn", "Microsoft ODBC Data Source",
            new[] { DataProvider.OdbcDataProvider },
            new Keyword("Dsn"), new Keyword("Uid"), new Keyword("Pwd"));

        public static DataSource PostgresDataSourceSQL { get; } = new DataSource(
            "PostgresSQL", "PostgreSQL",
            new[] { DataProvider.PostgresSQLDataProvider, DataProvider.OdbcDataProvider });

        public static DataSource MySQLDataSource { get; } = new DataSource(
            "MySQL", "MySQL",
            new[] { DataProvider.MySQLDataProvider, DataProvider.OdbcDataProvider });

        /// <summary>
        /// The named sources, in the order the dialog lists them.
        /// </summary>
        internal static readonly DataSource[] Named =
        {
            SqlDataSource, SqlFileDataSource, AccessDataSource, OracleDataSource, OdbcDataSource,
            PostgresDataSourceSQL, MySQLDataSource
        };

        private readonly Keyword[] keywords;

        private DataSource(string name, string displayName, IList<DataProvider> providers, params Keyword[] keywords)
        {
            Name = name;
            DisplayName = displayName;
            Providers = providers.ToList();
            this.keywords = keywords;
        }

        /// <summary>
        /// A source with no name that any provider can reach: the connection string is written
        /// for the provider alone.
        /// </summary>
        public static DataSource CreateUnspecified()
        {
            return new DataSource(null, "<other>", DataProvider.All);
        }

        /// <summary>
        /// The name callers store and compare; null for the unspecified source.
        /// </summary>
        public string Name { get; }

        public string DisplayName { get; }

        internal IReadOnlyList<DataProvider> Providers { get; }

        internal DataProvider DefaultProvider
        {
            get { return Providers[0]; }
        }

        /// <summary>
        /// The keywords offered for this source with the given provider: the source's own with its
        /// default provider, else the provider's.
        /// </summary>
        internal IReadOnlyList<Keyword> GetKeywords(DataProvider provider)
        {
            if (keywords.Length > 0 && provider == DefaultProvider)
                return keywords;
            return provider.Keywords;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
