using System.Collections;
using Memento;

namespace DatabaseEditor
{
    /// <summary>
    /// Undo step of one setting of a query (DBView's Push*Memento(DBQuery) methods): Index is the
    /// query's place in the view's undoable list, the values are the setting before the change.
    /// Restore writes them into that query and returns the step that writes back the values it
    /// replaced.
    /// </summary>
    public abstract class DBQueryMemento : IMemento<ArrayList>
    {
        protected readonly int Index;

        protected DBQueryMemento(int index)
        {
            Index = index;
        }

        public IMemento<ArrayList> Restore(ArrayList target)
        {
            DBQuery query = (DBQuery)target[Index];
            IMemento<ArrayList> redo = Read(query);
            Write(query);
            return redo;
        }

        protected abstract IMemento<ArrayList> Read(DBQuery query);

        protected abstract void Write(DBQuery query);
    }

    /// <summary>
    /// The table with the four configuration columns, which a new table resets.
    /// </summary>
    public class TableMemento : DBQueryMemento
    {
        private readonly string table;
        private readonly string[] columns;

        public TableMemento(int index, string table, string column1, string column2, string column3, string column4) : base(index)
        {
            this.table = table;
            columns = new[] { column1, column2, column3, column4 };
        }

        protected override IMemento<ArrayList> Read(DBQuery query) =>
            new TableMemento(Index, query.Table, query.ConfigColumn1, query.ConfigColumn2, query.ConfigColumn3, query.ConfigColumn4);

        protected override void Write(DBQuery query)
        {
            query.Table = table;
            query.ConfigColumn1 = columns[0];
            query.ConfigColumn2 = columns[1];
            query.ConfigColumn3 = columns[2];
            query.ConfigColumn4 = columns[3];
        }
    }

    /// <summary>
    /// The query type (table or free query) with the four configuration columns.
    /// </summary>
    public class QueryTypeMementoData : DBQueryMemento
    {
        private readonly int queryType;
        private readonly string[] columns;

        public QueryTypeMementoData(int index, int queryType, string column1, string column2, string column3, string column4) : base(index)
        {
            this.queryType = queryType;
            columns = new[] { column1, column2, column3, column4 };
        }

        protected override IMemento<ArrayList> Read(DBQuery query) =>
            new QueryTypeMementoData(Index, query.QueryType, query.ConfigColumn1, query.ConfigColumn2, query.ConfigColumn3, query.ConfigColumn4);

        protected override void Write(DBQuery query)
        {
            query.QueryType = queryType;
            query.ConfigColumn1 = columns[0];
            query.ConfigColumn2 = columns[1];
            query.ConfigColumn3 = columns[2];
            query.ConfigColumn4 = columns[3];
        }
    }

    public class Column1Memento : DBQueryMemento
    {
        private readonly string value;

        public Column1Memento(int index, string value) : base(index) { this.value = value; }

        protected override IMemento<ArrayList> Read(DBQuery query) => new Column1Memento(Index, query.ConfigColumn1);

        protected override void Write(DBQuery query) => query.ConfigColumn1 = value;
    }

    public class Column2Memento : DBQueryMemento
    {
        private readonly string value;

        public Column2Memento(int index, string value) : base(index) { this.value = value; }

        protected override IMemento<ArrayList> Read(DBQuery query) => new Column2Memento(Index, query.ConfigColumn2);

        protected override void Write(DBQuery query) => query.ConfigColumn2 = value;
    }

    public class Column3Memento : DBQueryMemento
    {
        private readonly string value;

        public Column3Memento(int index, string value) : base(index) { this.value = value; }

        protected override IMemento<ArrayList> Read(DBQuery query) => new Column3Memento(Index, query.ConfigColumn3);

        protected override void Write(DBQuery query) => query.ConfigColumn3 = value;
    }

    public class Column4Memento : DBQueryMemento
    {
        private readonly string value;

        public Column4Memento(int index, string value) : base(index) { this.value = value; }

        protected override IMemento<ArrayList> Read(DBQuery query) => new Column4Memento(Index, query.ConfigColumn4);

        protected override void Write(DBQuery query) => query.ConfigColumn4 = value;
    }

    public class SqlQueryMemento : DBQueryMemento
    {
        private readonly string value;

        public SqlQueryMemento(int index, string value) : base(index) { this.value = value; }

        protected override IMemento<ArrayList> Read(DBQuery query) => new SqlQueryMemento(Index, query.SQLQuery);

        protected override void Write(DBQuery query) => query.SQLQuery = value;
    }

    public class SqlUpdateMemento : DBQueryMemento
    {
        private readonly string value;

        public SqlUpdateMemento(int index, string value) : base(index) { this.value = value; }

        protected override IMemento<ArrayList> Read(DBQuery query) => new SqlUpdateMemento(Index, query.SQLUpdate);

        protected override void Write(DBQuery query) => query.SQLUpdate = value;
    }

    public class SimultaneousUpdatesMemento : DBQueryMemento
    {
        private readonly int value;

        public SimultaneousUpdatesMemento(int index, int value) : base(index) { this.value = value; }

        protected override IMemento<ArrayList> Read(DBQuery query) => new SimultaneousUpdatesMemento(Index, query.SimultaneousUpdates);

        protected override void Write(DBQuery query) => query.SimultaneousUpdates = value;
    }

    public class PoolingRateMemento : DBQueryMemento
    {
        private readonly int value;

        public PoolingRateMemento(int index, int value) : base(index) { this.value = value; }

        protected override IMemento<ArrayList> Read(DBQuery query) => new PoolingRateMemento(Index, query.PoolingRate);

        protected override void Write(DBQuery query) => query.PoolingRate = value;
    }

    public class EnableQueryMementoData : DBQueryMemento
    {
        private readonly string value;

        public EnableQueryMementoData(int index, string value) : base(index) { this.value = value; }

        protected override IMemento<ArrayList> Read(DBQuery query) => new EnableQueryMementoData(Index, query.EnableQuery);

        protected override void Write(DBQuery query) => query.EnableQuery = value;
    }

    /// <summary>
    /// Undo step of adding a query: the view removes the query again (DBView.HandleQueryMessage 0);
    /// its reverse adds it back.
    /// </summary>
    public class RemoveQueryArgs : HistoryHelpers.ChangeRecord
    {
        public RemoveQueryArgs(int index, DBQuery query) : base(index, query) { }

        public override IMemento<ArrayList> Restore(ArrayList target) => new AddQueryArgs(Index, Query);
    }

    /// <summary>
    /// Undo step of deleting a query: the view adds the query back (DBView.HandleQueryMessage 1);
    /// its reverse removes it.
    /// </summary>
    public class AddQueryArgs : HistoryHelpers.ChangeRecord
    {
        public AddQueryArgs(int index, DBQuery query) : base(index, query) { }

        public override IMemento<ArrayList> Restore(ArrayList target) => new RemoveQueryArgs(Index, Query);
    }

    /// <summary>
    /// Undo step of renaming a query: the view gives the query the name it had (name) back
    /// (DBView.HandleQueryMessage 2); its reverse gives it the replacedName again.
    /// </summary>
    public class RenameQueryArgs : HistoryHelpers.ChangeRecord
    {
        private readonly string name;
        private readonly string replacedName;

        public RenameQueryArgs(int index, DBQuery query, string name, string replacedName) : base(index, query)
        {
            this.name = name;
            this.replacedName = replacedName;
        }

        public string GetNewName() => name;

        public override IMemento<ArrayList> Restore(ArrayList target) => new NameChangeArgs(Index, Query, replacedName, name);
    }

    /// <summary>
    /// Redo step of a query rename: the view gives the query the new name again
    /// (DBView.HandleQueryMessage 3); its reverse is the undo step.
    /// </summary>
    public class NameChangeArgs : HistoryHelpers.ChangeRecord
    {
        private readonly string name;
        private readonly string replacedName;

        public NameChangeArgs(int index, DBQuery query, string name, string replacedName) : base(index, query)
        {
            this.name = name;
            this.replacedName = replacedName;
        }

        public string GetNewName() => name;

        public override IMemento<ArrayList> Restore(ArrayList target) => new RenameQueryArgs(Index, Query, replacedName, name);
    }
}

namespace HistoryHelpers
{
    /// <summary>
    /// A step of the query list of a database view (add, delete, rename). Restore only hands back the
    /// reverse step: the view applies the change itself after the history restored it
    /// (DBView.Undo/Redo, HandleQueryMessage).
    /// </summary>
    public abstract class ChangeRecord : Memento.IMemento<ArrayList>
    {
        protected readonly int Index;
        protected readonly DatabaseEditor.DBQuery Query;

        protected ChangeRecord(int index, DatabaseEditor.DBQuery query)
        {
            Index = index;
            Query = query;
        }

        public object GetQuery() => Query;

        public abstract Memento.IMemento<ArrayList> Restore(ArrayList target);
    }
}
