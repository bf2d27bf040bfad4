/*
 * Builds code-completion suggestions for an AvalonEdit text area from the text left of the caret.
 * Candidates come from function libraries, user functions, graphic objects, screen tags,
 * rule-based facts and the kernel's tag map. GenerateCompletionList is the entry point: it returns
 * nothing after a "//" on the current line, then asks FindLib, FindObject, FindGraphic and FindTag
 * for the fragment being typed, each scanning leftward with its own character rules. Tag fragments
 * are normalized by ProcessTag, split on dots, and resolved through FindLastMember to the member
 * whose children are offered, with StripIndexes letting typed indexes be ignored when matching.
 * All candidates go into one list that is sorted and returned, and an exception during collection
 * leaves whatever was gathered so far.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

using Kernel;
using Kernel.Tag;
using Kernel.RuleBasedSystem;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Highlighting;

using ConfigSuite.AttributeHelper;
using ConfigSuite.Configuration;
using WPFHelpers.Controls;
using Kernel.Helpers;

namespace WPFHelpers
{
    /// <summary>
    /// This helper class enables auto completion functionality as user 
    /// type text within textboxes.
    /// </summary>
    public abstract class TextEditorAutoCompleteHelper
    {
        /// <summary>
        /// Character class matching any single character outside '@', ASCII letters, digits, '_',
        /// '.', '[', ',' and ']', that is, any character that cannot appear in a tag expression.
        /// </summary>
        private static string InvalidTagCharacters = "[^@A-Za-z0-9_\\.\\[,\\]]";

        /// <summary>
        /// Characters stripped from the start of the fragment found by FindCompleteString; of these
        /// only '[' and ',' can reach that fragment, since its scan accepts none of the others.
        /// </summary>
        private static char[] TrimCharacters = { ' ', '+', '-', '*', '/', '(', ')', ';', '\r', '\n', '\t', '!', '[', ',' };

        /// <summary>
        /// Normalizes the index expressions of the given tag.
        /// </summary>
        /// <param name="tag">The tag to process (only the integer indexes inside each '[]' expression are kept).</param>
        /// <returns>The processed tag.</returns>
        public static string ProcessTag(string tag)
        {
            // Rewrites each top-level bracket expression in turn so that only its integer entries
            // survive, with currPos marking where the next search starts; e.g. "@A[1, x].B[ 2 ]"
            // becomes "@A[1].B[2]".
            string ret = tag;
            int currPos = 0;

            while (currPos < ret.Length)
            {
                // With no '[' left past currPos, the rest needs no rewriting and the string is
                // returned as it stands.
                if (!ret.Substring(currPos).Contains('['))
                    return ret;

                int lastId = currPos + ret.Substring(currPos).IndexOf('[');
                int posFinal = -1;
                int countInternals = 0;

                // Brackets are counted from the first '[' after currPos, so the ']' that brings
                // the count back to zero closes that expression even when it contains nested
                // indexes; its match index is shifted by currPos to a position in the full string.
                foreach (Match item in new Regex("[\\[\\]]").Matches(ret.Substring(currPos)))
                {
                    if (item.Value == "[")
                    {
                        countInternals++;
                    }
                    else if (item.Value == "]")
                    {
                        countInternals--;
                        if (countInternals == 0)
                        {
                            posFinal = currPos + item.Index;
                            break;
                        }
                    }
                }

                // The index expression is not closed yet
                if (posFinal == -1)
                    return ret.Substring(0, lastId + 1);

                // The whole bracketed text, both brackets included; splitting it on commas leaves
                // the outer brackets attached to the first and last pieces, which the loop strips
                // off.
                string variable = ret.Substring(lastId, posFinal - lastId + 1);
                string[] ids = variable.Split(',');
                string cleanedIds = "[";
                for (int i = 0; i < ids.Length; i++)
                {
                    if (ids[i].Contains("["))
                        ids[i] = ids[i].Replace("[", "");
                    if (ids[i].Contains("]"))
                        ids[i] = ids[i].Replace("]", "");
                    // Pieces that do not parse as integers, such as names or nested references,
                    // are dropped; int.TryParse tolerates surrounding spaces, so "[ 3 ]" still
                    // yields "[3]".
                    if (int.TryParse(ids[i], out int id))
                        cleanedIds = cleanedIds + (i == 0 ? "" : ",") + id.ToString();
                }
                cleanedIds += "]";

                // Replace the expression by its cleaned version
                ret = new Regex(Regex.Escape(variable)).Replace(ret, cleanedIds, 1);

                // Resumes the search past the rewritten expression and one more character,
                // normally the '.' after an index; e.g. in "@A[1].B" with lastId 2 and "[1]",
                // currPos becomes 6, the 'B'.
                currPos = lastId + cleanedIds.Length + 1;
            }

            // Reached when currPos runs past the end, for example when the last index closes the
            // string.
            return ret;
        }

        /// <summary>
        /// Generate completion list.
        /// </summary>
        /// <param name="textArea">The text area being edited.</param>
        /// <param name="useTagInitiator">Whether tags must start with an initiator character.</param>
        /// <param name="currentIndex">The current index.</param>
        /// <param name="useFunctions">Whether library and user functions are suggested.</param>
        /// <param name="useGraphicsObjects">Whether graphic objects are suggested.</param>
        /// <param name="useRbsFacts">Whether facts are suggested.</param>
        /// <returns>The completion list.</returns>
        public static List<ICompletionData> GenerateCompletionList(ICSharpCode.AvalonEdit.Editing.TextArea textArea, bool useTagInitiator, ref int currentIndex, bool useFunctions, bool useGraphicsObjects, bool useRbsFacts = false)
        {
            // Candidates from every enabled source accumulate here; later sections append to it,
            // except the fact-member branch, which clears it first.
            List<ICompletionData> completionData = new List<ICompletionData>();

            // Scans the current line up to the caret to track whether the caret sits inside a
            // '...' or "..." literal and to detect a "//" comment, in which case the method
            // returns an empty list.
            bool isCommented = false;
            int numApostrophe = 0, numQuotation = 0;
            string lastLine = textArea.Document.Text.Substring(0, textArea.Caret.Offset).Split("\n").Last();
            for (int i = 0; i < lastLine.Length; i++)
            {
                // An apostrophe opens or closes a single-quoted literal only while no
                // double-quoted literal is open; the continue also keeps it from resetting
                // isCommented.
                if (lastLine[i].ToString().Equals("'") && numQuotation % 2 == 0)
                {
                    numApostrophe++;
                    continue;
                }

                if (lastLine[i].ToString().Equals("\""))
                {
                    // A double quote preceded by a backslash counts as escaped and does not change
                    // the count, and a quote inside a single-quoted literal is ignored.
                    if (i == 0 || !lastLine[i - 1].ToString().Equals("\\"))
                    {
                        if (numApostrophe % 2 == 0)
                        {
                            numQuotation++;
                            continue;
                        }
                    }
                }

                // A '/' outside both literals arms the comment check; a second one straight after
                // returns the still empty list, and any other character disarms it at the reset
                // below.
                if (lastLine[i].ToString().Equals("/") && numQuotation % 2 == 0 && numApostrophe % 2 == 0)
                {
                    if (isCommented)
                        return completionData;

                    isCommented = true;
                    continue;
                }

                isCommented = false;
            }

            try
            {
                // FindLib gives the identifier-like fragment before the caret only when it could
                // name a library or user function; an empty result or an open literal (odd counts)
                // skips function and screen-tag suggestions.
                string line = FindLib(textArea);
                if (!string.IsNullOrEmpty(line) && numQuotation % 2 == 0 && numApostrophe % 2 == 0)
                {
                    if (useFunctions)
                    {
                        // A library key that extends the fragment is offered as is; once the
                        // fragment contains "Key.", that key's members extending the fragment are
                        // offered and the scan stops, so at most one library's members are listed.
                        // E.g. fragment "Lib.Ab" with key "Lib" holding "Abs" gives "Lib.Abs".
                        foreach (string key in PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.Keys)
                        {
                            if (key.StartsWith(line) && key != line)
                            {
                                completionData.Add(new MyCompletionData(key));
                            }
                            else if (line.Contains(key + "."))
                            {
                                List<string> strList = new List<string>();
                                PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.TryGetValue(key, out strList);

                                foreach (string str in strList)
                                {
                                    if ((key + "." + str).StartsWith(line))
                                    {
                                        completionData.Add(new MyCompletionData(key + "." + str));
                                    }
                                }
                                break;
                            }
                        }
                        // User functions follow the same two rules with their own dictionary,
                        // whether or not a library matched above.
                        foreach (string key in ConfigHelper.AutoCompleteUserFunctions.Keys)
                        {
                            if (key.StartsWith(line) && key != line)
                            {
                                completionData.Add(new MyCompletionData(key));
                            }
                            else if (line.Contains(key + "."))
                            {
                                List<string> strList = new List<string>();
                                ConfigHelper.AutoCompleteUserFunctions.TryGetValue(key, out strList);

                                foreach (string str in strList)
                                {
                                    if ((key + "." + str).StartsWith(line))
                                    {
                                        completionData.Add(new MyCompletionData(key + "." + str));
                                    }
                                }
                                break;
                            }
                        }
                    }

                    // Screen tags whose key extends the fragment are offered with a '#' prefix;
                    // this runs even when useFunctions is off.
                    foreach (string key in ConfigHelper.AutoCompleteScreenTags.Keys)
                    {
                        if (key.StartsWith(line) && key != line)
                        {
                            completionData.Add(new MyCompletionData("#" + key));
                        }
                    }

                    completionData.Sort();
                }

                if (useGraphicsObjects)
                {
                    // Object suggestions use FindObject's fragment; unlike the function case,
                    // members are offered only when the fragment starts with "Key.", not merely
                    // contains it.
                    line = FindObject(textArea);

                    if (!string.IsNullOrEmpty(line))
                    {
                        foreach (string key in ConfigHelper.AutoCompleteObjectsFunctions.Keys)
                        {
                            if (key.StartsWith(line) && key != line)
                            {
                                completionData.Add(new MyCompletionData(key));
                            }
                            else if (line.StartsWith(key + "."))
                            {
                                foreach (string str in ConfigHelper.AutoCompleteObjectsFunctions[key])
                                {
                                    if ((key + "." + str).StartsWith(line))
                                    {
                                        completionData.Add(new MyCompletionData(key + "." + str));
                                    }
                                }
                                break;
                            }
                        }

                        completionData.Sort();
                    }

                    line = FindGraphic(textArea);

                    // Only the first configured graphic name takes part; it is offered while the
                    // fragment is a strict prefix of it, and its functions once the fragment
                    // starts with "Name.".
                    if (!string.IsNullOrEmpty(line) && ConfigHelper.AutoCompleteGraphicName.Count > 0)
                    {
                        string graphicName = ConfigHelper.AutoCompleteGraphicName[0];
                        if (graphicName.StartsWith(line) && graphicName != line)
                        {
                            completionData.Add(new MyCompletionData(graphicName));
                        }
                        else if (line.StartsWith(graphicName + "."))
                        {
                            foreach (string str in ConfigHelper.AutoCompleteGraphicFunctions)
                            {
                                if ((graphicName + "." + str).StartsWith(line))
                                {
                                    completionData.Add(new MyCompletionData(graphicName + "." + str));
                                }
                            }
                        }

                        completionData.Sort();
                    }
                }

                if(useRbsFacts)
                {
                    // Fact lookup uses all text before the caret, across lines: the part after the
                    // last '#' is the prefix, and every fact key starting with it is offered with
                    // '#' restored; e.g. "x = #Mo" offers "#Motor" for a key "Motor".
                    string oldLine = textArea.Document.Text.Substring(0, textArea.Caret.Offset);
                    if(oldLine.Contains('#')) // is a fact/agenda?
                    {
                        int posLastDeviceKey = oldLine.LastIndexOf('#');
                        if (posLastDeviceKey >= 0)
                        {
                            oldLine = oldLine.Substring(posLastDeviceKey + 1);
                            foreach (string deviceKey in AutoCompleteHelper.AutoCompleteFacts.Keys)
                            {
                                if (deviceKey.StartsWith(oldLine))
                                    completionData.Add(new MyCompletionData("#" + deviceKey));
                            }
                            completionData.Sort();
                        }
                    }
                }

                // FindTag returns the expression ending just before the caret, requiring a leading
                // '@' or '#' when useTagInitiator is set; if none is found, only the suggestions
                // gathered above are returned.
                line = FindTag(textArea, useTagInitiator);
                if (string.IsNullOrWhiteSpace(line))
                {
                    return completionData;
                }

                line = line.Trim();
            
                // The expression is normalized and stripped of whitespace; str0 keeps the prefix
                // so the '#' case can be told apart later, while str2 loses it for matching names.
                // E.g. "@Pump[ 2 ].Mo" gives str2 "Pump[2].Mo".
                string str2 = ProcessTag(line);
                str2 = new string(str2.Where(ch => !Char.IsWhiteSpace(ch)).ToArray());
                string str0 = str2;
                bool isTag = str2.StartsWith('@');
                if (isTag || str2.StartsWith('#'))
                {
                    str2 = str2.Substring(1);
                }

                TagManager tagMgr = null;
                // A dot means a member of a structured tag is being typed.
                if (str2.Contains('.'))
                {
                    // Everything before the last dot of the trimmed expression, prefix and typed
                    // indexes kept; suggestions are built as manager + "." + name so they replace
                    // the whole expression as typed.
                    string manager = line.Substring(0, line.LastIndexOf('.'));
                    manager = new string(manager.Where(ch => !Char.IsWhiteSpace(ch)).ToArray());
                    // members keeps each dot-separated segment with its index, members2 the bare
                    // names used to walk the tag tree; the last segment is the partial name, empty
                    // right after a dot.
                    string[] members = str2.Split('.');
                    string[] members2 = new string[members.Length];
                    for (int iX=0;iX<members.Length;iX++)
                    {
                        if (members[iX].Contains('['))
                        {
                            members2[iX] = (members[iX].Split('[')[0]).Trim();
                        }
                        else
                        {
                            members2[iX] = (members[iX]).Trim();
                        }
                    }

                    string rootName = members[0];
                    if (rootName.Contains('['))
                    {
                        rootName = rootName.Split('[')[0];
                    }

                    // Fact members replace all earlier candidates: each column path of the fact
                    // named by the root is matched against the typed text and cut at the next dot
                    // after it, so only the next segment is offered, each once. E.g. typed
                    // "Motor.Sp" and column "Speed.Max" give "#Motor.Speed".
                    if(useRbsFacts && line.StartsWith('#'))
                    {
                        completionData.Clear();
                        if(AutoCompleteHelper.AutoCompleteFacts.TryGetValue(rootName, out IFact fact))
                        {
                            foreach(ColumnInfo cInfo in fact.ColumnInfos)
                            {
                                string namToTest = rootName + "." + cInfo.Name;
                                if(namToTest.StartsWith(str2))
                                {
                                    int posToCut = namToTest.IndexOf(".", str2.Length);
                                    if (posToCut >= 0) namToTest = namToTest.Substring(0, posToCut);

                                    if (completionData.FirstOrDefault(c => c.Text == "#" + namToTest) == null)
                                        completionData.Add(new MyCompletionData("#" + namToTest));
                                }
                            }
                        }

                        completionData.Sort();
                        return completionData;
                    }
                    // The screen-tag lookup below uses the root name without a leading '#'.
                    string device = rootName;
                    if(rootName.StartsWith('#'.ToString()))
                    {
                        device = device.Substring(1);
                    }

                    // A tag registered in TagsMap (upper-case keys) wins; otherwise a screen tag's
                    // configured type name selects a UDT or, for the five primitive names, a
                    // freshly created tag of that type; any other type leaves member null, which
                    // ends the search below.
                    ITypeString member = null;
                    if (TagManager.TagsMap.ContainsKey(rootName.ToUpper()))
                    {
                        member = TagManager.TagsMap[rootName.ToUpper()] as ITypeString;
                    }
                    else if (ConfigHelper.AutoCompleteScreenTags.ContainsKey(device))
                    {
                        string devType = ConfigHelper.AutoCompleteScreenTags[device].ToUpper();
                        if (TagManager.UDTs.ContainsKey(devType))
                        {
                            member = TagManager.UDTs[devType];
                        }
                        else
                        {
                            switch (devType)
                            {
                                case "STRING":
                                    member = TagFactory.CreateTag(EnumTagType.String) as ITypeString;
                                    break;
                                case "INTEGER":
                                    member = TagFactory.CreateTag(EnumTagType.Integer) as ITypeString;
                                    break;
                                case "BOOLEAN":
                                    member = TagFactory.CreateTag(EnumTagType.Boolean) as ITypeString;
                                    break;
                                case "FLOAT":
                                    member = TagFactory.CreateTag(EnumTagType.Float) as ITypeString;
                                    break;
                                case "DATETIME":
                                    member = TagFactory.CreateTag(EnumTagType.DateTime) as ITypeString;
                                    break;
                            }
                        }
                    }

                    #region Tag's members autocomplete
                    // A dot guarantees at least two segments, so e is members.Length - 2 and last
                    // is the segment just before the one being typed; e.g. "Pump[2].Motor.Sp"
                    // gives last "Motor".
                    int e = members.Length > 2 ? members.Length - 2 : 0;
                    string last = members[e];

                    //Find last member of full name
                    ITypeString lastMember = FindLastMember(member, members2);

                    if (lastMember == null) 
                        return completionData;

                    // A vector, or a manager whose atomic name carries '[', must be followed by a
                    // closed index before its members are offered, and a scalar must not carry
                    // one; e.g. "@Arr.X" on a vector gives nothing while "@Arr[1].X" proceeds.
                    bool lastIsVector = lastMember is AbstractVector || (lastMember is TagManager && ((lastMember as TagManager).AtomicName.Contains('[')));
                    bool idMarked = last.Contains('[');
                    bool idClosed = last.Contains(']');
                    if ((!lastIsVector && idMarked) || (lastIsVector && (!idMarked || !idClosed)))
                    {
                        return completionData;
                    }

                    // When the segment being typed equals the previous segment, ignoring case,
                    // nothing is added.
                    if (!String.IsNullOrEmpty(members.Last()) && members.Last().Equals(members[e], StringComparison.OrdinalIgnoreCase))
                    {
                        return completionData;
                    }

                    //Last member is a collection
                    AbstractVector lastMemberVector = lastMember as DynamicVector;
                    // Only a DynamicVector takes this branch; its sample element stands for every
                    // element when listing members.
                    if (lastMemberVector != null)
                    {
                        AbstractTypeString sample = lastMemberVector.getSample();
                        if (sample is TagManager)
                        {
                            List<ITypeString> memberList = null;
                            if(sample is TagManager lastMemberManager)
                            {
                                memberList = new List<ITypeString>();
                                foreach (object mbr in lastMemberManager.Tags)
                                    memberList.Add(mbr as ITypeString);
                            }

                            if (memberList != null)
                            {
                                foreach (ITypeString mbr in memberList)
                                {
                                    // Matching ignores indexes and case, and Substring(1) drops
                                    // the '@' or '#' that manager still carries so it lines up
                                    // with str2; e.g. manager "@Pump[2]" and str2 "Pump[2].Mo"
                                    // compare "Pump.Motor" with "Pump.Mo" and offer
                                    // "@Pump[2].Motor".
                                    if ((StripIndexes(manager).Substring(1) + "." + mbr.AtomicName).ToUpper()
                                        .StartsWith(StripIndexes(str2).ToUpper()))
                                        completionData.Add(new MyCompletionData(manager + "." + mbr.AtomicName));
                                }
                            }
                        }
                        else
                        {
                            // For a non-manager sample, public instance properties marked
                            // ShowOnTagViewer with Show set and a name starting with the typed
                            // segment (any, when it is empty) qualify, but only those of type
                            // TagManager are offered.
                            Type lastMemType = sample.GetType();
                            PropertyInfo[] properties = lastMemType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                            foreach (PropertyInfo property in properties)
                            {
                                ShowOnTagViewerAttribute attr = AttibuteHelpers.GetCustomAttribute<ShowOnTagViewerAttribute>(lastMemType, property, true);
                                if (attr != null && attr.Show)
                                {
                                    if(members.Last().Length == 0 || property.Name.ToUpper().StartsWith((members.Last()).ToUpper()))
                                    {
                                        if(property.PropertyType == typeof(TagManager))
                                            completionData.Add(new MyCompletionData(manager + "." + property.Name));
                                    }
                                }
                            }
                        }
                    }

                    else if (lastMember is TagManager || (lastMember is AbstractVector && ((lastMember as AbstractVector).Current) is TagManager))
                    {
                        // A manager supplies its own Tags; a vector whose current element is a
                        // manager supplies the tags of the manager elements returned by GetTags.
                        List<ITypeString> memberList = null;
                        string managerAtomicName = string.Empty;
                        if (lastMember is TagManager managerTag)
                        {
                            memberList = new List<ITypeString>();
                            foreach (object t in managerTag.Tags)
                                memberList.Add(t as ITypeString);
                            managerAtomicName = Kernel.Helpers.Paths.GetParcialPath(managerTag.Name);
                        }
                        else
                        {
                            if (lastMember is AbstractVector memberArray)
                            {
                                foreach (object t in memberArray.GetTags())
                                {
                                    if (t is TagManager tag)
                                        memberList = tag.Tags.Select(x => x as ITypeString).ToList();
                                    else
                                        memberList.Add(t as ITypeString);
                                }
                            }
                        }

                        if (memberList != null)
                        {
                            // Same prefix rule as the vector case: indexes stripped, the prefix
                            // dropped from manager, compared ordinally ignoring case.
                            string lastStr = StripIndexes(str2);
                            string managerStr = StripIndexes(manager).Substring(1) + ".";
                            foreach (ITypeString mbr in memberList)
                            {
                                if ((managerStr + mbr.AtomicName).StartsWith(lastStr, StringComparison.OrdinalIgnoreCase))
                                    completionData.Add(new MyCompletionData(manager + "." + mbr.AtomicName));
                            }
                        }
                    }
                    else
                    {
                        if(members.Length - e > 2)
                        {
                            completionData.Sort();
                            return completionData;
                        }

                        // Any other member offers its own public properties, or for a vector those
                        // of its current element's type, filtered as in the sample case above.
                        Type lastMemType = lastMember.GetType();
                        if (lastMember is AbstractVector)
                        {
                            lastMemType = ((lastMember as AbstractVector).Current).GetType();
                        }
                        PropertyInfo[] properties = lastMemType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                        foreach (PropertyInfo property in properties)
                        {
                            ShowOnTagViewerAttribute attr = AttibuteHelpers.GetCustomAttribute<ShowOnTagViewerAttribute>(lastMemType, property, true);
                            if (attr != null && attr.Show)
                            {
                                if (members.Last().Length == 0 || property.Name.ToUpper().StartsWith((members.Last()).ToUpper()))
                                {
                                    if (property.PropertyType == typeof(TagManager))
                                        completionData.Add(new MyCompletionData(manager + "." + property.Name));
                                }
                            }
                        }
                    }
                    #endregion 
                }
                else
                {
                    // Remove a possible array construct from the current search string
                    string search = string.Empty;
                    // Without a dot the expression is a root name; any index is cut off for the
                    // name search.
                    if (str2.Contains('['))
                    {
                        search = str2.Split('[')[0];
                    }
                    else
                    {
                        search = str2;
                    }

                    // With a '#' prefix, screen-tag keys are matched case-sensitively against the
                    // bare name.
                    if (str0.StartsWith('#'.ToString()))
                    {
                        // Get keys
                        foreach (string key in ConfigHelper.AutoCompleteScreenTags.Keys)
                        {
                            // The '#' prefix was already removed from str2, so search is
                            // compared against the key as it is.
                            if (key.StartsWith(search))
                            {
                                completionData.Add(new MyCompletionData("#" + key));
                            }
                        }
                    }
                    else
                    {
                        #region Find if tag is an Array from Kernel
                        // The enumerator resolves the typed root; when the typed text carries an
                        // index but the resolved tag is not a vector, the candidates gathered so
                        // far are returned without tag names.
                        GeneralTagEnumerator enm = new GeneralTagEnumerator("@" + search, null);
                        if (enm.MoveNext())
                        {
                            tagMgr = TagManager.GetManagerFromTagName(enm.Current.MainTag);

                            object tagObj = null;
                            if (tagMgr != null)
                            {
                                tagObj = tagMgr.Get(enm.Current.MainTag);
                            }
                            if (str2.Contains('[') && !(tagObj is AbstractVector))
                            {
                                completionData.Sort();
                                return completionData;
                            }
                        }
                        enm.Dispose();
                        enm = null;
                        #endregion

                        // Every ITypeString in TagsMap whose atomic name starts with str2,
                        // ignoring case, is offered, re-prefixed with '@' when the user typed one;
                        // any typed index stays in that prefix.
                        var tmp = isTag ? TagManager.TagsMap.Values.Where(item => (item is ITypeString) && (item as ITypeString).AtomicName.StartsWith(str2, StringComparison.InvariantCultureIgnoreCase)).Select(
                            tag => new MyCompletionData("@" + (tag as ITypeString).AtomicName)) : TagManager.TagsMap.Values.Where(item => (item is ITypeString) && (item as ITypeString).AtomicName.StartsWith(str2, StringComparison.InvariantCultureIgnoreCase)).Select(tag => new MyCompletionData((tag as ITypeString).AtomicName));
                        completionData.AddRange(tmp);
                    }
                }

            }
            catch
            {
            }

            // An exception from any source above lands in the empty catch, so the caller receives
            // the candidates gathered up to that point, sorted by the items' own comparison.
            completionData.Sort();
            return completionData;
        }

        /// <summary>
        /// Determines whether the quotation marks before the last character are balanced.
        /// </summary>
        /// <param name="text">The text to check.</param>
        /// <returns>True if the text is not inside a quotation.</returns>
        private static bool IsOutsideQuotes(string text)
        {
            // Null or empty text, or text without any '"', counts as outside a string literal.
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }

            if (!text.Contains('"'))
            {
                return true;
            }
            // Counts double quotes in all but the last character; an even count means outside.
            // E.g. 'say "ab' gives one quote and false, 'a "b" c' gives two and true.
            return (text.Substring(0, text.Length - 1).Count((char character) => character == '"') % 2) == 0;
        }

        /// <summary>
        /// Generate completion list.
        /// </summary>
        /// <param name="value">The text typed by the user.</param>
        /// <returns>The matching alarm notification placeholders.</returns>
        public static ObservableCollection<ICompletionData> getCandidatesAlarmNotification(string value)
        {
            // Offers each of the four fixed placeholders whose upper-case form starts with the
            // upper-cased input; e.g. "#n" gives "#name", "#" gives all four, and null or empty
            // input gives an empty collection.
            ObservableCollection<ICompletionData> sugestions = new ObservableCollection<ICompletionData>();
            if (value != null && !String.IsNullOrEmpty(value))
            {
                if ("#message".ToUpper().StartsWith(value.ToUpper())) sugestions.Add(new MyCompletionData("#message"));
                if ("#name".ToUpper().StartsWith(value.ToUpper())) sugestions.Add(new MyCompletionData("#name"));
                if ("#type".ToUpper().StartsWith(value.ToUpper())) sugestions.Add(new MyCompletionData("#type"));
                if ("#value".ToUpper().StartsWith(value.ToUpper())) sugestions.Add(new MyCompletionData("#value"));
            }

            return sugestions;
        }

        /// <summary>
        /// This is a helper method to sort MyCompletion objects.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        /// <returns></returns>
        public static ObservableCollection<T> Sort<T>(ObservableCollection<T> collection)
        {
            try
            {
                // OrderByDescending is only evaluated when the new collection copies it, inside
                // the try, so an element type without a usable comparison falls back to returning
                // the same collection unsorted.
                return new ObservableCollection<T>(collection.OrderByDescending(i => i));
            }
            catch
            {
                return collection;
            }
        }

        /// <summary>
        /// This methods is used to find out the complete expression the user might be typing. For this
        /// it looks for characters starting with the current position and moving one to th left until it finds 
        /// a character that cannot be part of a tag.
        /// </summary>
        /// <return>A string with the current tag the user might be typing</return>
        public static string FindCompleteString(int tagIdPos, bool useOldText, string oldText, string currentText, bool isDelOrBack)
        {
            // Collects characters leftward from tagIdPos - 1 while each is '@', an ASCII letter, a
            // digit, '.', '_', '[', ',' or ']', reading oldText or currentText (null treated as
            // empty); e.g. "x=@A.B" with tagIdPos 6 gives "@A.B".
            string ret = "", otherText;
            try
            {
                int i = 0;
                Regex reg = new Regex(@"^([@A-Za-z0-9._\[,\]])$");

                if (useOldText)
                    otherText = oldText;
                else
                    otherText = currentText ?? "";

                for (i = tagIdPos - 1; ; i--)
                {
                    if (i < 0)
                        break;

                    // Positions beyond the end of the text are skipped rather than ending the
                    // scan, so the loop walks down until it reaches the text.
                    if (otherText.Length > i)
                    {
                        if (reg.IsMatch(otherText[i].ToString()))
                        {
                            ret = ret.Insert(0, otherText[i].ToString());
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                // Left trim the string
                ret = ret.TrimStart(TrimCharacters);

                return ret;
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// This methods is used to find out the name of the phi libray function the user might be typing.
        /// </summary>
        /// <return>A string with the name of the phi libray function the user might be typing</return>
        public static string FindLib(ICSharpCode.AvalonEdit.Editing.TextArea textArea)
        {
            try
            {
                // The fragment is the run of letters, digits, '_', '.', '#' and '@' ending at the
                // caret.
                string tag = textArea.Document.Text.Substring(0, textArea.Caret.Offset);
                string prefix = "";
                Regex reg = new Regex("^([A-Za-z0-9_.#@])$");
                for (int i = tag.Length - 1; i >= 0; i--)
                {
                    if (reg.IsMatch(tag[i].ToString()))
                    {
                        prefix = prefix.Insert(0, tag[i].ToString());
                    }
                    else
                    {
                        break;
                    }
                }

                // A fragment containing '@' is a tag, so no library name is returned.
                if (prefix.Contains("@"))
                {
                    return "";
                }
                // The fragment is returned as soon as a library key, and then a user function key,
                // starts with it or appears in it followed by a dot; an empty fragment yields ""
                // either way.
                foreach (string str in PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.Keys)
                {
                    if (str.StartsWith(prefix))
                    {
                        return prefix;
                    }
                    else if (prefix.Contains(str + "."))
                    {
                        return prefix;
                    }
                }
                foreach (string str in ConfigHelper.AutoCompleteUserFunctions.Keys)
                {
                    if (str.StartsWith(prefix))
                    {
                        return prefix;
                    }
                    else if (prefix.Contains(str + "."))
                    {
                        return prefix;
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// Returns the last member of a tag path, excluding the member currently being typed.
        /// </summary>
        /// <param name="tag">The root tag.</param>
        /// <param name="members">The members of the path, without indexes.</param>
        /// <returns>The member whose children can be suggested, or null.</returns>
        public static ITypeString FindLastMember(ITypeString tag, string[] members)
        {
            // Fewer than two segments leave nothing to complete; with exactly two, the root itself
            // owns the segment being typed.
            if (tag == null || members == null || members.Length == 0 || members.Length == 1)
                return null;

            if (members.Length == 2)
                return tag;

            ITypeString current = tag;
            // Walks the intermediate segments 1 to Length - 2, never the partial last one,
            // replacing a vector by its sample so a path through an indexed element reaches the
            // element type; e.g. ["Pump","Motor","Sp"] looks up "Motor" in Pump and returns it.
            for (int i = 1; i < members.Length - 1; i++)
            {
                if (current == null)
                    return null;

                string memberName = members[i];
                AbstractVector vector = current as AbstractVector;
                if (vector != null)
                    current = vector.getSample();

                // Only a manager, or a vector whose current element is a manager, can hold named
                // members; anything else ends the walk with null.
                if (!(current is TagManager))
                {
                    AbstractVector currentVector = current as AbstractVector;
                    if (currentVector == null || !(currentVector.Current is TagManager))
                        return null;
                }

                // The segment index i is passed along with the name to TagManager.FindMember.
                current = TagManager.FindMember(current, memberName, i);
            }

            return current;
        }

        /// <summary>
        /// Finds the tag expression ending at the given position of a line.
        /// </summary>
        /// <param name="line">The text to search.</param>
        /// <param name="hasId">Whether the expression must start with '@' or '#'.</param>
        /// <param name="position">The position of the last character, or -1 for the end of the line.</param>
        /// <returns>The expression found, or null.</returns>
        public static string FindTag(string line, bool hasId = true, int position = -1)
        {
            if (string.IsNullOrWhiteSpace(line))
                return null;

            // -1 stands for the last character of the line; any other negative value is rejected.
            if (position < -1)
                return null;

            if (position == -1)
                position = line.Length - 1;

            // The character at position must itself be able to end an expression; operators,
            // parentheses, braces, separators and quotes reject it.
            char current = line[position--];
            if ("+=-*&~^%$!|(){},;:|\\'\"?".Contains(current))
                return null;

            // Quote balance is checked over the whole string passed in, not only up to position.
            if (!IsOutsideQuotes(line))
                return null;

            // The scan runs leftward, filling chars from its end so no reversal is needed; depth
            // counts brackets entered from their ']' side, afterDot and closedIndex record what
            // lies just to the right, and afterSpace marks whitespace seen since the last name
            // character.
            bool afterDot = current == '.';
            int depth = 0;
            bool closedIndex = false;
            bool afterSpace = current == ' ';
            char[] chars = new char[line.Length];
            int pos = chars.Length - 1;
            chars[pos--] = current;

            // With hasId, a lone '@' or '#' just typed is itself the expression.
            if (hasId && (current == '@' || current == '#'))
                return current.ToString();

            while (position >= 0)
            {
                current = line[position--];
                // A '[' at depth 0 has no ']' to its right, so the caret is inside an open index
                // and the expression starts after it; e.g. "@Pump[Ab" stops at "Ab", which gives
                // null when hasId is set.
                if (current == '[')
                {
                    if (depth == 0)
                        break;

                    if (depth == 1)
                        closedIndex = true;

                    depth--;
                }
                else if (current == ']')
                {
                    // A ']' is accepted only with a '.' to its right, so an index joins the
                    // expression only when a member access follows it; text between the brackets
                    // is copied without checks.
                    if (!afterDot)
                        break;

                    depth++;
                }
                else if (depth == 0)
                {
                    if (current == '.')
                    {
                        // Two dots with no name between them make the expression invalid.
                        if (afterDot)
                            return null;

                        afterDot = true;
                    }
                    else if (char.IsWhiteSpace(current))
                    {
                        afterSpace = true;
                    }
                    else if ("+=-*&~^%$!|(){},;:|\\'\"?".Contains(current))
                    {
                        // An operator or separator outside brackets marks where the expression
                        // starts.
                        break;
                    }
                    else
                    {
                        // A name character after whitespace joins the expression only if a dot or
                        // a closed index bridges the gap; otherwise the word before the space
                        // belongs to something else and the scan stops.
                        if (afterSpace && !closedIndex && !afterDot)
                        {
                            while (char.IsWhiteSpace(chars[pos]))
                                pos++;
                            break;
                        }

                        // With hasId, reaching '@' or '#' completes the expression, prefix
                        // included; e.g. "x = @Pump[2].Mo" yields "@Pump[2].Mo".
                        if (hasId && (current == '@' || current == '#'))
                        {
                            chars[pos] = current;
                            return new string(chars, pos, chars.Length - pos);
                        }

                        afterSpace = false;
                        closedIndex = false;
                        afterDot = false;
                    }
                }

                chars[pos--] = current;
            }

            // pos is moved back onto the last stored character; without hasId the collected text
            // is returned whatever it starts with, with hasId it must start with '@' or '#'.
            pos++;
            string result = new string(chars, pos, chars.Length - pos);
            if (!hasId)
                return result;

            if (result.StartsWith('@') || result.StartsWith('#'))
                return result;

            return null;
        }

        /// <summary>
        /// Finds the expression being edited at the caret position.
        /// </summary>
        public static string GetExpressionBeingEdited(ICSharpCode.AvalonEdit.Editing.TextArea textArea, bool hasId = true)
        {
            // Scans from the character just before the caret; a caret at offset 0 gives -1, which
            // FindTag reads as the end of the document.
            return FindTag(textArea.Document.Text, hasId, textArea.Caret.Offset - 1);
        }

        /// <summary>
        /// Finds the tag being typed at the caret position.
        /// </summary>
        public static string FindTag(ICSharpCode.AvalonEdit.Editing.TextArea textArea, bool useTagInitiator)
        {
            return GetExpressionBeingEdited(textArea, useTagInitiator);
        }

        /// <summary>
        /// This methods is used to find out the name of the object the user might be typing. To do this
        /// It looks for characters before the caret position until a character that cannot be part of a name.
        /// </summary>
        /// <returns></returns>
        public static string FindObject(ICSharpCode.AvalonEdit.Editing.TextArea textArea)
        {
            try
            {
                // Same leftward scan as FindLib, matched against graphic object names: the
                // fragment is returned when a key starts with it or appears in it followed by a
                // dot.
                string tag = textArea.Document.Text.Substring(0, textArea.Caret.Offset);
                string prefix = "";
                Regex reg = new Regex("^([A-Za-z0-9_.#@])$");
                for (int i = tag.Length - 1; i >= 0; i--)
                {
                    if (reg.IsMatch(tag[i].ToString()))
                    {
                        prefix = prefix.Insert(0, tag[i].ToString());
                    }
                    else
                    {
                        break;
                    }
                }

                if (prefix.Contains("@"))
                {
                    return "";
                }
                foreach (string str in ConfigHelper.AutoCompleteObjectsFunctions.Keys)
                {
                    if (str.StartsWith(prefix))
                    {
                        return prefix;
                    }
                    else if (prefix.Contains(str + "."))
                    {
                        return prefix;
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// This methods is used to find out the name of the graphic the user might be typing. To do this
        /// It looks for characters before the caret position until a character that cannot be part of a name.
        /// </summary>
        /// <returns></returns>
        public static string FindGraphic(ICSharpCode.AvalonEdit.Editing.TextArea textArea)
        {
            try
            {
                // Same leftward scan, matched only against the first configured graphic name; with
                // none configured, or no match, the result is empty.
                string tag = textArea.Document.Text.Substring(0, textArea.Caret.Offset);
                string prefix = "";
                Regex reg = new Regex("^([A-Za-z0-9_.#@])$");
                for (int i = tag.Length - 1; i >= 0; i--)
                {
                    if (reg.IsMatch(tag[i].ToString()))
                    {
                        prefix = prefix.Insert(0, tag[i].ToString());
                    }
                    else
                    {
                        break;
                    }
                }

                if (prefix.Contains("@"))
                {
                    return "";
                }
                if (ConfigHelper.AutoCompleteGraphicName.Count > 0 && ConfigHelper.AutoCompleteGraphicName[0].StartsWith(prefix))
                {
                    return prefix;
                }
                else if (ConfigHelper.AutoCompleteGraphicName.Count > 0 && prefix.Contains(ConfigHelper.AutoCompleteGraphicName[0] + "."))
                {
                    return prefix;
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// This helper method removes the index expressions (the text between brackets) from a string.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private static string StripIndexes(string text)
        {
            // brackets tracks nesting depth, so everything from a '[' to its matching ']' is
            // dropped, nested indexes included, while a ']' with no open '[' is kept; e.g.
            // "Pump[2].Motor[a[1]]" gives "Pump.Motor" and "A]" stays "A]".
            int brackets = 0;
            string ret = "";
            for (int i = 0; i < text.Length; i++)
            {
                char current = text[i];
                if (current.Equals('['))
                {
                    brackets++;
                    continue;
                }
                if (current.Equals(']') && brackets > 0)
                {
                    brackets--;
                    continue;
                }
                if (current.Equals(']') || brackets == 0)
                {
                    ret = ret + current.ToString();
                }
            }
            return ret;
        }

        /// <summary>
        /// Resolves the manager holding the members of the tag found between the given positions.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="start">The start position of the tag.</param>
        /// <param name="end">The end position of the tag.</param>
        /// <param name="manager">The current manager, replaced by the resolved one.</param>
        /// <returns>True if a manager was resolved.</returns>
        private static bool TryResolveManager(string expression, int start, int end, ref TagManager manager)
        {
            // The tag name lies between start and end; a leading '@' and everything from the first
            // '[' on are removed before lookup.
            string str = expression.Substring(start, end - start);

            if (str.StartsWith('@'.ToString()))
                str = str.Substring(1);

            if (str.Contains('['))
                str = str.Substring(0, str.IndexOf('['));

            // Without a current manager the name is looked up in the global TagsMap by its
            // upper-case form; otherwise it is fetched from that manager.
            if (manager == null)
            {
                if (!TagManager.TagsMap.ContainsKey(str.ToUpper()))
                    return false;

                ITypeString tag = TagManager.TagsMap[str.ToUpper()] as ITypeString;
                // A manager is taken directly, and a vector contributes its current element when
                // that is a manager; in every other case false is returned and manager keeps its
                // previous value.
                if (tag is TagManager)
                {
                    manager = tag as TagManager;
                    return true;
                }

                if (!(tag is AbstractVector))
                    return false;

                if (!((tag as AbstractVector).Current is TagManager))
                    return false;

                manager = (tag as AbstractVector).Current as TagManager;
                return true;
            }

            object member = manager.Get(str);
            if (member is TagManager)
            {
                manager = member as TagManager;
                return true;
            }

            if (!(member is AbstractVector))
                return false;

            if (!((member as AbstractVector).Current is TagManager))
                return false;

            manager = (member as AbstractVector).Current as TagManager;
            return true;
        }
    }
}
