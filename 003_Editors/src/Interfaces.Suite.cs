using System;
using System.Collections.Generic;
using System.Windows;
using Kernel.Messages;

namespace Editors
{
    // Members of the editor interfaces that the studio (005 Main) calls through them: AbstractDocument and
    // AbstractEditor hold those of IDocument and IEditor; the views and their docks hold those of IView (a view
    // that has no undo, no inner element or no properties of its own keeps the default below).

    public partial interface IDocument : IDisposable
    {
        bool IsReadOnly { get; }

        bool HasFile { get; set; }

        string EngineeringPassword { get; set; }

        event ReplaceExistentHandler ReplaceExistent;

        event CheckFileSameNameOpenedHandler CheckFileSameNameOpened;

        bool Validate(ref List<MessageData> errors, bool detailedValition);

        bool Close();

        void Rename(string newPath);

        bool ValidateEPHC(string encryptedPassword = null);

        void UpdateEPHC();

        List<MessageData> GetTagReferences(string searchEntry, bool IsCaseSensitive, bool isMatchWholeWord, bool replace, string newName);
    }

    public partial interface IEditor
    {
        Uri EditorIconUri { get; }

        bool CanSaveAsDocument { get; }

        bool CanCreateDocument { get; }

        IView CreateView(string path);

        IView CreateView(IDocument doc);

        IList<string> GetAllDocuments();

        void UpdateFolderPath();
    }

    public partial interface IView
    {
        FrameworkElement Container => null;

        object Content => null;

        int UndoCount => 0;

        int RedoCount => 0;

        void Undo() { }

        void Redo() { }

        void UpdateData() { }

        void Highlight(EditorReference reference) { }

        IPropertyContainer getPropertyForDoc() => null;
    }
}
