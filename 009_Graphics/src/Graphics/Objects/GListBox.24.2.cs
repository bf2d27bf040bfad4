/*
 * Builds the JavaScript that a list box adds to an exported HTML page, starting from the base
 * class output and appending to one string. Items bound with '@' get code from
 * GetHtmlExpressionTags, and plain items get translation lines when languages are enabled. When
 * the selected index or selected text is bound ('@' or '#' prefix), a reader function is
 * registered through AddExpressionToList and a writer function sends the user's choice back.
 * Otherwise the initial selection comes from a literal value. Tooltip and color code follow, and
 * collected translations and color functions run inside a single document-ready handler.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Printing;
using System.Drawing.Imaging;

using Kernel;
using Kernel.Tag;
using Kernel.Logic;

using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Both bound branches use the same name-derived function names, so the index reader can
        /// call the text writer and the text reader can call the index writer.
        /// </summary>
        public override string HTMLExpressions
        {
            get
            {
                SelectedExpressionMatcher matcher = new SelectedExpressionMatcher();
                string name = Name.Text;
                // optionIndex is passed by ref to GetHtmlExpressionTags so the helper can advance
                // it, while itemIndex walks _items in step with LBItems.
                int optionIndex = 0;
                int itemIndex = 0;
                string html = base.HTMLExpressions;
                string languageScript = string.Empty;

                // Check if the selected text is bound to a tag or a screen tag
                matcher.selectedTextExpression = m_exprSelectedText.Expression != null ? m_exprSelectedText.Expression.Trim() : "";
                // An empty expression means nothing is bound, and a '@' or '#' prefix counts as
                // bound. Any other text, such as "Red", is a literal matched against the item
                // texts further down.
                bool bTextEmpty = string.IsNullOrEmpty(matcher.selectedTextExpression);
                bool bTextReadOnly;
                if (bTextEmpty)
                    bTextReadOnly = false;
                else if (matcher.selectedTextExpression.StartsWith('@'))
                    bTextReadOnly = true;
                else
                    bTextReadOnly = matcher.selectedTextExpression.StartsWith('#');

                // Check if the selected index is bound to a tag or a screen tag
                string selectedIndex = m_exprSelectedIndex.Expression != null ? m_exprSelectedIndex.Expression.Trim() : "";
                // The same rule applies to the index: "3" is a literal position, while "@..." or
                // "#..." is bound and gets generated reader and writer functions.
                bool bIndexEmpty = string.IsNullOrEmpty(selectedIndex);
                bool bIndexReadOnly;
                if (bIndexEmpty)
                    bIndexReadOnly = false;
                else if (selectedIndex.StartsWith('@'))
                    bIndexReadOnly = true;
                else
                    bIndexReadOnly = selectedIndex.StartsWith('#');

                // Retrieve the expressions and translations of the items
                foreach (GText item in LBItems)
                {
                    // The text is taken from _items at the loop position, so _items must hold at
                    // least as many entries as LBItems; the loop variable itself is not read.
                    string itemText = _items[itemIndex].Text.Expression;
                    if (itemText.StartsWith("@"))
                    {
                        html += GetHtmlExpressionTags(itemText, name, ref optionIndex, bTextReadOnly);
                    }
                    else
                    {
                        // Only non-empty literal items that do not start with '#' get a
                        // translation line. Every item without '@' still advances optionIndex,
                        // which keeps the 'opt' + index + name element ids aligned.
                        if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(itemText) && !itemText.StartsWith("#"))
                            languageScript += "\t\t\t\tdocument.getElementById('opt" + optionIndex.ToString() + name + "').firstChild.textContent = " + Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(itemText, true);
                        optionIndex++;
                    }
                    itemIndex++;
                }

                string functionChangeSelectedIndex = "Expr_" + name + "_ChangeSelectedIndex";
                string functionChangeSelectedText = "Expr_" + name + "_ChangeSelectedText";

                if (bIndexReadOnly)
                {
                    // A bound index that resolves to a tag gets reader and writer functions.
                    // Otherwise the expression is tried as a plain number.
                    if (TagManager.GetITag(m_exprSelectedIndex.Expression) != null)
                    {
                        string indexTagName;
                        string functionSelectIndex = "Expr_" + name + "_SelectedIndex";
                        ParentDocument.Parse(m_exprSelectedIndex.Expression, out indexTagName, false, false);

                        html += "\n\t\t\tfunction " + functionSelectIndex + "() \n\t\t\t" +
                                "{ \n\t\t\t\tvar listBox = document.getElementById('" + name + "'); \n";
                        // The generated reader exits early if the tag value equals the current
                        // selection, then shifts it by one. For example, a tag value of 2 becomes
                        // 3 and selects listBox[3] if the list has more than 3 entries; otherwise
                        // the selection is cleared to -1.
                        html += "\t\t\t\tvar index = parseInt(ScriptTagValues[GetKey('" + indexTagName.TrimEnd('$') + "')]); \n";
                        html += "\t\t\t\tif (index == " + Name.Text + ".get_SelectedIndex()) return;\n";
                        html += "\t\t\t\t++index; // Offset by one to compensate for empty entry\n";
                        html += "\t\t\t\tif(listBox.length > index && index >= -1)\n";
                        html += "\t\t\t\t\tlistBox[index].selected=true;\n";
                        html += "\t\t\t\telse\n\t\t\t";
                        html += "\t\tlistBox.selectedIndex = -1;";

                        // When the text is also bound, the index reader also calls the text
                        // writer, so the text tag follows an index change.
                        if (bTextReadOnly)
                            html += "\n\t\t\t\t" + functionChangeSelectedText + "();";

                        html += "\n\t\t" + name + "_SelectionChanged(true);\n";
                        // The registration string joins the function name and the trimmed tag name
                        // with '$'.
                        html += "\n\t\t\t}\n\t\t\tAddExpressionToList('" + functionSelectIndex + "$" + indexTagName.TrimEnd('$') + "'); \n";

                        html += "\t\t\tfunction " + functionChangeSelectedIndex + "()\n";
                        // The write target is the part before the first '$', split on ';' into a
                        // tag name and a second field that defaults to "0". For example,
                        // "Motor;3$x" becomes WriteTag("Motor",3,...).
                        string[] indexTagParts = indexTagName.TrimEnd('$').Split('$')[0].Split(';');
                        html += "\t\t\t{\n\t\t\t\tWriteTag(\"" + (indexTagParts.Length != 0 ? indexTagParts[0] : "") + "\"," +
                                (indexTagParts.Length > 1 ? indexTagParts[1] : "0") + ",'" + name + "','SelectedIndex');";
                        html += "\n\t\t\t}";
                    }
                    else
                    {
                        try
                        {
                            // Negative numbers become -1. Text that is not a number throws
                            // FormatException, which is swallowed, so no code is emitted for it.
                            int number = Convert.ToInt32(m_exprSelectedIndex.Expression) >= 0 ? Convert.ToInt32(m_exprSelectedIndex.Expression) : -1;
                            html += "\n\t\t//" + name + " - Selected Index contains a number\n";
                            html += "\t\t$(\"#" + name + "\").prop('selectedIndex', " + number + ")\n";
                        }
                        catch (FormatException)
                        {
                        }
                    }
                }

                // Determine the initially selected entry
                int index = -1;
                // The initial index is set only from literal values, shifted by one like the
                // generated reader: a literal "0" gives 1. If both values are bound or empty, the
                // index stays -1.
                int parsedIndex;
                if (!bIndexEmpty && !bIndexReadOnly && int.TryParse(selectedIndex, out parsedIndex))
                {
                    index = parsedIndex + 1;
                }
                else if (!bTextEmpty && !bTextReadOnly)
                {
                    // The position of the first item matching the literal text is also shifted by
                    // one; if no item matches, the index stays -1.
                    index = _items.FindIndex(matcher.MatchesSelectedExpression);
                    if (index != -1)
                        index++;
                }

                html += $"\t\t\t{Name.Text}.listBox.selectedIndex = {index};\n";

                if (bTextReadOnly)
                {
                    string selectedTextTag = m_exprSelectedText.Expression;
                    // If the expression resolves to a tag, its name replaces the raw expression;
                    // that name decides below between the screen-tag and regular-tag code.
                    ITag readTag = TagManager.GetITag(selectedTextTag);
                    if (readTag != null)
                        selectedTextTag = readTag.Name.Value.ToString();

                    string tagName;
                    ParentDocument.Parse(m_exprSelectedText.Expression, out tagName, false, false);
                    string functionSelectedText = "Expr_" + name + "_SelectedText";

                    html += "\n\t\t\tfunction " + functionSelectedText + "() \n\t\t\t{ \n\t\t\t\tvar combo = document.getElementById('" + name + "');";

                    // Screen tags are resolved in the browser through GetTagFromScreenTag, using
                    // FormatScreenTag applied to the text after '#'.
                    if (selectedTextTag.StartsWith('#'))
                    {
                        html += "\n\t\t\t\tvar text = GetTagFromScreenTag('" + FormatScreenTag(selectedTextTag.Substring(1)) + "');";
                        html += "\n\t\t\t\ttext = ScriptTagValues[GetKey(text)];";
                    }
                    else
                    {
                        html += "\n\t\t\t\tvar text = ScriptTagValues[GetKey('" + tagName.TrimEnd('$') + "')].toString();";
                    }

                    // The reader exits if the selected item already shows the tag text. Otherwise
                    // it selects the first option with equal text, or clears the selection when
                    // none matches.
                    html += "\n\t\t\t\tif(combo.selectedIndex >= 0) {";
                    html += "\n\t\t\t\t\tlet item = combo[combo.selectedIndex];";
                    html += "\n\t\t\t\t\tif(item != undefined) {";
                    html += "\n\t\t\t\t\t\tif(item.text == text)";
                    html += "\n\t\t\t\t\t\t\treturn;";
                    html += "\n\t\t\t\t\t}";
                    html += "\n\t\t\t\t}";
                    html += "\n\t\t\t\tvar found = false; \n\t\t\t\tfor(var cont = 0; cont < combo.length; cont++)\n\t\t\t\t{ \n\t\t\t\t\tif(text == combo[cont].text)";
                    html += "\n\t\t\t\t\t{\n\t\t\t\t\t\tfound = true;\n\t\t\t\t\t\tcombo[cont].selected=true; \n\t\t\t\t\t\tbreak;";
                    html += "\n\t\t\t\t\t}\n" +
"\t\t\t\t} \n" +
"\t\t\t\tif(!found)\n" +
"\t\t\t\t\tcombo.selectedIndex = -1;";

                    // This mirrors the index reader: a tag-bound index is written again after the
                    // text changes the selection.
                    if (bIndexReadOnly && TagManager.GetITag(m_exprSelectedIndex.Expression) != null)
                        html += "\n\t\t\t\t" + functionChangeSelectedIndex + "()";

                    html += "\n\t\t" + name + "_SelectionChanged(true);\n";
                    html += "\n\t\t\t}\n\t\t\tAddExpressionToList('" + functionSelectedText + "$" + tagName.TrimEnd('$') + "');\n";

                    html += "\t\t\tfunction " + functionChangeSelectedText + "()\n";
                    // The writer sends the selected item's text, or an empty string when nothing
                    // is selected.
                    html += "\t\t\t{\n\t\t\t\tvar combo = document.getElementById('" + name + "');\n\t\t\t\tvar text = \"\";\n";
                    html += "\t\t\t\tif(combo.selectedIndex >= 0)\n\t\t\t\t\ttext = combo[combo.selectedIndex].text;\n";

                    // This uses the same '$' and ';' split as the index writer, giving the tag
                    // name and a second field that defaults to "0".
                    string[] textTagParts = tagName.TrimEnd('$').Split('$')[0].Split(';');
                    if (selectedTextTag.StartsWith('#'))
                    {
                        string screenTag = FormatScreenTag(selectedTextTag.Substring(1));
                        html += "\n\t\t\t\tWriteScreenTag(GetTagFromScreenTag('" + screenTag + "'), GetScreenTagPropertyInfo('" + screenTag + "'), '" + name + "', 'Value');\n";
                    }
                    else
                    {
                        html += "\t\t\t\tDirectWriteTag(\"" + (textTagParts.Length != 0 ? textTagParts[0] : "") + "\"," +
                                (textTagParts.Length > 1 ? textTagParts[1] : "0") + ",text.toString());";
                    }

                    html += "\n\t\t\t}\n";
                }

                // Tooltip
                if (Tooltip.LogicalExpr != null)
                {
                    // A tooltip containing a tag expression gets dynamic tooltip code. A static
                    // tooltip only gets a translation line, and only when languages are enabled.
                    if (((ILogicalUnit)Tooltip.LogicalExpr).HasTagExpression)
                        html += HTMLToolTipCode;
                    else if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(Tooltip.Expression))
                        languageScript += "\t\t\t\tdocument.getElementById('" + Name.Text + "').title = " + Kernel.Helpers.LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                }

                // Background and foreground colors
                List<string> parameterList = new List<string>();
                // parameterList is passed by ref to both color helpers; each entry it holds
                // afterwards is called as a function inside the ready handler.
                html += Background.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "background", ref parameterList, null, false, "", "", "", "");

                // One id per item follows the same 'opt' + index + name pattern used for the
                // translation lines, so the foreground helper can address each option.
                List<string> optionIds = new List<string>();
                for (int option = 0; option < LBItems.Count; option++)
                    optionIds.Add("opt" + option + Name.Text);

                html += Foreground.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "color", ref parameterList, optionIds, false, "", "", "", "");

                // The ready handler is emitted only if there are translation lines or color
                // functions to run.
                if (parameterList.Count > 0 || !string.IsNullOrEmpty(languageScript))
                {
                    html += "\n\t\t\t$(document).ready(function() {\n";
                    if (!string.IsNullOrEmpty(languageScript))
                        html += languageScript;
                    foreach (string function in parameterList)
                        html += "\t\t\t" + function + "();\n";
                    html += "\t\t\t});\n";
                }

                return html;
            }
        }
    }
}
