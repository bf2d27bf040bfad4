/*
 * These DBView members keep the tags grid consistent with query names and let the user configure
 * the database connection through a DataConnectionDialog. Each tag item holds a "query/tag"
 * string: UpdateTagsGridItems drops the items of one query, and RenameQueryInTags rewrites their
 * query part. ConfigureConnection preselects the dialog from Settings, shows it through
 * Mock.notification, maps the chosen provider and source names back into Settings, stores the
 * connection string, then calls UpdateDBPath. UpdateQueriesList refreshes the query list and
 * points the selected query at its first table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Kernel.Helpers;
using Editors;
using Editors.Controls;
using WPFHelpers.MockHelper;
using Microsoft.Data.ConnectionUI;

namespace DatabaseEditor
{
    public partial class DBView : ICommunicationView, INotifyPropertyChanged
    {
        public void UpdateTagsGridItems(string queryName)
        {
            // Matches are collected first and removed in one call after the loop, so TGrid.Items
            // is not changed while it is being enumerated.
            List<TagsListItem> itemsToRemove = new List<TagsListItem>();

            foreach (TagsListItem item in TGrid.Items)
            {
                // The query part is element 0 of the '/'-split value, so for "Q1/Temp" and
                // queryName "Q1" the item is removed. The comparison is ordinal and
                // case-sensitive, and a null queryName throws.
                string itemQuery = StringLine.GetElement(item.Item, 0, '/');
                if (queryName.Equals(itemQuery))
                    itemsToRemove.Add(item);
            }

            TGrid.RemoveItemsList(itemsToRemove);
        }

        private void RenameQueryInTags(string oldQueryName, string newQueryName)
        {
            bool changed = false;

            foreach (TagsListItem item in TGrid.Items)
            {
                string itemQuery = StringLine.GetElement(item.Item, 0, '/');
                if (!oldQueryName.Equals(itemQuery))
                    continue;

                // Only the element at index 1 is carried into the new value, so "Old/Tag1" renamed
                // to "New" becomes "New/Tag1".
                string itemTag = StringLine.GetElement(item.Item, 1, '/');
                item.Item = string.Concat(newQueryName, "/", itemTag);
                changed = true;
            }

            // If no item matched, the grid is left untouched.
            if (!changed)
                return;

            // Items were changed in place rather than replaced, so the grid needs a layout pass
            // and a view refresh to show the new text.
            TGrid.UpdateLayout();
            TGrid.Items.Refresh();
        }

        private void ConfigureConnection(object sender, RoutedEventArgs e)
        {
            DataConnectionDialog dcd = new DataConnectionDialog();
            // An empty DBFilePath is passed as null instead of "".
            DataConnectionConfiguration configuration = new DataConnectionConfiguration(string.IsNullOrEmpty(Settings.DBFilePath) ? null : Settings.DBFilePath);
            configuration.LoadConfiguration(dcd);

            // Preselection happens only when a connection string has been saved. Otherwise the
            // dialog keeps the defaults loaded above.
            if (Settings.ConnectionString.Length > 0)
            {
                try
                {
                    DBSource currSource = Settings.SelectedSource;

                    switch (currSource)
                    {
                        case DBSource.Access:
                            dcd.SelectedDataSource = DataSource.AccessDataSource;
                            break;

                        case DBSource.Odbc:
                            dcd.SelectedDataSource = DataSource.OdbcDataSource;
                            break;

                        case DBSource.Oracle:
                            dcd.SelectedDataSource = DataSource.OracleDataSource;
                            break;

                        case DBSource.SqlServer:
                            dcd.SelectedDataSource = DataSource.SqlDataSource;
                            break;

                        case DBSource.SqlServerFile:
                            dcd.SelectedDataSource = DataSource.SqlFileDataSource;
                            break;

                        case DBSource.Unspecified:
                            dcd.SelectedDataSource = DataSource.CreateUnspecified();
                            break;

                        default:
                            break;
                    }

                    // В случае, если ошибок при чтении настроечного файла не было, то исполняются действия, соответствующие типу выбранного провайдера.
                    switch (Settings.SelectedProvider)
                    {
                        case DBProvider.OleDB:
                            {
                                // With an Access source, the OleDB provider is not assigned and
                                // the dialog keeps its own provider for that source. The Odbc and
                                // SqlClient cases below skip the assignment in the same way for
                                // the Odbc and SqlServerFile sources.
                                if (Settings.SelectedSource != DBSource.Access)
                                    dcd.SelectedDataProvider = DataProvider.OleDBDataProvider;
                                break;
                            }
                        case DBProvider.Odbc:
                            {
                                if (Settings.SelectedSource != DBSource.Odbc)
                                    dcd.SelectedDataProvider = DataProvider.OdbcDataProvider;
                                break;
                            }
                        case DBProvider.OracleClient:
                            {
                                dcd.SelectedDataProvider = DataProvider.OracleDataProvider;
                                break;
                            }
                        case DBProvider.SqlClient:
                            {
                                if (Settings.SelectedSource != DBSource.SqlServerFile)
                                    dcd.SelectedDataProvider = DataProvider.SqlDataProvider;
                                break;
                            }
                        default:
                            break;
                    }

                    // The connection string is set last, after source and provider have been
                    // chosen on the dialog.
                    dcd.ConnectionString = Settings.ConnectionString;
                }
                catch (Exception)
                {
                    // В случае ошибок, при чтении настроечного файла оставляем значения по умолчанию.
                    dcd = new DataConnectionDialog();
                    // Rebuilding the dialog discards any source or provider already set before the
                    // exception.
                    configuration.LoadConfiguration(dcd);
                }
            }

            // Settings are changed only when the dialog returns OK, so cancelling keeps the
            // previous configuration.
            if (!Mock.notification.DataConnectionDialogShow(dcd).Equals(System.Windows.Forms.DialogResult.OK))
                return;

            // The chosen provider is read from Mock.notification, not from dcd. Any unknown
            // provider name falls through to OleDB.
            switch (Mock.notification.dcdSelectedDataProvider.Name)
            {
                case "System.Data.SqlClient":
                    Settings.SelectedProvider = DBProvider.SqlClient;
                    break;

                case "Oracle.ManagedDataAccess.Client":
                    Settings.SelectedProvider = DBProvider.OracleClient;
                    break;

                case "System.Data.Odbc":
                    Settings.SelectedProvider = DBProvider.Odbc;
                    break;

                case "System.Data.OleDb":
                default:
                    Settings.SelectedProvider = DBProvider.OleDB;
                    break;
            }

            // Any data source name not listed here becomes DBSource.Unspecified.
            switch (Mock.notification.dcdSelectedDataSource.Name)
            {
                case "MicrosoftAccess":
                    Settings.SelectedSource = DBSource.Access;
                    break;

                case "MicrosoftSqlServer":
                    Settings.SelectedSource = DBSource.SqlServer;
                    break;

                case "MicrosoftSqlServerFile":
                    Settings.SelectedSource = DBSource.SqlServerFile;
                    break;

                case "OdbcDsn":
                    Settings.SelectedSource = DBSource.Odbc;
                    break;

                case "Oracle":
                    Settings.SelectedSource = DBSource.Oracle;
                    break;

                default:
                    Settings.SelectedSource = DBSource.Unspecified;
                    break;
            }

            // The connection string is taken from the dialog itself after it was closed with OK.
            Settings.ConnectionString = dcd.ConnectionString;

            // UpdateDBPath runs only after provider, source and connection string have all been
            // written to Settings.
            UpdateDBPath();
        }

        /// <summary>
        /// Метод обновления пунктов ListBox (Списка запросов)
        /// </summary>
        public void UpdateQueriesList()
        {
            lstQueries.Items.Refresh();

            // The Count check keeps First from throwing on an empty Tables list. In that case
            // Table keeps its current value.
            if (SelectedQuery != null && System.Linq.Enumerable.Count<string>(SelectedQuery.Tables) > 0)
                SelectedQuery.Table = System.Linq.Enumerable.First<string>(SelectedQuery.Tables);
        }
    }
}
