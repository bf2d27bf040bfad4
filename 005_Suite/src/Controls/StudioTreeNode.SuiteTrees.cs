using System;

namespace Suite.Controls
{
    /// <summary>
    /// The document name a rename compares against the editor's other documents (StudioTreeNode.RenameNode.cs rename check):
    /// IsDifferentName leaves the document being renamed (TargetName, relative to the editor folder) out of the list.
    /// </summary>
    internal class NameMismatchFilter
    {
        public string TargetName { get; set; }

        public bool IsDifferentName(string name)
        {
            return !string.Equals(name, TargetName, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// The upper-cased form of a document name under which the rename check compares names (StudioTreeNode.RenameNode.cs).
    /// </summary>
    internal class NameTransformCache
    {
        public static readonly NameTransformCache Instance = new NameTransformCache();

        public string ToUpperName(string name)
        {
            return name.ToUpper();
        }
    }
}

namespace Suite.Controls
{
    /// <summary>
    /// The tests of a document dragged to another folder (StudioTreeView.DropAndInit.cs DropFile): the open tags dock of the moved
    /// document (fromNode), and the root nodes of its editor.
    /// </summary>
    internal class DockDocumentMatcher
    {
        public StudioTreeView Tree;

        public StudioTreeNode fromNode;

        public bool MatchesDockDocument(AvalonDock.DockableContent content)
        {
            return content is TagsEditor.DockableWindow.TDock dock && dock.Document != null
                && string.Equals(dock.Document.Path, fromNode.Path, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsSameEditor(StudioTreeNode node)
        {
            return node.Editor != null && fromNode.Editor != null && node.Editor.Name == fromNode.Editor.Name;
        }
    }

    /// <summary>The node selector of DropFile's editor nodes (each node as it is).</summary>
    internal class DelegateCache
    {
        public static readonly DelegateCache Instance2 = new DelegateCache();

        public StudioTreeNode ReturnNodeItem(StudioTreeNode node)
        {
            return node;
        }
    }

    /// <summary>
    /// The open windows a rename must save and close first (StudioTreeView.DeleteRename.cs Rename_Click): those of the documents
    /// inside the renamed folder, or the renamed document's own (selectedNodePath).
    /// </summary>
    internal class DockableWindowValidator
    {
        public StudioTreeView Tree;

        public string selectedNodePath;

        public bool ValidateFolderWindow(AvalonDock.DockableContent content)
        {
            string path = (content as Editors.IView)?.Document?.Path;
            string folder = selectedNodePath?.Replace('/', '\\').TrimEnd('\\') + "\\";
            return path != null && path.Replace('/', '\\').StartsWith(folder, StringComparison.OrdinalIgnoreCase);
        }

        public bool ValidateDocumentWindow(AvalonDock.DockableContent content)
        {
            string path = (content as Editors.IView)?.Document?.Path;
            return path != null && string.Equals(path.Replace('/', '\\'), selectedNodePath?.Replace('/', '\\'), StringComparison.OrdinalIgnoreCase);
        }
    }
}
