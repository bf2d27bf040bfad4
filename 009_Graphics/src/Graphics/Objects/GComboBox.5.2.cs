/*
 * Builds the JavaScript that an HTML export emits for a combo box and appends it to the base class
 * output. It first walks the items, emitting option scripts for '@' items and load-time localized
 * text for literal items. It then generates functions that keep the selected index and selected
 * text in step with tags, in both directions, and registers the tag-driven ones with
 * AddExpressionToList. Literal settings become a fixed selectedIndex assignment instead. Tooltip,
 * background and foreground dynamic code follow, and collected function names and localization
 * code run in a document-ready handler.
 */
using System;
using System.Collections.Generic;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, Kernel.Tag.IEventHandler, Properties.INumberOfDecimals
    {
        public override string HTMLExpressions
        {
            get
            {
                // optionIndex numbers the generated option elements and is passed by ref so
                // BuildOptionsScript can advance it; itemIndex only walks comboItems alongside
                // CBItems.
                int optionIndex = 0;
                int itemIndex = 0;
                var expressions = base.HTMLExpressions;
                // Statements that need the DOM to be loaded; they are emitted inside the
                // document-ready block at the end.
                string readyCode = string.Empty;

                string selectedText = selectedTextExpr.Expression != null ? selectedTextExpr.Expression.Trim() : string.Empty;
                bool selectedTextEmpty = string.IsNullOrEmpty(selectedText);
                // A '@' or '#' prefix marks a tag binding; the expression is trimmed first so
                // surrounding spaces do not hide the prefix.
                bool selectedTextIsTag = !selectedTextEmpty && (selectedText.StartsWith('@') || selectedText.StartsWith('#'));

                string indexText = selectedIndex.Expression != null ? selectedIndex.Expression.Trim() : string.Empty;
                bool indexTextEmpty = string.IsNullOrEmpty(indexText);
                bool indexIsTag = !indexTextEmpty && (indexText.StartsWith('@') || indexText.StartsWith('#'));

                // CBItems only drives the count; comboItems is read at the same position, so it
                // must hold at least as many entries as CBItems or the indexer throws.
                foreach (var _ in CBItems)
                {
                    string text = comboItems[itemIndex].Text.Expression;
                    if (text.StartsWith("@"))
                        expressions += BuildOptionsScript(text, Name.Text, ref optionIndex, selectedTextIsTag);
                    else if (text.StartsWith("#"))
                        optionIndex++;
                    else
                    {
                        // With languages enabled, literal text is swapped at load time into the
                        // option with id 'opt' + index + name, for example "opt2Cb1" for the third
                        // option of combo Cb1.
                        if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(text))
                            readyCode += "\t\t\t\tdocument.getElementById('opt" + optionIndex + Name.Text + "').firstChild.textContent = " + Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(text, true);
                        optionIndex++;
                    }
                    itemIndex++;
                }

                string changeIndexFunction = "Expr_" + Name.Text + "_ChangeSelectedIndex";
                string changeTextFunction = "Expr_" + Name.Text + "_ChangeSelectedText";

                if (indexIsTag)
                {
                    string indexExpression = selectedIndex.Expression;
                    if (indexExpression.StartsWith('@') || indexExpression.StartsWith('#'))
                    {
                        string indexFunction = "Expr_" + Name.Text + "_SelectedIndex";
                        ParentDocument.Parse(selectedIndex.Expression, out string parsedIndex, false, false);
                        // The parsed expression uses '$' as a separator: the trailing '$' is
                        // dropped, the first segment is split on ';' into tag and property, and
                        // property defaults to "0". For "T1;2$" this gives tag "T1" and property
                        // "2".
                        string[] indexParts = parsedIndex.TrimEnd('$').Split('$')[0].Split(';');
                        string indexTag = indexParts.Length != 0 ? indexParts[0] : "";
                        string indexProperty = indexParts.Length > 1 ? indexParts[1] : "0";

                        // The generated function returns if the tag has no value or the selected
                        // option's text already equals it, and selects only an in-range index that
                        // differs from lastSelectedIndex, so repeated updates do not retrigger
                        // SelectionChanged.
                        expressions += "\n" +
                            "\t\t\tfunction " + indexFunction + "() \n" +
                            "\t\t\t{\n" +
                            "\t\t\t\tlet combo = document.getElementById('" + Name.Text + "');\n" +
                            "\t\t\t\tlet tag = ScriptTagValues[GetKey('" + parsedIndex.TrimEnd('$') + "')]\n" +
                            "\t\t\t\tif(tag == undefined) return;\n" +
                            "\t\t\t\tif(combo.selectedIndex >= 0) {\n" +
                            "\t\t\t\t\tlet item = combo[combo.selectedIndex];\n" +
                            "\t\t\t\t\tif(item != undefined) {\n" +
                            "\t\t\t\t\t\tif(item.text == tag.toString())\n" +
                            "\t\t\t\t\t\t\treturn;\n" +
                            "\t\t\t\t\t}\n" +
                            "\t\t\t\t}\n" +
                            "\t\t\t\tlet index = tag.toString(); \n" +
                            "\t\t\t\tif (combo.length > index && index >= 0 && combo.lastSelectedIndex != index) {\n" +
                            "\t\t\t\t\tcombo[index].selected = true;\n" +
                            "\t\t\t\t\tcombo.lastSelectedIndex = index;\n";

                        // When the text is also tag-bound, a selection made by index is also
                        // written back to the text tag.
                        if (selectedTextIsTag)
                            expressions += "\n\t\t\t\t\t" + changeTextFunction + "();\n";

                        string tagArgument = "'" + indexTag + "'";
                        // Screen tags are resolved to a real tag name at runtime.
                        if (indexExpression.StartsWith('#'))
                            tagArgument = "GetTagFromScreenTag(" + tagArgument + ")";

                        // AddExpressionToList receives the function name and tag key joined by
                        // '$'; the change-index function writes combo.selectedIndex back to the
                        // tag.
                        expressions += "\t\t\t\t\t" + Name.Text + "_SelectionChanged();\n" +
                            "\t\t\t\t}\n" +
                            "\t\t\t}\n" +
                            "\t\t\tAddExpressionToList('" + indexFunction + "$" + parsedIndex.TrimEnd('$') + "'); \n" +
                            "\n" +
                            "\t\t\tfunction " + changeIndexFunction + "() {\n" +
                            "\t\t\t\tlet combo = document.getElementById('" + Name.Text + "');\n" +
                            "\t\t\t\tif (combo != undefined) {\n" +
                            "\t\t\t\t\tlet tagName = " + tagArgument + ";\n" +
                            "\t\t\t\t\tDirectWriteTag(tagName, " + indexProperty + " , combo.selectedIndex);\n" +
                            "\t\t\t\t}\n" +
                            "\t\t\t}\n";
                    }
                }
                else
                {
                    // Without an index tag, a numeric index wins over literal text, and text must
                    // match an item expression exactly. Index "2" gives 2; empty index and text
                    // "B" with items A, B gives 1; otherwise the value stays -1.
                    int selectedItem = -1;
                    if (!indexTextEmpty && int.TryParse(indexText, out int indexValue))
                        selectedItem = indexValue;
                    else if (!selectedTextEmpty && !selectedTextIsTag)
                        selectedItem = comboItems.FindIndex(item => item.Text.Expression == selectedText);

                    expressions += $"\t\t\t{Name.Text}.comboBox.selectedIndex = {selectedItem};\n";
                }

                // Mirrors the combo's value into its edit box when that box exists.
                expressions += $"\t\t\tif ({Name.Text}.edit) {Name.Text}.edit.value = {Name.Text}.comboBox.value;\n";

                if (selectedTextIsTag)
                {
                    string textExpression = selectedTextExpr.Expression;
                    // If TagManager resolves the expression, its tag name is used for the '#' test
                    // and screen tag formatting below.
                    var tag = Kernel.Tag.TagManager.GetITag(textExpression);
                    if (tag != null)
                        textExpression = tag.Name.Value.ToString();

                    ParentDocument.Parse(selectedTextExpr.Expression, out string parsedText, false, false);
                    string textFunction = "Expr_" + Name.Text + "_SelectedText";

                    expressions += "\n" +
                        "\t\t\tfunction " + textFunction + "() {\n" +
                        "\t\t\t\tlet combo = document.getElementById('" + Name.Text + "');\n";
                    // comboEdit is declared only when input is enabled, and every later use of it
                    // is under the same condition.
                    if (InputEnabled.ExpressionBool)
                        expressions += "\t\t\tlet comboEdit = document.getElementById('" + Name.Text + "Edit');";

                    if (textExpression.StartsWith("#"))
                    {
                        expressions += "\t\t\t\tlet text = GetTagFromScreenTag('" + FormatScreenTag(textExpression.Substring(1)) + "');\n" +
                            "\t\t\t\ttext = ScriptTagValues[GetKey(text)];\n";
                    }
                    else
                    {
                        string floatComparison = "";
                        // For float tags an option also matches when its text, with a comma read
                        // as the decimal point, converts to the same number, so "1,5" matches 1.5.
                        if (GetTagType("@" + parsedText) == "Float")
                            floatComparison = " || text == Number(combo[i].text.replace(',', '.'))";

                        // Picks the first option whose text equals the tag value; with no match
                        // nothing stays selected.
                        expressions += "\t\t\t\tlet text = ScriptTagValues[GetKey('" + parsedText.TrimEnd('$') + "')].toString();\n" +
                            "\t\t\t\tlet found = false;\n" +
                            "\t\t\t\tfor (let i = 0; i < combo.length; i++) {\n" +
                            "\t\t\t\t\tif (text == combo[i].text" + floatComparison + ") {\n" +
                            "\t\t\t\t\t\tfound = true;\n" +
                            "\t\t\t\t\t\tcombo[i].selected=true;\n" +
                            "\t\t\t\t\t\tbreak;\n" +
                            "\t\t\t\t}\n" +
                            "\t\t\t\t}\n" +
                            "\t\t\t\tif (!found) combo.selectedIndex = -1;";
                    }

                    if (InputEnabled.ExpressionBool)
                        expressions += "\n\n\t\t\t\tcomboEdit.value = text;\n";

                    // After the text changes, the matching index is also pushed to the index tag.
                    if (indexIsTag)
                        expressions += "\n\t\t\t\t" + changeIndexFunction + "()";

                    expressions += "\n" +
                        "\t\t\t\t" + Name.Text + "_SelectionChanged();\n" +
                        "\n" +
                        "\t\t\t}\n" +
                        "\t\t\tAddExpressionToList('" + textFunction + "$" + parsedText.TrimEnd('$') + "');\n" +
                        "\t\t\tfunction " + changeTextFunction + "()\n" +
                        "\t\t\t{\n" +
                        "\t\t\t\tlet combo = document.getElementById('" + Name.Text + "');\n" +
                        "\t\t\t\tlet text = '';\n";

                    if (InputEnabled.ExpressionBool)
                        expressions += "\t\t\t\tcomboEdit = document.getElementById('" + Name.Text + "Edit');\n";

                    // The written text is the selected option's text; with input enabled and
                    // nothing selected it falls back to the edit box.
                    expressions += "\t\t\t\tif(combo.selectedIndex >= 0)\n" +
                        "\t\t\t\t\ttext = combo[combo.selectedIndex].text;\n";

                    if (InputEnabled.ExpressionBool)
                        expressions += "\t\t\t\telse\n\t\t\t\t\ttext = comboEdit.value;\n";

                    // Same '$' and ';' parsing as for the index expression, with property
                    // defaulting to "0".
                    string[] textParts = parsedText.TrimEnd('$').Split('$')[0].Split(';');
                    // Screen tags go through WriteScreenTag with runtime lookups of tag and
                    // property info; plain tags are written directly.
                    if (textExpression.StartsWith("#"))
                    {
                        string screenTag = FormatScreenTag(textExpression.Substring(1));
                        expressions += "\n\t\t\t\tWriteScreenTag(GetTagFromScreenTag('" + screenTag + "'), GetScreenTagPropertyInfo('" + screenTag + "'), '" + Name.Text + "', 'Value');\n";
                    }
                    else
                    {
                        expressions += "\t\t\t\tDirectWriteTag(\"" + (textParts.Length != 0 ? textParts[0] : "") + "\"," + (textParts.Length > 1 ? textParts[1] : "0") + ",text.toString());";
                    }

                    expressions += "\n\t\t\t}\n";
                }

                // A tooltip bound to tags gets dynamic code; a constant tooltip is only localized
                // into the title at load.
                if (Tooltip.LogicalExpr != null)
                {
                    if (((Kernel.Logic.ILogicalUnit)Tooltip.LogicalExpr).HasTagExpression)
                        expressions += HTMLToolTipCode;
                    else if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(Tooltip.Expression))
                        readyCode += "\t\t\t\tdocument.getElementById('" + Name.Text + "').title = " + Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                }

                // GetHTMLDynamicExpressions adds to expressionNames, by ref, the names of
                // functions that must be called once the page is ready.
                List<string> expressionNames = new List<string>();
                expressions += Background?.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "background", ref expressionNames, null, false, "", "", "", "");

                List<string> indexExpressionNames = new List<string>();
                // One id per item in the 'opt' + index + name form, so the foreground colour can
                // be applied to each option.
                for (int i = 0; i < CBItems.Count; i++)
                    indexExpressionNames.Add("opt" + i + Name.Text);

                expressions += Foreground.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "color", ref expressionNames, indexExpressionNames, false, "", "", "", "");

                // The ready handler is emitted only when there is localization code or a function
                // to call.
                if (expressionNames.Count > 0 || !string.IsNullOrEmpty(readyCode))
                {
                    expressions += "\n\t\t\t$(document).ready(function() {\n";
                    if (!string.IsNullOrEmpty(readyCode))
                        expressions += readyCode;

                    foreach (string expressionName in expressionNames)
                        expressions += "\t\t\t" + expressionName + "();\n";

                    // On load, copies the selected option's text into the edit box, or an empty
                    // string when nothing is selected.
                    if (InputEnabled.ExpressionBool)
                    {
                        expressions += "\t\t\t\tvar selIndex = document.getElementById('" + Name.Text + "').selectedIndex;\n";
                        expressions += "\t\t\t\tvar newValue = selIndex >= 0 ?  document.getElementById('" + Name.Text + "').options[selIndex].text : '';\n";
                        expressions += "\t\t\t\tdocument.getElementById('" + Name.Text + "Edit').value = newValue;\n";
                    }

                    expressions += "\t\t\t});\n";
                }

                return expressions;
            }
        }
    }
}
