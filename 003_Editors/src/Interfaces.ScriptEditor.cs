namespace Editors
{
    // The IEditor member the service editor (067) calls; its other calls are declared in
    // Interfaces.HistoryEditor.cs and Interfaces.EventsEditor.cs.
    public partial interface IEditor
    {
        IDocument CreateDocument(string path);
    }
}
