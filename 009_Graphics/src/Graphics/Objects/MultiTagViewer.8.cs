/*
 * Builds, as one string, the JavaScript that drives the viewer in the page, using jQuery. On first
 * use the getter builds the row list and resolves tags. It then appends, in this order: a cell
 * click handler that highlights the row and can write the row index to a tag, visibility functions
 * for columns, each column item's own logic, an optional selected-index function, a window load
 * block that sets the table model, reloads the data and applies the selection, and the context
 * menu handlers. ParentDocument turns tag expressions into script and registers each generated
 * function with the tags it depends on.
 */
using Containers;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using System;

namespace Graphics.Objects
{
    /// <summary>
    /// Represents a multi-column, multi-row data list visualization object rendered in a web browser.
    /// </summary>
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {

        #region HTMLLogics

        /// <summary>
        /// Generates the js code of the viewer: column visibility expressions, the logics of the column items,
        /// the row selection and highlighting, the data model loading and the context menu.
        /// </summary>
        public override string HTMLLogics
        {
            get
            {
                // The row list is built here on first use, because later steps read rows[0] for
                // column properties and rows.Count to decide whether a plain Reload is emitted.
                if (rows == null)
                {
                    rows = new TagViewerRowList(config.ColumnsFields);
                    ResolveTags();
                }

                string result = "";
                string visibilityScripts = "";

                // a click on a cell selects and highlights its line
                result += "\t\t\t$(\"#tbl" + Name.Text + "\").on('mousedown', 'tbody > tr > td', function(e){\n";
                result += "\t\t\t\tvar $this = $(this);\n";
                result += "\t\t\t\t$(\"#tbl" + Name.Text + " .highlight\").removeClass(\"highlight\");\n";
                result += "\t\t\t\t$this.parent().addClass(\"highlight\");\n";
                // The row's name attribute holds "Line" followed by the row index, so removing
                // "Line" gives the index. For example, "Line3" becomes 3, and both the array index
                // and the grid index get that value.
                result += "\t\t\t\t" + Name.Text + ".selectedArrayIndex = Number(this.parentNode.getAttribute('name').replace('Line',''));\n";
                result += "\t\t\t\t" + Name.Text + ".selectedGridIndex = Number(this.parentNode.getAttribute('name').replace('Line',''));\n";
                // Only a selected-index expression that refers to a tag gets a write-back: a click
                // then assigns the clicked index to that tag.
                if (SelectedIndex.LogicalExpr != null && SelectedIndex.LogicalExpr.HasTagExpression)
                {
                    string clickTags;
                    // The parsed expression has its trailing newlines removed so that the " =
                    // index" assignment joins the same statement.
                    string assignment = ParentDocument.Parse(SelectedIndex.Expression, out clickTags, false, false).TrimEnd(new char[] { '\n' }) + " = " + Name.Text + ".selectedArrayIndex;\n";
                    // When the parsed text contains a tag lookup, the text from the start of the
                    // first lookup through its closing ")]" becomes a guard. The assignment then
                    // runs only when that lookup is not undefined.
                    if (assignment.Contains("ScriptTagValues[GetKey("))
                    {
                        int start = assignment.IndexOf("ScriptTagValues[GetKey(", 0);
                        int end = assignment.IndexOf(")]", start) + 2;
                        result += "\t\t\t\tif(" + assignment.Substring(start, end - start) + " != undefined)\n";
                    }
                    result += "\t" + ParentDocument.InjectUpdateTagCode(assignment, "\t\t\t\t") + "\n";
                }
                result += "\t\t\t});\n";

                // column visibility expressions
                foreach (MultiTagViewerItem columnsField in Config.ColumnsFields)
                {
                    // IndexOf gives the column position used in the function name and in
                    // HideColumn/ShowColumn. If the same item object appears more than once, it
                    // always gets its first position.
                    string columnIndex = config.ColumnsFields.IndexOf(columnsField).ToString();
                    string columnName = Name.Text + "_" + "Column" + columnIndex;
                    // Columns whose visibility is constant or has no expression get no function,
                    // so their visibility is never changed at runtime.
                    if (columnsField.IsVisible.LogicalExpr == null || !columnsField.IsVisible.LogicalExpr.HasTagExpression)
                    {
                        continue;
                    }
                    string functionName = "Expr_" + columnName + "_Visible";
                    string visibleTags;
                    string condition = ParentDocument.Parse(columnsField.IsVisible.Expression, out visibleTags, false, false).TrimEnd(new char[] { '\n' });
                    // The function name and the tags it depends on are joined with "$". This
                    // string goes through ParseAddExpressionTags to AddExpressionToList, which
                    // registers the function against those tags.
                    string expressionTags = functionName + "$" + visibleTags;
                    visibilityScripts += "\t\tfunction " + functionName + "()\n\t\t{\n";
                    // The value is turned into an uppercase string. Only "FALSE" or "0" hide the
                    // column, so for example "true", "2" or an empty value all show it.
                    condition = "(" + condition + ").toString().toUpperCase()";
                    visibilityScripts += "\t\t\tif(" + condition + " == 'FALSE' || " + condition + " == '0')\n";
                    visibilityScripts += "\t\t\t\t" + Name.Text + ".HideColumn(" + columnIndex + ");\n";
                    visibilityScripts += "\t\t\telse\n";
                    visibilityScripts += "\t\t\t\t" + Name.Text + ".ShowColumn(" + columnIndex + ");\n";
                    visibilityScripts += "\t\t}\n\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(expressionTags) + "');\n";
                }
                result += visibilityScripts;

                // logics of the column items
                foreach (MultiTagViewerItem multiTagViewerItem in config.ColumnsFields)
                {
                    bool inputEnabled = multiTagViewerItem.InputEnabled;
                    string itemIndex = config.ColumnsFields.IndexOf(multiTagViewerItem).ToString();
                    // The first row's property for this item is passed to the item's logic
                    // generator. It is null when no rows were resolved.
                    ITagProperty property = (rows != null && rows.Count > 0) ? rows[0][multiTagViewerItem.ItemID].Prop : null;
                    result += multiTagViewerItem.GraphicObject.GetHTMLLogics(itemIndex, property, inputEnabled, multiTagViewerItem.Background, Name.Text);
                }

                // selected index expression
                string index = string.Empty;
                // With an empty expression, index stays empty and the load block emits no call to
                // a selection function.
                if (SelectedIndex.Expression != string.Empty)
                {
                    index = "Expr_" + Name.Text + "_SelectedIndex";
                    if (SelectedIndex.LogicalExpr != null && SelectedIndex.LogicalExpr.HasTagExpression)
                    {
                        string selectedTags;
                        string expression = ParentDocument.Parse(SelectedIndex.Expression, out selectedTags, false, false).TrimEnd(new char[] { '\n' });
                        string expressionTags = index + "$" + selectedTags;
                        result += "\t\tfunction " + index + "()\n\t\t{\n";
                        if (expression.Contains("ScriptTagValues[GetKey("))
                        {
                            int start = expression.IndexOf("ScriptTagValues[GetKey(", 0);
                            int end = expression.IndexOf(")]", start) + 2;
                            result += "\t\t\tif(" + expression.Substring(start, end - start) + " != undefined)\n";
                        }
                        // The expression result is converted with Number after toString, and both
                        // the array index and the grid index are set to it.
                        result += "\t\t\t" + Name.Text + ".selectedArrayIndex = Number((" + expression + ").toString());\n\n";
                        result += "\t\t\t" + Name.Text + ".selectedGridIndex = Number((" + expression + ").toString());\n\n";
                        result += "\t\t\t$('#tbl" + Name.Text + " > tbody').find('tr').each(function () {\n";
                        result += "\t\t\t\tvar line = $(this);\n";
                        // If the index falls outside 0 to rowCount - 1, every highlight is removed
                        // and the loop stops at the first row.
                        result += "\t\t\t\tif(" + Name.Text + ".selectedArrayIndex < 0 || " + Name.Text + ".selectedArrayIndex >= " + Name.Text + ".rowCount) {\n";
                        result += "\t\t\t\t\t$(\"#tbl" + Name.Text + " .highlight\").removeClass(\"highlight\")\n";
                        result += "\t\t\t\t\treturn;\n\t\t\t\t}\n";
                        result += "\t\t\t\telse {\n";
                        result += "\t\t\t\t\tvar rowIndex = line.index();\n";
                        // With a positive cellspacing, the DOM index of data row n is taken to be
                        // 2n+1, so it is converted back. For example, DOM index 5 becomes (5-1)/2
                        // = 2.
                        result += "\t\t\t\t\tif(" + Name.Text + ".cellspacing != undefined && !isNaN(Number(" + Name.Text + ".cellspacing)) && Number(" + Name.Text + ".cellspacing) > 0) {\n";
                        result += "\t\t\t\t\t\trowIndex--;\n";
                        result += "\t\t\t\t\t\trowIndex/=2;\n";
                        result += "\t\t\t\t\t}\n";
                        // Loose equality compares the string row index with the numeric selection.
                        // The matching row becomes the only highlighted one and is scrolled into
                        // view.
                        result += "\t\t\t\t\tif(rowIndex.toString() == " + Name.Text + ".selectedArrayIndex) {\n";
                        result += "\t\t\t\t\t\t$(\"#tbl" + Name.Text + " .highlight\").removeClass(\"highlight\")\n";
                        result += "\t\t\t\t\t\tline.addClass(\"highlight\");\n";
                        result += "\t\t\t\t\t\t" + Name.Text + ".scrollToLine(line);\n\n";
                        result += "\t\t\t\t\t\treturn;\n";
                        result += "\t\t\t\t\t}\n\t\t\t\t}\n \t\t\t});\n";
                        result += "\t\t}\n\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(expressionTags) + "');\n";
                    }
                    else
                    {
                        // For a constant expression, the literal text is converted with Number
                        // once. This branch does no range check, no cellspacing adjustment and no
                        // tag registration.
                        result += "\t\tfunction " + index + "()\n\t\t{\n";
                        result += "\t\t\t" + Name.Text + ".selectedArrayIndex = Number(\"" + SelectedIndex.Expression + "\");\n\n";
                        result += "\t\t\t" + Name.Text + ".selectedGridIndex = Number(\"" + SelectedIndex.Expression + "\");\n\n";
                        result += "\t\t\t$('#tbl" + Name.Text + " > tbody').find('tr').each(function () {\n";
                        result += "\t\t\t\tvar line = $(this);\n";
                        result += "\t\t\t\tif(line.index().toString() == " + Name.Text + ".selectedArrayIndex) {\n";
                        result += "\t\t\t\t\t$(\"#tbl" + Name.Text + " .highlight\").removeClass(\"highlight\")\n";
                        result += "\t\t\t\t\tline.addClass(\"highlight\");\n";
                        result += "\t\t\t\t\t" + Name.Text + ".scrollToLine(line);\n\n";
                        result += "\t\t\t\t\treturn;\n";
                        result += "\t\t\t\t}\n \t\t\t});\n \t\t}\n";
                    }
                }

                result += "\t\t$(window).load(function(){\n";
                if (LanguageHelper.IsLanguageEnabled)
                {
                    // idx counts every column, not only those with a language value, so each
                    // mtvColItem variable number matches its column position.
                    int idx = 0;
                    foreach (MultiTagViewerItem columnsField in Config.ColumnsFields)
                    {
                        string language = columnsField.GraphicObject.GetMtvItemLanguage();
                        if (!string.IsNullOrEmpty(language))
                        {
                            result += "\t\t\tvar mtvColItem" + idx.ToString() + " = " + LanguageHelper.GetHtmlLanguegeValue(language, true);
                        }
                        idx++;
                    }
                }
                // The table markup is placed inside a single-quoted script literal, with carriage
                // returns removed first.
                result += "\t\t\t" + Name.Text + ".model = '" + BuildTableHtml().Replace("\r", "") + "';\n";

                // A leading "#" is removed from the data source. For example, "#Table1" becomes
                // "Table1".
                string aux = config.DataSource.StartsWith("#") ? config.DataSource.Substring(1) : config.DataSource;
                // In the default state, data is reloaded from the screen tag. Otherwise a plain
                // Reload is emitted only when rows were resolved, and when neither holds, no
                // reload is emitted.
                string str1 = isDefaultState ? "GetTagFromScreenTag('" + FormatScreenTag(aux) + "')" : "";
                if (!string.IsNullOrEmpty(str1))
                {
                    result += "\t\t\t" + Name.Text + ".Reload(" + str1 + ", true);\n";
                }
                else if (rows.Count > 0)
                {
                    result += "\t\t\t" + Name.Text + ".Reload();\n";
                }

                result += "\t\t\t" + Name.Text + ".idMTV();\n";
                result += "\t\t\tif ($('#div" + Name.Text + "')[0].children != undefined && $('#div" + Name.Text + "')[0].children != null && $('#div" + Name.Text + "')[0].children.length > 0)\n";
                // After idMTV, the first child element of the viewer's div, if there is one, is
                // hidden.
                result += "\t\t\t\t$('#div" + Name.Text + "')[0].children[0].style.display = 'none';\n";
                // The selection function runs at the end of the load block, after the model is set
                // and the data reloaded, so the highlight applies to the loaded rows.
                result += SelectedIndex.Expression == string.Empty ? "" : "\t\t\t" + index + "();\n";
                result += "\t\t});\n";

                result += "\n\t\t$(document).ready(function() {";
                // The context menu opens on a click with the right mouse button, and its items
                // come from the viewer's contextmenu function.
                result += "\n\t\t\t$(\"#div" + Name.Text + "\").contextMenu('menu', " + Name.Text + ".contextmenu(), { mouseClick:'right',  triggerOn: 'click'});";
                result += "\n\t\t});\n";

                result += "\n\t\t$(document).on(\"mousedown\",function(e){";
                // jQuery reports the right mouse button as which == 3. Any right-button press
                // anywhere in the document closes this viewer's context menu.
                result += "\n\t\t\tif(e.which == 3)\n";
                result += "\t\t\t\t\t$(\"#div" + Name.Text + "\").contextMenu(\"close\");";
                result += "\n\t\t});\n";
                return result;
            }
        }

        #endregion
    }
}
