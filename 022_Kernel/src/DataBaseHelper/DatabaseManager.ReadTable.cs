/*
 * Reads table schemas and free query results through the shared _dbConnection, adapting SQL text
 * and placeholders to the provider named by _storagePath and the dataSource string. Each read
 * follows the same order: TryConnect, one one-second wait and a second look at IsConnected, then a
 * lock on the connection string while one command and reader run, with exceptions logged and
 * whatever was collected so far returned. ReadTable by table name builds a SELECT, quoting the
 * name for most providers, and hands it to the query-string ReadTable, which turns Access double
 * quotes into brackets and formats date and tick columns with the configured date and time
 * formats. The remaining helpers build parameter placeholders, column definitions and the default
 * history columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Data.Odbc;
using System.Data.OleDb;
using MySqlConnector;
using Npgsql;
using System.Globalization;

namespace Kernel.DataBaseHelper
{
    public partial class DatabaseManager
    {
        /// <summary>
        /// Scans the configured connections for an exact key match and returns the fifth entry of
        /// its parameter list; with no match the result is an empty string. The matched list must
        /// hold at least five entries, or the index throws.
        /// </summary>
        public static string GetSuffixDatabaseConnection(string connection)
        {
            foreach (string s in ConfigSuite.ProjectSettings.ProjectSettingsHandler.DataBaseConnections.Keys)
            {
                if (s == connection)
                {
                    List<string> parameters;
                    if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.DataBaseConnections.TryGetValue(s, out parameters))
                    {
                        return parameters[4];
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Oracle binds by name with ':', ODBC and MySQL use the positional '?', and every other
        /// provider gets '@'.
        /// </summary>
        private string GetParamPrefix()
        {
            if (_storagePath == "Oracle.ManagedDataAccess.Client")
            {
                return ":";
            }
            else if (_storagePath == "System.Data.Odbc")
            {
                return "?";
            }
            else if (_storagePath == "MySQL")
            {
                return "?";
            }
            else
            {
                return "@";
            }
        }

        private string GetTableColumnPrefix(string columnName)
        {
            if (_storagePath == "Oracle.ManagedDataAccess.Client")
            {
                return ":" + columnName;
            }
            else if (_storagePath == "System.Data.Odbc")
            {
                return "?";
            }
            else if (_storagePath == "MySQL")
            {
                return "?";
            }
            else if (dataSource != "MicrosoftAccess")
            {
                return "@" + columnName;
            }
            else
            {
                return "[" + columnName + "]";
            }
        }

        /// <summary>
        /// A null table name is bound as an empty string; the cast to object lets the ?? operands
        /// share one type.
        /// </summary>
        private static void AddTableNameParameter(IDbCommand command, string parameterName, string tableName)
        {
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = parameterName;
            parameter.Value = (object)tableName ?? string.Empty;
            command.Parameters.Add(parameter);
        }

        /// <summary>
        /// Maps each column name to a type name. On Access and non-SQL-Server ODBC the query
        /// returns at most one row and the names come from the reader's schema table, whose
        /// DataType gives .NET type names such as "System.Int32"; elsewhere the catalog query
        /// returns the database's own type names. A duplicate name makes Add throw, which ends the
        /// read with a partial dictionary.
        /// </summary>
        public Dictionary<string, string> GetColumnsName(string tableName)
        {
            Dictionary<string, string> columnsName = new();

            TryConnect(_connectionString, _storagePath);

            if (!IsConnected)
            {
                Thread.Sleep(1000);
            }

            if (IsConnected)
            {
                IDbCommand readCommand = null;
                IDataReader readDataReader = null;

                try
                {
                    if (_dbConnection is object)
                    {
                        lock (_dbConnection.ConnectionString)
                        {
                            readCommand = _dbConnection.CreateCommand();

                            // Oracle and Access are told apart by the dataSource string, while
                            // ODBC is detected from the concrete command type.
                            bool isAccess = (dataSource == "MicrosoftAccess");
                            bool isOracle = (dataSource == "Oracle");
                            bool isOdbc = (readCommand is OdbcCommand);
                            // ODBC and OleDb bind positionally with '?', so the parameter's
                            // "@tableName" name does not matter there; other providers match it by
                            // name.
                            string parameterMark = (isOdbc || readCommand is OleDbCommand) ? "?" : "@tableName";
                            if (isOdbc && !IsOdbcSqlServer())
                            {
                                readCommand.CommandText = string.Format("SELECT * FROM {0} LIMIT 0", tableName); //MySql
                            }
                            else if (isAccess)
                            {
                                readCommand.CommandText = string.Format("SELECT TOP 1 * FROM {0}", tableName);
                            }
                            else if (isOracle)
                            {
                                // LOWER on both sides makes the Oracle catalog lookup ignore the
                                // case of the stored table name.
                                readCommand.CommandText = "SELECT COLUMN_NAME, DATA_TYPE FROM USER_TAB_COLUMNS WHERE LOWER(TABLE_NAME) = LOWER(:tableName)";
                                AddTableNameParameter(readCommand, "tableName", tableName);
                            }
                            else
                            {
                                readCommand.CommandText = string.Format("SELECT COLUMN_NAME, DATA_TYPE FROM INFORMATION_SCHEMA.COLUMNS WHERE LOWER(TABLE_NAME) = LOWER({0})", parameterMark);
                                AddTableNameParameter(readCommand, "@tableName", tableName);
                            }

                            readDataReader = readCommand.ExecuteReader();
                            // This test has to match the one that picked the query, because only
                            // those branches ran a row-less SELECT whose schema table carries the
                            // columns.
                            if (isAccess || (isOdbc && !IsOdbcSqlServer()))
                            {
                                DataTable schemaTable = readDataReader.GetSchemaTable();
                                if (schemaTable != null)
                                {
                                    for (int i = 0, n = schemaTable.Rows.Count; i < n; i++)
                                    {
                                        columnsName.Add(schemaTable.Rows[i]["ColumnName"].ToString(), schemaTable.Rows[i]["DataType"].ToString());
                                    }
                                }
                            }
                            else
                            {
                                // Catalog queries return one row per column: name in field 0, type
                                // in field 1.
                                while (readDataReader.Read())
                                {
                                    columnsName.Add(readDataReader.GetString(0), readDataReader.GetString(1));
                                }
                            }

                            readDataReader.Dispose();
                            readCommand.Dispose();
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors are logged and the columns gathered before the failure are returned,
                    // so an empty or partial dictionary looks the same as a real result.
                    LogException(e);
                }
                finally
                {
                    if (readDataReader != null)
                    {
                        readDataReader.Close();
                        readDataReader.Dispose();
                    }

                    if (readCommand != null)
                    {
                        readCommand.Dispose();
                    }
                }
            }

            return columnsName;
        }

        /// <summary>
        /// Same lookup as GetColumnsName, but each name maps to its zero-based position taken from
        /// the count at insertion: columns id, tag, ts become 0, 1, 2.
        /// </summary>
        public Dictionary<string, int> GetColumnsNameOrderByPostion(string tableName)
        {
            Dictionary<string, int> columnsName = new();

            TryConnect(_connectionString, _storagePath);

            if (!IsConnected)
            {
                Thread.Sleep(1000);
            }

            if (IsConnected)
            {
                IDbCommand readCommand = null;
                IDataReader readDataReader = null;

                try
                {
                    if (_dbConnection is object)
                    {
                        lock (_dbConnection.ConnectionString)
                        {
                            readCommand = _dbConnection.CreateCommand();
                            bool isAccess = (dataSource == "MicrosoftAccess");
                            bool isOracle = (dataSource == "Oracle");
                            bool isOdbc = (readCommand is OdbcCommand);
                            string parameterMark = (isOdbc || readCommand is OleDbCommand) ? "?" : "@tableName";
                            if (isOdbc && !IsOdbcSqlServer())
                            {
                                readCommand.CommandText = string.Format("SELECT * FROM {0} LIMIT 0", tableName); //MySql			 
                            }
                            else if (isAccess)
                            {
                                readCommand.CommandText = string.Format("SELECT TOP 1 * FROM {0}", tableName);
                            }
                            else if (isOracle)
                            {
                                // ORDER BY COLUMN_ID here and ORDINAL_POSITION below give
                                // declaration order; the schema-table path relies on the row order
                                // of the schema table.
                                readCommand.CommandText = "SELECT COLUMN_NAME FROM USER_TAB_COLUMNS WHERE LOWER(TABLE_NAME) = LOWER(:tableName) ORDER BY COLUMN_ID";
                                AddTableNameParameter(readCommand, "tableName", tableName);
                            }
                            else
                            {
                                readCommand.CommandText = string.Format("SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE LOWER(TABLE_NAME) = LOWER({0}) ORDER BY ORDINAL_POSITION", parameterMark);
                                AddTableNameParameter(readCommand, "@tableName", tableName);
                            }

                            readDataReader = readCommand.ExecuteReader();
                            if (isAccess || (isOdbc && !IsOdbcSqlServer()))
                            {
                                DataTable schemaTable = readDataReader.GetSchemaTable();
                                if (schemaTable != null)
                                {
                                    for (int i = 0, n = schemaTable.Rows.Count; i < n; i++)
                                    {
                                        columnsName.Add(schemaTable.Rows[i]["ColumnName"].ToString(), columnsName.Count);
                                    }
                                }
                            }
                            else
                            {
                                while (readDataReader.Read())
                                {
                                    columnsName.Add(readDataReader.GetString(0), columnsName.Count);
                                }
                            }

                            readDataReader.Dispose();
                            readCommand.Dispose();
                        }
                    }
                }
                catch (Exception e)
                {
                    LogException(e);
                }
                finally
                {
                    if (readDataReader != null)
                    {
                        readDataReader.Close();
                        readDataReader.Dispose();
                        readDataReader = null;
                    }
                    if (readCommand != null)
                    {
                        readCommand.Dispose();
                        readCommand = null;
                    }

                }
            }

            return columnsName;
        }

        /// <summary>
        /// Rewrites double-quoted identifiers into Access brackets, alternating open and close:
        /// SELECT "a" FROM "t" becomes SELECT [a] FROM [t]. A quote right after a backslash is left
        /// as it is. Null, empty and one-character input is returned unchanged, and a non-string
        /// argument makes the cast throw.
        /// </summary>
        private static string FormatMicrosoftAccessQueryQuotes(object queryAccess)
        {
            if (string.IsNullOrEmpty((string)queryAccess) || ((string)queryAccess).Length == 1)
            {
                return (string)queryAccess;
            }

            char[] chars = ((string)queryAccess).ToCharArray();
            char lastChar = chars[0];
            bool bracesOpen = lastChar == '"';
            if (bracesOpen)
            {
                chars[0] = '[';
            }

            for (int i = 1; i < chars.Length; i++)
            {
                char c = chars[i];
                // lastChar holds the original character, not the rewritten one, so the backslash
                // test looks at the input text.
                if (c == '\"' && lastChar != '\\')
                {
                    chars[i] = bracesOpen ? ']' : '[';
                    bracesOpen = !bracesOpen;
                }

                lastChar = c;
            }

            return new string(chars);
        }


        /// <summary>
        /// Runs the query as given and returns every row as a list of values. The column bound is
        /// inclusive: maxColumns 2 reads columns 0, 1 and 2 when the result has that many.
        /// </summary>
        public List<List<object>> ReadTable(string queryString, int maxColumns, bool formatDateTime = false, string dateTimeFields = "")
        {
            if (dataSource == "MicrosoftAccess")
            {
                queryString = FormatMicrosoftAccessQueryQuotes(queryString);
            }

            List<List<object>> table = new();

            TryConnect(_connectionString, _storagePath);

            if (!IsConnected)
            {
                Thread.Sleep(1000);
            }

            if (IsConnected)
            {
                IDbCommand readCommand = null;
                IDataReader readDataReader = null;

                if (_dbConnection is object)
                {
                    lock (_dbConnection.ConnectionString)
                    {
                        try
                        {
                            CultureInfo ci = Thread.CurrentThread.CurrentCulture;

                            if (formatDateTime &&
                                        ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator.IndexOf("tt", 0,
                                            ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator.Length) != -1)
                            {
                                // Configs Brasileiras estavam quebrando o sistema pois utilizavam 24h para o campo "HH:mm:ss.fff" e o TimeFormat setava AM e PM
                                // Com o CultureInfo ptBR, o formatador de hora não alterava o 13h para 1PM e lançava um Exception
                                ci = CultureInfo.CreateSpecificCulture("en-US");
                            }

                            readCommand = _dbConnection.CreateCommand();
                            readCommand.CommandText = queryString;
                            readDataReader = readCommand.ExecuteReader();

                            while (readDataReader.Read())
                            {
                                List<object> readerRow = new();
                                // Both limits apply, so a result narrower than maxColumns+1 gives
                                // shorter rows without error.
                                for (int i = 0; i < readDataReader.FieldCount && i <= maxColumns; i++)
                                {
                                    var value = readDataReader.GetValue(i);

                                    // dateTimeFields is a comma-separated list of zero-based
                                    // column indexes such as "1,3"; an empty string splits to one
                                    // empty entry and matches no column. DateTime values are
                                    // converted to local time before formatting with DateFormat
                                    // plus TimeFormat in the chosen culture.
                                    if ((formatDateTime ||
                                                dateTimeFields.Split(',').Contains(i.ToString())) && value is DateTime)
                                    {
                                        var time = (DateTime)value;
                                        time = time.ToLocalTime();
                                        value = time.ToString(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat + " " +
                                            ConfigSuite.ProjectSettings.ProjectSettingsHandler.TimeFormat, ci);
                                    }
                                    else if (queryString.Contains(" FROM audit_") && i == 4 ||
                                                         dateTimeFields.Split(',').Contains(i.ToString()))//ts em ticks
                                    {
                                        long ticks;
                                        // A value that does not parse as a long, such as DBNull
                                        // whose text is empty, stays as read.
                                        if (long.TryParse(value.ToString(), out ticks))
                                        {
                                            var time = new DateTime(ticks);
                                            time = time.ToLocalTime();
                                            value = time.ToString(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat + " " +
                                                ConfigSuite.ProjectSettings.ProjectSettingsHandler.TimeFormat, ci);
                                        }
                                    }

                                    readerRow.Add(value);
                                }

                                table.Add(readerRow);
                            }
                        }
                        catch (Exception e)
                        {
                            // A failure mid-read leaves the rows added so far in the returned
                            // table.
                            LogException(e);
                        }
                        finally
                        {
                            if (readDataReader != null)
                            {
                                readDataReader.Close();
                                readDataReader.Dispose();
                                readDataReader = null;
                            }
                            if (readCommand != null)
                            {
                                readCommand.Dispose();
                                readCommand = null;
                            }

                        }
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Assembles SELECT columns FROM table filter orderBy and runs it through the query-string
        /// overload with default date handling. For example ("hist", "id,ts", "id &gt; 5", 3, "ts")
        /// on PostgreSQL gives SELECT id,ts FROM "hist"  WHERE id &gt; 5 ORDER BY ts. Columns,
        /// filter and orderBy are put into the SQL text as given.
        /// </summary>
        public List<List<object>> ReadTable(string tableName, string columns, string filter, int maxColumns, string orderBy = "")
        {
            // A null table name yields an empty table without touching the connection.
            if (tableName is null)
            {
                return new List<List<object>>();
            }

            if (!string.IsNullOrEmpty(filter))
            {
                filter = " WHERE " + filter;
            }

            if (!string.IsNullOrEmpty(orderBy))
            {
                orderBy = "ORDER BY " + orderBy;
            }

            // Null or empty columns select every column.
            if (string.IsNullOrEmpty(columns))
            {
                columns = "*";
            }

            if (dataSource != "MicrosoftAccess" && !IsOdbcMySql() && !IsOracle)
            {
                // Aspas duplas para corrigir erro de escrita que gera maiúsculas em comandos de SELECT
                if (!tableName.StartsWith("\""))
                {
                    tableName = "\"" + tableName;
                }
                if (!tableName.EndsWith("\""))
                {
                    tableName = tableName + "\"";
                }
            }

            var query = string.Format("SELECT {0} FROM {1} {2} {3}", columns, tableName, filter, orderBy);
            return ReadTable(query, maxColumns);
        }

        /// <summary>
        /// Quotes the first word after the first FROM, matched in any case. Single quotes at either
        /// end become double quotes and a missing quote is added, so SELECT * FROM hist WHERE x
        /// becomes SELECT * FROM "hist" WHERE x and 'hist' becomes "hist". Without FROM the query
        /// comes back unchanged.
        /// </summary>
        public string UpdateTableNameFreeQuery(string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                return "";
            }

            // Access and ODBC MySQL get the query untouched, since their identifiers are not
            // double-quoted here.
            if (dataSource == "MicrosoftAccess" || IsOdbcMySql())
            {
                return query;
            }

            // Splitting on single spaces leaves empty entries for repeated spaces; they are
            // skipped here and rejoined, so the original spacing survives.
            string[] words = query.Split(' ');
            bool fromFound = false;
            string checkValue;
            char[] chars;
            bool quotationOpen;
            bool quotationClose;
            string newTableName;

            for (int i = 0; i < words.Length; i++)
            {
                checkValue = words[i];

                if (string.IsNullOrEmpty(checkValue))
                {
                    continue;
                }

                if (fromFound)
                {
                    chars = checkValue.ToCharArray();
                    quotationOpen = false;
                    quotationClose = false;

                    if (chars[0] != '"')
                    {
                        if (chars[0] == '\'')
                        {
                            chars[0] = '"';
                        }
                        else
                        {
                            quotationOpen = true;
                        }
                    }

                    if (chars[chars.Length - 1] != '"')
                    {
                        if (chars[chars.Length - 1] == '\'')
                        {
                            chars[chars.Length - 1] = '"';
                        }
                        else
                        {
                            quotationClose = true;
                        }
                    }

                    newTableName = new string(chars);

                    if (quotationOpen)
                    {
                        newTableName = "\"" + newTableName;
                    }

                    if (quotationClose)
                    {
                        newTableName += "\"";
                    }

                    words[i] = newTableName;
                    // Only one word is rewritten; any later FROM, as in a join or subquery, is
                    // left as written.
                    break;
                }

                if (checkValue.ToUpper().Trim() == "FROM")
                {
                    fromFound = true;
                }
            }

            return String.Join(' ', words);
        }

        /// <summary>
        /// Default value columns: tagValue as text, quality as integer and ts as a decimal column
        /// holding ticks, with tsFormatted appended only when a formatted timestamp is also saved.
        /// </summary>
        public List<DataBaseItems> GetDefaultDataBaseItems(bool saveTsFormatted)
        {
            List<DataBaseItems> items = new();

            DataBaseItems tagValueDBI = new("tagValue", null, "VARCHAR", DbType.String, false, false);
            DataBaseItems qualityDBI = new("quality", null, "INTEGER", DbType.Int32, false, false);
            DataBaseItems tsDBI = new("ts", null, "DECIMAL", DbType.Decimal, false, false);

            items.Add(tagValueDBI);
            items.Add(qualityDBI);
            items.Add(tsDBI);

            if (saveTsFormatted)
            {
                DataBaseItems tsFormattedDBI = new("tsFormatted", null, "VARCHAR", DbType.String, false, false);
                items.Add(tsFormattedDBI);
            }

            return items;
        }

        /// <summary>
        /// The Task argument is not read; the call only clears _connectionError.
        /// </summary>
        private void ResetConnectionParams(Task task)
        {
            _connectionError = null;
        }

        /// <summary>
        /// Builds one column definition as the escaped column name, a space, and the provider type
        /// mapped from ColumnType.
        /// </summary>
        private string GetColumnDefinitionKeyType(DataBaseItems columnData)
        {
            string dataBaseItemFieldSql = EscapeColumnName(columnData.ColumnName);
            string dataBaseItemFieldType = MapColumnType(columnData.ColumnType);

            return $"{dataBaseItemFieldSql} {dataBaseItemFieldType}";
        }

        private string GetTableColumnPrefix(DataBaseItems dataBaseItem)
        {
            if (dataBaseItem.ColumnName.ToUpper() == "COMMENT")
            {
                return GetTableColumnPrefix("commentary");
            }
            else
            {
                return GetTableColumnPrefix(dataBaseItem.ColumnName);
            }
        }

        /// <summary>
        /// This overload passes the raw column name without the COMMENT rename, so for that column
        /// it returns a different placeholder than GetTableColumnPrefix(DataBaseItems).
        /// </summary>
        private string GetParamPrefix(DataBaseItems dataBaseItem)
        {
            return GetTableColumnPrefix(dataBaseItem.ColumnName);
        }

    }
}
