/*
 * Turns a list box into exported HTML and JavaScript: option elements from a tag, jQuery change
 * and click handlers, a SelectionChanged function, the translated script behind it, and per-option
 * text refresh functions. GetHtmlItemsTags sets m_bIsDynamicTag and fills listDynOpt, and
 * HTMLLogics reads both, so the dynamic reload block appears only if items are generated before
 * HTMLLogics is read. GetHtmlItemsTags and GetHtmlExpressionTags each advance a caller-owned
 * counter that numbers option ids as "opt" + count + objName. Their ids match only when both walk
 * the same tag names from the same counter start. CsToJsObjectsList registers the translated
 * SelectionChanged code under the generated name that HTMLLogics later looks up.
 */
using Kernel.Tag;
using Graphics.Objects.Properties;
using System.Collections.Generic;
using Editors;
using ConfigSuite.Internationalization;
using Kernel.Exceptions;
using Kernel.Helpers;
using WPFHelpers.Compilers;
using System;

namespace Graphics.Objects
{
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Public Methods
        /// <summary>
        /// Emits one option line per resolved tag and advances cont by one for each. For example,
        /// cont = 3 and objName "L1" give id "opt3L1" and value '3'.
        /// </summary>
        string GetHtmlItemsTags(string tagName, string objName, ref int cont)
        {
            string txtToReturn = "";
            string style = "";
            // Only when the horizontal selection index is 2 is the rtl direction inserted, just
            // before the last character of GetLegendStyle.
            if (ItemsList.SelectedIndexHorizontal == 2)
                style = " direction: rtl;";

            ITypeString tagToParse = TagManager.GetRuntimeTagFromTagName(tagName);
            var iterTags = new List<ITag>();

            // A DynamicVector yields a single placeholder option with text "@" plus its atomic
            // name. Its id is kept in listDynOpt so HTMLLogics can reload it on page load.
            if (tagToParse is DynamicVector)
            {
                string optionLine = "\t\t\t\t<option id=\"opt" + (cont).ToString() + objName + "\" " + GetLegendStyle.Insert(GetLegendStyle.Length - 1, style) + "value='" + (cont).ToString() + "'>" + "@" + tagToParse.AtomicName + "</option>\n";
                m_bIsDynamicTag = true;
                if (listDynOpt == null)
                    listDynOpt = new List<string>();
                listDynOpt.Add("opt" + (cont).ToString() + objName);
                txtToReturn += optionLine;
                cont++;
            }
            else
            {
                // GetAllITags fills iterTags, and each entry gets its own option. An empty list
                // returns "" and leaves cont unchanged.
                TagManager.GetAllITags(tagToParse, iterTags);
                int j = 0;
                string line;
                while (j < iterTags.Count)
                {
                    line = "\t\t\t\t<option id=\"opt" + (cont).ToString() + objName + "\" " + GetLegendStyle.Insert(GetLegendStyle.Length - 1, style) + "value='" + (cont).ToString() + "'>" + "@" + iterTags[j].AtomicName + "</option>\n";
                    txtToReturn += line;
                    cont++;
                    j = j + 1;
                }
            }
            return txtToReturn;
        }

        public override string HTMLLogics
        {
            get
            {
                string HTMLCode = base.HTMLLogics;

                HTMLCode += "\t\t$(document).ready(function() {\n";
                HTMLCode += "\t\t\t$('#" + Name.Text + "').change(function()\t{\n";
                // With e-sign, the change handler saves the picked value in nextValue, puts
                // lastValue back into the select, and opens the signing window with the
                // _SelectionChanged callback name. The select keeps its old value until signing
                // completes.
                if (Esign.HasEsign)
                {
                    HTMLCode += "\t\t\t\t" + Name.Text + ".nextValue = document.getElementById('" + Name.Text + "').value;\n";
                    HTMLCode += "\t\t\t\tdocument.getElementById('" + Name.Text + "').value = " + Name.Text + ".lastValue;\n";
                    HTMLCode += "\t\t\t\tShowEsignWindow('" + ParentName + "','" + Name.Text + "', '" + Name.Text + "_SelectionChanged');\n";
                }
                else
                    HTMLCode += "\t\t\t\t" + Name.Text + "_SelectionChanged(true);\n";
                HTMLCode += "\t\t\t});\n";

                // The click handler records lastValue before a change happens, so the change
                // handler above has a value to revert to.
                if (Esign.HasEsign)
                {
                    HTMLCode += "\t\t\t$('#" + Name.Text + "').click(function()\t{\n";
                    // set last value
                    HTMLCode += "\t\t\t\t" + Name.Text + ".lastValue = document.getElementById('" + Name.Text + "').value;\n";
                    HTMLCode += "\t\t\t});\n";
                }
                HTMLCode += "\t\t});\n";

                HTMLCode += "\t\tfunction " + Name.Text + "_SelectionChanged(canWrite) { \n";
                HTMLCode += "\t\t\tif(canWrite) { \n";
                // After signing, the value held in nextValue is applied before the script runs.
                if (Esign.HasEsign)
                    HTMLCode += "\t\t\t\tdocument.getElementById('" + Name.Text + "').value = " + Name.Text + ".nextValue\n";

                // Pulls in the JavaScript body that CsToJsObjectsList registered under the same
                // generated function name, indented to this block.
                if (!string.IsNullOrEmpty(SelectionChanged.Code))
                {
                    string expressions_area = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(SelectionChanged.FunctionName), false);
                    HTMLCode += ParentDocument.MakeLeftIdentation(expressions_area.TrimStart(), "\t\t\t\t");
                }

                // The typeof guards make these calls run only when the matching expression
                // functions are defined on the page.
                HTMLCode += "\t\t\t\tif(typeof Expr_" + Name.Text + "_ChangeSelectedIndex !== 'undefined')\n";
                HTMLCode += "\t\t\t\t\tExpr_" + Name.Text + "_ChangeSelectedIndex();\n";

                HTMLCode += "\t\t\t\tif(typeof Expr_" + Name.Text + "_ChangeSelectedText !== 'undefined')\n";
                HTMLCode += "\t\t\t\t\tExpr_" + Name.Text + "_ChangeSelectedText();\n";
                HTMLCode += "\t\t\t}\n\t\t}";

                // listDynOpt is non-null here, because GetHtmlItemsTags sets it together with the
                // flag. On load, each dynamic option is toggled off and on, ReloadDynamic runs,
                // then the options are toggled off again, all while isReloading is true.
                if (m_bIsDynamicTag)
                {
                    HTMLCode += "\t\t\t$(window).load(function(){\n";
                    HTMLCode += "\t\t\t\t" + Name.Text + ".isReloading = true;\n";
                    foreach (var opt in listDynOpt)
                    {
                        HTMLCode += "\t\t\t\tjQuery(" + opt + ").toggleOption(false);\n";
                        HTMLCode += "\t\t\t\tjQuery(" + opt + ").toggleOption(true);\n";
                    }
                    HTMLCode += "\t\t\t\t" + Name.Text + ".ReloadDynamic(\"" + Name.Text + "\");\n";
                    foreach (var opt in listDynOpt)
                    {
                        HTMLCode += "\t\t\t\tjQuery(" + opt + ").toggleOption(false);\n";
                    }

                    HTMLCode += "\t\t\t\t" + Name.Text + ".isReloading = false;\n";
                    HTMLCode += "\t\t\t});";
                }

                HTMLCode = base.RemovePHIFunctionPolymorphism(HTMLCode);
                return HTMLCode;
            }
        }

        /// <summary>
        /// Appends the translated SelectionChanged script as a void function to the base list.
        /// </summary>
        public override IList<CsToJsObject> CsToJsObjectsList
        {
            get
            {
                IList<CsToJsObject> methodsCsToJs = base.CsToJsObjectsList;

                string out_code = "";
                string console_msg = "";

                if (!string.IsNullOrEmpty(SelectionChanged.Code))
                {
                    // A syntax error is logged and marks the document as failed. The code is still
                    // parsed and added.
                    if (SelectionChanged.HasError)
                    {
                        AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(new ScriptSyntaxException(string.Format(StringTable.HTMLSave_ExprException, Name.Text, SelectionChanged.DisplayFunctionName, StringTable.HTMLSave_ScriptSyntaxMessage)), ParentDocument);
                        ParentDocument.HasError = true;
                    }
                    out_code = ParentDocument.Parse(SelectionChanged.Code, out console_msg, false, false);

                    methodsCsToJs.Add(new CsToJsObject(GenerateCsToJsFunctionName(SelectionChanged.FunctionName), out_code, true, "void"));
                }

                out_code = null;
                console_msg = null;

                return methodsCsToJs;
            }
        }

        /// <summary>
        /// Builds one JavaScript function per option that sets the option's text from its tag value
        /// and registers it through AddExpressionToList. For example, count 5 and objName "L1" give
        /// Expr_opt5L1_Text, which updates element opt5L1.
        /// </summary>
        string GetHtmlExpressionTags(string tagName, string objName, ref int count, bool addSelectedText)
        {
            string txtToReturn = "";
            var tagToParse = TagManager.GetRuntimeTagFromTagName(tagName);

            // No function is built for a DynamicVector. The counter still advances by one to stay
            // in step with its single placeholder option.
            if (tagToParse is DynamicVector)
            {
                count++;
            }
            else
            {
                var tagsToParse = new List<ITag>();
                TagManager.GetAllITags(tagToParse, tagsToParse);
                int j = 0;
                while (j < tagsToParse.Count)
                {
                    string console_msg = "";
                    string tagName2 = tagsToParse[j].Name.ValueString;
                    // Names that contain '/' are shortened with Paths.GetParcialPath before
                    // parsing.
                    if (tagName2.Contains('/'))
                        tagName2 = Paths.GetParcialPath(tagName2);
                    string codeToParse = "var a = @" + tagName2 + ";";
                    string funcName = "Expr_opt" + count + objName + "_Text";
                    txtToReturn = txtToReturn + "\t\t\tfunction " + funcName + "()\n\t\t\t{\n";
                    codeToParse = ParentDocument.Parse(codeToParse, out console_msg, false, false).TrimEnd('\n');
                    // Keeps only the right-hand side after the first '='. For example, "var a =
                    // X;" becomes "X".
                    codeToParse = codeToParse.Substring(codeToParse.IndexOf('=') + 1).Trim().TrimEnd(';');
                    // When the parser message contains '#', the assignment is guarded against an
                    // undefined value.
                    txtToReturn = txtToReturn +
                                (console_msg.Contains('#') ? "\t\t\t\tif(" + codeToParse + " != undefined)\n" : "") +
                                "\t\t\t\tdocument.getElementById('opt" + count + objName + "').text = ";
                    // The function name and the parser message, joined by '$', form the entry
                    // registered with AddExpressionToList.
                    string assignStatement = funcName + "$" + console_msg;

                    // If parsing yields nothing or no message, the text becomes a fixed string
                    // literal with its double quotes replaced by spaces.
                    if (codeToParse == string.Empty || console_msg == string.Empty)
                    {
                        txtToReturn = txtToReturn + "\"" + codeToParse.Replace('"', ' ').Trim() + "\";\n";
                    }
                    else
                    {
                        // Float tags are formatted to NumberOfDecimals before the value is
                        // converted to a string.
                        if (GetTagType("@" + tagsToParse[j].Name.ValueString) == "Float")
                            codeToParse = ParseTagFloatHtml(codeToParse, NumberOfDecimals.Value);
                        txtToReturn = txtToReturn + codeToParse + ".toString();\n";
                    }

                    // When addSelectedText is set, the list's selected-text expression is also
                    // refreshed if this option is the selected one.
                    if (addSelectedText)
                    {
                        txtToReturn = txtToReturn + "\t\t\t\tif(document.getElementById('opt" + count + objName + "').selected)\n";
                        txtToReturn = txtToReturn + "\t\t\t\t\tExpr_" + objName + "_ChangeSelectedText();\n";
                    }
                    txtToReturn = txtToReturn + "\t\t\t}\n" +
                                                "\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(assignStatement) + "');\n";
                    j++;
                    count++;
                }
            }

            return txtToReturn;
        }
        #endregion
    }
}
