/*
 * Keeps a table of message settings, one row per state, with columns for message text, match
 * value, three colors and three blink flags. The table lives in a DataSet that is serialized
 * through DataContract. The constructor builds the schema, adds two starting rows and then hooks
 * the table's row events, and the same hooks are attached again after deserialization. Those
 * events are relayed to RowChanged subscribers as arrays of row values, and a deletion also
 * renumbers the States. The lookup and duplicate checks read the Value strings according to
 * TagType, falling back to case-insensitive text comparison.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Media;
using Editors;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

namespace Graphics.Objects.Properties;

[DataContract(Name = "GPropSmartMessageSettings", Namespace = "Graphics.Objects.Properties")]
public class GPropSmartMessageSettings : AbstractPropertyContainer, IComparable, ICloneable, IDisposable, IScreenTagProperty, IGraphicProperty, ICommonProperty, ITooltip
{
    /// <summary>
    /// Backing delegate for RowChanged, swapped without locks by the accessors below and invoked by
    /// OnTableRowChanged and OnTableRowDeleted.
    /// </summary>
    private OnRowChanged _rowChangedHandler;

    public System.Windows.Controls.DataGrid AttachedDataGrid { get; set; }

    /// <summary>
    /// Everything else reaches the table through ConfigurationTable, which reads the first table of
    /// this set. Deserialization does not run the constructor, so OnDeserializedMethod attaches the
    /// table event handlers again.
    /// </summary>
    [DataMember(Name = "ConfigurationSet")] public DataSet ConfigurationSet;
    /// <summary>
    /// Decides how GetRowsWithValue, GetDuplicatedRows and IsValueDuplicated parse Value strings.
    /// Writing this field directly bypasses the SetChanged notification raised by TagType.
    /// </summary>
    public EnumTagType tagType;

    public event OnRowChanged RowChanged
    {
        add
        {
            // Compare-and-swap loop: it builds the combined delegate from a snapshot and stores it
            // only if the field still holds that snapshot. Otherwise it retries, so a concurrent
            // subscribe or unsubscribe is not lost.
            OnRowChanged comparison, initial;
            do
            {
                initial = _rowChangedHandler;
                comparison = (OnRowChanged)Delegate.Combine(initial as Delegate, value);
            } while (initial != Interlocked.CompareExchange(
                         ref _rowChangedHandler, comparison, initial));
        }
        remove
        {
            OnRowChanged comparison, initial;
            do
            {
                initial = _rowChangedHandler;
                // If value is not subscribed, Delegate.Remove returns the list unchanged and the
                // swap stores the same delegate.
                comparison = (OnRowChanged)Delegate.Remove(initial as Delegate, value);
            } while (initial != Interlocked.CompareExchange(
                         ref _rowChangedHandler, comparison, initial));
        }
    }

    public EnumTagType TagType
    {
        get { return tagType; }
        set
        {
            // Skipping equal values means SetChanged fires only on a real change.
            if (tagType == value) return;
            tagType = value;
            SetChanged("TagType");
        }
    }

    #region Implementation - FromSmartMessageSettings

    /// <summary>
    /// String forms of the WPF black and white brushes, used as DefaultValue for the three color
    /// columns.
    /// </summary>
    private static readonly string TextColor;
    private static readonly string BackgroundColor;
    private static readonly string BorderColor;

    static GPropSmartMessageSettings()
    {
        TextColor = Brushes.Black.ToString();
        BorderColor = Brushes.Black.ToString();
        BackgroundColor = Brushes.White.ToString();
    }

    /// <summary>
    /// Each index must match the order in which the constructor adds the columns, because the
    /// handlers and the lookups read and write cells by these positions.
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

    public DataTable ConfigurationTable
    {
        get
        {
            // Returns null after Dispose has set ConfigurationSet to null, or when a deserialized
            // set holds no tables.
            if (ConfigurationSet == null) return null;
            if (ConfigurationSet.Tables.Count == 0) return null;

            return ConfigurationSet.Tables[0];
        }
    }

    public GPropSmartMessageSettings()
    {
        ConfigurationSet = new DataSet();

        ConfigurationSet.Tables.Add(new DataTable
        {
            TableName = "MessagesSettings"
        });

        // Affects string comparisons made by the table itself, such as Select and sorting. It does
        // not affect the LINQ comparisons below, which choose their own comparison.
        ConfigurationTable.CaseSensitive = false;

        // Will not add a primary key, so that we can do multiple Import.

        ConfigurationTable.Columns.Add(new DataColumn
        {
            DataType = Type.GetType("System.Int32"),
            ColumnName = "State",
            AutoIncrement = true,
            AllowDBNull = true
        });

        // Message and Value are non-null strings that default to empty. Value is the text the
        // lookup methods parse according to TagType.
        ConfigurationTable.Columns.Add(new DataColumn
        {
            DataType = Type.GetType("System.String"),
            ColumnName = "Message",
            ReadOnly = false,
            Unique = false,
            DefaultValue = string.Empty,
            AllowDBNull = false,
        });
        ConfigurationTable.Columns.Add(new DataColumn
        {
            DataType = Type.GetType("System.String"),
            ColumnName = "Value",
            ReadOnly = false,
            Unique = false,
            DefaultValue = string.Empty,
            AllowDBNull = false,
        });
        // The color columns reject DBNull and default to the strings set up in the static
        // constructor.
        ConfigurationTable.Columns.Add(new DataColumn
        {
            DataType = Type.GetType("System.String"),
            ColumnName = "TextColor",
            ReadOnly = false,
            Unique = false,
            DefaultValue = TextColor,
            AllowDBNull = false,
        });
        ConfigurationTable.Columns.Add(new DataColumn
        {
            DataType = Type.GetType("System.String"),
            ColumnName = "BackgroundColor",
            ReadOnly = false,
            Unique = false,
            DefaultValue = BackgroundColor,
            AllowDBNull = false,
        });
        ConfigurationTable.Columns.Add(new DataColumn
        {
            DataType = Type.GetType("System.String"),
            ColumnName = "BorderColor",
            ReadOnly = false,
            Unique = false,
            DefaultValue = BorderColor,
            AllowDBNull = false,
        });
        // The blink columns leave AllowDBNull at its default of true, so unlike the string columns
        // they accept DBNull.
        ConfigurationTable.Columns.Add(new DataColumn
        {
            DataType = Type.GetType("System.Boolean"),
            ColumnName = "TextBlink",
            ReadOnly = false,
            Unique = false,
            DefaultValue = false,
        });
        ConfigurationTable.Columns.Add(new DataColumn
        {
            DataType = Type.GetType("System.Boolean"),
            ColumnName = "RectangleBlink",
            ReadOnly = false,
            Unique = false,
            DefaultValue = false,
        });
        ConfigurationTable.Columns.Add(new DataColumn
        {
            DataType = Type.GetType("System.Boolean"),
            ColumnName = "BorderBlink",
            ReadOnly = false,
            Unique = false,
            DefaultValue = false,
        });

        // With an auto-increment seed of 0 and a step of 1, this first NewRow receives State 0 and
        // rowLast receives 1. State 0 is then replaced by DBNull, which the State column allows.
        // ReIndexTable never renumbers row 0, so the row with "----" keeps a null State.
        var rowFirst = ConfigurationTable.NewRow();
        rowFirst[(int)ColumnIndex.State] = DBNull.Value;
        rowFirst[(int)ColumnIndex.Value] = "----";

        var rowLast = ConfigurationTable.NewRow();
        // Both starting rows are added before any handlers are attached, so subscribers get no
        // notification for them.
        ConfigurationTable.Rows.Add(rowFirst);
        ConfigurationTable.Rows.Add(rowLast);

        ConfigurationTable.TableNewRow += OnTableNewRow;
        ConfigurationTable.RowChanged += OnTableRowChanged;
        ConfigurationTable.RowDeleting += OnTableRowDeleting;
        ConfigurationTable.RowChanging += OnTableRowChanging;
        ConfigurationTable.RowDeleted += OnTableRowDeleted;
    }

    /// <summary>
    /// Reattaches the same five handlers as the constructor, because event subscriptions are not
    /// carried through DataContract serialization.
    /// </summary>
    [OnDeserialized]
    private void OnDeserializedMethod(StreamingContext context)
    {
        ConfigurationTable.TableNewRow += OnTableNewRow;
        ConfigurationTable.RowChanged += OnTableRowChanged;
        ConfigurationTable.RowDeleting += OnTableRowDeleting;
        ConfigurationTable.RowChanging += OnTableRowChanging;
        ConfigurationTable.RowDeleted += OnTableRowDeleted;
    }

    /// <summary>
    /// TableNewRow fires inside NewRow, before the row is in the table. For example, with 3 rows
    /// present and the auto-increment counter at 5, the new row's State is set to 3.
    /// </summary>
    private void OnTableNewRow(object sender, DataTableNewRowEventArgs e)
    {
        if ((int)e.Row[(int)ColumnIndex.State] > ConfigurationTable.Rows.Count)
        {
            e.Row[(int)ColumnIndex.State] = ConfigurationTable.Rows.Count;
        }
    }

    /// <summary>
    /// _oldValue is filled by OnTableRowChanging and read by OnTableRowChanged. _deletedValue is
    /// filled by OnTableRowDeleting and read by OnTableRowDeleted. Each holds one pending edit or
    /// deletion at a time.
    /// </summary>
    private object[] _oldValue;
    private object[] _deletedValue;

    private void OnTableRowChanging(object sender, DataRowChangeEventArgs e)
    {
        // Only edits to existing rows need the earlier values; additions are reported from
        // OnTableRowChanged using the new row alone.
        if (e.Action != DataRowAction.Change) return;

        var index = e.Row.Table.Rows.IndexOf(e.Row);
        // A row not yet in the table is read directly. Otherwise the values are taken from the
        // row's current version, which still holds the values from before this edit.
        _oldValue = (index == -1 || !e.Row.HasVersion(DataRowVersion.Current))
            ? e.Row.ItemArray
            : e.Row.Table.Columns.Cast<DataColumn>().Select(c => e.Row[c, DataRowVersion.Current]).ToArray();
    }

    private void OnTableRowChanged(object sender, DataRowChangeEventArgs e)
    {
        if (_rowChangedHandler == null) return;

        // An added row is reported once, with its values.
        if (e.Action == DataRowAction.Add)
        {
            _rowChangedHandler(this, e.Row.ItemArray);
            return;
        }

        // Commit, rollback and other actions are not relayed.
        if (e.Action != DataRowAction.Change) return;
        // The == compares object references, so the early return is taken only when the Value
        // entry before and after the edit is the same string instance.
        if (_oldValue[(int)ColumnIndex.Value] == e.Row[(int)ColumnIndex.Value]) return;

        // An edit is reported as two calls: first the values before the edit, then the values
        // after it.
        _rowChangedHandler(this, _oldValue);
        _rowChangedHandler(this, e.Row.ItemArray);
    }

    /// <summary>
    /// Gives the rows after row 0 that are not deleted the States 1, 2, ... in order, so States
    /// stay contiguous after deletions. InUndoRedo is raised while the numbers are rewritten and
    /// then restored to whatever it was before, not simply cleared.
    /// </summary>
    public void ReIndexTable()
    {
        var originalChanged = InUndoRedo;
        InUndoRedo = true;

        var state = 1;
        // Starts at 1, so row 0 is excluded. For example, with rows 0 to 3 and row 2 marked
        // deleted, rows 1 and 3 receive States 1 and 2.
        for (var i = 1; i < ConfigurationTable.Rows.Count; i++)
        {
            // A row marked Deleted stays in Rows but cannot be written, so it is skipped and gets
            // no number.
            if (ConfigurationTable.Rows[i].RowState == DataRowState.Deleted) continue;
            // Each write is a Change action, so it passes through OnTableRowChanging and
            // OnTableRowChanged.
            ConfigurationTable.Rows[i][(int)ColumnIndex.State] = state++;
        }

        InUndoRedo = originalChanged;
    }

    private void OnTableRowDeleting(object sender, DataRowChangeEventArgs e)
    {
        // Read before the row is marked deleted, while its current values can still be accessed.
        _deletedValue = e.Row.ItemArray;
    }

    private void OnTableRowDeleted(object sender, DataRowChangeEventArgs e)
    {
        // Renumbers before notifying, so subscribers see the deleted row's values after the
        // remaining States are already contiguous.
        ReIndexTable();

        if (_rowChangedHandler == null) return;
        _rowChangedHandler(this, _deletedValue);
    }

    public void ImportTable(DataTable dataTable)
    {
        // Removes the two starting rows as well, so the table ends up holding exactly the imported
        // rows.
        ConfigurationTable.Rows.Clear();

        foreach (DataRow row in dataTable.Rows)
        {
            // ImportRow matches columns by name and keeps each row's State values and RowState.
            // The States are not renumbered here.
            ConfigurationTable.ImportRow(row);
        }
    }

    public object Clone()
    {
        // The new instance runs the constructor, so it gets the schema, the starting rows and its
        // own handlers. Subscribers and TagType are not copied, and TagType stays at its default.
        var clone = new GPropSmartMessageSettings();
        clone.ConfigurationTable.Rows.Clear();
        foreach (DataRow row in ConfigurationTable.Rows)
        {
            clone.ConfigurationTable.ImportRow(row);
        }

        return clone;
    }

    #endregion Implementation - FromSmartMessageSettings

    #region Implements - IComparable

    /// <summary>
    /// Always 0, so any two instances compare as equal.
    /// </summary>
    public int CompareTo(object obj) { return 0; }

    #endregion Implements - IComparable

    #region Implements - IDisposable

    protected override void Dispose(bool disposing)
    {
        // The _disposed guard makes repeated calls do nothing.
        if (_disposed) return;
        base.Dispose(disposing);

        // Handlers are removed before the table is disposed, and the table is read before
        // ConfigurationSet is set to null, which would make ConfigurationTable return null.
        if (ConfigurationTable != null)
        {
            ConfigurationTable.RowDeleted -= OnTableRowDeleted;
            ConfigurationTable.RowDeleting -= OnTableRowDeleting;
            ConfigurationTable.RowChanging -= OnTableRowChanging;
            ConfigurationTable.RowChanged -= OnTableRowChanged;
            ConfigurationTable.TableNewRow -= OnTableNewRow;
            ConfigurationTable.Dispose();
        }

        if (ConfigurationSet != null)
        {
            ConfigurationSet.Tables.Clear();
            ConfigurationSet.Dispose();
            ConfigurationSet = null;
        }

        _disposed = true;
    }
    #endregion Implements - IDisposable

    #region Implements - IScreenTagProperty

    /// <summary>
    /// Always returns null for every argument.
    /// </summary>
    public virtual string GetScreenTag(string sTemp, bool needHookEvent) { return null; }

    #endregion Implements - IScreenTagProperty

    #region Implements - IPropertyValidation 

    public bool Validate(string text, ref List<MessageData> errors, string propertyName = "",
        string objectName = "", string fileName = "", string filePath = "")
    {
        // Always succeeds and leaves errors untouched.
        return true;
    }

    private bool _isCommonPropertyEqual = true;

    [Browsable(false)]
    public virtual bool IsCommonPropertyEqual
    {
        get { return _isCommonPropertyEqual; }
        set
        {
            // Raises SetChanged only when the flag actually changes.
            if (_isCommonPropertyEqual == value) return;
            _isCommonPropertyEqual = value;
            SetChanged("IsCommonPropertyEqual");
        }
    }

    public void SetValue(object updatedObject, string propertyName) { /* Do nothing */ }

    public void CloneValidationEvents(object oTargetObject) { /* Do nothing */ }

    public bool HasError => false;

    #endregion Implements - IPropertyValidation 

    #region Implements - ITooltip

    [Browsable(false)]
    public static string Tooltip
    {
        get
        {
            // Returns the localized string only while the project's ShowTooltip setting is on;
            // otherwise it returns null.
            return ConfigSuite.ProjectSettings.ProjectSettingsHandler.ShowTooltip
                ? ConfigSuite.Internationalization.StringTable.PropertyGrid_Config_SmartMessageConfig
                : null;
        }
    }

    public void UpdateTooltip()
    {
        // Raises the change notification under the name "TooltipName".
        SetChanged("TooltipName");
    }

    #endregion Implements - ITooltip

    #region Local helper functions

    /// <summary>
    /// The return value tells whether the text was recognized, and valueAsBool holds the result.
    /// The cast throws for a non-string argument. Null, empty or whitespace text gives false.
    /// </summary>
    private static bool GetValueAsBool(object value, out bool valueAsBool)
    {
        valueAsBool = false;

        var stringValue = (string)value;
        if (string.IsNullOrWhiteSpace(stringValue))
        {
            return false;
        }

        // Integers are accepted only as 0 or 1. int.TryParse allows surrounding spaces, so " 1 "
        // gives true, while "2" is rejected instead of being read as true.
        if (int.TryParse(stringValue, out var valueAsInt))
        {
            if (valueAsInt != 0 && valueAsInt != 1)
            {
                return false;
            }

            valueAsBool = valueAsInt == 1;
            return true;
        }

        // Text other than an integer is trimmed and compared without case, so " TRUE " is accepted
        // and "yes" is rejected.
        stringValue = stringValue.Trim();

        if (stringValue.Equals("True", StringComparison.OrdinalIgnoreCase))
        {
            valueAsBool = true;
            return true;
        }

        if (stringValue.Equals("False", StringComparison.OrdinalIgnoreCase))
        {
            valueAsBool = false;
            return true;
        }

        return false;
    }

    #endregion Local helper functions

    /// <summary>
    /// Returns the table indices of rows whose Value matches value under TagType. Rows whose Value
    /// does not parse for the typed cases never match. For ENUM, "7" matches "07" and " 7"; for
    /// REAL, "1.5" matches "1.50".
    /// </summary>
    public int[] GetRowsWithValue(string value)
    {
        var rows = ConfigurationTable.AsEnumerable();
        var tagType = TagType;

        int[] result = null;

        switch (tagType)
        {
            case EnumTagType.ENUM:
            {
                if (int.TryParse(value, out var valueAsInt))
                {
                    result = rows.Where(row => int.TryParse(row.Field<string>("Value"), out var intValue)
                                               && intValue == valueAsInt)
                        .Select(row => ConfigurationTable.Rows.IndexOf(row))
                        .ToArray();
                }

                break;
            }
            case EnumTagType.REAL:
            {
                if (float.TryParse(value, out var valueAsFloat))
                {
                    result = rows.Where(row => float.TryParse(row.Field<string>("Value"), out var floatValue)
                                               && floatValue == valueAsFloat)
                        .Select(row => ConfigurationTable.Rows.IndexOf(row))
                        .ToArray();
                }

                break;
            }
            case EnumTagType.BOOL:
            {
                if (GetValueAsBool(value, out var valueAsBool))
                {
                    result = rows.Where(row => GetValueAsBool(row.Field<string>("Value"), out var boolValue)
                                               && boolValue == valueAsBool)
                        .Select(row => ConfigurationTable.Rows.IndexOf(row))
                        .ToArray();
                }

                break;
            }
            case EnumTagType.DATETIME:
            {
                // DateTime equality compares ticks only, so two texts that parse to the same
                // instant match regardless of how they were written.
                if (DateTime.TryParse(value, out var valueAsDateTime))
                {
                    result = rows.Where(row => DateTime.TryParse(row.Field<string>("Value"), out var dateTimeValue)
                                               && DateTime.Equals(dateTimeValue, valueAsDateTime))
                        .Select(row => ConfigurationTable.Rows.IndexOf(row))
                        .ToArray();
                }

                break;
            }
        }

        // The text fallback runs only when value failed to parse, or when TagType has no case
        // above. A typed search that finds nothing returns an empty array and does not fall back.
        return result ?? rows.Where(row => value.Equals(row.Field<string>("Value"), StringComparison.OrdinalIgnoreCase))
            .Select(row => ConfigurationTable.Rows.IndexOf(row))
            .ToArray();
    }

    /// <summary>
    /// Returns the indices of every row whose Value shares a key with at least one other row. Empty
    /// keys are never reported. Any TagType not listed below yields an empty set.
    /// </summary>
    public HashSet<int> GetDuplicatedRows()
    {
        HashSet<int> result = null;

        var rows = ConfigurationTable.AsEnumerable();
        var tagType = TagType;

        switch (tagType)
        {
            case EnumTagType.INT:
            case EnumTagType.RECIPE:
                // INT and RECIPE group on the raw text with ordinal comparison, so "5" and "05"
                // are not duplicates.
                var intValues = rows.GroupBy(row => row.Field<string>("Value"))
                    .Where(group => group.Count() > 1 && !string.IsNullOrEmpty(group.Key))
                    .Select(group => group.Key);

                result = rows.Where(row => intValues.Contains(row["Value"])).Select(x => ConfigurationTable.Rows.IndexOf(x)).ToHashSet();
                break;
            case EnumTagType.ENUM:

                // Values that parse as integers are normalized, so "05" and "5" share the key "5".
                // Values that do not parse group on their raw text.
                var enumValues = rows.GroupBy(row =>
                    {
                        if (int.TryParse(row.Field<string>("Value"), out var value))
                        {
                            return value.ToString();
                        }

                        return row.Field<string>("Value");
                    })
                    .Where(group => group.Count() > 1 && !string.IsNullOrEmpty(group.Key))
                    .Select(group => group.Key);

                result = rows.Where(row => enumValues.Contains(
                        int.TryParse(row.Field<string>("Value"), out var value)
                            ? value.ToString()
                            : row.Field<string>("Value")))
                    .Select(x => ConfigurationTable.Rows.IndexOf(x))
                    .ToHashSet();
                break;
            case EnumTagType.REAL:
                // Floats are normalized to invariant text, so "1.50" and "1.5" both become "1.5".
                var floatValues = rows.GroupBy(row =>
                    {
                        if (float.TryParse(row.Field<string>("Value"), out var value))
                        {
                            return value
                                .ToString(CultureInfo.InvariantCulture);
                        }

                        return row.Field<string>("Value");
                    })
                    .Where(group => group.Count() > 1 && !string.IsNullOrEmpty(group.Key))
                    .Select(group => group.Key);

                result = rows.Where(row => floatValues.Contains(
                        float.TryParse(row.Field<string>("Value"), out var value)
                            ? value.ToString(CultureInfo.InvariantCulture)
                            : row.Field<string>("Value")))
                    .Select(x => ConfigurationTable.Rows.IndexOf(x))
                    .ToHashSet();
                break;
            case EnumTagType.BOOL:
                // Each accepted form becomes "True" or "False", so "1", "true" and " TRUE " are
                // duplicates of each other.
                var boolValues = rows.GroupBy(row =>
                    {
                        if (GetValueAsBool(row.Field<string>("Value"), out var value))
                        {
                            return value.ToString(CultureInfo.InvariantCulture);
                        }

                        return row.Field<string>("Value");
                    })
                    .Where(group => group.Count() > 1 && !string.IsNullOrEmpty(group.Key))
                    .Select(group => group.Key);
                result = rows.Where(row => boolValues.Contains(
                        GetValueAsBool(row.Field<string>("Value"), out var value)
                            ? value.ToString(CultureInfo.InvariantCulture)
                            : row.Field<string>("Value")))
                    .Select(x => ConfigurationTable.Rows.IndexOf(x))
                    .ToHashSet();
                break;
            case EnumTagType.DATETIME:
                // The invariant general format has no fractional seconds, so two times that differ
                // only in milliseconds share a key.
                var dateTimeValues = rows.GroupBy(row =>
                    {
                        if (DateTime.TryParse(row.Field<string>("Value"), out var value))
                        {
                            return value.ToString(CultureInfo.InvariantCulture);
                        }

                        return row.Field<string>("Value");
                    })
                    .Where(group => group.Count() > 1 && !string.IsNullOrEmpty(group.Key))
                    .Select(group => group.Key);
                result = rows.Where(row => dateTimeValues.Contains(
                        DateTime.TryParse(row.Field<string>("Value"), out var value)
                            ? value.ToString(CultureInfo.InvariantCulture)
                            : row.Field<string>("Value")))
                    .Select(x => ConfigurationTable.Rows.IndexOf(x))
                    .ToHashSet();
                break;
        }

        return result ?? new HashSet<int>();
    }

    /// <summary>
    /// Gives the same answer as a non-empty result from GetRowsWithValue, stopping at the first
    /// match. A row that already holds value counts as a match.
    /// </summary>
    public bool IsValueDuplicated(string value)
    {
        var rows = ConfigurationTable.AsEnumerable();
        var tagType = TagType;

        switch (tagType)
        {
            case EnumTagType.ENUM:
                if (int.TryParse(value, out var valueAsInt))
                {
                    return rows.Any(row => int.TryParse(row.Field<string>("Value"), out var intValue)
                                           && intValue == valueAsInt);
                }

                break;
            case EnumTagType.REAL:
                if (float.TryParse(value, out var valueAsFloat))
                {
                    return rows.Any(row => float.TryParse(row.Field<string>("Value"), out var floatValue)
                                           && floatValue == valueAsFloat);
                }

                break;
            case EnumTagType.BOOL:
                if (GetValueAsBool(value, out var valueAsBool))
                {
                    return rows.Any(row => GetValueAsBool(row.Field<string>("Value"), out var boolValue)
                                           && boolValue == valueAsBool);
                }

                break;
            case EnumTagType.DATETIME:
                if (DateTime.TryParse(value, out var valueAsDateTime))
                {
                    return rows.Any(row => DateTime.TryParse(row.Field<string>("Value"), out var dateTimeValue)
                                           && dateTimeValue == valueAsDateTime);
                }

                break;
        }

        return rows.Any(row => value.Equals(row.Field<string>("Value"), StringComparison.OrdinalIgnoreCase));
    }
}
