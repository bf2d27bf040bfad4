/*
 * Lists tables, creates commands and runs SQL text on the document's database connection, opening
 * it on demand through OpenConnection and closing it through CloseConnection when a step fails.
 * Execute gets its command from GetCommand and can rewrite a SELECT so that only the result's
 * columns come back. Catalog and Erro store the last failing catalog and error message in
 * auxiliaryText and auxiliaryName, which Execute compares against so the same failure is not
 * logged again and again.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Xml.Serialization;
 
using Npgsql;

using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Logic;
using System.Text.RegularExpressions;
using Kernel.Messages;

namespace DatabaseEditor
{
    public partial class DBDocument : Editors.AbstractDocument, Kernel.Tag.IReferencedObject, Kernel.Helpers.IDriverAsDeviceDocument
    {
        /// <summary>
        /// Returns the table names sorted, or an empty array if the connection cannot be opened, is
        /// not a DbConnection, or the schema query throws, which also closes the connection.
        /// </summary>
        public string[] Tables
        {
            get
            {
                if (!OpenConnection()) {
                    return new string[0];
                }

                if (!(connection is DbConnection)) {
                    return new string[0];
                }

                try {
                    DataTable schema;
                    string[] restrictions;
                    // Each array is a positional filter for the provider's Tables schema
                    // collection, where null leaves that position unfiltered; PostgreSQL fixes the
                    // second position to "public" and MySQL fixes it to the current database name.
                    switch (SelectedProvider) {
                        case DBProvider.SqlClient:
                            restrictions = new string[] { null, null, null, "BASE TABLE" };
                            break;
                        case DBProvider.OracleClient:
                            restrictions = new string[] { null, null };
                            break;
                        case DBProvider.Odbc:
                            restrictions = new string[] { null, null, null };
                            break;
                        case DBProvider.PostgresSQL:
                            restrictions = new string[] { null, "public", null, null };
                            break;
                        case DBProvider.MySQL:
                            restrictions = new string[] { null, connection.Database, null, "BASE TABLE" };
                            break;
                        case DBProvider.OleDB:
                        default:
                            restrictions = new string[] { null, null, null, "TABLE" };
                            break;
                    }

                    // OLE DB connections are queried through GetOleDbSchemaTable with the Tables
                    // schema GUID instead of GetSchema.
                    if (connection is System.Data.OleDb.OleDbConnection) {
                        schema = ((System.Data.OleDb.OleDbConnection)connection).GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, restrictions);
                    }
                    else {
                        schema = ((DbConnection)connection).GetSchema("Tables", restrictions);
                    }

                    var names = new string[schema.Rows.Count];
                    for (int i = 0; i < schema.Rows.Count; i++) names[i] = schema.Rows[i]["TABLE_NAME"]?.ToString();
                    Array.Sort(names);

                    return names;

                } catch(Exception ex) {
                    CloseConnection();
                    Kernel.Helpers.Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(ex, Name));
                    return new string[0];
                }
            }
        }

        /// <summary>
        /// Returns null when the connection cannot be opened or CreateCommand throws; a throw also
        /// closes the connection and is logged.
        /// </summary>
        public IDbCommand GetCommand()
        {
            IDbCommand command = null;

            if (!OpenConnection()) return null;

            try {
                command = connection.CreateCommand();
            } catch (Exception ex) {
                CloseConnection();
                Kernel.Helpers.Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(ex, Name));
                command = null;
            }

            return command;
        }

        public string Catalog
        {
            get { return auxiliaryText; }
            set { auxiliaryText = value; }
        }

        public string Erro
        {
            get { return auxiliaryName; }
            set { auxiliaryName = value; }
        }

        /// <summary>
        /// Returns an open reader, or null for a null query, a missing command or any exception;
        /// the caller must close the returned reader.
        /// </summary>
        public IDataReader Execute(string str, string cat = null, bool onlySchema = false)
        {
            IDataReader ret = null;
            IDbCommand command = null;

            if (str == null) return null;

            try {
                command = GetCommand();
                if (command != null) {
                    // With SqlClient or an ODBC SQL Server driver, "select a from t" becomes
                    // "SELECT TOP 0 a from t". Access gets TOP 1, and any other source has " limit
                    // 0" appended. The pattern is anchored at the start, so text not beginning
                    // with select is left unchanged in the TOP cases.
                    if (onlySchema) {
                        if (command is System.Data.SqlClient.SqlCommand || IsSqlServerDriver()) {
                            str = Regex.Replace(str, @"(?i)^select\s+", "SELECT TOP 0 ", RegexOptions.IgnoreCase);
                        }
                        else if (selectedSource == DBSource.Access) {
                            str = Regex.Replace(str, @"(?i)^select\s+", "SELECT TOP 1 ", RegexOptions.IgnoreCase);
                        }
                        else {
                            str += " limit 0";
                        }
                    }

                    command.CommandText = str;

                    ret = command.ExecuteReader();
                }
            }
            catch (Exception ex) {
                // Logs only when the catalog or message differs from the last recorded failure,
                // then records the new pair.
                if (cat != Catalog || auxiliaryName != ex.Message) {
                    Kernel.Helpers.Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(ex, Name));
                }

                Catalog = cat;
                Erro = ex.Message;
                ret = null;

                var ex_ = ex as PostgresException;

                // For this PostgreSQL state the connection stays open, and every other failure
                // closes it.
                if (ex_ == null || ex_.SqlState != "42P01") { // relation does not exist
                    CloseConnection();
                }
            }

            // The command is disposed on both paths, while the reader already returned is left
            // open.
            if (command != null) {
                command.Dispose();
            }

            return ret;
        }

        bool IsSqlServerDriver()
        {
            return IsOdbcDriver("SQLSRV") || IsOdbcDriver("msodbcsql");
        }

        bool IsOdbcDriver(string driverName)
        {
            System.Data.Odbc.OdbcConnection con = null;

            // An empty name matches any ODBC connection, whatever its driver.
            if (string.IsNullOrEmpty(driverName)) return connection is System.Data.Odbc.OdbcConnection;
            con = connection as System.Data.Odbc.OdbcConnection;
            if (con != null) {
                // Case-sensitive substring test on the ODBC driver file name.
                return con.Driver.Contains(driverName);
            }

            return false;
        }

        /// <summary>
        /// Errors are logged, not rethrown; if Close throws, the connection field keeps its value
        /// and the second status update is skipped.
        /// </summary>
        public void CloseConnection(bool disposeTimer = false)
        {
            try {
                UpdateStatusTag(2, 0);

                // Passing true also drops the timeoutCounter reference.
                if (disposeTimer) timeoutCounter = null;

                if (connection != null) connection.Close();

                connection = null;

                UpdateStatusTag(-1, 0);
            } catch (Exception ex) {
                Kernel.Helpers.Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(ex, Name));
            }
        }
    }
}
