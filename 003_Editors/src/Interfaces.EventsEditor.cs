using System.Collections.Generic;

namespace Editors
{
    /// <summary>
    /// The members the editor parts call through IEditor (AbstractEditor declares them): the
    /// editor's documents folder and all its documents.
    /// </summary>
    public partial interface IEditor
    {
        string DocDirectory { get; }

        IList<IDocument> LoadAllDocuments();
    }

    /// <summary>
    /// The members the editor parts call through IDocument (AbstractDocument declares them): builds
    /// the document's compiled logic; its name for messages.
    /// </summary>
    public partial interface IDocument
    {
        string FullNameDocument { get; }

        bool BuildDll(bool isRuntime = false);
    }
}
