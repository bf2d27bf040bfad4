/*
 * Fills the matrix grid's cells from tag data and writes edited cell text back to the bound tag
 * properties. UpdateFromDataSource rebuilds cellTags, which maps a (row, column) key to the cell's
 * tag property, and stores each cell's shown text and binding in its item array. OnCellEditEnding
 * finds the edited cell in that map by the same row and column numbering, so it does nothing until
 * UpdateFromDataSource has filled it. An edit may need an e-signature before it is written, and
 * afterwards the text box is set to match what the property kept. OnGridMouseDown refreshes index
 * expressions while cells are selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

using ConfigSuite.ProjectSettings;

using Kernel.Tag;

using WPFHelpers.Converters;

using TagKey = ServiceCommonTypes.Tags.TagKey;
using CellInfo = Graphics.Objects.CellBinding;
using CellKey = Graphics.Objects.CellKey;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        /// <summary>
        /// Update element.
        /// </summary>
        /// <param name="tag">Tag.</param>
        public void UpdateFromDataSource(string tag)
        {
            // The map is replaced rather than cleared, so edits only find cells bound in this
            // pass.
            cellTags = new Dictionary<CellKey, CellInfo>();

            //Get all properties
            Dictionary<TagKey, ITagProperty> properties = ViewerTagManager.GetTagsProperties(
                ViewerTagManager.GetTagValues(tag.Replace("@", ""), "").ToList()
            );

            foreach (CellHelper cell in cellItems)
            {
                foreach (object item in cell.List)
                {
                    // Each item is an object array: slot 0 holds the tag name, slot 1 the shown
                    // text and slot 2 the cell binding.
                    string tagName = (item as object[])[0] as string;
                    TagKey key = new TagKey(tagName, (byte)0);
                    if (!properties.ContainsKey(key))
                    {
                        // Items whose tag has no property keep their old text and binding and get
                        // no entry in cellTags.
                        continue;
                    }

                    // The value is shown when property 116 is true; otherwise it is hidden only
                    // when property 4 exists and is not 192, so a missing property 4 still shows
                    // the value.
                    bool hideValue = false;
                    ITagProperty flagProperty = ViewerTagManager.GetTagProperty(new TagKey(tagName, 116), false);
                    if (flagProperty == null || !flagProperty.ValueBool)
                    {
                        ITagProperty stateProperty = ViewerTagManager.GetTagProperty(new TagKey(tagName, 4), false);
                        if (stateProperty != null && stateProperty.ValueInt != 192)
                        {
                            hideValue = true;
                        }
                    }

                    // The column is the item's position in its row list and the row is the
                    // helper's position in cellItems, which OnCellEditEnding must reproduce.
                    int column = cell.List.IndexOf(item);
                    int row = cellItems.IndexOf(cell);
                    ITagProperty property = properties[key];

                    string text;
                    if (hideValue)
                    {
                        text = "----";
                    }
                    else
                    {
                        text = property.ValueString;
                        // Float values are reformatted through the converter using
                        // NumberOfDecimals and the current culture.
                        if (property.Type == EnumTagType.Float)
                        {
                            ExponentialToDoubleConverter converter = new ExponentialToDoubleConverter();
                            text = converter.Convert(text, property.GetType(), NumberOfDecimals.Value, System.Globalization.CultureInfo.CurrentCulture).ToString();
                        }
                    }
                    (item as object[])[1] = text;

                    CellKey cellKey = new()
                    {
                        Column = column,
                        Row = row
                    };
                    CellInfo cellInfo = new()
                    {
                        Property = property,
                        Key = cellKey
                    };
                    (item as object[])[2] = cellInfo;

                    // Only the first binding for a cell key enters the map, though later items
                    // still get their own binding in slot 2.
                    if (!cellTags.ContainsKey(cellKey))
                    {
                        cellTags.Add(cellKey, cellInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Text changed.
        /// </summary>
        private void OnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // The Enter key state is read before any early return and only used at the end to skip
            // the expression update.
            bool enterPressed = Keyboard.IsKeyDown(Key.Enter);
            // Display column index and the row's position in dataGrid.Items must line up with the
            // keys built in UpdateFromDataSource.
            CellKey key = new()
            {
                Column = e.Column.DisplayIndex,
                Row = dataGrid.Items.IndexOf(e.Row.DataContext)
            };

            if (cellTags.Count <= 0)
            {
                return;
            }

            TextBox textBox = e.EditingElement as TextBox;
            if (textBox == null)
            {
                return;
            }

            if (!cellTags.TryGetValue(key, out CellInfo cellInfo))
            {
                return;
            }
            // Unchanged text neither writes to the tag nor asks for a signature.
            if (cellInfo.Property.ValueString == textBox.Text)
            {
                return;
            }

            // With audit on and an e-signature configured, the new text goes to the signature
            // window; if it returns false, the text box reverts to the property's current value,
            // formatted for floats, and nothing is written.
            if (ProjectSettingsHandler.AuditEnabled && HasEsign())
            {
                esign.ValueParam = textBox.Text;
                if (!Graphics.Helpers.EsignHelper.ShowEsignWindow(this, ""))
                {
                    if (cellInfo.Property != null && cellInfo.Property.Type == EnumTagType.Float)
                    {
                        ExponentialToDoubleConverter converter = new ExponentialToDoubleConverter();
                        textBox.Text = converter.Convert(cellInfo.Property.ValueString, cellInfo.Property.GetType(), NumberOfDecimals.Value, System.Globalization.CultureInfo.CurrentCulture).ToString();
                    }
                    else
                    {
                        textBox.Text = cellInfo.Property.ValueString;
                    }
                    return;
                }
            }

            cellInfo.Property.ValueString = textBox.Text;
            // When the property does not keep the typed text as given, the text box shows what it
            // holds instead: numbers are formatted with at least 0 decimals, and an empty
            // formatted result leaves the typed text.
            if (cellInfo.Property.ValueString != textBox.Text)
            {
                if (double.TryParse(cellInfo.Property.ValueString, out _))
                {
                    ExponentialToDoubleConverter converter = new ExponentialToDoubleConverter();
                    int decimals = NumberOfDecimals.Value < 0 ? 0 : NumberOfDecimals.Value;
                    string formatted = converter.Convert(cellInfo.Property.ValueString, typeof(double), decimals, System.Threading.Thread.CurrentThread.CurrentCulture).ToString();
                    textBox.Text = string.IsNullOrEmpty(formatted) ? textBox.Text : formatted;
                }
                else
                {
                    textBox.Text = cellInfo.Property.ValueString;
                }
            }

            // The selected value's expression is only updated when its Expr is set and Enter was
            // not held.
            if (string.IsNullOrEmpty(selectedValue.Expr))
            {
                return;
            }

            if (enterPressed)
            {
                return;
            }

            selectedValue.Expression = textBox.Text;
        }

        /// <summary>
        /// Mouse down event.
        /// </summary>
        private void OnGridMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Index expressions are only refreshed while at least one cell is selected.
            if (dataGrid.SelectedCells.Count > 0)
            {
                UpdateIndexExpressions();
            }
        }
    }
}
