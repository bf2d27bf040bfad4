/*
 * Undo and redo steps for the database document's settings and for the view's chosen query. Each
 * step holds earlier values and, when restored, swaps them with the current ones.
 * DBDocumentMemento.Restore finds the first DBDocument in the target list and asks the subclass to
 * Read the current values into a new step. It then Writes its own stored values and returns that
 * new step, so every restore yields its own inverse. Undo then redo flips a value back and forth.
 * NameQueryMementoData does the same swap on a selector's SelectedItem, found by position in the
 * list, instead of on the document.
 */
using System.Collections;
using System.Linq;
using System.Windows.Controls.Primitives;
using Kernel.Helpers;
using Memento;

namespace DatabaseEditor
{
    /// <summary>
    /// Undo step of one setting of the database document shown in the view (DBView's Push*Memento and
    /// *Memento methods): Index is the place in the view's undoable list (UndoableControls) of the control
    /// or object that shows the setting, the values are the setting before the change. Restore writes
    /// them into the document of that list and returns the step that writes back the values it
    /// replaced.
    /// </summary>
    public abstract class DBDocumentMemento : IMemento<ArrayList>
    {
        /// <summary>
        /// Every step Read builds gets this same position, so a whole chain of undo and redo steps
        /// for one setting carries one Index.
        /// </summary>
        protected readonly int Index;

        protected DBDocumentMemento(int index)
        {
            Index = index;
        }

        public IMemento<ArrayList> Restore(ArrayList target)
        {
            // First throws InvalidOperationException when the list holds no DBDocument; when it
            // holds several, only the first is read and changed.
            DBDocument document = target.OfType<DBDocument>().First();
            // Read must come before Write. In the reverse order the returned step would capture
            // the values just written, and redoing it would change nothing.
            IMemento<ArrayList> redo = Read(document);
            Write(document);
            return redo;
        }

        /// <summary>
        /// The step that holds the document's current values.
        /// </summary>
        protected abstract IMemento<ArrayList> Read(DBDocument document);

        /// <summary>
        /// Sets the stored values on the document; the step Read returned just before is the one
        /// that reverses it.
        /// </summary>
        protected abstract void Write(DBDocument document);
    }

    /// <summary>
    /// Holds the connection item step as a nested type, so callers name it
    /// ConnectionItemState.ConnectionItemMementoData, unlike the other steps here.
    /// </summary>
    public static class ConnectionItemState
    {
        public class ConnectionItemMementoData : DBDocumentMemento
        {
            private readonly string value;

            public ConnectionItemMementoData(int index, string value) : base(index) { this.value = value; }

            protected override IMemento<ArrayList> Read(DBDocument document) => new ConnectionItemMementoData(Index, document.ConnectionItem);

            protected override void Write(DBDocument document) => document.ConnectionItem = value;
        }
    }

    public class ConnectionStringMementoData : DBDocumentMemento
    {
        private readonly string value;

        public ConnectionStringMementoData(int index, string value) : base(index) { this.value = value; }

        protected override IMemento<ArrayList> Read(DBDocument document) => new ConnectionStringMementoData(Index, document.ConnectionString);

        protected override void Write(DBDocument document) => document.ConnectionString = value;
    }

    public class TimeOutMementoData : DBDocumentMemento
    {
        private readonly string value;

        public TimeOutMementoData(int index, string value) : base(index) { this.value = value; }

        /// <summary>
        /// The timeout is kept and restored through the document's string property, so the text
        /// goes back exactly as it was, not as a number.
        /// </summary>
        protected override IMemento<ArrayList> Read(DBDocument document) => new TimeOutMementoData(Index, document.TimeOutString);

        protected override void Write(DBDocument document) => document.TimeOutString = value;
    }

    public class RetryIntervalMementoData : DBDocumentMemento
    {
        private readonly string value;

        public RetryIntervalMementoData(int index, string value) : base(index) { this.value = value; }

        protected override IMemento<ArrayList> Read(DBDocument document) => new RetryIntervalMementoData(Index, document.RetryIntervalString);

        protected override void Write(DBDocument document) => document.RetryIntervalString = value;
    }

    public class ActionMementoData : DBDocumentMemento
    {
        private readonly int value;

        public ActionMementoData(int index, int value) : base(index) { this.value = value; }

        /// <summary>
        /// The enum is stored as its int value and cast back on Write. For example, an Actions
        /// member whose value is 2 is kept as 2 and restored as (Actions)2.
        /// </summary>
        protected override IMemento<ArrayList> Read(DBDocument document) => new ActionMementoData(Index, (int)document.Action);

        protected override void Write(DBDocument document) => document.Action = (Actions)value;
    }

    public class EnableMementoData : DBDocumentMemento
    {
        private readonly string value;

        public EnableMementoData(int index, string value) : base(index) { this.value = value; }

        protected override IMemento<ArrayList> Read(DBDocument document) => new EnableMementoData(Index, document.Enable);

        protected override void Write(DBDocument document) => document.Enable = value;
    }

    public class ColumnPrefixMementoData : DBDocumentMemento
    {
        private readonly string value;

        public ColumnPrefixMementoData(int index, string value) : base(index) { this.value = value; }

        protected override IMemento<ArrayList> Read(DBDocument document) => new ColumnPrefixMementoData(Index, document.ColumnPrefix);

        protected override void Write(DBDocument document) => document.ColumnPrefix = value;
    }

    public class ColumnSuffixMementoData : DBDocumentMemento
    {
        private readonly string value;

        public ColumnSuffixMementoData(int index, string value) : base(index) { this.value = value; }

        protected override IMemento<ArrayList> Read(DBDocument document) => new ColumnSuffixMementoData(Index, document.ColumnSuffix);

        protected override void Write(DBDocument document) => document.ColumnSuffix = value;
    }

    public class VarNameMementoData : DBDocumentMemento
    {
        private readonly string value;

        public VarNameMementoData(int index, string value) : base(index) { this.value = value; }

        protected override IMemento<ArrayList> Read(DBDocument document) => new VarNameMementoData(Index, document.VarName);

        protected override void Write(DBDocument document) => document.VarName = value;
    }

    public class VarIncrementMementoData : DBDocumentMemento
    {
        private readonly bool value;

        public VarIncrementMementoData(int index, bool value) : base(index) { this.value = value; }

        protected override IMemento<ArrayList> Read(DBDocument document) => new VarIncrementMementoData(Index, document.VarIncrement);

        protected override void Write(DBDocument document) => document.VarIncrement = value;
    }

    public class SupportMSMementoData : DBDocumentMemento
    {
        private readonly bool value;

        public SupportMSMementoData(int index, bool value) : base(index) { this.value = value; }

        protected override IMemento<ArrayList> Read(DBDocument document) => new SupportMSMementoData(Index, document.SupportMS);

        protected override void Write(DBDocument document) => document.SupportMS = value;
    }

    public class RelativePathMementoData : DBDocumentMemento
    {
        /// <summary>
        /// The flag and the path are captured and restored as one step. Undoing a switch between
        /// relative and absolute therefore also puts back the path text that went with it.
        /// </summary>
        private readonly bool isRelative;
        private readonly string path;

        public RelativePathMementoData(int index, bool isRelative, string path) : base(index)
        {
            this.isRelative = isRelative;
            this.path = path;
        }

        protected override IMemento<ArrayList> Read(DBDocument document) => new RelativePathMementoData(Index, document.IsRelativePath, document.DBFilePath);

        protected override void Write(DBDocument document)
        {
            document.IsRelativePath = isRelative;
            document.DBFilePath = path;
        }
    }

    public class DBFilePathMementoData : DBDocumentMemento
    {
        private readonly string value;

        public DBFilePathMementoData(int index, string value) : base(index) { this.value = value; }

        protected override IMemento<ArrayList> Read(DBDocument document) => new DBFilePathMementoData(Index, document.DBFilePath);

        protected override void Write(DBDocument document) => document.DBFilePath = value;
    }

    public class StatusMementoData : DBDocumentMemento
    {
        /// <summary>
        /// The three status settings travel together, so a single undo restores all three at once.
        /// </summary>
        private readonly string status;
        private readonly string statusRead;
        private readonly string statusWrite;

        public StatusMementoData(int index, string status, string statusRead, string statusWrite) : base(index)
        {
            this.status = status;
            this.statusRead = statusRead;
            this.statusWrite = statusWrite;
        }

        protected override IMemento<ArrayList> Read(DBDocument document) => new StatusMementoData(Index, document.Status, document.StatusRead, document.StatusWrite);

        protected override void Write(DBDocument document)
        {
            document.Status = status;
            document.StatusRead = statusRead;
            document.StatusWrite = statusWrite;
        }
    }

    /// <summary>
    /// Undo step of the query chosen in the view's query combo box (at Index in the undoable list).
    /// </summary>
    public class NameQueryMementoData : IMemento<ArrayList>
    {
        private readonly int index;
        private readonly DBQuery query;

        public NameQueryMementoData(int index, DBQuery query)
        {
            this.index = index;
            this.query = query;
        }

        public IMemento<ArrayList> Restore(ArrayList target)
        {
            // The element at index must be a Selector such as the query combo box; any other type
            // makes the cast throw InvalidCastException. An index outside the list makes ArrayList
            // throw ArgumentOutOfRangeException.
            Selector combo = (Selector)target[index];
            // The as cast yields null when nothing, or something other than a DBQuery, is
            // selected. The redo step then clears the selection when it is restored.
            NameQueryMementoData redo = new NameQueryMementoData(index, combo.SelectedItem as DBQuery);
            combo.SelectedItem = query;
            return redo;
        }
    }
}
