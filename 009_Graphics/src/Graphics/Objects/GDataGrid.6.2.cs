using ConfigSuite.ProjectSettings;
using Editors.PropertyObjects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Markup;

namespace Graphics.Objects
{
    public partial class GDataGrid : AbstractGObjectWithoutAction, IEventHandler
    {
        private string ReadScreenTagValue(string expression)
        {
            string text = string.Empty;
            object obj = this.CompiledObject?.getScreenTagValue(expression);
            if (obj != null)
            {
                text = obj.ToString();
            }

            return text;
        }

#if false // repeat of GDataGrid.6.cs (initAfterSerialization)
        /// <summary>
        /// Runs after deserialization, so data saved before these properties existed still gets
        /// usable defaults; values that were already loaded are never overwritten.
        /// </summary>
        [OnDeserialized]
        private void InitializeDefaults(StreamingContext ctx)
        {
            if (this.headerFont == null)
            {
                this.headerFont = new GFont();
                this.headerFont.Weight = FontWeights.Normal.ToOpenTypeWeight();
                this.headerFont.Family = "Segoe UI";
                this.headerFont.Size = 12;
                this.headerFont.Style = "Normal";
            }

            if (this.cellFont == null)
            {
                this.cellFont = new GFont();
                this.cellFont.Weight = FontWeights.Normal.ToOpenTypeWeight();
                this.cellFont.Family = "Segoe UI";
                this.cellFont.Size = 12;
                this.cellFont.Style = "Normal";
            }

            if (this.headerTextAlignment == null)
            {
                this.headerTextAlignment = new GPropCombo() { SelectedIndex = 0 };
            }

            if (this.cellTextAlignment == null)
            {
                this.cellTextAlignment = new GPropCombo() { SelectedIndex = 0 };
            }

            if (this.headerHeight == null)
            {
                this.headerHeight = new GPropEditDoubleMinMax() { Value = 20 };
            }

            if (this.cellHeight == null)
            {
                this.cellHeight = new GPropEditDoubleMinMax() { Value = 20 };
            }

            if (this.loadDataBackground == null)
            {
                this.loadDataBackground = new GPropBool() { Value = true };
            }

            this.InitializeExtraProperties();

            // Column alignment is seeded from the header and cell settings only when textWrapping
            // is missing, so data that already has wrapping keeps its per-column alignment. The
            // alignment defaults set above make both SelectedIndex reads non-null.
            if (this.textWrapping == null)
            {
                this.textWrapping = new GPropCombo() { SelectedIndex = 0 };

                if (this.dataGridConfig != null)
                {
                    this.dataGridConfig.InitializeColumnsAlign(this.headerTextAlignment.SelectedIndex, this.cellTextAlignment.SelectedIndex);
                }
            }

            if (this.headerWrapping == null)
            {
                this.headerWrapping = new GPropCombo() { SelectedIndex = 0 };
            }

            this.CompleteInitialization();
        }
#endif

#if false // repeat of GDataGrid.6.cs
        public string GetConnItem()
        {
            // Type 0 uses the column configuration's own connection; every other type uses the
            // audit database.
            return this.Config.Type == 0 ? this.Config.ConnectionItem : ProjectSettingsHandler.AuditDatabase;
        }
#endif

        public string GetQuery()
        {
            string columns = "";
            string table = this.Config.GetTableNameHtml();

            foreach (var item in this.Config.Columns)
            {
                columns += item.Name.ToString() + ", ";
            }

            if (columns.EndsWith(", "))
            {
                columns = columns.Remove(columns.Length - 2);
            }

            // Type 0 rebuilds the column list from scratch, quoting each name unless the
            // connection is ODBC MySQL, and only when a table name is present; otherwise the
            // unquoted list stays.
            if (this.Config.Type == 0)
            {
                string Below_machine_version_8_3 = this.Config.GetTableNameHtml();

                if (!string.IsNullOrEmpty(Below_machine_version_8_3))
                {
                    columns = "";
                    bool isSP = !Config.IsOdbcMySql();

                    foreach (var item in this.Config.Columns)
                    {
                        columns += string.Concat(isSP ? "\"" : "", item.Name.ToString(), isSP ? "\"" : "", ", ");
                    }

                    if (columns.EndsWith(", "))
                    {
                        columns = columns.Remove(columns.Length - 2);
                    }
                }
            }
            else if (this.Config.IsFreeQuery)
            {
                // A free query is returned as written, ignoring the table and column settings, but
                // only when Type is not 0.
                return this.Config.Query;
            }
            else if (Config.Type == 4)
            {
                // The type 4 query lowercases every column name and quotes "timestamp" wherever it
                // appears in a name.
                string auditColumns = "";
                foreach (var item in Config.Columns)
                {
                    auditColumns += item.Name.ToString()
                        .ToLower()
                        .Replace("timestamp", "\"timestamp\"") + ", ";
                }

                // With no columns this Remove gets a negative count and throws, unlike the other
                // branches, which check EndsWith first.
                auditColumns = auditColumns.Remove(auditColumns.Length - 2);

                return "SELECT " + auditColumns + " FROM " + AuditHelper.GetAuditTable();
            }

            return "SELECT " + (columns == "" ? "*" : columns) + " FROM " + table;
        }

        public string GetColumnsInfo()
        {
            string columns = "[";

            foreach (var item in this.Config.Columns)
            {
                if (columns != "[")
                    columns += ",";

                // Empty or null DateColumn is stored back on the column as the text "null", so
                // this mutates the configuration as a side effect.
                if (item.DateColumn == null)
                    item.DateColumn = "null";

                if (item.DateColumn == "")
                    item.DateColumn = "null";

                // Header, Tag and DateColumn are put inside single quotes with backslashes and
                // quotes escaped.
                columns += "{ header: '" + EscapeSingleQuoted(item.Header) + "', tag: '" + EscapeSingleQuoted(item.Tag) + "', width: " + item.Width.ToString() + ", isDatetime: " + item.IsDateTime.ToString().ToLower() + ", TypeColumn: " + item.TypeColumn.ToString() + ", DateColumn: '" + EscapeSingleQuoted(item.DateColumn) + "'}";
            }

            columns += "]";

            return columns;
        }

        private static string EscapeSingleQuoted(string value)
        {
            return value == null ? string.Empty : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Index 0, 1, 2 maps to left, center, right; any other value, negative ones included,
        /// gives "justify".
        /// </summary>
        private string GetAlignmentName(int aligment)
        {
            switch (aligment)
            {
                case 0:
                    return "left";
                case 1:
                    return "center";
                case 2:
                    return "right";
                default:
                    return "justify";
            }
        }
    }
}
