/*
 * Imports a history item's file-based history into its database. For each tag of the item it works
 * out the table name and creates the table if it is missing. It then reads every matching file in
 * the project's History folder as a stream of length-prefixed protobuf records and saves them as
 * rows of tagValue, quality and ts. One DatabaseManager serves all tags and is closed at the end.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Kernel.DataBaseHelper;
using Kernel.History;
using Kernel.Helpers;
using Kernel.Tag;

namespace HistoryEditor
{
    public partial class HistoryDocument
    {
        /// <summary>
        /// Copies the history files of the item's tags into their database tables, the way back of
        /// ExportHistoryTableToFiles: each file ("TAG_yyyyMMdd.HF", or "TAG.HF") holds length-prefixed
        /// records with UTC ticks, which go to "hist_" + table name + "_" + connection suffix as the
        /// history engine writes its rows (tagValue, quality, ts). A missing table is created first.
        /// </summary>
        private void ImportFilesToDatabase(HistoryItem item, string description)
        {
            DatabaseManager database = new DatabaseManager(item.DatabaseConnection);
            string historyFolder = Paths.AppendProjectPath("History");

            foreach (ITag tag in this.GetItemITags(item.TagName))
            {
                // Only the part after the first slash is kept: "A/B" gives "B", and "A/B/C" also
                // gives "B".
                string tagName = tag.Name.ValueString.Contains('/') ? tag.Name.ValueString.Split('/')[1] : tag.Name.ValueString;
                // A name the database accepts is used as it is; otherwise TagNameToTableName
                // converts it. The file pattern below still uses the unconverted tagName.
                string tableName = DatabaseManager.ValidateTableName(tagName) ? tagName : DatabaseManager.TagNameToTableName(tagName);
                string fullTableName = "hist_" + tableName + "_" + database.GetSuffix(item.DatabaseConnection);

                if (!database.CheckTableExists(fullTableName))
                {
                    database.CreateTable(fullTableName, database.GetDefaultDataBaseItems(false));
                }

                // Both the pattern and the file name are upper-cased, so matching ignores case.
                // For tag "Level" the anchors accept "LEVEL.HF" and "level_12345678.hf" but not
                // "LEVEL2.HF".
                Regex tagFile = new Regex("^" + Regex.Escape(tagName.ToUpper()) + @"(_\d{8})?\.HF$");

                foreach (string filePath in Directory.GetFiles(historyFolder))
                {
                    string fileName = System.IO.Path.GetFileName(filePath);

                    if (!tagFile.IsMatch(fileName.ToUpper()))
                    {
                        continue;
                    }

                    WPFHelpers.Dialogs.ProgressBarPopup.UpdateDescription(description + " - " + fileName);

                    List<List<DataBaseItems>> rows = new List<List<DataBaseItems>>();

                    using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        HistoryEngItem value;

                        // The loop ends when the deserializer returns null, which it does at the
                        // end of the stream.
                        while ((value = ProtoBuf.Serializer.DeserializeWithLengthPrefix<HistoryEngItem>(stream, ProtoBuf.PrefixStyle.Base128)) != null)
                        {
                            rows.Add(new List<DataBaseItems>
                            {
                                new DataBaseItems("tagValue", value.Value, "VARCHAR", DbType.String),
                                new DataBaseItems("quality", value.Quality, "INTEGER", DbType.Int32),
                                new DataBaseItems("ts", value.Timestamp, "DECIMAL", DbType.Decimal)
                            });
                        }
                    }

                    // A file with no records adds nothing to the table.
                    if (rows.Count > 0)
                    {
                        database.SaveItem(tableName, rows, "hist_", item.DatabaseConnection, true);
                    }
                }
            }

            database.Close();
        }
    }
}
