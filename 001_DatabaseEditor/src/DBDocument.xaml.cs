/*
 * Refreshes this database document's connection settings from a named entry in the project-level
 * connection table. UpdateConnectionItem looks up ConnectionItem, maps the entry's source and
 * provider names onto the DBSource and DBProvider enums, copies the connection string, and takes
 * the file path from its Data Source segment. A relative entry's path is then resolved against the
 * project's database folder. The return value tells the caller whether any stored field changed.
 */
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DatabaseEditor
{
    [KnownType(typeof(DBQuery))]
    [KnownType(typeof(LogicalExpr))]
    public partial class DBDocument : AbstractDocument, IReferencedObject, Kernel.Helpers.IDriverAsDeviceDocument
    {
        /// <summary>
        /// With cleanValues true and no ConnectionItem, every connection field is reset to its
        /// defaults. Otherwise the fields are synced from the project settings entry.
        /// </summary>
        public bool UpdateConnectionItem(bool cleanValues = false)
        {
            // With no entry name and no reset asked for, there is nothing to look up, so nothing
            // changes.
            if (string.IsNullOrEmpty(ConnectionItem) && !cleanValues)
            {
                return false;
            }

            if (string.IsNullOrEmpty(ConnectionItem) & cleanValues)
            {
                ConnectionItem = "";
                SelectedSource = DBSource.Unspecified;
                SelectedProvider = DBProvider.OleDB;
                ConnectionString = "";
                DBFilePath = "";
                IsRelativePath = false;
                return true;
            }

            bool dirty = false;
            List<string> out_info = new List<string>();

            // A name missing from the project table leaves every field untouched and returns
            // false.
            if (!ConfigSuite.ProjectSettings.ProjectSettingsHandler.DataBaseConnections.TryGetValue(ConnectionItem, out out_info))
            {
                return dirty;
            }

            // Entries must hold exactly seven fields. Index 0 is the connection string, 1 the
            // source name, 2 the provider name and 3 the relative-path flag.
            if (out_info.Count != 7)
            {
                return dirty;
            }

            string connectionString = out_info[0];
            string sourceName = out_info[1];
            string providerName = out_info[2];
            // bool.Parse accepts only "true" or "false" in any letter case and throws
            // FormatException on anything else.
            bool isRelative = bool.Parse(out_info[3]);
            _ = out_info[6];

            // Each known source has a short and a long spelling. Any other name falls back to
            // Unspecified.
            switch (sourceName)
            {
                case "Odbc":
                case "OdbcDsn":
                    if (SelectedSource != DBSource.Odbc) { SelectedSource = DBSource.Odbc; dirty = true; }
                    break;
                case "Access":
                case "MicrosoftAccess":
                    if (SelectedSource != DBSource.Access) { SelectedSource = DBSource.Access; dirty = true; }
                    break;
                case "Oracle":
                    if (SelectedSource != DBSource.Oracle) { SelectedSource = DBSource.Oracle; dirty = true; }
                    break;
                case "SqlServer":
                case "MicrosoftSqlServer":
                    if (SelectedSource != DBSource.SqlServer) { SelectedSource = DBSource.SqlServer; dirty = true; }
                    break;
                case "SqlServerFile":
                case "MicrosoftSqlServerFile":
                    if (SelectedSource != DBSource.SqlServerFile) { SelectedSource = DBSource.SqlServerFile; dirty = true; }
                    break;
                case "PostgresSQL":
                    if (SelectedSource != DBSource.PostgresSQL) { SelectedSource = DBSource.PostgresSQL; dirty = true; }
                    break;
                default:
                    if (SelectedSource != DBSource.Unspecified) { SelectedSource = DBSource.Unspecified; dirty = true; }
                    break;
            }

            // Unrecognised provider names, including an empty one, fall back to OleDB.
            switch (providerName)
            {
                case "Odbc":
                case "System.Data.Odbc":
                    if (SelectedProvider != DBProvider.Odbc) { SelectedProvider = DBProvider.Odbc; dirty = true; }
                    break;
                case "MySQL":
                    if (SelectedProvider != DBProvider.MySQL) { SelectedProvider = DBProvider.MySQL; dirty = true; }
                    break;
                case "SqlClient":
                case "System.Data.SqlClient":
                    if (SelectedProvider != DBProvider.SqlClient) { SelectedProvider = DBProvider.SqlClient; dirty = true; }
                    break;
                case "PostgresSQL":
                    if (SelectedProvider != DBProvider.PostgresSQL) { SelectedProvider = DBProvider.PostgresSQL; dirty = true; }
                    break;
                case "OracleClient":
                case "Oracle.ManagedDataAccess.Client":
                    if (SelectedProvider != DBProvider.OracleClient) { SelectedProvider = DBProvider.OracleClient; dirty = true; }
                    break;
                default:
                    if (SelectedProvider != DBProvider.OleDB) { SelectedProvider = DBProvider.OleDB; dirty = true; }
                    break;
            }

            if (ConnectionString != connectionString)
            {
                ConnectionString = connectionString;
                dirty = true;
            }

            string dataSource = "";
            // The stored string is split on semicolons, and each segment is tested for an exact
            // Data Source= prefix. The match is case-sensitive and allows no leading space. For
            // example, Provider=X;Data Source="C:\db\a.mdb" gives C:\db\a.mdb once the quotes are
            // removed. If several segments match, the last one wins.
            string[] array = ConnectionString.Split(';');
            for (int i = 0; i < array.Length; i++)
            {
                if (!array[i].StartsWith("Data Source="))
                {
                    continue;
                }

                string filepath_tmp = array[i].Replace("Data Source=", "").Replace("\"", "");
                if (DBFilePath != filepath_tmp)
                {
                    DBFilePath = filepath_tmp;
                    dirty = true;
                }
                dataSource = filepath_tmp;
            }

            IsRelativePath = isRelative;
            if (isRelative)
            {
                IsRelativePath = isRelative;
                dirty = true;
            }

            // For relative entries, the raw Data Source value is resolved against
            // Paths.DatabasePath. That value then replaces the DBFilePath set from the split
            // above.
            if (isRelative == true)
            {
                string path = Paths.GetPathRelativeFromProjectPath(dataSource, true, Paths.DatabasePath);
                if (DBFilePath != path)
                {
                    DBFilePath = path;
                    dirty = true;
                }
            }

            // The result is true when a field was changed, when a reset was done, or when the
            // entry is marked relative.
            return dirty;
        }
    }
}
