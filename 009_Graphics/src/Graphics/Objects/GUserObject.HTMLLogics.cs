/*
 * Generates the JavaScript for a frame that hosts a template page. HTMLLogics first emits a
 * window-load handler: it joins the object's tag names and their rewritten values into a `screens`
 * string and passes that string to InitTemplate. It then emits one change function for each screen
 * tag found inside those values. The hTags map, filled while the tags are scanned, links the two
 * stages: it maps each screen tag to the tag names whose expressions use it. HTMLLanguageCode adds
 * a SetLanguage call into the frame when languages are enabled.
 */
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Graphics.Templates;
using ICSharpCode.AvalonEdit;
using Kernel;
using Kernel.Extensions;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace Graphics.Objects
    {
    public partial class GUserObject
        {
        /// <summary>
        /// Hidden from property grids; the value is generated, not edited.
        /// </summary>
        [Browsable(false)]
        public override string HTMLLogics
        {
            get
            {
                //Generate the template's init code
                Dictionary<string, Dictionary<string, string>> hTags;
                HashSet<string> hScreenTags;
                string lcLogics, lcTagNames, lcTagValues, lcTag, lcUniqueID, lcTemplateFile, lcFunctionName;
                // Splices a screen tag's live value into a JavaScript string: it closes the
                // string, concatenates the ScriptTagValues entry keyed "name;0" and reopens the
                // string.
                string lcTagValueFormat = "\" + ScriptTagValues[GetKey(\"{0};0\")] + \"";
                int lnIndex, lnCharIndex;

                // When the template cannot be opened, even the base class logics are left out.
                if (!CanOpenTemplate()) return "";

                lcLogics = base.HTMLLogics + "\n";

                lcTemplateFile = TemplateParentInfo.ParentName + ".html";
                lcLogics +=
                    $"\t\t$(window).load(function() {{\n" +
                    $"\t\t\t$(function()\n" +
                    $"\t\t\t{{\n" +
                    $"\t\t\t\tlet screens = \"issvtemplate\";\n";

                hTags = new Dictionary<string, Dictionary<string, string>>();

                if (ObjectTags.Items.Count > 0)
                    {
                    lcTagNames = "";
                    lcTagValues = "";

                    //Get all the frame's tags
                    foreach (ObjectTagItem lcItem in ObjectTags.Items)
                        {
                        hScreenTags = new HashSet<string>();
                        // Tag values come in three forms: '@' expressions that reference screen
                        // tags, '#' references resolved through GetTagFromScreenTag, and plain
                        // text quoted as a literal.
                        lcTag = lcItem.Value.Trim();

                        //Screen tag
                        if (lcTag.StartsWith('@'))
                            {
                            //A single screen tag without operators
                            if (lcTag.IndexOfAny(new char[] { '+', '-', '*', '/', '(', ')', ';', '\r', '\n', '\t', '!', '<', '>', '=' }) < 0)
                                lcTag = lcTag.Substring(1);

                            // Each '@' starts a name made of letters, digits, '_' or '.'; for
                            // example, "@Pump.Speed*2" yields "Pump.Speed". A bare '@' adds an
                            // empty name.
                            for (lnIndex = lcTag.IndexOf('@'); lnIndex >= 0; lnIndex = lcTag.IndexOf('@', lnIndex + 1))
                                {
                                lcUniqueID = "";

                                //Read the name of the screen tag
                                for (lnCharIndex = lnIndex + 1; lnCharIndex < lcTag.Length && (char.IsLetterOrDigit(lcTag[lnCharIndex]) || lcTag[lnCharIndex] == '_' || lcTag[lnCharIndex] == '.'); lnCharIndex++)
                                    lcUniqueID += lcTag[lnCharIndex];

                                hScreenTags.Add(lcUniqueID);
                                }
                            }
                        else if (lcTag.StartsWith('#'))
                            lcTag = "${GetTagFromScreenTag('" + FormatScreenTag(lcTag.Substring(1)) + "')}";
                        else
                            lcTag = "'" + lcTag + "'";

                        // Unescaping before escaping leaves every quote as exactly one \" in the
                        // generated string literal.
                        lcTag = lcTag.Replace("\\\"", "\"");
                        lcTag = lcTag.Replace("\"", "\\\"");

                        foreach (string lcScreenTag in hScreenTags)
                            {
                            // This runs after escaping, so the format's quotes stay raw and split
                            // the literal as intended. The lookahead stops "@Pump" from matching
                            // inside "@Pump.Speed". '$' is doubled because Regex treats it as
                            // special in replacements.
                            lcTag = Regex.Replace(lcTag, "@" + Regex.Escape(lcScreenTag) + "(?![\\w.])", string.Format(lcTagValueFormat, lcScreenTag).Replace("$", "$$"));
                            }

                        foreach (string lcScreenTag in hScreenTags)
                            {
                            //Screen tag key not found
                            if (!hTags.TryGetValue(lcScreenTag, out var lcTags))
                                {
                                lcTags = new Dictionary<string, string>();

                                hTags.Add(lcScreenTag, lcTags);
                                }

                            // If a tag name repeats, only its first expression is kept for each
                            // screen tag.
                            if (!lcTags.ContainsKey(lcItem.Name))
                                lcTags.Add(lcItem.Name, lcTag);
                            }

                        lcTagNames += (lcTagNames == "" ? "" : "|") + lcItem.Name;
                        lcTagValues += (lcTagValues == "" ? "" : "|") + lcTag;
                        }

                    lcLogics +=
                        $"\t\t\t\tscreens += `*/*{lcTagNames}`;\n" +
                        $"\t\t\t\tscreens += `*/*{lcTagValues}`;\n";
                    }

                lcLogics +=
                    $"\t\t\t\tInitTemplate(\"{Name.Text}\", \"{(ParentDocument.WebRelativePath + "Templates/" + lcTemplateFile).Replace("\\", "/")}\", screens);\n" +
                    $"\t\t\t}})\n" +
                    $"\t\t}});\n";

                //One change handler for every screen tag used by the frame
                foreach (KeyValuePair<string, Dictionary<string, string>> lcScreen in hTags)
                    {
                    // Dots become underscores, and any other character that is not allowed in an
                    // identifier is removed, so the result is a valid JavaScript function name.
                    lcFunctionName = Regex.Replace($"Expr_{Name.Text}_{lcScreen.Key.Replace(".", "_")}_Changed", "[^a-zA-Z0-9_]+", "");

                    lcLogics +=
                        $"\t\tAddExpressionToList(\"{lcFunctionName}${lcScreen.Key};0\");\n" +
                        $"\t\tfunction {lcFunctionName}() {{\n" +
                        $"\t\t\tvar oWindow = $('#' + '{Name.Text}' +'Frame')[0].contentWindow;\n" +
                        $"\t\t\tif(oWindow !== null && oWindow !== undefined && oWindow[\"SetScreenTag\"] !== undefined) {{\n";

                    // Pushes each dependent tag's expression into the frame's window. The window
                    // is reached through the element id "<Name>Frame".
                    foreach (KeyValuePair<string, string> lcTagToSubstitute in lcScreen.Value)
                        lcLogics +=
                            $"\t\t\t\toWindow[\"SetScreenTag\"](\"{lcTagToSubstitute.Key}\", \"{lcTagToSubstitute.Value}\", true, false);\n";

                    lcLogics +=
                        $"\t\t\t}}\n" +
                        $"\t\t}}\n";
                    }

                return lcLogics;
                }
            }

        public override string HTMLLanguageCode
        {
            get
            {
                string lcCode = "";

                // Returns an empty string when language support is off.
                if (LanguageHelper.IsLanguageEnabled)
                {
                    string frameName = Name.Text;
                    lcCode =
                        $"\t\t\t\tif({frameName}Frame['SetLanguage'] != undefined)\n" +
                        $"\t\t\t\t\t{frameName}Frame['SetLanguage'](AppLanguage);\n"
                        ;
                }

                return lcCode;
            }
        }
        }
    }
