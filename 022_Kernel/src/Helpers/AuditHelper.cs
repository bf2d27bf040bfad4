using ConfigSuite.ProjectSettings;
using Kernel.AppClient;
using Kernel.DataBaseHelper;
using Kernel.Messages;
using Kernel.Security;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Data;

namespace Kernel.Helpers
{
    /// <summary>
    /// Keeping track of the auditing.
    /// </summary>
    public class AuditHelper
    {
        /// <summary>
        /// Name of the user that executed an action.
        /// </summary>
        public const string AuditColumnUser = "user_login";
        /// <summary>
        /// Descrption of the action that was executed.
        /// </summary>
        public const string AuditColumnAction = "action";
 
        /// <summary>
        /// Comment that was passed along with the action.
        /// </summary>
        public const string AuditColumnComment = "comment";
        
        /// <summary>
        /// Message that was passed along with the action.
        /// </summary>
        public const string AuditColumnMessage = "message";

        /// <summary>
        /// time when the action was executed
        /// </summary>
        public const string AuditColumnTimestamp = "timestamp";

        private static DatabaseManager _auditDb = null;

        /// <summary>
        /// Log the events via AuditLog within the VDAL and inserts a line into the 
        /// specified database.
        /// </summary>
        /// <param name="userName">User that did the action.</param>
        /// <param name="message">Message of the action.</param>
        /// <param name="action">Action verb describing what was done.</param>
        /// <param name="comment">Comment of the action.</param>
        /// <returns>If the audit was successfull.</returns>
        public static bool AuditLog(string userName, string message, string action, string comment)
        {
            // When the viewer tag manager is running, the entry goes through the service client
            // instead of a direct database write.
            if (ViewerTagManager.IsRunning)
            {
                return ServiceClientHelper.AuditLog(userName, message, action, comment);
            }
            else
            {
                return AddToAuditDataBase(userName, message, action, comment);
            }
        }

        private static DatabaseManager GetAuditDataBase()
        {
            // The manager is created lazily and cached for the process lifetime. There is no
            // locking, so concurrent first calls may each create one.
            if (_auditDb == null)
            {
                _auditDb = new DatabaseManager(ProjectSettingsHandler.AuditDatabase);
            }
            return _auditDb;
        }

        private static bool AddToAuditDataBase(object inputUserName, object inputMessage, object inputAction, object inputComment)
        {
            try
            {
                // Throws an exception if cast fails
                string user = (string)(inputUserName ?? Security.SecurityHandler.CurrentUser.Login);
                // A null or empty action is stored as "user message", the same value as
                // AuditActions.UserMessage.
                inputAction = string.IsNullOrEmpty((string)inputAction) ? "user message" : inputAction;
                if (inputComment == null)
                {
                    inputComment = string.Empty;
                }
                DateTime date = DateTime.Now;

                // With auditing disabled, nothing is written and the method returns false. Callers
                // cannot tell this apart from a failed write.
                if (ProjectSettingsHandler.AuditEnabled)
                {
                    DatabaseManager dbM = GetAuditDataBase();

                    if (dbM == null)
                        return false;

                    // This text is only for the runtime log and uses local time. The database row
                    // stores UTC ticks instead.
                    string auditLogEntry = string.Format(ConfigSuite.Internationalization.StringTable.Audit_NewEntry,
                        user, inputMessage, inputAction, date.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator));
                    bool res;

                    List<DataBaseItems> itemsToBeStored = new List<DataBaseItems>();
                    DataBaseItems userItem = new DataBaseItems(AuditColumnUser, user, "VARCHAR", DbType.String, false, false);
                    DataBaseItems messageItem = new DataBaseItems(AuditColumnMessage, inputMessage, "VARCHAR", DbType.String, false, false);
                    DataBaseItems actionItem = new DataBaseItems(AuditColumnAction, inputAction, "VARCHAR", DbType.String, false, false);
                    DataBaseItems commentItem = new DataBaseItems(AuditColumnComment, inputComment, "VARCHAR", DbType.String, false, false);
                    // The timestamp is stored as UTC ticks in a DECIMAL column (100 ns units since
                    // 0001-01-01), for example about 6.38e17 for recent dates. This avoids
                    // differences in date types between database engines.
                    DataBaseItems dateTimeItem = new DataBaseItems(AuditColumnTimestamp, DateTime.Now.ToUniversalTime().Ticks, "DECIMAL", DbType.Decimal, false, false);
                    itemsToBeStored.Add(userItem);
                    itemsToBeStored.Add(actionItem);
                    itemsToBeStored.Add(messageItem);
                    itemsToBeStored.Add(commentItem);
                    itemsToBeStored.Add(dateTimeItem);
                    // The "audit" base name is passed here; the table created and read elsewhere
                    // is "audit_" plus the database suffix.
                    res = dbM.SaveItem("", itemsToBeStored, "audit", ProjectSettingsHandler.AuditDatabase);

                    if (res)
                    {
                        RuntimeLogger.Log(LogLevel.MessageSeverity.INFORMATION, RuntimeSource.Audit, auditLogEntry);
                    }

                    return res;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Creates the necessary tables for audit logging.
        /// </summary>
        public static void TryAddAuditDatabase()
        {
            try
            {
                if (ProjectSettingsHandler.AuditEnabled)
                {
                    DatabaseManager dbM = GetAuditDataBase();
                    if (dbM != null)
                    {
                        List<DataBaseItems> tableItems = new List<DataBaseItems>();
                        DataBaseItems userCol = new DataBaseItems(AuditColumnUser, string.Empty, "VARCHAR", DbType.String, false, false);
                        DataBaseItems actionCol = new DataBaseItems(AuditColumnAction, string.Empty, "VARCHAR", DbType.String, false, false);
                        DataBaseItems commentCol = new DataBaseItems(AuditColumnComment, string.Empty, "VARCHAR", DbType.String, false, false);
                        DataBaseItems messageCol = new DataBaseItems(AuditColumnMessage, string.Empty, "VARCHAR", DbType.String, false, false);
                        // The ticks value only defines the DECIMAL column type; it is not stored
                        // as a row.
                        DataBaseItems timeCol = new DataBaseItems(AuditColumnTimestamp, DateTime.Now.ToUniversalTime().Ticks, "DECIMAL", DbType.Decimal, false, false);
                        tableItems.Add(userCol);
                        tableItems.Add(actionCol);
                        tableItems.Add(messageCol);
                        tableItems.Add(commentCol);
                        tableItems.Add(timeCol);

                        // The name here is not lowercased, unlike GetAuditTable, so case-sensitive
                        // databases may see two different names.
                        string tableName = "audit" + "_" + dbM.GetSuffix(ProjectSettingsHandler.AuditDatabase);

                        // This waits for a connection (argument 10) before the existence check, so
                        // an unreachable database does not lead to a failed create. Errors are
                        // swallowed by the catch below.
                        dbM.TryConnect(10);

                        if (dbM.CheckTableExists(tableName) == false)
                        {
                            // Create the table
                            dbM.CreateTable(tableItems, "audit", ProjectSettingsHandler.AuditDatabase);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Read lines from the database, the columns and filter correspond the SQL definitions.
        /// </summary>
        /// <param name="columns">row definitions</param>
        /// <param name="filter">SQL filter</param>
        /// <returns></returns>
        public static List<List<object>> Read(string columns, string filter)
        {
            List<List<object>> rows = new List<List<object>>();
            try
            {
                if (ProjectSettingsHandler.AuditEnabled)
                {
                    DatabaseManager dbM = GetAuditDataBase();
                    if (dbM != null)
                    {
                        string auditTable = GetAuditTable();

                        // Odbc with MySQL reserves the word timestamp for its own purposes!
                        if (dbM.IsOdbcMySql() || dbM.IsOracle)
                        {
                            // Use table colum "timestamp" instead
                            columns = columns.Replace("\"timestamp\"", AuditColumnTimestamp);

                            // Also replace "comment" with "commentary"
                            if (dbM.IsOracle)
                            {
                                // This plain substring replace also alters any other occurrence of
                                // "comment" inside the column list.
                                columns = columns.Replace("comment", "commentary");
                            }
                        }

                        // The reader expects exactly 4 columns, so callers must request four
                        // columns in every query.
                        rows = dbM.ReadTable(auditTable, columns, filter, 4 /* nbr columns in all sql queries*/);
                    }
                }
            }
            catch (Exception)
            {
            }

            return rows;
        }

        /// <summary>
        /// Postfixing of the table name depending on current "database". The postfix is currently coming solely from the SeriveData name from ProjectSettings del. No safe way to store this for retrieve.
        /// </summary>
        /// <returns></returns>
        public static string GetAuditTable()
        {
            DatabaseManager dbM = GetAuditDataBase();
            if (dbM != null)
            {
                // The lowercase suffix gives a stable name, for example "audit_plant1" for suffix
                // "Plant1". An empty string is returned only if no manager exists.
                return "audit" + "_" + dbM.GetSuffix(ProjectSettingsHandler.AuditDatabase).ToLower();
            }
            return "";
        }
    }

    /// <summary>
    /// Staple actions to store in the DB 
    /// </summary>
    public class AuditActions
    {
        /// <summary>
        /// A user logging in
        /// </summary>
        public const string Login = "login";
        /// <summary>
        /// A user logging off
        /// </summary>
        public const string Logoff = "logoff";
        /// <summary>
        /// A user failing to login (e.g. wrong password)
        /// </summary>
        public const string LoginInvalid = "login failed";
        /// <summary>
        /// An elelectronic signature being placed.
        /// </summary>
        public const string ESign = "e-sign";
        /// <summary>
        /// An elelectronic signature was Cancelled.
        /// </summary>
        public const string ESignInvalid = "e-sign failed";
        /// <summary>
        /// Message passed from a user with system granted privileges using the control scripts.
        /// Please note, that this usage is highly discouraged.
        /// </summary>
        public const string UserMessage = "user message";
    }

    /// <summary>
    /// Standardized strings to get language specific things translated.
    /// </summary>
    public class AuditMessages
    {
        /// <summary>
        /// A user logging in
        /// </summary>
        public const string Login = "Login accepted";
        /// <summary>
        /// A user failing to login (e.g. wrong password)
        /// </summary>
        public const string LoginInvalid = "Login failed";
        /// <summary>
        /// A user logging off
        /// </summary>
        public const string Logoff = "Logoff";
        /// <summary>
        /// An elelectronic signature being placed.
        /// </summary>
        public const string ESign = "E-sign accepted";
        /// <summary>
        /// An elelectronic signature was Cancelled.
        /// </summary>
        public const string ESignInvalid = "E-sign failed";
    }
}
