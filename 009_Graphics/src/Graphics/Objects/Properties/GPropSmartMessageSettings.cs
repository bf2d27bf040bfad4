/*
 * Keeps a table of message settings for a graphic property: one DataTable inside a serialized
 * DataSet, where each row pairs a Value with a message, three colors and three blink flags. The
 * constructor builds the nine columns and two seed rows and then subscribes to the table's row
 * events. OnDeserialized repeats that subscription, because event handlers are not part of the
 * serialized data. Adding, changing and deleting rows passes through those handlers, which
 * snapshot the old values, renumber State and hand the affected values to RowChanged. Lookups and
 * duplicate checks read Value as text and compare it by TagType, falling back to case-insensitive
 * text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using DataGrid = System.Windows.Controls.DataGrid;
using Kernel.Helpers;
using Kernel.Messages;
using Editors;
using MessageData = Kernel.Messages.MessageData;

namespace Graphics.Objects.Properties
{
    [DataContract(Name = "GPropSmartMessageSettings", Namespace = "Graphics.Objects.Properties")]
    public class GPropSmartMessageSettings : Editors.AbstractPropertyContainer, IComparable, ICloneable, IDisposable, IScreenTagProperty, IGraphicProperty, ICommonProperty, ITooltip
    {
        /// <summary>
        /// Positions match the order in which the constructor adds the columns.
        /// ConfigurationTable_RowChanged reads Value by its raw position 2.
        /// </summary>
        public enum ColumnIndex
        {
            State = 0,
            Message = 1,
            Value = 2,
            TextColor = 3,
            BackgroundColor = 4,
            BorderColor = 5,
            TextBlink = 6,
            RectangleBlink = 7,
            BorderBlink = 8
        }
        /// <summary>
        /// Raised with this instance and an object array of row values. The array holds the new
        /// values for an added row, the old and then the new values for a changed row, and the old
        /// values for a deleted row.
        /// </summary>
        public event OnRowChanged RowChanged;
        /// <summary>
        /// The only serialized state. Table 0 of this set is the table that every other member
        /// works on.
        /// </summary>
        [DataMember(Name = "ConfigurationSet")] public DataSet ConfigurationSet;
        private DataGrid _attachedDataGrid;
        public Kernel.Tag.EnumTagType tagType;
        /// <summary>
        /// The three color defaults are the text form of the brushes. BorderColor uses
        /// _colorBlackString, which has the same text as _colorBlack.
        /// </summary>
        private static readonly string _colorBlack = Brushes.Black.ToString();
        private static readonly string _colorWhite = Brushes.White.ToString();
        private static readonly string _colorBlackString = Brushes.Black.ToString();
        /// <summary>
        /// Row values taken in RowChanging. RowChanged reads them as the values from before the
        /// edit.
        /// </summary>
        private object[] _insertedRow;
        /// <summary>
        /// Taken in RowDeleting, because a deleted row's current values can no longer be read once
        /// RowDeleted runs.
        /// </summary>
        private object[] _deletedRow;
        private bool _isCommonPropertyEqual;

        public DataGrid AttachedDataGrid
        {
            get
            {
                return this._attachedDataGrid;
            }
            set
            {
                this._attachedDataGrid = value;
            }
        }
        /// <summary>
        /// The setter calls SetChanged only when the value really changes, so assigning the same
        /// type sends no notification.
        /// </summary>
        public Kernel.Tag.EnumTagType TagType
        {
            get
            {
                return this.tagType;
            }
            set
            {
                if (this.tagType == value)
                {
                    return;
                }
                this.tagType = value;
                base.SetChanged("TagType");
            }
        }
        /// <summary>
        /// Returns null once Dispose has cleared ConfigurationSet, or when the set has no tables.
        /// </summary>
        public DataTable ConfigurationTable
        {
            get
            {
                if (ConfigurationSet != null)
                {
                    return (ConfigurationSet.Tables.Count != 0) ? ConfigurationSet.Tables[0] : null;
                }
                return null;
            }
        }

        /// <summary>
        /// Builds the table and two seed rows. The handlers are attached last, so adding the seed
        /// rows raises no RowChanged and does not renumber anything.
        /// </summary>
        public GPropSmartMessageSettings ()
        {
            this._isCommonPropertyEqual = true;
            this.ConfigurationSet = new DataSet();
            this.ConfigurationSet.Tables.Add(new DataTable(){TableName = "MessagesSettings"});
            // This setting affects only the DataTable's own comparisons, such as Select and
            // filters. The lookup methods below use their own comparisons.
            this.ConfigurationTable.CaseSensitive = false;
            // State auto-increments from 0 by 1 and is the only column that accepts DBNull. The
            // seed row 0 depends on that.
            this.ConfigurationTable.Columns.Add(new DataColumn() {DataType = System.Type.GetType("System.Int32"), ColumnName = "State", AutoIncrement = true, AllowDBNull = true});
            this.ConfigurationTable.Columns.Add(new DataColumn() { DataType = System.Type.GetType("System.String"), ColumnName = "Message", ReadOnly = false, Unique = false, DefaultValue = string.Empty, AllowDBNull = false });
            this.ConfigurationTable.Columns.Add(new DataColumn() {DataType = System.Type.GetType("System.String"), ColumnName = "Value", ReadOnly = false, Unique = false, DefaultValue = string.Empty, AllowDBNull = false});
            this.ConfigurationTable.Columns.Add(new DataColumn() {DataType = System.Type.GetType("System.String"), ColumnName = "TextColor", ReadOnly = false, Unique = false, DefaultValue = _colorBlack, AllowDBNull = false});
            this.ConfigurationTable.Columns.Add(new DataColumn() {DataType = System.Type.GetType("System.String"), ColumnName = "BackgroundColor", ReadOnly = false, Unique = false, DefaultValue = _colorWhite, AllowDBNull = false});
            this.ConfigurationTable.Columns.Add(new DataColumn() {DataType = System.Type.GetType("System.String"), ColumnName = "BorderColor", ReadOnly = false, Unique = false, DefaultValue = _colorBlackString, AllowDBNull = false});
            this.ConfigurationTable.Columns.Add(new DataColumn() {DataType = System.Type.GetType("System.Boolean"), ColumnName = "TextBlink", ReadOnly = false, Unique = false, DefaultValue = false});
            this.ConfigurationTable.Columns.Add(new DataColumn() {DataType = System.Type.GetType("System.Boolean"), ColumnName = "RectangleBlink", ReadOnly = false, Unique = false, DefaultValue = false});
            this.ConfigurationTable.Columns.Add(new DataColumn() {DataType = System.Type.GetType("System.Boolean"), ColumnName = "BorderBlink", ReadOnly = false, Unique = false, DefaultValue = false});
            // Row 0 takes auto-increment value 0, which is then replaced by DBNull, and its Value
            // is set to "----". ReIndexTable never numbers this row.
            DataRow dataRow = this.ConfigurationTable.NewRow();
            dataRow["State"] = System.DBNull.Value;
            dataRow["Value"] = "----";
            this.ConfigurationTable.Rows.Add(dataRow);
            // The second seed row gets auto-increment State 1 and default values in every other
            // column.
            this.ConfigurationTable.Rows.Add(this.ConfigurationTable.NewRow());
            this.ConfigurationTable.TableNewRow += new DataTableNewRowEventHandler(this.OnTableNewRow);
            this.ConfigurationTable.RowChanging += new DataRowChangeEventHandler(this.ConfigurationTable_RowChanging);
            this.ConfigurationTable.RowChanged += new DataRowChangeEventHandler(this.ConfigurationTable_RowChanged);
            this.ConfigurationTable.RowDeleting += new DataRowChangeEventHandler(this.ConfigurationTable_RowDeleting);
            this.ConfigurationTable.RowDeleted += new DataRowChangeEventHandler(this.ConfigurationTable_RowDeleted);
        }
        /// <summary>
        /// The subscriptions are restored here because the loaded instance gets its table from the
        /// serialized data, not from the constructor.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized ( StreamingContext context )
        {
            this.ConfigurationTable.TableNewRow += new DataTableNewRowEventHandler(this.OnTableNewRow);
            this.ConfigurationTable.RowChanging += new DataRowChangeEventHandler(this.ConfigurationTable_RowChanging);
            this.ConfigurationTable.RowChanged += new DataRowChangeEventHandler(this.ConfigurationTable_RowChanged);
            this.ConfigurationTable.RowDeleting += new DataRowChangeEventHandler(this.ConfigurationTable_RowDeleting);
            this.ConfigurationTable.RowDeleted += new DataRowChangeEventHandler(this.ConfigurationTable_RowDeleted);
        }
        /// <summary>
        /// Clamps the auto-increment number to the current row count. The new row is not yet in
        /// Rows, so Count is the index it takes if it is appended. For example, with rows 0–2
        /// present and a counter that has reached 7 after deletions, State becomes 3. A lower
        /// number is kept as it is.
        /// </summary>
        private void OnTableNewRow ( object sender , DataTableNewRowEventArgs e )
        {
            if (((int)e.Row["State"]) > ConfigurationTable.Rows.Count)
            {
                e.Row["State"] = ConfigurationTable.Rows.Count;
            }
        }
        /// <summary>
        /// Only edits of existing values are snapshotted here. Additions and deletions are handled
        /// by the other handlers.
        /// </summary>
        private void ConfigurationTable_RowChanging ( object sender , DataRowChangeEventArgs e )
        {
            if (e.Action == DataRowAction.Change)
            {
                int rowIndex = e.Row.Table.Rows.IndexOf(e.Row);
                if (rowIndex != -1)
                {
                    // Keeps a snapshot of the row's current values before the change.
                    // RowChanged reports it as the "before" values.
                    _insertedRow = e.Row.Table.Columns.Cast<DataColumn>().Select(column => e.Row[column, DataRowVersion.Current]).ToArray();
                }
                else
                {
                    // If the row is not in the table, its ItemArray is used as the snapshot.
                    _insertedRow = e.Row.ItemArray;
                }
            }
        }
        /// <summary>
        /// Nothing is forwarded when no one has subscribed to RowChanged.
        /// </summary>
        private void ConfigurationTable_RowChanged ( object sender , DataRowChangeEventArgs e )
        {
            if (RowChanged == null)
            {
                return;
            }
            if (e.Action == DataRowAction.Add)
            {
                RowChanged(this, e.Row.ItemArray);
                return;
            }
            if (e.Action == DataRowAction.Change)
            {
                // Forwards the pair only when the Value entry at column position 2 differs. Edits
                // to other columns pass silently.
                if (_insertedRow[2] != e.Row[2])
                {
                    RowChanged(this, _insertedRow);
                    RowChanged(this, e.Row.ItemArray);
                }
            }
        }

        /// <summary>
        /// Renumbers the live rows as 1, 2, 3… in table order, starting at row 1 so that row 0
        /// keeps its DBNull. For example, if rows 1–4 exist and row 2 is marked deleted, rows 1, 3
        /// and 4 get States 1, 2 and 3. InUndoRedo is saved, set to true for the loop, and then
        /// restored, so the State writes run with that flag set.
        /// </summary>
        public void ReIndexTable()
        {
            bool tempUndoState = InUndoRedo;
            InUndoRedo = true;
            int state = 1;
            for (int i = 1; i < ConfigurationTable.Rows.Count; i++)
            {
                if (ConfigurationTable.Rows[i].RowState == DataRowState.Deleted)
                {
                    continue;
                }
                ConfigurationTable.Rows[i]["State"] = state++;
            }
            InUndoRedo = tempUndoState;
        }

        /// <summary>
        /// Copies the values before the row becomes unreadable. RowDeleted forwards this copy.
        /// </summary>
        private void ConfigurationTable_RowDeleting ( object sender , DataRowChangeEventArgs e )
        {
            this._deletedRow = e.Row.ItemArray;
        }

        /// <summary>
        /// Renumbers first, so subscribers see State values with no gaps. The values passed on are
        /// the row's values from before the deletion.
        /// </summary>
        private void ConfigurationTable_RowDeleted ( object sender , DataRowChangeEventArgs e )
        {
            ReIndexTable();
            if (RowChanged != null)
            {
                RowChanged(this, this._deletedRow);
            }
        }
        /// <summary>
        /// Replaces every row, including the seed rows, with copies of the source rows. ImportRow
        /// keeps each row's values, State among them.
        /// </summary>
        public void ImportTable(DataTable dataTable)
        {
            this.ConfigurationTable.Rows.Clear();
            foreach (DataRow row in dataTable.Rows)
            {
                this.ConfigurationTable.ImportRow(row);
            }
        }
        /// <summary>
        /// The new instance starts with its own seed rows, which are cleared before this table's
        /// rows are imported. TagType, AttachedDataGrid and RowChanged subscribers are not copied.
        /// </summary>
        public Object Clone()
        {
            GPropSmartMessageSettings gPropSmartMessageSettings = new GPropSmartMessageSettings();
            gPropSmartMessageSettings.ConfigurationTable.Rows.Clear();
            foreach (DataRow row in this.ConfigurationTable.Rows)
            {
                gPropSmartMessageSettings.ConfigurationTable.ImportRow(row);
            }
            return gPropSmartMessageSettings;
        }
        /// <summary>
        /// Every instance compares as equal to any object.
        /// </summary>
        public int CompareTo ( object obj )
        {
            return 0;
        }
        /// <summary>
        /// Unhooks every handler before the table is disposed. Afterwards ConfigurationSet is null,
        /// so ConfigurationTable returns null, and a second call returns at once because of
        /// _disposed.
        /// </summary>
        protected override void  Dispose ( bool disposing )
        {
            if (this._disposed)
            {
                return;
            }
            base.Dispose(disposing);
            if (this.ConfigurationTable != null)
            {
                this.ConfigurationTable.RowDeleted -= new DataRowChangeEventHandler(this.ConfigurationTable_RowDeleted);
                this.ConfigurationTable.RowDeleting -= new DataRowChangeEventHandler(this.ConfigurationTable_RowDeleting);
                this.ConfigurationTable.TableNewRow -= new DataTableNewRowEventHandler(this.OnTableNewRow);
                this.ConfigurationTable.RowChanging -= new DataRowChangeEventHandler(this.ConfigurationTable_RowChanging);
                this.ConfigurationTable.RowChanged -= new DataRowChangeEventHandler(this.ConfigurationTable_RowChanged);
                this.ConfigurationTable.Dispose();
            }
            if (this.ConfigurationSet != null)
            {
                this.ConfigurationSet.Tables.Clear();
                this.ConfigurationSet.Dispose();
                this.ConfigurationSet = null;
            }
            this._disposed = true;
        }

        /// <summary>
        /// The members below return fixed results or do nothing: no screen tag, validation always
        /// succeeds, and HasError is always false.
        /// </summary>
        public virtual string GetScreenTag ( string sTemp , bool needHookEvent )
        {
            return null;
        }

        public bool Validate ( string text , ref List<MessageData> errors , string propertyName = "" , string objectName = "" , string fileName = "" , string filePath = "" )
        {
            return true;
        }
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get
            {
                return _isCommonPropertyEqual;
            }
            set
            {
                if (_isCommonPropertyEqual == value)
                {
                    return;
                }
                _isCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }
        public void SetValue ( object updatedObject , string propertyName )
        {
        }
        public void CloneValidationEvents ( object oTargetObject )
        {
        }

        public bool HasError
        {
            get
            {
                return false;
            }
        }
        [Browsable(false)]
        public static string Tooltip
        {
            // Returns null when the project setting hides tooltips.
            get { return !ProjectSettingsHandler.ShowTooltip ? null : StringTable.PropertyGrid_Config_SmartMessageConfig; }
        }

        public void UpdateTooltip()
        {
            SetChanged("TooltipName");
        }

        /// <summary>
        /// Parses the integers 0 and 1 or the words True and False, ignoring case and surrounding
        /// spaces. For example, " true " gives true and "1" gives true. "2" fails and is not then
        /// tried as a word, and null or blank text fails. The value must be a string or null, or
        /// the cast throws.
        /// </summary>
        private static bool TryParseBoolean ( object value , out bool result )
        {
            result = false;
            string stringValue = (string)value;
            if (string.IsNullOrWhiteSpace(stringValue))
            {
                return false;
            }
            if (int.TryParse(stringValue, out var intValue))
            {
                if (intValue == 0 || intValue == 1)
                {
                    result = intValue == 1;
                    return true;
                }
                return false;
            }
            stringValue = stringValue.Trim();
            if (stringValue.Equals("True", StringComparison.OrdinalIgnoreCase))
            {
                result = true;
                return true;
            }
            if (stringValue.Equals("False", StringComparison.OrdinalIgnoreCase))
            {
                result = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the table positions of the rows whose Value equals the given text under TagType.
        /// When both sides parse, they are compared as parsed values, so for Integer "007" matches
        /// a row holding "7" and for Boolean "1" matches "True". Float equality is exact. Text that
        /// does not parse, and every other tag type, uses case-insensitive text matching.
        /// </summary>
        public int[] GetRowsWithValue(string value)
        {
            EnumerableRowCollection<DataRow> dataRows = ConfigurationTable.AsEnumerable();
            Kernel.Tag.EnumTagType tagType = this.TagType;
            switch (tagType)
            {
                case Kernel.Tag.EnumTagType.Boolean:
                {
                    if (TryParseBoolean(value, out var boolValue))
                    {
                        return dataRows.Where(row => TryParseBoolean(row.Field<string>("Value"), out var parsedValue) && parsedValue == boolValue).Select(row => ConfigurationTable.Rows.IndexOf(row)).ToArray();
                    }
                    break;
                }
                case Kernel.Tag.EnumTagType.Float:
                {
                    if (float.TryParse(value, out var floatValue))
                    {
                        return dataRows.Where(row => float.TryParse(row.Field<string>("Value"), out var parsedValue) && parsedValue == floatValue).Select(row => ConfigurationTable.Rows.IndexOf(row)).ToArray();
                    }
                    break;
                }
                case Kernel.Tag.EnumTagType.Integer:
                {
                    if (int.TryParse(value, out var intValue))
                    {
                        return dataRows.Where(row => int.TryParse(row.Field<string>("Value"), out int parsedValue) && parsedValue == intValue).Select(row => ConfigurationTable.Rows.IndexOf(row)).ToArray();
                    }
                    break;
                }
                case Kernel.Tag.EnumTagType.DateTime:
                {
                    if (DateTime.TryParse(value, out var dateValue))
                    {
                        return dataRows.Where(row => DateTime.TryParse(row.Field<string>("Value"), out var parsedValue) && parsedValue == dateValue).Select(row => ConfigurationTable.Rows.IndexOf(row)).ToArray();
                    }
                    break;
                }
            }

            return dataRows.Where(row => value.Equals(row.Field<string>("Value"), StringComparison.OrdinalIgnoreCase)).Select(row => ConfigurationTable.Rows.IndexOf(row)).ToArray();
        }

        /// <summary>
        /// Returns the positions of every row whose Value shares a normalized key with at least one
        /// other row. Empty or null keys never count. For Integer, Values "----", "5", "05" and "6"
        /// give the keys "----", "5", "5" and "6", so the result is {1, 2}. Tag types that are not
        /// listed give an empty set.
        /// </summary>
        public HashSet<int> GetDuplicatedRows()
        {
            HashSet<int> duplicatedRowIndices = null;
            EnumerableRowCollection<DataRow> dataRows = ConfigurationTable.AsEnumerable();
            Kernel.Tag.EnumTagType tagType = this.TagType;
            switch (tagType)
            {
                case Kernel.Tag.EnumTagType.None:
                case Kernel.Tag.EnumTagType.String:
                    // None and String group the raw text with a case-sensitive key, unlike the
                    // case-insensitive matching in GetRowsWithValue and IsValueDuplicated.
                    var valueGroups = dataRows.GroupBy(row => row.Field<string>("Value")).Where(group => group.Count() > 1 && !string.IsNullOrEmpty(group.Key)).Select(group => group.Key);
                    duplicatedRowIndices = dataRows.Where(row => valueGroups.Contains(row["Value"])).Select(row => ConfigurationTable.Rows.IndexOf(row)).ToHashSet();
                    break;
                case Kernel.Tag.EnumTagType.Integer:
                    // Each parsed value is turned back into canonical text, so different spellings
                    // of the same number share a key. Text that does not parse keeps its raw form.
                    var intGroups = dataRows.GroupBy(row => int.TryParse(row.Field<string>("Value"), out var parsedValue) ? parsedValue.ToString() : row.Field<string>("Value")).Where(group => group.Count() > 1 && !string.IsNullOrEmpty(group.Key)).Select(group => group.Key);
                    duplicatedRowIndices = dataRows.Where(row => 
                        {
                            IEnumerable<string> ints = intGroups;
                            int parsedValue;
                            return ints.Contains(!int.TryParse(row.Field<string>("Value"), out parsedValue) ? row.Field<string>("Value") : parsedValue.ToString());
                        }).Select(row => ConfigurationTable.Rows.IndexOf(row))
                        .ToHashSet();
                    break;
                case Kernel.Tag.EnumTagType.Float:
                    // Floats are keyed with invariant-culture text, so for example "1.50" and
                    // "1.5" both become "1.5" once parsed.
                    var floatGroups = dataRows.GroupBy(row => float.TryParse(row.Field<string>("Value"), out var parsedValue) ? parsedValue.ToString(CultureInfo.InvariantCulture) : row.Field<string>("Value")).Where(group => group.Count() > 1 && !string.IsNullOrEmpty(group.Key)).Select(group => group.Key);
                    duplicatedRowIndices = dataRows.Where(row => floatGroups.Contains(!float.TryParse(row.Field<string>("Value"), out var parsedValue) ? row.Field<string>("Value") : parsedValue.ToString(CultureInfo.InvariantCulture)))
                        .Select(row => ConfigurationTable.Rows.IndexOf(row)).ToHashSet();
                    break;
                case Kernel.Tag.EnumTagType.Boolean:
                    // The Boolean keys are "True" and "False", so "1" and "true" land in the same
                    // group.
                    var boolGroups = dataRows.GroupBy(row => TryParseBoolean(row.Field<string>("Value"), out var parsedValue) ? parsedValue.ToString(CultureInfo.InvariantCulture) : row.Field<string>("Value")).Where(group => group.Count() > 1 && !string.IsNullOrEmpty(group.Key)).Select(group => group.Key);
                    duplicatedRowIndices = dataRows.Where(row => boolGroups.Contains(TryParseBoolean(row.Field<string>("Value"), out var parsedValue) ? parsedValue.ToString(CultureInfo.InvariantCulture) : row.Field<string>("Value")))
                        .Select(row => ConfigurationTable.Rows.IndexOf(row)).ToHashSet();
                    break;
                case Kernel.Tag.EnumTagType.DateTime:
                    var dateTimeGroups = dataRows.GroupBy(row => DateTime.TryParse(row.Field<string>("Value"), out var parsedValue) ? parsedValue.ToString(CultureInfo.InvariantCulture) : row.Field<string>("Value")).Where(group => group.Count() > 1 && !string.IsNullOrEmpty(group.Key)).Select(group => group.Key);
                    duplicatedRowIndices = dataRows.Where(row => dateTimeGroups.Contains(DateTime.TryParse(row.Field<string>("Value"), out var parsedValue) ? parsedValue.ToString(CultureInfo.InvariantCulture) : row.Field<string>("Value")))
                        .Select(row => ConfigurationTable.Rows.IndexOf(row)).ToHashSet();
                    break;
            }
            return duplicatedRowIndices ?? new HashSet<int>();
        }

        /// <summary>
        /// Reports whether any row, the seed row included, holds a Value equal to the text under
        /// TagType. It uses the same typed-then-text rules as GetRowsWithValue. None, String and
        /// any text that does not parse fall through to the case-insensitive text check at the end.
        /// </summary>
        public bool IsValueDuplicated(string value)
        {
            EnumerableRowCollection<DataRow> dataRows = ConfigurationTable.AsEnumerable();
            Kernel.Tag.EnumTagType tagType = this.TagType;
            switch (tagType)
            {
                case Kernel.Tag.EnumTagType.Integer:
                    if (int.TryParse(value, out var intValue))
                    {
                        return dataRows.Any(row => int.TryParse(row.Field<string>("Value"), out var parsedValue) && parsedValue == intValue);
                    }

                    break;
                case Kernel.Tag.EnumTagType.Boolean:
                    if (TryParseBoolean(value, out var boolValue))
                    {
                        return dataRows.Any(row => TryParseBoolean(row.Field<string>("Value"), out var parsedValue) && parsedValue == boolValue);
                    }

                    break;
                case Kernel.Tag.EnumTagType.Float:
                    if (float.TryParse(value, out var floatValue))
                    {
                        return dataRows.Any(row => float.TryParse(row.Field<string>("Value"), out var parsedValue) && parsedValue == floatValue);
                    }

                    break;
                case Kernel.Tag.EnumTagType.DateTime:
                    if (DateTime.TryParse(value, out var dateTimeValue))
                    {
                        return dataRows.Any(row => DateTime.TryParse(row.Field<string>("Value"), out var parsedValue) && parsedValue == dateTimeValue);
                    }
                    
                    break;
            }
            return dataRows.Any(row => value.Equals(row.Field<string>("Value"), StringComparison.OrdinalIgnoreCase));
        }
    }
}
