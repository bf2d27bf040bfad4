/*
 * Rewrites one line of script text into its executable form. Each tag reference that
 * VectorTagEnumerator finds is replaced in place by a chain of tag calls ending in GetProperty and
 * a value accessor. Indexes that are not fixed are parsed recursively, and any that stay plain
 * names are recorded in the parallel lists m_lParametersNames/Types/Lines and in this line's entry
 * of m_dLinesToUpdateEvents. Screen-binding calls are then found by m_screenTagsParser, with
 * quoted text holding '#' collapsed meanwhile, and are replaced, registered and have their
 * variable indexes recorded the same way. An optional m_postParseLine hook gets the last word.
 */
using System;
using System.Collections.Generic;
using System.Text;

using ConfigSuite.Internationalization;

using Kernel.Tag;
using Kernel.Exceptions;
using ScreenTagIndex = Kernel.Tag.ScreenTagItem.ScreenTagIndex;

namespace Kernel.Logic
{
    public partial class LogicalUnit : ILogicalUnit, IDisposable
   {
        /// <summary>
        /// neasting is the recursion depth and is raised by one for each index parsed inside a tag.
        /// Exceptions thrown here report the line as line + 1.
        /// </summary>
        protected virtual string ParseLine(string expr, int line, int neasting = 0, bool isIndexTag = false)
        {
            VectorTagEnumerator tags;
            StringBuilder strTags = null;
            // The enumerator walks the original string, but expr changes length with each
            // replacement, so this running difference maps each original position onto the current
            // text.
            int tagsOffset = 0;

            ScreenTagEnumerator[] screenTags = null;

            expr = ParseInvalidsCharacter(expr);

            // The PHI library rewrite runs only when "PHI" appears in any letter case.
            if ( expr.ToUpper().Contains( "PHI" ) )
                expr = ParsePHIFunctionLibraryLine( expr );

            tags = new VectorTagEnumerator(expr, m_vectorTagContext);
            tags.AllowTagInIndex = true;

            strTags = new StringBuilder();
            strTags.EnsureCapacity(expr.Length * 2);

            while (tags.MoveNext())
            {
                string tagFull = tags.Current.TagFull;
                int position = tags.Current.Position + tagsOffset;

                // These three error codes raise their own exception types first. Any other invalid
                // tag falls through to the generic InvalidTagException below.
                switch (tags.Current.ErrorCode.Key)
                {                    
                    case EnumTagStringErrors.InvalidMember:
                        throw new InvalidMemberTagException(line + 1, tags.Current.TagFull, string.Format(StringTable.TagException_InvalidMember,
                            tags.Current.MainTag, tags.Current.ErrorCode.Value));

                    case EnumTagStringErrors.InvalidProperty:
                        throw new InvalidPropertyTagException(line + 1, tags.Current.TagFull, string.Format(StringTable.TagException_InvalidProperty,
                            tags.Current.ErrorCode.Value, tags.Current.TagName.Substring(tags.Current.TagName.IndexOf('.') + 1)));

                    case EnumTagStringErrors.InvalidIndex:
                        throw new InvalidIndexTagException(line + 1, tags.Current.TagFull, string.Format(StringTable.TagException_InvalidIndex,
                            tags.Current.ErrorCode.Value));
                }

                if (!tags.Current.IsValid)
                    throw new InvalidTagException(line + 1, tags.Current.TagFull,
                        tags.Current.ErrorCode.Key.ToString() + " - " + tags.Current.ErrorCode.Value);

                ITagItem tag = tags.Current;
                ValidateLineExpr(tag, expr, line);
                GetTagCall(tag, strTags);

                // Walks the tag and then each Member in turn, appending a call and an optional
                // index list for each. The loop leaves tag on the last member, whose PropIndex is
                // used below.
                while (true)
                {
                    string[] indexes = tag.Indexes;
                    if (indexes.Length != 0)
                        strTags.Append('[');

                    for (int i = 0; i < indexes.Length; ++i)
                    {
                        string index = indexes[i];
                        try
                        {
                            string parsedIndex = "";
                            // Indexes matching _fixedIndexRegEx are copied as they stand. Any
                            // other index is parsed recursively with isIndexTag set.
                            if (!_fixedIndexRegEx.IsMatch(index))
                            {
                                parsedIndex = ParseLine(index, line, neasting + 1, true);

                                // An unchanged, non-empty result means the index held no tag, so
                                // it is taken as a named parameter. It is added once to the three
                                // parallel lists, which must stay equal in length, and once to
                                // this line's update-event list.
                                if (!string.IsNullOrEmpty(parsedIndex) && index.Equals(parsedIndex))
                                {
                                    if (!m_lParametersNames.Contains(parsedIndex))
                                    {
                                        m_lParametersNames.Add(parsedIndex);
                                        m_lParametersTypes.Add("");
                                        m_lParametersLines.Add(line);
                                    }

                                    if (m_dLinesToUpdateEvents == null)
                                        m_dLinesToUpdateEvents = new Dictionary<int, KeyValuePair<bool, List<string>>>();
                                    if (!m_dLinesToUpdateEvents.ContainsKey(line))
                                        m_dLinesToUpdateEvents.Add(line, new KeyValuePair<bool, List<string>>(true, new List<string>()));

                                    KeyValuePair<bool, List<string>> lineEvents = m_dLinesToUpdateEvents[line];
                                    if (!lineEvents.Value.Contains(parsedIndex))
                                        lineEvents.Value.Add(parsedIndex);
                                }
                            }

                            // An empty parse result falls back to the raw index text.
                            if (string.IsNullOrEmpty(parsedIndex))
                                parsedIndex = index;

                            // Indexes are joined with ", ", so indexes "1" and "n" become "[1, n".
                            if (i >= 1)
                                strTags.Append(string.Format(", {0}", parsedIndex));
                            else
                                strTags.Append(parsedIndex);
                        }
                        catch (ExprException ex)
                        {
                            // Errors from nested index parsing get the tag's position plus one
                            // added to their Line before they propagate.
                            ex.Line = ex.Line + tag.Position + 1;
                            throw;
                        }
                    }

                    if (indexes.Length != 0)
                        strTags.Append("])");

                    if (tag.Member == null)
                        break;

                    tag = tag.Member;
                    GetTagCall(tag, strTags);
                }

                strTags.Append(".GetProperty(" + tag.PropIndex.ToString() + ")");

                // The call text so far, ending in GetProperty, is registered for top-level tags
                // and for tags inside indexes. The accessor that follows is not part of what is
                // registered.
                if (neasting == 0 | isIndexTag)
                    AddTag(strTags.ToString());

                // Only expressions containing "SWITCH(" in any case get a typed accessor chosen
                // from the tag's declared type. Unknown tags, other types and every non-switch
                // expression use ValueScript.
                if (expr.ToUpper().Contains("SWITCH("))
                {                    
                    {
                        ITag itag = TagManager.GetITag(tag.MainTag);

                        if (itag == null)
                        {
                            strTags.Append(".ValueScript");
                        }
                        else
                        {
                            switch (itag.Type)
                            {
                                case EnumTagType.Integer:
                                    strTags.Append(".ValueInt");
                                    break;
                                case EnumTagType.Float:
                                    strTags.Append(".ValueReal");
                                    break;
                                case EnumTagType.String:
                                    strTags.Append(".ValueString");
                                    break;
                                case EnumTagType.Boolean:
                                    strTags.Append(".ValueBool");
                                    break;
                                case EnumTagType.DateTime:
                                    strTags.Append(".ValueDateTime");
                                    break;
                                default:
                                    strTags.Append(".ValueScript");
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    strTags.Append(".ValueScript");
                }

                string replacement = strTags.ToString();
                // Example: a 4-character tag replaced by 40 characters adds 36, so a later tag
                // found at original position 10 is edited at 46.
                tagsOffset += replacement.Length - tagFull.Length;
                expr = expr.Remove(position, tagFull.Length);
                expr = expr.Insert(position, replacement);
                // The builder is emptied so the next tag starts its replacement from scratch.
                strTags.Remove(0, strTags.Length);
            }

            List<TextToEscape> textToEscapes = new List<TextToEscape>();

            // Quoted text holding a '#' is set aside before the screen bindings are looked for, and
            // put back afterwards. Other quoted text is put back at once, so a binding whose
            // arguments hold quoted text still matches the restored line.
            if (expr.Contains("\""))
            {
                // CleanQuotes collapses each quoted text to a 2-character placeholder and records
                // its position and text.
                expr = LogicalHelper.CleanQuotes(expr, ref textToEscapes);
                int shift = 0;
                // Iterating a copy lets entries be removed during the loop. Each restored text
                // shifts later positions by its length minus 2, so "abc" adds 1. Entries holding
                // '#' are kept, with their positions already adjusted for NormalizeQuotes.
                foreach (TextToEscape tte in textToEscapes.ToArray())
                {
                    tte.charPositionInLine += shift;
                    if (tte.text.Contains("#"))
                        continue;
                    expr = expr.Remove(tte.charPositionInLine, 2).Insert(tte.charPositionInLine, tte.text);
                    shift += tte.text.Length - 2;
                    textToEscapes.Remove(tte);
                }
            }

            // Without a parser, or on an empty expression, a single enumerator over the whole text
            // is used, flagged by whether this unit is an RbsLogicalUnit.
            if (!string.IsNullOrEmpty(expr) && m_screenTagsParser != null)
            {
                screenTags = m_screenTagsParser(expr);
            }
            else
            {
                screenTags = new ScreenTagEnumerator[] { new ScreenTagEnumerator(expr, "", this is RbsLogicalUnit) };
            }

            // The quoted texts holding '#' are put back before the binding calls are swapped, so
            // OriginalCall is matched against the restored line.
            if (textToEscapes.Count > 0)
                expr = LogicalHelper.NormalizeQuotes(expr, textToEscapes);

            foreach (ScreenTagEnumerator screenTag in screenTags)
            {
                while (screenTag.MoveNext())
                {
                    AddScreenTag(screenTag.Current.ReplaceCall, screenTag.Current.SubscribeCall);
                    // Replace substitutes every occurrence of the original call in the line, not
                    // only the one this enumerator found.
                    expr = expr.Replace(screenTag.Current.OriginalCall, screenTag.Current.ReplaceCall);

                    foreach (object param in screenTag.Current.ListParams)
                    {
                        ScreenTagIndex tagIndex = param as ScreenTagIndex;
                        if (tagIndex == null)
                            continue;

                        foreach (string index in tagIndex.Indexes)
                        {
                            // Indexes that are fixed or begin with '@' or '#' are skipped. The
                            // others are stored as trimmed parameter names and update events for
                            // this line, as tag indexes are above.
                            if (_fixedIndexRegEx.IsMatch(index) || index.StartsWith("@") || index.StartsWith("#"))
                                continue;

                            if (!m_lParametersNames.Contains(index))
                            {
                                m_lParametersNames.Add(index.Trim());
                                m_lParametersTypes.Add("");
                                m_lParametersLines.Add(line);
                            }

                            if (m_dLinesToUpdateEvents == null)
                                m_dLinesToUpdateEvents = new Dictionary<int, KeyValuePair<bool, List<string>>>();
                            if (!m_dLinesToUpdateEvents.ContainsKey(line))
                                m_dLinesToUpdateEvents.Add(line, new KeyValuePair<bool, List<string>>(true, new List<string>()));

                            KeyValuePair<bool, List<string>> lineEvents = m_dLinesToUpdateEvents[line];
                            if (!lineEvents.Value.Contains(index.Trim()))
                                lineEvents.Value.Add(index.Trim());
                        }
                    }
                }
            }

            // Each enumerator is disposed and its slot cleared once all bindings have been
            // processed.
            for (int i = 0; i < screenTags.Length; ++i)
            {
                screenTags[i].Dispose();
                screenTags[i] = null;
            }

            // The hook, when one is set, receives the fully rewritten line and its result is
            // returned.
            if (m_postParseLine != null)
                expr = m_postParseLine(expr);

            return expr;
        }
    }
}
