/*
 * Translates one line of script expression into executable code in which each tag reference
 * becomes a `ViewerTagManager.GetTagProperty("...;index", true)` lookup followed by a value
 * accessor. `ParseLine` does the work. It sanitises the line, walks every tag with a tag
 * enumerator and has `GetTagCall` build the call text for it. Index expressions are parsed
 * recursively, and the finished call is spliced back into the line. After tags, quoted text is
 * restored and screen-tag calls from the `GScreenTagExprCallEvent` handler are substituted.
 * Indexes that name variables are appended to the shared parameter lists and to
 * `m_dLinesToUpdateEvents` under the current line. `ParseLineEvent` gets the last word on the
 * text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Tag;
using RuntimeConfiguration = ConfigSuite.RuntimeConfiguration.Program;

namespace Kernel.Logic
{
    /// <summary>
    /// The G Logical Unit class
    /// </summary>
    [DataContract(Namespace = "Kernel.Logic", Name = "GLogicalUnit")]
    public class GLogicalUnit : LogicalUnit
    {
        /// <summary>
        /// Starts empty and is overwritten by both constructors with the caller's value.
        /// </summary>
        private string m_sParentObjectName = String.Empty;

        #region events

        // ReSharper disable once InconsistentNaming
        public event ParseLineHandler? ParseLineEvent;

        // ReSharper disable once InconsistentNaming
        public event ScreenTagExprCallHandler? GScreenTagExprCallEvent;

        #endregion

        /// <summary>
        /// Name of the parent object.
        /// </summary>
        /// <value>
        /// The name of the parent object.
        /// </value>
        public string ParentObjectName
        {
            get { return m_sParentObjectName; }
            set { m_sParentObjectName = value; }
        }

        #region register and cleanup delegates

        /// <summary>
        /// Registers the screen tag expr call.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public override void RegisterScreenTagExprCall(ScreenTagExprCallHandler handler)
        {
            // When subscribers already exist, any delegate with the same method is removed first,
            // so registering the same handler repeatedly leaves only one copy subscribed.
            if (GScreenTagExprCallEvent == null)
            {
                GScreenTagExprCallEvent += handler;
            }
            else
            {
                UnregisterScreenTagExprCall(handler);
                GScreenTagExprCallEvent += handler;
            }
        }

        /// <summary>
        /// Unregisters the screen tag expr call.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public override void UnregisterScreenTagExprCall(ScreenTagExprCallHandler handler)
        {
            if (GScreenTagExprCallEvent != null)
            {
                // `GetInvocationList` returns an array snapshot, so unsubscribing inside the loop
                // does not disturb the iteration.
                var ls = GScreenTagExprCallEvent.GetInvocationList();

                for (int i = 0; i < ls.Length; i++)
                {
                    Delegate del = ls[i];
                    // Matching compares only `Method`, not `Target`, so a delegate for the same
                    // method bound to a different instance is removed as well.
                    if (del.Method == handler.Method)
                    {
                        GScreenTagExprCallEvent -= (ScreenTagExprCallHandler)del;
                    }
                }
            }
            return;
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="GLogicalUnit" /> class.
        /// </summary>
        public GLogicalUnit(string parentObjectName)
            : base()
        {
            this.m_sParentObjectName = parentObjectName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GLogicalUnit" /> class.
        /// </summary>
        /// <param name="parentObjectName">The name of the parent object.</param>
        /// <param name="serviceName">The name of the service.</param>
        /// <param name="isGuid">if set to <c>true</c> [is unique identifier].</param>
        public GLogicalUnit(string parentObjectName, string serviceName, bool isGuid = true)
            : base(serviceName, isGuid)
        {
            this.m_sParentObjectName = parentObjectName;
        }

        /// <summary>
        /// Gets the tag call.
        /// </summary>
        /// <param name="tagStr">The tag string.</param>
        /// <param name="sb">The builder that receives the call.</param>
        protected override void GetTagCall(ITagItem tagStr, StringBuilder sb)
        {
            // An empty builder means this is the first link of a tag chain, so the lookup call is
            // opened. The string literal is left open on purpose: `ParseLine` appends indexes and
            // members and closes it with `;<index>", true)`.
            if (sb.Length == 0)
            {
                // In the viewer the full tag text is used with one leading '@' stripped. Otherwise
                // only the main tag name is formatted into the call.
                if (ConfigSuite.RuntimeConfiguration.Program.IsViewer)
                {
                    string _sTagItem = tagStr.Tag;
                    if (_sTagItem.StartsWith('@'))
                    {
                        _sTagItem = _sTagItem.Substring(1);
                    }
                    sb.Append(string.Format("ViewerTagManager.GetTagProperty(\"{0}", ServiceCommonTypes.Tags.TagKey.FormatTagName(_sTagItem)));
                }
                else
                {
                    sb.Append(string.Format("ViewerTagManager.GetTagProperty(\"{0}", ServiceCommonTypes.Tags.TagKey.FormatTagName(tagStr.MainTag)));
                }
            }
            else
            {
                // Later links of the chain are appended as `.Member` inside the still-open string
                // literal.
                sb.Append(string.Format(".{0}", tagStr.MainTag));
            }
            return;
        }

        /// <summary>
        /// Parses the line.
        /// </summary>
        /// <param name="expr">The expr.</param>
        /// <param name="line">The line.</param>
        /// <param name="neasting">The nesting level.</param>
        /// <param name="isIndexTag">if set to <c>true</c> the expression is a tag index.</param>
        /// <returns>The translated expression.</returns>
        protected override string ParseLine(
            string expr,
            Int32 line,
            int neasting = 0,
            bool isIndexTag = false
        )
        {
            TagEnumerator tagEnum = null;
            StringBuilder sb = null;
            List<TextToEscape> listToReEscape = null, listToRemoveBackups = null;
            ScreenTagEnumerator[] ts = null;

            // Sanitising happens before the PHI check and trimming, so both see the cleaned text.
            expr = ParseInvalidsCharacter(expr);

            // The test is case-insensitive because the text is upper-cased, but the original
            // casing is passed on.
            if (expr.ToUpper().Contains("PHI"))
            {
                expr = ParsePHIFunctionLibraryLine(expr);
            }

            expr = expr.Trim();

            //setup the replacement text
            if (AddressesITag)
            {
                // `AddressesITag` selects which enumerator finds the tags. Both are allowed to
                // find tags inside index brackets, which the recursive index parsing below depends
                // on.
                tagEnum = new VectorTagEnumerator(expr, this.ScreenTagsDic);
                ((VectorTagEnumerator)tagEnum).AllowTagInIndex = true;
            }
            else
            {
                tagEnum = new VectorGeneralTagEnumerator(expr, this.ScreenTagsDic);
                ((VectorGeneralTagEnumerator)tagEnum).AllowTagInIndex = true;
            }

            sb = new StringBuilder();
            // Reserves twice the expression length, because each replacement call is much longer
            // than the tag text it replaces.
            sb.EnsureCapacity(expr.Length * 2);

            while (tagEnum.MoveNext())
            {
                int? v = null;
                ITagItem t = tagEnum.Current;
                String y = t.TagFull;

                // In the viewer the property index is resolved now, and a missing property yields
                // 0. This value `v` later takes precedence over `t.PropIndex` when the call is
                // closed.
                if (ConfigSuite.RuntimeConfiguration.Program.IsViewer)
                {
                    ITagProperty tp = ViewerTagManager.GetTagProperty(y, -1, false);
                    v = tp == null ? 0 : tp.Index;
                }
                else
                {
                    // Outside the viewer, enumerator error codes become typed exceptions carrying
                    // `line + 1`, a one-based line number.
                    var errorCode = t.ErrorCode;

                    if (errorCode.Key == EnumTagStringErrors.InvalidIndex)
                    {
                        throw new InvalidIndexException(line + 1, t.TagFull,
                            string.Format(StringTable.TagException_InvalidIndex, errorCode.Value));
                    }

                    if (errorCode.Key == EnumTagStringErrors.InvalidMember)
                    {
                        throw new InvalidMemberExceptionException(line + 1, t.TagFull,
                            string.Format(StringTable.TagException_InvalidMember, t.MainTag, errorCode.Value));
                    }

                    if (errorCode.Key == EnumTagStringErrors.InvalidProperty)
                    {
                        throw new InvalidPropertyException(line + 1, t.TagFull,
                            string.Format(StringTable.TagException_InvalidProperty, errorCode.Value, t.TagName.Substring(t.TagName.IndexOf('.') + 1)));
                    }

                    if (!t.IsValid)
                    {
                        throw new SyntaxErrorException(line + 1, t.TagFull,
                            $"{errorCode.Key.ToString()} - {errorCode.Value}");
                    }
                }

                ValidateLineExpr(t, expr, line);

                //pass the tag to the expression for logically translate of it...
                GetTagCall(t, sb);

                // Walks the member chain: each level appends its own bracketed indexes, then moves
                // to `Member` and appends `.Member`. The loop ends at the last link, so `t` refers
                // to that link afterwards.
                while (true)
                {
                    string[] indexes = t.Indexes;

                    if (indexes.Length != 0)
                    {
                        sb.Append('[');
                    }

                    for (int index2 = 0; index2 < indexes.Length; index2++)
                    {
                        String str = indexes[index2];

                        try
                        {
                            string parsedIndex = String.Empty;

                            // Indexes not matching the fixed-index pattern are parsed recursively
                            // as index tags one level deeper. An arithmetic operator after the
                            // first character forces parentheses: for `i+1` the parsed text
                            // becomes `(i+1)`, so it concatenates as one value.
                            if (!LogicalUnit._fixedIndexRegEx.IsMatch(str))
                            {
                                bool a = str.IndexOfAny(Constants.OperatorsBasicArithmetic) > 0;

                                parsedIndex = ParseLine(str, line, neasting + 1, true);

                                if (a || (this is GLogicalUnitItem && parsedIndex.Contains("index")))
                                {
                                    parsedIndex = "(" + parsedIndex + ")";
                                }
                            }

                            // When recursive parsing leaves the index text unchanged, it contained
                            // no tag and is treated as a variable name. The name is added once to
                            // the three parallel parameter lists, with an empty type, and also to
                            // this line's update list, whose flag is created as `true`.
                            if (!string.IsNullOrEmpty(parsedIndex) && str.Equals(parsedIndex))
                            {
                                if (m_lParametersNames.Contains(parsedIndex) == false)
                                {
                                    m_lParametersNames.Add(parsedIndex);
                                    m_lParametersTypes.Add(String.Empty);
                                    m_lParametersLines.Add(line);
                                }

                                if (m_dLinesToUpdateEvents == null)
                                    m_dLinesToUpdateEvents = new Dictionary<int, KeyValuePair<bool, List<string>>>();

                                if (!m_dLinesToUpdateEvents.ContainsKey(line))
                                {
                                    m_dLinesToUpdateEvents.Add(line,
                                                               new KeyValuePair<bool, List<string>>(true,
                                                                                                    new List<string>())
                                            );
                                }

                                if (!m_dLinesToUpdateEvents[line].Value.Contains(parsedIndex))
                                {
                                    m_dLinesToUpdateEvents[line].Value.Add(parsedIndex);
                                }
                            }

                            // Fixed indexes never get parsed text, so the raw index string is
                            // used.
                            if (string.IsNullOrEmpty(parsedIndex))
                            {
                                parsedIndex = str;
                            }

                            // Each index is spliced out of the string literal by concatenation.
                            // For indexes `1` and `i` the builder gets `["+1+", "+i+"]`, so the
                            // index values are joined into the tag name at run time.
                            if (index2 >= 1)
                            {
                                sb.Append(string.Format(", \"+{0}+\"", parsedIndex));
                            }
                            else
                            {
                                sb.Append($"\"+{parsedIndex}+\"");
                            }
                        }
                        catch (ExprException ee)
                        {
                            // A failure inside a nested index is shifted by the tag's position
                            // plus one before it is rethrown, and `throw;` keeps the original
                            // stack trace.
                            ee.Line = ee.Line + t.Position + 1;
                            throw;
                        }
                    }

                    if (indexes.Length != 0)
                    {
                        sb.Append("]");
                    }

                    if (t.Member == null)
                        break;

                    t = t.Member;
                    GetTagCall(t, sb);
                }

                // Closes the lookup string with the property index, preferring the viewer-resolved
                // `v` over the last link's `PropIndex`.
                if (v.HasValue)
                {
                    sb.Append(";" + v.Value.ToString() + "\", true)");
                }
                else
                {
                    sb.Append(";" + t.PropIndex.ToString() + "\", true)");
                }

                // The non-short-circuit `|` evaluates both operands. The call text is registered
                // without its value accessor, for top-level tags and for tags inside indexes.
                if (neasting == 0 | isIndexTag)
                {
                    AddTag(sb.ToString());
                }

                // Inside a `SWITCH(` expression the accessor follows the declared type of the last
                // chain link's main tag. Unknown tags and unlisted types fall back to
                // `.ValueScript`, as do all expressions without a switch.
                if (expr.ToUpper().Contains("SWITCH("))
                {
                    Kernel.Tag.ITag w_tagItem = Kernel.Tag.TagManager.GetITag(t.MainTag);

                    if (w_tagItem == null)
                    {
                        sb.Append(".ValueScript");
                    }
                    else
                    {
                        switch (w_tagItem.Type)
                        {
                            case EnumTagType.Integer:
                                sb.Append(".ValueInt");
                                break;

                            case EnumTagType.String:
                                sb.Append(".ValueString");
                                break;

                            case EnumTagType.Float:
                                sb.Append(".ValueReal");
                                break;

                            case EnumTagType.Boolean:
                                sb.Append(".ValueBool");
                                break;

                            case EnumTagType.DateTime:
                                sb.Append(".ValueDateTime");
                                break;

                            default:
                                sb.Append(".ValueScript");
                                break;
                        }
                    }
                }
                else
                {
                    sb.Append(".ValueScript");
                }

                string replacement = sb.ToString();

                // Only the first occurrence of the original tag text is replaced in each
                // iteration. Later occurrences are handled when the enumerator yields them.
                int li_start = expr.IndexOf(y);

                expr = expr.Remove(li_start, y.Length);

                expr = expr.Insert(li_start, replacement);

                // Empties the builder so the next tag starts with length 0, which makes
                // `GetTagCall` open a new lookup.
                sb.Remove(0, sb.Length);
            }

            //clean the quotes
            listToReEscape = new List<TextToEscape>();

            if (expr.Contains("\""))
            {
                // `CleanQuotes` returns the quoted fragments in `listToReEscape`, each with a line
                // index and a character position where a two-character placeholder now stands.
                expr = LogicalHelper.CleanQuotes(expr, ref listToReEscape);
            }

            listToRemoveBackups = new List<TextToEscape>();

            int iCorrection = 0;
            int iCharPosInLine = 0;

            for (int i = 0; i < listToReEscape.Count; i++)
            {
                TextToEscape tteReplace = listToReEscape[i];

                // The position shift accumulates only within one line index and resets to 0
                // whenever the line index changes.
                if (tteReplace.lineIndex != iCorrection)
                {
                    iCharPosInLine = 0;
                    iCorrection = tteReplace.lineIndex;
                }

                // Each entry is moved right by the growth of the earlier reinsertions on its line.
                // If an earlier text was 6 characters long, it replaced 2, so later positions move
                // by 4.
                tteReplace.charPositionInLine += iCharPosInLine;
                listToReEscape[i] = tteReplace;

                // Fragments containing '#' keep their adjusted position but stay in the list. They
                // remain placeholders while the screen-tag handler reads the expression and are
                // restored afterwards by `NormalizeQuotes`.
                if (tteReplace.text.Contains('#'))
                    continue;

                iCharPosInLine += tteReplace.text.Length - 2;

                expr = expr.Remove(tteReplace.charPositionInLine, 2)
                        .Insert(tteReplace.charPositionInLine, tteReplace.text);

                listToRemoveBackups.Add(tteReplace);
            }

            // Restored entries are removed only after the loop, because removing them inside it
            // would shift the indexes being iterated.
            foreach (var r in listToRemoveBackups)
            {
                listToReEscape.Remove(r);
            }

            listToRemoveBackups.Clear();

            // Without a handler, or for an empty expression, one enumerator built from the
            // expression text with an empty second argument and `false` is used instead.
            if (string.IsNullOrEmpty(expr) || GScreenTagExprCallEvent == null)
            {
                ts = new ScreenTagEnumerator[] { new ScreenTagEnumerator(expr, String.Empty, false) };
            }
            else
            {
                ts = GScreenTagExprCallEvent(expr);
            }

            if (listToReEscape.Count > 0)
            {
                expr = LogicalHelper.NormalizeQuotes(expr, listToReEscape);
            }

            foreach (ScreenTagEnumerator screenTagEnum in ts)
            {
                while (screenTagEnum.MoveNext())
                {
                    var screenTag = screenTagEnum.Current;

                    AddScreenTag(screenTag.ReplaceCall, screenTag.SubscribeCall);

                    // `Replace` substitutes every occurrence of the original screen-tag call, not
                    // just the first.
                    expr = expr.Replace(screenTag.OriginalCall, screenTag.ReplaceCall);

                    foreach (object param in screenTag.ListParams)
                    {
                        // Only index parameters matter here. Fixed indexes, '@' references and '#'
                        // fragments are skipped, and the remaining strings are recorded as
                        // variables like the tag indexes above.
                        if (!(param is ScreenTagItem.ScreenTagIndex screenTagIndex))
                            continue;

                        foreach (string str in screenTagIndex.Indexes)
                        {
                            if (LogicalUnit._fixedIndexRegEx.IsMatch(str))
                                continue;
                            if (str.StartsWith("@"))
                                continue;
                            if (str.StartsWith("#"))
                                continue;

                            // The containment test uses the untrimmed string, while the lists
                            // receive the trimmed one.
                            if (!m_lParametersNames.Contains(str))
                            {
                                m_lParametersNames.Add(str.Trim());
                                m_lParametersTypes.Add(String.Empty);
                                m_lParametersLines.Add(line);
                            }

                            if (m_dLinesToUpdateEvents == null)
                                m_dLinesToUpdateEvents = new Dictionary<int, KeyValuePair<bool, List<string>>>();

                            if (!m_dLinesToUpdateEvents.ContainsKey(line))
                            {
                                m_dLinesToUpdateEvents.Add(line
                                            , new KeyValuePair<bool
                                                                , List<string>>(true
                                                                                , new List<string>()
                                                                                )
                                            );
                            }

                            if (!m_dLinesToUpdateEvents[line].Value.Contains(str.Trim()))
                            {
                                m_dLinesToUpdateEvents[line].Value.Add(str.Trim());
                            }
                        }
                    }
                }
            }

            // Any `ParseLineEvent` subscriber post-processes the fully translated line, and its
            // return value becomes the result.
            if (ParseLineEvent != null)
            {
                expr = ParseLineEvent(expr);
            }

            // The screen-tag enumerators are disposed and their slots cleared once their calls
            // have been substituted.
            for (int i = 0; i < ts.Length; i++)
            {
                ts[i].Dispose();
                ts[i] = null;
            }

            tagEnum.Dispose();

            return expr;
        }
    }
}
