/*
 * Finds, renames and builds the tag content of a rule document, picking by Type between its
 * rule-set (0), rules (1) and facts (2) configurations. GetTagReferences goes through each text
 * field of that configuration and hands it to SearchTags. SearchTags splits the text into lines
 * and records a reference with line, column and length for every matching tag. When replace is
 * set, those references drive either an in-place edit of the matched characters or a swap of the
 * whole field for the new name, and any change ends in one SaveNow. ReplaceFacts rewrites '#' tags
 * in rule expressions and saves through SaveSuppressed. BuildDll and GetFlowchartDiagramItems read
 * the same configuration objects, and GetFlowchartDiagramItems rebuilds the shared flowchartItems
 * list on every call.
 */
using Editors;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using RuleBasedSystemEditor.Objects;
using RuleBasedSystemEditor.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Threading;

namespace RuleBasedSystemEditor
{
    public partial class RBSDocument : AbstractDocument, IReferencedObject
    {
        #region Aux Methods

        /// <summary>
        /// Puts values in place of '#' tags in the Property, Value and, for between conditions,
        /// ValueBefore text of every rule expression, keyed by dic. It does nothing unless dic is
        /// non-null, Type is 1 and rulesConfig exists. A matched key is replaced with
        /// string.Replace, so every occurrence of the key text in that field changes, not just the
        /// one inside the tag.
        /// </summary>
        public void ReplaceFacts(Dictionary<string, string> dic)
        {
            if (dic != null)
            {
                bool found = false;
                if (Type == 1
                    && rulesConfig != null)
                {
                    foreach (Rule rule in rulesConfig.Rules)
                    {
                        foreach (RuleExpression re in rule.Expressions)
                        {
                            foreach (var pair in dic)
                            {
                                // Each pair gets a fresh enumerator over the field's current text,
                                // so text written for an earlier key is scanned again for later
                                // keys.
                                ScreenTagEnumerator ste = new ScreenTagEnumerator(re.Property);
                                while (ste.MoveNext())
                                {
                                    // The key gets a leading '#' and both sides are uppercased.
                                    // Key "Level" matches the tag "#Level", and because only the
                                    // key text is replaced, the '#' stays: value "Tank" turns
                                    // "#Level" into "#Tank". A null current item or tag counts as
                                    // no match.
                                    if (ste.Current?.ScreenTag?.ToUpper() == "#"+pair.Key.ToUpper())
                                    {
                                        re.Property = re.Property.Replace(pair.Key, pair.Value);
                                        found = true;
                                    }
                                }
                                ste = new ScreenTagEnumerator(re.Value);
                                while (ste.MoveNext())
                                {
                                    if (ste.Current?.ScreenTag?.ToUpper() == "#" + pair.Key.ToUpper())
                                    {
                                        re.Value = re.Value.Replace(pair.Key, pair.Value);
                                        found = true;
                                    }
                                }
                                // Only between conditions carry the second bound ValueBefore, so
                                // only they get a third scan.
                                if (re.ConditionExpression is IConditionBetween cb)
                                {
                                    ste = new ScreenTagEnumerator(cb.ValueBefore);
                                    while (ste.MoveNext())
                                    {
                                        if (ste.Current?.ScreenTag?.ToUpper() == "#" + pair.Key.ToUpper())
                                        {
                                            cb.ValueBefore = cb.ValueBefore.Replace(pair.Key, pair.Value);
                                            found = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // found spans every rule, expression and key, so any number of replacements
                    // costs a single save. Invoke on the calling thread's dispatcher waits for
                    // SaveSuppressed to finish before returning.
                    if (found)
                    {
                        Dispatcher.CurrentDispatcher.Invoke(new System.Action(SaveSuppressed));
                    }
                }
            }
        }

        public void SaveForced()
        {
            // Both branches call Save. The only difference is that a document without a file is
            // marked HasFile before saving.
            if (!HasFile)
            {
                HasFile = true;
                Save();
            }
            else
            {
                Save();
            }
        }

        #endregion

        #region BuildDll

        /// <summary>
        /// A rule-set configuration wins over a rules configuration, and with neither loaded false
        /// is returned. Otherwise the result is whatever the chosen configuration's Build reports
        /// for isRuntime, Name and Folder.
        /// </summary>
        public override bool BuildDll(bool isRuntime = false)
        {
            if (ruleSetsConfig == null)
            {
                if (rulesConfig == null)
                {
                    return false;
                }
                return rulesConfig.Build(isRuntime, Name, Folder);
            }
            return ruleSetsConfig.Build(isRuntime, Name, Folder);
        }

        #endregion

        #region Search

        /// <summary>
        /// Collects references to tags matching searchEntry in the configuration chosen by Type
        /// and, when replace is true, renames them to newName. Every SearchTags call appends to the
        /// one references list. Most replace branches clear the list after rewriting, so hits
        /// already applied are not returned. The document is saved once at the end if any field
        /// changed.
        /// </summary>
        public override List<MessageData> GetTagReferences(string searchEntry, bool isCaseSensitive, bool isMatchWholeWord, bool replace, string newName)
        {
            List<MessageData> references = new List<MessageData>();

            // dirty records whether any field was rewritten and decides the single SaveNow at the
            // end.
            bool dirty = false;
            // count is never changed, so references.Count > count means the last search found
            // something, and replace loops walk back to index 0.
            int count = 0;

            // RuleSet
            if (Type == 0)
            {
                if (ruleSetsConfig != null)
                {
                    // Enable is searched even when empty, since SearchTags returns at once on null
                    // or empty text.
                    SearchTags(searchEntry, ruleSetsConfig.Enable, references, GetEditorReference("Enable"), isCaseSensitive, isMatchWholeWord);

                    // Every Enable hit is applied, last first, each in its own line, since
                    // Column counts within the line SearchTags split it from. Trigger holds a
                    // single tag, so only its newest reference is applied.
                    if (replace
                        && references.Count > count)
                    {
                        dirty = true;
                        List<string> enableLines = ruleSetsConfig.Enable.Split('\n').ToList();
                        for (int index = references.Count - 1; index >= count; index--)
                        {
                            RuleBasedSystemEditorReference rbsr = references[index].m_Reference as RuleBasedSystemEditorReference;
                            if (rbsr != null)
                            {
                                // The character at Column is kept and the next Length - 1
                                // characters make way for newName. With Column 4 and Length 6 on
                                // "a + @Tank1 > 0", Remove(5, 5) drops "Tank1" and Insert puts
                                // "Pump1" there, giving "a + @Pump1 > 0".
                                enableLines[rbsr.Line] = enableLines[rbsr.Line].Remove(rbsr.Column+1, rbsr.Length-1);
                                enableLines[rbsr.Line] = enableLines[rbsr.Line].Insert(rbsr.Column+1, newName);
                            }
                        }
                        // Splitting on '\n' leaves any '\r' at the end of each line, so joining on
                        // '\n' restores the original line endings.
                        ruleSetsConfig.Enable = string.Join("\n", enableLines);
                        // Clearing here keeps the Trigger check below from counting Enable hits as
                        // its own.
                        references.Clear();
                    }

                    if (!string.IsNullOrEmpty(ruleSetsConfig.Trigger))
                    {
                        SearchTags(searchEntry, ruleSetsConfig.Trigger, references, GetEditorReference("Trigger"), isCaseSensitive, isMatchWholeWord);

                        if (replace
                            && references.Count > count)
                        {
                            dirty = true;
                            RuleBasedSystemEditorReference rbsr = references[references.Count - 1].m_Reference as RuleBasedSystemEditorReference;
                            if (rbsr != null)
                            {
                                ruleSetsConfig.Trigger = ruleSetsConfig.Trigger.Remove(rbsr.Column+1, rbsr.Length-1);
                                ruleSetsConfig.Trigger = ruleSetsConfig.Trigger.Insert(rbsr.Column+1, newName);
                            }
                        }
                    }
                }
            }
            // Facts
            else if (Type == 2)
            {
                if (factsConfig != null)
                {
                    foreach (Fact fact in factsConfig.Facts)
                    {
                        if(fact.Type == "Tag")
                        {
                            // The '@' is added only to the searched copy; fact.Tag keeps its
                            // stored form unless a replace follows.
                            string content = fact.Tag;
                            if (!content.StartsWith('@'))
                            {
                                content = "@" + content;
                            }
                            SearchTags(searchEntry, content, references, GetEditorReference("Fact - Tag"), isCaseSensitive, isMatchWholeWord);

                            if (replace
                                && references.Count > count)
                            {
                                dirty = true;
                                // A hit replaces the whole stored fact tag with newName, without
                                // the '@' prefix that the rule fields below receive.
                                fact.Tag = newName;
                                references.Clear();
                            }
                        }
                    }
                }
            }
            // Rules
            else if (Type == 1)
            {
                if (rulesConfig != null)
                {
                    if (!string.IsNullOrEmpty(rulesConfig.Trigger))
                    {
                        SearchTags(searchEntry, rulesConfig.Trigger, references, GetEditorReference("Trigger"), isCaseSensitive, isMatchWholeWord);

                        if (replace
                            && references.Count > count)
                        {
                            dirty = true;
                            // Every hit is applied, last first, so the columns of the earlier
                            // ones on a line stay valid.
                            List<string> triggerLines = rulesConfig.Trigger.Split('\n').ToList();
                            for (int index = references.Count - 1; index >= count; index--)
                            {
                                RuleBasedSystemEditorReference rbsr = references[index].m_Reference as RuleBasedSystemEditorReference;
                                if (rbsr != null)
                                {
                                    triggerLines[rbsr.Line] = triggerLines[rbsr.Line].Remove(rbsr.Column+1, rbsr.Length-1);
                                    triggerLines[rbsr.Line] = triggerLines[rbsr.Line].Insert(rbsr.Column+1, newName);
                                }
                            }
                            // Lines are rejoined on '\n', which keeps any '\r' the split left at
                            // line ends.
                            rulesConfig.Trigger = string.Join("\n", triggerLines);
                            references.Clear();
                        }
                    }

                    foreach (Rule rule in rulesConfig.Rules)
                    {
                        foreach (RuleExpression re in rule.Expressions)
                        {
                            // A hit in Property, Value or ValueBefore replaces the entire field
                            // with '@' plus newName, so text around the tag is not kept. These
                            // three rewrites also set needReloadView, which none of the action
                            // rewrites below do.
                            SearchTags(searchEntry, re.Property, references, GetEditorReference("Rule - Property"), isCaseSensitive, isMatchWholeWord);

                            if (replace
                                && references.Count > count)
                            {
                                dirty = true;
                                re.Property = "@" + newName;
                                references.Clear();
                                needReloadView = true;
                            }

                            SearchTags(searchEntry, re.Value, references, GetEditorReference("Rule - Value"), isCaseSensitive, isMatchWholeWord);

                            if (replace
                                && references.Count > count)
                            {
                                dirty = true;
                                re.Value = "@" + newName;
                                references.Clear();
                                needReloadView = true;
                            }

                            if (re.ConditionExpression is IConditionBetween cb)
                            {
                                SearchTags(searchEntry, cb.ValueBefore, references, GetEditorReference("Rule - Value Before"), isCaseSensitive, isMatchWholeWord);
                                if (replace
                                    && references.Count > count)
                                {
                                    dirty = true;
                                    cb.ValueBefore = "@" + newName;
                                    references.Clear();
                                    needReloadView = true;
                                }
                            }
                        }
                    }

                    // With replace set, the list is emptied before the actions are scanned, so
                    // each action check below starts from an empty list.
                    if (replace)
                    {
                        references.Clear();
                    }

                    // Only the Tag, Script, Email and Event action types are searched; an action
                    // of any other Type passes through the switch untouched.
                    foreach (Properties.Action ra in rulesConfig.Actions)
                    {
                        switch (ra.Type)
                        {
                            case "Tag":
                                foreach (TagToSet tts in ra.TagsToSet)
                                {
                                    string content = tts.Tag;
                                    if (!content.StartsWith('@'))
                                    {
                                        content = "@" + content;
                                    }
                                    // As with facts, the '@' is added only to the searched copy of
                                    // the tag.
                                    SearchTags(searchEntry, content, references, GetEditorReference("Action - Tag"), isCaseSensitive, isMatchWholeWord);

                                    if (replace
                                        && references.Count > count)
                                    {
                                        dirty = true;
                                        // Unlike facts, an action tag is stored with the '@'
                                        // prefix. The Value of the same entry is then searched
                                        // against a cleared list.
                                        tts.Tag = "@" + newName;
                                        references.Clear();
                                    }

                                    SearchTags(searchEntry, tts.Value, references, GetEditorReference("Action - Tag Value"), isCaseSensitive, isMatchWholeWord);

                                    if (replace
                                        && references.Count > count)
                                    {
                                        dirty = true;
                                        tts.Value = "@" + newName;
                                        references.Clear();
                                    }
                                }
                                break;
                            case "Script":

                                SearchTags(searchEntry, ra.Script, references, GetEditorReference("Action - Script"), isCaseSensitive, isMatchWholeWord);

                                if (replace
                                    && references.Count > count)
                                {
                                    dirty = true;
                                    // Script, Subject and Body get the same last-first in-place
                                    // edit as Trigger, since each can hold several tags across
                                    // several lines.
                                    List<string> lines = ra.Script.Split('\n').ToList();

                                    for (int index = references.Count - 1; index >= count; index--)
                                    {
                                        RuleBasedSystemEditorReference rbsr = references[index].m_Reference as RuleBasedSystemEditorReference;
                                        if (rbsr != null)
                                        {
                                            lines[rbsr.Line] = lines[rbsr.Line].Remove(rbsr.Column + 1, rbsr.Length-1);
                                            lines[rbsr.Line] = lines[rbsr.Line].Insert(rbsr.Column + 1, newName);
                                        }
                                    }
                                    // Each line is stripped of '\n' and '\r' and re-added with
                                    // AppendLine, which appends Environment.NewLine ("\r\n" on
                                    // Windows), and the trailing one is cut off at LastIndexOf. So
                                    // "x\r\ny" splits to "x\r" and "y", is rebuilt as "x\r\ny\r\n"
                                    // and trimmed back to "x\r\ny". A script that used bare '\n'
                                    // comes out with "\r\n" endings.
                                    StringBuilder sb = new StringBuilder();
                                    foreach (string line in lines)
                                    {
                                        sb.AppendLine(line.Replace("\n","").Replace("\r", ""));
                                    }
                                    ra.Script = sb.ToString().Remove(sb.ToString().LastIndexOf("\r\n"));
                                    references.Clear();
                                }

                                break;

                            case "Email":

                                // Subject is searched and rewritten first and its hits cleared, so
                                // the Body loop below only walks Body references.
                                SearchTags(searchEntry, ra.Subject, references, GetEditorReference("Action -  Subject"), isCaseSensitive, isMatchWholeWord);

                                if (replace
                                    && references.Count > count)
                                {
                                    dirty = true;
                                    List<string> lines = ra.Subject.Split('\n').ToList();

                                    for (int index = references.Count - 1; index >= count; index--)
                                    {
                                        RuleBasedSystemEditorReference rbsr = references[index].m_Reference as RuleBasedSystemEditorReference;
                                        if (rbsr != null)
                                        {
                                            lines[rbsr.Line] = lines[rbsr.Line].Remove(rbsr.Column + 1, rbsr.Length-1);
                                            lines[rbsr.Line] = lines[rbsr.Line].Insert(rbsr.Column + 1, newName);
                                        }
                                    }
                                    StringBuilder sb = new StringBuilder();
                                    foreach (string line in lines)
                                    {
                                        sb.AppendLine(line.Replace("\n", "").Replace("\r", ""));
                                    }
                                    // Same rebuild as Script: lines rejoined with "\r\n" and the
                                    // final line break dropped.
                                    ra.Subject = sb.ToString().Remove(sb.ToString().LastIndexOf("\r\n"));

                                    references.Clear();
                                }

                                SearchTags(searchEntry, ra.Body, references, GetEditorReference("Action - Body"), isCaseSensitive, isMatchWholeWord);

                                if (replace
                                    && references.Count > count)
                                {
                                    dirty = true;
                                    List<string> lines = ra.Body.Split('\n').ToList();

                                    for (int index = references.Count - 1; index >= count; index--)
                                    {
                                        RuleBasedSystemEditorReference rbsr = references[index].m_Reference as RuleBasedSystemEditorReference;
                                        if (rbsr != null)
                                        {
                                            lines[rbsr.Line] = lines[rbsr.Line].Remove(rbsr.Column + 1, rbsr.Length-1);
                                            lines[rbsr.Line] = lines[rbsr.Line].Insert(rbsr.Column + 1, newName);
                                        }
                                    }
                                    StringBuilder sb = new StringBuilder();
                                    foreach (string line in lines)
                                    {
                                        sb.AppendLine(line.Replace("\n", "").Replace("\r", ""));
                                    }
                                    ra.Body = sb.ToString().Remove(sb.ToString().LastIndexOf("\r\n"));

                                    references.Clear();
                                }

                                break;

                            case "Event":

                                // Event fields are rewritten wholesale to '@' plus newName, like
                                // the expression fields, but without setting needReloadView.
                                SearchTags(searchEntry, ra.EventGroup, references, GetEditorReference("Action - Event Group"), isCaseSensitive, isMatchWholeWord);

                                if (replace
                                    && references.Count > count)
                                {
                                    dirty = true;
                                    ra.EventGroup = "@" + newName;
                                    references.Clear();
                                }

                                SearchTags(searchEntry, ra.EventPriority, references, GetEditorReference("Action - Event Priority"), isCaseSensitive, isMatchWholeWord);

                                if (replace
                                    && references.Count > count)
                                {
                                    dirty = true;
                                    ra.EventPriority = "@" + newName;
                                    references.Clear();
                                }

                                SearchTags(searchEntry, ra.EventMessage, references, GetEditorReference("Action - Event Message"), isCaseSensitive, isMatchWholeWord);

                                if (replace
                                    && references.Count > count)
                                {
                                    dirty = true;
                                    ra.EventMessage = "@" + newName;
                                    references.Clear();
                                }

                                break;
                        }
                    }
                }
            }

            // One SaveNow covers every rewrite made in this call. Invoke on the current thread's
            // dispatcher runs it before the list is returned.
            if (dirty)
            {
                Dispatcher.CurrentDispatcher.Invoke(new System.Action(SaveNow));
            }

            return references;
        }

        /// <summary>
        /// The info label travels inside the reference. SearchTags reads it back through
        /// GetReferenceInfo both to mark each hit with its field and to tell Enable apart from the
        /// other fields.
        /// </summary>
        public EditorReference GetEditorReference(string info)
        {
            return new RuleBasedSystemEditorReference(info);
        }

        /// <summary>
        /// Returns a reference with no field label, unlike the overload above.
        /// </summary>
        public override EditorReference GetEditorReference()
        {
            return new RuleBasedSystemEditorReference();
        }

        /// <summary>
        /// Appends a MessageData to list for each tag in property that matches searchEntry.
        /// property is split on '\n'; the zero-based line index becomes the reference line, and the
        /// tag's Position in that line becomes the column. Matching drops one leading '@' from both
        /// tag and entry and compares them uppercased unless isCaseSensitive is set.
        /// </summary>
        public override void SearchTags(string searchEntry, string property, List<MessageData> list, EditorReference ed, bool isCaseSensitive, bool isMatchWholeWord, int line = -1, int column = -1, int rowGroup = -1, int tableLine = -1, int tableColumn = -1, int Inline = -1, int TableCellInline = -1)
        {
            // Null or empty text yields no references, which lets callers pass empty fields
            // directly.
            if (string.IsNullOrEmpty(property))
            {
                return;
            }
            List<string> lines = property.Split('\n').ToList();
            int count = 0;
            foreach (string s in lines)
            {
                // A new enumerator is made for each line and disposed after it, so positions
                // relate to that line alone.
                TagEnumerator tagEnumerator = new TagEnumerator(s, null);
                while (tagEnumerator.MoveNext())
                {
                    string tagFull = "";
                    string uppper = "";

                    // Case-insensitive search uppercases both sides; case-sensitive search
                    // compares them as written.
                    if (isCaseSensitive)
                    {
                        tagFull = tagEnumerator.Current.TagFull;
                        uppper = searchEntry;
                    }
                    else
                    {
                        tagFull = tagEnumerator.Current.TagFull.ToUpper();
                        uppper = searchEntry.ToUpper();
                    }
                    // One leading '@' is dropped from both sides, so the entries "@Tank1" and
                    // "Tank1" find the same tags.
                    if (tagFull.StartsWith('@'.ToString()))
                    {
                        tagFull = tagFull.Substring(1);
                    }
                    if (uppper.StartsWith('@'.ToString()))
                    {
                        uppper = uppper.Substring(1);
                    }

                    // Whole-word mode needs the stripped tag and entry to be equal, though an
                    // entry of "*" matches every tag. The recorded length is the full tag length,
                    // so a later in-place replace rewrites everything after the tag's first
                    // character.
                    if (isMatchWholeWord)
                    {
                        if (tagFull.Equals(uppper)
                            || searchEntry == "*")
                        {
                            // The final flag is false only for hits in Enable and true for every
                            // other field.
                            list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new RuleBasedSystemEditorReference(ed.GetReferenceInfo(), count, tagEnumerator.Current.Position, tagEnumerator.Current.TagFull.Length, ed.GetReferenceInfo() != "Enable" ? true : false)));
                        }
                    }
                    else
                    {
                        // Reached only when the entry still starts with '@' after the strip above,
                        // as with "@@Tank". That second '@' is dropped and the tag is tested for a
                        // prefix.
                        if (uppper.StartsWith('@'.ToString()))
                        {
                            uppper = uppper.Substring(1);
                            if (tagFull.StartsWith(uppper)
                                || searchEntry == "@*")
                            {
                                list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new RuleBasedSystemEditorReference(ed.GetReferenceInfo(), count, tagEnumerator.Current.Position, searchEntry.Length + 1, ed.GetReferenceInfo() != "Enable" ? true : false)));
                            }
                            continue;
                        }
                        else if (uppper.StartsWith("*")
                            && uppper.EndsWith("*"))
                        {
                            uppper = uppper.Replace("*","");
                            if (tagFull.Contains(uppper))
                            {
                                list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new RuleBasedSystemEditorReference(ed.GetReferenceInfo(), count, tagEnumerator.Current.Position, searchEntry.Length + 1, ed.GetReferenceInfo() != "Enable" ? true : false)));
                            }
                            continue;
                        }
                        else if (uppper.StartsWith("*"))
                        {
                            uppper = uppper.Substring(1);
                            if (tagFull.EndsWith(uppper))
                            {
                                list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new RuleBasedSystemEditorReference(ed.GetReferenceInfo(), count, tagEnumerator.Current.Position, searchEntry.Length + 1, ed.GetReferenceInfo() != "Enable" ? true : false)));
                            }
                            continue;
                        }
                        else if(uppper.EndsWith("*"))
                        {
                            uppper = uppper.Replace("*", "");
                            if (tagFull.StartsWith(uppper))
                            {
                                list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new RuleBasedSystemEditorReference(ed.GetReferenceInfo(), count, tagEnumerator.Current.Position, searchEntry.Length + 1, ed.GetReferenceInfo() != "Enable" ? true : false)));
                            }
                            continue;
                        }

                        // Entries with no '*' at either end fall back to a substring test. Partial
                        // hits record searchEntry.Length + 1 as their length, so a replace
                        // rewrites only that span. For entry "Tank" at Column 0 in "@Tank1",
                        // Remove(1, 4) drops "Tank" and newName "Pump" leaves "@Pump1".
                        if (tagFull.Contains(uppper)
                            || searchEntry == "*")
                        {
                            list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new RuleBasedSystemEditorReference(ed.GetReferenceInfo(), count, tagEnumerator.Current.Position, searchEntry.Length + 1, ed.GetReferenceInfo() != "Enable" ? true : false)));
                        }
                    }
                }
                // count is advanced only after the whole line is scanned, so it stays the
                // zero-based index recorded as each reference's line.
                tagEnumerator.Dispose();
                tagEnumerator = null;
                count++;
            }
        }
        #endregion

        /// <summary>
        /// Replaces flowchartItems with a new list on every call and returns that same list, so the
        /// caller and the document share it until the next call. Items are added in a fixed order:
        /// every rule expression, then actions, logical operators, flowchart rules and goals. The
        /// last four collections are skipped when null, and without rulesConfig the list is empty.
        /// </summary>
        public List<IDiagramItem> GetFlowchartDiagramItems()
        {
            flowchartItems = new List<IDiagramItem>();

            if (rulesConfig != null)
            {
                // Expressions of Rules
                foreach (Rule rule in rulesConfig.Rules)
                {
                    foreach (RuleExpression re in rule.Expressions)
                    {
                        flowchartItems.Add(re);
                    }
                }

                // Actions
                if (rulesConfig.Actions != null)
                {
                    foreach (Properties.Action a in rulesConfig.Actions)
                    {
                        flowchartItems.Add(a);
                    }
                }

                // Logical Operators
                if (rulesConfig.LogicalOperators != null)
                {
                    foreach (LogicalOperator lg in rulesConfig.LogicalOperators)
                    {
                        flowchartItems.Add(lg);
                    }
                }

                // Flowchart Rules
                if (rulesConfig.FlowchartRules != null)
                {
                    foreach (FlowchartRule fr in rulesConfig.FlowchartRules)
                    {
                        flowchartItems.Add(fr);
                    }
                }

                // Goals
                if (rulesConfig.Goals != null)
                {
                    foreach (Properties.Goal g in rulesConfig.Goals)
                    {
                        flowchartItems.Add(g);
                    }
                }
            }
            return flowchartItems;
        }
    }
}
