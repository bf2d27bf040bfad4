/*
 * Parses a tag reference of the form '@' name, optional bracketed indexes and an optional '.'
 * member or property, then resolves it against a TagManager folder. The constructor strips any
 * folder prefix and calls Split. Split finds the first bracket pair, the member dot, the indexes
 * and the owning folder, then looks the name up. For structures and vectors of structures it
 * parses the text after the dot again as a child TagItem in the nested TagManager; otherwise it
 * checks the index count and selects a property. Parse failures are recorded in _error, the public
 * getters return empty defaults while IsValid is false, and Dispose releases references down the
 * member chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kernel.Helpers;

namespace Kernel.Tag
{
    public class TagItem : ITagItem, IDisposable
    {
        /// <summary>
        /// Caller-supplied position, returned unchanged through Position.
        /// </summary>
        protected int _pos;
        /// <summary>
        /// Starts as the full input string; when no TagManager is given, Split replaces it with '@'
        /// plus the folder-less text it parsed.
        /// </summary>
        protected string _tag;
        /// <summary>
        /// Full input exactly as passed in; parsing never rewrites it.
        /// </summary>
        protected string _tagFull;
        protected string _tagName;

        /// <summary>
        /// Position of the main name inside its folder, from TagManager.GetTagIndex.
        /// </summary>
        protected int _tagIndex;
        /// <summary>
        /// Name without '@', folder, indexes or member; null until Split runs.
        /// </summary>
        protected string _mainTag = null;
        /// <summary>
        /// Empty by default, so an unindexed tag reports zero indexes rather than null.
        /// </summary>
        protected string[] _indexes = new string[0];
        /// <summary>
        /// Offset of each index entry's first character, counted in the tag text after '@' and the
        /// folder prefix are removed.
        /// </summary>
        protected int[] _indexPositions = new int[0];
        /// <summary>
        /// Child item for the text after the dot when the main name is a structure or a vector of
        /// structures; its error is copied into _error.
        /// </summary>
        protected TagItem _member;
        /// <summary>
        /// Property chosen by the text after the dot, or property 0 when there is none.
        /// </summary>
        protected int _propIndex;
        protected ITagProperty _prop;
        /// <summary>
        /// Any key other than NoError makes IsValid false; the value holds the main name that
        /// failed.
        /// </summary>
        protected KeyValuePair<EnumTagStringErrors, string> _error;
        /// <summary>
        /// Folder the name is looked up in; null means Split must find it from the name.
        /// </summary>
        protected TagManager _tm;

        /// <summary>
        /// Snapshot of the folder path, the folder's name and its Version, taken during parsing.
        /// </summary>
        protected string _path;
        protected string _parent;
        protected int _dictionaryVersion;

        protected bool _allowTagInIndex = false;
        protected bool _validateDynamicTagIndex = false;
        /// <summary>
        /// When false, a DynamicVector that fails ValidateItem gets InvalidDynamicVector instead of
        /// InvalidMember.
        /// </summary>
        protected bool _acceptsDynamicVector = true;

        /// <summary>
        /// The constructor replaces this empty dictionary with the caller's, and that same
        /// dictionary is handed to every member item created here.
        /// </summary>
        private Dictionary<string, string> _screenTagsDic = new Dictionary<string, string>();
        protected bool _disposed;

        /// <summary>
        /// Collects, left to right, the position of each '[' after the first character; a '[' at
        /// position 0 ends the scan because the loop tests for a result above zero.
        /// </summary>
        private List<int> GetSqrBrIndexesPos(string tag)
        {
            int lastIndexOfSqrBr = 0;
            List<int> idx = new List<int>();
            while (tag.IndexOf('[', lastIndexOfSqrBr) > 0)
            {
                idx.Add((tag.IndexOf('[', lastIndexOfSqrBr)));
                lastIndexOfSqrBr = idx[idx.Count - 1] + 1;
            }
            return idx;
        }

        /// <summary>
        /// Maps each '[' position to its matching ']', allowing nesting. For every bracket but the
        /// last, it takes the first ']' after it and moves to the next ']' for each further '['
        /// that opens before it. E.g. "A[B[1]]": brackets open at 1 and 3; for 1 the first ']' is
        /// 5, past 3, so it moves to 6, giving 1→6 and 3→5. A missing ']' yields -1.
        /// </summary>
        private Dictionary<int, int> GetPosPairs(string tag)
        {
            List<int> SqrBr = GetSqrBrIndexesPos(tag);
            Dictionary<int, int> Pairs = new Dictionary<int, int>();
            foreach(var item in SqrBr)
            {
                Pairs.Add(item, -1);
            }
            for (int j = 0; j < SqrBr.Count; j++)
            {

                int indexOfClosingBracket = tag.IndexOf(']', SqrBr[j]);
                // The last '[' has no later '[' to skip, so the first ']' after it is taken
                // directly.
                if (SqrBr.Count == j + 1)
                {
                    Pairs[SqrBr[j]] = indexOfClosingBracket;
                }
                else
                {
                    int i = j;
                    int nextOpenSqrBr = SqrBr[i];
                    while (SqrBr.Count > i + 1 && indexOfClosingBracket > SqrBr[i + 1])
                    {
                        i++;
                        nextOpenSqrBr = SqrBr[i];
                        indexOfClosingBracket = tag.IndexOf(']', indexOfClosingBracket + 1);
                    }
                    Pairs[SqrBr[j]] = indexOfClosingBracket;
                }
            }
            return Pairs;
        }

        /// <summary>
        /// Parses the text into main name, indexes, folder and member or property, and stops at the
        /// first error. Order matters: the bracket pair is found first so dots inside indexes are
        /// not taken as separators, the folder is resolved before the name is looked up, and the
        /// member or property comes last.
        /// </summary>
        private void Split(string tag)
        {
            Dictionary<int, int> SqrBrPairs;
            int bPos;
            int ePos;
            string itemName;
            int i;
            int slashPos;
            int tagEnd;
            string folderPath;
            object o;
            object z;
            TagManager tm;
            TagManager cloneTagManager;
            int index1;
            int index2;
            int index3;
            int propPos;
            int dotPos;
            int screenSplicer;
            ITypeString obj;

            // Reset so that IsValid holds unless a later check fails.
            _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.NoError, "");
            // A tag must start with '@'; every position below is counted after that character is
            // dropped.
            if (tag == null || tag.IndexOf('@') != 0)
            {
                _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidTag, _mainTag);
                return;
            }
            tag = tag.Substring(1);

            // Only the first bracket pair matters here; its closing ']' bounds where a member dot
            // may appear.
            SqrBrPairs = GetPosPairs(tag);
            bPos = tag.IndexOf('[');
            if (bPos > -1 && SqrBrPairs.ContainsKey(bPos))
                ePos = SqrBrPairs[bPos];
            else
                ePos = -1;
            SqrBrPairs.Clear();

            // find the dot that starts the member, skipping dots inside the first index
            dotPos = tag.IndexOf('.');
            // Dots inside the first bracket pair are skipped, unless the index text starts with
            // '@' or '#'. In that case the search resumes after the closing ']'.
            while (dotPos > bPos && dotPos < ePos
                && tag[bPos + 1] != '@' && tag[bPos + 1] != '#'
                && tag.Length > dotPos + 1)
            {
                dotPos = tag.IndexOf('.', dotPos + 1);
            }
            if (dotPos > bPos && dotPos < ePos)
                dotPos = tag.IndexOf('.', ePos);

            // A dot outside the first bracket pair splits the name from the member. E.g.
            // "Arr[1].P": bPos 3, ePos 5, dotPos 6, so _mainTag is "Arr[1]" with its brackets,
            // which are split off below.
            if (dotPos > 0 && (dotPos <= bPos || dotPos >= ePos))
            {
                _mainTag = tag.Substring(0, dotPos);
                if (dotPos < ePos)
                {
                    // the brackets belong to the member
                    bPos = -1;
                    ePos = -1;
                }
            }
            else
            {
                // No usable dot: the whole text is the name, and no member or property is parsed.
                _mainTag = tag;
                dotPos = -1;
            }

            // E.g. "Arr[1,22,3]": bPos 3, ePos 10, so the index text starts at 4. If SplitIndexes
            // returns "1", "22", "3", the positions are 4, 6 and 9: each is the previous start
            // plus its length plus one separator character. _mainTag is then cut to "Arr".
            if (bPos > 0)
            {
                // A '[' with no matching ']' (ePos -1) is an index error.
                if (ePos < bPos)
                {
                    _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidIndex, _mainTag);
                    return;
                }
                bPos++;
                itemName = _mainTag.Substring(bPos, ePos - bPos);
                _indexes = StringExtension.SplitIndexes(itemName);
                _indexPositions = new int[_indexes.Length];
                _indexPositions[0] = bPos;
                for (i = 1; i < _indexes.Length; i++)
                {
                    _indexPositions[i] = _indexPositions[i - 1] + _indexes[i - 1].Length + 1;
                }
                _mainTag = _mainTag.Substring(0, bPos - 1);
            }

            // With no folder given, the folder comes from a path before the first '['. Failing
            // that, it comes from the parent of the name's entry in TagManager.TagsMap, looked up
            // by the upper-cased name, and otherwise from the root folder, GetFolder("").
            if (_tm == null)
            {
                slashPos = tag.Length;
                // A '/' inside the brackets belongs to a tag named in the index, so separators
                // are looked for only before the first '['.
                int nameEnd = tag.IndexOf('[') > 0 ? tag.IndexOf('[') : tag.Length;
                while (true)
                {
                    do
                    {
                        tagEnd = slashPos;
                        // Each pass searches further left for '/', starting just before the
                        // previous hit and never at or past nameEnd.
                        slashPos = tag.LastIndexOf('/', Math.Min(slashPos, nameEnd) - 1);
                        if (slashPos > 0)
                        {
                            folderPath = tag.Substring(0, slashPos);
                            _tm = TagManager.GetFolder(folderPath);
                        }
                        else if (TagManager.TagsMap.ContainsKey(_mainTag.ToUpper()))
                        {
                            o = TagManager.TagsMap[_mainTag.ToUpper()];
                            _tm = ((ITypeString)o).GetParent();
                        }
                        else
                        {
                            _tm = TagManager.GetFolder("");
                        }
                    }
                    while (_tm == null && slashPos != -1);

                    if (_tm == null)
                    {
                        _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidTag, _mainTag);
                        return;
                    }

                    tag = tag.Substring(0, tagEnd);
                    // A trailing '/' on the kept text is dropped and the search repeats; text of
                    // two characters or fewer is kept as is.
                    if (tag.Length <= 2 || tag[tag.Length - 1] != '/')
                        break;
                    tag = tag.Substring(0, tag.Length - 1);
                    slashPos = tag.Length;
                }

                // When a separator was found, the text before it becomes _path and the remainder
                // becomes _mainTag.
                _tag = "@" + tag;
                if (slashPos > 0)
                {
                    _path = tag.Substring(0, slashPos);
                    tag = tag.Substring(slashPos + 1);
                    _mainTag = tag;
                }
                else
                {
                    _path = "";
                }
            }

            // The folder's Name and Version are recorded only here; later changes to the folder do
            // not update them.
            _parent = _tm.Name;
            _dictionaryVersion = _tm.Version;
            // In a folder with a parent the missing name is reported as InvalidMember, in a
            // top-level folder as InvalidTag.
            if (!_tm.Contains(_mainTag))
            {
                if (_tm.Parent != null)
                    _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidMember, _mainTag);
                else
                    _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidTag, _mainTag);
                return;
            }
            _tagIndex = _tm.GetTagIndex(_mainTag);

            propPos = -1;
            // Text after the dot is either a structure member, parsed as a child TagItem in the
            // structure's TagManager, or a property of a plain tag, looked up by FillProp.
            if (dotPos > 0)
            {
                z = _tm.Get(_mainTag);
                if (z == null)
                {
                    _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidTag, _mainTag);
                    return;
                }
                if (TagManager.IsUDT(z))
                {
                    // For a vector of structures the member is parsed against the sample element
                    // from getSample, so only the number of indexes is checked, not their values.
                    // E.g. "Arr[2].X" has dotPos 6, so "@X" is parsed in the sample's TagManager.
                    if (z is AbstractVector)
                    {
                        if (!ValidateArray(z as ITypeString))
                        {
                            _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidIndex, _mainTag);
                            return;
                        }
                        cloneTagManager = (TagManager)(((AbstractVector)z).getSample());
                        dotPos++;
                        _member = CreateMember("@" + tag.Substring(dotPos), 0, cloneTagManager, _screenTagsDic);
                        // The child's error becomes this item's error; _prop stays unset on return
                        // because the member carries the rest of the path.
                        if (!_member.IsValid)
                        {
                            _error = _member.ErrorCode;
                        }
                        return;
                    }
                    // A structure without indexes is resolved through its member; a structure
                    // written with indexes falls through to the checks below.
                    if (z is TagManager && Indexes.Length == 0)
                    {
                        tm = (TagManager)z;
                        dotPos++;
                        _member = CreateMember("@" + tag.Substring(dotPos), 0, tm, _screenTagsDic);
                        if (!_member.IsValid)
                        {
                            _error = _member.ErrorCode;
                        }
                        return;
                    }
                }
                else
                {
                    // For a non-structure, the text after the dot names a property.
                    propPos = dotPos;
                }
            }

            obj = _tm.Get(_mainTag) as ITypeString;
            if (obj == null)
            {
                _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidTag, _mainTag);
                return;
            }

            bool itemChecked = false;
            if (obj is AbstractVector)
            {
                if (ValidateArray(obj))
                {
                    try
                    {
                        index1 = 0;
                        index2 = 0;
                        index3 = 0;
                        // int.TryParse leaves 0 when an entry isn't a number, so a non-numeric
                        // index selects element 0 here. A failed cast or an out-of-range index
                        // throws and is caught as InvalidIndex. Counts other than 1 to 3 leave obj
                        // unchanged.
                        screenSplicer = _indexes.Length;
                        switch (screenSplicer)
                        {
                            case 1:
                                int.TryParse(Indexes[0], out index1);
                                obj = ((Vector1Dim)obj)[index1];
                                break;
                            case 2:
                                int.TryParse(Indexes[0], out index1);
                                int.TryParse(Indexes[1], out index2);
                                obj = ((Vector2Dim)obj)[index1, index2];
                                break;
                            case 3:
                                int.TryParse(Indexes[0], out index1);
                                int.TryParse(Indexes[1], out index2);
                                int.TryParse(Indexes[2], out index3);
                                obj = ((Vector3Dim)obj)[index1, index2, index3];
                                break;
                        }
                    }
                    catch
                    {
                        _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidIndex, _mainTag);
                        return;
                    }
                }
                else
                {
                    // The error is kept, but parsing goes on: ValidateItem is skipped and FillProp
                    // may still run. No later step resets _error, so the item stays invalid.
                    _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidIndex, _mainTag);
                    itemChecked = true;
                }
            }
            else if (_indexes.Length != 0)
            {
                // Indexes are accepted only on vectors.
                _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidIndex, _mainTag);
                return;
            }

            // The base ValidateItem accepts ITag and TagManager; overrides can change which
            // results pass.
            if (!itemChecked && !ValidateItem(obj))
            {
                if (!_acceptsDynamicVector && obj is DynamicVector)
                    _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidDynamicVector, _mainTag);
                else
                    _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidMember, _mainTag);
                return;
            }

            // Only an ITag has properties; a TagManager result keeps _propIndex 0 and _prop null.
            if (obj is ITag)
            {
                FillProp(obj, propPos, tag);
            }
        }

        /// <summary>
        /// Virtual hook deciding which resolved objects count as a valid end point.
        /// </summary>
        protected virtual bool ValidateItem(ITypeString tag)
        {
            if (tag is ITag)
                return true;
            return tag is TagManager;
        }

        /// <summary>
        /// Checks only that the index count matches the vector's rank, 1 to 3. Null fails, and
        /// other vector types pass with any count.
        /// </summary>
        protected virtual bool ValidateArray(ITypeString tag)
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

        /// <summary>
        /// Selects the property named after the dot, where propPos is the dot's position in
        /// tagName, or property 0 when there is no dot. An unknown name sets InvalidProperty and
        /// leaves _prop unset.
        /// </summary>
        protected virtual void FillProp(ITypeString tag, int propPos, string tagName)
        {
            if (propPos >= 0)
            {
                _propIndex = ((ITag)tag).GetPropertyIndex(tagName.Substring(propPos + 1));
                if (_propIndex < 0)
                {
                    _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidProperty, _mainTag);
                    return;
                }
            }
            else
            {
                _propIndex = 0;
            }
            _prop = ((ITag)tag).GetProperty(_propIndex);
        }

        /// <summary>
        /// _tagName keeps only the text after the last '/' before any '['. Parsing runs in the constructor, so the
        /// result is fixed once the constructor returns.
        /// </summary>
        public TagItem(string tag, int pos, TagManager td, bool allowTagInIndex, bool acceptsDynamicVector, bool validateDynamicTagIndex, Dictionary<string, string> screenTagsDic)
        {
            _pos = pos;
            _tag = tag;
            _tagFull = tag;
            // The first character is taken to be '@' and removed without a check.
            _tagName = _tagFull.Remove(0, 1);
            int brPos = _tagName.IndexOf('[');
            int lastSlash = brPos == -1 ? _tagName.LastIndexOf('/') : _tagName.LastIndexOf('/', brPos);
            if (lastSlash != -1)
            {
                _tagName = _tagName.Remove(0, lastSlash + 1);
                // Drops the folder prefix from the text Split will parse but keeps the '@'. E.g.
                // "@F1/F2/Arr[2].P": after '@' the last '/' before '[' is at 5, so _tagName
                // becomes "Arr[2].P" and the parsed text "@Arr[2].P". Split therefore sees no '/'
                // before the first '['.
                tag = tag.Remove(1, lastSlash + 1);
            }
            // A null folder here makes Split find it from the name.
            _tm = td;
            _allowTagInIndex = allowTagInIndex;
            _acceptsDynamicVector = acceptsDynamicVector;
            _validateDynamicTagIndex = validateDynamicTagIndex;
            _screenTagsDic = screenTagsDic;
            Split(tag);
        }

        public Dictionary<string, string> ScreenTagsDic
        {
            get { return _screenTagsDic; }
            set { _screenTagsDic = value; }
        }

        /// <summary>
        /// Defaults: tags allowed in indexes, dynamic vectors rejected, dynamic tag indexes not
        /// validated.
        /// </summary>
        public TagItem(string tag, int pos, TagManager td, Dictionary<string, string> screenTagsDic)
            : this(tag, pos, td, true, false, false, screenTagsDic)
        {
        }

        /// <summary>
        /// Same defaults, except that dynamic vectors are accepted.
        /// </summary>
        public TagItem(string tag, int pos, TagManager td, bool allowTagInIndex, bool validateDynamicTagIndex, Dictionary<string, string> screenTagsDic)
            : this(tag, pos, td, allowTagInIndex, true, validateDynamicTagIndex, screenTagsDic)
        {
        }

        /// <summary>
        /// With no folder, Split resolves one from the name.
        /// </summary>
        public TagItem(string tag, int pos, Dictionary<string, string> screenTagsDic)
            : this(tag, pos, null, screenTagsDic)
        {
        }

        /// <summary>
        /// Factory for member items, so an override can produce members of its own type; the three
        /// flags are passed on unchanged.
        /// </summary>
        public virtual TagItem CreateMember(string tag, int pos, TagManager tm, Dictionary<string, string> screenTagsDic)
        {
            return new TagItem(tag, pos, tm, _allowTagInIndex, _acceptsDynamicVector, _validateDynamicTagIndex, screenTagsDic);
        }

        public string Tag
        {
            get { return _tag; }
        }

        public string TagName
        {
            get { return _tagName; }
        }

        public string TagFull
        {
            get { return _tagFull; }
        }

        public int TagIndex
        {
            get { return _tagIndex; }
        }

        public int DictionaryVersion
        {
            get { return _dictionaryVersion; }
        }

        public int Position
        {
            get { return _pos; }
        }

        /// <summary>
        /// While IsValid is false, this getter and the gated ones below return empty defaults
        /// instead of partial parse results.
        /// </summary>
        public virtual string MainTag
        {
            get
            {
                if (!IsValid)
                    return "";
                else
                    return _mainTag;
            }
        }

        public virtual string[] Indexes
        {
            get
            {
                if (!IsValid)
                    return new string[0];
                else
                    return _indexes;
            }
        }

        public virtual ITagItem Member
        {
            get
            {
                if (IsValid)
                    return _member;
                return null;
            }
        }

        public int PropIndex
        {
            get { return IsValid ? _propIndex : -1; }
        }

        public ITagProperty Prop
        {
            get { return IsValid ? _prop : null; }
        }

        public bool IsValid
        {
            get { return _error.Key == EnumTagStringErrors.NoError; }
        }

        /// <summary>
        /// Error kind and the main name it concerns; NoError when the tag parsed.
        /// </summary>
        public KeyValuePair<EnumTagStringErrors, string> ErrorCode
        {
            get { return _error; }
        }

        public string Path
        {
            get { return IsValid ? _path : null; }
        }

        public string Parent
        {
            get { return IsValid ? _parent : null; }
        }

        /// <summary>
        /// Runs only if Dispose was not called; it passes false, so the member chain and the other
        /// references are not touched.
        /// </summary>
        ~TagItem()
        {
            Dispose(false);
        }

        public virtual void Dispose()
        {
            Dispose(true);
            // After explicit disposal the finalizer is skipped.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean disposing)
        {
            // Makes repeated Dispose calls no-ops.
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                _tag = null;
                _tagFull = null;
                _tagName = null;
                _mainTag = null;
                _indexes = null;
                _indexPositions = null;

                // Disposes the member chain recursively before dropping the reference.
                if (_member != null)
                {
                    _member.Dispose();
                    _member = null;
                }
                _prop = null;
                _tm = null;
                _path = null;
            }

            _parent = null;
            _disposed = true;
        }
    }
}
