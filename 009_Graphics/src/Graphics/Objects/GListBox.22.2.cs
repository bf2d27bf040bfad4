/*
 * Builds the HTML and JavaScript that a list box contributes to a web export. GetHtmlItemsTags
 * emits one option per atomic tag under a tag name, advancing a counter the caller shares by ref.
 * For a DynamicVector it emits a single option, sets m_bIsDynamicTag and records the option id in
 * listDynOpt. HTMLLogics reads that flag and list, so item generation must run first for dynamic
 * options to get their load-time script. GetHtmlExpressionTags writes per-option functions that
 * refresh option text from parsed tag expressions, and CsToJsObjectsList registers the translated
 * SelectionChanged handler that HTMLLogics looks up by the same generated name.
 */
using ConfigSuite.Internationalization;
using Editors;
using Kernel;
using Kernel.Exceptions;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using WPFHelpers;
using WPFHelpers.Compilers;
using Kernel.Tag;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// cont is shared across calls so option ids and values stay unique when several tag names
        /// feed one list; each emitted option advances it by exactly one.
        /// </summary>
        private string GetHtmlItemsTags(string tagName, string objName, ref int cont)
        {
            string str = string.Empty;
            string aux_str = "";

            // Horizontal index 2 adds a right-to-left direction rule to every option's style.
            if (ItemsList.SelectedIndexHorizontal == 2)
            {
                aux_str = " direction: rtl;";
            }

            ITypeString aux_rt = TagManager.GetRuntimeTagFromTagName(tagName);
            List<ITag> _listTags = new List<ITag>();

            if (!(aux_rt is DynamicVector))
            {
                TagManager.GetAllITags(aux_rt, _listTags);

                for (int i = 0; i < _listTags.Count; i++)
                {
                    // Insert at Length - 1 puts aux_str before GetLegendStyle's final character,
                    // keeping it inside the attribute when that character closes the style; the
                    // option value equals cont, matching the id suffix.
                    str += "\t\t\t\t<option id=\"opt" + cont + objName + "\" " + GetLegendStyle.Insert(GetLegendStyle.Length - 1, aux_str) + "value='" + cont + "'>" +
                                "@" + _listTags[i].AtomicName + "</option>\n";
                    cont++;
                }
            }
            else
            {
                // A DynamicVector always yields one option, whatever it holds, showing the
                // vector's own atomic name.
                string option = "\t\t\t\t<option id=\"opt" + cont + objName + "\" " + GetLegendStyle.Insert(GetLegendStyle.Length - 1, aux_str) + "value='" + cont + "'>" +
                            "@" + ((DynamicVector)aux_rt).AtomicName + "</option>\n";

                m_bIsDynamicTag = true;

                // The list is created lazily and only appended to, so ids from repeated calls
                // accumulate.
                if (listDynOpt == null)
                {
                    listDynOpt = new List<string>();
                }

                listDynOpt.Add("opt" + cont.ToString() + objName);

                str += option;
                cont++;
            }

            return str;
        }

        public override string HTMLLogics
        {
            get
            {
                string ret = base.HTMLLogics;

                ret += "\t\t$(document).ready(function() {\n";

                // With e-sign, the change handler stores the new value, reverts the select to
                // lastValue and opens the signature window, which later calls the
                // _SelectionChanged function; without e-sign it is called at once with canWrite
                // true.
                ret += "\t\t\t$('#" + Name.Text + "').change(function()	{\n";

                if (Esign.HasEsign)
                {
                    ret += "\t\t\t\t" + Name.Text + ".nextValue = document.getElementById('" + Name.Text + "').value;\n";
                    ret += "\t\t\t\tdocument.getElementById('" + Name.Text + "').value = " + Name.Text + ".lastValue;\n";
                    ret += "\t\t\t\tShowEsignWindow('" + ParentName + "','" + Name.Text + "', '" + Name.Text + "_SelectionChanged');\n";
                }
                else
                {
                    ret += "\t\t\t\t" + Name.Text + "_SelectionChanged(true);\n";
                }

                ret += "\t\t\t});\n";

                if (Esign.HasEsign)
                {
                    // Recording the value on click gives the change handler the pre-change value
                    // it reverts to.
                    ret += "\t\t\t$('#" + Name.Text + "').click(function()\t{\n";
                    ret += "\t\t\t\t" + Name.Text + ".lastValue = document.getElementById('" + Name.Text + "').value;\n";
                    ret += "\t\t\t});\n";
                }

                ret += "\t\t});\n";

                ret += "\t\tfunction " + Name.Text + "_SelectionChanged(canWrite) { \n";
                ret += "\t\t\tif(canWrite) { \n";

                if (Esign.HasEsign)
                {
                    // After signing permits the write, the value held back in nextValue is
                    // applied.
                    ret += "\t\t\t\tdocument.getElementById('" + Name.Text + "').value = " + Name.Text + ".nextValue\n";
                }

                // The body comes from the function CsToJsObjectsList registered, re-indented to
                // sit inside the canWrite block.
                if (!string.IsNullOrEmpty(SelectionChanged.Code))
                {
                    string jsCode = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(SelectionChanged.FunctionName), false);
                    jsCode = ParentDocument.MakeLeftIdentation(jsCode.TrimStart(), "\t\t\t\t");
                    ret += jsCode;
                }

                // The typeof checks let the call skip expression functions that no expression
                // defined.
                ret += "\t\t\t\tif(typeof Expr_" + Name.Text + "_ChangeSelectedIndex !== 'undefined')\n";
                ret += "\t\t\t\t\tExpr_" + Name.Text + "_ChangeSelectedIndex();\n";

                ret += "\t\t\t\tif(typeof Expr_" + Name.Text + "_ChangeSelectedText !== 'undefined')\n";
                ret += "\t\t\t\t\tExpr_" + Name.Text + "_ChangeSelectedText();\n";

                ret += "\t\t\t}\n\t\t}";

                // On window load each dynamic option is toggled off and on, ReloadDynamic runs
                // while isReloading is true, and the options are toggled off again.
                if (m_bIsDynamicTag)
                {
                    ret += "\t\t\t$(window).load(function(){\n";
                    ret += "\t\t\t\t" + Name.Text + ".isReloading = true;\n";

                    foreach (string dynOpt in listDynOpt)
                    {
                        ret += "\t\t\t\tjQuery(" + dynOpt + ").toggleOption(false);\n";
                        ret += "\t\t\t\tjQuery(" + dynOpt + ").toggleOption(true);\n";
                    }

                    ret += "\t\t\t\t" + Name.Text + ".ReloadDynamic(\"" + Name.Text + "\");\n";

                    foreach (string dynOpt in listDynOpt)
                    {
                        ret += "\t\t\t\tjQuery(" + dynOpt + ").toggleOption(false);\n";
                    }

                    ret += "\t\t\t\t" + Name.Text + ".isReloading = false;\n";

                    ret += "\t\t\t});";
                }

                // Applied once to the whole assembled script rather than to each fragment.
                ret = RemovePHIFunctionPolymorphism(ret);

                return ret;
            }
        }

        public override IList<CsToJsObject> CsToJsObjectsList
        {
            get
            {
                IList<CsToJsObject> list = base.CsToJsObjectsList;

                string code = "";
                string warnings = "";

                if (!string.IsNullOrEmpty(SelectionChanged.Code))
                {
                    // A syntax error is logged and flags the document, but the code is still
                    // parsed and the function still added.
                    if (SelectionChanged.HasError)
                    {
                        AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(new ScriptSyntaxException(string.Format(StringTable.HTMLSave_ExprException, Name.Text, SelectionChanged.DisplayFunctionName, StringTable.HTMLSave_ScriptSyntaxMessage)), ParentDocument);
                        ParentDocument.HasError = true;
                    }
                    code = ParentDocument.Parse(SelectionChanged.Code, out warnings, false, false);

                    // This name is the one HTMLLogics passes to GetJsCodeByFunctionName.
                    list.Add(new CsToJsObject(GenerateCsToJsFunctionName(SelectionChanged.FunctionName), code, true, "void"));
                }

                code = null;
                warnings = null;

                return list;
            }

        }

        /// <summary>
        /// Uses the same counter scheme as GetHtmlItemsTags so function names target the matching
        /// option ids.
        /// </summary>
        private string GetHtmlExpressionTags(string tagName, string objName, ref int count, bool addSelectedText)
        {
            string str = "";
            ITypeString aux_rt = TagManager.GetRuntimeTagFromTagName(tagName);
            List<ITag> _listTags;
            if (!(aux_rt is DynamicVector))
            {
                _listTags = new List<ITag>();

                TagManager.GetAllITags(aux_rt, _listTags);

                for (int i = 0; i < _listTags.Count; i++)
                {
                    string warn = "";

                    string s = _listTags[i].Name.ValueString;
                    // Names containing '/' are shortened with Paths.GetParcialPath before parsing.
                    if (s.Contains("/"))
                    {
                        s = Paths.GetParcialPath(s);
                    }

                    // Wrapping the tag in an assignment lets the parser translate it; the text
                    // after the first '=' with the trailing ';' removed is the translated
                    // expression, so "var a = X;" yields "X".
                    string sIt = "var a = @" + s + ";";

                    string updateFunctionName = "Expr_opt" + count + objName + "_Text";

                    str += "\t\t\tfunction " + updateFunctionName + "()\n\t\t\t{\n";

                    sIt = ParentDocument.Parse(sIt, out warn, false, false).TrimEnd('\n');
                    sIt = sIt.Substring(sIt.IndexOf('=') + 1).Trim().TrimEnd(';');

                    // A '#' in the parser warnings adds a guard against an undefined value.
                    str += (warn.Contains('#') ? "\t\t\t\tif(" + sIt + " != undefined)\n" : "") +
                           "\t\t\t\tdocument.getElementById('opt" + count + objName + "').text = ";

                    // The registered expression name joins the function name and the warnings with
                    // '$'.
                    string expressionName = updateFunctionName + "$" + warn;

                    // With both a translation and warnings, the option shows the live value,
                    // floats rounded to NumberOfDecimals; otherwise it shows a fixed string with
                    // double quotes turned into spaces.
                    if (sIt != string.Empty && warn != string.Empty)
                    {
                        if (GetTagType("@" + _listTags[i].Name.ValueString) == "Float")
                        {
                            sIt = ParseTagFloatHtml(sIt, NumberOfDecimals.Value);
                        }

                        str += sIt + ".toString();\n";
                    }
                    else
                    {
                        str += "\"" + sIt.Replace('"', ' ').Trim() + "\";\n";
                    }

                    // Refreshing a selected option's text also refreshes the list's selected-text
                    // expression.
                    if (addSelectedText)
                    {
                        str += "\t\t\t\tif(document.getElementById('opt" + count + objName + "').selected)\n" +
                               "\t\t\t\t\tExpr_" + objName + "_ChangeSelectedText();\n";
                    }

                    str += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(expressionName) + "');\n";

                    count++;
                }
            }
            else
            {
                // A DynamicVector gets no update function but still consumes one count, matching
                // the single option GetHtmlItemsTags emits for it.
                count++;
            }

            return str;
        }
    }
}
