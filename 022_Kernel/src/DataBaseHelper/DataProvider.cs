/*
 * Builds an unopened IDbConnection from a provider name and a connection string. The names for
 * Oracle, MySQL and PostgresSQL create driver connections directly. Any other name goes through
 * GetDbProviderFactory, which registers a factory the first time one of four known invariant names
 * is asked for. Other names get no factory, and the code then falls back to an OleDbConnection.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using MyLibrary = Oracle.ManagedDataAccess.Client;
using MyLibrary2 = Npgsql;
using System.Data.SqlClient;
using System.Security;
using System.Runtime.InteropServices;
using MySqlConnector;

namespace Kernel.DataBaseHelper
{
    public class DataProvider
    {
        public static IDbConnection GetDbConnection(string providerName, string connString)
        {
            DbProviderFactory factory = null;
            IDbConnection dbConn = null;
            // Names are compared exactly and case-sensitively, so "mysql" does not match "MySQL".
            // providerName must not be null.
            if (providerName.Equals("Oracle.ManagedDataAccess.Client"))
            {
                dbConn = new MyLibrary.OracleConnection(connString);
            }
            else if (providerName.Equals("MySQL"))
            {
                dbConn = new MySqlConnection(connString);
            }
            else if (providerName.Equals("PostgresSQL"))
            {
                dbConn = new Npgsql.NpgsqlConnection(connString);
            }
            else
            {
                // For example, "System.Data.Odbc" reaches this point, and its connection comes
                // from the factory registered on demand.
                factory = GetDbProviderFactory(providerName);
                if (factory != null)
                {
                    dbConn = factory.CreateConnection();
                    dbConn.ConnectionString = connString;
                }
                // An unknown name such as "Foo" gets a null factory, so it ends up as an OleDb
                // connection.
                if (dbConn == null)
                {
                    dbConn = new OleDbConnection(connString);
                }
            }
            return dbConn;
        }

        /// <summary>
        /// Metodo necesario para RASP PI ya que no soporta algunos tipos de satos.
        /// </summary>
        public static DbProviderFactory GetDbProviderFactory(string providerName)
        {
            DbProviderFactory dbf = null;

            // A name that is already registered, here or elsewhere, returns at once.
            if (DbProviderFactories.TryGetFactory(providerName, out dbf))
                return dbf;

            switch (providerName)
            {
                case "System.Data.SqlClient":
                    DbProviderFactories.RegisterFactory("System.Data.SqlClient", SqlClientFactory.Instance);
                    DbProviderFactories.TryGetFactory(providerName, out dbf);
                    break;
                case "Oracle.ManagedDataAccess.Client":
                    DbProviderFactories.RegisterFactory("Oracle.ManagedDataAccess.Client", Oracle.ManagedDataAccess.Client.OracleClientFactory.Instance);
                    DbProviderFactories.TryGetFactory(providerName, out dbf);
                    break;
                case "System.Data.OleDb":
                    // On Linux, OleDb throws NotImplementedException to the caller instead of
                    // returning null, so GetDbConnection does not fall back to OleDb either.
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                        throw new NotImplementedException(string.Format(StringTable.NotImplemented_Linux, "OLEDB provider"));
                    DbProviderFactories.RegisterFactory("System.Data.OleDb", OleDbFactory.Instance);
                    DbProviderFactories.TryGetFactory(providerName, out dbf);
                    break;
                case "System.Data.Odbc":
                    DbProviderFactories.RegisterFactory("System.Data.Odbc", OdbcFactory.Instance);
                    DbProviderFactories.TryGetFactory(providerName, out dbf);
                    break;
                // Unlisted names leave dbf null.
                default:
                    break;
            }
            return dbf;
        }
    }
}
