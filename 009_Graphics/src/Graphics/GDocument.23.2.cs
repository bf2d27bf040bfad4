/*
 * Rewrites the script text js so that C# collection constructs become JavaScript forms, depending
 * on the structure type. For arrays only js is used: each "new ...Array(...);" or "new ...Array;"
 * becomes a bracket literal. For List or Dictionary, the names of variables of that type are first
 * collected from the C# source cs. Each name's declarations and usages in js are then found with
 * one combined pattern and rewritten in place. After each edit the scan restarts past the edited
 * spot, and IndexOfTopLevelComma limits a list constructor replacement to its own declarator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ConfigSuite.Security;
using Editors;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IEventHandler, IGraphicSecurity
    {
        /// <summary>
        /// cs is only read to collect variable names and is never changed; js comes back unchanged
        /// when nothing matches.
        /// </summary>
        public string ParseDictionariesArraysOrLists(string js, string cs, EnumJSStructureTypes structureType)
        {
            string result = js;
            string typeName = structureType.ToString();

            if (structureType == EnumJSStructureTypes.Array)
            {
                // Matches a constructor such as "new Array(3, 4);" or "new Array;"; any argument
                // list must be word tokens separated by commas.
                Regex regArrays = new Regex(@"(new)\s+\w*(Array)\s*(\(\s*\w+(,\s*\w+)*\s*\))?;");

                MatchCollection arrays = regArrays.Matches(result);
                int arrayIndex = 0;
                Match match = null;

                // The matches are recomputed after every edit, so the loop ends once no
                // constructor is left in result.
                while (arrays.Count > 0)
                {
                    match = arrays[arrayIndex];

                    if (string.IsNullOrEmpty(match.ToString()))
                    {
                        arrayIndex++;
                        continue;
                    }

                    // Example: "x = new Array(3);" becomes "x = new Array[3];" here, then the
                    // indexer pattern finds "new Array[", so the replacement below leaves "x =
                    // [3];".
                    if (match.ToString().Contains("(") && match.ToString().Contains(")"))
                    {
                        Regex regArrayIndexer = new Regex(@"(new)\s+\w*(Array\[)");

                        result = result.Replace(match.ToString(), match.ToString().Replace("(", "[").Replace(")", "]"));

                        match = regArrayIndexer.Match(result);
                    }

                    // Replaces every occurrence of the matched text with "[" (or "[];" for a
                    // constructor without arguments), so identical
                    // constructors elsewhere in the script are rewritten in the same pass.
                    result = result.Replace(match.ToString(), match.ToString().EndsWith(";") ? "[];" : "[");

                    arrays = regArrays.Matches(result);
                }

                return result;
            }

            List<string> vars = new List<string>();

            //Retrieve the variables of the specified structure type from the cs script
            Regex varrgx = new Regex("(" + typeName + "|System.Collections.Generic." + typeName + @")( )*<.*>\s+(\w+(\w*|\d*))\s*(=|;)");

            int searchStart = 0;

            MatchCollection mc = varrgx.Matches(cs, searchStart);

            foreach (Match declaration in mc)
            {
                // Only lists get this extra pass. In "List<int> a = new List<int>(), b = null" the
                // regex yields only a, so each later comma segment holding "=" contributes its
                // left side, here b.
                if (typeName == "List")
                {
                    string statement = cs.Substring(declaration.Index, cs.IndexOf(';', declaration.Index) - declaration.Index);

                    if (statement.Contains(',') && statement.Count(DelegateCache.CharTests.IsListOpenDelimiter) == statement.Count(DelegateCache.CharTests.IsListCloseDelimiter))
                    {
                        string[] buffer = statement.Split(',');

                        for (int i = 1; i < buffer.Length; i++)
                        {
                            if (buffer[i].Contains('='))
                            {
                                vars.Add(buffer[i].Substring(0, buffer[i].IndexOf('=')).Trim());
                            }
                        }
                    }
                }
            }

            // Each round handles only the first match at or after searchStart and then moves
            // searchStart past it, so every declaration is visited once.
            while (mc.Count > 0)
            {
                searchStart = mc[0].Index + mc[0].Length;

                int pos = mc[0].Length - 1;

                if (pos > -1)
                {
                    string name = mc[0].ToString();

                    // Declarations whose delimiter counts differ are skipped. For "List<int> items
                    // =", pos first steps back over "=" and the space to the final "s", then back
                    // to the space before "items", which sets begin and end around the name.
                    if (name.Count(DelegateCache.CharTests.IsOpenDelimiter) == name.Count(DelegateCache.CharTests.IsCloseDelimiter))
                    {
                        while (name[pos] == '=' || name[pos] == ' ' || name[pos] == ';')
                        {
                            pos--;
                        }

                        int end = pos + 1;

                        while (name[pos] != ' ' && name[pos] != '>')
                        {
                            pos--;
                        }

                        int begin = pos + 1;

                        name = name.Substring(begin, end - begin).Trim();

                        // Names already added, for example by the list pass, are not added again.
                        if (!vars.Contains(name) && !name.StartsWith("("))
                        {
                            vars.Add(name);
                        }
                    }
                }

                mc = varrgx.Matches(cs, searchStart);
            }

            foreach (string varName in vars)
            {
                // The alternatives cover a declaration initialized with new or null, a bare
                // declaration, any use as name., name = or name[, and a PHI line naming the
                // variable. Each also appears in the System.Collections.Generic-qualified form.
                Regex regvar = new Regex(string.Format(
                    typeName + @"( )*<.*>( )+{0}( )*=( )*(new( )+" + typeName + @"( )*<.*>( )*(.*)( )*|null);|" +
                    typeName + @"( )*<.*>( )*{0}( )*;|{0}(\.|( )*=|\[).*;?|PHI(.*){0}(.*);|" +
                    @"System.Collections.Generic." + typeName + @"( )*<.*>( )+{0}( )*=( )*(new( )+System.Collections.Generic." + typeName + @"( )*<.*>( )*(.*)( )*|null);|" +
                    @"System.Collections.Generic." + typeName + @"( )*<.*>( )*{0}( )*;|{0}(\.|( )*=|\[).*;?|PHI(.*){0}(.*);",
                    varName));

                // For a Dictionary this yields "new JSDictionary()".
                string newStructure = "new JS" + typeName + "()";

                MatchCollection m2 = regvar.Matches(result);
                int current = 0;

                // current is reset to 0 after each step, and every branch rematches from just past
                // what it handled, so the loop ends when no further usage follows.
                while (m2.Count > 0)
                {
                    Match usage = m2[current];
                    string text = usage.ToString();

                    if (string.IsNullOrEmpty(text))
                    {
                        current++;
                        continue;
                    }

                    if (text.Contains("new System.Collections.Generic." + typeName))
                    {
                        int start = result.IndexOf("new System.Collections.Generic." + typeName, usage.Index);
                        int stop = result.IndexOf(";", start);

                        // For a list declared with other variables, only the constructor up to the
                        // first comma outside brackets is replaced.
                        int comma = typeName == "List" ? IndexOfTopLevelComma(result, start, stop) : -1;
                        if (comma >= 0)
                        {
                            stop = comma;
                        }

                        // string.Replace swaps every copy of this constructor text in result, not
                        // only the one at start.
                        string dt = result.Substring(start, stop - start);

                        result = result.Replace(dt, newStructure);

                        m2 = regvar.Matches(result, result.IndexOf(newStructure, usage.Index) + newStructure.Length);
                    }
                    else if (text.StartsWith("PHI"))
                    {
                        // Example: "PHI(d);" becomes "PHI(d.dicKeys, d.dicValues);" at the first
                        // occurrence of the name in the match. For lists the line stays as it is
                        // and scanning resumes after it.
                        if (structureType == EnumJSStructureTypes.Dictionary)
                        {
                            string ed = string.Format("{0}{1}, {0}{2}", varName, ".dicKeys", ".dicValues");

                            result = result.Remove(usage.Index + text.IndexOf(varName), varName.Length);
                            result = result.Insert(usage.Index + text.IndexOf(varName), ed);

                            m2 = regvar.Matches(result, result.IndexOf(ed, usage.Index) + ed.Length);
                        }
                        else
                        {
                            m2 = regvar.Matches(result, result.IndexOf(text, usage.Index) + text.Length);
                        }
                    }
                    else if (text.Contains(".get_Item$$TKey") || text.Contains(".set_Item$$TKey"))
                    {
                        // Drops the six-character "$$TKey" suffix, so "d.get_Item$$TKey(k)"
                        // becomes "d.get_Item(k)". The restart offset subtracts the same six
                        // characters to account for the shorter text.
                        result = result.Remove(result.IndexOf("$$TKey", usage.Index), 6);

                        m2 = regvar.Matches(result, usage.Index + usage.Length - 6);
                    }
                    else
                    {
                        m2 = regvar.Matches(result, usage.Index + usage.Length);
                    }

                    current = 0;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the index of the first comma in [start, end) that is not nested in &lt;&gt;, (),
        /// [] or {}, or -1 if there is none. In "List&lt;Tuple&lt;int, int&gt;&gt;(), b" the comma
        /// inside the angle brackets is at depth 2 and is skipped, so the comma before b is
        /// returned.
        /// </summary>
        private static int IndexOfTopLevelComma(string text, int start, int end)
        {
            int depth = 0;
            for (int k = start; k < end; k++)
            {
                char c = text[k];
                if (c == '<' || c == '(' || c == '[' || c == '{')
                    depth++;
                else if (c == '>' || c == ')' || c == ']' || c == '}')
                    depth--;
                else if (c == ',' && depth == 0)
                    return k;
            }
            return -1;
        }
    }
}
