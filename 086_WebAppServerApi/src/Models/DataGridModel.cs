/*
 * Plain settings holder for a grid's data: connection item and query, offset and column limit,
 * optional date range, ordering, headers and CSV path.
 */
namespace WebAppServerApi.Models
{
    public class DataGridModel
    {
        public string ConnectionItem { get; set; } = "";
        public string Query { get; set; } = "";
        /// <summary>
        /// Has no initializer, so it starts null.
        /// </summary>
        public string? Filter { get; set; }
        public int MaxColumns { get; set; } = 0;
        public int Offset { get; set; } = 0;
        public int DataGridType { get; set; } = 0;
        public string? StartDate { get; set; } = null;
        public string? EndDate { get; set; } = null;
        public string? DateTimeFields { get; set; } = null;
        public string? CsvPath { get; set; } = null;
        /// <summary>
        /// Unlike the nullable optional fields, this one is never null by default and starts as a
        /// semicolon.
        /// </summary>
        public string CsvSeparator { get; set; } = ";";
        public string? TagError { get; set; } = null;
        public string? OrderBy { get; set; } = null;
        public string? ColumnsInfo { get; set; } = null;
        public string? Headers { get; set; } = null;
        /// <summary>
        /// Held as text, not a bool, starting as "True".
        /// </summary>
        public string? IsRelativePath { get; set; } = "True";

    }
}
