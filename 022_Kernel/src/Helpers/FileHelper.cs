using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using ProtoBuf;

namespace Kernel.Helpers
{
    /// <summary>
    /// One row of a CSV file as it travels between the runtime and a remote client (protobuf-net,
    /// see FileServiceClients.ReadCsv): the row's fields as written in the file.
    /// </summary>
    [ProtoContract]
    public class CsvItem
    {
        [ProtoMember(1)]
        public List<string> Fields { get; set; } = new List<string>();
    }

    /// <summary>
    /// Helpers for the files the project reads and writes. Partial: the other file helpers join it.
    /// </summary>
    public static partial class FileHelper
    {
        /// <summary>
        /// The rows of a CSV file as CsvItems, every value as text.
        /// </summary>
        public static List<CsvItem> ConvertToCsvItem(List<List<object>> rows)
        {
            return rows.Select(r => new CsvItem { Fields = r.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)).ToList() }).ToList();
        }

        /// <summary>
        /// The CSV rows read from a remote runtime, as the data grids take them. Column i is named
        /// headers[i] (Column1, Column2, ... where no header is given); typeAndDate[i] is
        /// { type, date format }: with a date format the text is read as a date in that format,
        /// otherwise a number stays a number and other text stays text. A filter is a DataTable
        /// expression on the column names ("Level > 3 AND Name = 'Pump'"); an empty one keeps
        /// every row.
        /// </summary>
        public static List<List<dynamic>> ConvertToListOfList(List<CsvItem> items, string filter, string[] headers, List<string[]> typeAndDate)
        {
            List<List<object>> rows = items.Select(i => i.Fields.Select((f, c) => ConvertField(f, typeAndDate, c)).ToList()).ToList();
            if (string.IsNullOrWhiteSpace(filter))
                return rows.Select(r => r.Cast<dynamic>().ToList()).ToList();

            int columns = rows.Count == 0 ? 0 : rows.Max(r => r.Count);
            DataTable table = new DataTable();
            for (int c = 0; c < columns; c++)
            {
                string name = headers != null && c < headers.Length && !string.IsNullOrEmpty(headers[c]) ? headers[c] : "Column" + (c + 1);
                Type type = rows.Select(r => c < r.Count ? r[c] : null).Where(v => v != null).Select(v => v.GetType()).Distinct().Count() == 1
                    ? rows.First(r => c < r.Count && r[c] != null)[c].GetType() : typeof(object);
                table.Columns.Add(name, type);
            }
            foreach (List<object> row in rows)
                table.Rows.Add(Enumerable.Range(0, columns).Select(c => c < row.Count && row[c] != null ? row[c] : DBNull.Value).ToArray());

            return table.Select(filter).Select(r => r.ItemArray.Select(v => v is DBNull ? null : v).Cast<dynamic>().ToList()).ToList();
        }

        private static object ConvertField(string field, List<string[]> typeAndDate, int column)
        {
            if (field == null)
                return null;
            string dateFormat = typeAndDate != null && column < typeAndDate.Count && typeAndDate[column] != null && typeAndDate[column].Length > 1 ? typeAndDate[column][1] : null;
            if (!string.IsNullOrEmpty(dateFormat) && DateTime.TryParseExact(field, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                return date;
            if (double.TryParse(field, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                return number;
            return field;
        }
    }
}
