using System.Collections.Generic;

namespace Editors
{
    // The member of the editor interfaces that 030_EventsEditor calls through them besides those of
    // Interfaces.HistoryEditor.cs (EventsDocument.BuildDll compiles every events document of its
    // editor); AbstractEditor holds it.

    public partial interface IEditor
    {
        IList<IDocument> LoadAllDocuments();
    }
}
