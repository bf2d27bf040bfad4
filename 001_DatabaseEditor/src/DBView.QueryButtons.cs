/*
 * Handles the query buttons of the database view: opening the advanced settings dialog, and
 * adding, renaming and deleting named queries of dbDocument. Each dialog is shown through
 * Mock.notification, so genericWindow and genericWOwner are set before it opens. Add, rename and
 * delete each push a memento that describes the reverse action, so undo can restore the earlier
 * state. Rename and delete wrap their steps in a compound undo step. After each change the query
 * combo is refilled from SettingsForCombo.QueriesForCombo and SelectedQuery is updated.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Memento;
using WPFHelpers.Dialogs;
using WPFHelpers.MockHelper;

namespace DatabaseEditor
{
    public partial class DBView : ICommunicationView
    {
        #region Events

        private void OnAdvancedClick(object sender, RoutedEventArgs e)
        {
            // The using block disposes the advanced window once its modal dialog returns.
            using (DBAdvanced w = new DBAdvanced(dbDocument))
            {
                w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // GenericShowDialog reads the window and owner from these two fields, so both must
                // be set before the call.
                Mock.notification.genericWindow = w;
                Mock.notification.genericWOwner = Mock.MainWindow;
                Mock.notification.GenericShowDialog();
            }
        }

        private void OnAddQueryClick(object sender, RoutedEventArgs e)
        {
            NameDialog dialog = new NameDialog();
            Mock.notification.genericWindow = dialog;
            Mock.notification.genericWOwner = Mock.MainWindow;
            // On confirm, the entered name is read from Mock.notification.nameDlgReturnedName
            // rather than from the dialog.
            if (dialog.AskName())
            {
                DBQuery q = new DBQuery(dbDocument);
                q.Name = Mock.notification.nameDlgReturnedName;
                // On a duplicate name, an error is shown and the handler calls itself again so the
                // user can pick another name. The return then stops this call from adding the
                // query.
                foreach (string key in dbDocument.Queries.Keys)
                {
                    if (key == q.Name)
                    {
                        CustomMessageBox.Show(Window.GetWindow(this), String.Format(StringTable.AddTag_InvalidQuery_Error, q.Name, dbDocument.Name), StringTable.Notification);
                        OnAddQueryClick(sender, e);
                        return;
                    }
                }
                dbDocument.AddQuery(q);
                // The index from UndoableControls identifies the query inside the RemoveQueryArgs
                // memento, which removes it again on undo.
                int idx = UndoableControls.Add(q);
                PushMemento(new RemoveQueryArgs(idx, q));
                queries.Add(currentQuery);
                cbNameQuery.ItemsSource = SettingsForCombo.QueriesForCombo;
                // A new query gets the first available table as its default, if there is one.
                if (q.Tables.Count() > 0)
                {
                    q.Table = q.Tables.First();
                }
                SelectedQuery = q;
                // Once at least one query exists, Delete and Rename are turned back on.
                if (dbDocument.Queries.Count > 0)
                {
                    if (!DeleteButton.IsEnabled && !RenameButton.IsEnabled)
                    {
                        DeleteButton.IsEnabled = true;
                        RenameButton.IsEnabled = true;
                    }
                }
            }
            dialog.Dispose();
            dialog = null;
        }

        private void OnRenameQueryClick(object sender, RoutedEventArgs e)
        {
            // Renaming needs a selected query. Without one, a notice is shown instead.
            if (currentQuery == null)
            {
                Mock.notification.Show(Window.GetWindow(this), StringTable.DBSelectQuery);
                return;
            }
            NameDialog dialog = new NameDialog();
            DBQuery selQ = currentQuery;
            dialog.setText(selQ.Name);
            Mock.notification.genericWindow = dialog;
            Mock.notification.genericWOwner = Mock.MainWindow;
            if (dialog.AskName())
            {
                DBQuery q = new DBQuery(dbDocument);
                q = currentQuery;
                string oldName = currentQuery.Name;
                foreach (string key in dbDocument.Queries.Keys)
                {
                    // Keeping the unchanged name also matches an existing key, so it is reported
                    // as a duplicate.
                    if (key == Mock.notification.nameDlgReturnedName)
                    {
                        CustomMessageBox.Show(Window.GetWindow(this), StringTable.AddTag_InvalidQuery_Error, StringTable.Notification);
                        // Under unit tests the dialog is not reopened, and the method just
                        // returns.
                        if (!ProjectSettingsHandler.IsUnitTest)
                            OnRenameQueryClick(sender, e);
                        return;
                    }
                }

                int idx = UndoableControls.Add(selQ);
                undoHistory.BeginCompoundDo();
                // The memento stores both the old and the new name so that undo can restore the
                // old one.
                PushMemento(new RenameQueryArgs(idx, q, selQ.Name, Mock.notification.nameDlgReturnedName));
                dbDocument.RemoveQuery(currentQuery);
                dbDocument.RenameQuery(q, Mock.notification.nameDlgReturnedName);
                // ItemsSource is cleared first so the combo rebuilds its items from the new list.
                cbNameQuery.ItemsSource = null;
                cbNameQuery.ItemsSource = SettingsForCombo.QueriesForCombo;
                SelectedQuery = q;
                // Tags that refer to the old query name are switched to the new name.
                RenameQueryInTags(oldName, Mock.notification.nameDlgReturnedName);
                undoHistory.EndCompoundDo();
            }
            dialog.Dispose();
            dialog = null;
        }

        private void OnDeleteQueryClick(object sender, RoutedEventArgs e)
        {
            if (currentQuery == null)
                return;
            if (Mock.notification.Show(Window.GetWindow(this), StringTable.DBView_DeleteQuery_Confirm_Text, StringTable.StudioTreeView_Delete_Confirm_Caption, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                int idx = UndoableControls.Add(currentQuery);
                undoHistory.BeginCompoundDo();
                // AddQueryArgs lets undo add the deleted query back at its recorded index.
                PushMemento(new AddQueryArgs(idx, currentQuery));
                // The name is saved before removal because UpdateTagsGridItems needs it
                // afterwards.
                string name = currentQuery.Name;
                dbDocument.RemoveQuery(currentQuery);
                // After a delete, the first remaining query is selected. If none remain, the
                // selection is cleared.
                if (dbDocument.Queries.Count == 0)
                {
                    SelectedQuery = null;
                }
                else
                    SelectedQuery = dbDocument.Queries.Values.ToArray()[0];
                queries.Add(currentQuery);
                cbNameQuery.ItemsSource = SettingsForCombo.QueriesForCombo;
                UpdateTagsGridItems(name);
                undoHistory.EndCompoundDo();
                // When no queries remain, Delete and Rename are disabled until a query is added.
                if (dbDocument.Queries.Count == 0)
                {
                    if (DeleteButton.IsEnabled && RenameButton.IsEnabled)
                    {
                        DeleteButton.IsEnabled = false;
                        RenameButton.IsEnabled = false;
                    }
                }
            }
        }
        #endregion
    }
}
