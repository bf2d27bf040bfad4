/*
 * Generates the client-side JavaScript that keeps a combo box's HTML select element in step with
 * tags. The single getter appends to the base class's script in order: per-item label bindings, a
 * read/write pair of functions for the selected index, a read/write pair for the selected text,
 * tooltip code and dynamic color functions. The index pair and the text pair call each other only
 * when both are tag-bound, so a change on one side is written back through the other. Startup work
 * (translations, color functions, edit-box sync) goes into one document-ready handler at the end.
 */
using System;
using System.Collections.Generic;
using Graphics.Objects.Properties;
using Kernel.Tag;
using Kernel.Helpers;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region HTML

        /// <summary>
        /// Nothing is cached: each read walks all items and builds a fresh script string.
        /// </summary>
        public override string HTMLExpressions
        {
            get
            {
                // The trimmed selected text is held in ComboState so that its MatchesSelectedText
                // predicate can be handed to FindIndex for the static selection below.
                ComboState state = new()
                {
                    TrimmedSelectedText = selectedText.Expression != null ? selectedText.Expression.Trim() : string.Empty
                };
                // The control's name is both the select element id and the prefix of every
                // generated function name.
                string item = Name.Text;
                // Numbers the option ids as 'opt{index}{name}', the same form the foreground color
                // targets use below; it is passed by reference to BuildTagScript.
                int index = 0;
                int itemPosition = 0;

                string resultExpressionScript = base.HTMLExpressions;

                // Script run once the document is ready (translations, tooltip).
                string languageScript = string.Empty;

                // An expression counts as tag-bound when its trimmed text starts with '@' or '#';
                // anything else is a literal.
                bool selectedTextIsEmpty = string.IsNullOrEmpty(state.TrimmedSelectedText);
                bool selectedTextIsDynamic = !selectedTextIsEmpty &&
                    (state.TrimmedSelectedText.StartsWith('@') || state.TrimmedSelectedText.StartsWith('#'));

                string selectedIndexText = selectedIndex.Expression != null ? selectedIndex.Expression.Trim() : string.Empty;
                bool selectedIndexIsEmpty = string.IsNullOrEmpty(selectedIndexText);
                bool selectedIndexIsDynamic = !selectedIndexIsEmpty &&
                    (selectedIndexText.StartsWith('@') || selectedIndexText.StartsWith('#'));

                #region Items Expressions

                // Takes the count from CBItems but reads labels from comboItems by position, so
                // the two lists must line up item for item.
                foreach (GText _ in CBItems)
                {
                    string LabelText = comboItems[itemPosition].Text.Expression;

                    // '@' labels get a tag binding script; the other labels are static text.
                    if (LabelText.StartsWith("@"))
                    {
                        resultExpressionScript += BuildTagScript(LabelText, item, ref index, selectedTextIsDynamic);
                    }
                    else
                    {
                        // Static labels are translated once the page loads; '#' labels and empty
                        // labels get no script.
                        if (!LabelText.StartsWith("#") && LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(LabelText))
                        {
                            languageScript +=
                                "\t\t\t\tdocument.getElementById('opt" + index + item + "').firstChild.textContent = " +
                                LanguageHelper.GetHtmlLanguegeValue(LabelText, true);
                        }
                        // Every non-'@' item advances the index here, whether or not it produced
                        // any script.
                        index++;
                    }
                    itemPosition++;
                }

                #endregion

                // Both the index section and the text section use these names so each can call the
                // other. A call is only emitted when the other expression is bound to a tag.
                string changeIndexFunction = "Expr_" + item + "_ChangeSelectedIndex";
                string changeTextFunction = "Expr_" + item + "_ChangeSelectedText";

                #region Selected index

                if (selectedIndexIsDynamic)
                {
                    string indexExpression = selectedIndex.Expression;
                    if (indexExpression.StartsWith('@') || indexExpression.StartsWith('#'))
                    {
                        string selectedIndexFunction = "Expr_" + item + "_SelectedIndex";
                        ParentDocument.Parse(selectedIndex.Expression, out string selectedIndexData, false, false);

                        // The parsed data is stripped of trailing '$', cut at the first '$' and
                        // split on ';'. For example "Level;3$x$" gives tag "Level" and property
                        // "3"; without a ';' the property defaults to "0".
                        string[] indexParts = selectedIndexData.TrimEnd('$').Split('$')[0].Split(';');
                        string indexTag = indexParts.Length != 0 ? indexParts[0] : "";
                        string indexProperty = indexParts.Length > 1 ? indexParts[1] : "0";

                        // The generated reader returns early while the tag has no value, or when
                        // the current option's text already equals the tag value. Otherwise it
                        // selects the option at that index, but only if the index is in range and
                        // differs from the last one it applied, which is kept in
                        // combo.lastSelectedIndex.
                        resultExpressionScript +=
                            "\n\t\t\tfunction " + selectedIndexFunction + "() \n\t\t\t{\n" +
                            "\t\t\t\tlet combo = document.getElementById('" + item + "');\n" +
                            "\t\t\t\tlet tag = ScriptTagValues[GetKey('" + selectedIndexData.TrimEnd('$') + "')]\n" +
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

                        // When the text is also tag-bound, the new selection is pushed to the text
                        // tag as well.
                        if (selectedTextIsDynamic)
                            resultExpressionScript += "\n\t\t\t\t\t" + changeTextFunction + "();\n";

                        // For '#' expressions the tag name is resolved at run time through
                        // GetTagFromScreenTag; '@' expressions use the parsed name directly.
                        string tagNameScript = "'" + indexTag + "'";
                        if (indexExpression.StartsWith('#'))
                            tagNameScript = "GetTagFromScreenTag(" + tagNameScript + ")";

                        // The reader is registered with AddExpressionToList as 'function$data'.
                        // The writer sends combo.selectedIndex to the tag and property parsed
                        // above.
                        resultExpressionScript +=
                            "\t\t\t\t\t" + item + "_SelectionChanged();\n" +
                            "\t\t\t\t}\n" +
                            "\t\t\t}\n" +
                            "\t\t\tAddExpressionToList('" + selectedIndexFunction + "$" + selectedIndexData.TrimEnd('$') + "'); \n\n" +
                            "\t\t\tfunction " + changeIndexFunction + "() {\n" +
                            "\t\t\t\tlet combo = document.getElementById('" + item + "');\n" +
                            "\t\t\t\tif (combo != undefined) {\n" +
                            "\t\t\t\t\tlet tagName = " + tagNameScript + ";\n" +
                            "\t\t\t\t\tDirectWriteTag(tagName, " + indexProperty + " , combo.selectedIndex);\n" +
                            "\t\t\t\t}\n" +
                            "\t\t\t}\n";
                    }
                }
                else
                {
                    // Static initial selection: a number, or the item that matches the selected text.
                    int initialIndex = -1;
                    // A numeric index takes priority, and a non-numeric index falls through to the
                    // text. For example, index "2" gives 2. An empty index with literal text gives
                    // the position of the matching item, or -1 if no item matches. Any other case
                    // leaves -1, meaning no selection.
                    if (!selectedIndexIsEmpty && int.TryParse(selectedIndexText, out int parsedIndex))
                        initialIndex = parsedIndex;
                    else if (!selectedTextIsEmpty && !selectedTextIsDynamic)
                        initialIndex = comboItems.FindIndex(state.MatchesSelectedText);

                    resultExpressionScript += $"\t\t\t{Name.Text}.comboBox.selectedIndex = {initialIndex};\n";
                }

                // Emitted in every case; it copies the select's value into the edit box when that
                // box exists.
                resultExpressionScript += $"\t\t\tif ({Name.Text}.edit) {Name.Text}.edit.value = {Name.Text}.comboBox.value;\n";

                #endregion

                #region Selected text

                if (selectedTextIsDynamic)
                {
                    string textTag = selectedText.Expression;
                    // If the expression resolves to a known tag, that tag's name replaces the raw
                    // expression, and the '#' tests below are made on this result.
                    ITag tag = TagManager.GetITag(textTag);
                    if (tag != null)
                        textTag = tag.Name.Value.ToString();

                    ParentDocument.Parse(selectedText.Expression, out string selectedTextData, false, false);
                    string selectedTextFunction = "Expr_" + item + "_SelectedText";

                    resultExpressionScript +=
                        "\n\t\t\tfunction " + selectedTextFunction + "() {\n" +
                        "\t\t\t\tlet combo = document.getElementById('" + item + "');\n";

                    // The edit box only exists when input is enabled; its id is the combo name
                    // followed by "Edit".
                    if (InputEnabled.ExpressionBool)
                        resultExpressionScript += "\t\t\tlet comboEdit = document.getElementById('" + item + "Edit');";

                    // For a screen tag the text is only read from the tag value; no option is
                    // selected in this branch.
                    if (textTag.StartsWith("#"))
                    {
                        resultExpressionScript +=
                            "\t\t\t\tlet text = GetTagFromScreenTag('" + FormatScreenTag(textTag.Substring(1)) + "');\n" +
                            "\t\t\t\ttext = ScriptTagValues[GetKey(text)];\n";
                    }
                    else
                    {
                        // For Float tags an option also matches numerically once its first comma
                        // becomes a dot, so a tag value of 1.5 matches an option shown as "1,5".
                        string floatCondition = GetTagType("@" + selectedTextData) == "Float"
                            ? " || text == Number(combo[i].text.replace(',', '.'))"
                            : "";

                        // Options are matched on exact text; if none matches, the selection is
                        // cleared to -1.
                        resultExpressionScript +=
                            "\t\t\t\tlet text = ScriptTagValues[GetKey('" + selectedTextData.TrimEnd('$') + "')].toString();\n" +
                            "\t\t\t\tlet found = false;\n" +
                            "\t\t\t\tfor (let i = 0; i < combo.length; i++) {\n" +
                            "\t\t\t\t\tif (text == combo[i].text" + floatCondition + ") {\n" +
                            "\t\t\t\t\t\tfound = true;\n" +
                            "\t\t\t\t\t\tcombo[i].selected=true;\n" +
                            "\t\t\t\t\t\tbreak;\n" +
                            "\t\t\t\t}\n" +
                            "\t\t\t\t}\n" +
                            "\t\t\t\tif (!found) combo.selectedIndex = -1;";
                    }

                    if (InputEnabled.ExpressionBool)
                        resultExpressionScript += "\n\n\t\t\t\tcomboEdit.value = text;\n";

                    // Pushes the new selection to the index tag when that tag is also bound.
                    if (selectedIndexIsDynamic)
                        resultExpressionScript += "\n\t\t\t\t" + changeIndexFunction + "()";

                    // Every run of the reader ends by calling the control's SelectionChanged
                    // handler, whether or not a match was found.
                    resultExpressionScript +=
                        "\n\t\t\t\t" + item + "_SelectionChanged();\n\n" +
                        "\t\t\t}\n" +
                        "\t\t\tAddExpressionToList('" + selectedTextFunction + "$" + selectedTextData.TrimEnd('$') + "');\n" +
                        "\t\t\tfunction " + changeTextFunction + "()\n" +
                        "\t\t\t{\n" +
                        "\t\t\t\tlet combo = document.getElementById('" + item + "');\n" +
                        "\t\t\t\tlet text = '';\n";

                    if (InputEnabled.ExpressionBool)
                        resultExpressionScript += "\t\t\t\tcomboEdit = document.getElementById('" + item + "Edit');\n";

                    // The writer takes the selected option's text. If nothing is selected, it
                    // takes the edit box text when input is enabled, and an empty string
                    // otherwise.
                    resultExpressionScript +=
                        "\t\t\t\tif(combo.selectedIndex >= 0)\n" +
                        "\t\t\t\t\ttext = combo[combo.selectedIndex].text;\n";

                    if (InputEnabled.ExpressionBool)
                        resultExpressionScript += "\t\t\t\telse\n\t\t\t\t\ttext = comboEdit.value;\n";

                    // Uses the same tag;property split as the index, taken from the first '$'
                    // segment of the parsed text data.
                    string[] writeParts = selectedTextData.TrimEnd('$').Split('$')[0].Split(';');

                    if (textTag.StartsWith("#"))
                    {
                        string screenTag = FormatScreenTag(textTag.Substring(1));
                        resultExpressionScript +=
                            "\n\t\t\t\tWriteScreenTag(GetTagFromScreenTag('" + screenTag + "'), GetScreenTagPropertyInfo('" + screenTag +
                            "'), '" + item + "', 'Value');\n";
                    }
                    else
                    {
                        // The text is written to the tag as a string; the property defaults to 0
                        // when the data has no ';'.
                        resultExpressionScript +=
                            "\t\t\t\tDirectWriteTag(\"" + (writeParts.Length != 0 ? writeParts[0] : "") + "\"," +
                            (writeParts.Length > 1 ? writeParts[1] : "0") + ",text.toString());";
                    }

                    resultExpressionScript += "\n\t\t\t}\n";
                }

                #endregion

                #region Tooltip

                // Tooltips driven by tags use the shared tooltip code. A static tooltip is
                // scripted only for translation, where it is set as the element title on page
                // load.
                if (Tooltip.LogicalExpr != null)
                {
                    if (Tooltip.LogicalExpr.HasTagExpression)
                    {
                        resultExpressionScript += HTMLToolTipCode;
                    }
                    else if (LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(Tooltip.Expression))
                    {
                        languageScript +=
                            "\t\t\t\tdocument.getElementById('" + Name.Text + "').title = " +
                            LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                    }
                }

                #endregion

                #region Dynamic colors

                List<string> dynamicFunctions = new();
                // Background may be null, in which case nothing is appended. Both color calls add
                // the names of functions that must run at load into dynamicFunctions.
                resultExpressionScript += Background?.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "background", ref dynamicFunctions, null, false, "", "", "", "");

                List<string> optionIds = new();
                // Foreground colors also target each option element, using the same 'opt{i}{name}'
                // ids as the item labels.
                for (int optionIndex = 0; optionIndex < CBItems.Count; optionIndex++)
                {
                    optionIds.Add("opt" + optionIndex + Name.Text);
                }
                resultExpressionScript += Foreground.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "color", ref dynamicFunctions, optionIds, false, "", "", "", "");

                #endregion

                // The ready handler is emitted only when it has work to do; translations run
                // first, then the color functions.
                if (dynamicFunctions.Count > 0 || !string.IsNullOrEmpty(languageScript))
                {
                    resultExpressionScript += "\n\t\t\t$(document).ready(function() {\n";

                    if (!string.IsNullOrEmpty(languageScript))
                        resultExpressionScript += languageScript;

                    foreach (string function in dynamicFunctions)
                    {
                        resultExpressionScript += "\t\t\t" + function + "();\n";
                    }

                    // Copies the selected option's text into the edit box at load. This happens
                    // only when the ready handler is emitted at all.
                    if (InputEnabled.ExpressionBool)
                    {
                        resultExpressionScript += "\t\t\t\tvar selIndex = document.getElementById('" + Name.Text + "').selectedIndex;\n";
                        resultExpressionScript += "\t\t\t\tvar newValue = selIndex >= 0 ?  document.getElementById('" + Name.Text + "').options[selIndex].text : '';\n";
                        resultExpressionScript += "\t\t\t\tdocument.getElementById('" + Name.Text + "Edit').value = newValue;\n";
                    }

                    resultExpressionScript += "\t\t\t});\n";
                }

                return resultExpressionScript;
            }
        }

        #endregion
    }
}
