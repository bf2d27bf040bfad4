/*
 * Searches a WPF rich-text report for tags and function names and appends a MessageData reference
 * for each hit to a list the caller supplies. FindTags walks the document's top-level blocks: each
 * paragraph, any table held as the first block of a figure, and the first entry of a list. It
 * sends each run's text, with its position in the document, to SearchTags. SearchTags splits that
 * text into lines and makes two passes over each line: tags from TagEnumerator, matched by find or
 * replace rules, then function names checked against two lookup dictionaries. AddTagReference
 * builds the reference that fits the kind of editor reference, while a counter passed by ref
 * numbers the hits. A helper rewrites run text from the first '@' onward, and a font colour
 * property reports its changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Editors;
using Kernel;
using System.Text.RegularExpressions;
using Kernel.Messages;
using Kernel.Helpers;
using ConfigSuite.ProjectSettings;
using Kernel.Tag;
using System.Windows;
using System.Windows.Media.Media3D;

namespace ReportEditor
{
    public partial class ReportDocument : AbstractDocument, IReferencedObject
    {
			/// <summary>
			/// Returns the nearest Run that follows the given inline among its siblings, stepping
			/// over inlines that are not runs, such as figures. Returns null when the inline is
			/// null or no later sibling is a Run.
			/// </summary>
			private Run FindNextRun(Inline inline)
            {
                if (inline == null)
                {
                    return null;
                }
                // Only the immediate next sibling is tested; if it is not a Run, the recursion
                // continues from that sibling, so it ends at the last inline, where NextInline is
                // null.
                Run rInline = inline.NextInline as Run;
                if (rInline != null)
                {
                    return rInline;
                }
                return FindNextRun(inline.NextInline);
            }

			/// <summary>
			/// Replaces everything from the first '@' in the given run with the replacement text,
			/// then empties the text of the runs that follow it in the same paragraph. Nothing
			/// changes if the run has no '@'.
			/// </summary>
			public void replaceRunMultiline(string text, string input, string replacement, Run oRun)
            {
                // The input string only decides whether to proceed, by checking that the text
                // contains it; the cut point comes from the run's own text.
                if (oRun == null || text == null || !text.Contains(input))
                {
                    return;
                }

                // Only the first '@' of this run is used; later '@' characters in this run or in
                // later runs are overwritten or cleared.
                int startIndex = oRun.Text.IndexOf('@');
                if (startIndex >= 0)
                {
                    // For example, a run "Total @Sum" with replacement "@Avg" becomes "Total " +
                    // "@Avg", giving "Total @Avg".
                    oRun.Text = oRun.Text.Substring(0, startIndex) + replacement;

                    oRun = oRun.NextInline as Run;

                    // Later runs are emptied, not removed, and clearing stops at the first sibling
                    // that is not a Run, so text after a figure or line break element is kept.
                    while (oRun != null)
                    {
                        oRun.Text = string.Empty;

                        oRun = oRun.NextInline as Run;
                    }
                }
            }

        	/// <summary>
        	/// Collects tag and function references from every searchable run of the document into
        	/// the given list and returns that same list. Each run's text goes to SearchTags with
        	/// the index of its top-level block as the line, plus table coordinates for runs inside
        	/// a table.
        	/// </summary>
        	public List<MessageData> FindTags(RichTextBox rtb, string searchEntry, List<MessageData> list, bool IsCaseSensitive, bool isMatchWholeWord, bool replace)
            {
                // Only Paragraph and List blocks are searched; any other top-level block type gets
                // no branch below and is skipped.
                foreach (Block b in rtb.Document.Blocks)
                {
                    string text = "";
                    var paraOut = b as Paragraph;
                    if (paraOut != null)
                    {
                        for (int i = 0; i < paraOut.Inlines.Count; i++)
                        {
                            Inline inline = paraOut.Inlines.ElementAt(i);
                            Run runOut = inline as Run;

                            if (runOut != null)
                            {
                                text = runOut.Text;
                                // This prefilter always ignores case, whatever IsCaseSensitive
                                // says; SearchTags applies the real case rule. The "*" and "@*"
                                // entries skip the prefilter so that every run is passed on.
                                if (searchEntry == "*" || searchEntry == "@*" || text.ToUpper().Contains(searchEntry.ToUpper()))
                                {
                                    // The line passed is the 0-based block index, so every line
                                    // within this run reports the same block line in the tag pass.
                                    SearchTags(searchEntry,
                                        text,
                                        list,
                                        GetEditorReference("FDocument"),
                                        IsCaseSensitive,
                                        isMatchWholeWord,
                                        replace,
                                        rtb.Document.Blocks.ToList().IndexOf(b));
                                }
                            }
                            else
                            {
                                // Only figures are looked into, and only when their first block is
                                // a Table; other blocks in the figure are not searched.
                                if (inline is Figure figure)
                                {
                                    if (figure.Blocks.Count > 0)
                                    {
                                        if (figure.Blocks.ElementAt(0) is System.Windows.Documents.Table)
                                        {
                                            System.Windows.Documents.Table table = figure.Blocks.ElementAt(0) as System.Windows.Documents.Table;

                                            if (table != null)
                                            {

                                                foreach (var rowGroup in table.RowGroups)
                                                {
                                                    // Row group, row and cell positions are 0-based
                                                    // indexes within their parent collections and are
                                                    // passed on as table coordinates.
                                                    int groupIndex = table.RowGroups.IndexOf(rowGroup);

                                                    foreach (TableRow row in rowGroup.Rows)
                                                    {
                                                        int tableLineIndex = rowGroup.Rows.IndexOf(row);

                                                        foreach (System.Windows.Documents.TableCell cell in row.Cells)
                                                        {
                                                            int tableColumnIndex = row.Cells.IndexOf(cell);

                                                            foreach (Block block in cell.Blocks)
                                                            {
                                                                text = "";

                                                                // The position of this block inside the cell,
                                                                // reported as the cell inline coordinate.
                                                                int tableCellIndex = cell.Blocks.ToList().IndexOf(block);
                                                                var paraInside = block as Paragraph;
                                                                if (paraInside != null)
                                                                {
                                                                    for (int ii = 0; ii < paraInside.Inlines.Count; ii++)
                                                                    {
                                                                        Inline insideInline = paraInside.Inlines.ElementAt(ii);
                                                                        Run runInside = insideInline as Run;

                                                                        if (runInside != null)
                                                                        {
                                                                            text = runInside.Text;
                                                                            // The same case-insensitive prefilter as for plain
                                                                            // runs, with the same wildcard bypass.
                                                                            if (searchEntry == "*" || searchEntry == "@*" || text.ToUpper().Contains(searchEntry.ToUpper()))
                                                                            {
                                                                                // The column argument is -1 here; i is the index of
                                                                                // the figure among the paragraph's inlines, followed
                                                                                // by the block index within the cell.
                                                                                SearchTags(searchEntry,
                                                                                  text,
                                                                                  list,
                                                                                  GetEditorReference("Table"),
                                                                                  IsCaseSensitive,
                                                                                  isMatchWholeWord,
                                                                                  replace,
                                                                                  rtb.Document.Blocks.ToList().IndexOf(b),
                                                                                  -1,
                                                                                  groupIndex,
                                                                                  tableLineIndex,
                                                                                  tableColumnIndex,
                                                                                  i,
                                                                                  tableCellIndex);
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // For a list, only the first inline of the first block of the first item
                        // is searched, and only if those are a Paragraph and a Run. This path has
                        // no prefilter, so SearchTags always runs on that text.
                        var list1 = b as List;
                        if (list1 != null)
                        {
                            if (list1.ListItems.Count > 0)
                            {
                                var li = list1.ListItems.ElementAt(0);
                                if (li != null)
                                {
                                    if (li.Blocks.Count > 0)
                                    {
                                        paraOut = li.Blocks.FirstBlock as Paragraph;
                                        if (paraOut != null)
                                        {
                                            Run r = paraOut.Inlines.FirstInline as Run;
                                            if (r != null)
                                            {
                                                text = r.Text;
                                                SearchTags(searchEntry,
                                                    text,
                                                    list,
                                                    GetEditorReference("FDocument"),
                                                    IsCaseSensitive,
                                                    isMatchWholeWord,
                                                    replace,
                                                    rtb.Document.Blocks.ToList().IndexOf(b));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The list that came in is returned after new references are appended; nothing is
                // cleared first.
                return list;
            }

            /// <summary>
            /// Finds matches for searchEntry in the text of one run and appends references to list.
            /// The optional indexes locate the run; -1 means not given. Each line gets a tag pass
            /// and then a function-name pass.
            /// </summary>
            public void SearchTags(string searchEntry, string property, List<MessageData> list, EditorReference ed, bool isCaseSensitive, bool isMatchWholeWord, bool toReplace, int line = -1, int column = -1, int rowGroup = -1, int tableLine = -1, int tableColumn = -1, int Inline = -1, int TableCellInline = -1)
            {
                // The text is split on '\n' and each leftover '\r' is removed, so "a\r\nb" becomes
                // the two lines "a" and "b".
                List<string> readLines = property.Split('\n').ToList();
                for (int iii = 0; iii < readLines.Count; iii++)
                {
                    readLines[iii] = readLines[iii].Replace("\r", "");
                }

                // A running counter shared by ref with AddTagReference, which raises it for
                // ordinary tags and lowers it for trigger and enable tags. The function-name pass
                // records its current value.
                int tagCreationErrors = 0;
                int phraseIndex = -1;
                foreach (string phrase in readLines)
                {
                    phraseIndex++;
                    // A fresh enumerator is made for each line; only its Current.TagFull and
                    // Current.Position are used here and in AddTagReference.
                    TagEnumerator enumerator = new TagEnumerator(phrase);
                    while (enumerator.MoveNext())
                    {
                        string currentTagFull = "";
                        string savedSearchEntry = "";
                        string regexString = "";

                        // When case does not matter, both the tag and the entry are upper-cased,
                        // so every later comparison in the tag pass works on upper-case text.
                        if (isCaseSensitive)
                        {
                            currentTagFull = enumerator.Current.TagFull;
                            savedSearchEntry = searchEntry;
                            regexString = savedSearchEntry;
                        }
                        else
                        {
                            currentTagFull = enumerator.Current.TagFull.ToUpper();
                            savedSearchEntry = searchEntry.ToUpper();
                            regexString = savedSearchEntry.ToUpper();
                        }

                        // Square brackets are escaped so that an entry such as "Tag[1]" is matched
                        // literally in the replace regex; no other characters are escaped.
                        if (regexString.Contains('['))
                        {
                            regexString = regexString.Replace('['.ToString(), @"\[");
                        }
                        if (regexString.Contains(']'))
                        {
                            regexString = regexString.Replace(']'.ToString(), @"\]");
                        }

                        // Replace mode needs an '@' followed by the entry as a whole word. The \b
                        // boundaries make "Temp" match "@Temp" but not "@Temperature". Each regex
                        // match must also contain the entry as plain text before it is recorded.
                        if (toReplace)
                        {
                            foreach (object m in Regex.Matches(currentTagFull, @"@\b" + regexString + @"\b"))
                            {
                                if (((Match)m).Value.Contains(savedSearchEntry))
                                {
                                    // The line is the caller's line when one was given, otherwise
                                    // the 0-based index of this line in the text.
                                    AddTagReference(ed, list, enumerator, readLines, currentTagFull, searchEntry, phrase, line != -1 ? line : phraseIndex, rowGroup, ref tagCreationErrors, tableLine, tableColumn, Inline, TableCellInline);
                                }
                            }
                        }
                        else
                        {
                            // For find, a leading '@' is removed from both sides before the tags
                            // are compared.
                            if (currentTagFull.StartsWith('@'.ToString()))
                            {
                                currentTagFull = currentTagFull.Substring(1);
                            }
                            if (savedSearchEntry.StartsWith('@'.ToString()))
                            {
                                savedSearchEntry = savedSearchEntry.Substring(1);
                            }

                            // Whole word means the tag without '@' equals the entry without '@';
                            // the entry "*" matches every tag.
                            if (isMatchWholeWord)
                            {
                                if (currentTagFull.Equals(savedSearchEntry) || searchEntry == "*")
                                {
                                    AddTagReference(ed, list, enumerator, readLines, currentTagFull, searchEntry, phrase, line != -1 ? line : phraseIndex, rowGroup, ref tagCreationErrors, tableLine, tableColumn, Inline, TableCellInline);
                                }
                            }
                            else
                            {
                                // If the user typed a leading '@', the entry is a prefix: "@Te"
                                // matches "@Temp" and "@Test", and "@*" matches every tag.
                                if (searchEntry.StartsWith('@'.ToString()))
                                {
                                    if (currentTagFull.StartsWith(savedSearchEntry) || searchEntry == "@*")
                                    {
                                        AddTagReference(ed, list, enumerator, readLines, currentTagFull, searchEntry, phrase, line != -1 ? line : phraseIndex, rowGroup, ref tagCreationErrors, tableLine, tableColumn, Inline, TableCellInline);
                                    }
                                }
                                else
                                {
                                    // Without '@', the entry may appear anywhere in the tag: "mp"
                                    // matches "@Temp". The entry "*" matches every tag.
                                    if (currentTagFull.Contains(savedSearchEntry) || searchEntry == "*")
                                    {
                                        AddTagReference(ed, list, enumerator, readLines, currentTagFull, searchEntry, phrase, line != -1 ? line : phraseIndex, rowGroup, ref tagCreationErrors, tableLine, tableColumn, Inline, TableCellInline);
                                    }
                                }
                            }
                        }
                    }

                    // The enumerator is disposed before the function-name pass, which reads only
                    // the line text.
                    enumerator.Dispose();
                    enumerator = null;

                    // areDots stays true only when the entry has no '.', and such an entry is
                    // compared with dictionary keys. An entry with a dot takes the
                    // key-and-function branch further down.
                    bool areDots = true;
                    string searching = searchEntry;
                    if (searching.Contains("."))
                    {
                        areDots = false; //it is a simple tag with a Function
                    }
                    searching = searching.Trim();

                    // Anything from the first '(' on is cut off, so "Math.Max(a, b)" is searched
                    // as "Math.Max".
                    if (searching.Contains("("))
                    {
                        searching = searching.Remove(searching.IndexOf("("));
                    }

                    // Each occurrence of the entry in the line is checked in turn.
                    int position = phrase.IndexOf(searching);
                    while (position >= 0)
                    {
                        // An entry containing '@' is a tag search, handled only by the tag pass,
                        // so this loop stops at once.
                        if (searching.Contains('@'))
                        {
                            break;
                        }

                        string clarifiedTag = searching;
                        // For an entry without a dot, the hit is extended with the ASCII letters
                        // that follow it. In "x = Sum(a)", the entry "Su" is found at index 4, 'm'
                        // is added and '(' stops the scan, giving "Sum".
                        if (areDots)
                        {
                            for (int j = position + searching.Length; j < phrase.Length; j++)
                            {
                                if (Regex.IsMatch(phrase[j].ToString(), @"^[a-zA-Z]+$"))
                                {
                                    clarifiedTag = clarifiedTag.Insert(clarifiedTag.Length, phrase[j].ToString());
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }

                        bool foundPHI = false;
                        if (areDots) //not a simple tag
                        {
                            // Keys of the function library dictionary are tried first, and
                            // SearchHelper keys only when none matched. The first matching key is
                            // recorded and the rest are skipped.
                            foreach (string key in PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.Keys)
                            {
                                // With whole word set, only the typed text must equal the key;
                                // otherwise the extended word must, so "Su" finds the key "Sum".
                                // Case is ignored by lower-casing both sides unless the search is
                                // case sensitive.
                                if ((isCaseSensitive ? key : key.ToLower()) == (isCaseSensitive ? (isMatchWholeWord ? searching : clarifiedTag) : (isMatchWholeWord ? searching : clarifiedTag).ToLower()))
                                {
                                    // The reported line is the phrase's own line, plus one. The
                                    // column is the 0-based hit position plus one, so a hit at
                                    // index 4 on the second line gives (2, 5).
                                    list.Add(CreateTagReference(key, new ReportEditorReference(phraseIndex + 1, position + 1, searchEntry.Length, key, tagCreationErrors, ed.GetReferenceInfo())));
                                    foundPHI = true;
                                    break;
                                }
                            }
                            if (!foundPHI)
                            {
                                foreach (string key in ProjectSettingsHandler.SearchHelper.Keys)
                                {
                                    if ((isCaseSensitive ? key : key.ToLower()) == (isCaseSensitive ? (isMatchWholeWord ? searching : clarifiedTag) : (isMatchWholeWord ? searching : clarifiedTag).ToLower()))
                                    {
                                        list.Add(CreateTagReference(key, new ReportEditorReference(phraseIndex + 1, position + 1, searchEntry.Length, key, tagCreationErrors, ed.GetReferenceInfo())));
                                        break;
                                    }
                                }
                            }
                        }
                        else //simple tag
                        {
                            // For a dotted entry such as "Math.Max", only the first key that the
                            // entry starts with is tried. Its function list is then searched for
                            // key + "." + function equal to the entry.
                            foreach (string key in PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.Keys)
                            {
                                if (searching.StartsWith(key))
                                {
                                    List<string> FunctionsSingleList = new List<string>(); ;
                                    if (PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.TryGetValue(key, out FunctionsSingleList))
                                    {

                                        foreach (string function in FunctionsSingleList)
                                        {
                                            // This Equals is always case sensitive. In this branch
                                            // clarifiedTag was never extended, so the whole-word
                                            // choice makes no difference.
                                            if ((key + "." + function).Equals(isMatchWholeWord ? searching : clarifiedTag))
                                            {
                                                list.Add(CreateTagReference(key + "." + function, new ReportEditorReference(phraseIndex + 1, position + 1, searchEntry.Length, key, tagCreationErrors, ed.GetReferenceInfo())));
                                                foundPHI = true;
                                                break;
                                            }
                                        }
                                    }
                                    // The loop stops after the first key the entry starts with,
                                    // even when none of that key's functions matched.
                                    break;
                                }
                            }
                            // The SearchHelper lookup below runs only when the function library
                            // gave no match, and follows the same first-prefix-key rule.
                            if (!foundPHI)
                            {
                                foreach (string key in ProjectSettingsHandler.SearchHelper.Keys)
                                {
                                    if (searching.StartsWith(key))
                                    {
                                        List<string> FunctionsSingleList = new List<string>(); ;
                                        if (ProjectSettingsHandler.SearchHelper.TryGetValue(key, out FunctionsSingleList))
                                        {

                                            foreach (string function in FunctionsSingleList)
                                            {
                                                if ((key + "." + function).Equals(isMatchWholeWord ? searching : clarifiedTag))
                                                {
                                                    list.Add(CreateTagReference(key + "." + function, new ReportEditorReference(phraseIndex + 1, position + 1, searchEntry.Length, key, tagCreationErrors, ed.GetReferenceInfo())));
                                                    break;
                                                }
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        // The next search starts one character after the last hit, so overlapping
                        // hits are found: "aa" occurs twice in "aaa".
                        position = phrase.IndexOf(searching, position + 1);
                    }
                }
            }

            /// <summary>
            /// Appends one tag reference to the list. The form depends on the editor reference's
            /// info string: ordinary editors, "Trigger" or "Enable", and anything containing
            /// "Table".
            /// </summary>
            private void AddTagReference(EditorReference editorReference, List<MessageData> list, TagEnumerator enumerator, List<string> readLines, string tagFull, string searchEntry, string phrase, int line, int rowGroup, ref int tagCount, int tableLine, int tableColumn, int Inline, int TableCellInline)
            {
                // This branch is for ordinary editors; FindTags passes "FDocument" for text
                // outside tables.
                if (editorReference.GetReferenceInfo() != "Trigger" && editorReference.GetReferenceInfo() != "Enable" && !editorReference.GetReferenceInfo().Contains("Table"))
                {
                    // The counter starts at 1 for the first ordinary tag and goes up after each
                    // one: from 0 it records 1, then 2, then 3.
                    if (tagCount < 1)
                    {
                        tagCount = 1;
                    }
                    // The line and column become 1-based. SearchTags never passes -1 here, so the
                    // readLines lookup is not reached from it. The original tag text is stored
                    // beside tagFull, which may be upper-cased or have its '@' removed.
                    list.Add(CreateTagReference(enumerator.Current.TagFull, new ReportEditorReference((line != -1 ? line : readLines.IndexOf(phrase)) + 1, enumerator.Current.Position + 1, searchEntry.Length, tagFull, tagCount, editorReference.GetReferenceInfo())));
                    tagCount = tagCount + 1; //tag count
                }
                else
                {
                    // What remains without "Table" is "Trigger" or "Enable".
                    if (!editorReference.GetReferenceInfo().Contains("Table"))
                    {
                        // Trigger and enable tags get line -1, the raw 0-based column and a length
                        // one more than the entry, and they lower the shared counter instead of
                        // raising it.
                        list.Add(CreateTagReference(enumerator.Current.TagFull, new ReportEditorReference(-1, enumerator.Current.Position, searchEntry.Length + 1, tagFull, editorReference.GetReferenceInfo())));
                        tagCount = tagCount - 1; //trigger and enable tags
                        return;
                    }

                    // Table hits keep the 1-based line and column and add the row group, row,
                    // column, inline and cell-block indexes from FindTags.
                    list.Add(CreateTagReference(enumerator.Current.TagFull, new ReportEditorReference((line != -1 ? line : readLines.IndexOf(phrase)) + 1, enumerator.Current.Position + 1, rowGroup, searchEntry.Length, tableLine, tableColumn, Inline, TableCellInline, tagFull, editorReference.GetReferenceInfo())));
                }
            }






        /// <summary>
        /// Builds a reference with no info string.
        /// </summary>
        public override EditorReference GetEditorReference()
        {

            return new ReportEditorReference();

        }

        /// <summary>
        /// Builds a reference carrying the given info string. FindTags passes "FDocument" or
        /// "Table", and AddTagReference branches on that reference's GetReferenceInfo value.
        /// </summary>
        public EditorReference GetEditorReference(string info)
        {

            return new ReportEditorReference(info);

        }





		/// <summary>
		/// Font colour of the document.
		/// </summary>
		public System.Windows.Media.Brush FontColor
        {
            get
            {
                return fontColor;
            }
            set
            {
                // Change notifications go out only when the value differs. The != compares brush
                // references, so an equal but distinct brush still counts as a change. SetChanging
                // runs before the field is written and SetChanged after it.
                if (value != fontColor)
                {
                    SetChanging("FontColor");
                    fontColor = value;
                    SetChanged("FontColor");
                }
            }
        }




	}
}
