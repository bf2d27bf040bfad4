using Editors.PropertyObjects;
using Kernel.Helpers;
using Kernel.Tag;
using System;

namespace Graphics.Objects
{
    #region GDataGrid

    public partial class GDataGrid : AbstractGObjectWithoutAction, IEventHandler
    {
        #region Public propert

#if false // repeat of GDataGrid.6.2.cs
        public string GetQuery()
        {
            string result = "";
            // Type 0 always queries the audit table and ignores IsFreeQuery and the chosen table.
            if (Config.Type == 0)
            {
                foreach (DataGridColumn dgc in Config.Columns)
                {
                    // Audit columns are lowercased, and the name timestamp is double-quoted so it
                    // is read as a column identifier.
                    result += dgc.Name.ToString().ToLower().Replace("timestamp", "\"timestamp\"") + ", ";
                }
                if (result.EndsWith(", "))
                    result = result.Remove(result.Length - 2);

                return "SELECT " + result + " FROM " + Kernel.Helpers.AuditHelper.GetAuditTable();
            }

            if (Config.IsFreeQuery)
                return Config.Query;

            string strTableName = Config.GetTableNameHtml();
            // With no table name there is no query and the caller gets an empty string.
            if (string.IsNullOrEmpty(strTableName))
                return "";

            string strColumns = "";
            // The flag is true when the connection is not ODBC MySQL, and only then are column
            // names wrapped in double quotes.
            bool boIsMySql = !Config.IsOdbcMySql();
            foreach (DataGridColumn dgc in Config.Columns)
            {
                strColumns += (!boIsMySql ? "" : "\"") + dgc.Name.ToString() + (!boIsMySql ? "" : "\"") + ", ";
            }

            if (strColumns.EndsWith(", "))
                strColumns = strColumns.Remove(strColumns.Length - 2);
            // With no columns this selects everything. For columns A and B it gives SELECT "A",
            // "B" FROM t.
            return "SELECT " + (strColumns == "" ? "*" : strColumns) + " FROM " + strTableName;
        }

        public string GetColumnsInfo()
        {
            string result = "[";

            foreach (DataGridColumn dgc in Config.Columns)
            {
                if (result != "[")
                    result += ",";

                // This writes "null" back onto the column itself, so later calls see "null" rather
                // than empty.
                if (dgc.DateColumn == null || dgc.DateColumn == "")
                    dgc.DateColumn = "null";

                result += "{ header: '" + EscapeSingleQuoted(dgc.Header) + "'," +
                    " tag: '" + EscapeSingleQuoted(dgc.Tag) + "', width: " + dgc.Width +
                    ", isDatetime: " + dgc.IsDateTime.ToString().ToLower() +
                    ", TypeColumn: " + dgc.TypeColumn +
                    ", DateColumn: '" + EscapeSingleQuoted(dgc.DateColumn) +
                    "'}";
            }

            return result + "]";
        }
#endif

        private string GetTextAlignment(int num)
        {
            switch (num)
            {
                case 0: return "left";
                case 1: return "center";
                case 2: return "right";
                default: return "justify";
            }
        }

        #endregion

        #region HTMLCode

        public override string HTMLBodyCode
        {
            get
            {
                int intTop, intLeft, intWidth, intHeight;
                string strToolTip, strName;

                intTop = (int)Location._Top;
                intLeft = (int)Location._Left;
                // Negative sizes are clamped below. A width of 5 gives -2, which is written as
                // 0px.
                intWidth = (int)Size._Width - 7;
                intHeight = (int)Size._Height - 2;
                strToolTip = GetTooltipValue();
                strName = Name.Text;

                return @"
                <div id=""div" + strName + @""" name=""div" + strName + @""">
                    <regular-table 
                        id=""" + strName + @"_table"" 
                        class=""datagrid rt-nocss""
                        style=""top: " + intTop + @"px;
                                left: " + intLeft + @"px;
                                z-index: " + ZIndex + @";
                                width: " + (intWidth < 0 ? 0 : intWidth) + @"px;
                                height: " + (intHeight < 0 ? 0 : intHeight) + @"px;
                                padding-left: 5px;""
                        title=""" + strToolTip + @""">
                    </regular-table>
                </div>
";
            }
        }

        #endregion
    }

    #endregion
}
