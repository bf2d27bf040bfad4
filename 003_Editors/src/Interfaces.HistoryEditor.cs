namespace Editors
{
    // Members of the editor interfaces that 034_HistoryEditor calls through them (HistEditor.UpgradeVersion on
    // the documents LoadAllDocuments gives, HistoryDocument.Validate on its editor); AbstractDocument and
    // AbstractEditor hold them.

    public partial interface IDocument
    {
        string FullNameDocument { get; }

        bool BuildDll(bool isRuntime = false);

        void Save();
    }

    public partial interface IEditor
    {
        string DocDirectory { get; }
    }
}
