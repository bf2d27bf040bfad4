namespace Editors.Controls
{
    public delegate void OpenDocumentFromCommunicationHandler(string path);

    public static partial class Communication
    {
        /// <summary>The studio's handler (005 Main.OnOpenDocumentRequested) that opens a communication document's view.</summary>
        public static event OpenDocumentFromCommunicationHandler openDocumentFromCommunicationEvent;
    }
}
