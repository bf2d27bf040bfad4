/*
 * Handles the database-connection part of a WPF database view. A file dialog picks the database
 * file, and its result is read back through the mock helper, not from the dialog itself. The named
 * connections in the project settings feed a combo box, and choosing one is applied to Settings as
 * a single compound undo step. Disposal releases the undo history, the TagsGrid registrations, the
 * document and the queries. A size handler widens the second of two grid columns to fill the
 * space.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Editors.Controls;
using Kernel;
using Kernel.Helpers;
using Memento;
using WPFHelpers;

namespace DatabaseEditor
{
    public partial class DBView : ScrollViewer, ICommunicationView, INotifyPropertyChanged
    {
        #region Dateiauswahldialog

        private void OnBrowseDbFileClick(object e, RoutedEventArgs o)
        {

            // The start path is the stored database file path, or Settings.Path when no file path
            // has been set yet.
            string path;
            if (!string.IsNullOrEmpty(Settings.DBFilePath))
                path = Settings.DBFilePath;
            else
                path = Settings.Path;

            Microsoft.Win32.FileDialog dlg;
            // Only the filter and default extension depend on the selected source; all three
            // branches open an OpenFileDialog.
            if (Settings.SelectedSource == DBSource.Access)
            {
                dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.DefaultExt = "*.accdb;*.mdb";
                dlg.Filter = "Microsoft Access Databases|*.accdb;*.mdb|All files(*.*)|*.*";
            }
            else if (Settings.SelectedSource == DBSource.SqlServerFile)
            {
                dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.DefaultExt = "mdf";
                dlg.Filter = "Microsoft SQL Server Databases|*.mdf|All files(*.*)|*.*";
            }
            else
            {
                dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Filter = "All files (*.*)|*.*";
            }

            dlg.AddExtension = true;
            dlg.ValidateNames = true;
            dlg.Title = StringTable.DBView_DBFilePathDlgBrowseTitle;

            // The project-relative path is made absolute and cut to its directory; an empty result
            // is left as the initial directory unchanged.
            string initialDirectory = Paths.GetPathAbsolutFromProjectPath(path, Settings.Folder);
            if (!string.IsNullOrEmpty(initialDirectory))
                initialDirectory = System.IO.Path.GetDirectoryName(initialDirectory);
            dlg.InitialDirectory = initialDirectory;

            if (!string.IsNullOrEmpty(path))
                dlg.FileName = Paths.GetPathAbsolutFromProjectPath(path, Settings.Folder);

            //Mocking
            MockHelper.Mock.notification.fileDlg = dlg;
            // The dialog is shown through MockHelper so tests can replace it, which is why the
            // chosen name is read from the notification object below rather than from dlg.
            bool? result = MockHelper.Mock.notification.FileShowDialog();

            if (result == true && !string.IsNullOrEmpty(MockHelper.Mock.notification.fileDlgFileName))
            {
                // The chosen file is stored relative to the project folder, depending on
                // IsRelativePath.
                Settings.DBFilePath = Paths.GetPathRelativeFromProjectPath(MockHelper.Mock.notification.fileDlgFileName, Settings.IsRelativePath, Settings.Folder);

                // When the stored value equals the absolute name, no relative form was produced,
                // so the relative option is unchecked to match.
                if (Settings.DBFilePath == MockHelper.Mock.notification.fileDlgFileName)
                    m_oRelative.IsChecked = false;
            }
        }

        private void OnNoOpClick(object e, RoutedEventArgs o)
        {
        }


        /// <summary>
        /// Each get builds a new list from the connection dictionary's keys, so the combo box
        /// receives a snapshot in the dictionary's enumeration order.
        /// </summary>
        public List<string> ConnectionItems
        {
            get
            {
                List<string> items = new List<string>();
                foreach (string item in ProjectSettingsHandler.DataBaseConnections.Keys)
                {
                    items.Add(item);
                }
                return items;
            }
        }

        /// <summary>
        /// Pushes the current Settings values into the combo box and both text fields, then saves
        /// Settings.
        /// </summary>
        public void UpdateConnectionItems()
        {
            cbConnectionItem.ItemsSource = ConnectionItems;
            cbConnectionItem.SelectedItem = Settings.ConnectionItem;
            dbRPath.Valor = Settings.DBFilePath;
            m_oTextBoxConnString.Valor = Settings.ConnectionString;
            Settings.Save();
        }

        /// <summary>
        /// A non-null selection is ignored when it is already the current item or is not a known
        /// connection key; a null selection passes through and sets ConnectionItem to an empty
        /// string.
        /// </summary>
        public void ConnectionItemChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbConnectionItem.SelectedItem != null)
            {
                object item = cbConnectionItem.SelectedItem ?? "";
                if (item.ToString() == Settings.ConnectionItem)
                    return;
                if (!ProjectSettingsHandler.DataBaseConnections.Keys.Contains(cbConnectionItem.SelectedItem ?? ""))
                    return;
            }

            // The previous flag value is kept and restored at the end, so nesting leaves the outer
            // state intact; the setting changes in between form one compound undo entry.
            bool prevTrigger = Settings._isUndoRedo;
            Settings._isUndoRedo = true;
            undoHistory.BeginCompoundDo();
            Settings.ConnectionItem = cbConnectionItem.SelectedItem?.ToString() ?? "";

            // Applies the chosen connection's values to Settings before they are copied into the
            // path and connection-string fields.
            Settings.UpdateConnectionItem(false);

            dbRPath.Valor = Settings.DBFilePath;
            m_oTextBoxConnString.Valor = Settings.ConnectionString;
            // The compound step is closed only while it is still open.
            if (undoHistory.IsCompoundindDo)
                undoHistory.EndCompoundDo();
            Settings._isUndoRedo = prevTrigger; // reset to original value
        }
        #endregion //Dateiauswahldialog

        #region IDisposable Support

        /// <summary>
        /// Release allocated resources.<br/>
        /// <b>Method call recommended to avoid memory leaks when discarding this notification item!</b>
        /// </summary>
        public void Dispose()
        {
            // true --> means called manually, not from garbage collector
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Executes the tasks defined by <see cref="IDisposable"/>.
        /// </summary>
        /// <param name="disposing"><b>true</b> if the method is called manually, <b>false</b> if called via destructor of the garbagecollector.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return here, so cleanup runs once.
            if (isDisposed)
                return;

            //Verwalteten Status (verwaltete Objekte) löschen.
            if (disposing)
            {
                if (undoHistory != null)
                {
                    undoHistory.Clear();
                    undoHistory = null;
                }
                if (UndoableControls != null)
                {
                    UndoableControls.Clear();
                    UndoableControls = null;
                }
                // Removing these registrations stops TagsGrid from holding callbacks into this
                // view.
                TagsGrid.UnregisterUpdateView(TGrid.UpdateGrid);

                TagsGrid.UnregisterRefreshEvent(RefreshTagsGrid);
                TagsGrid.UnregisterSaveDocumentEvent(SaveDocumentFromMenu);

                if (dbDocument != null)
                {
                    dbDocument.UnregisterOnPropertyChanging(DocPropertyChanging);
                    PreviewMouseDown -= OnPreviewMouseDown;
                    dbDocument.Dispose();
                    dbDocument = null;
                }

                if (currentQuery != null)
                {
                    currentQuery.Dispose();
                    currentQuery = null;
                }

                if (queries != null)
                {
                    // Each query is disposed and its slot cleared before the list itself is
                    // dropped.
                    for (int i = 0; i < queries.Count; i++)
                    {
                        if (queries[i] != null)
                        {
                            queries[i].Dispose();
                            queries[i] = null;
                        }
                    }
                    queries.Clear();
                    queries = null;
                }

                filteredItems = null;
                TGrid.Sorting -= OnColumnSorting;
                TGrid.Dispose();
            }
            // The flag is set for both disposing values, so a later call returns at once.
            isDisposed = true;
        }
        #endregion //IDisposable Support

        private void OnGridSizeChanged(object e, SizeChangedEventArgs o)
        {
            // The handler only acts when the sender is a Grid.
            if ((e as System.Windows.Controls.Grid)==null)return;

            double w = ((System.Windows.Controls.Grid)e).ActualWidth;
            if (TGrid==null) return;

            // The layout below assumes exactly two columns; any other count leaves the grid alone.
            if (TGrid.Columns.Count!=2) return;
            Thickness borderThickness = TGrid.BorderThickness;
            double borderWidth = borderThickness.Left
                                 + borderThickness.Right
                                 + TGrid.RowHeaderActualWidth;
            // The grid is never narrower than its borders, row header and both column minimum
            // widths.
            double minGridSize = borderWidth
                + TGrid.Columns[0].MinWidth
                + TGrid.Columns[1].MinWidth;
            TGrid.Width = w < minGridSize ? minGridSize : w;

            double realGridWidth = TGrid.Width;
            DataGridLength w2g = TGrid.Columns[0].Width;
            double g2w = borderWidth + w2g.DisplayValue;
            w2g = TGrid.Columns[1].Width;
            double g2w3 = g2w + w2g.DisplayValue;
            // Example: grid width 500, borders plus row header 20, columns 100 and 200 give 320,
            // so the difference 180 is added and column 1 becomes 380; when the grid is not wider
            // than 320, nothing changes.
            if (!(realGridWidth > g2w3)) return;
            double paddingHeightValue = realGridWidth - g2w3;
            double currentValue = TGrid.Columns[1].Width.DisplayValue;
            TGrid.Columns[1].Width = new DataGridLength(currentValue + paddingHeightValue);
        }

    }
}
