using System.Collections.Generic;

namespace ReportEditor.Utils
{
    /// <summary>
    /// The report's tables in document order, as GetTablesInfo finds them: each one's alignment on the
    /// page ("Left", "Center", "Right") and, for a data grid, its grid lines option. The HTML, PDF and
    /// RTF exports (ManageTables, the column alignment) read them.
    /// </summary>
    public class TablesInfo
    {
        public TablesInfo(List<string> aligns, List<int> gridLinesVisibility)
        {
            Aligns = aligns;
            GridLinesVisibility = gridLinesVisibility;
        }

        public List<string> Aligns { get; }

        public List<int> GridLinesVisibility { get; }
    }
}
