/*
 * Keeps an events document's list of events and its header enable expression, and moves that data
 * between the editor view, the file, the search tools and the logic compiler. Save and SaveAs
 * first rebuild the event list from the view's changed wrappers, then the parameterless Save
 * compiles and writes the file. GetTagReferences walks the enable text and each event's
 * expression, tag trigger and condition, calling SearchTags on each; on replace it rewrites the
 * text and saves through SaveAndFillView, which raises FillViewEvent for the view. Validate
 * compiles the enable and event expressions in a throwaway compiler, while BuildDll compiles this
 * and every other events document the editor loads into one shared triggers assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using EventsEditor.Controls;
using EventsEditor.EventKernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using WPFHelpers;
using WPFHelpers.DataVirtualization;

namespace EventsEditor
{
    [DataContract(Name = "EventsDocument", Namespace = "EventsEditor")]
    public partial class EventsDocument : AbstractDocument
    {
        public delegate void FillView(EventsDocument document);
        /// <summary>
        /// Raised by SaveAndFillView after a replace has changed and saved the document, so a
        /// registered view can reload its rows.
        /// </summary>
        public event FillView? FillViewEvent;
        /// <summary>
        /// Does nothing while LogicalCompiler.ValidatingApplication is set. Before adding, it
        /// removes any handler with the same method, so registering the same method twice leaves
        /// one subscription instead of two.
        /// </summary>
        public void RegisterFillViewEvent(FillView handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;

            // Removal runs only when there is at least one subscriber; the handler is then added
            // in either case.
            if (this.FillViewEvent != null)
                UnregisterFillViewEvent(handler);

            this.FillViewEvent += handler;
        }
        /// <summary>
        /// Removes every subscription whose target method equals the handler's method. The target
        /// object is not compared, so a handler bound to another instance but using the same method
        /// is removed too. The while loop always runs once.
        /// </summary>
        public void UnregisterFillViewEvent(FillView handler)
        {
            while (true)
            {
                if (this.FillViewEvent == null)
                    break;

                // GetInvocationList returns a separate array, so removing delegates from the event
                // inside the loop does not disturb the iteration.
                var list = this.FillViewEvent.GetInvocationList();
                for (int i = 0; i < list.Length; i++)
                {
                    var del = list[i];
                    if (del.Method == handler.Method)
                    {
                        this.FillViewEvent -= (FillView)del;
                    }
                }
                break;
            }
        }


        /// <summary>
        /// One factory is shared by every document for BuildDll; Validate creates and disposes its
        /// own factory instead.
        /// </summary>
        private static LogicalFactory loFactory = new LogicalFactory();
        /// <summary>
        /// Holds the compiler created by the latest BuildDll; ClearExpression unloads it and
        /// Dispose disposes it.
        /// </summary>
        private ILogicalCompiler compiler;
        /// <summary>
        /// Static and shared by all documents; this class only sets it to true, in BuildDll just
        /// before compiling.
        /// </summary>
        public static bool DocumentsCompiled;
        private bool disposed;

        /// <summary>
        /// Serializable contract that is written to the file: _eventsSerialization holds the events
        /// in saved order and EventsHeader holds the Enable text and its compiled EnableLogic.
        /// </summary>
        public EventsList_Contract eventsList;

        public EventsDocument()
        {
            eventsList = new EventsList_Contract();            
        }

        /// <summary>
        /// Rebuilds the event list from changedItems, in that order. Each entry gives its Wrapper
        /// if set, otherwise the originalItems entry at its Index, and the wrapper's
        /// ItemAllocator.Selected is cast to IEvent and stored. The header enable text is then
        /// copied before the parameterless Save compiles and writes.
        /// </summary>
        public void Save(VirtualizingCollection<EventsWrapper> Items, EventsHeaderProperties headerProperties, IList<object> originalItems, List<IndexEventsWrapper> changedItems)
        {
            // The list is cleared first so that, once saved, it mirrors changedItems and nothing
            // else.
            this.eventsList._eventsSerialization.Clear();

            object? item = null;
            for (int index = 0; index < changedItems.Count; index++)
            {
                if (changedItems[index] != null)
                {
                    // A Wrapper takes precedence over an Index; an Index is used only when it lies
                    // inside originalItems.
                    if (changedItems[index].Wrapper != null)
                        item = changedItems[index].Wrapper;
                    else if (changedItems[index].Index >= 0 && changedItems[index].Index < originalItems.Count)
                        item = originalItems[changedItems[index].Index];
                }

                // Anything that is not an EventsWrapper is skipped; the selected item must
                // implement IEvent or the cast throws.
                if (item is EventsWrapper eventsWrapper)
                    this.eventsList._eventsSerialization.Add((IEvent)eventsWrapper.ItemAllocator.Selected);
            }

            // Copied here because the parameterless Save writes eventsList and does not read the
            // view's header properties.
            this.eventsList.EventsHeader.Enable = headerProperties.Enable;

            Save();
        }

        /// <summary>
        /// Same rebuild of the event list and enable text as the Save overload, then hands off to
        /// the parameterless SaveAs so the user can pick a target.
        /// </summary>
        public void SaveAs(VirtualizingCollection<EventsWrapper> Items, EventsHeaderProperties headerProperties, IList<object> originalItems, List<IndexEventsWrapper> changedItems)
        {
            this.eventsList._eventsSerialization.Clear();

            object? item = null;
            for (int index = 0; index < changedItems.Count; index++)
            {
                if (changedItems[index] != null)
                {
                    if (changedItems[index].Wrapper != null)
                        item = changedItems[index].Wrapper;
                    else if (changedItems[index].Index >= 0 && changedItems[index].Index < originalItems.Count)
                        item = originalItems[changedItems[index].Index];
                }

                if (item is EventsWrapper eventsWrapper)
                    this.eventsList._eventsSerialization.Add((IEvent)eventsWrapper.ItemAllocator.Selected);
            }

            this.eventsList.EventsHeader.Enable = headerProperties.Enable;

            SaveAs();
        }

        /// <summary>
        /// Writes the document to its own file, or falls back to SaveAs when it has none. The
        /// triggers assembly is rebuilt before the write; BuildDll's return value is not consulted,
        /// so only an exception stops the write. Any exception is logged, and then IsDirty stays
        /// set and Saved is not raised.
        /// </summary>
        public override void Save()
        {
            // When no engineering password is stored, the project-wide password is copied in, but
            // only if EPHC is empty or ValidateEPHC(null) accepts it; UpdateEPHC then recomputes
            // EPHC for the new password.
            if (string.IsNullOrEmpty(eventsList.EngineeringPassword))
            {
                if (string.IsNullOrEmpty(eventsList.EPHC) || eventsList.ValidateEPHC(null))
                {
                    eventsList.EngineeringPassword = ProjectSettingsHandler.EngineeringAccessPassword;
                    eventsList.UpdateEPHC();
                }
            }

            // A document without a file goes through SaveAs; the return prevents the write below
            // from running with no path.
            if (!HasFile)
            {
                SaveAs();
                return;
            }

            // A save to the document's own file is not cancelled, whatever an earlier Save As
            // dialog left in SaveCancel; the view reads it to raise Saved.
            SaveCancel = false;

            try
            {
                // Runs before the write, recompiling this and every other events document in the
                // editor into the shared assembly; if it throws, nothing is written.
                BuildDll(false);
                eventsList.Save(this.Path);
                // Cleared only after eventsList.Save returns, so a failed write leaves the
                // document marked dirty.
                this.IsDirty = false;
                if (Saved != null)
                    Saved(this, null);
            }
            catch (Exception ex)
            {
                // The failure is logged with this document's name and a blank editor reference,
                // then swallowed, so callers get no exception.
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new MessageData(ex, this.FullNameDocument, this.GetEditorReference()));
            }
        }

        /// <summary>
        /// Raised only by the parameterless Save after a successful write, with null event args.
        /// </summary>
        public override event EventHandler? Saved;

        /// <summary>
        /// Returns a new list of the stored events in saved order; after Dispose, when eventsList
        /// is null, the list is empty.
        /// </summary>
        public override IList<object> getLogicalObjects()
        {
            List<object> logicalObjects = new List<object>();

            if (this.eventsList != null)
            {
                for (int i = 0; i < this.eventsList._eventsSerialization.Count; i++)
                {
                    IEvent evnt = this.eventsList._eventsSerialization[i];
                    logicalObjects.Add(evnt);
                }
            }

            return logicalObjects;
        }

        /// <summary>
        /// An AbstractEvent is described by the name of its Type enum value; anything else falls
        /// back to its ToString.
        /// </summary>
        public override string getLogicalObjectDescription(object logicalObject)
        {
            if (logicalObject is AbstractEvent abstractEvent)
            {
                EnumEventType evtType = abstractEvent.Type;
                return evtType.ToString();
            }
            else
                return logicalObject.ToString();
        }

        /// <summary>
        /// Every logical object gets the same events icon, whatever object is passed.
        /// </summary>
        public override BitmapImage getLogicalObjectIcon(object logicalObject)
        {
            return WPFHelpers.Res.LoadBmpPackedImage(@"/Icons/EventsIcon.ico", "EventsEditor");
        }

        public override Uri getLogicalObjectIconUri(object logicalObject)
        {
            return WPFHelpers.Res.GetBmpPackedImageUri(@"/Icons/EventsIcon.ico", "EventsEditor");
        }

        public override Dictionary<ReservedWordsErrors, List<string>> UpdateReservedWords()
        {
            return OnUpdateReservedWords();
        }
        /// <summary>
        /// Collects tag and name matches from the header enable text and then, per event, from its
        /// expression, tag trigger or condition. Each section remembers where its matches start in
        /// the list in count, so the later steps touch only the matches just added. With replace
        /// set the matched text is rewritten to newName, and after every event is done the document
        /// is saved and the view refreshed once. An empty search entry returns an empty list.
        /// </summary>
        public override List<MessageData> GetTagReferences(string searchEntry, bool isCaseSensitive, bool isMatchWholeWord, bool replace, string newName)
        {
            List<MessageData> tagReferences = new List<MessageData>();

            if (string.IsNullOrEmpty(searchEntry))
                return tagReferences;

            // Set by any section that rewrites text; it decides whether the save and view refresh
            // run at the end.
            bool savedChanges = false;

            int count = 0;

            //Inside EnableLogic
            if (this.eventsList.EventsHeader.Enable != null)
            {
                // The enable text is searched only when it contains an '@'.
                if (this.eventsList.EventsHeader.Enable.Contains("@"))
                {
                    count = tagReferences.Count;
                    // These references carry "Enable" as their id, so the view can tell enable
                    // matches from event matches.
                    SearchTags(searchEntry, this.eventsList.EventsHeader.Enable, tagReferences, new EventsEditorReference("Enable"), isCaseSensitive, isMatchWholeWord);

                    // Every match in the enable text is rewritten, last first. Each removes Length-1
                    // characters starting at Column+1 and inserts newName there. For example,
                    // Column 3 and Length 6 remove the five characters at indices 4 to 8.
                    if (replace && tagReferences.Count > count)
                    {
                        savedChanges = true;
                        // Walking backwards rewrites matches later in the list first, so a change
                        // in length at one match does not move the start of matches still waiting,
                        // as long as those lie earlier in the text.
                        for (int r = tagReferences.Count - 1; r >= count; r--)
                        {
                            EventsEditorReference ed = (EventsEditorReference)tagReferences[r].m_Reference;
                            // Column counts within its (1-based) line, so the start of that line is added.
                            int lineOffset = this.eventsList.EventsHeader.Enable.Split('\n').Take(ed.Line - 1).Sum(l => l.Length + 1);
                            this.eventsList.EventsHeader.Enable = this.eventsList.EventsHeader.Enable.Remove(lineOffset + ed.Column + 1, ed.Length - 1);
                            this.eventsList.EventsHeader.Enable = this.eventsList.EventsHeader.Enable.Insert(lineOffset + ed.Column + 1, newName);
                        }
                    }
                }
            }

            //Inside event
            for (int i = 0; i < this.eventsList._eventsSerialization.Count; i++)
            {
                IEvent evnt = this.eventsList._eventsSerialization[i];
                
                //ALL events
                if (evnt.ActionTypeIndex == (int)EventActionTypes.Expression && evnt.Expression != null)                
                {
                    // Only expressions containing an '@' or "SV" are searched; others add no
                    // references.
                    if (evnt.Expression.Contains("@") || evnt.Expression.Contains("SV"))
                    {
                        count = tagReferences.Count;

                        // For replace, the raw expression is searched so the reported positions
                        // line up with the text that gets rewritten. For a plain search each line
                        // is first passed through LogicalUnit.ProcessLineComments, with isComment
                        // carried from one line to the next, and the search runs on that processed
                        // text instead.
                        if (replace)
                        {
                            // GetEditorReference returns a blank reference; ItemIndex and
                            // ActionType are filled in further down.
                            SearchTags(searchEntry, evnt.Expression, tagReferences, GetEditorReference(), isCaseSensitive, isMatchWholeWord);
                        }
                        else
                        {
                            string[] lines = evnt.Expression.Split('\n');
                            int lineCount = lines.Length;

                            StringBuilder sb = new StringBuilder();
                            bool isComment = false;

                            for (int k = 0; k < lineCount; k++)
                            {
                                string line = LogicalUnit.ProcessLineComments(lines[k], ref isComment);                                
                                // Lines are joined again with '\n', so the line numbers SearchTags
                                // reports match those of the stored expression.
                                sb.Append(line + '\n');
                            }
                            
                            SearchTags(searchEntry, sb.ToString(), tagReferences, GetEditorReference(), isCaseSensitive, isMatchWholeWord);
                        }

                        //save row/collumn values (needed for replace algorithm)
                        if (tagReferences.Count > count)
                        {
                            if (replace)
                            {
                                savedChanges = true;

                                // For each line, how far earlier replacements on it have moved
                                // later columns. Here the matches are applied front to back, so
                                // each start is shifted by that sum; replacing a four-character
                                // span with the five-character name "Motor" moves every later
                                // match on that line one place right.
                                Dictionary<int, int> newPositions = new Dictionary<int, int>();
                                List<string> lines = evnt.Expression.Split('\n').ToList();
                                StringBuilder str;

                                for (int j = count; j < tagReferences.Count; j++)
                                {
                                    EventsEditorReference reference = (EventsEditorReference)tagReferences[j].m_Reference;
                                    // The +1 and Length-1 pair skips the reported span's first
                                    // character. With Column 2 and Length 5, col is 3 and the four
                                    // characters at indices 3 to 6 are replaced.
                                    int col = reference.Column + 1;

                                    if (!newPositions.ContainsKey(reference.Line))
                                    {
                                        newPositions.Add(reference.Line, 0);
                                    }
                                    else
                                    {
                                        col += newPositions[reference.Line];
                                    }

                                    int row = reference.Line - 1;
                                    int length = reference.Length - 1;

                                    // A match that no longer fits inside its line is skipped and
                                    // changes nothing.
                                    if (col >= 0 && lines[row].Length >= col + length)
                                    {
                                        lines[row] = lines[row].Remove(col, length);
                                        lines[row] = lines[row].Insert(col, newName);
                                        // Records the size change so later matches on the same
                                        // line land on their shifted positions.
                                        newPositions[reference.Line] += newName.Length - length;
                                    }
                                }

                                str = new StringBuilder();
                                foreach (string line in lines)
                                {
                                    // Stray '\r' characters are dropped so lines ending in "\r\n"
                                    // do not gain a second break when AppendLine adds its own.
                                    str.AppendLine(line.Replace("\n", "").Replace("\r", ""));
                                }

                                // Cuts the line break AppendLine put after the last line; on
                                // Windows the expression is saved with "\r\n" between its lines.
                                evnt.Expression = str.ToString().Remove(str.ToString().LastIndexOf("\r\n"));
                            }

                            // Tags each new reference with the event's 1-based position and the
                            // Expression action type so the view can open the right row and field.
                            for (int k = count; k < tagReferences.Count; k++)
                            {
                                if (tagReferences[k].m_Reference is EventsEditorReference)
                                {
                                    //Line contains also the ItemIndex
                                    ((EventsEditorReference)tagReferences[k].m_Reference).ItemIndex = i + 1;
                                    ((EventsEditorReference)tagReferences[k].m_Reference).ActionType = EventActionTypes.Expression.ToString();
                                }
                            }
                        }
                    }
                }

                //TAG TRIGGER
                if (evnt is IEventTagTrigger)
                {
                    // Tag triggers are searched as they stand; the text is not run through the
                    // comment handling used for expressions.
                    count = tagReferences.Count;
                    SearchTags(searchEntry, ((IEventTagTrigger)evnt).TagTrigger, tagReferences, evnt.GetEditorReference(), isCaseSensitive, isMatchWholeWord);

                    //save row/collumn values (needed for replace algorithm)
                    if (tagReferences.Count > count)
                    {
                        // On replace the whole tag trigger becomes newName, not just the matched
                        // part.
                        if (replace)
                        {
                            savedChanges = true;
                            ((IEventTagTrigger)evnt).TagTrigger = newName;
                        }

                        // The 1-based event position is stored on each new reference for
                        // navigation; ActionType is not set for triggers.
                        for (int k = count; k < tagReferences.Count; k++)
                        {
                            if (tagReferences[k].m_Reference is EventsEditorReference)
                            {
                                //This line has itemIndex
                                ((EventsEditorReference)tagReferences[k].m_Reference).ItemIndex = i + 1;
                            }
                        }
                    }
                }
                //CONDITION TRIGGER
                else if (evnt is IEventConditionTrigger)
                {
                    // Only reached when the event is not a tag trigger; an event matching both
                    // interfaces is searched as a tag trigger only.
                    count = tagReferences.Count;
                    SearchTags(searchEntry, ((IEventConditionTrigger)evnt).ConditionTrigger, tagReferences, evnt.GetEditorReference(), isCaseSensitive, isMatchWholeWord);

                    //save row/collumn values (needed for replace algorithm)
                    if (tagReferences.Count > count)
                    {
                        // As with the enable text, every match in the condition is rewritten,
                        // last first, using the same Column+1 and Length-1 offsets.
                        if (replace)
                        {
                            savedChanges = true;
                            // Walks backwards for the same reason as the enable text; lineOffset
                            // turns each match's line and column into a position within the whole
                            // condition.
                            for (int r = tagReferences.Count - 1; r >= count; r--)
                            {
                                EventsEditorReference ed = (EventsEditorReference)tagReferences[r].m_Reference;
                                int lineOffset = ((IEventConditionTrigger)evnt).ConditionTrigger.Split('\n').Take(ed.Line - 1).Sum(l => l.Length + 1);
                                ((IEventConditionTrigger)evnt).ConditionTrigger = ((IEventConditionTrigger)evnt).ConditionTrigger.Remove(lineOffset + ed.Column + 1, ed.Length - 1);
                                ((IEventConditionTrigger)evnt).ConditionTrigger = ((IEventConditionTrigger)evnt).ConditionTrigger.Insert(lineOffset + ed.Column + 1, newName);
                            }
                        }

                        // As with tag triggers, only the 1-based event position is stored on each
                        // new reference.
                        for (int k = count; k < tagReferences.Count; k++)
                        {
                            if (tagReferences[k].m_Reference is EventsEditorReference)
                            {
                                ((EventsEditorReference)tagReferences[k].m_Reference).ItemIndex = i + 1;
                            }
                        }
                    }
                }
            }

            // One save and refresh covers every section that changed. Dispatcher.CurrentDispatcher
            // belongs to the calling thread, so the call runs synchronously before the references
            // are returned.
            if (savedChanges)
                Dispatcher.CurrentDispatcher.Invoke(new Action(SaveAndFillView));

            return tagReferences;
        }
        /// <summary>
        /// Scans property line by line, numbering lines from 1, in two passes per line: tag matches
        /// found by TagEnumerator, then plain-text matches of the entry against library function
        /// names and SearchHelper keys. Every match is added to list with ed's Id and Type and the
        /// line, position and length found; ed must be an EventsEditorReference or the cast throws.
        /// </summary>
        public override void SearchTags(string searchEntry, string property, List<MessageData> list, EditorReference ed, bool isCaseSensitive, bool isMatchWholeWord, int line = -1, int column = -1, int rowGroup = -1, int tableLine = -1, int tableColumn = -1, int Inline = -1, int TableCellInline = -1)
        {
            // Empty or null text adds nothing.
            if (string.IsNullOrEmpty(property))
                return;

            // Lines are split on '\n' only, so any '\r' stays at the end of its line and line
            // numbers count '\n' breaks.
            List<string> lines = property.Split('\n').ToList();
            int lineNumber = 0;

            foreach (string info in lines)
            {
                lineNumber++;
                TagEnumerator d = new TagEnumerator(info, null);

                while (d.MoveNext())
                {
                    string tagFull = "";
                    string searchItem = "";

                    // Without case sensitivity both sides are upper-cased copies; the reported
                    // text is still the tag as written.
                    if (isCaseSensitive)
                    {
                        tagFull = d.Current.TagFull;
                        searchItem = searchEntry;
                    }
                    else
                    {
                        tagFull = d.Current.TagFull.ToUpper();
                        searchItem = searchEntry.ToUpper();
                    }

                    // A leading '@' is dropped from both sides, so "@Pump" and "Pump" find the
                    // same tags.
                    if (tagFull.StartsWith("@"))
                        tagFull = tagFull.Substring(1);

                    if (searchItem.StartsWith("@"))
                        searchItem = searchItem.Substring(1);

                    // Whole-word matching needs exact equality, or an entry of "*" matches every
                    // tag; the reported length is the tag's full length.
                    if (isMatchWholeWord)
                    {
                        if (tagFull.Equals(searchItem) || searchEntry == "*")
                        {
                            list.Add(CreateTagReference(d.Current.TagFull, new EventsEditorReference(((EventsEditorReference)ed).Id, ((EventsEditorReference)ed).Type, lineNumber, d.Current.Position, d.Current.TagFull.Length)));
                        }
                    }
                    else
                    {
                        // Reached only when the entry began with two '@' characters, as one has
                        // already been dropped; "@@Pu" then matches tags starting with "Pu".
                        if (searchItem.StartsWith("@"))
                        {
                            searchItem = searchItem.Substring(1);
                            if (tagFull.StartsWith(searchItem) || searchEntry == "@*")
                            {
                                // Outside whole-word mode the reported length is the entry's
                                // length plus one. Replace code subtracts that one again, so for
                                // the entry "Pump" it reports 5 and a replace removes 4
                                // characters.
                                list.Add(CreateTagReference(d.Current.TagFull, new EventsEditorReference(((EventsEditorReference)ed).Id, ((EventsEditorReference)ed).Type, lineNumber, d.Current.Position, searchEntry.Length + 1)));
                            }
                        }
                        else if (searchItem.StartsWith("*") && searchItem.EndsWith("*"))
                        {
                            searchItem = searchItem.Replace("*", "");
                            if (tagFull.Contains(searchItem))
                            {
                                list.Add(CreateTagReference(d.Current.TagFull, new EventsEditorReference(((EventsEditorReference)ed).Id, ((EventsEditorReference)ed).Type, lineNumber, d.Current.Position, searchEntry.Length + 1)));
                            }
                        }
                        else if (searchItem.StartsWith("*"))
                        {
                            searchItem = searchItem.Substring(1);
                            if (tagFull.EndsWith(searchItem))
                            {
                                list.Add(CreateTagReference(d.Current.TagFull, new EventsEditorReference(((EventsEditorReference)ed).Id, ((EventsEditorReference)ed).Type, lineNumber, d.Current.Position, searchEntry.Length + 1)));
                            }
                        }
                        else if (searchItem.EndsWith("*"))
                        {
                            searchItem = searchItem.Replace("*", "");
                            if (tagFull.StartsWith(searchItem))
                            {
                                list.Add(CreateTagReference(d.Current.TagFull, new EventsEditorReference(((EventsEditorReference)ed).Id, ((EventsEditorReference)ed).Type, lineNumber, d.Current.Position, searchEntry.Length + 1)));
                            }
                        }
                        else if (tagFull.Contains(searchItem) || searchEntry == "*")
                        {
                            list.Add(CreateTagReference(d.Current.TagFull, new EventsEditorReference(((EventsEditorReference)ed).Id, ((EventsEditorReference)ed).Type, lineNumber, d.Current.Position, searchEntry.Length + 1)));
                        }
                    }
                }
                // Each line gets its own enumerator, which is disposed once that line's tags are
                // checked.
                d.Dispose();
                d = null;

                // The second pass treats the entry as a name. An entry with a '.' is compared in
                // full against "name.member" pairs; otherwise the text after each occurrence may
                // be extended.
                bool strict = true;
                string function = searchEntry;

                if (function.Contains("."))
                {
                    strict = false;
                }

                function = function.Trim();

                // An argument list is cut off, so "Max(a, b)" is looked for as "Max".
                if (function.Contains("("))
                {
                    function = function.Remove(function.IndexOf("("));
                }

                int index = info.IndexOf(function);

                // Entries that still contain an '@' skip this pass, so tag searches are not also
                // reported as names.
                while (index >= 0 && !function.Contains('@'))
                {
                    string tempFunction = function;
                    bool indentifiedFunction = false;

                    if (strict)
                    {
                        // Extends the occurrence with the ASCII letters that follow it. Searching
                        // "Ma" in "Max(1)" gives "Max"; a digit, underscore or bracket stops the
                        // extension.
                        for (int i = index + function.Length; i < info.Length; i++)
                        {
                            if (!System.Text.RegularExpressions.Regex.IsMatch(info[i].ToString(), "^[a-zA-Z]+$"))
                            {
                                break;
                            }
                            else
                            {
                                tempFunction = tempFunction.Insert(tempFunction.Length, info[i].ToString());
                            }
                        }
                    }

                    //All lib functions
                    if (strict)
                    {
                        // Whole-word mode compares the entry itself, otherwise the extended word;
                        // case is folded only without case sensitivity. Only the first equal
                        // library header is added, at the occurrence's position and with the
                        // compared text's length.
                        foreach (string header in PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.Keys)
                        {
                            if ((!isCaseSensitive ? header.ToLower() : header) == (!isCaseSensitive ? (isMatchWholeWord ? function : tempFunction).ToLower() : (isMatchWholeWord ? function : tempFunction)))
                            {
                                list.Add(CreateTagReference(header, new EventsEditorReference(((EventsEditorReference)ed).Id, ((EventsEditorReference)ed).Type, lineNumber, index, (isMatchWholeWord ? function : tempFunction).Length)));
                                indentifiedFunction = true;
                                break;
                            }
                        }

                        // SearchHelper keys are tried only when no library header matched this
                        // occurrence.
                        if (!indentifiedFunction)
                        {
                            foreach (string subproject in ProjectSettingsHandler.SearchHelper.Keys)
                            {
                                if ((!isCaseSensitive ? subproject.ToLower() : subproject) == (!isCaseSensitive ? (isMatchWholeWord ? function : tempFunction).ToLower() : (isMatchWholeWord ? function : tempFunction)))
                                {
                                    list.Add(CreateTagReference(subproject, new EventsEditorReference(((EventsEditorReference)ed).Id, ((EventsEditorReference)ed).Type, lineNumber, index, (isMatchWholeWord ? function : tempFunction).Length)));
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A dotted entry is split against the first header it starts with and
                        // compared to each "header.member" pair. The extension above ran only in
                        // strict mode, so both choices here are the entry itself, compared exactly
                        // and with case.
                        foreach (string header in PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.Keys)
                        {
                            if (function.StartsWith(header))
                            {
                                List<string> libMethods = new List<string>();
                                // TryGetValue replaces the empty list with the header's own member
                                // list.
                                PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.TryGetValue(header, out libMethods);

                                foreach (string libMethod in libMethods)
                                {
                                    if ((header + "." + libMethod).Equals(isMatchWholeWord ? function : tempFunction))
                                    {
                                        list.Add(CreateTagReference(header + "." + libMethod, new EventsEditorReference(((EventsEditorReference)ed).Id, ((EventsEditorReference)ed).Type, lineNumber, index, (isMatchWholeWord ? function : tempFunction).Length)));
                                        indentifiedFunction = true;
                                        break;
                                    }
                                }
                                // The search stops at the first header that prefixes the entry,
                                // whether or not one of its members matched.
                                break;
                            }
                        }

                        if (!indentifiedFunction)
                        {
                            // Same dotted comparison against SearchHelper keys and their member
                            // lists, tried only when no library member matched.
                            foreach (string subproject in ProjectSettingsHandler.SearchHelper.Keys)
                            {
                                if (function.StartsWith(subproject))
                                {
                                    List<string> variables = new List<string>();
                                    ProjectSettingsHandler.SearchHelper.TryGetValue(subproject, out variables);

                                    foreach (string variableMethod in variables)
                                    {
                                        if ((subproject + "." + variableMethod).Equals(isMatchWholeWord ? function : tempFunction))
                                        {
                                            list.Add(CreateTagReference(subproject + "." + variableMethod, new EventsEditorReference(((EventsEditorReference)ed).Id, ((EventsEditorReference)ed).Type, lineNumber, index, (isMatchWholeWord ? function : tempFunction).Length)));
                                            indentifiedFunction = true;
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }

                    // Searching again from one past the last start finds every occurrence on the
                    // line, overlapping ones included.
                    index = info.IndexOf(function, index + 1);
                }
            }
        }

        /// <summary>
        /// Returns a blank reference; GetTagReferences fills in ItemIndex and, for expressions,
        /// ActionType.
        /// </summary>
        public override EditorReference GetEditorReference()
        {
            return new EventsEditorReference();
        }
        /// <summary>
        /// Builds a reference carrying info as its id, as done for "Enable".
        /// </summary>
        public EditorReference GetEditorReference(string info)
        {
            return new EventsEditorReference(info);
        }

        /// <summary>
        /// Reading gives "" instead of null. Writing only replaces the text: EnableLogic is not
        /// rebuilt, so it keeps the old expression until UpdateEnableLogic runs again, as in
        /// Validate and BuildDll.
        /// </summary>
        public string Enable
        {
            get
            {
                if (eventsList.EventsHeader.Enable == null)
                    return "";

                return this.eventsList.EventsHeader.Enable;
            }
            set
            {
                if (eventsList.EventsHeader.Enable != value)
                {
                    eventsList.EventsHeader.Enable = value;
                }
            }
        }

        /// <summary>
        /// Passes the engine, this document, 2 and activate on to the compiled enable expression;
        /// nothing happens while EnableLogic has not been built. The while loop always runs once.
        /// </summary>
        public override void Subscribe(IEngine eng, bool activate)
        {
            while (true)
            {
                if (this.eventsList.EventsHeader.EnableLogic == null)
                    break;
                
                eventsList.EventsHeader.EnableLogic.Subscribe(eng, this, 2, activate);
                break;
            }
        }

        /// <summary>
        /// Built lazily from this document's compiled group name on the first read and cached after
        /// that, so later changes to Enable are not picked up here.
        /// </summary>
        public ILogicalExpr? EnableLogic
        {
            get
            {
                while (true)
                {
                    if (this.eventsList.EventsHeader.EnableLogic != null)
                        break;

                    eventsList.EventsHeader.UpdateEnableLogic(Paths.ReturnCompiledGroupName(this.FullName, this.Editor.DocDirectory));
                    break;
                }

                return eventsList.EventsHeader.EnableLogic;
            }
        }

        /// <summary>
        /// Unloads the compiler from the last BuildDll but keeps the reference; before any build it
        /// does nothing.
        /// </summary>
        public void ClearExpression()
        {
            while (true)
            {
                if (this.compiler == null)
                    return;

                compiler.Unload();
                break;
            }
        }

        /// <summary>
        /// Requires EnableLogic to be built already, as the field is read directly. A string
        /// constant is executed on the spot; otherwise the text of the last result is parsed as a
        /// bool, and false is returned when there is none or it does not parse.
        /// </summary>
        public bool EnableResult
        {
            get
            {
                if (this.eventsList.EventsHeader.EnableLogic.IsStringConstant)
                    return this.eventsList.EventsHeader.EnableLogic.Execute<bool>();

                bool value = false;
                if (this.eventsList.EventsHeader.EnableLogic.LastResult != null)
                    bool.TryParse(this.eventsList.EventsHeader.EnableLogic.LastResult.ToString(), out value);

                return value;
            }
        }

        /// <summary>
        /// Runs the enable expression on every call and returns its bool result; no earlier value
        /// is compared.
        /// </summary>
        public bool EnableChanged()
        {
            var trigger = this.eventsList.EventsHeader.EnableLogic.Execute<bool>();
            return trigger;
        }

        /// <summary>
        /// Collects errors for the enable text and every event, starting from the base result and
        /// clearing valid on any error. Both modes compile the enable and event expressions in a
        /// throwaway compiler that writes no DLL. The detailed mode also runs each text through a
        /// tag enumerator and reports its tag errors.
        /// </summary>
        public override bool Validate(ref List<MessageData> errors, bool detailedValition)
        {
            bool valid = false;

            if (detailedValition)
            {
                valid = base.Validate(ref errors, detailedValition);

                string path = Kernel.Helpers.Paths.ReturnCompiledGroupName(this.FullName, this.Editor.DocDirectory);

                LogicalFactory lo = new LogicalFactory();
                // A separate factory and compiler keep this check away from the compiler field and
                // the shared factory that BuildDll uses; both are disposed at the end.
                ILogicalCompiler compiler = lo.CreateCompiler(true);
                compiler.GenerateDll = false;

                // Rebuilt from the current text first, so the EnableLogic read on the next line is
                // never stale.
                this.eventsList.EventsHeader.UpdateEnableLogic(path);
                compiler.Units.Add(EnableLogic);

                //Enable
                if (!string.IsNullOrEmpty(this.eventsList.EventsHeader.Enable))
                {
                    // The literals true and false, in any case, hold no tags and skip the tag
                    // check.
                    if (!this.eventsList.EventsHeader.Enable.ToUpper().Equals("TRUE") && !this.eventsList.EventsHeader.Enable.ToUpper().Equals("FALSE"))
                    {
                        using (TagEnumerator d = new GeneralTagEnumerator(this.Enable, null))
                        {
                            while (d.MoveNext())
                            {
                                if (d.Current == null)
                                    continue;

                                KeyValuePair<EnumTagStringErrors, string> value = d.Current.ErrorCode;
                                if (value.Key != EnumTagStringErrors.NoError)
                                {
                                    // Enable errors point at the "Enable" reference so the view
                                    // can focus the enable field.
                                    errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", value.Key, value.Value), "Enable", ""), this.FullNameDocument, null, this.Path, new EventsEditorReference("Enable")));
                                    valid = false;
                                }
                            }
                        }
                    }
                }

                //Events
                for (int index = 0; index < eventsList._eventsSerialization.Count; index++)
                {
                    IEvent evnt = eventsList._eventsSerialization[index];
                    // Found through the public EventsSerialization list; adding 1 gives the item
                    // number shown to the user.
                    int indexSave = eventsList.EventsSerialization.IndexOf(evnt);

                    if (evnt.ActionTypeIndex == (int)EventActionTypes.Expression)
                    {
                        // Adds whatever expression object the event holds; Validate does not
                        // rebuild it from the current text the way BuildDll does.
                        compiler.Units.Add(evnt.LogicalExpression);

                        if (!string.IsNullOrEmpty(evnt.Expression))
                        {
                            using (TagEnumerator d = new TagEnumerator(evnt.Expression, null))
                            {
                                while (d.MoveNext())
                                {
                                    if (d.Current == null)
                                        continue;

                                    KeyValuePair<EnumTagStringErrors, string> value = d.Current.ErrorCode;
                                    if (value.Key != EnumTagStringErrors.NoError)
                                    {
                                        errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", value.Key, value.Value), string.Format("Item {0}", indexSave + 1), "Expression"), this.FullNameDocument, null, this.Path, evnt.GetEditorReference()));
                                        valid = false;
                                    }
                                }
                            }
                        }
                    }

                    if (evnt is IEventTagTrigger)
                    {
                        compiler.Units.Add(((IEventTagTrigger)evnt).TagTriggerExpression);

                        if (!string.IsNullOrEmpty(((IEventTagTrigger)evnt).TagTrigger))
                        {
                            // Every '@' is removed and one added at the front, so "Pump" and
                            // "@Pump" are both checked as "@Pump".
                            using (TagEnumerator d = new GeneralTagEnumerator("@" + ((IEventTagTrigger)evnt).TagTrigger.Replace("@", ""), null))
                            {
                                while (d.MoveNext())
                                {
                                    if (d.Current == null)
                                        continue;

                                    KeyValuePair<EnumTagStringErrors, string> value = d.Current.ErrorCode;
                                    if (value.Key != EnumTagStringErrors.NoError)
                                    {
                                        errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", value.Key, value.Value), string.Format("Item {0}", indexSave + 1), "Tag Trigger"), this.FullNameDocument, null, Path, evnt.GetEditorReference()));
                                        valid = false;
                                    }
                                }
                            }                                      
                        }
                    }
                    else if (evnt is IEventConditionTrigger)
                    {
                        compiler.Units.Add(((IEventConditionTrigger)evnt).ConditionTriggerExpression);

                        if (!string.IsNullOrEmpty(((IEventConditionTrigger)evnt).ConditionTrigger))
                        {
                            // The literals true and false, in any case, skip the tag check, as for
                            // the enable text.
                            if (!((IEventConditionTrigger)evnt).ConditionTrigger.ToUpper().Equals("TRUE") && !((IEventConditionTrigger)evnt).ConditionTrigger.ToUpper().Equals("FALSE"))
                            {                                       
                                using (TagEnumerator d = new GeneralTagEnumerator("@" + ((IEventConditionTrigger)evnt).ConditionTrigger.Replace("@", ""), null))
                                {
                                    while (d.MoveNext())
                                    {
                                        if (d.Current == null)
                                            continue;

                                        KeyValuePair<EnumTagStringErrors, string> value = d.Current.ErrorCode;
                                        if (value.Key != EnumTagStringErrors.NoError)
                                        {
                                            errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", value.Key, value.Value), string.Format("Item {0}", indexSave + 1), "Condition"), this.FullNameDocument, null, Path, evnt.GetEditorReference()));
                                            valid = false;
                                        }
                                    }
                                }                                            
                            }
                        }
                    }
                }

                // Each compiler error is reported with the unit's id in its reference, so the view
                // can find the event that produced it.
                if (!compiler.Compile(true))
                {
                    foreach (ICompilationError error in compiler.Errors)
                    {
                        string message = string.Format(StringTable.GeneralValidation_Error, error.Error, "Compiler", "Code");
                        errors.Add(new MessageData(message, this.FullNameDocument, error.Line.ToString(), Path, new EventsEditorReference(null, error.Unit.Id)));
                    }
                    valid = false;
                }

                // The factory is disposed, then the compiler is cleared and disposed, so nothing
                // built for validation outlives the call.
                lo.Dispose();
                compiler.Clear();
                compiler.Dispose();
            }
            else
            {
                // The quick mode skips the tag checks and relies only on the compiler.
                valid = base.Validate(ref errors, detailedValition);

                string path = Kernel.Helpers.Paths.ReturnCompiledGroupName(this.FullName, this.Editor.DocDirectory);

                LogicalFactory lo = new LogicalFactory();
                ILogicalCompiler compiler = lo.CreateCompiler(true);
                compiler.GenerateDll = false;

                this.eventsList.EventsHeader.UpdateEnableLogic(path);
                compiler.Units.Add(EnableLogic);

                for (int index = 0; index < eventsList._eventsSerialization.Count; index++)
                {
                    IEvent evnt = eventsList._eventsSerialization[index];

                    if (evnt.ActionTypeIndex == (int)EventActionTypes.Expression)
                        compiler.Units.Add(evnt.LogicalExpression);

                    if (evnt is IEventTagTrigger)
                        compiler.Units.Add(((IEventTagTrigger)evnt).TagTriggerExpression);

                    // Uses a separate if, so an event implementing both trigger interfaces adds
                    // both expressions here.
                    if (evnt is IEventConditionTrigger)
                        compiler.Units.Add(((IEventConditionTrigger)evnt).ConditionTriggerExpression);
                }

                if (!compiler.Compile(true))
                {
                    foreach (ICompilationError error in compiler.Errors)
                    {
                        string message = string.Format(StringTable.GeneralValidation_Error, error.Error, "Compiler", "Code");
                        errors.Add(new MessageData(message, this.FullNameDocument, error.Line.ToString(), Path, new EventsEditorReference(null, error.Unit.Id)));
                    }
                    valid = false;
                }

                lo.Dispose();
                compiler.Clear();
                compiler.Dispose();
            }

            return valid;
        }

        /// <summary>
        /// Compiles this document and every other events document the editor loads into one
        /// assembly named Triggers at the events path, and returns whether compilation succeeded.
        /// At runtime an existing triggers DLL in Folder is reused and nothing is compiled.
        /// </summary>
        public override bool BuildDll(bool isRuntime = false)
        {
            if (isRuntime)
            {
                if (System.IO.File.Exists(System.IO.Path.Combine(this.Folder, "SmartView.CustomLogic.") + "Triggers" + ".dll"))
                {
                    return true;
                }
            }

            // All documents are loaded because the triggers assembly holds the expressions of
            // every events document, not only this one.
            IList<IDocument> docs = base.Editor.LoadAllDocuments();

            // Replaces the field, so ClearExpression and Dispose act on the compiler from the most
            // recent build.
            compiler = loFactory.CreateCompiler(true);
            compiler.GenerateDll = true;

            string compiledGroupName = Kernel.Helpers.Paths.ReturnCompiledGroupName(this.FullName, this.Editor.DocDirectory);

            // enable...
            eventsList.EventsHeader.UpdateEnableLogic(compiledGroupName);
            compiler.Units.Add(eventsList.EventsHeader.EnableLogic);

            // Counts every event, so each unit name ends with the event's position. For group "G"
            // with a tag trigger first and a condition with an Expression action second, the names
            // are "G_Trigger0", "G_Condition1" and "G_Expression1".
            int index = 0;
            for (int indexSave = 0; indexSave < eventsList._eventsSerialization.Count; indexSave++)
            {
                IEvent evnt = eventsList._eventsSerialization[indexSave];
                ILogicalExpr? expr = null;

                // Matches on the concrete EventTagTrigger and EventCondition types, and only
                // events of those types get a new trigger expression from their current text.
                if (evnt is EventTagTrigger tagTrigger)
                {
                    tagTrigger.TagTriggerExpression = loFactory.CreateExpr(compiledGroupName + "_Trigger" + index, false);
                    tagTrigger.TagTriggerExpression.SourceCode = tagTrigger.TagTrigger;
                    expr = tagTrigger.TagTriggerExpression;
                }
                else if (evnt is EventCondition condition)
                {
                    condition.ConditionTriggerExpression = loFactory.CreateExpr(compiledGroupName + "_Condition" + index, false);
                    condition.ConditionTriggerExpression.SourceCode = condition.ConditionTrigger;
                    expr = condition.ConditionTriggerExpression;
                }

                // Only Expression actions get a new unit; an event that already holds a
                // LogicalExpression keeps it, and it is still added below.
                if (evnt.ActionTypeIndex == (int)EventActionTypes.Expression)
                {
                    evnt.LogicalExpression = loFactory.CreateUnit(compiledGroupName + "_Expression" + index, false);
                    evnt.LogicalExpression.SourceCode = evnt.Expression;
                }

                if (expr != null)
                    compiler.Units.Add(expr);

                if (evnt.LogicalExpression != null)
                    compiler.Units.Add(evnt.LogicalExpression);

                index++;
            }

            foreach (var v in docs)
            {
                EventsDocument? doc = v as EventsDocument;
                // This document was added above, so it is skipped by FullName.
                if (doc == null || this.FullName == doc.FullName)
                    continue;

                string docGroupName = Kernel.Helpers.Paths.ReturnCompiledGroupName(doc.FullName, doc.Editor.DocDirectory);
                // Rebuilding the other documents' expressions replaces the logic objects on those
                // document instances as well.
                doc.eventsList.EventsHeader.UpdateEnableLogic(docGroupName);
                compiler.Units.Add(doc.eventsList.EventsHeader.EnableLogic);

                // Unit names restart at 0 for each document; the group name keeps them apart.
                int docIndex = 0;
                for (int i = 0; i < doc.eventsList._eventsSerialization.Count; i++)
                {
                    IEvent evnt = doc.eventsList._eventsSerialization[i];
                    ILogicalExpr? expr = null;

                    if (evnt is EventTagTrigger tagTrigger)
                    {
                        tagTrigger.TagTriggerExpression = loFactory.CreateExpr(docGroupName + "_Trigger" + docIndex, false);
                        tagTrigger.TagTriggerExpression.SourceCode = tagTrigger.TagTrigger;
                        expr = tagTrigger.TagTriggerExpression;
                    }
                    else if (evnt is EventCondition condition)
                    {
                        condition.ConditionTriggerExpression = loFactory.CreateExpr(docGroupName + "_Condition" + docIndex, false);
                        condition.ConditionTriggerExpression.SourceCode = condition.ConditionTrigger;
                        expr = condition.ConditionTriggerExpression;
                    }

                    if (evnt.ActionTypeIndex == (int)EventActionTypes.Expression)
                    {
                        evnt.LogicalExpression = loFactory.CreateUnit(docGroupName + "_Expression" + docIndex, false);
                        evnt.LogicalExpression.SourceCode = evnt.Expression;
                    }

                    if (expr != null)
                        compiler.Units.Add(expr);

                    if (evnt.LogicalExpression != null)
                        compiler.Units.Add(evnt.LogicalExpression);

                    docIndex++;
                }
            }

            // Fixes the output name, kind and folder of the shared assembly that every events
            // document compiles into.
            compiler.EditorType = "Trigger";
            compiler.Name = "Triggers";
            compiler.Path = Kernel.Helpers.Paths.EventsPath;
            // Set before compiling, whatever the result.
            DocumentsCompiled = true;
            return compiler.Compile(false);
        }
        /// <summary>
        /// Runs once; later calls return at once. Only an explicit dispose releases the compiler
        /// and the event list, and setting them to null makes getLogicalObjects return an empty
        /// list afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                if (compiler != null)
                {
                    this.compiler.Dispose();
                    this.compiler = null!;
                }
                if (this.eventsList != null)
                {
                    this.eventsList.Dispose();
                    this.eventsList = null!;
                }
            }

            base.Dispose(disposing);
            disposed = true;
        }

        /// <summary>
        /// Skipped entirely in unit tests. Otherwise saves through the parameterless Save, then
        /// lets each registered view reload. The while loop always runs once.
        /// </summary>
        private void SaveAndFillView()
        {
            while (true)
            {
                if (ProjectSettingsHandler.IsUnitTest)
                    break;

                Save();
                if (FillViewEvent != null)
                    FillViewEvent(this);

                break;
            }
        }
    }
}
