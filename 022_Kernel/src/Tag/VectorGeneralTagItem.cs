using System;
using System.Collections.Generic;
using Vector = Kernel.Tag.AbstractVector;

namespace Kernel.Tag
{
    /// <summary>
    /// Tag item for vector tags that checks the index count against the vector's dimensions and
    /// each index against its size.
    /// </summary>
    public class VectorGeneralTagItem : GeneralTagItem
    {
        public VectorGeneralTagItem(string tag, int pos, Dictionary<string, string> screenTagsDic) : base(tag, pos, screenTagsDic) { }
        public VectorGeneralTagItem(string tag, int pos, TagManager td, Dictionary<string, string>? screenTagsDic) : base(tag, pos, td, screenTagsDic) { }
        public VectorGeneralTagItem(string tag, int pos, TagManager td, bool allowTagInIndex, bool acceptsDynamicVector, Dictionary<string, string>? screenTagsDic) : base(tag, pos, td, allowTagInIndex, acceptsDynamicVector , screenTagsDic) { }

        /// <summary>
        /// Members inherit this item's index-tag and dynamic-vector settings.
        /// </summary>
        public override TagItem CreateMember(string tag, int pos, TagManager tm, Dictionary<string, string>? screenTagsDic)
        {
            return new VectorGeneralTagItem(tag, pos, tm, _allowTagInIndex, _acceptsDynamicVector, screenTagsDic);
        }

        /// <summary>
        /// AbstractVector is accepted only when dynamic vectors are allowed; DynamicVector is
        /// always accepted.
        /// </summary>
        protected override bool ValidateItem(ITypeString tag)
        {
            if ((tag is Vector) || (tag is ITag))
                return true;

            if ((tag is AbstractVector) && _acceptsDynamicVector)
                return true;

            if ((tag is DynamicVector))
                return true;

            return false;
        }

#if false // another version's FillProp: it assigns a name to ITag.Name (a read-only ITagProperty) and to ITypeString.Name
           // (declared nowhere); GeneralTagItem.FillProp, the one the callers fit, reads the property instead.
        /// <summary>
        /// ITag items take their name from property position 3, all other types from position 2.
        /// </summary>
        protected override void FillProp(ITypeString tag, int propPos, string tagName)
        {
            if (tag is ITag)
                switch (propPos)
                {
                    case 3:
                        ((ITag)tag).Name = tagName;
                        break;
                }
            else
                switch (propPos)
                {
                    case 2:
                        tag.Name = tagName;
                        break;
                }
        }

#endif
        /// <summary>
        /// A missing tag fails; no indexes at all passes. Any other index count than the vector's
        /// dimension count is an InvalidIndex error.
        /// </summary>
        protected override bool ValidateArray(ITypeString tag)
        {
            if (tag == null)
                return false;

            if (_indexes.Length <= 0)
                return true;

            bool invalid = false;

            if (tag is Vector1Dim)
            {
                // Only one-dimensional vectors skip the bound check for dynamic vectors; two- and
                // three-dimensional ones are always bounded.
                if (_indexes.Length == 1)
                    invalid = !ValidateField(0, ((Vector1Dim)tag).Size1.ValueInt, (tag is DynamicVector));
                else
                    invalid = true;
            }
            else if (tag is Vector2Dim)
            {
                if (_indexes.Length == 2)
                {
                    invalid = !ValidateField(0, ((Vector2Dim)tag).Size1.ValueInt);
                    // Stops at the first failing index so later ones are not checked.
                    if (!invalid)
                        invalid = !ValidateField(1, ((Vector2Dim)tag).Size2.ValueInt);
                }
                else
                    invalid = true;
            }
            else if (tag is Vector3Dim)
            {
                if (_indexes.Length == 3)
                {
                    invalid = !ValidateField(0, ((Vector3Dim)tag).Size1.ValueInt);
                    if (!invalid)
                        invalid = !ValidateField(1, ((Vector3Dim)tag).Size2.ValueInt);
                    if (!invalid)
                        invalid = !ValidateField(2, ((Vector3Dim)tag).Size3.ValueInt);
                }
                else
                    invalid = true;
            }

            if (invalid)
                _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidIndex, _mainTag);

            return !invalid;
        }

        /// <summary>
        /// Checks one index against a dimension of the given width. Indexes are zero-based, so
        /// width 5 accepts 0 to 4.
        /// </summary>
        private bool ValidateField(int i, int width, bool isDynamic = false)
        {
            // Indexes containing '@' or '#' are checked as tag references only when
            // AllowTagInIndex is set; otherwise they are rejected below.
            if ((_indexes[i].Contains('@') || _indexes[i].Contains('#')) && _allowTagInIndex)
            {
                if (_indexes[i].Contains('@'))
                {
                    using (VectorTagEnumerator tags = new VectorTagEnumerator(_indexes[i], ScreenTagsDic))
                    {
                        tags.AllowTagInIndex = true;
                        // An index whose enumerator yields nothing is still accepted; only an item
                        // found invalid fails.
                        if (tags.MoveNext() && !tags.Current.IsValid)
                        {
                            _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidIndex, _mainTag);
                            return false;
                        }
                    }
                    return true;
                }

                using (ScreenTagEnumerator screenTags = new ScreenTagEnumerator(_indexes[i]))
                {
                    if (screenTags.MoveNext() && screenTags.Current.IsValid(ScreenTagsDic))
                        return true;
                }

                _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidIndex, _mainTag);
                return false;
            }

            try
            {
                // Reached only when index tags are not allowed or none are present, so '@', '#' or
                // an empty index is invalid here.
                if (_indexes[i].Contains('@') || _indexes[i].Contains('#') || string.IsNullOrEmpty(_indexes[i]))
                {
                    _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidIndex, _mainTag);
                    return false;
                }

                string index = _indexes[i];

                if (IsInteger(index))
                {
                    // Integer indexes are not bounded for dynamic vectors.
                    if (isDynamic)
                        return true;

                    int value = Convert.ToInt32(_indexes[i]);
                    if (value >= 0 && value < width)
                        return true;

                    _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidIndex, _mainTag);
                    return false;
                }

                // A quoted string is rejected without recording an error; any other non-integer
                // text is accepted.
                if (index.Trim().StartsWith("\"") && index.Trim().EndsWith("\""))
                    return false;

                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private static bool IsInteger(object value)
        {
            return int.TryParse((string)value, out int number);
        }

        public override string MainTag
        {
            get { return _mainTag; }
        }

        public override string[] Indexes
        {
            get { return _indexes; }
        }

        public override ITagItem Member
        {
            get { return _member; }
        }
    }
}
