/*
 * Holds private helpers that format column names and values for SQL text, and ConnectDataBase.
 * ConnectDataBase replaces ConnOdbc with a connection from DataProvider and opens it. On success
 * it clears HAS_DATABASE and ConnectionError. Any failure goes to FormatException, and that
 * method's return value becomes the result.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using Kernel.Alarm;
using System;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;

namespace Kernel.DataBaseHelper
{
    public partial class DatabaseManager
    {
        #region Private methods

        /// <summary>
        /// A string that holds only whitespace counts as no value.
        /// </summary>
        private bool ExistCell(object value) => value != null && !string.IsNullOrWhiteSpace(value.ToString());
        /// <summary>
        /// Throws on null, so check the value with ExistCell first.
        /// </summary>
        private string StringCell(object value) => value.ToString();
        private string FormatString_char(string value) => string.Concat("'", value, "'");
        private string FormatColumn_char(DataBaseItems column) => string.Concat("[", column.ColumnName, "]");

        /// <summary>
        /// To avoid confusion with C# and SQL terms
        /// </summary>        
        private string FilterColumn_char(DataBaseItems column) =>
            column.ColumnName.ToUpper() == "COMMENT" ? "commentary"
            : column.ColumnName;

        #endregion

        #region Public methods

        public bool ConnectDataBase(string ConnString, string ProviderName)
        {
            bool connected = false;
            try
            {
                // ConnOdbc is assigned before Open, so after a failed Open it still holds the
                // unopened connection.
                this.ConnOdbc = DataProvider.GetDbConnection(ProviderName, ConnString);
                if (this.ConnOdbc != null)
                {
                    this.ConnOdbc.Open();
                    this.HAS_DATABASE = false;
                    this.ConnectionError = null;
                    connected = true;
                }
                // This runs only if no exception was thrown before it.
                this.ConnectionCache = null;
            }
            catch (OdbcException exc)
            {
                // ODBC errors and NotImplementedException, such as OleDb on Linux, keep their own
                // message. Other errors get the generic localized text.
                connected = FormatException(exc, exc.Message);
            }
            catch (NotImplementedException exc)
            {
                connected = FormatException(exc, exc.Message);
            }
            catch (Exception exc)
            {
                connected = FormatException(exc, StringTable.Database_Connection_Error);
            }
            return connected;
        }

        #endregion
    }
}
