/*
 * Generates the client-side JavaScript for a matrix grid element. It appends to the base script
 * three jQuery handlers that turn a clicked or focused table cell into row and column index
 * updates, plus optional tooltip or language code. For each of the column, row, depth and
 * selected-value properties bound to a tag expression, it also emits a JavaScript function. Each
 * function is registered through AddExpressionToList with the tags it depends on, and the matching
 * tag field is set on the client object. A per-element suppress flag, shared by the handlers and
 * these functions, keeps a change made inside one update from re-running the others.
 */
using System;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using System.Runtime.CompilerServices;
using Graphics.Objects.Properties;
using Kernel.Logic;
using Kernel.Tag;
using Kernel.Helpers;

namespace Graphics.Objects {
    /// <summary>
    /// A grid-type element, displays a table with value of the matrix defined by the tags rows and columns. 
    /// Rows and columns indexes are defined in the <see cref="RowIndex">RowIndex</see> and <see cref="ColumnIndex">ColumnIndex</see> properties.
    /// </summary>
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals {
        /// <summary>
        /// Builds the script by concatenation; every name in it is made unique by Name.Text, so two
        /// grids on one page do not clash.
        /// </summary>
        public override string HTMLExpressions {
            get {
                string ret =  base.HTMLExpressions;
                // Declares the suppress flag before any handler or generated function that reads
                // or sets it.
                ret += "\t\t\tvar supress" + Name.Text + "Changing = false;\n";
                // Click handler for body cells: the column number comes from the cell's name
                // attribute with the "Col" prefix removed, so name="Col3" gives "3". The row comes
                // from the parent row's name with "Line" removed. Both setters get false, and
                // ChangeSelectedLineCol(true) is called once after both indexes are in place.
                ret+=("\t\t\t$(\"#div" + Name.Text + "\").on('click', '#tbl" + Name.Text + " > tbody > tr > td', function(e){\n" +
                         "\t\t\t\te.preventDefault();\n" +
                         "\t\t\t\tvar $this = jQuery(this);\n" +
                         "\t\t\t\tsupress" + Name.Text + "Changing = true;\n" +
                         "\t\t\t\tvar colIndex = $this.attr('name').replace('Col','');\n" +
                         "\t\t\t\tvar lineIndex = $this.parent().attr('name').replace('Line','');\n" +
                         "\t\t\t\t" + Name.Text + ".set_ColumnIndex(colIndex, false);\n" +
                         "\t\t\t\t" + Name.Text + ".set_RowIndex(lineIndex, false);\n" +
                         "\t\t\t\t" + Name.Text + ".ChangeSelectedLineCol(true);\n" +
                         "\t\t\t\tsupress" + Name.Text + "Changing = false;\n" +
                         "\t\t\t});\n");
                // Focusin handler for an input inside a div inside a cell: two parent steps reach
                // the cell and three reach the row. Any existing highlightInput class in this
                // table is cleared before the focused cell gets it.
                ret+=("\t\t\t$(\"#div" + Name.Text + "\").on('focusin', '#tbl" + Name.Text + " > tbody > tr > td > div > input', function(e){\n" +
                            "\t\t\t\te.preventDefault();\n" +
                            "\t\t\t\tvar $this = jQuery(this);\n" +
                            "\t\t\t\tjQuery(\"#tbl" + Name.Text + " .highlightInput\").removeClass(\"highlightInput\");\n" +
                            "\t\t\t\tsupress" + Name.Text + "Changing = true;\n" +
                            "\t\t\t\tvar colIndex = $this.parent().parent().attr('name').replace('Col','');\n" +
                            "\t\t\t\tvar lineIndex = $this.parent().parent().parent().attr('name').replace('Line','');\n" +
                            "\t\t\t\t" + Name.Text + ".set_ColumnIndex(colIndex, false);\n" +
                            "\t\t\t\t" + Name.Text + ".set_RowIndex(lineIndex, false);\n" +
                            "\t\t\t\t" + Name.Text + ".ChangeSelectedLineCol(true);\n" +
                            "\t\t\t\t$this.parent().parent().addClass(\"highlightInput\");\n" +
                            "\t\t\t\tsupress" + Name.Text + "Changing = false;\n" +
                            "\t\t\t});\n");
                // Blur handler only clears highlightInput; it leaves the selected row and column
                // unchanged.
                ret+="\t\t\t$(\"#div" + Name.Text + "\").on('blur', '#tbl" + Name.Text + " > tbody > tr > td > div > input', function(e){\n" +
                            "\t\t\t\te.preventDefault();\n" +
                            "\t\t\t\tvar $this = jQuery(this);\n" +
                            "\t\t\t\tjQuery(\"#tbl" + Name.Text + " .highlightInput\").removeClass(\"highlightInput\");\n" +
                            "\t\t\t});\n";
                // Tooltip script is added only when languages are enabled and the tooltip has a
                // non-empty expression.
                if(Kernel.Helpers.LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(Tooltip.Expression)) {
                    // Builds the logical expression on demand, so the HasTagExpression check below
                    // has something to inspect.
                    if(Tooltip.LogicalExpr==null)
                        Tooltip.UpdateLanguageExpression(Tooltip.Expression);
                    // A tag-driven tooltip uses HTMLToolTipCode; otherwise any static language
                    // code runs once the document is ready, and nothing is emitted if that code is
                    // empty.
                    if(Tooltip.LogicalExpr!=null && Tooltip.LogicalExpr.HasTagExpression)
                        ret+=(HTMLToolTipCode);
                    else {
                        string languageCode = HTMLLanguageCode;
                        if(!string.IsNullOrEmpty(languageCode))
                            ret+="\n\t\t\t$(document).ready(function() {\n" + languageCode + "\t\t\t});\n";
                    }
                }

                // An empty string here means the property has no tag expression. The generated
                // functions below use IsNullOrEmpty on these strings to decide whether to sync the
                // other indexes.
                string columnTags = "";
                string columnExpr = "";
                string rowTags = "";
                string rowExpr = "";
                string depthTags = "";
                string depthExpr = "";
                if(ColumnIndex.LogicalExpr!=null && ColumnIndex.LogicalExpr.HasTagExpression) {
                    // Parse returns a JavaScript expression and, through the out argument, the
                    // tags it reads. The trailing newline is trimmed so the expression can be
                    // inlined as an argument, and it is wrapped in toString so the setter receives
                    // a string.
                    columnExpr = ParentDocument.Parse(ColumnIndex.Expression, out columnTags, false, false).TrimEnd('\n');
                    columnExpr = "(" + columnExpr + ").toString()";
                }
                if(RowIndex.LogicalExpr!=null && RowIndex.LogicalExpr.HasTagExpression) {
                    rowExpr = ParentDocument.Parse(RowIndex.Expression, out rowTags, false, false).TrimEnd('\n');
                    rowExpr = "(" + rowExpr + ").toString()";
                }
                if(DepthIndex.LogicalExpr!=null && DepthIndex.LogicalExpr.HasTagExpression) {
                    depthExpr = ParentDocument.Parse(DepthIndex.Expression, out depthTags, false, false).TrimEnd('\n');
                    depthExpr = "(" + depthExpr + ").toString()";
                }

                // When the column tags change, the row is set first with false. The column is then
                // set without that argument, so the column setter runs in its default mode. The
                // flag guard skips the body if another update is already in progress.
                if(ColumnIndex.LogicalExpr!=null && ColumnIndex.LogicalExpr.HasTagExpression) {
                    string functionName = "Expr_" + Name.Text + "_SelectedColIndex";
                    // The registration string is the function name, a "$", then the tag list.
                    string expression = functionName + "$" + columnTags;
                    string code = "\n\t\t\tfunction " + functionName + "()\n\t\t\t{\n";
                    code += "\t\t\t\tif(!supress" + Name.Text + "Changing){\n";
                    code += "\t\t\t\t\tsupress" + Name.Text + "Changing = true;\n";
                    if(!string.IsNullOrEmpty(rowExpr))
                        code += "\t\t\t\t\t" + Name.Text + ".set_RowIndex(" + rowExpr + ", false);\n";
                    code += "\t\t\t\t\t" + Name.Text + ".set_ColumnIndex(" + columnExpr + ");\n";
                    code += "\t\t\t\t\tsupress" + Name.Text + "Changing = false;\n";
                    code += "\t\t\t\t}\n";
                    code += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(expression) + "');\n";
                    // TrimEnd removes trailing "$" characters, so tags "A$B$" are stored as "A$B".
                    code += "\t\t\t" + Name.Text + ".ColumnIndexTag = '" + columnTags.TrimEnd('$') + "';\n";
                    ret += code;
                }

                // Mirrors the column function with the roles swapped: the column is set first with
                // false, and the row is set last in the setter's default mode.
                if(RowIndex.LogicalExpr!=null && RowIndex.LogicalExpr.HasTagExpression) {
                    string functionName = "Expr_" + Name.Text + "_SelectedRowIndex";
                    string expression = functionName + "$" + rowTags;
                    string code = "\n\t\t\tfunction " + functionName + "()\n\t\t\t{\n";
                    code += "\t\t\t\tif(!supress" + Name.Text + "Changing){\n";
                    code += "\t\t\t\t\tsupress" + Name.Text + "Changing = true;\n";
                    if(!string.IsNullOrEmpty(columnExpr))
                        code += "\t\t\t\t\t" + Name.Text + ".set_ColumnIndex(" + columnExpr + ", false);\n";
                    code += "\t\t\t\t\t" + Name.Text + ".set_RowIndex(" + rowExpr + ");\n";
                    code += "\t\t\t\t\tsupress" + Name.Text + "Changing = false;\n";
                    code += "\t\t\t\t}\n";
                    code += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(expression) + "');\n";
                    code += "\t\t\t" + Name.Text + ".RowIndexTag = '" + rowTags.TrimEnd('$') + "';\n";
                    ret += code;
                }

                // The depth function does not check the flag before running. It sets the flag
                // unconditionally and updates only the depth, leaving the row and column
                // unsynchronised.
                if(DepthIndex.LogicalExpr!=null && DepthIndex.LogicalExpr.HasTagExpression) {
                    string functionName = "Expr_" + Name.Text + "_SelectedDepthIndex";
                    string expression = functionName + "$" + depthTags;
                    string code = "\n\t\t\tfunction " + functionName + "()\n\t\t\t{\n";
                    code += "\t\t\t\tsupress" + Name.Text + "Changing = true;\n";
                    code += "\t\t\t\t" + Name.Text + ".set_DepthIndex(" + depthExpr + ");\n";
                    code += "\t\t\t\tsupress" + Name.Text + "Changing = false;\n";
                    code += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(expression) + "');\n";
                    code += "\t\t\t" + Name.Text + ".DepthIndexTag = '" + depthTags.TrimEnd('$') + "';\n";
                    ret += code;
                }

                // The value expression is parsed here rather than above, since no other function
                // uses it.
                if(SelectedValue.LogicalExpr!=null && SelectedValue.LogicalExpr.HasTagExpression) {
                    string functionName = "Expr_" + Name.Text + "_SelectedValue";
                    string valueTags;
                    string valueExpr = ParentDocument.Parse(SelectedValue.Expression, out valueTags, false, false).TrimEnd('\n');
                    string expression = functionName + "$" + valueTags;
                    valueExpr = "(" + valueExpr + ").toString()";
                    string code = "\n\t\t\tfunction " + functionName + "()\n\t\t\t{\n";
                    code += "\t\t\t\tif(!supress" + Name.Text + "Changing)\n\t\t\t\t{\n";
                    code += "\t\t\t\t\tsupress" + Name.Text + "Changing = true;\n";
                    // The row, column and depth are each set with false, and only if they are
                    // tag-driven, so set_SelectedValue applies to the cell the tags currently
                    // point at.
                    if(!string.IsNullOrEmpty(rowExpr))
                        code += "\t\t\t\t\t" + Name.Text + ".set_RowIndex(" + rowExpr + ", false);\n";
                    if(!string.IsNullOrEmpty(columnExpr))
                        code += "\t\t\t\t\t" + Name.Text + ".set_ColumnIndex(" + columnExpr + ", false);\n";
                    if(!string.IsNullOrEmpty(depthExpr))
                        code += "\t\t\t\t\t" + Name.Text + ".set_DepthIndex(" + depthExpr + ", false);\n";
                    code += "\t\t\t\t\t" + Name.Text + ".set_SelectedValue(" + valueExpr + ");\n";
                    code += "\t\t\t\t\tsupress" + Name.Text + "Changing = false;\n";
                    code += "\t\t\t\t}\n";
                    code += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(expression) + "');\n";
                    code += "\t\t\t" + Name.Text + ".SelectedValueTag = '" + valueTags.TrimEnd('$') + "';\n";
                    ret += code;
                }
                // The result contains only the base script, the handlers, the tooltip code and
                // whichever functions were emitted; properties without tag expressions add
                // nothing.
                return ret;
            }
        }
    }
}
