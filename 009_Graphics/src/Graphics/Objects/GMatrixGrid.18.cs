/*
 * Builds the browser-side JavaScript for this matrix grid and checks its configured expressions.
 * HTMLLogics emits a page-load block that binds the data source, applies constant row, column and
 * depth indices and redraws the control. It also emits cell-edit handlers that write tag values,
 * with an optional e-signature step, and handlers for the depth navigation controls.
 * HTMLReloadCode emits what a page reload re-runs, chosen by the shared isLoading and
 * hasDynamicVector flags. Every generated identifier and element id is built from Name.Text, so
 * the client object and the elements '#div', '#tbl' and '#control' plus the name must all exist
 * under that name.
 */
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.Windows;
using Kernel;
using Kernel.Helpers;
using System.Windows.Threading;
using Kernel.Tag;
using System.Linq;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Properties
        /// <summary>
        /// Gets the html language code.
        /// </summary>
        /// <value>The html language code.</value>
        public override string HTMLLanguageCode => "\t\t\t\tdocument.getElementById('" + HTMLToolTipPrefix + Name.Text + "').title = " + LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
        /// <summary>
        /// Gets the HTML logics.
        /// </summary>
        /// <value>The HTML logics.</value>
        public override string HTMLLogics
        {
            // Appends each script fragment in order to the base script, so handlers from the base
            // class are kept and come first.
            get
            {
                string sScript = base.HTMLLogics;
                string sSource = Name.Text;
                // The generated function takes a "line/col" string: for "3/5" it sets line to 3
                // and col to 5, then calls UpdateColumnValue(col, line), with the column passed
                // first.
                string sChangeFunctionName = "Expr_" + sSource + "_Text";

                // Everything appended up to the closing "});" runs only after the window has
                // loaded, so the grid object and its elements exist when ChangeDataSource is
                // called.
                sScript += "\t\t\t$(window).load(function(){\n";

                string sDataSource;
                // TrimStart removes every leading marker character. When loading, "#Rec" becomes
                // GetTagFromScreenTag('Rec#'), which is resolved in the browser. Otherwise "@Vec"
                // is emitted as the plain literal 'Vec'.
                if (isLoading)
                    sDataSource = "GetTagFromScreenTag('" + DataSource.Tag.TrimStart('#') + "#')";
                else
                    sDataSource = "'" + DataSource.Tag.TrimStart('@') + "'";

                sScript += "\t\t\t\t" + Name.Text + ".ChangeDataSource(" + sDataSource + ");\n";

                // Only expressions without the tag markers '@' or '#' are emitted, and they are
                // pasted into the script unquoted. A constant such as 2 becomes set_RowIndex(2),
                // while tag-bound indices get no setter here.
                if (!string.IsNullOrWhiteSpace(rowIndex.Expression) && !rowIndex.Expression.Contains("@") && !rowIndex.Expression.Contains("#"))
                    sScript += $"\t\t\t\t{Name.Text}.set_RowIndex({rowIndex.Expression});\n";
                if (!string.IsNullOrWhiteSpace(columnIndex.Expression) && !columnIndex.Expression.Contains("@") && !columnIndex.Expression.Contains("#"))
                    sScript += $"\t\t\t\t{Name.Text}.set_ColumnIndex({columnIndex.Expression});\n";
                if (!string.IsNullOrWhiteSpace(depthIndex.Expression) && !depthIndex.Expression.Contains("@") && !depthIndex.Expression.Contains("#"))
                    sScript += $"\t\t\t\t{Name.Text}.set_DepthIndex({depthIndex.Expression});\n";

                // Redraws the grid after the data source and the indices are set, so the first
                // render uses them.
                sScript += "\t\t\t\t" + Name.Text + ".UpdateDivControl();\n";
                sScript += "\t\t\t});\n";

                sScript += "\t\t\tfunction " + sChangeFunctionName + "(lineCol){\n" +
                           "\t\t\t\tvar splitted = lineCol.split('/');\n" +
                           "\t\t\t\tvar line = splitted[0];\n" +
                           "\t\t\t\tvar col = splitted[1];\n" +
                           "\t\t\t\t" + sSource + ".UpdateColumnValue(col, line);\n" +
                           "\t\t\t}\n";

                // This handler is delegated through the outer div, so it also catches inputs in
                // rows redrawn later. It stores the edited input in currentCell because the
                // _CellChange callback reads the cell from there instead of from an argument.
                sScript += "\t\t\t$('#div" + sSource + "').on('change', '#tbl" + sSource + " > tbody > tr > td > div > input', function(e)\n" +
                           "\t\t\t{\n" +
                           "\t\t\t\t" + sSource + ".currentCell = this;\n";
                // With an e-signature, ShowEsignWindow receives the callback name as a string and
                // decides whether writing is allowed. Without one, the change is written at once
                // by passing true.
                if (Esign.HasEsign)
                    sScript += "\t\t\t\tShowEsignWindow('" + ParentName + "','" + sSource + "', '" + sSource + "_CellChange');\n";
                else
                    sScript += "\t\t\t\t" + sSource + "_CellChange(true);\n";
                sScript += "\t\t\t});\n";

                // The tag attribute sits on the input's grandparent and has the form "a;b", which
                // is split into the two DirectWriteTag arguments. When SelectedValueTag is set,
                // the same value is also written there. When canWrite is false, the input is reset
                // to the cached value in ScriptTagValues. currentCell is cleared in both cases.
                sScript += "\n\t\t\tfunction " + sSource + "_CellChange(canWrite) {\n" +
                           "\t\t\t\tvar cell = " + sSource + ".currentCell;\n" +
                           "\t\t\t\tvar tag = cell.parentNode.parentNode.getAttribute('tag');\n" +
                           "\t\t\t\tif(canWrite) {\n" +
                           "\t\t\t\t\t" + sSource + ".set_SelectedValue($(cell).val());\n" +
                           "\t\t\t\t\tvar tagAttr = tag.split(';');\n" +
                           "\t\t\t\t\tDirectWriteTag(tagAttr[0], tagAttr[1], cell.value);\n" +
                           "\t\t\t\t\tif(" + Name.Text + ".SelectedValueTag != '' && " + Name.Text + ".SelectedValueTag != undefined) {\n" +
                           "\t\t\t\t\t\tvar selValueTagAttr = " + Name.Text + ".SelectedValueTag.split(';');\n" +
                           "\t\t\t\t\t\tDirectWriteTag(selValueTagAttr[0], selValueTagAttr[1], cell.value);\n" +
                           "\t\t\t\t\t}\n" +
                           "\t\t\t\t}\n" +
                           "\t\t\t\telse {\n" +
                           "\t\t\t\t\tcell.value = ScriptTagValues[GetKey(tag)];\n" +
                           "\t\t\t\t}\n" +
                           "\t\t\t\t" + sSource + ".currentCell = undefined\n" +
                           "\t\t\t}\n";

                // Pressing Enter (key code 13) in a cell takes the same write path as the change
                // event. Returning false suppresses the key's default action.
                sScript += "\n\t\t\t$('#div" + Name.Text + "').on('keypress', '#tbl" + Name.Text + " > tbody > tr > td > div > input', function(e)\n" +
                           "\t\t\t{\n" +
                           "\t\t\t\tif (e.keyCode == 13) {\n" +
                           "\t\t\t\t" + sSource + ".currentCell = this;\n";
                if (Esign.HasEsign)
                    sScript += "\t\t\t\t\tShowEsignWindow('" + ParentName + "','" + sSource + "', '" + sSource + "_CellChange');\n";
                else
                    sScript += "\t\t\t\t\t" + sSource + "_CellChange(true);\n";
                sScript += "\t\t\t\t\treturn false;\n" +
                           "\t\t\t\t}\n" +
                           "\t\t\t});\n";

                sScript += "\t\t\tfunction " + Name.Text + "_Changing(canWrite) {\n" +
                           "\t\t\t\t\n" +
                           "\t\t\t}\n";

                // Each navigation button calls ChangeDepthButtons with a string equal to its own
                // name attribute, so the selector and the argument must be changed together.
                sScript += "\t\t\t$('#control" + Name.Text + "').on('click', 'button[name=\"begin\"]', function(e)\n" +
                           "\t\t\t{\n" +
                           "\t\t\t\te.preventDefault();\n" +
                           "\t\t\t\t" + Name.Text + ".ChangeDepthButtons('begin');\n" +
                           "\t\t\t});\n";

                sScript += "\t\t\t$('#control" + Name.Text + "').on('click', 'button[name=\"back\"]', function(e)\n" +
                           "\t\t\t{\n" +
                           "\t\t\t\te.preventDefault();\n" +
                           "\t\t\t\t" + Name.Text + ".ChangeDepthButtons('back');\n" +
                           "\t\t\t});\n";

                sScript += "\t\t\t$('#control" + Name.Text + "').on('click', 'button[name=\"foward\"]', function(e)\n" +
                           "\t\t\t{\n" +
                           "\t\t\t\te.preventDefault();\n" +
                           "\t\t\t\t" + Name.Text + ".ChangeDepthButtons('foward');\n" +
                           "\t\t\t});\n";

                sScript += "\t\t\t$('#control" + Name.Text + "').on('click', 'button[name=\"end\"]', function(e)\n" +
                           "\t\t\t{\n" +
                           "\t\t\t\te.preventDefault();\n" +
                           "\t\t\t\t" + Name.Text + ".ChangeDepthButtons('end');\n" +
                           "\t\t\t});\n";

                // A change in the index input jumps straight to the entered depth, passing the raw
                // input text.
                sScript += "\t\t\t$('#control" + Name.Text + "').on('change', 'input[name=\"index\"]', function(e)\n" +
                           "\t\t\t{\n" +
                           "\t\t\t\t" + Name.Text + ".ChangeDepth(this.value);\n" +
                           "\t\t\t});\n";

                // Enter in the index input triggers the same jump, and returning false stops the
                // key's default handling.
                sScript += "\t\t\t$('#control" + Name.Text + "').on('keypress', 'input[name=\"index\"]', function(e)\n" +
                           "\t\t\t{\n" +
                           "\t\t\t\tif (e.keyCode == 13) {\n" +
                           "\t\t\t\t\t" + Name.Text + ".ChangeDepth(this.value);\n" +
                           "\t\t\t\t\treturn false;\n" +
                           "\t\t\t\t}\n" +
                           "\t\t\t});\n";

                return sScript;
            }
        }

        /// <summary>
        /// Gets the HTML reload code.
        /// </summary>
        /// <value>The HTML reload code.</value>
        public override string HTMLReloadCode
        {
            // Adds reload work to the base reload code according to the same isLoading flag that
            // HTMLLogics uses.
            get
            {
                string sCode = base.HTMLReloadCode;

                // While loading, the data source is looked up again with the same
                // GetTagFromScreenTag form as in HTMLLogics. Otherwise a dynamic vector triggers
                // ReloadDynamic. When neither flag is set, only the base code is returned.
                if (isLoading)
                {
                    string sDataSource = "GetTagFromScreenTag('" + DataSource.Tag.TrimStart('#') + "#')";

                    sCode += "				" + Name.Text + ".ChangeDataSource(" + sDataSource + ");\n"; 
                }
                else if (hasDynamicVector)
                {
                    sCode += "				" + Name.Text + ".ReloadDynamic();\n";
                }

                return sCode;
            }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Validates the specified errors.
        /// </summary>
        /// <param name="errors">The errors.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="filePath">Name of the file.</param>
        /// <returns>Validate</returns>
        public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
        {
            // The non-short-circuit '&' runs every validator, so all problems are added to errors
            // even after one fails. The result is true only if every check passes. Color
            // properties are validated with an empty expression string.
            return base.Validate(ref errors, fileName, filePath) &
            dataSource.Validate(dataSource.Expression, ref errors, "DataSource", Name.Text, fileName) &
            columnIndex.Validate(columnIndex.Expression, ref errors, "ColumnIndex", Name.Text, fileName) &
            rowIndex.Validate(rowIndex.Expression, ref errors, "RowIndex", Name.Text, fileName) &
            depthIndex.Validate(depthIndex.Expression, ref errors, "DepthIndex", Name.Text, fileName) &
            selectedValue.Validate(selectedValue.Expression, ref errors, "SelectedValue", Name.Text, fileName) &
            columnHeaderBgd.Validate("", ref errors, "ColumnHeaderBackground", Name.Text, fileName) &
            columnHeaderFgd.Validate("", ref errors, "ColumnHeaderForeground", Name.Text, fileName) &
            rowHeaderBgd.Validate("", ref errors, "RowHeaderBackground", Name.Text, fileName) &
            rowHeaderFgd.Validate("", ref errors, "RowHeaderForeground", Name.Text, fileName) &
            background.Validate("", ref errors, "Background", Name.Text, fileName) &
            foreground.Validate("", ref errors, "Foreground", Name.Text, fileName) &
            lineColor.Validate("", ref errors, "LineColor", Name.Text, fileName) &
            altLineColor.Validate("", ref errors, "AltLineColor", Name.Text, fileName) &
            selectedLine.Validate("", ref errors, "SelectedLineColor", Name.Text, fileName)
            ;
        }

        /// <summary>
        /// Determines whether this instance has Esign.
        /// </summary> 
        /// <returns>HasEsign.</returns>
        public bool HasEsign()
        {
            // A missing e-signature object is treated as no e-signature.
            if (esign is null)
            {
                return false;
            }
            else
            {
                return esign.HasEsign;
            }
        }

        /// <summary>
        /// Gets the audit trail message.
        /// </summary>
        /// <returns>GetAuditMessage.</returns>
        public override string GetAuditMessage()
        {
            // Returns an empty message when no e-signature object is configured; otherwise the
            // message comes from the e-signature object.
            if (esign is null)
            {
                return "";
            }
            else
            {
                return esign.GetMessage();
            }
        }
        #endregion Methods
    }

}
