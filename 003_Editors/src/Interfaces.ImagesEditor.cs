namespace Editors
{
    /// <summary>
    /// The member of a document the images view (036 ImagesView.FolderPath) calls through IDocument.
    /// </summary>
    public partial interface IDocument
    {
        string Folder { get; }
    }
}
