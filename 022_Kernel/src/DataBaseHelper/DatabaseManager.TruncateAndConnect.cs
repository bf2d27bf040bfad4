/*
 * Truncates a table and manages the shared connection behind it. TruncateTable locks on the
 * connection string, calls TryConnect, checks the table name and runs TRUNCATE, then closes and
 * disposes the connection. TryConnect starts SyncContainer.TryCreateConnection on a background
 * thread, waits up to one second, and uses a TimeoutCounter to limit how long repeated attempts
 * may go on. HandleConnectionFailure drops the connection, thread and timer so that the next
 * attempt starts fresh. While ConnectionError is set, which lasts about ten seconds, TryConnect
 * returns without a new attempt unless _forceReconnect is set.
 */
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.SqlClient;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using ConfigSuite.Internationalization;
using Npgsql;
using Kernel.Helpers;
using System.Runtime.Versioning;
using ConfigSuite.ProjectSettings;
using MySqlConnector;
using Oracle.ManagedDataAccess.Client;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace Kernel.DataBaseHelper
{
	public partial class DatabaseManager
	{
		public void TruncateTable(string tableName)
		{
			if (string.IsNullOrEmpty(_connectionString) && string.IsNullOrEmpty(_storagePath))
			{
				return;
			}

			lock (_connectionString)
			{
				try
				{
					TryConnect(_connectionString, _storagePath);

					// This pause only gives the background connect thread more time before the
					// second IsConnected check; TryConnect is not called again.
					if (!IsConnected)
					{
						Thread.Sleep(1000);
					}

					if (IsConnected)
					{
						// Word characters, dots, brackets, backticks, double quotes and dollar
						// signs pass, so "dbo.[Orders]" is accepted but "Orders; DROP" fails on
						// the space and semicolon; the exception is caught and logged below, not
						// passed to the caller.
						if (tableName == null || !Regex.IsMatch(tableName, @"^[\w.\[\]`""$]+$"))
						{
							throw new ArgumentException("Invalid table name.", nameof(tableName));
						}

						var dbCommand = _dbConnection.CreateCommand();
						var sql = string.Format("TRUNCATE TABLE {0}", tableName);
						dbCommand.CommandText = sql;
						dbCommand.ExecuteNonQuery();
						dbCommand.Dispose();
					}
				}
				catch (Exception ex)
				{
					Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex);
				}

				// The connection is closed and disposed after every call, including a failed one;
				// a failed connect leaves none to close.
				_dbConnection?.Close();
				_dbConnection?.Dispose();
			}
		}

		bool TryConnect(string connectionString, string providerName)
		{
			SyncContainer container = new SyncContainer();
			container.fdm = this;
			container.providerName = providerName;
			container.connectionString = connectionString;
			try
			{
				if (string.IsNullOrEmpty(container.connectionString))
				{
					return false;
				}

				// Unless _forceReconnect is set, an open connection or a pending error is returned
				// without a new attempt.
				if (!_forceReconnect)
				{
					if (IsConnected)
					{
						return IsConnected;
					}

					if (!string.IsNullOrEmpty(ConnectionError))
					{
						return IsConnected;
					}
				}

				// The first attempt starts the timer; once it has expired, the error is set and
				// the thread and timer are dropped, so the next call starts over.
				if (_timeout == null)
				{
					_timeout = new TimeoutCounter(_connectTimeout, true);
					_timeout.Reset();
				}
				else if (_timeout.IsTimedOut)
				{
					ConnectionError = StringTable.Database_Connection_Error_Timeout;
					if (_databaseConnectionCheckLoop != null)
					{
						_databaseConnectionCheckLoop.Interrupt();
						_databaseConnectionCheckLoop = null;
					}
					_timeout = null;
					return false;
				}
				else if (_databaseConnectionCheckLoop != null && _databaseConnectionCheckLoop.IsAlive)
				{
					_databaseConnectionCheckLoop.Join(1000);
				}

				// A finished thread is discarded so that a new one can be started.
				if (_databaseConnectionCheckLoop != null && !_databaseConnectionCheckLoop.IsAlive)
				{
					_databaseConnectionCheckLoop.Interrupt();
					_databaseConnectionCheckLoop = null;
				}

				container.res = false;

				// A new container is made on each call, so if an older thread is still alive this
				// call starts no thread and returns its own res, which is still false.
				if (_databaseConnectionCheckLoop == null)
				{
					_databaseConnectionCheckLoop = new Thread(container.TryCreateConnection);
					_databaseConnectionCheckLoop.Start();
					_databaseConnectionCheckLoop.Join(1000);
				}

				return container.res;
			}
			catch
			{
				try
				{
					if (_dbConnection != null)
					{
						_dbConnection.Close();
						_dbConnection.Dispose();
						_dbConnection = null;
					}
					ConnectionError = StringTable.Database_Connection_Error;
				}
				catch { }
				return false;
			}
		}

		private bool HandleConnectionFailure(Exception ex, string error)
		{
			try
			{
				if (_dbConnection != null)
				{
					// ConnectionState is compared numerically, so Close runs only for Executing
					// (4), Fetching (8) or Broken (16); Dispose always runs.
					if (_dbConnection.State > ConnectionState.Connecting)
					{
						_dbConnection.Close();
					}
					_dbConnection.Dispose();
					_dbConnection = null;
				}

				ConnectionError = error;
				ReportException(ex);
				_databaseConnectionCheckLoop = null;
				_timeout = null;
			}
			catch { }
			return false;
		}

		public string ConnectionError
		{
			get
			{
				return _connectionError;
			}
			set
			{
				_connectionError = value;
				if (!string.IsNullOrEmpty(_connectionError))
				{
					// Each non-empty value schedules its own clear after ten seconds, so several
					// can be pending at once.
					Task.Delay(10000).ContinueWith(new Action<Task>(ClearConnectionError));
				}
			}
		}

		public bool TryConnect(int tries = 1)
		{
			bool connected = TryConnect(_connectionString, _storagePath);
			// With tries = 3 there are up to three attempts, one second apart; with 0 or less,
			// --tries goes past zero and retrying continues until a connection succeeds.
			while (!connected && --tries != 0)
			{
				Thread.Sleep(1000);
				connected = TryConnect(_connectionString, _storagePath);
			}
			return connected;
		}

		private bool IsConnected
		{
			get
			{
				if (_dbConnection == null)
				{
					return false;
				}
				return _dbConnection.State == ConnectionState.Open;
			}
		}

		public bool IsOdbcMySql()
		{
			if (_dbConnection is MySqlConnection)
			{
				return true;
			}
			if (dataSource == "MySQL")
			{
				return true;
			}
			return OdbcDriverContains("myodbc");
		}

		public bool IsOdbcSqlLite()
		{
			return OdbcDriverContains("sqlite");
		}

		public bool IsOdbcSqlServer()
		{
			if (OdbcDriverContains("SQLSRV"))
			{
				return true;
			}
			return OdbcDriverContains("msodbcsql");
		}
	}
}
