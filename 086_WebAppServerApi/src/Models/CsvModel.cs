/*
 * Plain settings holder for a CSV file location and one cell; each string starts empty rather than
 * null.
 */
namespace WebAppServerApi.Models
{
    public class CsvModel
    {
        public string CsvPath { get; set; } = "";
        /// <summary>
        /// Defaults to a semicolon.
        /// </summary>
        public string CsvSeparator { get; set; } = ";";
        public string ConnectionItem { get; set; } = "";
        public string Value { get; set; } = "";
        public int Column { get; set; } = 0;
        public int Row { get; set; } = 0;
        public string TagError { get; set; } = "";
    }
}
