namespace Editors
{
    /// <summary>
    /// Members the OPC HDA client editor (039) calls through IDocument; AbstractDocument has them.
    /// </summary>
    public partial interface IDocument
    {
        string FullNameDocument { get; }

        void Save();

        bool BuildDll(bool isRuntime = false);
    }

    /// <summary>
    /// Members the OPC HDA client editor (039) calls through IEditor; AbstractEditor has them.
    /// </summary>
    public partial interface IEditor
    {
        string DocDirectory { get; }
    }
}
