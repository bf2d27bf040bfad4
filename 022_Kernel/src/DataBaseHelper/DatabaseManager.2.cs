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
			if (string.IsNullOrEmpty(hlOlj83Nch) && string.IsNullOrEmpty(lcsl86fOqp))
			{
				return;
			}

			lock (hlOlj83Nch)
			{
				try
				{
					TryConnect(hlOlj83Nch, lcsl86fOqp);

					if (!IsConnected)
					{
						// Gives the background connect one second before the state is checked
						// again.
						Thread.Sleep(1000);
					}

					if (IsConnected)
					{
						// Only word characters, dots, brackets, backticks, double quotes and
						// dollar signs are allowed, so qualified and quoted names pass while
						// spaces and semicolons are rejected.
						if (tableName == null || !Regex.IsMatch(tableName, @"^[\w.\[\]`""$]+$"))
						{
							throw new ArgumentException("Invalid table name.", nameof(tableName));
						}

						var dbCommand = g16lJhuQBq.CreateCommand();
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

				// The connection is closed and disposed after every call, including a failed one.
				g16lJhuQBq.Close();
				g16lJhuQBq.Dispose();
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

				// Unless UYaldAifik is set, an open connection or a pending error is returned
				// without a new attempt.
				if (!UYaldAifik)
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

				if (VhrluHX1of == null)
				{
					VhrluHX1of = new TimeoutCounter(PyflHJ0O0D, true);
					VhrluHX1of.Reset();
				}
				else if (VhrluHX1of.IsTimedOut)
				{
					ConnectionError = StringTable.Database_Connection_Error_Timeout;
					if (UGolpnLPSt != null)
					{
						UGolpnLPSt.Interrupt();
						UGolpnLPSt = null;
					}
					VhrluHX1of = null;
					return false;
				}
				else if (UGolpnLPSt != null && UGolpnLPSt.IsAlive)
				{
					// Gives an attempt that is still running one more second before checking
					// whether it has finished.
					UGolpnLPSt.Join(1000);
				}

				if (UGolpnLPSt != null && !UGolpnLPSt.IsAlive)
				{
					UGolpnLPSt.Interrupt();
					UGolpnLPSt = null;
				}

				container.res = false;

				if (UGolpnLPSt == null)
				{
					UGolpnLPSt = new Thread(container.TryCreateConnection);
					UGolpnLPSt.Start();
					// Waits at most one second, so this call can return false while the background
					// thread is still connecting.
					UGolpnLPSt.Join(1000);
				}

				return container.res;
			}
			catch
			{
				try
				{
					if (g16lJhuQBq != null)
					{
						g16lJhuQBq.Close();
						g16lJhuQBq.Dispose();
						g16lJhuQBq = null;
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
				if (g16lJhuQBq != null)
				{
					// Close is called only when the state is past Connecting; Dispose is always
					// called.
					if (g16lJhuQBq.State > ConnectionState.Connecting)
					{
						g16lJhuQBq.Close();
					}
					g16lJhuQBq.Dispose();
					g16lJhuQBq = null;
				}

				ConnectionError = error;
				ReportException(ex);
				UGolpnLPSt = null;
				VhrluHX1of = null;
			}
			catch { }
			return false;
		}

		public string ConnectionError
		{
			get
			{
				return p05l5E28TU;
			}
			set
			{
				p05l5E28TU = value;
				if (!string.IsNullOrEmpty(p05l5E28TU))
				{
					// A non-empty error clears itself after ten seconds; until then TryConnect
					// returns early, which gives a cool-down before the next attempt.
					Task.Delay(10000).ContinueWith(new Action<Task>(ClearConnectionError));
				}
			}
		}

		public bool TryConnect(int tries = 1)
		{
			bool connected = TryConnect(hlOlj83Nch, lcsl86fOqp);
			// The pre-decrement means tries = 1 makes a single attempt, and tries = 3 makes up to
			// three attempts spaced one second apart.
			while (!connected && --tries != 0)
			{
				Thread.Sleep(1000);
				connected = TryConnect(hlOlj83Nch, lcsl86fOqp);
			}
			return connected;
		}

		private bool IsConnected
		{
			get
			{
				if (g16lJhuQBq == null)
				{
					return false;
				}
				return g16lJhuQBq.State == ConnectionState.Open;
			}
		}

		public bool IsOdbcMySql()
		{
			if (g16lJhuQBq is MySqlConnection)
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
