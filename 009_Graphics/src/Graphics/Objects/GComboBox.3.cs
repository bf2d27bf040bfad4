/*
 * Builds the browser-side JavaScript for a combo box when the graphic is exported to HTML.
 * HTMLLogics assembles jQuery handlers as one string: an Enter-key handler on the edit field that
 * writes the selected-text tag, and a change handler that goes through an e-signature window,
 * through expression hooks, or to the generated SelectionChanged function. It can also add a
 * reload step that runs on window load. CsToJsObjectsList registers the translated
 * SelectionChanged script under the generated name that HTMLLogics passes to
 * GetJsCodeByFunctionName to embed its body. BuildTagScript emits one text-updating function per
 * tag resolved from an expression, advancing an option counter shared through a ref parameter.
 */
using ConfigSuite.Internationalization;
using Editors;
using Graphics.Objects.Properties;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using WPFHelpers.Compilers;

namespace Graphics.Objects
{
    public partial class GComboBox
        : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region HTML Properties & Methods

        public override string HTMLLogics
        {
            get
            {
                string htmlLogics = base.HTMLLogics;

                // The edit field exists only when InputEnabled evaluates true, and its element id
                // is the object name followed by "Edit".
                if (InputEnabled.ExpressionBool)
                {
                    var optionHoverId = Name.Text + "Edit";

                    htmlLogics += string.Concat("\t$('#", optionHoverId, "').keypress(function(e)\n");
                    htmlLogics += "\t{\n";
                    htmlLogics += "\t\tif (e.keyCode == 13 ) {\n";
                    htmlLogics += string.Concat("\t\t\tvar tb = document.getElementById('", optionHoverId, "');\n");

                    string rpnString = "";
                    // Parse hands back an RPN form through its out parameter. Splitting it on ';'
                    // gives the tag name at index 0 and the value at index 1, with every '$'
                    // removed from the value.
                    ParentDocument.Parse(selectedText.Expression, out rpnString, false, false);

                    if (!string.IsNullOrEmpty(rpnString))
                    {
                        string tagName = rpnString.Split(';')[0];
                        string tagValue = rpnString.Split(';')[1].Replace("$", "");

                        htmlLogics += string.Concat("\t\t\tWriteTag(\"", tagName, "\",", tagValue, ", '", optionHoverId, "', 'Value');\n \t\t  \n");
                    }

                    // Returning false from a jQuery handler cancels the default action and stops
                    // propagation, so Enter does not also trigger the browser's own handling.
                    htmlLogics += "\t\t\treturn false;\n";
                    htmlLogics += "\t\t}\n";
                    htmlLogics += "\t});\n";
                }

                #region head

                htmlLogics += string.Concat("\t\t$(document).ready(function() {\n\t\t\t$('#", Name.Text, "').change(function()\t{\n");

                // With an e-signature the change is held back. The picked value is parked in
                // nextValue, and the combo and edit box are reverted to lastValue, or to '' when
                // lastValue is undefined. ShowEsignWindow is then given the name of the
                // _SelectionChanged callback.
                if (Esign.HasEsign)
                {
                    htmlLogics += "\t\t\t\t" + Name.Text + ".nextValue = " + Name.Text + ".comboBox.value;\n";
                    htmlLogics += "\t\t\t\t" + Name.Text + ".comboBox.value = " + Name.Text + ".lastValue;\n";
                    htmlLogics += "\t\t\t\tif (" + Name.Text + ".edit) " + Name.Text + ".edit.value = " + Name.Text + ".lastValue == undefined ? '' : " + Name.Text + ".lastValue;\n";
                    htmlLogics += "\t\t\t\tShowEsignWindow('" + ParentName + "', '" + Name.Text + "', '" + Name.Text + "_SelectionChanged');\n";
                }
                else if (SelectedIndex.IsExpression(SelectedIndex.Expr) || SelectedText.IsExpression(SelectedText.Expr))
                {
                    htmlLogics += "\t\t\t\t" + "if(typeof Expr_" + Name.Text + "_ChangeSelectedIndex !== 'undefined')\n";
                    htmlLogics += "\t\t\t\t\t" + "Expr_" + Name.Text + "_ChangeSelectedIndex();\n";
                    htmlLogics += "\t\t\t\t" + "if(typeof Expr_" + Name.Text + "_ChangeSelectedText !== 'undefined')\n";
                    htmlLogics += "\t\t\t\t\t" + "Expr_" + Name.Text + "_ChangeSelectedText();\n";
                }
                else
                    htmlLogics += "\t\t\t\t" + Name.Text + "_SelectionChanged();\n";

                htmlLogics += "\t\t\t});\n\t\t});\n";

                string ein = "\t\tfunction " + Name.Text + "_SelectionChanged() { \n";

                if (Esign.HasEsign)
                {
                    // The e-signature variant takes a changed flag. When it is false, nextValue is
                    // reset to lastValue and the function returns. When it is true, nextValue is
                    // committed to lastValue, the combo and the edit box before the user script
                    // runs.
                    ein = "\t\tfunction " + Name.Text + "_SelectionChanged(changed) { \n" +
                        "\t\t\tif (!changed) {\n" +
                        "\t\t\t\t" + Name.Text + ".nextValue = " + Name.Text + ".lastValue;\n" +
                        "\t\t\t\treturn;\n" +
                        "\t\t\t}\n" +
                        "\t\t\t\t" + Name.Text + ".lastValue = " + Name.Text + ".nextValue;\n" +
                        "\t\t\t\t" + Name.Text + ".comboBox.value = " + Name.Text + ".nextValue;\n" +
                        "\t\t\t\tif (" + Name.Text + ".edit) " + Name.Text + ".edit.value = " + Name.Text + ".nextValue;\n";
                }

                htmlLogics += ein;

                #endregion

                if (!string.IsNullOrEmpty(SelectionChanged.Code))
                {
                    // The user script body is fetched by the same generated name that
                    // CsToJsObjectsList registers, then re-indented with four tabs to sit inside
                    // the function opened by ein.
                    var selectionChangedContent = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(SelectionChanged.FunctionName), false, null);

                    htmlLogics += ParentDocument.MakeLeftIdentation(selectionChangedContent.TrimStart(), "\t\t\t\t");
                }

                // Closes the _SelectionChanged function that ein opened, whichever variant was
                // used.
                htmlLogics += "\n\t\t}";

                #region tail

                // On window load with dynamic reload, each option is toggled off and on,
                // ReloadDynamic runs, and every option is hidden again. The selected-index
                // expression is then reapplied, or the selected-text one only if no index
                // expression exists. isReloading stays true for the whole sequence.
                if (dynamicReload)
                {
                    htmlLogics += "\t\t\t$(window).load(function(){\n";
                    htmlLogics += string.Concat("\t\t\t\t", Name.Text, ".isReloading = true;\n");

                    foreach (string optionId in optionIds)
                    {
                        htmlLogics += string.Concat("\t\t\t\tjQuery(", optionId, ").toggleOption(false);\n");
                        htmlLogics += string.Concat("\t\t\t\tjQuery(", optionId, ").toggleOption(true);\n");
                    }

                    htmlLogics += "\t\t\t\t" + Name.Text + ".ReloadDynamic(\"" + Name.Text + "\");\n";

                    foreach (string optionId in optionIds)
                        htmlLogics += string.Concat("\t\t\t\tjQuery(", optionId, ").toggleOption(false);\n");

                    if (!string.IsNullOrEmpty(SelectedIndex.Expr))
                        htmlLogics += "\t\t\t\tExpr_" + Name.Text + "_SelectedIndex();\n";
                    else if (!string.IsNullOrEmpty(SelectedText.Expr))
                        htmlLogics += "\t\t\t\tExpr_" + Name.Text + "_SelectedText();\n";

                    htmlLogics += "\t\t\t\t" + Name.Text + ".isReloading = false;\n";
                    htmlLogics += "\t\t\t});";
                }

                // Applied to the complete string, so it also covers the base class output and the
                // embedded user script.
                htmlLogics = RemovePHIFunctionPolymorphism(htmlLogics);

                #endregion

                return htmlLogics;
            }
        }

        public override IList<CsToJsObject> CsToJsObjectsList
        {
            get
            {
                IList<CsToJsObject> csToJsObjects = base.CsToJsObjectsList;

                string cs2js = "";
                string rpnString = "";

                if (!string.IsNullOrEmpty(SelectionChanged.Code))
                {
                    // A syntax error is logged and the document is flagged, but the script is
                    // still translated and registered below.
                    if (SelectionChanged.HasError)
                    {
                        AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(new ScriptSyntaxException(string.Format(ConfigSuite.Internationalization.StringTable.HTMLSave_ExprException, Name.Text, SelectionChanged.DisplayFunctionName, ConfigSuite.Internationalization.StringTable.HTMLSave_ScriptSyntaxMessage)), ParentDocument);
                        ParentDocument.HasError = true;
                    }

                    cs2js = ParentDocument.Parse(SelectionChanged.Code, out rpnString, false, false);

                    // Registered with the flag true and the return type "void", under the name
                    // HTMLLogics uses to pull the body back out.
                    csToJsObjects.Add(new CsToJsObject(GenerateCsToJsFunctionName(SelectionChanged.FunctionName), cs2js, true, "void"));
                }

                return csToJsObjects;
            }
        }

        /// <summary>
        /// optCounter is passed by ref so element ids like opt{n}{objectName} stay unique across
        /// calls. Each resolved tag takes one number, and a DynamicVector takes a single number
        /// while emitting nothing.
        /// </summary>
        private string BuildTagScript(string expr, string objectName, ref int optCounter, bool changeSelectedText)
        {
            string exprValue = "";

            ITypeString tagName = TagManager.GetRuntimeTagFromTagName(expr);

            if (tagName is DynamicVector)
            {
                optCounter++;
                return exprValue;
            }

            var tags = new List<ITag>();
            // Fills the list with every tag reachable from the resolved runtime tag, and one
            // function is emitted per entry.
            TagManager.GetAllITags(tagName, tags);

            for (int tagIndex = 0; tagIndex < tags.Count; tagIndex++)
            {
                string rpnString = "";
                string tagPath = tags[tagIndex].Name.ValueString;

                if (tagPath.Contains("/"))
                    tagPath = Paths.GetParcialPath(tagPath);

                // The tag is wrapped in a one-line C# statement so the shared parser translates
                // it. Only the right-hand side is kept: a result of "var a = X;" becomes "X".
                string exprValString = "var a = @" + tagPath + ";";
                string functionName = string.Concat("Expr_opt", optCounter, objectName, "_Text");

                exprValue = string.Concat(exprValue, "\t\t\tfunction ", functionName, "()\n\t\t\t{\n");

                exprValString = ParentDocument.Parse(exprValString, out rpnString, false, false).TrimEnd('\n');
                exprValString = exprValString.Substring(exprValString.IndexOf('=') + 1).Trim().TrimEnd(';');

                // When the RPN form contains '#', the assignment is guarded so an undefined value
                // does not overwrite the option text.
                exprValue = string.Concat(exprValue, rpnString.Contains('#') ? string.Concat("\t\t\t\tif(", exprValString, " != undefined)\n") : "", "\t\t\t\tdocument.getElementById('opt", optCounter, objectName, "').text = ");

                // The function name and the RPN form are joined with '$' and passed to
                // AddExpressionToList at the end of the function.
                string tagString = string.Concat(functionName, "$", rpnString);

                #region non conditional tags - read

                // If the parse gave nothing usable, the option text is written as a literal
                // string, with every double quote replaced by a space so the JS literal stays
                // valid.
                if (exprValString == string.Empty || rpnString == string.Empty)
                    exprValue = string.Concat(exprValue, "\"", exprValString.Replace('"', ' ').Trim(), "\";\n");
                else
                {
                    // Float tags are formatted to the configured number of decimals before
                    // conversion to a string.
                    if (GetTagType("@" + tags[tagIndex].Name.ValueString) == "Float")
                        exprValString = ParseTagFloatHtml(exprValString, NumberOfDecimals.Value);

                    exprValue = string.Concat(exprValue, exprValString, ".toString();\n");
                }

                #endregion

                #region conditional tags

                // An editable combo also mirrors the value into the matching List element. It
                // copies the value into the edit box only while that option is selected.
                if (InputEnabled.ExpressionBool)
                {
                    exprValue = string.Concat(exprValue, "\t\t\t\tdocument.getElementById('opt", optCounter.ToString(), Name.Text, "List').value = ", exprValString, ".toString();\n");
                    exprValue = string.Concat(exprValue, "\t\t\t\tif(document.getElementById('opt", optCounter.ToString(), Name.Text, "').selected)\n");
                    exprValue = string.Concat(exprValue, "\t\t\t\t\tdocument.getElementById('", Name.Text, "Edit').value = ", exprValString, ".toString();\n");
                }

                // Callers ask for this when the selected text is expression-bound, so a change to
                // the selected option's text fires ChangeSelectedText.
                if (changeSelectedText)
                {
                    exprValue = string.Concat(exprValue, "\t\t\t\tif(document.getElementById('opt", optCounter, objectName, "').selected)\n");
                    exprValue = string.Concat(exprValue, "\t\t\t\t\tExpr_", objectName, "_ChangeSelectedText();\n");
                }

                #endregion

                exprValue = string.Concat(exprValue, "\t\t\t}\n\t\t\tAddExpressionToList('", ParentDocument.ParseAddExpressionTags(tagString), "');\n");

                // Advanced once per emitted tag, so the next tag or the next call gets a fresh
                // option id.
                optCounter++;
            }

            return exprValue;
        }

        #endregion
    }
}
