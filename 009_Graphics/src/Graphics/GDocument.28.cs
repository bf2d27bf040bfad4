/*
 * Rewrites script source held as strings: a private helper adds a label argument to
 * Pritevex.ItemBrowser calls, and a public helper re-indents a block of lines under a fixed
 * prefix. Neither keeps state.
 */
using ConfigSuite.AppUI;
using ConfigSuite.Security;
using DynamicDataDisplay.Charts;
using Editors;
using Graphics.Data;
using Graphics.Data.Services;
using Graphics.GlobalScripting;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using GViewElements.Services;
using Kernel;
using Kernel.Logic;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Policy;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Windows;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, Kernel.Tag.IEventHandler
    {
        /// <summary>
        /// Appends a label argument as the last argument of every PRITEVEX.ITEMBROWSER call, matched
        /// in any letter case. For example, Pritevex.ItemBrowser(a) becomes Pritevex.ItemBrowser(a,
        /// "itemBrowserLabel").
        /// </summary>
        private string AddItemBrowserLabel(string code)
        {
            // Searching an upper-cased copy makes the match ignore letter case.
            var index = code.ToUpper().IndexOf("PRITEVEX.ITEMBROWSER");
            int depth;
            checked
            {
                while (index != -1)
                {
                    var closeIndex = -1;
                    depth = 0;
                    // Depth rises at each "(" and the ")" that brings it back to zero closes the
                    // call, so in Pritevex.ItemBrowser(f(x)) the second ")" is chosen.
                    foreach (Match item in new Regex("[()]").Matches(code, index))
                    {
                        if (item.Value == "(")
                        {
                            depth++;
                        }
                        else
                        {
                            depth--;
                            if (depth == 0)
                            {
                                closeIndex = item.Index;
                                break;
                            }
                        }
                    }

                    // With no balanced closing parenthesis the loop stops and the rest of the text
                    // stays unchanged.
                    if (closeIndex == -1)
                    {
                        break;
                    }

                    code = code.Insert(closeIndex, ", \"itemBrowserLabel\"");

                    // The copy is upper-cased again because the insert shifted the text; searching
                    // from closeIndex begins at the inserted label, which holds no call name.
                    index = code.ToUpper().IndexOf("PRITEVEX.ITEMBROWSER", closeIndex);
                }
                return code;
            }
        }

        /// <summary>
        /// Leading and trailing blank lines are dropped and "\r" removed. For "\r\n\t\tx;\r\n" the
        /// result is "\t\t\tx;" plus Environment.NewLine. Null or empty input comes back unchanged.
        /// </summary>
        public string MakeLeftIdentation(string code, string ident = "\t\t\t")
        {
            if (string.IsNullOrEmpty(code) == true)
            {
                return code;
            }

            var stringBuilder = new StringBuilder();

            string[] split = code.Split('\n');

            int first = 0;
            int last = split.Length - 1;

            while (first < split.Length && (split[first] == "\r" || split[first] == ""))
            {
                first++;
            }

            while (last >= first && (split[last] == "\r" || split[last] == ""))
            {
                last--;
            }

            for (int i = first; i <= last; i++)
            {
                string line = split[i].Replace("\r", "");

                // Only spaces count as blank, so a tab-only line falls through and gets ident
                // alone.
                if (string.IsNullOrEmpty(line.Replace(" ","")))
                {
                    _ = stringBuilder.AppendLine("");
                    continue;
                }

                // Only leading tabs are stripped, so leading spaces stay after the prefix.
                while (line.StartsWith("\t"))
                {
                    line = line.Remove(0, 1);
                }

                _ = stringBuilder.AppendLine(ident + line);
            }

            return stringBuilder.ToString();
        }
    }
}
