/*
 * Edits a copy of one AlarmEnumeration: the constructor clones the enumeration and each of its
 * items into an observable collection bound to the dgAlarms grid, and keeps one blank row at the
 * end for new entries. When a Value cell edit ends, the typed number is rewritten as decimal or 0x
 * hexadecimal to match the hex checkbox, and text that isn't a number is cleared with a warning;
 * toggling the checkbox rewrites all stored values the same way. OK succeeds only when the name is
 * unchanged or a handler of the static name-check event accepts the new one. It then writes the
 * name, the hex flag and the non-blank items into the clone, which callers read through
 * AlarmEnumeration. While a text box has focus, the focus handlers publish tag names for
 * autocomplete through ConfigHelper.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;

using Kernel.Alarm;
using Kernel.Collections;
using Kernel.Logic;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using WPFHelpers.Controls;

namespace WPFHelpers.Dialogs
{
    /// <summary>
    /// Interaction logic for AlarmConfigDlg.xaml
    /// </summary>
    public partial class AlarmConfigDlg : Window
    {
        /// <summary>
        /// A handler returns true when the given name may be used; TryCloseWithoutSave asks it only
        /// when the name text was changed.
        /// </summary>
        public delegate bool CannAddAlarmEnumeration(string value);

        /// <summary>
        /// Static, so all dialog instances share one subscriber list; when several handlers are
        /// attached, invoking the event yields only the last handler's return value.
        /// </summary>
        public static event CannAddAlarmEnumeration? CannAddAlarmEnumerationNameEvent;

        /// <summary>
        /// Does nothing while LogicalCompiler.ValidatingApplication is set; otherwise removes any
        /// subscriber with the same method first, so registering twice leaves one subscription, not
        /// two.
        /// </summary>
        public void RegisterCanAddAlarmEnumerationName(CannAddAlarmEnumeration handler)
        {
            if (LogicalCompiler.ValidatingApplication) return;
            if (CannAddAlarmEnumerationNameEvent != null) //if handler was still listed unregister the handler
            {
                UnregisterCanAddAlarmEnumerationNameEvent(handler);
            }
            CannAddAlarmEnumerationNameEvent += handler;
        }

        /// <summary>
        /// Matches subscribers by Method alone, so a subscriber using the same method on a
        /// different target object is removed as well.
        /// </summary>
        public void UnregisterCanAddAlarmEnumerationNameEvent(CannAddAlarmEnumeration handler)
        {
            if (CannAddAlarmEnumerationNameEvent == null) return;
            // GetInvocationList returns a separate array, so removing subscribers inside this loop
            // does not disturb the iteration.
            foreach (var action in CannAddAlarmEnumerationNameEvent.GetInvocationList())
            {
                if (action.Method == handler.Method)
                {
                    CannAddAlarmEnumerationNameEvent -= (CannAddAlarmEnumeration) action;
                }
            }
        }

        /// <summary>
        /// Working copies shown in the grid, including the trailing blank row that TryAddNewItem
        /// maintains.
        /// </summary>
        PHIObservableCollection<AlarmEnumerationConfig> mAlarms;

        /// <summary>
        /// Edits go into this clone rather than the passed-in object, and only OK writes the name,
        /// flag and items back into it.
        /// </summary>
        private AlarmEnumeration mAlarmEnumeration;

        public AlarmEnumeration AlarmEnumeration { get { return mAlarmEnumeration; } }

        public AlarmConfigDlg(AlarmEnumeration alarmEnumeration)
        {           
            InitializeComponent();

            mAlarmEnumeration = alarmEnumeration.Clone();
            mAlarms = new PHIObservableCollection<AlarmEnumerationConfig>();
            foreach (var item in mAlarmEnumeration.Items)
            {
                mAlarms.Add(item.Clone());
            }
            dgAlarms.ItemsSource = mAlarms;
            tbName.Text = mAlarmEnumeration.Name;
            TryAddNewItem();
            dgAlarms.CellEditEnding += DgAlarms_CellEditEnding;
            intAsHexCheckBox.IsChecked = mAlarmEnumeration.IntAsHex;
        }

        /// <summary>
        /// Runs for every committed cell edit, but acts only on the Value column and only when the
        /// current item is still in mAlarms.
        /// </summary>
        private void DgAlarms_CellEditEnding(object? sender, DataGridCellEditEndingEventArgs e)
        {
            int row = -1;

            AlarmEnumerationConfig? sel = (dgAlarms.CurrentCell.Item as AlarmEnumerationConfig);
            if (sel != null)
            {
                row = mAlarms.IndexOf(sel);
            }
            if (row < 0) return;

            // The header is compared with the localized string, so this branch depends on the
            // column header text exactly matching StringTable.AlarmConfigDlg_Value.
            if (e.Column.Header.Equals(StringTable.AlarmConfigDlg_Value)) 
            {
                // The cell in column 0 of the edited row is the one taken out of edit mode at the
                // end; if it can't be found, nothing is normalized and no blank row is added.
                DataGridCell dc = DataGridHelper.GetCell(dgAlarms, row, 0);
                if (dc == null) return;

                TextBox? tb = (e.EditingElement as TextBox);
                if (tb == null) return;

                string valueString = tb.Text.Trim();
                if (!string.IsNullOrWhiteSpace(valueString))
                {
                    int value;
                    // Plain decimal text such as "255" parses here; "0x1A" fails and falls through
                    // to the hex branch.
                    bool isValueNumber = int.TryParse(valueString, out value);

                    bool isHexValue;
                    if(isValueNumber)
                    {
                        isHexValue = false;
                    }
                    else if (valueString.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Parses the digits after the prefix as hex: "0x1A" gives 26 and
                        // "0xFFFFFFFF" wraps to -1, while "0x100000000" has too many digits and
                        // fails.
                        isHexValue = int.TryParse(valueString.Substring(2),
                            System.Globalization.NumberStyles.HexNumber, null, out value);
                    }
                    else
                    {
                        isHexValue = false;
                    }

                    // In hex mode a decimal entry is shown as hex, e.g. "255" becomes "0xFF".
                    if (isValueNumber && yIsHex)
                    {
                        tb.Text = "0x" + value.ToString("X");
                    }
                    
                    // Outside hex mode a hex entry is shown as decimal, e.g. "0x1A" becomes "26".
                    if (isHexValue)
                    {
                        if (!yIsHex)
                        {
                            tb.Text = value.ToString();
                        }
                    }

                    // Text that double.TryParse accepts, such as "2.5" or "3000000000", is kept
                    // unchanged; everything else is cleared and a warning is shown.
                    if (!isValueNumber && !isHexValue && !double.TryParse(valueString, out _))
                    {
                        tb.Text = string.Empty;
                        MessageBox.Show(StringTable.AlarmConfigDlg_InvalidValue_Description,
                            StringTable.AlarmConfigDlg_InvalidValue_Title,
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }

                dc.IsEditing = false;
                // Once the last row has a value, this adds a fresh blank row below it.
                TryAddNewItem();
            }
        }

        /// <summary>
        /// Keeps exactly one blank row at the end: it appends an empty item only when the list is
        /// empty or its last item has a value, then scrolls that last row into view.
        /// </summary>
        public void TryAddNewItem()
        {
            if (mAlarms.Count == 0 || !mAlarms[mAlarms.Count - 1].IsEmptyValue())
            {
                mAlarms.Add(AlarmEnumerationConfig.Deserialize(""));
            }
            dgAlarms.ScrollIntoView(mAlarms[mAlarms.Count - 1]);
        }

        /// <summary>
        /// Event handler for delete button click event.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            DataGridCellInfo dci = dgAlarms.CurrentCell;
            AlarmEnumerationConfig? sel = (dci.Item as AlarmEnumerationConfig);
            if (sel == null) return; 

            // If the trailing blank row is the one deleted, no blank row exists again until the
            // next Value edit calls TryAddNewItem.
            int row = mAlarms.IndexOf(sel);
            if (row < 0) return; 

            mAlarms.RemoveAt(row);           
        }

        /// <summary>
        /// Returns true when the name text is unchanged; a changed name passes only if a subscriber
        /// accepts it, so with no subscribers any new name is rejected with an error box.
        /// </summary>
        private bool TryCloseWithoutSave()
        {
            if ((mAlarmEnumeration.Name != tbName.Text) == true)
            {
                if (CannAddAlarmEnumerationNameEvent != null)
                {
                    if (CannAddAlarmEnumerationNameEvent(tbName.Text))
                    {
                        return true;
                    }
                } 
                CustomMessageBox.Show(StringTable.AlarmConfigDlg_Error_Name, StringTable.Error,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        private void OkBttn_Click(object sender, RoutedEventArgs e)
        {
            if (!TryCloseWithoutSave())
            {
                return;
            }
            // Runs only after the name check, so a rejected name leaves the clone untouched and
            // the dialog stays open.
            mAlarmEnumeration.IntAsHex = yIsHex;
            mAlarmEnumeration.Name = tbName.Text;
            // Blank rows, including the trailing placeholder, are dropped so they are never saved.
            mAlarmEnumeration.Items = mAlarms.Where(i => !i.IsEmptyValue()).ToList();
            DialogResult = true;
            dgAlarms.CellEditEnding -= DgAlarms_CellEditEnding;
        }

        private void CancelBttn_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is written back, so AlarmEnumeration keeps the name, flag and items it had
            // when it was cloned.
            DialogResult = false;
            dgAlarms.CellEditEnding -= DgAlarms_CellEditEnding;
        }

        /// <summary>
        /// Rewrites each value that parses as a decimal int as uppercase hex, e.g. "26" to "0x1A"
        /// and "-1" to "0xFFFFFFFF"; values already in hex, or with decimals, stay as they are.
        /// </summary>
        private void intAsHexCheckBox_Checked(object sender, RoutedEventArgs e) //Hex
        {
            for (int i = 0; i < mAlarms.Count; i++)
            {
                AlarmEnumerationConfig item = mAlarms[i];
                if (String.IsNullOrWhiteSpace(item.Value))
                { continue; }
                string str = item.Value;
                int raw_int;
                if (int.TryParse(str, out raw_int))
                {
                    item.Value = "0x" + raw_int.ToString("X");
                }
            }
            yIsHex = true;
        }

        /// <summary>
        /// Only values with a 0x prefix whose digits parse as hex are changed back to decimal; all
        /// other values stay as they are.
        /// </summary>
        private void intAsHexCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < mAlarms.Count; i++)
            {
                string? str = mAlarms[i].Value;
                if (string.IsNullOrWhiteSpace(str))
                { continue; }
                if (str.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase))
                { str = str.Substring(2); }
                else
                { continue; }
                int conv;
                if (int.TryParse(str, System.Globalization.NumberStyles.HexNumber, null, out conv))
                {
                    mAlarms[i].Value = conv.ToString();
                }
            }
            yIsHex = false;
        }

        /// <summary>
        /// Current display mode: it decides how CellEditEnding rewrites numbers and is stored as
        /// IntAsHex on OK.
        /// </summary>
        private bool yIsHex = false;

        /// <summary>
        /// Built on first focus and then reused for the life of the dialog.
        /// </summary>
        private Dictionary<string, string>? mAutoCompleteTags;

        /// <summary>
        /// Collects the names of public instance string properties whose ShowOnTagViewerAttribute,
        /// looked up with inheritance, has Show set.
        /// </summary>
        private List<string> GetValidTags(Type t)
        {
            List<string> result = new List<string>();
            foreach (PropertyInfo pi in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (pi.PropertyType == typeof(string))
                {
                    ShowOnTagViewerAttribute? att = AttibuteHelpers.GetCustomAttribute<ShowOnTagViewerAttribute>(t, pi, true);
                    if (att != null && att.Show) result.Add(pi.Name);
                }
            }
            return result;
        }

        private void PhiTextBox_GotFocus(object sender, RoutedEventArgs e)
        {

            // The table starts with "Value", then adds the tag names of the item type and then
            // those of AlarmEnumeration, all mapped to "Generic".
            if (mAutoCompleteTags == null)
            {
                //Initialize with some default values
                mAutoCompleteTags = new Dictionary<string, string> { { "Value", "Generic" } };

                foreach (string n in GetValidTags(typeof(AlarmEnumerationConfig)))
                {
                    // Skipping names already present stops Dictionary.Add from throwing on a
                    // duplicate, e.g. a property also named Value.
                    if (mAutoCompleteTags.ContainsKey(n)) continue;
                    mAutoCompleteTags.Add(n, "Generic");
                }

                foreach (string n in GetValidTags(typeof(AlarmEnumeration)))
                {
                    if (mAutoCompleteTags.ContainsKey(n)) continue;
                    mAutoCompleteTags.Add(n, "Generic");
                }
            }

            // ConfigHelper.AutoCompleteScreenTags is shared by the whole application, so these
            // tags are offered only until LostFocus replaces them.
            ConfigHelper.AutoCompleteScreenTags = mAutoCompleteTags;
        }

        private void PhiTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Setting an empty table, not null, clears the offered tags once focus leaves.
            ConfigHelper.AutoCompleteScreenTags = new Dictionary<string, string>();
        }

        /// <summary>
        /// select all text in textbox when DataGridCell gets focus
        /// </summary>
        /// <see cref="https://stackoverflow.com/questions/2139406/focus-events-in-a-wpf-datagrid-cell"/>
        private static void DataGridCell_GotFocus(object sender)
        {
            //Find the child text box inside the cell
            if (sender == null) return;
            DataGridCell? cell = sender as DataGridCell;

            if (cell == null)
            {
                return;
            }
            // Edit mode is set first, and ApplyTemplate and UpdateLayout then build the cell's
            // visual tree at once, so FindVisualChild can find the PhiTextBox in this same call.
            cell.IsEditing = true;

            ContentPresenter contentPresenter = cell.Content as ContentPresenter;
            contentPresenter.ApplyTemplate();
            contentPresenter.UpdateLayout();
            PhiTextBox tb = WPFHelper.FindVisualChild<PhiTextBox>(contentPresenter);

            //Select all text if text box was found
            if (tb == null)
            {
                return;
            }

            // A text box that already has focus is left alone, so its text is not selected again.
            if (tb.IsFocused == true)
            {
                return;
            }
            tb.Focus();
            tb.SelectAll();
        }

        /// <summary>
        /// event handler for DataGrid.BeginningEdit
        /// </summary>
        /// <see cref="https://stackoverflow.com/questions/2139406/focus-events-in-a-wpf-datagrid-cell"/>
        private void DgAlarms_BeginningEdit(object? sender, DataGridBeginningEditEventArgs e)
        {
            if (sender == null) return;
            DataGridFix? dataGrid = sender as DataGridFix;
           
            if (dataGrid?.CurrentColumn == null)
            {
                return;
            }
            // Only the column at display position 1 gets the focus-and-select behaviour; edits in
            // other columns start normally.
            if (dataGrid?.CurrentColumn.DisplayIndex != 1)
            {
                return;
            }
            // The row index comes from the current item's position in the grid's Items, and the
            // column from its display index.
            DataGridCell cell = DataGridHelper.GetCell(dataGrid,
                dataGrid.Items.IndexOf(dataGrid?.CurrentItem), dataGrid.CurrentColumn.DisplayIndex);
            if (cell == null)
            {
                return;
            }
            DataGridCell_GotFocus(cell);
        }
    }
}
