/*
 * Checks the indexes of vector tags against the sizes declared for each dimension. ValidateArray
 * requires the index count to equal the vector's dimension count (one, two or three), then
 * IsInRange tests each index in turn. An index containing '@' or '#' is rejected unless
 * AllowTagInIndex is set. When it is set, the index is checked as a tag instead: '@' through a
 * nested VectorTagEnumerator, and '#' through a ScreenTagEnumerator built on a parameter group
 * from ScreenTagsDic. CreateMember passes both flags down, so member items are validated the same
 * way.
 */
using System.Collections.Generic;

namespace Kernel.Tag
{
    public class VectorTagItem : TagItem
    {
        public VectorTagItem(string tag, int pos, Dictionary<string, string> screenTagsDic) :
            base(tag, pos, screenTagsDic)
        {
        }

        public VectorTagItem(string tag, int pos, TagManager td, Dictionary<string, string> screenTagsDic) : base(tag, pos, td, screenTagsDic)
        {
        }

        public VectorTagItem(string tag, int pos, TagManager td, bool allowTagInIndex, bool validateDynamicTagIndex, Dictionary<string, string> screenTagsDic) : base(tag, pos, td, allowTagInIndex, validateDynamicTagIndex, screenTagsDic)
        {
        }

        public override TagItem CreateMember(string tag, int pos, TagManager tm, Dictionary<string, string> screenTagsDic)
        {
            return new VectorTagItem(tag, pos, tm, _allowTagInIndex, _validateDynamicTagIndex, screenTagsDic);
        }

        protected override bool ValidateItem(ITypeString tag)
        {
            return base.ValidateItem(tag);
        }

        protected override void FillProp(ITypeString tag, int propPos, string tagName)
        {
            base.FillProp(tag, propPos, tagName);
        }

        /// <summary>
        /// When the index count does not match the dimension count, false is returned without
        /// setting _error. Only the one-dimension case passes the dynamic flag, so two- and
        /// three-dimension vectors are always range-checked.
        /// </summary>
        protected override bool ValidateArray(ITypeString tag)
        {
            bool retVal;
            if (tag is Vector1Dim)
            {
                if (_indexes.Length == 1)
                {
                    retVal = IsInRange(0, ((Vector1Dim)tag).Size1.ValueInt, tag is DynamicVector);
                }
                else
                {
                    retVal = false;
                }
            }
            else if (tag is Vector2Dim)
            {
                if (_indexes.Length == 2)
                {
                    retVal = IsInRange(0, ((Vector2Dim)tag).Size1.ValueInt) &&
                             IsInRange(1, ((Vector2Dim)tag).Size2.ValueInt);
                }
                else
                {
                    retVal = false;
                }
            }
            else if (tag is Vector3Dim)
            {
                if (_indexes.Length == 3)
                {
                    retVal = IsInRange(0, ((Vector3Dim)tag).Size1.ValueInt) &&
                             IsInRange(1, ((Vector3Dim)tag).Size2.ValueInt) &&
                             IsInRange(2, ((Vector3Dim)tag).Size3.ValueInt);
                }
                else
                {
                    retVal = false;
                }
            }
            else if(tag == null)
            {
                return false;
            }
            else
            {
                // A non-null tag that is not one of the three vector shapes has no sizes to check,
                // so it is accepted.
                retVal = true;
            }

            return retVal;
        }

        private bool IsInRange(int indexPos, int size, bool isDynamic = false)
        {
            bool retVal;
            if ((_indexes[indexPos].Contains('@') || _indexes[indexPos].Contains('#')) && _allowTagInIndex)
            {
                if (_indexes[indexPos].Contains('@'))
                {
                    // The nested enumerator gets no TagManager and is allowed tags in its own
                    // indexes. It fails on the first invalid item, and succeeds when it yields no
                    // items at all.
                    using (var enumerator = new VectorTagEnumerator(_indexes[indexPos], ScreenTagsDic))
                    {
                        enumerator.AllowTagInIndex = true;
                        while (enumerator.MoveNext())
                        {
                            if (!enumerator.Current.IsValid)
                            {
                                _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidIndex,
                                    _mainTag);
                                return false;
                            }
                        }
                    }

                    return true;
                }

                if (ScreenTagsDic == null || _indexes.Length <= indexPos)
                {
                    return false;
                }

                // Reduces the index to its parameter group name, for example "#Grp[3].X" becomes
                // "Grp[3].X", then "Grp[3]", then "Grp".
                string pgName = _indexes[indexPos].Replace("#", "");

                if (pgName.Contains("."))
                {
                    pgName = pgName.Split('.')[0];
                }

                if (pgName.Contains("["))
                {
                    pgName = pgName.Split('[')[0];
                }

                //Check If Parameter Group Exist
                if (!ScreenTagsDic.ContainsKey(pgName))
                {
                    // A missing group returns false without setting _error.
                    return false;
                }

                // The full index text is parsed against the group's entry. Only the first item
                // produced is checked, and it passes only when its error code is NoError.
                using (var enumerator = new ScreenTagEnumerator(_indexes[indexPos], ScreenTagsDic[pgName],
                           false))
                {
                    if (enumerator.MoveNext())
                    {
                        var result = enumerator.Current.ErrorCode;
                        if (result.Key == EnumTagStringErrors.NoError)
                        {
                            return true;
                        }
                    }
                }

                _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidIndex, _mainTag);
                return false;
            }

            try
            {
                // This path is reached when AllowTagInIndex is off or the index holds no tag
                // marker. Here tag references and empty indexes are both invalid.
                if (_indexes[indexPos].Contains('@') || _indexes[indexPos].Contains('#') ||
                    string.IsNullOrEmpty(_indexes[indexPos]))
                {
                    _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidIndex, _mainTag);
                    return false;
                }

                // Only a dynamic one-dimension vector can skip the bounds test, and only when
                // ValidateDynamicTagIndex is off. Because the && short-circuits, the text is then
                // never converted.
                bool checkRange = !isDynamic || _validateDynamicTagIndex;
                // Both bounds are tested, so with size 5 an index of "5" or "-1" fails and "4"
                // passes.
                if (checkRange && (System.Convert.ToInt32(_indexes[indexPos]) >= size ||
                                   System.Convert.ToInt32(_indexes[indexPos]) < 0))
                {
                    _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidIndex, _mainTag);
                    return false;
                }

                retVal = true;
            }
            catch (System.FormatException)
            {
                // Text that is not a number, such as "i", throws on conversion and is accepted
                // without a bounds test.
                retVal = true;
            }
            catch (System.OverflowException)
            {
                // A number outside the Int32 range, such as "99999999999", is reported as an
                // invalid index.
                _error = new KeyValuePair<EnumTagStringErrors, string>(EnumTagStringErrors.InvalidIndex, _mainTag);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Expose the fields filled in by the base item.
        /// </summary>
        public override string MainTag => _mainTag;

        public override string[] Indexes => _indexes;

        public override ITagItem Member => _member;
    }
}
