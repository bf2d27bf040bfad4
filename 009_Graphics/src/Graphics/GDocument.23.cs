/*
 * Expands a '$'-separated script tag string. Segments containing "ScriptTagValues" have their
 * ';'-separated tag names resolved through TagManager, and each matching tag's last path part is
 * emitted with the segment's trailing ';' suffix. Other segments pass through unchanged, and all
 * parts are rejoined with '$'.
 */
using ConfigSuite.Security;
using Editors;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler

    {
        public static string ParseAddExpressionTagsStatic(string tags)
        {
            string result = string.Empty;
            // Removing trailing '$' first stops Split from yielding an empty final segment.
            tags = tags.TrimEnd('$');
            string[] scriptTagList = tags.Split('$');
            int z;
            string str = "";
            string scriptText;

            for (z = 0; z < scriptTagList.Length; ++z)
            {
                str = scriptTagList[z];

                if (str.Contains("ScriptTagValues"))
                {
                    scriptText = str.Substring(0, str.IndexOf("ScriptTagValues"));

                    // Cuts at the last '[' before the marker, dropping the bracketed part; with no
                    // '[' there, Substring throws.
                    scriptText = scriptText.Substring(0, scriptText.LastIndexOf("["));

                    string[] expressionTagList = scriptText.Split(';');

                    string pattern = "^\\d+";

                    // The suffix runs from the segment's last ';' to its end, including that ';'.
                    string scriptAppendation = str.Substring(str.LastIndexOf(";"));

                    for (int j = 0; j < expressionTagList.Length; j++)
                    {
                        // Strips leading digits, so "12Pump" becomes "Pump".
                        string simpleTag = Regex.Replace(expressionTagList[j], pattern, string.Empty);
                        List<ITag> tagList = TagManager.GetAllITags(simpleTag, null);
                        for (int r = 0; r < tagList.Count; r++)
                        {
                            string itemName = tagList[r].Name.ValueString;
                            // "Area\Pump1" becomes "Area/Pump1", then keeps "Pump1".
                            string newTag = itemName.Replace(@"\", "/");
                            if (newTag.Contains('/'))
                                newTag = newTag.Split('/')[(newTag.Split('/').Length - 1)];

                            // Every expanded tag is followed by '$'; a trailing one is trimmed on return.
                            result += newTag + scriptAppendation + "$";
                        }
                    }
                }
                else
                {
                    // Adds a separator after every segment except the last.
                    result += scriptTagList[z] + (z < scriptTagList.Length - 1 ? "$" : "");
                }
            }

            return result.TrimEnd('$');
        }
    }
}
