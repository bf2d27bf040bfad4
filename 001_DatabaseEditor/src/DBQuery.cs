/*
 * Represents one configured database query: its serialized settings (name, table or free mode,
 * select and update text, up to four column names, polling rate, enable expression, keys) are
 * edited through properties that push undo mementos to the attached DBView and raise
 * PropertyChanged. At runtime, Read polls the SELECT result no more often than the polling rate,
 * matches rows to the DBItems by key and copies value, timestamp and quality into each item's tag.
 * Update and UpdateItem write a single tag back through a parameterized UPDATE built by
 * GenerateSQLStatement. CompileEnableQuery must run before ExpressionQuery or Subscribe do
 * anything, and Update writes nothing while FirstUpdate is still true. Every database access goes
 * through doc, which must be set by the constructor, SetDoc or SetView first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace DatabaseEditor
{
    /// <summary>
    /// Query into an SQL Database.
    /// </summary>
    [DataContract(Name = "DBQuery", Namespace = "DatabaseEditor")]
    public class DBQuery : INotifyPropertyChanged, IDisposable
    {
        #region Private data

        /// <summary>
        /// Query name.
        /// </summary>
        [DataMember(Name = "Name")]
        private string fName;

        /// <summary>
        /// Query type.
        /// </summary>
        [DataMember(Name = "IsTableQuery")]
        private bool tableQ;

        /// <summary>
        /// SQL SELECT query.
        /// </summary>
        [DataMember(Name = "SqlQuery")]
        private string sqlQ;

        /// <summary>
        /// SQL UPDATE query.
        /// </summary>
        [DataMember(Name = "SqlUpdate")]
        private string sqlU;

        /// <summary>
        /// SQL Database Table.
        /// </summary>
        [DataMember(Name = "Table")]
        private string tbl;

        /// <summary>
        /// Enabling/disabling query.
        /// </summary>
        [DataMember(Name = "EnableQuery")]
        private string enaQue;

        /// <summary>
        /// Columns of "Key", "Value" and eventually "Timestamp" and "Quality" used in a Table Query.
        /// </summary>
        [DataMember(Name = "ConfigColumns")]
        private string[] cols;

        /// <summary>
        /// Query PoolingRate refresh rate, in milliseconds.
        /// </summary>
        [DataMember(Name = "PoolingRate")]
        private int poolingRate;

        /// <summary>
        /// SQL Query simultaneous updates.
        /// </summary>
        [DataMember(Name = "SqlSimultaneousUpdates")]
        private int sqlSimUpd;

        /// <summary>
        /// Database keys.
        /// </summary>
        [DataMember(Name = "QueryKeys")]
        private string[] keys;

        #endregion

        #region Runtime data

        /// <summary>
        /// DB Items.
        /// </summary>
        private IList<DBItem> items;

        /// <summary>
        /// Read timeout counter.
        /// </summary>
        private TimeoutCounter readTimeout;

        /// <summary>
        /// Engine information.
        /// </summary>
        private EngineInfo ei;

        /// <summary>
        /// Query parameters.
        /// </summary>
        private DBDocument doc;

        /// <summary>
        /// A db view.
        /// </summary>
        private DBView view;

        /// <summary>
        /// First update to the database.
        /// </summary>
        private bool firstUpda;

        /// <summary>
        /// Conditional expression.
        /// </summary>
        private ILogicalExpr qExpr;

        /// <summary>
        /// Logical Factory.
        /// </summary>
        private static LogicalFactory lf = new LogicalFactory();

        /// <summary>
        /// Flag that indicates whether the object has been disposed.
        /// </summary>
        private bool disposed;

        #endregion

        #region Events

        /// <summary>
        /// Property changed event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Flag that suppresses the column mementos while the query is being reset.
        /// </summary>
        private bool suppressColumnMementos;

        /// <summary>
        /// Gets or sets whether the column mementos are suppressed.
        /// </summary>
        private bool SuppressColumnMementos
        {
            get { return suppressColumnMementos; }
            set { suppressColumnMementos = value; }
        }

        /// <summary>
        /// Create a DBQuery object.
        /// </summary>
        /// <param name="doc">DBDocument object.</param>
        public DBQuery(DBDocument doc)
        {
            // New queries start in table mode, enabled by the literal "TRUE", with four empty
            // column slots, a 1000 ms polling rate, one simultaneous update and FirstUpdate set,
            // so Update writes nothing until FirstUpdate is cleared.
            fName = "";
            tableQ = true;
            sqlQ = "";
            sqlU = "";
            tbl = "";
            enaQue = "TRUE";
            // Slots are Key, Value, Timestamp and Quality, in that order; the ConfigColumn1 to
            // ConfigColumn4 properties and GenerateSQLStatement index into them by position.
            cols = new string[4] { "", "", "", "" };
            poolingRate = 1000;
            sqlSimUpd = 1;
            firstUpda = true;
            this.doc = doc;
        }

        /// <summary>
        /// Verifies if the DBQuery columns include a TimeStamp column.
        /// </summary>
        /// <returns>true if there is one, false otherwise.</returns>
        public bool HasTimeStampCol()
        {
            // The timestamp column is optional; it counts only when slot 2 exists and holds a
            // non-empty name, so a null array or one shorter than three entries gives false.
            return (cols != null && cols.Length > 2) ? !string.IsNullOrEmpty(cols[2]) : false;
        }

        /// <summary>
        /// Verifies if the DBQuery columns include a Quality column.
        /// </summary>
        /// <returns>true if there is one, false otherwise.</returns>
        public bool HasQualityCol()
        {
            // Same test as HasTimeStampCol but on slot 3, the Quality column; both checks decide
            // which SET clauses SQLUpdate emits and which fields Read copies into tags.
            return (cols != null && cols.Length > 3) ? !string.IsNullOrEmpty(cols[3]) : false;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the Query Name.
        /// </summary>
        public string Name
        {
            // A null name, for example after Dispose, reads as an empty string so bindings and
            // string concatenation never see null.
            get { return fName != null ? fName : ""; }
            set
            {
                fName = value;
                SetChanged("Name");
            }
        }

        /// <summary>
        /// Sets the DBDocument and the DBView objects.
        /// </summary>
        /// <param name="doc">DBDocument object.</param>
        /// <param name="view">DBView object.</param>
        public void SetView(DBDocument doc, DBView view)
        {
            // Attaching a view turns on undo: the setters below push mementos only while view is
            // non-null, so a query with no view, such as a fresh Clone, changes silently.
            this.doc = doc;
            this.view = view;
        }

        /// <summary>
        /// Update the Queries list.
        /// </summary>
        public void UpdateQueriesList()
        {
            // Does nothing until SetView has supplied a view.
            if (view != null)
            {
                view.UpdateQueriesList();
            }
        }

        /// <summary>
        /// Gets or sets the SQL Select query.
        /// </summary>
        public string SQLQuery
        {
            get
            {
                string result;
                // In table mode the stored free text is ignored and the statement is built from
                // Table; for PostgreSQL the table name is double-quoted, so table Tags gives
                // Select * from "Tags".
                if (tableQ)
                {
                    if (doc.SelectedProvider == DBProvider.PostgresSQL)
                    {
                        result = String.Concat("\"", Table, "\"");
                    }
                    else
                    {
                        result = Table;
                    }
                    return String.Concat("Select * from ", result);
                }
                // In free mode a null stored query reads as empty.
                if (sqlQ == null)
                {
                    return "";
                }
                // Free queries are scanned for the first known table name that occurs as a
                // substring, and that table becomes Table; with tables listed as Tag then TagLog,
                // the text select * from TagLog matches Tag first. Setting Table here goes through
                // its setter, so reading this property can push a table memento and raise change
                // events.
                string[] auxTables = Tables;
                for (int i = 0; i < auxTables.Length; i++)
                {
                    string t = auxTables[i];
                    if (sqlQ.Contains(t))
                    {
                        if (Table != t)
                        {
                            Table = t;
                        }
                        return sqlQ;
                    }
                }
                // When no known table appears, the two bare templates are completed with the
                // current Table name, plain or double-quoted; any other text is returned
                // unchanged.
                if (sqlQ == "Select * from ")
                {
                    return String.Concat(sqlQ, Table);
                }
                if (sqlQ == "Select * from \"\"")
                {
                    return String.Concat(sqlQ, "\"", Table, "\"");
                }
                return sqlQ;
            }
            set
            {
                if (sqlQ != value)
                {
                    // A memento is recorded only for free queries with a view attached, since in
                    // table mode the stored text is not what the getter shows.
                    if (view != null && !tableQ)
                    {
                        view.PushSQLQueryMemento(this);
                    }
                    sqlQ = value;
                    // DBColumns is notified along with SQLQuery because the column list is read by
                    // running this query.
                    if (!tableQ)
                    {
                        SetChanged("SQLQuery");
                        SetChanged("DBColumns");
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the query type (table/free).
        /// </summary>
        public bool IsTableQuery
        {
            get { return tableQ; }
            set
            {
                // All three dependent properties are raised because both getters switch on tableQ,
                // even when the value did not actually change.
                tableQ = value;
                SetChanged("IsTableQuery");
                SetChanged("SQLUpdate");
                SetChanged("SQLQuery");
            }
        }

        /// <summary>
        /// Gets or sets the SQL Database Table to query.
        /// </summary>
        public string Table
        {
            get
            {
                if (tbl != null)
                {
                    return tbl;
                }
                return "";
            }
            set
            {
                // Null and a name equal to the current Table are ignored; comparison is ordinal
                // via CompareTo, and a null tbl compares as an empty string.
                if (value == null || value.CompareTo(Table) == 0)
                {
                    return;
                }
                // The memento is pushed before the empty check, so an empty value records a
                // memento and then returns with tbl unchanged.
                if (view != null)
                {
                    view.PushDatabaseTableMemento(this);
                }
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                tbl = value;
                // Column mementos are suppressed while the change events fire, so ConfigColumn
                // setters run by handlers of these notifications record no undo steps of their
                // own.
                SuppressColumnMementos = true;
                SetChanged("TableIndex");
                SetChanged("Table");
                SetChanged("DBColumns");
                SuppressColumnMementos = false;
            }
        }

        /// <summary>
        /// Simultaneous updates done by the executing thread.
        /// </summary>
        public int SimultaneousUpdates
        {
            get { return sqlSimUpd; }
            set
            {
                // Only a real change pushes a memento and raises the event; assigning the same
                // count is a no-op.
                if (sqlSimUpd != value)
                {
                    if (view != null)
                    {
                        view.PushSimultaneousUpdatesMemento(this);
                    }
                    sqlSimUpd = value;
                    SetChanged("SimultaneousUpdates");
                }
            }
        }

        /// <summary>
        /// Gets or sets the SQL Update queury.
        /// </summary>
        public string SQLUpdate
        {
            get
            {
                string text;
                // In table mode the statement is a template of $$ markers that
                // GenerateSQLStatement later expands with DBCmdEnumerator; with both optional
                // columns set it reads UPDATE $$tb SET $$val=$$valval, $$qual=$$valqual,
                // $$ts=$$valts WHERE $$key=$$valkey.
                if (tableQ)
                {
                    text = "UPDATE $$tb SET $$val=$$valval";
                    if (HasQualityCol())
                    {
                        text += ", $$qual=$$valqual";
                    }
                    if (HasTimeStampCol())
                    {
                        text += ", $$ts=$$valts";
                    }
                    return text + " WHERE $$key=$$valkey";
                }
                // Free mode returns the user text as typed, or empty when none was stored.
                if (sqlU != null)
                {
                    return sqlU;
                }
                return "";
            }
            set
            {
                if (sqlU != value)
                {
                    if (view != null && !tableQ)
                    {
                        view.PushSQLUpdateMemento(this);
                    }
                    sqlU = value;
                    // The change event fires only in free mode, matching the getter, which ignores
                    // sqlU in table mode.
                    if (!tableQ)
                    {
                        SetChanged("SQLUpdate");
                    }
                }
            }
        }

        /// <summary>
        /// First Update is done.
        /// </summary>
        public bool FirstUpdate
        {
            // Update checks this flag and writes items only once it has been set to false.
            get { return firstUpda; }
            set
            {
                firstUpda = value;
            }
        }

        /// <summary>
        /// SQL columns read from the database, depending on the selected provider.
        /// </summary>
        public string[] ConfigColumns
        {
            get
            {
                // Returns the live array, not a copy, so callers that modify it change this
                // query's columns directly.
                return cols;
            }
        }

        /// <summary>
        /// Gets or sets the SQL Database Key column.
        /// </summary>
        public string ConfigColumn1
        {
            get
            {
                return cols[0];
            }
            set
            {
                // Each column setter relies on cols holding a non-null string in that slot, as the
                // constructor sets; an equal value returns before any memento or event.
                if (cols[0].Equals(value))
                {
                    return;
                }
                // SuppressColumnMementos is true while Table or QueryType are being changed, so
                // column resets made during those operations produce no separate undo entries.
                if (view != null && !SuppressColumnMementos)
                {
                    view.PushConfigColumn1Memento(this);
                }
                cols[0] = value;
                SetChanged("ConfigColumn1");
            }
        }

        /// <summary>
        /// Gets or sets the SQL Database Value column.
        /// </summary>
        public string ConfigColumn2
        {
            get
            {
                return cols[1];
            }
            set
            {
                if (cols[1].Equals(value))
                {
                    return;
                }
                if (view != null && !SuppressColumnMementos)
                {
                    view.PushConfigColumn2Memento(this);
                }
                cols[1] = value;
                SetChanged("ConfigColumn2");
            }
        }

        /// <summary>
        /// Gets or sets the SQL Database Timestamp column.
        /// </summary>
        public string ConfigColumn3
        {
            get
            {
                return cols[2];
            }
            set
            {
                if (cols[2].Equals(value))
                {
                    return;
                }
                if (view != null && !SuppressColumnMementos)
                {
                    view.PushConfigColumn3Memento(this);
                }
                cols[2] = value;
                SetChanged("ConfigColumn3");
            }
        }

        /// <summary>
        /// Gets or sets the SQL Database Quality column.
        /// </summary>
        public string ConfigColumn4
        {
            get
            {
                return cols[3];
            }
            set
            {
                if (cols[3].Equals(value))
                {
                    return;
                }
                if (view != null && !SuppressColumnMementos)
                {
                    view.PushConfigColumn4Memento(this);
                }
                cols[3] = value;
                SetChanged("ConfigColumn4");
            }
        }

        /// <summary>
        /// Gets or sets the Query Pooling Rate.
        /// </summary>
        public int PoolingRate
        {
            get { return poolingRate; }
            set
            {
                // A changed rate takes effect only when Read creates its TimeoutCounter, which it
                // does once with the value current at that first call.
                if (poolingRate != value)
                {
                    if (view != null)
                    {
                        view.PushPoolingRateMemento(this);
                    }
                    poolingRate = value;
                    SetChanged("PoolingRate");
                }
            }
        }

        /// <summary>
        /// Compiles the enabling/disabling query.
        /// </summary>
        /// <param name="isRunTime">Flag that indicates whether it is a runtime execution.</param>
        /// <returns>ILogicalExpr interface, undetermined exact class, however it has ILogicalExression interface.</returns>
        public ILogicalExpr CompileEnableQuery(bool isRunTime)
        {
            bool isTrue;
            // The expression object is created once per query and reused, named from the
            // document's compiled group name, the query name and the suffix _qEnable.
            if (qExpr == null)
            {
                qExpr = lf.CreateExpr(string.Concat(Paths.ReturnCompiledGroupName(doc.FullName, doc.Editor.DocDirectory), fName, "_qEnable"), false);
            }
            try
            {
                // A plain boolean such as the default TRUE is stored lower-cased, so TRUE becomes
                // true for the expression source.
                if (bool.TryParse(EnableQuery, out isTrue))
                {
                    qExpr.SourceCode = EnableQuery.ToLower();
                }
                else
                {
                    qExpr.SourceCode = EnableQuery;
                    // Reading ParsedCode forces the expression to parse now, so a syntax error
                    // raises here rather than at evaluation time.
                    _ = qExpr.ParsedCode;
                }
            }
            catch
            {
                // Any failure while setting or parsing the source falls back to the constant
                // false, which disables the query instead of propagating the error.
                qExpr.SourceCode = "false";
            }
            return qExpr;
        }

        /// <summary>
        /// Gets or sets the Enabling Query.
        /// </summary>
        public string EnableQuery
        {
            get { return enaQue != null ? enaQue : ""; }
            set
            {
                if (enaQue != value)
                {
                    // Clearing the expression to an empty string records no memento; any other
                    // change does when a view is attached.
                    if (value != "" && view != null)
                    {
                        view.PushEnableQueryMemento(this);
                    }
                    enaQue = value;
                    SetChanged("EnableQuery");
                }
            }
        }

        /// <summary>
        /// Gets whether the compiled enabling expression evaluates to true.
        /// </summary>
        public bool ExpressionQuery
        {
            get
            {
                // Before CompileEnableQuery has run there is no expression, and the query counts
                // as disabled.
                if (qExpr == null)
                {
                    return false;
                }
                return qExpr.Execute<bool>(null);
            }
        }

        /// <summary>
        /// Subscribes the query to engine access, in order to update the access of string types to different type engines.
        /// </summary>
        /// <param name="eng">IEngine object.</param>
        /// <param name="activate">Flag that indicates whether to activate.</param>
        public void Subscribe(IEngine eng, bool activate)
        {
            // Subscription needs the compiled expression, so this is a no-op until
            // CompileEnableQuery has run.
            if (qExpr == null)
            {
                return;
            }
            qExpr.Subscribe(eng, this, 0, activate);
        }

        /// <summary>
        /// Gets the internal list of DBItems.
        /// </summary>
        public IList<DBItem> Items
        {
            get
            {
                // The list is created on first access, so Items never returns null, except that
                // Dispose resets it and the next access creates a new empty list.
                if (items == null)
                {
                    items = new List<DBItem>();
                }
                return items;
            }
        }

        /// <summary>
        /// Sets engine info from the execution.
        /// </summary>
        /// <param name="engine">IEngine object.</param>
        /// <param name="info">string with engie name and assigned engine name info.</param>
        public void SetEngineInfo(IEngine engine, string info)
        {
            // The stored EngineInfo is passed with every value Read writes to a tag, and is
            // disposed with the query.
            ei = new EngineInfo(engine);
            ei.Info = info;
        }

        /// <summary>
        /// Returns string value.
        /// </summary>
        /// <returns>The query name.</returns>
        public override string ToString()
        {
            return fName;
        }

        /// <summary>
        /// Sets the DBDocument object
        /// </summary>
        /// <param name="doc">DBDocument object.</param>
        public void SetDoc(DBDocument doc)
        {
            this.doc = doc;
        }

        /// <summary>
        /// Gets the data columns depending on the selected provider.
        /// </summary>
        public string[] DBColumns
        {
            get
            {
                // Without a document or a table nothing is queried and an empty array is returned.
                if (doc == null || string.IsNullOrEmpty(tbl))
                {
                    return new string[0];
                }
                string text = "";
                IDataReader dataReader = null;
                // The catalog segment is cut from the connection string including its key, so Data
                // Source=x;Initial Catalog=Plant;User Id=u yields Catalog=Plant; with no semicolon
                // after it, the rest of the string is taken.
                if (doc.ConnectionString != null && doc.ConnectionString.Contains("Catalog="))
                {
                    int num = doc.ConnectionString.IndexOf("Catalog=");
                    string text2 = doc.ConnectionString.Substring(num);
                    int num2 = text2.IndexOf(';');
                    if (num2 >= 0)
                    {
                        text = text2.Substring(0, num2);
                    }
                    else
                    {
                        text = text2.Substring(0);
                    }
                }
                try
                {
                    DataTable schemaTable;
                    // The query runs with the catalog text and true as extra arguments, and only
                    // the schema of the result is used; exceptions from Execute are not caught
                    // here.
                    dataReader = doc.Execute(SQLQuery, text, true);
                    if (dataReader != null)
                    {
                        schemaTable = dataReader.GetSchemaTable();
                    }
                    else
                    {
                        return new string[0];
                    }
                    if (schemaTable != null)
                    {
                        int num3 = 0;
                        int count = schemaTable.Rows.Count;
                        string[] array = new string[count];
                        while (num3 < count)
                        {
                            // Each schema row describes one result column, and its ColumnName
                            // entry gives the names offered for the ConfigColumn slots.
                            array[num3] = schemaTable.Rows[num3]["ColumnName"].ToString();
                            num3++;
                        }
                        return array;
                    }
                    return new string[0];
                }
                finally
                {
                    // The reader is closed and disposed on every path, including early returns and
                    // exceptions.
                    if (dataReader != null)
                    {
                        dataReader.Close();
                        dataReader.Dispose();
                        dataReader = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a list of keys from the SQL Query read from the database.
        /// </summary>
        /// <returns>Returns the list of keys.</returns>
        public string[] GetKeys()
        {
            string[] result;
            IDataReader dataReader = null;
            try
            {
                // Keys are read from the column named in slot 0, with surrounding whitespace
                // trimmed from each value.
                dataReader = doc.Execute(SQLQuery, null, false);
                if (dataReader != null)
                {
                    List<string> list = new List<string>();
                    while (dataReader.Read())
                    {
                        list.Add(dataReader[cols[0]].ToString().Trim());
                    }
                    // The result is also cached in the serialized keys field, replacing any
                    // earlier list.
                    keys = list.ToArray();
                    result = keys;
                }
                else
                {
                    result = new string[0];
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing key column, is logged as a warning against this
                // query and gives an empty array.
                Kernel.Helpers.Logger.Log(MessageSeverity.Warning, new MessageData(StringTable.GetKeys_Exception, ex, doc.FullNameDocument, doc.GetEditorReference(Name)));
                result = new string[0];
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Read Database method.
        /// </summary>
        public void Read()
        {
            // The first call creates the timer and reads at once; later calls return early until
            // the counter reports a timeout, which limits reads to the polling rate.
            if (readTimeout == null)
            {
                readTimeout = new TimeoutCounter(poolingRate, false);
            }
            else if (!readTimeout.IsTimedOut)
            {
                return;
            }
            Dictionary<string, DBRegister> readValues = new Dictionary<string, DBRegister>();
            IDataReader dataReader = null;
            try
            {
                dataReader = doc.Execute(SQLQuery, null, false);
                // A null reader is treated as a connection failure: it is logged and no tag is
                // touched.
                if (dataReader == null)
                {
                    RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.System, StringTable.Database_Connection_Error);
                    return;
                }
                try
                {
                    // An empty key column name ends the read quietly, with tags left as they were.
                    string text = cols[0];
                    if (string.IsNullOrEmpty(text))
                    {
                        return;
                    }
                    // GetOrdinal is called only to validate the key column; a missing name raises
                    // IndexOutOfRangeException, handled below.
                    dataReader.GetOrdinal(text);
                    while (dataReader.Read())
                    {
                        DBRegister dBRegister = new DBRegister(dataReader, this);
                        // Rows are indexed by their key; a duplicate key makes Add throw
                        // ArgumentException, which this method does not catch.
                        readValues.Add(dBRegister.key, dBRegister);
                    }
                }
                catch (IndexOutOfRangeException ex)
                {
                    // When a column is missing, every item's quality drops to 0 and the status tag
                    // records a query error, one update per item.
                    foreach (DBItem current in Items)
                    {
                        current.Tag.Quality.ValueInt = 0;
                        doc.UpdateStatusTag(StatusCodes.ERROR_QUERYING_DATABASE, 1);
                    }
                    RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.System, StringTable.DBQuery_Read_Exception, ex);
                    return;
                }
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                    dataReader = null;
                }
            }
            foreach (DBItem dBItem in Items)
            {
                // During a Select action, items whose quality is not 192 are skipped and keep
                // their current tag state.
                if (doc.Action == Actions.Select && dBItem.Tag.Quality.ValueInt != 192)
                {
                    continue;
                }
                // Items with a pending local change are not overwritten by the database value.
                if (dBItem.HasChanged)
                {
                    continue;
                }
                // An item whose key is absent from the result gets quality 0, a KEY_NOT_FOUND
                // status and a warning naming the tag and the key.
                if (!readValues.ContainsKey(dBItem.Key))
                {
                    dBItem.Tag.Quality.ValueInt = 0;
                    doc.UpdateStatusTag(StatusCodes.KEY_NOT_FOUND, 1);
                    RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.System, string.Format(StringTable.KeyNotFound_Error, dBItem.Tag.AtomicName, dBItem.Key));
                    continue;
                }
                doc.UpdateStatusTag(StatusCodes.OK, 1);
                DBRegister dBRegister = readValues[dBItem.Key];
                ITag tag = dBItem.Tag;
                // Values are compared as text, so a tag holding the integer 5 and a database value
                // "5" count as equal and nothing is written or logged.
                if (tag.Value.Value.ToString() == dBRegister.value.ToString())
                {
                    continue;
                }
                // The database value is written together with the engine info set by
                // SetEngineInfo, and a log line is built describing the change.
                tag.SetValueWithEngineInfo(dBRegister.value, ei);
                string text2 = string.Format(StringTable.DBQuery_Read_Value, tag.AtomicName, dBRegister.value.ToString());
                if (HasTimeStampCol() && dBRegister != null)
                {
                    tag.Timestamp.ValueDateTime = dBRegister.timestamp;
                    text2 += string.Format(StringTable.DBQuery_Read_Timestamp, dBRegister.timestamp.ToString());
                }
                // The database quality is copied only while the tag's own quality is 192, so a tag
                // already marked with another quality keeps it.
                if (HasQualityCol() && tag.Quality.ValueInt == 192)
                {
                    tag.Quality.Value = dBRegister.quality;
                    text2 += string.Format(StringTable.DBQuery_Read_Quality, dBRegister.quality.ToString());
                }
                RuntimeLogger.Log(MessageSeverity.Info, RuntimeSource.System, text2);
            }
        }

        /// <summary>
        /// Method to update an item.
        /// </summary>
        /// <param name="item">DBItem object.</param>
        public void Update(DBItem item)
        {
            // An item is written only when it exists, the document's expression is true, the
            // item's own query is enabled and FirstUpdate has been cleared; failing any test
            // returns silently.
            if (item == null)
            {
                return;
            }
            if (!doc.Expression)
            {
                return;
            }
            if (!item.Query.ExpressionQuery)
            {
                return;
            }
            if (!firstUpda)
            {
                UpdateItem(item);
            }
        }

        /// <summary>
        /// Generate SQL Statement
        /// </summary>
        /// <param name="sql">SQL statement with the parameter markers.</param>
        /// <param name="cmd">Command that receives the parameters.</param>
        /// <param name="item">DBItem whose values are written.</param>
        /// <returns>The SQL statement text.</returns>
        private string GenerateSQLStatement(string sql, IDbCommand cmd, DBItem item)
        {
            // The statement is rebuilt from fragments produced by DBCmdEnumerator, and each marker
            // is replaced by a quoted identifier or by a command parameter.
            DBCmdEnumerator dbParams = new DBCmdEnumerator(sql);
            StringBuilder stringBuilder = new StringBuilder();
            int paramCount = 0;
            string[] columns = new string[4];
            // Column names are quoted per source: Access wraps them in brackets, so Val becomes
            // [Val]; others use the document's prefix and suffix. Slots missing from a shorter
            // cols array stay null.
            for (int i = 0; i < 4; i++)
            {
                if (doc.SelectedSource == DBSource.Access)
                {
                    if (cols.Length > i)
                    {
                        columns[i] = string.Concat("[", cols[i], "]");
                    }
                }
                else if (cols.Length > i)
                {
                    columns[i] = string.Concat(doc.ColumnPrefix, cols[i], doc.ColumnSuffix);
                }
            }
            while (dbParams.MoveNext())
            {
                // PostgreSQL adds double quotes around the table and around the already prefixed
                // column names.
                bool postgres = doc.SelectedProvider == DBProvider.PostgresSQL;
                switch (dbParams.Current.Type)
                {
                    case DBParamType.None:
                        stringBuilder.Append(dbParams.Current.CmdFraction);
                        break;
                    case DBParamType.Table:
                        {
                            string text = postgres ? string.Concat("\"", Table, "\"") : Table;
                            stringBuilder.Append(string.Concat(text, dbParams.Current.CmdFraction));
                            break;
                        }
                    case DBParamType.Key:
                        {
                            string text = postgres ? string.Concat("\"", columns[0], "\"") : columns[0];
                            stringBuilder.Append(string.Concat(text, dbParams.Current.CmdFraction));
                            break;
                        }
                    case DBParamType.Value:
                        {
                            string text = postgres ? string.Concat("\"", columns[1], "\"") : columns[1];
                            stringBuilder.Append(string.Concat(text, dbParams.Current.CmdFraction));
                            break;
                        }
                    case DBParamType.Quality:
                        {
                            string text = postgres ? string.Concat("\"", columns[3], "\"") : columns[3];
                            stringBuilder.Append(string.Concat(text, dbParams.Current.CmdFraction));
                            break;
                        }
                    case DBParamType.TimeStamp:
                        {
                            string text = postgres ? string.Concat("\"", columns[2], "\"") : columns[2];
                            stringBuilder.Append(string.Concat(text, dbParams.Current.CmdFraction));
                            break;
                        }
                    case DBParamType.KeyValue:
                    case DBParamType.ValueValue:
                    case DBParamType.QualityValue:
                    case DBParamType.TimeStampValue:
                        {
                            // Without a command, value markers produce no output at all, including
                            // the fragment text that follows them.
                            if (cmd == null)
                            {
                                break;
                            }
                            IDbDataParameter dbDataParameter = cmd.CreateParameter();
                            // SqlClient and PostgreSQL use named parameters starting with @,
                            // Oracle with a colon; with document name Db1 the first two become
                            // @Db10 and @Db11. Other providers use positional ? markers, so
                            // parameters must be added in the order they appear.
                            if (doc.SelectedProvider == DBProvider.SqlClient || doc.SelectedProvider == DBProvider.OracleClient || postgres)
                            {
                                string prefix = (doc.SelectedProvider == DBProvider.OracleClient) ? ":" : "@";
                                dbDataParameter.ParameterName = string.Format("{0}{1}{2}", prefix, doc.Name, paramCount++);
                                stringBuilder.Append(string.Concat(dbDataParameter.ParameterName, dbParams.Current.CmdFraction));
                            }
                            else
                            {
                                stringBuilder.Append(string.Concat("?", dbParams.Current.CmdFraction));
                            }
                            if (dbParams.Current.Type == DBParamType.KeyValue)
                            {
                                int keyValue;
                                // A key that parses as an integer is sent as int, so "42" becomes
                                // 42, while "A7" stays a string.
                                dbDataParameter.Value = int.TryParse(item.Key, out keyValue) ? keyValue : item.Key;
                            }
                            else if (dbParams.Current.Type == DBParamType.ValueValue)
                            {
                                dbDataParameter.Value = item.Tag.Value.Value;
                            }
                            else if (dbParams.Current.Type == DBParamType.TimeStampValue)
                            {
                                // A tag without a timestamp is written with the current local
                                // time.
                                DateTime dateTime = item.Tag.Timestamp.ValueDateTime;
                                if (dateTime == default(DateTime))
                                {
                                    dateTime = DateTime.Now;
                                }
                                // Access receives the time as an OLE Automation date, a double;
                                // other sources receive the DateTime itself.
                                if (doc.SelectedSource == DBSource.Access)
                                {
                                    dbDataParameter.Value = dateTime.ToOADate();
                                }
                                else
                                {
                                    dbDataParameter.Value = dateTime;
                                }
                            }
                            else
                            {
                                // The final branch handles QualityValue, the only value marker
                                // left.
                                dbDataParameter.Value = item.Tag.Quality.Value;
                            }
                            // Parameters are added in marker order, which positional providers
                            // depend on.
                            cmd.Parameters.Add(dbDataParameter);
                            break;
                        }
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Updates an item.
        /// </summary>
        /// <param name="item">DBItem object.</param>
        protected void UpdateItem(DBItem item)
        {
            IDbCommand cmd = null;
            string sql = "";
            try
            {
                // A null command means no write is possible; the method returns with the tag
                // quality unchanged.
                cmd = doc.GetCommand();
                if (cmd == null)
                {
                    return;
                }
                // The UPDATE text comes from SQLUpdate, either the table template or the free
                // text, and the command receives its parameters while the text is built.
                sql = GenerateSQLStatement(SQLUpdate, cmd, item);
                cmd.CommandText = sql;
                int lines = cmd.ExecuteNonQuery();
                cmd.Dispose();
                RuntimeLogger.Log(MessageSeverity.Info, RuntimeSource.System, string.Format(StringTable.DBQuery_UpdateItem, item.Tag.AtomicName, item.Tag.Value.ValueString, item.Tag.Timestamp.ValueString, item.Tag.Quality.ValueString));
                // Any affected row count other than one is logged as an error, but the write still
                // counts as done and the status is set to OK.
                if (lines > 1)
                {
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.System, StringTable.UpdateItem_MoreThan1Line_Error);
                }
                else if (lines < 1)
                {
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.System, StringTable.UpdateItem_NoLine_Error);
                }
                // Status slot 2 belongs to writes; Read reports through slot 1.
                doc.UpdateStatusTag(StatusCodes.OK, 2);
                if (item.Tag != null)
                {
                    // A successful write marks the tag quality as 192, and a failed one below sets
                    // it to 0, which Read's Select filter then checks.
                    item.Tag.Quality.Value = 192;
                }
            }
            catch (Exception x)
            {
                if (item.Tag != null)
                {
                    item.Tag.Quality.Value = 0;
                }
                doc.UpdateStatusTag(StatusCodes.ERROR_STATEMENT_QUERYING_DATABASE, 2);
                RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.System, x);
            }
        }

        /// <summary>
        /// Propety changed rising.
        /// </summary>
        /// <param name="prop">string with property name.</param>
        protected void SetChanged(string prop)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        #endregion

        #region Events methods

        /// <summary>
        /// Registers an event handler.
        /// </summary>
        /// <param name="handler">Event handler.</param>
        public virtual void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Any registered handler with the same method as the new one is removed first, so one
            // method is never attached twice, even from a different target instance.
            if (this.PropertyChanged != null)
            {
                UnregisterOnPropertyChanged(handler);
            }
            this.PropertyChanged += handler;
        }

        /// <summary>
        /// Unregisters an event handler.
        /// </summary>
        /// <param name="handler">Event handler.</param>
        public virtual void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null)
            {
                return;
            }
            // The invocation list is copied before removal, so removing entries does not disturb
            // the loop; matching is by MethodInfo only, so handlers with that method on any target
            // are removed.
            Delegate[] invocationList = PropertyChanged.GetInvocationList();
            for (int i = 0; i < invocationList.Length; i++)
            {
                PropertyChangedEventHandler propertyChangedEventHandler = (PropertyChangedEventHandler)invocationList[i];
                if (propertyChangedEventHandler.Method == handler.Method)
                {
                    PropertyChanged -= propertyChangedEventHandler;
                }
            }
        }

        /// <summary>
        /// Verifies whether the event handler is already registered.
        /// </summary>
        /// <param name="prospectiveHandler">Event handler to verify.</param>
        /// <returns>Result of the verification.</returns>
        public bool IsPropertyChangedEventHandlerRegistered(PropertyChangedEventHandler prospectiveHandler)
        {
            if (PropertyChanged != null)
            {
                Delegate[] invocationList = PropertyChanged.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    // This check compares method names only, so any registered handler whose
                    // method has the same name counts as a match, regardless of its class or
                    // target.
                    if (((PropertyChangedEventHandler)invocationList[i]).Method.Name == prospectiveHandler.Method.Name)
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        #endregion

        #region GUI

        /// <summary>
        /// Query Type.
        /// </summary>
        public int QueryType
        {
            get { return tableQ ? 0 : 1; }
            set
            {
                // 0 selects table mode and any other non-negative value selects free mode;
                // negative values are ignored.
                if (value < 0)
                {
                    return;
                }
                // Switching type needs a view; without one the request is dropped and nothing
                // changes.
                if (view == null)
                {
                    return;
                }
                // One query-type memento covers the whole switch, and the column resets that
                // follow run with column mementos suppressed.
                SuppressColumnMementos = true;
                view.PushQueryTypeMemento(this);
                IsTableQuery = value == 0;
                // The four column slots are emptied on every switch, since names picked for one
                // mode need not exist in the other.
                ConfigColumn1 = "";
                ConfigColumn2 = "";
                ConfigColumn3 = "";
                ConfigColumn4 = "";
                SetChanged("TableQueryVisibility");
                SetChanged("FreeQueryVisibility");
                SetChanged("QueryType");
                SuppressColumnMementos = false;
            }
        }

        /// <summary>
        /// Visibility for Controler of type: Table Query.
        /// </summary>
        public Visibility TableQueryVisibility
        {
            get
            {
                if (tableQ)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Visibility for Controler of type: Free Query.
        /// </summary>
        public Visibility FreeQueryVisibility
        {
            get
            {
                if (tableQ)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Visibility of the query properties.
        /// </summary>
        public Visibility QueryPropertiesVisibility => Visibility.Visible;

        /// <summary>
        /// Tables in the database.
        /// </summary>
        public string[] Tables => doc.Tables;

        #endregion

        /// <summary>
        /// Clone method.
        /// </summary>
        /// <returns>DBQuery object.</returns>
        public DBQuery Clone()
        {
            // The clone starts without a view, so its initializers push no mementos; the column
            // and key arrays are copied, while items, compiled expression, engine info and read
            // timer are not, and FirstUpdate starts true again.
            DBQuery dBQuery = new DBQuery(doc)
            {
                Name = fName,
                IsTableQuery = tableQ,
                SQLQuery = sqlQ,
                SQLUpdate = sqlU,
                Table = tbl,
                EnableQuery = enaQue,
                cols = ((cols != null) ? cols.ToArray() : null),
                PoolingRate = poolingRate,
                sqlSimUpd = this.sqlSimUpd,
                keys = ((keys != null) ? keys.ToArray() : null)
            };
            return dBQuery;
        }

        /// <summary>
        /// Dispose method.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called from this class to dispose objects.
        /// </summary>
        /// <param name="disposing">If false, then Dispose has not been called.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return at once after the first.
            if (disposed)
            {
                return;
            }
            if (disposing)
            {
                // Only managed resources are released, and only when called through Dispose(); the
                // engine info and compiled expression are disposed and each item is disposed and
                // cleared.
                if (ei != null)
                {
                    ei.Dispose();
                    ei = null;
                }
                if (cols != null)
                {
                    for (int k = 0; k < cols.Length; k++)
                    {
                        cols[k] = null;
                    }
                    cols = null;
                }
                if (keys != null)
                {
                    for (int i = 0; i < keys.Length; i++)
                    {
                        keys[i] = null;
                    }
                    keys = null;
                }
                if (items != null)
                {
                    int j = 0;
                    while (j < items.Count)
                    {
                        items[j].Dispose();
                        items[j] = null;
                        j++;
                    }
                    items.Clear();
                    items = null;
                }
                if (qExpr != null)
                {
                    qExpr.Dispose();
                    qExpr = null;
                }
                // Clearing the references leaves the query detached from its document and view;
                // its string getters then fall back to empty strings.
                enaQue = null;
                fName = null;
                sqlQ = null;
                sqlU = null;
                tbl = null;
                doc = null;
                view = null;
            }
            disposed = true;
        }
    }
}
