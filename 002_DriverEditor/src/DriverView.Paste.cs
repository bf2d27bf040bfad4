/*
 * Pastes delimited text into the driver grid and checks that tags are unique. PasteRowValues
 * splits one row of pasted text and passes each piece to SetCellValue with a rising column number,
 * first appending a new driver item when the paste lands one row past the end. SetCellValue writes
 * into driverItems2 by row index: column 0 becomes the tag after validation, and any other column
 * becomes an element of the item line. ValidateItemTag compares a tag case-insensitively against
 * Items, shows a message on a duplicate and outlines the tag cell. Paste errors are logged rather
 * than rethrown, apart from a null grid.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Editors.Controls;
using Editors.Controls.Validation;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;
using WPFHelpers.MockHelper;

namespace DriverEditor
{
    /// <summary>
    /// The drivers configuration area of the application.
	/// </summary>
    public partial class DriverView : ScrollViewer, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged, IComponentConnector
    {
		private void PasteRowValues(DataGrid grid, int startRow, int startColumn, string content, char splitter)
        {
            if (grid == null)
                throw new ArgumentNullException("grid");

            try
            {
                // A row index equal to the item count means the paste starts just below the last
                // row, so one new item is appended before any cell is written.
                if (grid.Items.Count == startRow)
                {
                    AppendNewItem(false);
                }

                // Pieces are split on both tab and the given splitter. For example, "T1\tA\tB"
                // pasted at column 0 sets the tag "T1", then column 1 to "A" and column 2 to "B".
                foreach (string str in content.Split(new char[] {'\t', splitter}).ToList())
                {
                    // The result is ignored, so a piece that fails is logged inside SetCellValue
                    // and the next piece is still written to the following column.
                    SetCellValue(grid, startRow, startColumn, str);
                    startColumn = startColumn + 1;
                }
            }
            catch (Exception ex)
            {
                // This also catches a null content string, which fails in Split, so nothing
                // propagates to the caller.
                Logger.Log(LogLevel.MessageSeverity.Error, "An error occurred while pasting values to the datagrid row. ERROR: " + ex.Message);
            }
        }

		/// <summary>
		/// Pastes the value to the driver item of the given datagrid row. The first column sets the tag of the item, the other columns set the matching element of the item line.<br />
		/// </summary>
		/// <param name="grid">The grid containing the cell where the paste is imitated.</param>
		/// <param name="row">The row number where the paste has occured to.</param>
		/// <param name="column">The column number where the paste has occured to.</param>
		/// <param name="item">The string value of paste content.</param>
		private bool SetCellValue(DataGrid grid, int row, int column, string item)
        {
            if (grid == null)
                throw new ArgumentNullException("grid");

            try
            {
                // The row indexes driverItems2, not the grid, so grid row numbers must line up
                // with positions in that list.
                if (row < 0)
                {
                    throw new ArgumentOutOfRangeException("row", @"Row index is out of range or items list is null.");
                }

                if (driverItems2 == null)
                {
                    throw new ArgumentOutOfRangeException("row", @"Row index is out of range or items list is null.");
                }

                IDriverItem driver;

                if (driverItems2.Count > row)
                {
                    driver = driverItems2[row];
                }
                else
                {
                    throw new ArgumentOutOfRangeException("row", @"Row index is out of range or items list is null.");
                }

                if (driver == null)
                {
                    throw new InvalidCastException($"Unable to cast item at datagrid row {row} [{item}] to IDriverItem.");
                }

                // Column 0 holds the tag, and every other column maps into the item line.
                if (column == 0)
                {
                    //Validate tag
                    if (tagsValidationRules == null)
                    {
                        // The rules object is created lazily on the first tag paste and then
                        // reused.
                        tagsValidationRules = new TagsValidationRules();
                    }

                    string parsedItem;
                    // The '@' prefix is added only for validation. For example, "T1" is checked as
                    // "@T1", but the tag is stored as "T1".
                    if (item.StartsWith('@'))
                    {
                        parsedItem = item;
                    }
                    else
                    {
                        parsedItem = "@" + item;
                    }

                    // This runs before the assignment, so if validation throws, the tag keeps its
                    // old value and the method returns false.
                    tagsValidationRules.ValidateScript(parsedItem, false, true, true);
                    driver.Tag = item;
                }
                else
                {
                    // The column number is passed as the element position, and the result replaces
                    // the whole item line.
                    driver.Item = StringLine.SetElement(driver.Item, column, item, '\xa8');
                }

                return true;
            }
            catch (Exception ex)
            {
                // Failures of any kind end here and return false, so callers only learn about them
                // through the return value.
                Logger.Log(LogLevel.MessageSeverity.Error, $"Error pasting value to cell at row {row}, column {column} to datagrid. ERROR: {ex.Message}");
                return false;
            }
        }

		/// <summary>
		/// Checks that the tag of the item is not used by another item and marks the tag cell of the grid accordingly.
		/// </summary>
		private bool ValidateItemTag(IDriverItem newValue)
        {
            // False means the check could not run. An empty tag counts as valid and returns true.
            if (newValue == null)
                return false;

            DataGridFix dataGrid = GetTagsGrid();
            if (dataGrid == null)
                return false;

            if (string.IsNullOrEmpty(newValue.Tag))
                return true;

            if (dataGrid.CurrentItem == null)
                return false;

            int currentCellIndex = FindItemRowIndex(dataGrid, newValue);
            if (currentCellIndex < 0)
                return false;

            bool flag = false;
            try
            {
                int index = 0;
                // Another item counts as a duplicate when its tag matches ignoring case and its
                // hash code differs from the checked item.
                while (index < Items.Count)
                {
                    if (Items[index].Tag.ToUpper() == newValue.Tag.ToUpper() &&
                        newValue.GetHashCode() != Items[index].GetHashCode())
                    {
                        flag = true;
                        break;
                    }

                    ++index;
                }
            }
            catch (Exception)
            {
                // A null tag on any item throws in ToUpper and ends the check with false.
                return false;
            }

            // When the current row's previous tag is still used by some item, OldTag is cleared.
            if (Items.Count > currentCellIndex && Items[currentCellIndex].OldTag != null)
            {
                int i = 0;
                while (i < Items.Count)
                {
                    if (Items[i].Tag.ToUpper() == Items[currentCellIndex].OldTag.ToUpper())
                    {
                        Items[currentCellIndex].OldTag = null;
                        break;
                    }

                    ++i;
                }
            }

            if (flag)
            {
                CustomMessageBox.Show(String.Format(StringTable.TagsGrid_TagAlreadyInUse, newValue.Tag));
            }

            // The tag cell is column 0 of the item's row. If it or its TagPicker is not realized,
            // the method stops here and still returns true.
            DataGridCell content = Mock.GetCell(dataGrid, currentCellIndex, 0);
            if (content == null)
                return true;

			TagPicker tagPicker = Mock.FindVisualChild<TagPicker>(content.Content as Visual);
            if (tagPicker == null)
                return true;

            // A duplicate gets a red 1-pixel border. Otherwise the border is black with zero
            // thickness.
            content.BorderThickness = new Thickness(1.0);
            if (flag)
            {
				content.BorderBrush = Brushes.Red;
            }
            else
            {
                content.BorderBrush = Brushes.Black;
                content.BorderThickness = new Thickness(0.0);
            }

            // Editing of the cell ends only when there is no duplicate and the TagPicker reports
            // no error.
            if (content.BorderBrush == Brushes.Black && tagPicker.ErrorMessage == "" && !tagPicker.TPHasError)
            {
                content.IsEditing = false;
            }

            // True is returned even when a duplicate was found. The duplicate is reported only
            // through the message and the red border.
            return true;
        }
    }
}
