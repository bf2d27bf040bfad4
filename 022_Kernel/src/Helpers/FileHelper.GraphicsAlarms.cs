using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Kernel.Helpers
{
    /// <summary>
    /// Writing a cell of a data grid's CSV file, as the grid edits it (009 GDataGrid.OnCellEditEnding) and
    /// the runtime's file service writes it for remote clients (033 FileService.WriteCsv); written from
    /// those callers.
    /// </summary>
    public static partial class FileHelper
    {
        /// <summary>
        /// Puts value in the cell of the given column of data row row (counted from 0 after the header
        /// line, as GetCsvValues reads the file for the grids); the other cells keep their text, a field
        /// holding the separator, a quote or a line break is written in double quotes. A missing file, a
        /// row or column the file does not have, or a file that can't be written leave it as it was,
        /// with the reason in error.
        /// </summary>
        public static void WriteCsv(string path, string separator, string value, int column, int row, ref string error)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                error = "File not found: " + path;
                return;
            }

            string sep = string.IsNullOrEmpty(separator) ? "," : separator;
            try
            {
                string text;
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, true))
                    text = reader.ReadToEnd();

                string newLine = text.Contains("\r\n") ? "\r\n" : "\n";
                List<string> lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).ToList();
                int lineIndex = row + 1;
                if (row < 0 || lineIndex >= lines.Count || lines[lineIndex].Length == 0)
                {
                    error = "Row " + row + " not found in " + path;
                    return;
                }

                List<string> fields = SplitCsvLine(lines[lineIndex], sep);
                if (column < 0 || column >= fields.Count)
                {
                    error = "Column " + column + " not found in " + path;
                    return;
                }

                fields[column] = value ?? string.Empty;
                lines[lineIndex] = string.Join(sep, fields.Select(f => QuoteCsvField(f, sep)));
                File.WriteAllText(path, string.Join(newLine, lines), new UTF8Encoding(false));
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
        }

        private static string QuoteCsvField(string field, string separator)
        {
            if (field.Contains(separator) || field.Contains('"') || field.Contains('\n') || field.Contains('\r'))
                return "\"" + field.Replace("\"", "\"\"") + "\"";
            return field;
        }
    }
}
