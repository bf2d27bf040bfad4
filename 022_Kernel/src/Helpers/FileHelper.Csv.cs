using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Kernel.Helpers
{
    /// <summary>
    /// Reading the CSV files of the data grids and rules (the runtime's file service sends the
    /// same rows to remote clients, FileServiceClients.ReadCsv).
    /// </summary>
    public static partial class FileHelper
    {
        /// <summary>
        /// The rows of a CSV file, each field split on the separator (a field in double quotes may
        /// hold the separator; "" is a quote). With ignoreHeader the first line is a row like the
        /// others; without it the first line is the header and is left out. The fields are
        /// converted and filtered as ConvertToListOfList does (typeAndDate, filter on the headers).
        /// A missing or unreadable file gives no rows and the reason in error. keepText is the
        /// caller's flag for rows kept as text: every field stays the text written in the file.
        /// </summary>
        public static List<List<object>> GetCsvValues(string path, string separator, bool ignoreHeader, ref string error, string filter = "", List<string[]> typeAndDate = null, string[] headers = null, bool keepText = false)
        {
            List<List<object>> rows = new List<List<object>>();
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                error = "File not found: " + path;
                return rows;
            }

            string[] lines;
            try
            {
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, true))
                    lines = reader.ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return rows;
            }

            string sep = string.IsNullOrEmpty(separator) ? "," : separator;
            List<CsvItem> items = new List<CsvItem>();
            for (int i = ignoreHeader ? 0 : 1; i < lines.Length; i++)
            {
                if (lines[i].Length == 0)
                    continue;
                items.Add(new CsvItem { Fields = SplitCsvLine(lines[i], sep) });
            }

            if (keepText)
                return items.Select(item => item.Fields.Cast<object>().ToList()).ToList();

            try
            {
                return ConvertToListOfList(items, filter, headers, typeAndDate).Select(r => r.Cast<object>().ToList()).ToList();
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return rows;
            }
        }

        /// <summary>
        /// The time the CSV file was last written, in ticks; -1 if it is missing or another
        /// program holds it open for writing (as the runtime's file service answers).
        /// </summary>
        public static long CheckCsvLastModified(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return -1;
            FileInfo fileInfo = new FileInfo(path);
            try
            {
                using (fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                }
            }
            catch (IOException)
            {
                return -1;
            }
            return fileInfo.LastWriteTime.Ticks;
        }

        private static List<string> SplitCsvLine(string line, string separator)
        {
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                        quoted = false;
                    else
                        field.Append(c);
                }
                else if (c == '"' && field.Length == 0)
                    quoted = true;
                else if (string.CompareOrdinal(line, i, separator, 0, separator.Length) == 0)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                    i += separator.Length - 1;
                }
                else
                    field.Append(c);
            }
            fields.Add(field.ToString().TrimEnd('\r'));
            return fields;
        }
    }
}
