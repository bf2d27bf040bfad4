using System.Collections.Generic;

namespace Editors
{
    /// <summary>
    /// The members of a document the service editor (067: SEditor, SDocument) calls through IDocument.
    /// </summary>
    public partial interface IDocument
    {
        string FullNameDocument { get; }

        void Save();

        bool BuildDll(bool isRuntime = false);
    }

    /// <summary>
    /// The members of an editor a service document (067 SDocument) calls through its Editor.
    /// </summary>
    public partial interface IEditor
    {
        string DocDirectory { get; }

        IDocument CreateDocument(string path);

        IList<IDocument> LoadAllDocuments();
    }
}
