/*
 * Rewrites script text before it runs: one method adds an UpdateTagsInServer(...) call after each
 * line that assigns to tag keys, and the other wraps the one-statement bodies of control headers
 * in braces. Both work line by line on plain strings, using regex matches and index arithmetic
 * rather than a parser. Neither keeps state between calls. InjectUpdateTagCode returns code
 * without "ScriptTagValues" unchanged, and InjectBracesCode turns null or empty input into an
 * empty string.
 */
using ConfigSuite;
using ConfigSuite.Security;
using DynamicDataDisplay.Opc;
using Editors;
using Graphics.Dialogs.Toolbox;
using Graphics.Managed;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.ComponentsConfigurators;
using Graphics.Objects.Drawing;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        public string InjectUpdateTagCode(string jsCode, string ident)
        {
    if (!jsCode.Contains("ScriptTagValues")) return jsCode;
    var tagsAlreadyAdded = new List<string>();
    // Prepending ident indents the first line the same way as the inserted calls.
    var initialCode = string.Concat(ident, jsCode);
    var finalCode = "";
    // Matches are taken once from the unedited text, so their indexes refer to originalCode, not
    // to initialCode as it grows.
    var matches = Kernel.Helpers.RegularExpressions.ScriptTagAssignOperation.Matches(initialCode);
    var originalCode = initialCode;
    var inserted = new List<int[]>();

    foreach (Match match in matches)
    {
        // Only the calls inserted at or before this match shift it; one put at the end of this
        // same line does not.
        var beginIdx = match.Index;
        // Example: a call of length 30 recorded at original line end 20 moves a match at original
        // index 25 to 55, while a match at index 10 stays at 10.
        foreach (var ins in inserted)
            if (ins[0] <= match.Index) beginIdx += ins[1];
        var begin = initialCode.Substring(beginIdx, match.Length);
        // The first '=' in the match splits it, and key calls found before it are the assignment
        // targets.
        var posIdx = begin.IndexOf("=");
        var slices = FindGetKeyCalls(match.Value);

        for (var i = 0; i < slices.Count; i++)
        {
            var idx = begin.IndexOf(slices[i]);
            // A key is collected once per match, and only when it lies left of the '='.
            if (tagsAlreadyAdded.Contains(slices[i])) continue;
            if (idx < posIdx) tagsAlreadyAdded.Add(slices[i]);
        }

        if (tagsAlreadyAdded.Count <= 0) continue;
        // The leading newline puts the call on its own line with the same ident, listing every
        // collected key.
        finalCode = string.Concat("\n",ident, "UpdateTagsInServer(", string.Join(",", tagsAlreadyAdded.ToArray()), ");");
        var insertionPointStart = initialCode.IndexOf(match.Value, beginIdx);
        // The call goes just before the newline that ends the match's line, so it follows the
        // whole statement line; on the last line it goes right after the match.
        if (initialCode.IndexOf('\n', insertionPointStart) > -1)
        {
            initialCode = initialCode.Insert(initialCode.IndexOf('\n', insertionPointStart), finalCode);
        }
        else
        {
            initialCode = initialCode.Insert(insertionPointStart + match.Value.Length, finalCode);
        }

        // Cleared so the next match builds its own list.
        tagsAlreadyAdded.Clear();
        // Records the insertion point in original coordinates (line end, or match end on the last
        // line) and the number of characters added.
        var lineEnd = originalCode.IndexOf('\n', match.Index);
        inserted.Add(new[] { lineEnd > -1 ? lineEnd : match.Index + match.Length, finalCode.Length });
    }

    return initialCode;
        }

        public string InjectBracesCode(string jsCode)
        {
            // A header is a keyword followed by a parenthesised part on the same line; else, and
            // do or try without parentheses, never match.
            var rgx = new Regex("(if|switch|case|while|do|for|foreach|try|catch|finally|lock)((\\s\\()|\\()[^\\n]*\\)");
            var sb = new StringBuilder();
            var lines = string.IsNullOrEmpty(jsCode) ? new string[0] : jsCode.Split('\n');
            // add means the previous line was a header without '{', so this line is its body;
            // bracesProcessed false means an auto-opened brace is still open.
            var add = false;
            var bracesProcessed = true;
            var isLastLine = false;
            var nestedTabs = 0;
            // nestedTabs counts every auto-opened brace still open; nestedChain counts those of the
            // current run of nested one-statement bodies, which all end at the same line.
            var nestedChain = 0;

            // One extra pass past the last line runs only while a brace is open, and it
            // reprocesses the last line with isLastLine set.
            for (var i = 0; i <= lines.Length; i++)
            {
                string line;
                if (i == lines.Length)
                {
                    if (bracesProcessed) continue;
                    line = lines[i - 1];
                    isLastLine = true;
                }
                else
                {
                    line = lines[i];
                }

                var matches = rgx.Matches(line);

                // A body line without '{' gets an opening brace. Example: "if (x)", "y=1", "z=2"
                // becomes "if (x)\n{\ny=1\n}\nz=2\n", with the brace closed before the next plain
                // line.
                if (add && !line.Contains("{"))
                {
                    sb.Append(line.Insert(0, "{\n"));
                    // If the body is itself a header, the following line is its body too, which
                    // extends the nested chain.
                    add = matches.Count > 0;
                    bracesProcessed = false;
                    nestedTabs++;
                    nestedChain++;
                }
                else if (add)
                {
                    // The body opens its own brace, so it is copied as is and the chain ends.
                    sb.Append(string.Concat(line, "\n"));
                    add = false;
                    bracesProcessed = true;
                    nestedChain = 0;
                }
                else if (matches.Count > 0)
                {
                    if (bracesProcessed)
                    {
                        sb.Append(string.Concat(line, "\n"));
                    }
                    else
                    {
                        // A new header ends the auto-opened blocks of the lines before, so their
                        // braces are closed ahead of the header.
                        sb.Append(line.Insert(0, string.Concat(Enumerable.Repeat("\n}\n", nestedChain))));
                        nestedTabs -= nestedChain;
                        nestedChain = 0;
                        // A header with its own '{' needs no auto brace; the newline separates it
                        // from the following line.
                        if (line.Contains("{"))
                        {
                            sb.Append("\n");
                            bracesProcessed = true;
                        }
                    }
                    add = !line.Contains("{");
                }
                else if (line.Contains("}"))
                {
                    if (!bracesProcessed)
                    {
                        // A '}' line closes the open chain after itself.
                        line = line.Insert(line.Length, string.Concat(Enumerable.Repeat("\n}\n", nestedChain)));
                        nestedTabs -= nestedChain;
                        nestedChain = 0;
                    }
                    bracesProcessed = true;
                    sb.Append(string.Concat(line, "\n"));
                }
                else if (line.Contains("else"))
                {
                    if (bracesProcessed)
                    {
                        sb.Append(string.Concat(line, "\n"));
                    }
                    else
                    {
                        // An else after an auto-opened body closes one brace before it.
                        sb.Append(line.Insert(0, "\n}\n"));
                        bracesProcessed = true;
                        add = !line.Contains("{");
                        if (!add)
                        {
                            sb.Append("\n");
                        }
                        nestedTabs--;
                        // An else with its own '{' starts a block; one without continues the run.
                        nestedChain = add ? nestedChain - 1 : 0;
                    }
                }
                else if (bracesProcessed)
                {
                    sb.Append(string.Concat(line, "\n"));
                }
                else if (!isLastLine)
                {
                    // The first plain line after an auto-opened body closes the whole chain before
                    // itself.
                    sb.Append(line.Insert(0, string.Concat(Enumerable.Repeat("\n}\n", nestedChain))));
                    sb.Append("\n");
                    nestedTabs -= nestedChain;
                    nestedChain = 0;
                    bracesProcessed = true;
                }
                else
                {
                    // On the final pass the closing brace goes after the last occurrence of the
                    // last line in the output; if it is not found, the text stays as it is.
                    var text = sb.ToString();
                    var lastIdx = text.LastIndexOf(line, StringComparison.Ordinal);
                    sb = new StringBuilder(lastIdx < 0 ? text : text.Insert(lastIdx + line.Length, "\n}\n"));
                    bracesProcessed = true;
                    nestedTabs--;
                }
            }

            // Any brace still counted as open is closed at the end of the text.
            while (nestedTabs > 0)
            {
                sb.Append("\n}\n");
                nestedTabs--;
            }

            jsCode = sb.ToString();
            return jsCode;
        }
    }
}
