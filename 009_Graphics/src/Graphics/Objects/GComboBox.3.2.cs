using Editors;
using Kernel;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Interfaces;
using Kernel.Security.Client;
using Kernel.Tag;
using Kernel.Utils;
using Graphics.Controls;
using Graphics.Controls.ExpressionsList;
using Graphics.Models;
using Graphics.Objects.Events;
using Graphics.Objects.Properties;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers.Cloning;
using WPFHelpers.Compilers;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
#if false // repeat of GComboBox.3.cs
        public override string HTMLLogics
        {
            get
            {
                string result = base.HTMLLogics;

                string inputID = Name.Text + "Edit";
                if (InputEnabled.ExpressionBool)
                {
                    result += "\t$('#" + inputID + "').keypress(function(e)\n";
                    result += "\t{\n";
                    result += "\t\tif (e.keyCode == 13 ) {\n";
                    result += "\t\t\tvar tb = document.getElementById('" + inputID + "');\n";
                    ParentDocument.Parse(selectedTextExpr.Expression, out string tagsIDs, false, false);
                    if (!string.IsNullOrEmpty(tagsIDs))
                    {
                        // tagsIDs is split as "name;$id"; only the first tag is written, and a
                        // string without ';' would throw on index 1.
                        string tagName = tagsIDs.Split(';')[0];
                        // The '$' is stripped so the ID is emitted as a bare script literal.
                        string tagID = tagsIDs.Split(';')[1].Replace("$", "");
                        result += "\t\t\tWriteTag(\"" + tagName + "\"," + tagID + ", '" + inputID + "', 'Value');\n \t\t  \n";
                    }
                    // Returning false stops the browser's default Enter handling, such as
                    // submitting a form.
                    result += "\t\t\treturn false;\n";
                    result += "\t\t}\n";
                    result += "\t});\n";
                }
                result += "\t\t$(document).ready(function() {\n\t\t\t$('#" + Name.Text + "').change(function()\t{\n";
                if (Esign.HasEsign)
                {
                    // With e-signature the new choice is parked in nextValue and the control is
                    // put back to lastValue, so nothing changes until the signature window calls
                    // back into _SelectionChanged.
                    result += "\t\t\t\t" + Name.Text + ".nextValue = " + Name.Text + ".comboBox.value;\n";
                    result += "\t\t\t\t" + Name.Text + ".comboBox.value = " + Name.Text + ".lastValue;\n";
                    result += "\t\t\t\tif (" + Name.Text + ".edit) " + Name.Text + ".edit.value = " + Name.Text + ".lastValue == undefined ? '' : " + Name.Text + ".lastValue;\n";
                    result += "\t\t\t\tShowEsignWindow('" + ParentName + "', '" + Name.Text + "', '" + Name.Text + "_SelectionChanged');\n";
                }
                else if (SelectedIndex.IsExpression(SelectedIndex.Expr) || SelectedText.IsExpression(SelectedText.Expr))
                {
                    // The typeof checks let this run when only one of the two expression functions
                    // was generated.
                    result += "\t\t\t\tif(typeof Expr_" + Name.Text + "_ChangeSelectedIndex !== 'undefined')\n\t\t\t\t\tExpr_" + Name.Text + "_ChangeSelectedIndex();\n\t\t\t\tif(typeof Expr_" + Name.Text + "_ChangeSelectedText !== 'undefined')\n\t\t\t\t\tExpr_" + Name.Text + "_ChangeSelectedText();\n";
                }
                else
                {
                    result += "\t\t\t\t" + Name.Text + "_SelectionChanged();\n";
                }
                result += "\t\t\t});\n\t\t});\n";
                if (Esign.HasEsign)
                {
                    // The e-signature window calls this with changed false when the signature is
                    // not given; nextValue then falls back to lastValue and the user logic below
                    // is skipped.
                    result += "\t\tfunction " + Name.Text + "_SelectionChanged(changed) { \n\t\t\tif (!changed) {\n";
                    result += "\t\t\t\t" + Name.Text + ".nextValue = " + Name.Text + ".lastValue;\n";
                    result += "\t\t\t\treturn;\n\t\t\t}\n";
                    // lastValue is only advanced after a confirmed signature, so the next revert
                    // in the change handler goes back to this value.
                    result += "\t\t\t\t" + Name.Text + ".lastValue = " + Name.Text + ".nextValue;\n";
                    result += "\t\t\t\t" + Name.Text + ".comboBox.value = " + Name.Text + ".nextValue;\n";
                    result += "\t\t\t\tif (" + Name.Text + ".edit) " + Name.Text + ".edit.value = " + Name.Text + ".nextValue;\n";
                }
                else
                {
                    result += "\t\tfunction " + Name.Text + "_SelectionChanged() { \n";
                }
                if (!string.IsNullOrEmpty(SelectionChanged.Code))
                {
                    string selectionChangedJS = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(SelectionChanged.FunctionName), false, null);
                    result += ParentDocument.MakeLeftIdentation(selectionChangedJS.TrimStart(), "\t\t\t\t");
                }
                // This closes the _SelectionChanged function opened by either branch above.
                result += "\n\t\t}";
                if (hasDynamicItems)
                {
                    result += "\t\t\t$(window).load(function(){\n";
                    // isReloading stays true for the whole reload and the selected-index and text
                    // re-evaluation, so other script can tell a reload from a user change.
                    result += "\t\t\t\t" + Name.Text + ".isReloading = true;\n";
                    foreach (string o in itemStrings)
                    {
                        // Each option is toggled off then on before ReloadDynamic and off again
                        // afterwards. The reload must stay between the two loops.
                        result += "\t\t\t\tjQuery(" + o + ").toggleOption(false);\n";
                        result += "\t\t\t\tjQuery(" + o + ").toggleOption(true);\n";
                    }
                    result += "\t\t\t\t" + Name.Text + ".ReloadDynamic(\"" + Name.Text + "\");\n";
                    foreach (string o in itemStrings)
                    {
                        result += "\t\t\t\tjQuery(" + o + ").toggleOption(false);\n";
                    }
                    // The selection expressions run again after the reload so the selection
                    // matches the new option list.
                    if (!string.IsNullOrEmpty(SelectedIndex.Expr))
                    {
                        result += "\t\t\t\tExpr_" + Name.Text + "_SelectedIndex();\n";
                    }
                    if (!string.IsNullOrEmpty(SelectedText.Expr))
                    {
                        result += "\t\t\t\tExpr_" + Name.Text + "_SelectedText();\n";
                    }
                    result += "\t\t\t\t" + Name.Text + ".isReloading = false;\n";
                    result += "\t\t\t});";
                }
                // This runs last, over the whole generated text, including the base output.
                result = base.RemovePHIFunctionPolymorphism(result);

                return result;
            }
        }

        public override IList<CsToJsObject> CsToJsObjectsList
        {
            get
            {
                //Bloco para pegar a lista de expressões do selectionChanged
                IList<CsToJsObject> listRes = base.CsToJsObjectsList;

                string runtimeSCScriptJS = "",
                       tagsIDs = "";
                if (!string.IsNullOrEmpty(SelectionChanged.Code))
                {
                    if (SelectionChanged.HasError)
                    {
                        // A syntax error is logged and flags the document, but the code is still
                        // parsed and added, so the save continues.
                        AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(new ScriptSyntaxException(string.Format(ConfigSuite.Internationalization.StringTable.HTMLSave_ExprException, Name.Text, SelectionChanged.DisplayFunctionName, ConfigSuite.Internationalization.StringTable.HTMLSave_ScriptSyntaxMessage)), ParentDocument);
                        ParentDocument.HasError = true;
                    }
                    runtimeSCScriptJS = ParentDocument.Parse(SelectionChanged.Code, out tagsIDs);
                    listRes.Add(new CsToJsObject(GenerateCsToJsFunctionName(SelectionChanged.FunctionName), runtimeSCScriptJS, true, "void"));
                }
                return listRes;
            }
        }
#endif

        private string BuildOptionsScript(string options, string optionsID, ref int cont, bool tagsOnly)
        {
            string runtimeSCScriptJS = "";
            string optionsText = "";
            string expressionName = "", name = "";

            object opTag = Kernel.Tag.TagManager.GetRuntimeTagFromTagName(options);
            List<ITag> res = new List<ITag>();
            if (opTag is DynamicVector)
            {
                // A DynamicVector emits nothing but still uses up one index. Later opt<cont> IDs
                // keep the same numbering as the option elements.
                cont++;
                return runtimeSCScriptJS;
            }
            //Procura por todos os itens dentro do vetor
            TagManager.GetAllITags(opTag as ITypeString, res);
            for (int t = 0; t < res.Count; t++)
            {
                name = res[t].Name.ValueString;
                // Names containing '/' are shortened to their partial path before being put into
                // the expression.
                if (name.Contains("/"))
                    name = Paths.GetParcialPath(name);
                // A temporary assignment lets Parse translate the tag reference. Only the
                // right-hand side is kept below.
                options = "var a = @" + name + ";";
                optionsText = "Expr_opt" + cont + optionsID + "_Text";
                runtimeSCScriptJS += "\t\t\tfunction " + optionsText + "()\n\t\t\t{\n";
                options = ParentDocument.Parse(options, out string tagsIDs).TrimEnd('\n');
                // The text after the first '=' is kept and the trailing ';' dropped. For example,
                // "var a = X;" becomes "X".
                options = options.Substring(options.IndexOf('=') + 1).Trim().TrimEnd(';');
                // A '#' in tagsIDs adds an undefined guard, so the option text is not overwritten
                // before the value arrives.
                runtimeSCScriptJS += (tagsIDs.Contains('#') ? "\t\t\t\tif(" + options + " != undefined)\n" : "") + "\t\t\t\tdocument.getElementById('opt" + cont + optionsID + "').text = ";
                expressionName = optionsText + "$" + tagsIDs;
                if (options == string.Empty || tagsIDs == string.Empty)
                {
                    // With no tag, the text is emitted as a string literal with any double quotes
                    // replaced by spaces.
                    runtimeSCScriptJS += "\"" + options.Replace('"', ' ').Trim() + "\";\n";
                }
                else
                {
                    // Float tags are formatted with the control's NumberOfDecimals before
                    // conversion to text.
                    if (GetTagType("@" + res[t].Name.ValueString) == "Float")
                        options = ParseTagFloatHtml(options, this.NumberOfDecimals.Value);
                    runtimeSCScriptJS += options + ".toString();\n";
                }
                if (InputEnabled.ExpressionBool)
                {
                    // When typing is enabled, the list entry's value and, for the selected option,
                    // the edit box are kept in step with the tag text.
                    runtimeSCScriptJS += "\t\t\t\tdocument.getElementById('opt" + cont + Name.Text + "List').value = " + options + ".toString();\n";
                    runtimeSCScriptJS += "\t\t\t\tif(document.getElementById('opt" + cont + Name.Text + "').selected)\n";
                    runtimeSCScriptJS += "\t\t\t\t\tdocument.getElementById('" + Name.Text + "Edit').value = " + options + ".toString();\n";
                }
                if (tagsOnly)
                {
                    // If the selected option's text changes, the selected-text expression is
                    // re-run.
                    runtimeSCScriptJS += "\t\t\t\tif(document.getElementById('opt" + cont + optionsID + "').selected)\n";
                    runtimeSCScriptJS += "\t\t\t\t\tExpr_" + optionsID + "_ChangeSelectedText();\n";
                }
                // Each generated function is registered with its tag IDs through
                // AddExpressionToList.
                runtimeSCScriptJS += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(expressionName) + "');\n";
                cont++;
            }
            return runtimeSCScriptJS;
        }
    }
}
