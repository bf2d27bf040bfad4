/*
 * Runs the document's periodic query cycle and implements tag search and rename for a database
 * document. Process opens the connection, marks every item's tag quality when that fails, and
 * otherwise reads expression queries under a non-blocking lock on the document. GetTagReferences
 * searches the Enable text and the tags-grid entries through SearchTags, which splits text into
 * lines and matches each tag found by TagEnumerator against a search entry with optional '*'
 * wildcards and case folding. On replace, only matches in Enable are rewritten, using per-line
 * offsets from GetMatchLineOffsets, and the document is then saved. The remaining overrides expose
 * this document's tags to the logic editor.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Editors;
using ConfigSuite;
using Editors.Controls;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using WPFHelpers;
using System.Text.Json;
using Microsoft.Data.ConnectionUI;

namespace DatabaseEditor
{
    public partial class DBDocument : AbstractDocument, IReferencedObject, IDriverAsDeviceDocument
    {
        public void Process()
        {
            // With no connection, every item's tag gets quality 8 and the status tag is updated,
            // and the cycle ends before any query runs.
            if (!OpenConnection())
            {
                foreach (DBQuery query in Queries.Values)
                {
                    foreach (DBItem item in query.Items)
                    {
                        item.Tag.Quality.Value = 8;
                    }
                }

                UpdateStatusTag(1, 1);
                return;
            }

            // While isBusy is set and the action is Write or Initialize, every item is flagged as
            // changed; isBusy is cleared at the end of the cycle.
            if (isBusy && (Action == Actions.Write || Action == Actions.Initialize))
            {
                foreach (DBQuery query in Queries.Values)
                {
                    foreach (DBItem item in query.Items)
                    {
                        item.HasChanged = true;
                    }
                }
            }

            foreach (DBQuery q in _queries.Values)
            {
                // TryEnter does not block: if another thread holds the lock on this document, the
                // current query is skipped for this pass rather than waited for.
                if (!Monitor.TryEnter(this))
                    continue;
                try
                {
                    // Only expression queries are read here, and only for the NoAction, Read and
                    // Initialize actions; FirstUpdate is cleared either way.
                    if (q.ExpressionQuery &&
                        (Action == Actions.NoAction || Action == Actions.Read || Action == Actions.Initialize))
                        q.Read();
                    q.FirstUpdate = false;
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }

            isBusy = false;
        }


        public override List<MessageData> GetTagReferences(string searchEntry, bool isCaseSensitive, bool isMatchWholeWord,
            bool replace, string newName)
        {
            List<MessageData> list = new List<MessageData>();
            // Set only when Enable was actually rewritten, so the save at the end happens only
            // after a replace that found something.
            bool rewriteFrameDoc = false;
            int oldCount = 0;

            // The replace path rewrites every reference added for Enable, last first, so the
            // columns of the earlier matches stay valid.
            if (Enable.Contains('@'))
            {
                oldCount = list.Count;
                SearchTags(searchEntry, Enable, list, GetEditorReference("Enable"), isCaseSensitive,
                    isMatchWholeWord);
                if (replace && list.Count > oldCount)
                {
                    rewriteFrameDoc = true;
                    // Column points at the '@' within its line, so the start of that line is added.
                    // Removing Length - 1 characters from Column + 1
                    // keeps the '@' and deletes the tag name. For example, "@Pump1" at column 0
                    // with length 6 removes "Pump1" and leaves "@".
                    List<int> lineOffsets = GetMatchLineOffsets(searchEntry, Enable, isCaseSensitive, isMatchWholeWord);
                    for (int i = list.Count - 1; i >= oldCount; i--)
                    {
                        DataBaseEditorReference reference = (DataBaseEditorReference)list[i].m_Reference;
                        // GetMatchLineOffsets runs the same per-line search in the same order, so
                        // the n-th new reference pairs with the n-th offset.
                        int lineOffset = lineOffsets[i - oldCount];
                        Enable = Enable.Remove(lineOffset + reference.Column + 1, reference.Length - 1);
                        Enable = Enable.Insert(lineOffset + reference.Column + 1, newName);
                    }
                }
            }

            // Matches from the tags grid are only reported; this method rewrites none of them.
            SearchTagsGridEntries(list, searchEntry, isCaseSensitive, isMatchWholeWord);
            if (rewriteFrameDoc)
            {
                // Uses the dispatcher of the calling thread, so the save runs on the thread that
                // made the search.
                Dispatcher.CurrentDispatcher.Invoke(() => { SaveDocument(); });
            }

            return list;
        }

        public override void SearchTags(string searchEntry, string property, List<MessageData> list,
            EditorReference ed, bool isCaseSensitive, bool isMatchWholeWord, int line = -1, int column = -1,
            int rowGroup = -1, int tableLine = -1, int tableColumn = -1, int Inline = -1, int TableCellInline = -1)
        {
            if (string.IsNullOrEmpty(property))
                return;
            // Each line is enumerated separately, so a match's Position is relative to its own
            // line, not to the whole property.
            string[] lines = property.Split('\n').ToList().ToArray();
            foreach (string pro in lines)
            {
                TagEnumerator tager = new TagEnumerator(pro, null);
                while (tager.MoveNext())
                {
                    string currentTag = "";
                    string keywordTag = "";
                    if (isCaseSensitive)
                    {
                        currentTag = tager.Current.TagFull;
                        keywordTag = searchEntry;
                    }
                    else
                    {
                        // Case-insensitive search upper-cases both sides; the reference still
                        // records the original TagFull.
                        currentTag = tager.Current.TagFull.ToUpper();
                        keywordTag = searchEntry.ToUpper();
                    }

                    // A leading '@' is stripped from both the tag and the entry, so "@Pump1" and
                    // "Pump1" compare the same.
                    if (currentTag.StartsWith('@'.ToString()))
                        currentTag = currentTag.Substring(1);
                    if (keywordTag.StartsWith('@'.ToString()))
                        keywordTag = keywordTag.Substring(1);


                    if (isMatchWholeWord)
                    {
                        /*are equal will search tags matching exactly*/
                        if (currentTag.Equals(keywordTag) || searchEntry == "*")
                        {
                            list.Add(CreateTagReference(tager.Current.TagFull, new DataBaseEditorReference(
                                ((DataBaseEditorReference)ed).GetReferenceInfo(), tager.Current.Position,
                                tager.Current.TagFull.Length, currentTag)));
                        }
                    }
                    else
                    {
                        // After one '@' was already stripped, this branch is reached only for an
                        // entry starting with "@@", which then matches tags by prefix.
                        if (keywordTag.StartsWith('@'.ToString()))
                        {
                            keywordTag = keywordTag.Substring(1);
                            if (currentTag.StartsWith(keywordTag) || searchEntry == "@*")
                            {
                                // Outside whole-word mode the recorded length is
                                // searchEntry.Length + 1, not the tag's length; for entry "PU*"
                                // that is 4.
                                list.Add(CreateTagReference(tager.Current.TagFull, new DataBaseEditorReference(
                                    ((DataBaseEditorReference)ed).GetReferenceInfo(), tager.Current.Position,
                                    searchEntry.Length + 1, currentTag)));
                            }
                        }
                        else if (keywordTag.StartsWith("*") && keywordTag.EndsWith("*"))
                        {
                            // An entry wrapped in stars matches any tag containing the middle
                            // text; "*UMP*" matches "PUMP1", and "*" alone becomes "" and so
                            // matches every tag.
                            keywordTag = keywordTag.Replace("*", "");
                            if (currentTag.Contains(keywordTag))
                            {
                                list.Add(CreateTagReference(tager.Current.TagFull,
                                    new DataBaseEditorReference(((DataBaseEditorReference)ed).GetReferenceInfo(),
                                        tager.Current.Position, searchEntry.Length + 1, currentTag)));
                            }
                        }
                        else if (keywordTag.StartsWith("*"))
                        {
                            // A leading star matches by suffix: "*1" matches "PUMP1".
                            keywordTag = keywordTag.Substring(1);
                            if (currentTag.EndsWith(keywordTag))
                            {
                                list.Add(CreateTagReference(tager.Current.TagFull,
                                    new DataBaseEditorReference(((DataBaseEditorReference)ed).GetReferenceInfo(),
                                        tager.Current.Position, searchEntry.Length + 1, currentTag)));
                            }
                        }
                        else if (keywordTag.EndsWith("*"))
                        {
                            // A trailing star matches by prefix: "PU*" matches "PUMP1".
                            keywordTag = keywordTag.Replace("*", "");
                            if (currentTag.StartsWith(keywordTag))
                            {
                                list.Add(CreateTagReference(tager.Current.TagFull,
                                    new DataBaseEditorReference(((DataBaseEditorReference)ed).GetReferenceInfo(),
                                        tager.Current.Position, searchEntry.Length + 1, currentTag)));
                            }
                        }
                        else if (currentTag.Contains(keywordTag) || searchEntry == "*")
                        {
                            list.Add(CreateTagReference(tager.Current.TagFull,
                                new DataBaseEditorReference(((DataBaseEditorReference)ed).GetReferenceInfo(),
                                    tager.Current.Position, searchEntry.Length + 1, currentTag)));
                        }
                    }
                }

                // The enumerator is disposed per line, since a new one is created for each line.
                tager.Dispose();
                tager = null;
            }
        }

        private void SearchTagsGridEntries(List<MessageData> list, string searchEntry, bool isCaseSensitive,
            bool isMatchWholeWord, int line = -1)
        {
            // The full document name and the server type name together select this document's rows
            // in the tags grid.
            string documenti = Paths.GetDocumentFullNameFromPath(this.Path, Editor.Path, Editor.Extention);
            ServerType ser = ServerType.DatabaseEditor;

            List<string> nl = TagsGrid.SearchTagsGrid(ser.ToString(), documenti);
            foreach (string tagg in nl)
            {
                // Grid entries are prefixed with '@' when missing so the tag enumerator recognizes
                // them, and their references are labelled "Tags List".
                SearchTags(searchEntry, tagg.StartsWith('@'.ToString()) ? tagg : "@" + tagg, list,
                    GetEditorReference("Tags List"),
                    isCaseSensitive, isMatchWholeWord); //convert to SIEtags
            }
        }

        public override EditorReference GetEditorReference()
        {
            return new DataBaseEditorReference();
        }

        /// <summary>
        /// The start of the line of each match, in the order SearchTags reports the matches.
        /// </summary>
        private List<int> GetMatchLineOffsets(string searchEntry, string property, bool isCaseSensitive,
            bool isMatchWholeWord)
        {
            // Running start of the current line within the whole property, used to turn a
            // line-relative Position into an index in the full string.
            int offset = 0;
            List<int> offsets = new List<int>();
            foreach (string pro in property.Split('\n'))
            {
                List<MessageData> found = new List<MessageData>();
                // Each line is searched on its own with the same options as the caller, so the
                // count of matches per line agrees with the full search.
                SearchTags(searchEntry, pro, found, GetEditorReference("Enable"), isCaseSensitive, isMatchWholeWord);
                foreach (MessageData match in found)
                    offsets.Add(offset);
                // Adds one for the '\n' that Split removed; for "A\nB" the second line starts at
                // offset 2.
                offset += pro.Length + 1;
            }

            return offsets;
        }

        public EditorReference GetEditorReference(string info)
        {
            // The info string labels which property a match came from, such as "Enable" or "Tags
            // List".
            return new DataBaseEditorReference(info);
        }

        /// <summary>
        /// Gets the LogicalObjects used in the logic editor
        /// </summary>
        /// <returns></returns>
        public override IList<object> getLogicalObjects()
        {
            List<object> returner = new List<object>();
            // Searches every registered tag manager, not just one for this editor.
            Dictionary<string, TagManager> dict = TagManager.Managers;

            try
            {
                // Adds all the tags on the schema
                foreach (TagManager d in dict.Values)
                {
                    IList<object> list = d.Tags;

                    for (int i = 0; i < list.Count; i++)
                    {
                        ITag tag = list[i] as ITag;

                        // A tag belongs to this document when its server equals the editor's
                        // server and its group ends with the document's full name; entries that
                        // are not ITag are skipped.
                        if (tag != null)
                            if (tag.CommUri.Server == this.Editor.Server && tag.CommUri.Group.EndsWith(this.FullNameDocument))
                                returner.Add(tag);
                    }
                }
            }
            catch (Exception)
            {
                //ignore
            }

            return returner;
        }

        /// <summary>
        /// Gets separate string of tag names in the logic editor
        /// </summary>
        /// <param name="logicalObject"></param>
        /// <returns></returns>
        public override string getLogicalObjectDescription(object logicalObject)
        {
            // Tags are shown by the string value of their name; any other object falls back to
            // ToString.
            if (logicalObject is ITag)
                return ((ITag)logicalObject).Name.ValueString;
            else
                return logicalObject.ToString();
        }

        /// <summary>
        /// Logical editor icon for tags
        /// </summary>
        /// <param name="logicalObject"></param>
        /// <returns></returns>
        public override Uri getLogicalObjectIconUri(object logicalObject)
        {
            // Every object gets the same editor icon; the argument is not used.
            return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/DatabaseEditor.ico", "DatabaseEditor");
        }
    }
}
