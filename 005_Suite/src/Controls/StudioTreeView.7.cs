/*
 * Implements the tree view's password-protection command and a few small command helpers. The
 * can-execute handler opens the selected node's document and reads its stored engineering
 * password. The execute handler then finds or opens the document, checks the project hash and the
 * dirty flag, and picks the new password. If the document already has a real password, that
 * password is replaced by the project engineering access password; otherwise a dialog asks for
 * one. SetDocumentPassword stores the password according to the document type, calls UpdateEPHC
 * and saves. The rule checks delegate to RbsHelper.
 */
namespace Suite.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using Xceed.Wpf.Toolkit;
    using ConfigSuite;
    using ConfigSuite.Internationalization;
    using ConfigSuite.ProjectSettings;
    using Editors;
    using Editors.Export;
    using Kernel;
    using TagsEditor;
    using Graphics;
    using Graphics.Import;
    using Kernel.Helpers;
    using Kernel.Messages;
    using LanguageEditor;
    using RibbonControlsLibrary;
    using Cursors = System.Windows.Input.Cursors;
    using WPFHelpers;
    using KeyEventArgs = System.Windows.Input.KeyEventArgs;
    using SplitButton = RibbonControlsLibrary.SplitButton;
    using DockState = OutputTabs.OutputDocument.DockStateEnum;
    using SVFunctionLibrary.Dialogs;
    using Kernel.Tag;
    using Suite;
    using Suite.Dialogs;

    public partial class StudioTreeView : TreeView
    {
        #region MenuCommands

        /// <summary>
        /// Decides whether a tree node may get a per-document password.
        /// </summary>
        bool CanBePasswordProtected(StudioTreeNode node)
        {
            // Null nodes, system templates and the node named SystemTags are excluded before the
            // editor is touched.
            if (node == null || node.IsSystemTemplate || node.NodeName == "SystemTags")
                return false;

            // Only editors derived from AbstractEditor qualify, and then only if they can create
            // documents.
            if (node.Editor is Editors.AbstractEditor)
                return node.Editor.CanCreateDocument;
            else return false;
        }
        
        private void ProtectWithPassword_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            string currPass = null;
            string defaultPass = null;
            // canDo stays false unless the node qualifies and the routed command is
            // ProtectWithPassword itself.
            bool canDo = false;

            IDocument document;
            if (CanBePasswordProtected(SelectedNode))
            {
                document = SelectedNode.OpenDocument(true);
                if (document == null)
                {
                    e.CanExecute = false;
                    return;
                }
                currPass = document.EngineeringPassword;
                TagsEditor.TDocument tagDoc = document as TagsEditor.TDocument;
                EventsEditor.EventsDocument eventsDoc = document as EventsEditor.EventsDocument;
                // Tag and events documents keep their password on an inner object, which overrides
                // the value read from the document.
                if (tagDoc != null)
                    currPass = tagDoc.Manager.EngineeringPassword;
                else if (eventsDoc != null)
                    currPass = eventsDoc.eventsList.EngineeringPassword;

                // The encrypted default password is built so it can be compared with the stored
                // value, which is treated as encrypted too.
                defaultPass = ConfigSuite.Security.PermissionConfig._crypt.Encrypt(ConfigSuite.Security.PermissionConfig._defPass);

                RoutedUICommand routedCommand = e.Command as RoutedUICommand;
                canDo = routedCommand != null && routedCommand.Name == nameof(EditorCommands.ProtectWithPassword);
            }

            // A stored password counts as real only if it is non-empty and differs from both the
            // encrypted default and the project engineering access password.
            bool tempCanDo = !string.IsNullOrEmpty(currPass) && currPass != defaultPass && currPass != ProjectSettingsHandler.EngineeringAccessPassword;
            // The XOR gives these cases: the ProtectWithPassword command on a node without a real
            // password is enabled, and on a node with one it is disabled. Any other command routed
            // here is enabled only when a real password exists. A node that cannot be protected
            // leaves both flags false, so the command is disabled.
            e.CanExecute = canDo ^ tempCanDo;
        }
        
        private void ProtectWithPassword_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            IDocument document = null;
            bool hasPass;
            string oldPass, newPass = string.Empty;

            if (Application.Current != null)
            {
                Main m = Application.Current.MainWindow as Main;

                // In case the application is closed while we're trying to set a new password to a document,
                // we shouldn't want to show up a dialog.
                if (m != null)
                {
                    // An open view's document is preferred, so the change applies to the instance
                    // being edited.
                    IView openedView = m.IsViewOpened(SelectedNode.Path);
                    if (openedView != null)
                        document = openedView.Document;
                }
            }

            // If the document is not opened, open it.
            if (document == null)
                document = SelectedNode.OpenDocument(false);

            if (document == null)
                return;

            // Validate the hash to see if the project was modified
            if (!ConfigSuite.ProjectSettings.ProjectSettingsHandler.ValidateHashCode())
            {
                WPFHelpers.Dialogs.CustomMessageBox.Show(StringTable.Error_HashDoesntMatch_DlgChangeEngPassMsg, StringTable.Error_HashDoesntMatch_DlgTitle, MessageBoxButton.OK);

                MessageData msgData = new MessageData(StringTable.Error_HashDoesntMatch_DlgChangeEngPassMsg,
                Paths.ProjectFile + ".prj");

                Logger.Log(LogLevel.MessageSeverity.Warning, msgData);

                return;
            }

            // Check the doc to see if it is not dirty
            if (document.IsDirty)
            {
                WPFHelpers.Dialogs.CustomMessageBox.Show(StringTable.ProtectWithPassword_DocumentDirty);
                return;
            }

            oldPass = document.EngineeringPassword;
            TagsEditor.TDocument tagDoc = document as TagsEditor.TDocument;
            EventsEditor.EventsDocument eventsDoc = document as EventsEditor.EventsDocument;
            if (tagDoc != null)
                oldPass = tagDoc.Manager.EngineeringPassword;
            else if (eventsDoc != null)
                oldPass = eventsDoc.eventsList.EngineeringPassword;

            string defaultPass = ConfigSuite.Security.PermissionConfig._crypt.Encrypt(ConfigSuite.Security.PermissionConfig._defPass);

            // Uses the same real-password test as the can-execute handler.
            hasPass = !string.IsNullOrEmpty(oldPass) && oldPass != defaultPass && oldPass != ProjectSettingsHandler.EngineeringAccessPassword;

            // With a real password present, the project engineering access password is written
            // instead. The real-password test treats that value as no password, so the command
            // works as a toggle.
            if (hasPass)
            {
                newPass = ProjectSettingsHandler.EngineeringAccessPassword;
            }
            else
            {
                // The dialog is only needed when a new password must be entered; cancelling
                // returns without changes.
                AccessEngineeringConfigDlg dlg = new AccessEngineeringConfigDlg(true);

                try
                {
                    dlg.Owner = Application.Current.MainWindow;

                    dlg.ShowDialog();

                    if (!dlg.DialogResult.GetValueOrDefault())
                        return;

                    // User has introduced new password, get it.
                    newPass = dlg.GetPasswordHash();
                }
                finally
                {
                    // The finally block disposes the dialog on both the cancel return and the
                    // normal path.
                    if(dlg != null)
                        dlg.Dispose();
                }
            }

            SetDocumentPassword(document, newPass, hasPass);
        }

        /// <summary>
        /// encryptedPassword is stored as given, with no hashing here; hasPassword is passed to
        /// Main for validation.
        /// </summary>
        public void SetDocumentPassword(IDocument document, String encryptedPassword, bool hasPassword)
        {
            // If Main rejects the engineering password check, nothing is changed or logged.
            if (!(this._container as Main).ValidateEngineeringPassword(document, hasPassword))
                return;

            TagsEditor.TDocument tagDoc = document as TagsEditor.TDocument;

            if (tagDoc != null)
            {
                TagManager manager = tagDoc.Manager;
                if (manager == null)
                    return;

                // The password is set before UpdateEPHC so the update works from the new value,
                // and both happen before saving.
                manager.EngineeringPassword = encryptedPassword;
                manager.UpdateEPHC();

                // A tag document is saved through a view's Save menu command, so a view is created
                // when none is open.
                IView view = (this._container as Main).dockManager.isOpened(document.Path);

                if (view == null)
                    view = document.Editor.CreateView(document.Path);

                view.MenuCommand("Save");
            }
            else
            {
                EventsEditor.EventsDocument eventsDoc = document as EventsEditor.EventsDocument;

                if (eventsDoc != null)
                {
                    // Events documents store the password on their events list and save directly.
                    eventsDoc.eventsList.EngineeringPassword = encryptedPassword;
                    eventsDoc.eventsList.UpdateEPHC();
                    eventsDoc.Save();
                }
                else
                {
                    GDocument graphicsDoc = document as GDocument;

                    if (graphicsDoc != null)
                    {
                        graphicsDoc.EngineeringPassword = encryptedPassword;
                        graphicsDoc.UpdateEPHC();
                        // Graphics documents call LoadAllContainers(false) after the password
                        // update and before Save.
                        graphicsDoc.LoadAllContainers(false);
                        graphicsDoc.Save();
                    }
                    else
                    {
                        // Any other document type stores the password on the document itself.
                        document.EngineeringPassword = encryptedPassword;
                        document.UpdateEPHC();
                        document.Save();
                    }
                }
            }

            // The success message is logged only after one of the save paths has run.
            Logger.Log(LogLevel.MessageSeverity.Info, string.Format(StringTable.ProtectWithPassword_Success, document.Name));
        }

        #endregion

        /// <summary>
        /// Rename checks pass the new name to RbsHelper.CanChangeRuleNode along with the container
        /// and editor.
        /// </summary>
        public bool CanRenameRule(RuleBasedSystemEditor.RBSEditor rbsEditor, string oldPath, string newName, bool isML) 
        {
            return RuleBasedSystemEditor.Helpers.RbsHelper.CanChangeRuleNode(this._container, rbsEditor, oldPath, newName, isML);
        }

        private bool CanDeleteRule(RuleBasedSystemEditor.RBSEditor rbsEditor, string path, bool isML) 
        {
            // A delete check uses the same helper with a null new name.
            return RuleBasedSystemEditor.Helpers.RbsHelper.CanChangeRuleNode(this._container, rbsEditor, path, null, isML);
        } 
        #region Device Editor UI Logic

        private void NewDevice_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            NewDevice();
        }

        private void NewDevice_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Creating a device is always allowed, with no check of the selected node.
            e.CanExecute = true;
        }
        #endregion
    }
}
