/*
 * Guards tree operations such as renaming a node or dropping it elsewhere against editor windows
 * that depend on that node. CloseDockableWindows decides which open dockable windows are affected
 * by the node's editor kind, collecting them from the main window's dock manager. It hands each
 * non-empty set to CanCloseDockableWindows, which asks the user once per set, saves dirty
 * documents and closes the windows. A false result from either method means the caller should not
 * go on. KeepRenamedWindowInFocus separately activates a window when it is one of the recognised
 * editor dock types.
 */
namespace Suite.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Shapes;

    using AvalonDock;

    using ConfigSuite;
    using ConfigSuite.Internationalization;
    using Suite.Controls.Dialogs;
    using WPFHelpers.Dialogs;
    using Editors;
    using Kernel;
    using Kernel.Collections;
    using Kernel.Helpers;
    using Kernel.Logger;

    using Graphics.DockableWindows;
    using TagsEditor.DockableWindow;
    using TagsGroupEditor.DockableWindows;

    using Suite.Commands;

    public partial class StudioTreeView : TreeView
    {
        /// <summary>
        /// Establish if any existing open windows need to be closed before proceeding with the operation.
        /// </summary>
        /// <param name="selectedNodeEditorName">
        /// Editor name of the node being dragged.
        /// </param>
        /// <param name="selectedNodePath">
        /// Path of the node being dragged.
        /// </param>
        /// <param name="isDragDrop">
        /// Indicator as to whether the operation is a drag drop.
        /// </param>
        /// <returns>
        /// True if it's valid to proceed with the operation.
        /// </returns>
        private bool CloseDockableWindows(string selectedNodeEditorName, string selectedNodePath, bool isDragDrop)
        {
            // A tags node affects both data type windows and tags group windows, and each set is
            // confirmed separately. The user may therefore see two prompts, and a refusal on the
            // first returns before the second is asked.
            if (selectedNodeEditorName == StringTable.Tags_Name)
            {
                // If the container, its dock manager or its contents are null, both lists stay
                // null and the branch falls through to the final true, so nothing is prompted or
                // closed.
                var main = (Main)_container;

                List<TDock> dataTypeDocks;
                if (main != null && main.dockManager != null && main.dockManager.DockableContents != null)
                {
                    // Data type windows are recognised by their ToString text matching the data
                    // types editor caption, and are then treated as TDock windows.
                    dataTypeDocks = main.dockManager.DockableContents.Where(
                        dc => dc != null
                              && dc.ToString() == StringTable.Editor_DataTypes).Cast<TDock>()
                                                                               .ToList();
                }
                else
                {
                    dataTypeDocks = null;
                }

                // An empty list skips the prompt entirely. A declined or failed close stops here,
                // while success moves on to the tags group check.
                if (dataTypeDocks != null && dataTypeDocks.Count > 0
                    && !this.CanCloseDockableWindows(selectedNodePath, "DataType", dataTypeDocks, isDragDrop))
                {
                    return false;
                }

                List<TagsGroupDock> tagsGroupDocks;
                if (main != null && main.dockManager != null && main.dockManager.DockableContents != null)
                {
                    tagsGroupDocks = main.dockManager.DockableContents.OfType<TagsGroupDock>().ToList();
                }
                else
                {
                    tagsGroupDocks = null;
                }

                if (tagsGroupDocks != null && tagsGroupDocks.Count > 0)
                {
                    // When tags group windows are open, their result decides the outcome. When
                    // none are open, control falls out to return true.
                    return this.CanCloseDockableWindows(selectedNodePath, "TagsGroup", tagsGroupDocks, isDragDrop);
                }
            }
            else if (selectedNodeEditorName == StringTable.DataTypes_Name)
            {
                var main = (Main)_container;

                List<TDock> tagDocks;
                if (main != null && main.dockManager != null && main.dockManager.DockableContents != null)
                {
                    // Every TDock window is included except the one whose document is the node
                    // itself. For example, an operation on a data types node at path P closes all
                    // tag windows except the one showing P.
                    tagDocks = main.dockManager.DockableContents.Where(
                        dc => dc is TDock
                              && ((IView)dc).Document.FullName != selectedNodePath).Cast<TDock>().ToList();
                }
                else
                {
                    tagDocks = null;
                }

                if (tagDocks != null && tagDocks.Count > 0)
                {
                    // This branch ends the check, so its confirm, save and close result is
                    // returned directly.
                    return this.CanCloseDockableWindows(selectedNodePath, "Tag/DataType", tagDocks, isDragDrop);
                }
            }
            else if (selectedNodeEditorName == StringTable.DisplayName_UserObject)
            {
                var main = (Main)_container;

                List<GraphicsDock> graphicDocks;
                if (main != null && main.dockManager != null && main.dockManager.DockableContents != null)
                {
                    // Graphics windows are matched by caption text in the same way as the data
                    // type windows above.
                    graphicDocks = main.dockManager.DockableContents.Where(
                        dc => dc != null && dc.ToString() == StringTable.Editor_Graphics).Cast<GraphicsDock>().ToList();
                }
                else
                {
                    graphicDocks = null;
                }

                if (graphicDocks != null && graphicDocks.Count > 0)
                {
                    return this.CanCloseDockableWindows(selectedNodePath, "Graphic", graphicDocks, isDragDrop);
                }
            }

            // Other editor kinds, or kinds with no matching open windows, need nothing closed.
            return true;
        }

        /// <summary>
        /// Establish if it's valid to close directly affected editor windows.
        /// </summary>
        /// <param name="selectedNodePath">
        /// The path of the node that is being changed.
        /// </param>
        /// <param name="editorType">
        /// The editor type of the node that is being changed.
        /// </param>
        /// <param name="closeWindows">
        /// The docked windows owned by the node, if any.
        /// </param>
        /// <param name="isDragDrop">
        /// Indicator as to whether the operation is a drag drop.
        /// </param>
        /// <typeparam name="Dock">
        /// The type of the dock that requires closing.
        /// </typeparam>
        /// <returns>
        /// True if it's valid to proceed with the operation.
        /// </returns>
        private bool CanCloseDockableWindows<Dock>(string selectedNodePath, string editorType, List<Dock> closeWindows, bool isDragDrop)
            where Dock : DockableContent, IView
        {
            // The node's full name is resolved once and reused in both the confirmation and the
            // error message.
            var selectedNodeFullName = Kernel.Helpers.Paths.GetFullNameFromPath(selectedNodePath);
            // One Yes/No confirmation covers the whole list. The drag-drop flag only selects which
            // message text is shown, and both texts are formatted with the node name and the
            // editor type label.
            if (CustomMessageBox.Show(
                Window.GetWindow(this),
                string.Format(isDragDrop ? StringTable.DropNode_CloseDocuments : StringTable.RenameDocument_CloseDocuments, selectedNodeFullName, editorType),
                StringTable.RenameDocument,
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return false;
            }

            // Iterate all windows to close and try and save
            foreach (var openWindow in closeWindows)
            {
                var document = openWindow.Document;
                // Only dirty documents are saved, and clean windows go straight to Close.
                if (document.IsDirty)
                {
                    // The save runs through the window's own menu command, which returns nothing.
                    // IsDirty is therefore read again afterwards, and a document that is still
                    // dirty means the save did not take.
                    openWindow.MenuCommand("Save");
                    
                    if (document.IsDirty)
                    {
                        // The document path is shown with forward slashes turned into backslashes.
                        CustomMessageBox.Show(
                            Window.GetWindow(this),
                            string.Format(isDragDrop ? StringTable.DropNode_UnableToSaveDocument : StringTable.RenameDocument_UnableToSaveDocument, selectedNodeFullName, document.FullName.Replace("/", @"\")),
                            StringTable.RenameDocument,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);

                        // Windows earlier in the list have already been closed by this point.
                        // Stopping here leaves this window and any later ones open.
                        return false;
                    }
                }

                // Windows are closed one at a time as soon as they are clean, not after the whole
                // list has been checked.
                openWindow.Close();
            }

            return true;
        }

        /// <summary>
        /// Activates the given dockable window if it is one of the known editor windows.
        /// </summary>
        /// <param name="openDockableWindow">
        /// The dockable window to bring into focus.
        /// </param>
        private void KeepRenamedWindowInFocus(IView openDockableWindow)
        {
            // Each as-cast yields null unless the window is that dock type, so at most the
            // matching variables are non-null.
            var tagsGroup = openDockableWindow as TagsEditor.DockableWindow.TDock;
            var tagsGroupDock = openDockableWindow as TagsGroupEditor.DockableWindows.TagsGroupDock;
            var graphic = openDockableWindow as Graphics.DockableWindows.GraphicsDock;
            var events = openDockableWindow as EventsEditor.DockableWindows.EventsDock;
            var recipe = openDockableWindow as RecipeEditor.DockableWindows.RecipeDock;
            var database = openDockableWindow as DatabaseEditor.DockableWindows.DatabaseDock;
            var driver = openDockableWindow as DriverEditor.DockableWindows.DriverDock;
            var opcClient = openDockableWindow as OPCDAClientEditor.DockableWindows.OPCDock;
            var opcuaClient = openDockableWindow as OPCUAClientEditor.DockableWindows.OPCUADock;
            var function = openDockableWindow as FunctionLibrary.DockableWindows.FunctionLibraryDock;
            var rule = openDockableWindow as RuleBasedSystemEditor.DockableWindows.RBSDock;

            DockableContent controlToGainFocus;

            // The history dock is tested first. From here on, the first type in the chain that
            // matches decides which window is activated.
            var history = openDockableWindow as HistoryEditor.DockableContent.HistoryDock;
            if (history != null)
            {
                controlToGainFocus = history;
            }
            else if (tagsGroup != null)
            {
                controlToGainFocus = tagsGroup;
            }
            else if (tagsGroupDock != null)
            {
                controlToGainFocus = tagsGroupDock;
            }
            else if (graphic != null)
            {
                controlToGainFocus = graphic;
            }
            else if (events != null)
            {
                controlToGainFocus = events;
            }
            else if (recipe != null)
            {
                controlToGainFocus = recipe;
            }
            else if (database != null)
            {
                controlToGainFocus = database;
            }
            else if (driver != null)
            {
                controlToGainFocus = driver;
            }
            else if (opcClient != null)
            {
                controlToGainFocus = opcClient;
            }
            else if (opcuaClient != null)
            {
                controlToGainFocus = opcuaClient;
            }
            else if (rule != null)
            {
                controlToGainFocus = rule;
            }
            else if (function != null)
            {
                controlToGainFocus = function;
            }
            else
            {
                // Report, tunneling and script docks are cast only after all the earlier types
                // have failed to match.
                var report = openDockableWindow as ReportEditor.DockableWindows.ReportDock;
                if (report != null)
                {
                    controlToGainFocus = report;
                }
                else
                {
                    var tunneling = openDockableWindow as TunnelingEditor.DockableWindows.TunnelingDock;
                    if (tunneling != null)
                    {
                        controlToGainFocus = tunneling;
                    }
                    else
                    {
                        var script = openDockableWindow as ScriptEditor.DockableWindows.ScriptDock;
                        if (script != null)
                        {
                            controlToGainFocus = script;
                        }
                        else
                        {
                            // Window types that are not recognised leave this null, so nothing
                            // gets activated.
                            controlToGainFocus = null;
                        }
                    }
                }
            }

            var winFocus = controlToGainFocus;
            // The null-conditional call skips activation when no known type matched, including
            // when the argument itself is null.
            winFocus?.Activate();
        }
    }
}
