/*
 * Builds, as one JavaScript string, the client-side logic of a multi-column tag grid and returns
 * it from the HTMLLogics getter. The script is assembled in a fixed order. First comes a row-click
 * handler that records the selected index and can write it back to a tag. Then come per-column
 * visibility functions, each column's own logic, and a selected-index function. Last come a
 * window-load block that sets the table model, reloads data and applies the selection, and
 * context-menu handlers. Rows are created lazily on the first read so the first row's tag property
 * can be handed to each column's logic.
 */
using System;
using System.Collections.ObjectModel;

using Kernel.Tag;
using Kernel.Logic;
using Graphics.Objects.Properties;
using TagViewerBinding;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        public override string HTMLLogics
        {
            get
            {
                // Rows are built and their bindings refreshed only on first access, before the
                // per-column step below reads the first row's tag property.
                if (rows == null)
                {
                    rows = new TagViewerRowList(config.ColumnsFields);
                    RefreshTagBindings();
                }

                string hr = "";
                string tableLinesValue = "";

                // Delegated handler on the body cells of table "tbl" plus the object name: it
                // clears any highlight, highlights the clicked row and takes its index from the
                // row's name attribute, so "Line3" gives 3 for both indices.
                hr = string.Concat(hr, "\t\t\t$(\"#tbl", this.Name.Text, "\").on('mousedown', 'tbody > tr > td', function(e){\n");
                hr += "\t\t\t\tvar $this = $(this);\n";
                hr = string.Concat(hr, "\t\t\t\t$(\"#tbl", this.Name.Text, " .highlight\").removeClass(\"highlight\");\n");
                hr += "\t\t\t\t$this.parent().addClass(\"highlight\");\n";
                hr = string.Concat(hr, "\t\t\t\t", Name.Text, ".selectedArrayIndex = Number(this.parentNode.getAttribute('name').replace('Line',''));\n");
                hr = string.Concat(hr, "\t\t\t\t", Name.Text, ".selectedGridIndex = Number(this.parentNode.getAttribute('name').replace('Line',''));\n");

                // The clicked index is written back only when the selected-index expression refers
                // to a tag.
                if (SelectedIndex.LogicalExpr != null)
                {
                    if (SelectedIndex.LogicalExpr.HasTagExpression)
                    {
                        string SelectedIndexExpr = string.Empty;
                        // Trailing newlines are trimmed so the generated assignment stays on a
                        // single line.
                        string SelectedIndexScript = ParentDocument.Parse(SelectedIndex.Expression, out SelectedIndexExpr, false, false).TrimEnd('\n');

                        string SelectedIndexValue = string.Concat(SelectedIndexScript, " = ", this.Name.Text, ".selectedArrayIndex;\n");

                        // Only the first "ScriptTagValues[GetKey(" lookup is cut out, up to the
                        // next ")]", and used as a guard so the write runs only when that tag
                        // value is defined.
                        if (SelectedIndexValue.Contains("ScriptTagValues[GetKey("))
                        {
                            int SelectedIndexTagStart, SelectedIndexTagEnd;

                            SelectedIndexTagStart = SelectedIndexValue.IndexOf("ScriptTagValues[GetKey(", 0);
                            // Adding 2 keeps the closing ")]" inside the extracted substring.
                            SelectedIndexTagEnd = SelectedIndexValue.IndexOf(")]", SelectedIndexTagStart) + 2;

                            hr += string.Concat("\t\t\t\tif(", SelectedIndexValue.Substring(SelectedIndexTagStart, (SelectedIndexTagEnd - SelectedIndexTagStart)), " != undefined)\n");
                        }
                        hr += string.Concat("\t", ParentDocument.InjectUpdateTagCode(SelectedIndexValue, "\t\t\t\t"), "\n");
                    }
                }
                // Closes the mousedown handler opened above.
                hr += "\t\t\t});\n";

                foreach (MultiTagViewerItem item in ((ObservableCollection<MultiTagViewerItem>)this.Config.ColumnsFields))
                {
                    // IndexOf returns the first match, so the column number is the item's position
                    // in ColumnsFields.
                    int columnIndex = config.ColumnsFields.IndexOf(item);
                    string columnIndexS = columnIndex.ToString();
                    string columnName = string.Concat("Column", columnIndexS);
                    string objectName = string.Concat(Name.Text, "_", columnName);

                    if (item.IsVisible.LogicalExpr != null)
                    {
                        if (item.IsVisible.LogicalExpr.HasTagExpression)
                        {
                            // Gives names such as Expr_MTV1_Column2_Visible for an object named
                            // MTV1 and column 2.
                            string PartialExpressionName = string.Concat("Expr_", objectName, "_Visible");
                            string IsVisibleExpr = "";
                            string IsVisibleHtmlString = ParentDocument.Parse(item.IsVisible.Expression, out IsVisibleExpr, false, false).TrimEnd('\n');
                            // The "name$expression" pair is what gets passed through
                            // ParseAddExpressionTags and registered with AddExpressionToList.
                            string ValueExpression = PartialExpressionName + "$" + IsVisibleExpr;

                            tableLinesValue = string.Concat(tableLinesValue, "\t\tfunction ", PartialExpressionName, "()\n\t\t{\n");

                            // Uppercasing the string form makes boolean false and the text "false"
                            // both compare equal to 'FALSE'. '0' also hides the column, and any
                            // other value shows it.
                            IsVisibleHtmlString = string.Concat("(", IsVisibleHtmlString, ").toString().toUpperCase()");

                            tableLinesValue = string.Concat(tableLinesValue, "\t\t\tif(", IsVisibleHtmlString, " == 'FALSE' || ", IsVisibleHtmlString, " == '0')\n");
                            tableLinesValue = string.Concat(tableLinesValue, "\t\t\t\t", Name.Text, ".HideColumn(", columnIndexS, ");\n");
                            tableLinesValue = string.Concat(
                                tableLinesValue,
                                "\t\t\telse\n",
                                "\t\t\t\t", Name.Text, ".ShowColumn(", columnIndexS, ");\n");

                            tableLinesValue = string.Concat(tableLinesValue, "\t\t}\n\t\tAddExpressionToList('",
                                ParentDocument.ParseAddExpressionTags(ValueExpression), "');\n");
                        }
                    }
                }

                // Visibility functions follow the click handler in the output.
                hr = string.Concat(hr, tableLinesValue);

                foreach (MultiTagViewerItem item in ((ObservableCollection<MultiTagViewerItem>)config.ColumnsFields))
                {
                    bool inputEnabled = item.InputEnabled;
                    string columnIndexS = config.ColumnsFields.IndexOf(item).ToString();
                    ITagProperty tagProperty = null;
                    // tagProperty stays null when no rows exist; otherwise it is the first row's
                    // property for this column's item ID.
                    if (rows != null)
                    {
                        if (rows.Count > 0)
                        {
                            tagProperty = rows[0][item.ItemID].Prop;
                        }
                    }
                    // Each column's graphic object appends its own script, given the column index,
                    // input flag, background and grid name.
                    hr += item.GraphicObject.GetHTMLLogics(columnIndexS, tagProperty, inputEnabled, item.Background, Name.Text);
                }

                string functionName = string.Empty;
                // The selected-index function is emitted only for a non-empty expression. Its name
                // is reused when it is called from the load block.
                if (SelectedIndex.Expression != string.Empty)
                {
                    if (SelectedIndex.LogicalExpr != null && SelectedIndex.LogicalExpr.HasTagExpression)
                    {
                        functionName = "Expr_" + this.Name.Text + "_SelectedIndex";
                        string tmp_char;
                        // tmp_char receives the expression text that is registered together with
                        // the function name.
                        string javaFunctionCode = ParentDocument.Parse(SelectedIndex.Expression, out tmp_char, false, false).TrimEnd('\n');
                        string fullExpression = functionName + "$" + tmp_char;
                        hr = string.Concat(hr, "\t\tfunction ", functionName, "()\n\t\t{\n");

                        if (javaFunctionCode.Contains("ScriptTagValues[GetKey("))
                        {
                            int javaIndex = javaFunctionCode.IndexOf("ScriptTagValues[GetKey(", 0);
                            int javaEnd = javaFunctionCode.IndexOf(")]", javaIndex) + 2;
                            hr = string.Concat(hr, "\t\t\tif(", javaFunctionCode.Substring(javaIndex, javaEnd - javaIndex), " != undefined)\n");
                        }

                        hr = string.Concat(hr, "\t\t\t", Name.Text, ".selectedArrayIndex = Number((", javaFunctionCode, ").toString());\n\n");
                        hr = string.Concat(hr, "\t\t\t", Name.Text, ".selectedGridIndex = Number((", javaFunctionCode, ").toString());\n\n");

                        hr = string.Concat(hr, "\t\t\t$('#tbl", this.Name.Text, " > tbody').find('tr').each(function () {\n");
                        hr += "\t\t\t\tvar line = $(this);\n";

                        // A negative index, or one at or past rowCount, only clears the highlight.
                        // Returning undefined from a jQuery each callback moves on to the next row
                        // rather than ending the loop.
                        hr = string.Concat(hr,
                            "\t\t\t\tif(", Name.Text, ".selectedArrayIndex < 0 || ", Name.Text, ".selectedArrayIndex >= ", Name.Text, ".rowCount) {\n",
                            "\t\t\t\t\t$(\"#tbl", this.Name.Text, " .highlight\").removeClass(\"highlight\")\n",
                            "\t\t\t\t\treturn;\n",
                            "\t\t\t\t}\n");

                        hr += "\t\t\t\telse {\n";
                        hr += "\t\t\t\t\tvar rowIndex = line.index();\n";
                        // With a positive numeric cellspacing, the row position is mapped by
                        // subtracting one and halving, so position 5 becomes 2 and position 1
                        // becomes 0.
                        hr = string.Concat(hr, "\t\t\t\t\tif(", Name.Text, ".cellspacing != undefined && !isNaN(Number(", Name.Text, ".cellspacing)) && Number(", Name.Text, ".cellspacing) > 0) {\n");
                        hr += "\t\t\t\t\t\trowIndex--;\n";
                        hr += "\t\t\t\t\t\trowIndex/=2;\n";
                        hr += "\t\t\t\t\t}\n";

                        // The string row index is compared with loose equality, so it matches a
                        // numeric selectedArrayIndex.
                        hr = string.Concat(hr,
                            "\t\t\t\t\tif(rowIndex.toString() == ", this.Name.Text, ".selectedArrayIndex) {\n",
                            "\t\t\t\t\t\t$(\"#tbl", this.Name.Text, " .highlight\").removeClass(\"highlight\")\n",
                            "\t\t\t\t\t\tline.addClass(\"highlight\");\n",
                            "\t\t\t\t\t\t", this.Name.Text, ".scrollToLine(line);\n\n" +
                            "\t\t\t\t\t\treturn;\n");

                        hr += "\t\t\t\t\t}\n\t\t\t\t}\n \t\t\t});\n";
                        hr = string.Concat(hr, "\t\t}\n\t\tAddExpressionToList('", ParentDocument.ParseAddExpressionTags(fullExpression), "');\n");
                    }
                    else
                    {
                        // A constant expression is embedded as a quoted literal and converted with
                        // Number. It is not registered with AddExpressionToList, so it runs only
                        // from the load block, and it uses the raw row position without the
                        // cellspacing adjustment.
                        functionName = "Expr_" + this.Name.Text + "_SelectedIndex";
                        hr = string.Concat(hr, "\t\tfunction ", functionName, "()\n\t\t{\n");

                        hr = string.Concat(hr, "\t\t\t", Name.Text, ".selectedArrayIndex = Number(\"", SelectedIndex.Expression, "\");\n\n");
                        hr = string.Concat(hr, "\t\t\t", Name.Text, ".selectedGridIndex = Number(\"", SelectedIndex.Expression, "\");\n\n");

                        hr = string.Concat(hr, "\t\t\t$('#tbl", this.Name.Text, " > tbody').find('tr').each(function () {\n");
                        hr += "\t\t\t\tvar line = $(this);\n";

                        hr = string.Concat(hr,
                            "\t\t\t\tif(line.index().toString() == " + this.Name.Text + ".selectedArrayIndex) {\n",
                            "\t\t\t\t\t$(\"#tbl", this.Name.Text, " .highlight\").removeClass(\"highlight\")\n",
                            "\t\t\t\t\tline.addClass(\"highlight\");\n",
                            "\t\t\t\t\t", this.Name.Text, ".scrollToLine(line);\n\n" +
                            "\t\t\t\t\treturn;\n");

                        hr += "\t\t\t\t}\n \t\t\t});\n \t\t}\n";
                    }
                }

                // The doubled braces in the format string produce single braces in the output.
                hr += string.Format("\t\t$(window).load(function(){{\n");

                if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
                {
                    int itemIndex = 0;
                    // itemIndex advances for every column, including those without language text,
                    // so each mtvColItem number matches its column position.
                    foreach (MultiTagViewerItem item in ((ObservableCollection<MultiTagViewerItem>)this.Config.ColumnsFields))
                    {
                        string itemLanguage = item.GraphicObject.GetMtvItemLanguage();
                        if (!string.IsNullOrEmpty(itemLanguage))
                        {
                            hr = string.Concat(hr, "\t\t\tvar mtvColItem", itemIndex.ToString(), " = ", Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(itemLanguage, true));
                        }
                        itemIndex++;
                    }
                }

                // Carriage returns are removed from the table markup before it is placed inside a
                // single-quoted script string.
                hr = string.Concat(hr, "\t\t\t", Name.Text, ".model = '", BuildTableHtml().Replace("\r", ""), "';\n");

                // A leading '#' is stripped from the data source before it is formatted as a
                // screen tag.
                string dataSource = config.DataSource.StartsWith("#") ? config.DataSource.Substring(1) : config.DataSource;
                string reloadTag = isEnabled ? string.Concat("GetTagFromScreenTag('", FormatScreenTag(dataSource), "')") : "";

                // When enabled, the grid reloads from the data-source tag; otherwise it reloads
                // without arguments only if rows exist, and if neither holds, no reload is
                // emitted.
                if (!string.IsNullOrEmpty(reloadTag))
                {
                    hr = string.Concat(hr, "\t\t\t", this.Name.Text, ".Reload(", reloadTag, ", true);\n");
                }
                else if (rows.Count > 0)
                {
                    hr = string.Concat(hr, "\t\t\t", this.Name.Text, ".Reload();\n");
                }

                hr = string.Concat(hr, "\t\t\t", Name.Text, ".idMTV();\n");

                // If the container div has children, the first of them is hidden.
                hr += string.Concat("\t\t\tif ($('#div", this.Name.Text, "')[0].children != undefined && $('#div", this.Name.Text, "')[0].children != null && $('#div", this.Name.Text, "')[0].children.length > 0)\n");
                hr = string.Concat(hr, "\t\t\t\t$('#div", this.Name.Text, "')[0].children[0].style.display = 'none';\n");

                // The selected-index function runs after the reload so the selection is applied to
                // loaded rows.
                hr = string.Concat(hr, SelectedIndex.Expression == string.Empty ? "" : "\t\t\t" + functionName + "();\n");
                hr += string.Format("\t\t}});\n");

                hr += "\n\t\t$(document).ready(function() {";
                // Attaches the context menu to the container div once the document is ready.
                hr = string.Concat(hr, "\n\t\t\t$(\"#div", this.Name.Text, "\").contextMenu('menu', ", Name.Text, ".contextmenu(), { mouseClick:'right',  triggerOn: 'click'});");
                hr += "\n\t\t});\n";

                hr += string.Format("\n\t\t$(document).on(\"mousedown\",function(e){{");
                // which equal to 3 is the right mouse button; any right-button press in the
                // document closes this grid's context menu.
                hr += "\n\t\t\tif(e.which == 3)\n";
                hr = string.Concat(hr, "\t\t\t\t\t$(\"#div", this.Name.Text, "\").contextMenu(\"close\");");
                hr += "\n\t\t});\n";
                return hr;
            }
        }
    }
}
