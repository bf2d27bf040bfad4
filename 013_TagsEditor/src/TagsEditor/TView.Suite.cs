using System.Collections.Generic;

namespace TagsEditor
{
    public partial class TView
    {
        /// <summary>
        /// After a data type import (005 StudioTreeView.MenuCommands.cs) each open tag view is told the documents the import
        /// changed: the view takes the project's data types again.
        /// </summary>
        public void ExitGroupMonitoring(HashSet<string> modifiedDocuments)
        {
            UpdateTagTypes();
        }
    }
}
