/*
 * Generates the JavaScript a web page runs for a user object that shows an HTML template in a
 * frame. HTMLLogics turns each object tag value into a JavaScript fragment and passes all tag
 * names and fragments to InitTemplate once the window loads. It also emits one change handler per
 * @-referenced variable, which pushes recomputed values into the frame through SetScreenTag.
 * HTMLLanguageCode forwards the application language to the same frame when languages are enabled.
 */
using ConfigSuite;using ConfigSuite.AttributeHelper;using Graphics.Objects.Properties;using Kernel;using Kernel.Collections;using Kernel.Helpers;using Kernel.Tag;using Microsoft.Web.WebView2.Wpf;using Newtonsoft.Json;using System.Collections.Generic;
using System.Collections.ObjectModel;using System.ComponentModel;using System.IO;using System.Linq;
using System.Printing;using System.Reflection;using System.Runtime.Serialization;using System.Text.RegularExpressions;using System.Web;
using System.Windows;

namespace Graphics.Objects
{    
    public partial class GUserObject : AbstractGObjectWithActionRotatable, IEventHandler
    {
        #region Overriden Properties

        [Browsable(false)]
        public override string HTMLLogics
        {
            get
            {
                // Without an openable template, neither the base script nor any template script is
                // produced.
                if (CanOpenTemplate() == false)
                {
                    return "";
                }

                string res = base.HTMLLogics + "\n";

                //add file name
                string file_name = TemplateParentInfo.ParentName + ".html";

                res += "\t\t$(window).load(function() {\n";
                res += "\t\t\t$(function()\n";
                res += "\t\t\t{\n";
                res += "\t\t\t\tlet screens = \"issvtemplate\";\n";

                //first, build a list of all the expressions that are being used for this tag
                var dictOfExpr = new Dictionary<string, Dictionary<string, string>>();

                // dictOfExpr maps each expression variable to the tags whose value uses it, paired
                // with that tag's finished value, and feeds the handlers emitted after
                // InitTemplate.
                if (ObjectTags.Items.Count > 0)
                {
                    string res_reset_tags = "";
                    string res_tag_values = "";

                    foreach (ObjectTagItem tag in ObjectTags.Items)
                    {
                        HashSet<string> tag_names = new HashSet<string>();

                        string val = tag.Value.Trim();

                        if (val.StartsWith('@'))
                        {
                            // A value with any operator, bracket, separator or whitespace keeps
                            // its leading @, so the scan below finds it; for example,
                            // @Tank.Level*2 yields the name Tank.Level.
                            if (val.IndexOfAny(new char[] { '+', '-', '*', '/', '(', ')', ';', '\r', '\n', '\t', '!', '<', '>', '=' }) < 0)
                            {
                                val = val.Substring(1);
                            }

                            int pos = val.IndexOf('@');

                            while (pos >= 0)
                            {
                                string expr_var_name = "";

                                int k = pos + 1;

                                // A name runs over letters, digits, underscores and dots, and
                                // stops at the first other character or the end of the value.
                                while (k < val.Length)
                                {
                                    if (!char.IsLetterOrDigit(val[k]))
                                    {
                                        if (val[k] == '_' || val[k] == '.')
                                        {
                                            expr_var_name += val[k];
                                            k++;
                                            continue;
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        expr_var_name += val[k];
                                        k++;
                                    }
                                }

                                if (tag_names.Contains(expr_var_name) == false)
                                {
                                    tag_names.Add(expr_var_name);
                                }

                                pos = val.IndexOf('@', pos + 1);
                            }
                        }
                        else if (val.StartsWith('#'))
                        {
                            // The ${...} placeholder is evaluated in the page because the value
                            // list is written inside a backtick template literal.
                            val = "${GetTagFromScreenTag('" + FormatScreenTag(val.Substring(1)) + "')}";
                        }
                        else
                        {
                            val = "'" + val + "'";
                        }

                        // Already escaped quotes are unescaped first, so each double quote ends up
                        // escaped once and the value fits inside a double-quoted JavaScript
                        // string.
                        val = val.Replace("\\\"", "\"");
                        val = val.Replace("\"", "\\\"");

                        // Longer names go first, so a prefix name such as Tank cannot break
                        // Tank.Level. Each @name becomes a break out of the string that
                        // concatenates ScriptTagValues for the key name;0.
                        foreach (string expr_var_name in tag_names.OrderByDescending(n => n.Length))
                        {
                            val = val.Replace("@" + expr_var_name, string.Format("\" + ScriptTagValues[GetKey(\"{0};0\")] + \"", expr_var_name));
                        }

                        // Every name is substituted before the value is stored for any of them.
                        foreach (string expr_var_name in tag_names)
                        {
                            Dictionary<string, string> dict_object_tags;

                            if (dictOfExpr.TryGetValue(expr_var_name, out dict_object_tags) == false)
                            {
                                dict_object_tags = new Dictionary<string, string>();
                                dictOfExpr.Add(expr_var_name, dict_object_tags);
                            }

                            // For a given variable, only the first value per tag name is kept.
                            if (dict_object_tags.ContainsKey(tag.Name) == false)
                            {
                                dict_object_tags.Add(tag.Name, val);
                            }
                        }

                        // Names and values are appended in the same order, so the two lists line
                        // up by position.
                        res_reset_tags += (res_reset_tags == "" ? "" : "|") + tag.Name;
                        res_tag_values += (res_tag_values == "" ? "" : "|") + val;
                    }

                    res += "\t\t\t\tscreens += `*/*" + res_reset_tags + "`;\n";
                    res += "\t\t\t\tscreens += `*/*" + res_tag_values + "`;\n";
                }

                // Backslashes in the template path become forward slashes for use as a URL.
                res += "\t\t\t\tInitTemplate(\"" + Name.Text + "\", \"" + (ParentDocument.WebRelativePath + "Templates/" + file_name).Replace("\\", "/") + "\", screens);\n";
                res += "\t\t\t})\n";
                res += "\t\t});\n";

                foreach (KeyValuePair<string, Dictionary<string, string>> kvp in dictOfExpr)
                {
                    string function_name = "Expr_" + Name.Text + "_" + kvp.Key.Replace(".","_") + "_Changed";
                    // Removing everything outside letters, digits and underscore keeps the name a
                    // valid identifier; for example, object Pump1 and variable Tank.Level give
                    // Expr_Pump1_Tank_Level_Changed.
                    function_name = Regex.Replace(function_name, "[^a-zA-Z0-9_]+", "");

                    res += "\t\tAddExpressionToList(\"" + function_name + "$" + kvp.Key + ";0\");\n";

                    res += "\t\tfunction " + function_name + "() {\n";

                    // The handler finds the element with the object name plus Frame, and does
                    // nothing until that frame exposes SetScreenTag.
                    res += "\t\t\tvar oWindow = $('#' + '" + Name.Text + "' +'Frame')[0].contentWindow;\n";
                    res += "\t\t\tif(oWindow !== null && oWindow !== undefined && oWindow[\"SetScreenTag\"] !== undefined) {\n";
                    foreach (KeyValuePair<string, string> kvpValues in kvp.Value)
                    {
                        res += "\t\t\t\toWindow[\"SetScreenTag\"](\"" + kvpValues.Key + "\", \"" + kvpValues.Value + "\", true, false);\n";
                    }
                    res += "\t\t\t}\n";
                    res += "\t\t}\n";
                }

                return res;
            }
        }

        public override string HTMLLanguageCode
        {
            get
            {
                string script = "";
                string id = Name.Text;

                // The call is emitted only when languages are enabled, and runs only if the frame
                // defines SetLanguage.
                if (LanguageHelper.IsLanguageEnabled)
                {
                    script += "\t\t\t\tif(" + id + "Frame['SetLanguage'] != undefined)\n";
                    script += "\t\t\t\t\t" + id + "Frame['SetLanguage'](AppLanguage);\n";
                }
                return script;

            }
        }

        #endregion
    }
}
