/*
 * Parses and checks one screen tag reference such as "#Motor[1].Speed" and turns it into
 * expression text for reading and subscribing to it at runtime. A caller first fills _listParams
 * character by character through AddMember, AppendMember, AddIndex and AppendIndex, which build
 * ScreenTagMember and ScreenTagIndex parts. Split checks the tag text against a tag object,
 * records indexes, errors and any tag property, and recurses into a child item for each level of
 * structured member. Setting MemberCall then runs BuildCalls, which reads _listParams, _prop and
 * _propIndex to produce ReplaceCall and SubscribeCall. GetScreenTagValue walks the same
 * _listParams over a live ScriptTagWrapper instead of producing text.
 */
using Kernel;
using Kernel.Tag;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace Kernel.Tag
{
    /// <summary>
    /// After Dispose the lists, arrays and strings are null, so ListParams, ScreenTag and the call
    /// properties return null and the parse methods can no longer be used.
    /// </summary>
    public class ScreenTagItem : IDisposable
    {
        /// <summary>
        /// Returns the live list rather than a copy, so a caller's changes reach BuildCalls and
        /// GetScreenTagValue directly.
        /// </summary>
        public List<object> ListParams
        {
            get { return _listParams; }
        }

        /// <summary>
        /// Starts with empty arrays and lists so Indexes and the parse methods work before Split
        /// runs. _screenTag stays null, so MemberCall must only be set on items made through the
        /// other constructors.
        /// </summary>
        public ScreenTagItem()
        {
            _indexes = new string[0];
            _indexPositions = new int[0];
            _listParams = new List<object>();
            _listException = new List<string>();
        }

        public ScreenTagItem(string screenTag, string screenTagType, bool isRbsFact)
            : this(screenTag, 0, screenTagType, isRbsFact)
        {
        }

        /// <summary>
        /// isRbsFact selects the TagManager.ConvertRbsFact form of the call text in BuildCalls.
        /// </summary>
        public ScreenTagItem(string screenTag, int pos, string screenTagType, bool isRbsFact)
        {
            _indexes = new string[0];
            _indexPositions = new int[0];
            _listParams = new List<object>();
            _listException = new List<string>();
            _screenTag = screenTag;
            this.isRbsFact = isRbsFact;
            m_iPos = pos;
        }

        /// <summary>
        /// The child keeps this item's isRbsFact, so every nested level that Split creates builds
        /// the same call form.
        /// </summary>
        public ScreenTagItem CreateMember(string tag, int pos, string screenTagType)
        {
            return new ScreenTagItem(tag, pos, screenTagType, isRbsFact);
        }

        public string ScreenTag
        {
            get { return _screenTag; }
        }

        public string OriginalCall
        {
            get { return _originalCall; }
        }

        public string ReplaceCall
        {
            get { return _replacedCall; }
        }

        public string SubscribeCall
        {
            get { return _subscribeCall; }
        }

        /// <summary>
        /// A value made only of dots, such as "..", records InvalidMember and leaves the calls
        /// unchanged. A null or empty value makes OriginalCall equal the screen tag. BuildCalls
        /// reads _listParams, _prop and _propIndex, so the parse calls and Split must run before
        /// this setter.
        /// </summary>
        public string MemberCall
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    string temp = value;
                    if (string.IsNullOrEmpty(temp.Replace(".", "")))
                    {
                        _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidMember, _screenTag);
                        return;
                    }
                }
                _originalCall = _screenTag + value;

                BuildCalls();
            }
        }

        /// <summary>
        /// Reduces OriginalCall to its root tag name and looks it up. For example "Motor[2].Speed"
        /// becomes "#Motor[2].Speed", then "#Motor[2]", then "#Motor", and the key checked is
        /// "Motor". A null dictionary gives false.
        /// </summary>
        public bool IsValid(Dictionary<string, string> dic)
        {
            if (dic == null)
                return false;

            string test = OriginalCall;

            if (!test.StartsWith("#"))
                test = "#" + test;

            if (test.Contains("."))
                test = test.Split('.')[0];

            if (test.Contains("["))
                test = test.Split('[')[0];

            // An exact key match is tried first; the loop below then accepts a key that differs
            // only in letter case.
            if (dic != null && dic.ContainsKey(test.Substring(1)))
                return true;

            foreach (string key in dic.Keys)
            {
                if (key.ToUpper().Equals(test.Substring(1).ToUpper()))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Reports its outcome only through ErrorCode and IsMemberValid. It fills _mainTag,
        /// _indexes, _indexPositions and, for properties, _prop and _propIndex.
        /// </summary>
        public void Split(string tagName, ITypeString tag)
        {
            int dotPos = -1;
            int propPos = 0;

            // The special names must be in _listException before tagprop is tested against them
            // below.
            AddList();

            if (tagName.StartsWith("#"))
            {
                tagName = tagName.Remove(0, 1);
            }

            // Each failure below sets _error and returns at once, so the first problem found is
            // the one reported.
            _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.NoError, "");

            // A dot at position 0 is not taken as a member separator, because only dotPos > 0
            // counts.
            dotPos = tagName.IndexOf('.');
            if (dotPos > 0)
                _mainTag = tagName.Substring(0, dotPos);
            else
                _mainTag = tagName;

            // A '[' at position 0 is ignored. A missing ']' gives endPos -1, which is below
            // openPos and is reported as InvalidIndex.
            int openPos = _mainTag.IndexOf('[');
            if (openPos > 0)
            {
                //find the position of the endbracket
                int endPos = _mainTag.LastIndexOf(']');
                if (endPos < openPos)
                {
                    _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidIndex, _mainTag);
                    return;
                }

                // Trace for "Arr[10,2].X": _mainTag is "Arr[10,2]", openPos goes from 3 to 4 and
                // endPos is 8. The index text is "10,2", the indexes become "10" and "2", and
                // their positions become 4 and 4+2+1=7.
                openPos++;

                //we have at least one index, save the index
                string indexes = _mainTag.Substring(openPos, endPos - openPos);
                _indexes = indexes.Split(',');

                _indexPositions = new int[_indexes.Length];
                _indexPositions[0] = openPos;

                for (int i = 1; i < _indexes.Length; i++)
                {
                    // Each position is the previous start plus the previous index length plus one
                    // for the comma. Positions are offsets into the tag text after the '#' is
                    // removed.
                    _indexPositions[i] = _indexPositions[i - 1] + _indexes[i - 1].Length + 1;
                }

                // The brackets are dropped from _mainTag, so "Arr[10,2]" becomes "Arr".
                _mainTag = _mainTag.Substring(0, openPos - 1);
            }

            // propPos stays -1 unless the text after the dot is to be read as a tag property;
            // FillProp does nothing for -1.
            propPos = -1;
            string tagprop = "";

            if (dotPos > 0)
            {
                object localTag = tag;
                // tagprop is the whole remainder after the first dot, uppercased, for example
                // "PUMP.SPEED". It can therefore match the uppercase special names however the
                // user wrote them.
                tagprop = tagName.Substring(dotPos + 1).ToUpper();

                // For a tag that is not a structure, or for _Name, _ParentName and
                // _NameWithoutIndexes, the text after the dot is left to FillProp as a property
                // name.
                if (!TagManager.IsUDT(localTag) || _listException.Contains(tagprop))
                {
                    propPos = dotPos;
                }
                else
                {
                    TagManager udt = null;

                    // For an array of structures the index count must match the dimensions, and
                    // the sample element then serves as the template for member lookup.
                    if (localTag is AbstractVector)
                    {
                        if (!ValidateArray(localTag as ITypeString))
                        {
                            _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidIndex, _mainTag);
                            return;
                        }

                        udt = (TagManager)((AbstractVector)localTag).getSample();
                    }
                    else if (localTag is TagManager && Indexes.Length == 0)
                    {
                        udt = (TagManager)localTag;
                    }

                    // udt stays null for a structure that has indexes, or for a structure type
                    // that is neither a vector nor a TagManager. That case falls through to the
                    // general checks with propPos -1, where a non-vector with indexes gets
                    // InvalidIndex.
                    if (udt != null)
                    {
                        // Only the first segment of the rest of the path is looked up, cut before
                        // any '.' or '['. For "Motor.Pump[1].Speed" the path is "Pump[1].Speed"
                        // and the name looked up is "Pump".
                        dotPos++;
                        string memberCall = tagName.Substring(dotPos);
                        string memberCallTmp = memberCall;
                        if (memberCallTmp.Contains("."))
                            memberCallTmp = memberCallTmp.Split('.')[0];
                        if (memberCallTmp.Contains("["))
                            memberCallTmp = memberCallTmp.Split('[')[0];
                        ITypeString member = udt.Get(memberCallTmp) as ITypeString;

                        // A placeholder returned for an unknown name counts as a missing member.
                        // The error carries the full remaining path.
                        if (TagManager.IsDummyTag(member as AbstractTypeString))
                        {
                            _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidMember, memberCall);
                            return;
                        }

                        if (member != null)
                        {
                            // The child parses the rest of the path against the member's own tag,
                            // so each structure level is checked by its own item.
                            _member = CreateMember("#" + memberCall, 0, member.StringType);
                            _member.Split("#" + memberCall, member);
                        }

                        if (!_member.IsMemberValid)
                        {
                            _error = _member.ErrorCode;
                            return;
                        }

                        // A property found at a deeper level is copied up so that this item's
                        // BuildCalls can emit GetProp with its index.
                        if (_member._prop != null)
                        {
                            _prop = _member._prop;
                            _propIndex = _member._propIndex;
                        }
                        // The structure path ends here, and the general tag and property checks
                        // below apply only to the deepest child.
                        return;
                    }
                }
            }

            if (tag == null)
            {
                _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidTag, _mainTag);
                return;
            }

            if (tag is AbstractVector)
            {
                // The special names are exempt from the dimension check, so "#Arr._Name" is
                // accepted without indexes.
                if (!ValidateArray(tag) && !_listException.Contains(tagprop))
                {
                    _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidIndex, _mainTag);
                    return;
                }

                // After this, tag is the sample element, so the item and property checks below
                // test the element type rather than the array.
                try
                {
                    tag = ((AbstractVector)tag).getSample();
                }
                catch
                {
                    _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidIndex, _mainTag);
                    return;
                }
            }
            else if (_indexes.Length > 0)
            {
                // Indexes on a tag that is not a vector are rejected.
                _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidIndex, _mainTag);
                return;
            }

            if (!ValidateItem(tag))
            {
                _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidMember, _mainTag);
                return;
            }

            // Only ITag items can carry a property; a TagManager with no member path is accepted
            // as it is.
            if (tag is ITag)
            {
                FillProp(tag, propPos, tagName);
                return;
            }

            if (tag is TagManager)
                return;

            _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.MissingMember, _mainTag);
        }

        /// <summary>
        /// propPos is the index of the first dot in tagName, so the property text is everything
        /// after it. For "Temp.Hi" propPos is 4 and the property text is "Hi".
        /// </summary>
        protected void FillProp(ITypeString tag, int propPos, string tagName)
        {
            if (propPos < 0)
                return;

            //identify the tag property index
            _propIndex = (tag as ITag).GetPropertyIndex(tagName.Substring(propPos + 1));

            // An unknown property name is still accepted when it is one of the special names
            // compared without case. In that case _prop stays unset, and BuildCalls emits the
            // special-name form instead of GetProp.
            if (_propIndex < 0)
            {
                string tagprop = tagName.Substring(propPos + 1);
                if (tagprop.ToUpper().Equals("_Name".ToUpper()))
                    return;

                if (tagprop.ToUpper().Equals("_NameWithoutIndexes".ToUpper()))
                    return;

                if (tagprop.ToUpper().Equals("_ParentName".ToUpper()))
                    return;

                _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidProperty, _mainTag);
                return;
            }

            //extract the property
            _prop = (tag as ITag).GetProperty(_propIndex);
        }

        protected bool ValidateItem(ITypeString tag)
        {
            if (tag is ITag)
                return true;

            if (tag is TagManager)
                return true;

            return false;
        }

        /// <summary>
        /// Reads _indexes, so it is only meaningful after Split has parsed the brackets. Vector
        /// types other than the three shown, and tags that are not vectors, always pass.
        /// </summary>
        protected bool ValidateArray(ITypeString tag)
        {
            if (tag == null)
                return false;

            if (tag is Vector1Dim && _indexes.Length != 1)
                return false;

            if (tag is Vector2Dim && _indexes.Length != 2)
                return false;

            if (tag is Vector3Dim && _indexes.Length != 3)
                return false;

            return true;
        }

        public bool IsMemberValid
        {
            get { return _error.Key == EnumTagStringErrors.NoError; }
        }

        public KeyValuePair<EnumTagStringErrors, string> ErrorCode
        {
            get { return _error; }
        }

        /// <summary>
        /// While an error is recorded this gives an empty array, so callers never see indexes from
        /// a failed parse.
        /// </summary>
        public string[] Indexes
        {
            get
            {
                if (!IsMemberValid)
                    return new string[0];

                return _indexes;
            }
        }

        /// <summary>
        /// Builds the expression text from the parsed parts. Trace for screen tag "#Motor" with one
        /// member "Speed": memberCall becomes Motor.GetMember(".Speed"). ReplaceCall adds .Value to
        /// it, and SubscribeCall adds .GetSubscribedProperty().
        /// </summary>
        private void BuildCalls()
        {
            bool isValueCall = true;
            string specialName = null;
            string memberMacro = "";

            StringBuilder memberCall = new StringBuilder();
            int index = 0;

            // Every leading '#' is skipped, not just one.
            while (index < _screenTag.Length && _screenTag[index] == '#')
                index++;

            memberMacro = _screenTag.Substring(index);
            // The rule-fact form opens a quoted string that is closed here when there are no
            // parts. Otherwise rbsOpen records that it still needs closing.
            if (isRbsFact)
            {
                memberCall.Append(string.Format("TagManager.ConvertRbsFact(facts, \"{0}", memberMacro));
                if (_listParams.Count == 0)
                    memberCall.Append("\")");
            }
            else
                memberCall.Append(memberMacro);

            // inner is true while a GetMember(" literal is open and waiting for its closing quote
            // and parenthesis.
            bool inner = false;
            bool rbsOpen = isRbsFact && _listParams.Count != 0;
            foreach (object item in _listParams)
            {
                ScreenTagMember member = item as ScreenTagMember;
                if (member == null)
                {
                    ScreenTagIndex tagIndex = item as ScreenTagIndex;
                    if (tagIndex == null)
                        continue;

                    // Index texts are joined as code rather than as literals, so they are
                    // evaluated at runtime. Indexes "1" and "i" give .GetMember("["+1+","+i+"]",
                    // and that literal is then left open for the members that follow.
                    if (!isRbsFact && _listParams.IndexOf(item) == 0)
                    {
                        memberCall.Append(string.Format(".GetMember(\"[\"+{0}+\"]", string.Join("+\",\"+", tagIndex.IndexesAsString)));
                        inner = true;
                    }
                    else
                        memberCall.Append(string.Format("[\"+{0}+\"]", string.Join("+\",\"+", tagIndex.IndexesAsString)));
                    continue;
                }

                // Members before the last one only extend the path, and the first of them opens
                // the GetMember literal when the call form is not rule-fact.
                if (_listParams.IndexOf(item) != _listParams.Count - 1)
                {
                    if (!isRbsFact && _listParams.IndexOf(item) == 0)
                    {
                        memberCall.Append(string.Format(".GetMember(\".{0}", member.MemberName));
                        inner = true;
                    }
                    else
                        memberCall.Append(string.Format(".{0}", member.MemberName));
                    continue;
                }

                // The last member names a tag property here, so its name is not added to the path.
                // With _propIndex 3 on "Motor", ReplaceCall is Motor.GetProp(3).Value, unless the
                // member is VALUE, which gives Motor.Value. SubscribeCall is
                // Motor.GetSubscribedProperty(3).
                if (_prop != null && _propIndex > -1)
                {
                    if (inner)
                    {
                        memberCall.Append("\")");
                        inner = false;
                    }

                    _replacedCall = memberCall.ToString();

                    if (member.MemberName.ToUpper() == "VALUE")
                        _replacedCall += ".Value";
                    else
                        _replacedCall = string.Format("{0}.GetProp({1}).{2}", _replacedCall, _propIndex, "Value");

                    _subscribeCall = string.Format("{0}.{1}({2})", memberCall.ToString(), "GetSubscribedProperty", _propIndex);
                    return;
                }

                // The special names are not put into the path. They become a suffix of ReplaceCall
                // below, so SubscribeCall still targets the parent item.
                string membername = member.MemberName.ToUpper();

                if (membername == "_NAME" || membername == "_NAMEWITHOUTINDEXES" || membername == "_PARENTNAME")
                {
                    isValueCall = false;
                    specialName = membername;
                }
                else if (isRbsFact)
                {
                    memberCall.Append(string.Format(".{0}\")", member.MemberName));
                    rbsOpen = false;
                }
                else
                {
                    if (!inner)
                    {
                        memberCall.Append(".GetMember(\"");
                        inner = true;
                    }
                    memberCall.Append(string.Format(".{0}", member.MemberName));
                }

                if (inner)
                {
                    memberCall.Append("\")");
                    inner = false;
                }
            }

            // Closes a literal left open, for example when the last part is an index.
            if (inner)
                memberCall.Append("\")");

            if (rbsOpen)
                memberCall.Append("\")");

            _replacedCall = memberCall.ToString();

            // In the rule-fact form both calls get the same text, with no .Value or special-name
            // suffix.
            if (isRbsFact)
            {
                _subscribeCall = memberCall.ToString();
                return;
            }

            if (isValueCall)
                _replacedCall += ".Value";
            else if (specialName == "_NAME")
                _replacedCall += string.Format(".{0}", "_Name");
            else if (specialName == "_NAMEWITHOUTINDEXES")
                _replacedCall += string.Format(".{0}", "_NameWithoutIndexes");
            else if (specialName == "_PARENTNAME")
                _replacedCall += string.Format(".{0}", "_ParentName");

            _subscribeCall = string.Concat(memberCall.ToString(), ".GetSubscribedProperty()");
        }
            
        /// <summary>
        /// Strips one trailing accessor so the text names the item itself;
        /// "X.GetMember(\".A\").Value" becomes "X.GetMember(\".A\")". Only the exact-case or
        /// all-uppercase spellings match. Replace removes every occurrence of the dotted text, not
        /// just the last one.
        /// </summary>
        public static string NormalizeRuntimeCall(string screenTagCall)
        {
            if (screenTagCall.EndsWith("_NameWithoutIndexes"))
                return screenTagCall.Replace("._NameWithoutIndexes", "");
            else if (screenTagCall.EndsWith("_NAMEWITHOUTINDEXES"))
                return screenTagCall.Replace("._NAMEWITHOUTINDEXES", "");
            else if (screenTagCall.EndsWith("_ParentName"))
                return screenTagCall.Replace("._ParentName", "");
            else if (screenTagCall.EndsWith("_PARENTNAME"))
                return screenTagCall.Replace("._PARENTNAME", "");
            else if (screenTagCall.EndsWith("_Name"))
                return screenTagCall.Replace("._Name", "");
            else if (screenTagCall.EndsWith("_NAME"))
                return screenTagCall.Replace("._NAME", "");
            else if (screenTagCall.EndsWith("GetSubscribedProperty"))
                return screenTagCall.Replace(".GetSubscribedProperty", "");
            else if (screenTagCall.EndsWith("GetMember"))
                return screenTagCall.Replace(".GetMember", "");
            else if (screenTagCall.EndsWith("GetIndex"))
                return screenTagCall.Replace(".GetIndex", "");
            else if (screenTagCall.EndsWith("Value"))
                return screenTagCall.Replace(".Value", "");
            else if (screenTagCall.EndsWith("VALUE"))
                return screenTagCall.Replace(".VALUE", "");

            return screenTagCall;
        }

        /// <summary>
        /// Starts a new member part from its first character; later characters go through
        /// AppendMember.
        /// </summary>
        public void AddMember(char chMember)
        {
            ScreenTagMember member = new ScreenTagMember();
            member.AppendToMemberName(chMember);
            _listParams.Add(member);
        }

        /// <summary>
        /// Runs its body only once, because any entries already present make it return.
        /// </summary>
        public void AddList()
        {
            if (_listException.Count != 0)
                return;

            _listException.Add("_NAME");
            _listException.Add("_PARENTNAME");
            _listException.Add("_NAMEWITHOUTINDEXES");
        }

        /// <summary>
        /// The character is dropped when the last part is not a member.
        /// </summary>
        public void AppendMember(char chMember)
        {
            ScreenTagMember member = _listParams.LastOrDefault() as ScreenTagMember;
            if (member == null)
                return;
            member.AppendToMemberName(chMember);
        }

        /// <summary>
        /// Starts a new index group, or, when the last part is already an index group, commits the
        /// pending index and starts the next one in that group. For "[1,22]": AddIndex('1'), then
        /// AddIndex('2') commits "1", then AppendIndex('2') gives "22". Consecutive index calls
        /// with no member between them always share one group.
        /// </summary>
        public void AddIndex(char chIndex)
        {
            ScreenTagIndex index = _listParams.LastOrDefault() as ScreenTagIndex;
            if (index == null)
            {
                index = new ScreenTagIndex();
                index.AppendToIndexBuffer(chIndex);
                _listParams.Add(index);
                return;
            }

            index.FinishIndexBuffer();
            index.AppendToIndexBuffer(chIndex);
        }

        public void AppendIndex(char chIndex)
        {
            ScreenTagIndex index = _listParams.LastOrDefault() as ScreenTagIndex;
            if (index == null)
                return;
            index.AppendToIndexBuffer(chIndex);
        }

        /// <summary>
        /// Walks the parts over a live wrapper. Each non-last member and each index step deeper,
        /// and a last member named exactly _Name, _NameWithoutIndexes or _ParentName returns that
        /// name string instead of Value. Unlike BuildCalls, this comparison is case-sensitive.
        /// </summary>
        public object GetScreenTagValue(ScriptTagWrapper screenVar)
        {
            if (screenVar == null)
                return null;

            ScriptTagWrapper s = screenVar;
            object o = null;

            foreach (object obj in _listParams)
            {
                if (obj is ScreenTagMember)
                {
                    string name = ((ScreenTagMember)obj).MemberName;

                    if (_listParams.IndexOf(obj) != _listParams.Count - 1)
                        s = s.GetMember("." + name);
                    else if (name == "_Name")
                        o = s._Name;
                    else if (name == "_NameWithoutIndexes")
                        o = s._NameWithoutIndexes;
                    else if (name == "_ParentName")
                        o = s._ParentName;
                    else
                        s = s.GetMember("." + name);
                }
                else if (obj is ScreenTagIndex)
                {
                    s = s.GetIndex(((ScreenTagIndex)obj).IndexesAsInt);
                }
            }

            if (o == null)
                o = s.Value;

            // Path-like strings are cut to their last '/' segment: "dir/sub/file" becomes "file",
            // while "a/b" is kept. A string with backslashes but no '/' comes back whole, since
            // only '/' is split.
            if (o is string)
            {
                if (((string)o).Contains("\\") || ((string)o).Split('/').Length > 2)
                {
                    string[] splitter = ((string)o).Split('/');
                    o = splitter[splitter.Length - 1];
                }
            }

            return o;
        }

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        public virtual void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Runs once; later calls return at the _disposed check.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (!disposing)
                return;

            _mainTag = null;
            _screenTag = null;
            _originalCall = null;
            _replacedCall = null;
            _subscribeCall = null;

            // The child item from Split is disposed along with this one.
            if (_member != null)
                _member.Dispose();
            _member = null;

            if (_listParams != null)
            {
                _listParams.Clear();
                _listParams = null;
            }

            if (_listException != null)
            {
                _listException.Clear();
                _listException = null;
            }

            _prop = null;

            _indexes = null;
            _indexPositions = null;
            _disposed = true;
        }

        #region members

        /// <summary>
        /// The root tag name from the last Split, without '#', indexes or members.
        /// </summary>
        protected string _mainTag;
        protected string[] _indexes;
        /// <summary>
        /// Character offsets of each index inside the tag text, computed in Split.
        /// </summary>
        protected int[] _indexPositions;
        /// <summary>
        /// Child item that Split creates for the next structure member level.
        /// </summary>
        protected ScreenTagItem _member;

        /// <summary>
        /// Property slot index from ITag.GetPropertyIndex; BuildCalls only uses _prop when this is
        /// not negative.
        /// </summary>
        protected int _propIndex;
        protected ITagProperty _prop;

        /// <summary>
        /// Error kind and the text it refers to; IsMemberValid tests only the kind.
        /// </summary>
        protected KeyValuePair<EnumTagStringErrors, string> _error;
        protected int m_iPos;

        #endregion

        #region properties

        private bool isRbsFact;
        private string _originalCall;
        private string _replacedCall;
        private string _screenTag;
        private string _subscribeCall;
        private List<object> _listParams;
        /// <summary>
        /// Uppercase special names that are exempt from the property and dimension checks in Split.
        /// </summary>
        private List<string> _listException;

        #endregion

        /// <summary>
        /// Accumulates one member name one character at a time.
        /// </summary>
        public class ScreenTagMember : IDisposable
        {
            public void AppendToMemberName(char chMember)
            {
                _memberName.Append(chMember);
            }

            public string MemberName
            {
                get 
                {
                    return _memberName.ToString();
                }
            }

            public virtual void Dispose()
            {
                GC.SuppressFinalize(this);
                Dispose(true);
            }

            protected virtual void Dispose(bool disposing)
            {
                if (_disposed)
                    return;

                if (!disposing)
                    return;

                if(_memberName != null)
                _memberName.Clear();
                _memberName = null;
                _disposed = true;
            }

            #region properties

            private StringBuilder _memberName;
            protected bool _disposed;

            #endregion

            #region constructors

            public ScreenTagMember()
                : base()
            {
                _memberName = new StringBuilder();
            }

            #endregion
        }

        /// <summary>
        /// Holds one bracket group: _indexBuffer collects the index being typed, and _indexList
        /// holds the committed ones.
        /// </summary>
        public class ScreenTagIndex : IDisposable
        {
            public void AppendToIndexBuffer(char chIndex)
            {
                _indexBuffer.Append(chIndex);
            }

            /// <summary>
            /// Commits the buffer, trimmed, as the next index and empties the buffer for the
            /// following one.
            /// </summary>
            public void FinishIndexBuffer()
            {
                _indexList.Add(_indexBuffer.ToString().Trim());

                if (_indexList[_indexList.Count - 1].EndsWith(" "))
                    _indexList[_indexList.Count - 1] = _indexList[_indexList.Count - 1].Substring(0, _indexList[_indexList.Count - 1].Length - 1);

                if (_indexList[_indexList.Count - 1].EndsWith("\t"))
                    _indexList[_indexList.Count - 1] = _indexList[_indexList.Count - 1].Substring(0, _indexList[_indexList.Count - 1].Length - 1);

                _indexBuffer.Remove(0, _indexBuffer.Length);
            }

            /// <summary>
            /// Commits any pending text first. The loop runs at most once because FinishIndexBuffer
            /// empties the buffer, and an empty buffer adds no entry.
            /// </summary>
            public string[] Indexes
            {
                get 
                {
                    while (_indexBuffer.Length > 0)
                        FinishIndexBuffer();

                    return _indexList.ToArray();
                }
            }

            public string[] IndexesAsString
            {
                get { return Indexes; }
            }

            /// <summary>
            /// Converts only committed entries, so a pending last index is included only once
            /// Indexes has flushed it. Text that does not parse becomes 0: "2", "x" gives 2, 0.
            /// </summary>
            public int[] IndexesAsInt
            {
                get { return _indexList.ConvertAll(new Converter<
                    string, int>(delegate(string index)
                {
                    int val = 0;
                    try
                    {
                        val = int.Parse(index);
                    }
                    catch
                    {
                        val = 0;
                    }
                    return val;
                })).ToArray<int>(); }
            }

            public virtual void Dispose()
            {
                GC.SuppressFinalize(this);
                Dispose(true);
            }

            protected virtual void Dispose(bool disposing)
            {
                if (_disposed)
                    return;

                if (!disposing)
                    return;

                if(_indexBuffer != null)
                _indexBuffer.Clear();
                _indexBuffer = null;

                if(_indexList != null)
                _indexList.Clear();
                _indexList = null;
                _disposed = true;
            }

            #region properties

            private StringBuilder _indexBuffer;
            private List<string> _indexList;
            protected bool _disposed;

            #endregion

            #region constructors

            public ScreenTagIndex()
                : base()
            {
                _indexBuffer = new StringBuilder();
                _indexList = new List<string>();
            }

            #endregion
        }

        /// <summary>
        /// Set by the outer Dispose(bool) so that repeated calls do nothing.
        /// </summary>
        protected bool _disposed;
    }
}
