using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Kernel.Helpers;
using Kernel.Messages;

namespace Editors
{
    // Members of the editor interfaces that the studio's project and logical trees (005 StudioTreeView, StudioTreeNode,
    // LogicalTreeView) call through them: AbstractEditor and AbstractDocument hold those of IEditor and IDocument (an
    // editor that marks none of its documents deprecated keeps the default), the studio window (005 Main) those of
    // IViewContainer.

    public partial interface IEditor
    {
        ELogicalTreeOrder getLogicalTreeOrder { get; }

        bool IncludeInLogicalTree { get; }

        bool IncludeDocsInLogicalTree { get; }

        BitmapImage DocumentIcon { get; }

        BitmapImage EditorIcon { get; }

        bool CanDeleteDocument { get; }

        bool CanRenameDocument { get; }

        bool CanCreateFolderDoc { get; }

        bool IsImages { get; }

        bool IsLanguage { get; }

        bool IsSymbolLibrary { get; }

        bool IsDeprecated => false;

        bool IsDeletable(string sPath);

        bool CanRenameFolder(string folderName, string parentPath);

        void RenameFolder(string oldPath, string newPath, List<string> filesToRename = null);

        void InitializeFolder(string path);

        void CreateDeviceDocument(string path, object info = null);
    }

    public partial interface IDocument
    {
        event EventHandler Closed;

        Dictionary<ReservedWordsErrors, List<string>> UpdateReservedWords();

        void RegisterOnUpdateReservedWords(UpdateReservedWordsEnvetHandler handler);
    }

    public partial interface IViewContainer
    {
        IView OpenView(string path);

        IView OpenView(string path, IEditor editor);

        bool DeleteViewDocument(string path);

        void HighlightObject(string sPath, EditorReference objReference);
    }
}
