/*
 * Finds a report by path among the documents a shared RepEditor lists, and opens it as a
 * ReportDocument, or returns null when none match.
 */
using ReportEditor;
using System.Collections.Generic;

namespace GrpcService.HelpersGrpc
{
    public abstract class PHIReportsUtil
    {
        static private RepEditor RepEditorDoc = new RepEditor();
        static public IList<string> ReportDocs => RepEditorDoc.GetAllDocuments();
        static public ReportDocument GetReportDocument(string ReportFile)
        {
            var ls = ReportDocs;
            foreach (var s in ls)
            {
                // Backslashes become slashes and case is ignored, so a listed "a\b.rpt" matches
                // "A/B.rpt".
                if (s.Replace(@"\", "/").ToUpper().CompareTo(ReportFile.ToUpper()) == 0)
                {
                    ReportDocument rd = RepEditorDoc.CreateDocument(ReportFile) as ReportDocument;
                    return rd;
                }
            }
            return null;
        }

    }
}
