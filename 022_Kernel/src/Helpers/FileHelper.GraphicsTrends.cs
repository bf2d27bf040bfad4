using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ConfigSuite.ProjectSettings;

namespace Kernel.Helpers
{
    public static partial class FileHelper
    {
        /// <summary>
        /// Writes a trend's data to a CSV file (009 TrendScottPlotObject.ExportToCsv): each list is a
        /// column (the timestamps, then a pen's values, each headed by its name), written side by side
        /// with the project's export separator; dates in the project's date and time format. False when
        /// nothing was given or the file could not be written.
        /// </summary>
        public static bool TrendExportToCsv(string path, List<List<object>> columns)
        {
            if (string.IsNullOrEmpty(path) || columns == null || columns.Count == 0)
                return false;
            string separator = ProjectSettingsHandler.ExportSeparator;
            if (string.IsNullOrEmpty(separator))
                separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            int rows = columns.Max(column => column == null ? 0 : column.Count);
            StringBuilder text = new StringBuilder();
            for (int row = 0; row < rows; row++)
            {
                IEnumerable<string> fields = columns.Select(column => column != null && row < column.Count ? CsvField(column[row], separator) : "");
                text.AppendLine(string.Join(separator, fields));
            }
            try
            {
                File.WriteAllText(path, text.ToString(), Encoding.UTF8);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.SEVERITY_ERROR, ex, "FileHelper.TrendExportToCsv");
                return false;
            }
        }

        private static string CsvField(object value, string separator)
        {
            string text = value is DateTime date ? date.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator) : Convert.ToString(value, CultureInfo.CurrentCulture) ?? "";
            if (text.Contains(separator) || text.Contains("\"") || text.Contains("\n"))
                text = "\"" + text.Replace("\"", "\"\"") + "\"";
            return text;
        }
    }
}
