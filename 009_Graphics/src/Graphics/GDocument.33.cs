/*
 * Adds server-update calls after tag assignments in script text, and strips tag-wrapper calls down
 * to their arguments. InjectUpdateTagCode works on one string: it finds assignments with a regular
 * expression, collects the tag keys on the assigned side, and inserts an UpdateTagsInServer(...)
 * line after each such statement. Because the regex matches are taken once, before any insertion,
 * the method tracks how much text it has inserted so it can map each match back into the edited
 * string.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Graphics
{
    public partial class GDocument : Editors.AbstractDocument, Graphics.Objects.ScriptObjects.IGDocumentWrapper, ConfigSuite.Security.IGraphicSecurity, Kernel.Tag.IEventHandler {

        /// <summary>
        /// Unwraps every constructor call first and then every op_Implicit call, replacing each
        /// with its inner argument text. Each search restarts from the beginning, so nested
        /// wrappers are removed too. A loop stops early, leaving the remaining text as is, if no
        /// "(" follows the name or no matching close is found.
        /// </summary>
        private string StripTagWrapperCalls(string code) {
            string result;
            int start;
            int open;
            int close;

            result = code;

            while(result.Contains("new Kernel.Tag.ScriptTagWrapper.ctor")) {
                start = result.IndexOf("new Kernel.Tag.ScriptTagWrapper.ctor");
                if(start < 0)
                    break;

                open = result.IndexOf("(", start);
                if(open < 0)
                    break;

                close = FindMatchingCloseBrace(result, open);
                if(close < 0)
                    break;

                // Keeps only the argument text, so "new Kernel.Tag.ScriptTagWrapper.ctor(x)"
                // becomes "x". The argument ends at the ")" that matches the opening one.
                result = result.Substring(0, start) + result.Substring(open + 1, close - open - 1) + result.Substring(close + 1);
            }

            while(result.Contains("Kernel.Tag.ScriptTagWrapper.op_Implicit")) {
                start = result.IndexOf("Kernel.Tag.ScriptTagWrapper.op_Implicit");
                if(start < 0)
                    break;

                open = result.IndexOf("(", start);
                if(open < 0)
                    break;

                close = FindMatchingCloseBrace(result, open);
                if(close < 0)
                    break;

                result = result.Substring(0, start) + result.Substring(open + 1, close - open - 1) + result.Substring(close + 1);
            }

            return result;
        }

        public string InjectUpdateTagCode(string jsCode, string ident) {
            List<string> tags;
            int i;
            string injectCode = "";
            string js;
            int pos;
            int indexIniCur;
            string original;
            List<int[]> inserted = new List<int[]>();


            // Code without ScriptTagValues comes back exactly as given, without the ident prefix.
            if(!jsCode.Contains("ScriptTagValues"))
                return jsCode;

            tags = new List<string>();

            // The first line gets the same indentation as the inserted lines. Match indexes refer
            // to this prefixed text, and original keeps it unchanged for the newline lookups.
            jsCode = ident + jsCode;
            original = jsCode;

            //----------------------------------------------------------------------------
            //Prima parte: cerco gli assegnamenti in cui sono presenti i tag (es. T1.value.value=T1.value.value+T2.value.value), 
            //aggiungo il codice di UpdateTagsInServer
            foreach(Match match in Kernel.Helpers.RegularExpressions.ScriptTagAssignOperation.Matches(jsCode)) {
                // Shifts the match by every command inserted at or before it. For example, a
                // 30-character command inserted at original position 40 moves a match at 50 to 80.
                indexIniCur = match.Index;
                foreach(int[] ins in inserted)
                    if(ins[0] <= match.Index)
                        indexIniCur += ins[1];
                js = jsCode.Substring(indexIniCur, match.Length);

                var indexAss = js.IndexOf("=");
                List<string> keys = ExtractGetKeyCalls(match.Value);

                for(i = 0; i < keys.Count; ++i) {
                    var pos1 = js.IndexOf(keys[i]);

                    // Only keys first found before "=", on the assigned side, are kept, and each
                    // only once per statement.
                    if(tags.Contains(keys[i]) || pos1 >= indexAss) {
                        continue;
                    }

                    tags.Add(keys[i]);
                }

                // tags is cleared after every statement, so this skips statements that assign no
                // tag.
                if(tags.Count <= 0)
                    continue;

                string command = "\n" + ident + "UpdateTagsInServer(" + String.Join(",", tags.ToArray()) + ");";
                pos = jsCode.IndexOf(match.Value, indexIniCur);

                // The command goes at the end of the matched statement's line, or straight after
                // the match when no newline follows.
                if(jsCode.IndexOf('\n', pos) > -1)
                    jsCode = jsCode.Insert(jsCode.IndexOf('\n', pos), command);
                else
                    jsCode = jsCode.Insert(pos + match.Value.Length, command);

                tags.Clear();

                int origNl = original.IndexOf('\n', match.Index);
                // Stores the position in original coordinates, so later matches, which are also in
                // original coordinates, can be compared with it.
                inserted.Add(new int[] { origNl > -1 ? origNl : match.Index + match.Length, command.Length });

                injectCode += command;
            }

            return jsCode;

        }
    }
}
