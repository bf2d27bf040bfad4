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

        private IDbConnection _connection { get => _dbConnection; set => _dbConnection = value; }

        private IDbConnection ConnOdbc { get => _dbConnection; set => _dbConnection = value; }

        /// <summary>
        /// The provider name (third entry of the connection settings).
        /// </summary>
        private string _databaseType => _storagePath;

        /// <summary>
        /// Holds ConnectionError.
        /// </summary>
        private string _connectionError;

        /// <summary>
        /// When set, TryConnect makes a new attempt even with an open connection or a pending
        /// error.
        /// </summary>
        private bool _forceReconnect;

        private bool HAS_DATABASE;

        private object ConnectionCache;

        #endregion

        #region Connecting under other names

        private bool Connect(string connectionString, string providerName) => TryConnect(connectionString, providerName);

        private bool ConnectToDatabase(string connectionString, string providerName) => TryConnect(connectionString, providerName);

        private bool ThinkAboutToLive(string connectionString, string providerName) => TryConnect(connectionString, providerName);

        private bool CreateHMIConnectionString(string connectionString, string providerName) => TryConnect(connectionString, providerName);

        private bool OpenConnection(string connectionString, string providerName) => TryConnect(connectionString, providerName);

        private bool ConnectToTheDataBase(string connectionString, string providerName) => TryConnect(connectionString, providerName);

        private bool CheckConnection() => IsConnected;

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

        private static void LogError(Exception ex) => LogException(ex);

        private static void HandleError(Exception ex) => LogException(ex);

        private static void ReportException(Exception ex) => LogException(ex);

        private static void InternalLogMessages(string message, MessageSeverity severity, RuntimeSource source) => LogMessage(message, severity, source);

        private static void AddToRuntimeLog(string message, MessageSeverity severity, RuntimeSource source) => LogMessage(message, severity, source);

        #endregion

        #region Parameter and column names under other names

        /// <summary>
        /// The name of a parameter as it stands in the SQL text and in the parameter list:
        /// "@name", ":name" on Oracle, "?" on ODBC and MySQL.
        /// </summary>
        private string GetParameterName(string name) => GetTableColumnPrefix(name);

        private string GetParameterPlaceholder(string name) => GetTableColumnPrefix(name);

        private string ParameterPlaceholder(string name) => GetTableColumnPrefix(name);

        private string SetParameterName(string name) => GetTableColumnPrefix(name);

        private string GetParameterPrefix() => GetParamPrefix();

        private string AtParameterSign() => GetParamPrefix();

        #endregion
    }
}
