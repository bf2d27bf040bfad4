/*
 * Keeps one DatabaseManager per connection key in a static dictionary and runs table reads through
 * it. ReadTable gets or creates the manager for the key, then locks that manager while it runs
 * either a raw query or a read built from table name, columns, filter and ordering.
 */
using Kernel.DataBaseHelper;
using System.ServiceModel;

namespace GrpcService.HelpersGrpc;

public class DbConnectionHelper
{
    #region Attributes

    /// <summary>
    /// Entries are only added, never removed, so each distinct key keeps its manager for the life
    /// of the process.
    /// </summary>
    private static Dictionary<string, DatabaseManager> connections = new Dictionary<string, DatabaseManager>();

    #endregion

    #region Singleton
    internal static DbConnectionHelper? Instance =null;

    internal static bool IsInstanceNull()
    {
        return Instance == null;
    }

    internal static DbConnectionHelper? GetInstance()
    {
        return Instance;
    }
    #endregion

    #region Private Methods

    protected static DatabaseManager GetDbManager(string connItem)
    {

        // The lock makes check-then-add atomic, so concurrent callers with a new key share one
        // manager instead of the second Add throwing on a duplicate key.
        lock (connections)
        {
            if (!connections.ContainsKey(connItem))
            {
                var cm = new DatabaseManager(connItem);
                connections.Add(connItem, cm);
                return cm;
            }
            else
            {
                return connections[connItem];
            }
        }
    }
    #endregion

    #region Public Methods

    public static List<List<object>> ReadTable(string connectionItem,
        string query = "",
     string tableName = "",
    string columns = "",
    string filter = "",
    int maxColumns = 0,
    string orderBy = "",
    bool formatDateTime = false,
        string dateTimeFields = ""
        )
    {
        List<List<object>> dataTable;
        DatabaseManager dbManager = GetDbManager(connectionItem);
        // lock dbManager
        if (dbManager != null)
        {
            // Locking each manager lets different connections read in parallel, while reads on one
            // connection run one at a time.
            lock (dbManager)
            {
                // A null or empty query picks the table-based read; any other query wins, and
                // tableName, columns, filter and orderBy are ignored.
                if (string.IsNullOrEmpty(query))
                {
                    dataTable = dbManager.ReadTable(tableName, columns, filter, maxColumns, orderBy);
                }
                else
                {
                    dataTable = dbManager.ReadTable(query, maxColumns, false, "");
                }
            }
        }
        else
        {
            dataTable = new List<List<object>>();
        }
        return dataTable;
    }

    #endregion
}
