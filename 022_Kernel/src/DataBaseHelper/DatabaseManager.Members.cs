using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;

using ConfigSuite.ProjectSettings.LogLevel;

using Kernel.Helpers;
using Kernel.Messages;

namespace Kernel.DataBaseHelper
{
    /// <summary>
    /// The members that the pieces of DatabaseManager use under other names than the ones
    /// DatabaseManager.cs declares. Each name leads to the one declared member, so every piece
    /// shares one connection, one connection string and one provider name.
    /// </summary>
    public partial class DatabaseManager
    {
        #region Fields under their other names

        private IDbConnection g16lJhuQBq { get => _dbConnection; set => _dbConnection = value; }

        private IDbConnection _connection { get => _dbConnection; set => _dbConnection = value; }

        private IDbConnection ConnOdbc { get => _dbConnection; set => _dbConnection = value; }

        private string hlOlj83Nch => _connectionString;

        /// <summary>
        /// The provider name (third entry of the connection settings).
        /// </summary>
        private string lcsl86fOqp => _storagePath;

        private string _databaseType => _storagePath;

        private TimeoutCounter VhrluHX1of { get => _timeout; set => _timeout = value; }

        private int PyflHJ0O0D => _connectTimeout;

        private Thread UGolpnLPSt { get => _databaseConnectionCheckLoop; set => _databaseConnectionCheckLoop = value; }

        private HashSet<string> iemlLgMVmN => _tablesCreated;

        /// <summary>
        /// Holds ConnectionError.
        /// </summary>
        private string p05l5E28TU;

        /// <summary>
        /// When set, TryConnect makes a new attempt even with an open connection or a pending
        /// error.
        /// </summary>
        private bool UYaldAifik;

        private bool HAS_DATABASE;

        private object ConnectionCache;

        #endregion

        #region Connecting under other names

        private bool Connect(string connectionString, string providerName) => TryConnect(connectionString, providerName);

        private bool TLqI70Pnn3(string connectionString, string providerName) => TryConnect(connectionString, providerName);

        private bool ConnectToDatabase(string connectionString, string providerName) => TryConnect(connectionString, providerName);

        private bool ThinkAboutToLive(string connectionString, string providerName) => TryConnect(connectionString, providerName);

        private bool CreateHMIConnectionString(string connectionString, string providerName) => TryConnect(connectionString, providerName);

        private bool OpenConnection(string connectionString, string providerName) => TryConnect(connectionString, providerName);

        private bool ConnectToTheDataBase(string connectionString, string providerName) => TryConnect(connectionString, providerName);

        private bool CheckConnection() => IsConnected;

        private bool tb6lw5NRU7() => IsConnected;

        private bool IsConnectionAlive() => IsConnected;

        private bool Connected() => IsConnected;

        private bool TestConnection() => IsConnected;

        private bool verifyConn() => IsConnected;

        private bool FormatException(Exception ex, string error) => HandleConnectionFailure(ex, error);

        private void ClearConnectionError(Task task) => ResetConnectionParams(task);

        private bool OdbcDriverContains(string p) => Test(p);

        /// <summary>
        /// Carries one connection attempt of TryConnect onto its own thread.
        /// </summary>
        private class SyncContainer
        {
            public DatabaseManager fdm;

            public string providerName;

            public string connectionString;

            public volatile bool res;

            public void TryCreateConnection()
            {
                res = fdm.ConnectDataBase(connectionString, providerName);
            }
        }

        #endregion

        #region Logging under other names

        private static void dTxIOT75t2(Exception ex) => LogException(ex);

        private static void LogError(Exception ex) => LogException(ex);

        private static void HandleError(Exception ex) => LogException(ex);

        private static void ReportException(Exception ex) => LogException(ex);

        private static void zdsISBJqOs(string message, MessageSeverity severity, RuntimeSource source) => LogMessage(message, severity, source);

        private static void InternalLogMessages(string message, MessageSeverity severity, RuntimeSource source) => LogMessage(message, severity, source);

        private static void AddToRuntimeLog(string message, MessageSeverity severity, RuntimeSource source) => LogMessage(message, severity, source);

        #endregion

        #region Parameter and column names under other names

        /// <summary>
        /// The name of a parameter as it stands in the SQL text and in the parameter list:
        /// "@name", ":name" on Oracle, "?" on ODBC and MySQL.
        /// </summary>
        private string O7FI4S4mmi(string name) => GetTableColumnPrefix(name);

        private string GetParameterName(string name) => GetTableColumnPrefix(name);

        private string GetParameterPlaceholder(string name) => GetTableColumnPrefix(name);

        private string ParameterPlaceholder(string name) => GetTableColumnPrefix(name);

        private string SetParameterName(string name) => GetTableColumnPrefix(name);

        private string GetParameterPrefix() => GetParamPrefix();

        private string AtParameterSign() => GetParamPrefix();

        private string sr7lUJYpNe(DataBaseItems item) => GetTableColumnPrefix(item);

        private string TFflNm2OTC(DataBaseItems item) => GetParamPrefix(item);

        private string lQVIkFxGqA(string columnName) => EscapeColumnName(columnName);

        private string YuyInLQMyN(string columnType) => MapColumnType(columnType);

        #endregion
    }
}
