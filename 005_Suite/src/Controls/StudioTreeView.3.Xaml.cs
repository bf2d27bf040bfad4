/*
 * Decides whether an open docked editor window shows the document selected in the studio tree, or
 * shows a document inside a selected folder. Both checks dispatch on the window's concrete dock
 * type and read that window's Document.Path. On both sides every forward slash is turned into a
 * backslash, so mixed separators still compare equal. The document check needs the whole path to
 * be equal, while the folder check only needs the selected path to occur somewhere within the
 * window's path. Both list the same fifteen dock types in the same order and return false for any
 * other object.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Application;
using Suite.Controls;

namespace Suite.Controls
{
    /// <summary>
    /// Interaction logic for StudioTreeView.xaml
    /// </summary>
    public partial class StudioTreeView : TreeView
    {
        /// <summary>
        /// Returns true only when the window is one of the known editor docks and its document path
        /// equals the selected node path after separator normalization. String equality here is
        /// ordinal and case-sensitive, so paths that differ only in letter case give false.
        /// </summary>
        private bool ValidateDockableWindowType_Document(object openDockableWindow, string selectedNodePath)
        {

            // A type pattern never matches null, so a null window falls through every branch to
            // the final false. When a branch matches, its result is returned at once and later
            // branches are not tried.
            if (openDockableWindow is TagsEditor.DockableWindow.TDock tagsdockableWindow)
            {
                // Example: a Document.Path of Project/Tags/Main and a selected path of
                // Project\Tags\Main both become Project\Tags\Main, so the result is true, while a
                // selected Project\Tags\Mains would give false.
                return tagsdockableWindow.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\");
            }
            else if (openDockableWindow is TagsGroupEditor.DockableWindows.TagsGroupDock tagsGroupDockableWindow)
            {
                // Each remaining branch repeats the same normalized equality on its own dock type,
                // so supporting another editor type means adding a branch here and a matching one
                // in the folder check.
                return tagsGroupDockableWindow.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\");
            }
            else if (openDockableWindow is Graphics.DockableWindows.GraphicsDock graphicsDockableWindow)
            {
                return graphicsDockableWindow.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\");
            }
            else if (openDockableWindow is ScriptEditor.DockableWindows.ScriptDock scriptDockableWindow)
            {
                return scriptDockableWindow.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\");
            }
            else if (openDockableWindow is EventsEditor.DockableWindows.EventsDock eventDockableWindow)
            {
                return eventDockableWindow.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\");
            }
            else if (openDockableWindow is HistoryEditor.DockableContent.HistoryDock historyDockableWindow)
            {
                return historyDockableWindow.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\");
            }
            else if (openDockableWindow is RecipeEditor.DockableWindows.RecipeDock recipeDockableWindow)
            {
                return recipeDockableWindow.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\");
            }
            else if (openDockableWindow is ReportEditor.DockableWindows.ReportDock reportDockableWindow)
            {
                return reportDockableWindow.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\");
            }
            else if (openDockableWindow is TunnelingEditor.DockableWindows.TunnelingDock tunnelingDockableWindow)
            {
                return tunnelingDockableWindow.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\");
            }
            else if (openDockableWindow is DatabaseEditor.DockableWindows.DatabaseDock databaseDockableWindow)
            {
                return databaseDockableWindow.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\");
            }
            else if (openDockableWindow is DriverEditor.DockableWindows.DriverDock driverDockableWindow)
            {
                return driverDockableWindow.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\");
            }
            else if (openDockableWindow is OPCDAClientEditor.DockableWindows.OPCDock opcDAClientDockableWindow)
            {
                // The OPC DA and OPC UA client docks are distinct types, so each needs its own
                // branch even though the comparison is identical.
                return opcDAClientDockableWindow.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\");
            }
            else if (openDockableWindow is OPCUAClientEditor.DockableWindows.OPCUADock opcUAClienDockableWindow)
            {
                return opcUAClienDockableWindow.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\");
            }
            else if (openDockableWindow is FunctionLibrary.DockableWindows.FunctionLibraryDock functionLibraryDockableWindow)
            {
                return functionLibraryDockableWindow.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\");
            }
            else if (openDockableWindow is RuleBasedSystemEditor.DockableWindows.RBSDock RBSDockableWindow)
            {
                return RBSDockableWindow.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\");
            }

            // Reached for null or for an object of any other type, so unrecognized windows never
            // count as showing the selected node.
            return false;
        }

        /// <summary>
        /// Returns true when the selected path, after separator normalization, appears anywhere in
        /// the window's normalized document path. It is the substring counterpart of the document
        /// check and uses the same type dispatch.
        /// </summary>
        private bool ValidateDockableWindowType_Folder(object openDockableWindow, string selectedNodePath)
        {

            // Same dispatch as the document check: null and unknown types skip every branch, and
            // the first matching dock type decides the result.
            if (openDockableWindow is TagsEditor.DockableWindow.TDock tagsdockableWindow)
            {
                // Example: a selected folder Project/Tags becomes Project\Tags, which occurs in
                // Project\Tags\Main, so the result is true. Contains is ordinal and
                // case-sensitive. A null selectedNodePath is only dereferenced once a branch
                // matches, so it throws NullReferenceException there but yields false for
                // unrecognized windows.
                return tagsdockableWindow.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"));
            }
            else if (openDockableWindow is TagsGroupEditor.DockableWindows.TagsGroupDock tagsGroupDockableWindow)
            {
                return tagsGroupDockableWindow.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"));
            }
            else if (openDockableWindow is Graphics.DockableWindows.GraphicsDock graphicsDockableWindow)
            {
                return graphicsDockableWindow.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"));
            }
            else if (openDockableWindow is ScriptEditor.DockableWindows.ScriptDock scriptDockableWindow)
            {
                return scriptDockableWindow.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"));
            }
            else if (openDockableWindow is EventsEditor.DockableWindows.EventsDock eventDockableWindow)
            {
                return eventDockableWindow.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"));
            }
            else if (openDockableWindow is HistoryEditor.DockableContent.HistoryDock historyDockableWindow)
            {
                return historyDockableWindow.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"));
            }
            else if (openDockableWindow is RecipeEditor.DockableWindows.RecipeDock recipeDockableWindow)
            {
                return recipeDockableWindow.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"));
            }
            else if (openDockableWindow is ReportEditor.DockableWindows.ReportDock reportDockableWindow)
            {
                return reportDockableWindow.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"));
            }
            else if (openDockableWindow is TunnelingEditor.DockableWindows.TunnelingDock tunnelingDockableWindow)
            {
                return tunnelingDockableWindow.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"));
            }
            else if (openDockableWindow is DatabaseEditor.DockableWindows.DatabaseDock databaseDockableWindow)
            {
                return databaseDockableWindow.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"));
            }
            else if (openDockableWindow is DriverEditor.DockableWindows.DriverDock driverDockableWindow)
            {
                return driverDockableWindow.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"));
            }
            else if (openDockableWindow is OPCDAClientEditor.DockableWindows.OPCDock opcDAClientDockableWindow)
            {
                return opcDAClientDockableWindow.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"));
            }
            else if (openDockableWindow is OPCUAClientEditor.DockableWindows.OPCUADock opcUAClienDockableWindow)
            {
                return opcUAClienDockableWindow.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"));
            }
            else if (openDockableWindow is FunctionLibrary.DockableWindows.FunctionLibraryDock functionLibraryDockableWindow)
            {
                return functionLibraryDockableWindow.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"));
            }
            else if (openDockableWindow is RuleBasedSystemEditor.DockableWindows.RBSDock RBSDockableWindow)
            {
                return RBSDockableWindow.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"));
            }

            // Null or unrecognized windows never count as lying under the selected folder.
            return false;
        }

    }

}
